// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A transaction: changes made while it is open are undone by RollBack.</summary>
    public partial class Transaction : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private FailureHandlingOptions options = new FailureHandlingOptions();
        private int mark;

        public Transaction(Document document) : this(document, "Transaction") { }
        public Transaction(Document document, string name)
        {
            if (document == null) throw new Exceptions.ArgumentNullException("document");
            this.document = document; this.name = name;
        }

        public TransactionStatus GetStatus() { return this.status; }
        public bool HasStarted() { return this.status == TransactionStatus.Started; }
        public FailureHandlingOptions GetFailureHandlingOptions() { return this.options.Copy(); }
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { this.options = options.Copy(); }

        public TransactionStatus Start() { return this.Start(this.name); }
        public TransactionStatus Start(string name)
        {
            if (name == null) throw new Exceptions.ArgumentNullException("name");
            if (this.status == TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has already started.");
            if (this.document.openTransaction != null) throw new Exceptions.InvalidOperationException("Another transaction is already open in the document.");
            if (this.document.isClosed) throw new Exceptions.InvalidOperationException("The document is closed.");
            this.name = name;
            this.mark = this.document.UndoMark;
            this.document.openTransaction = this;
            this.document.postedFailures.Clear();
            this.status = TransactionStatus.Started;
            return this.status;
        }

        public TransactionStatus Commit() { return this.Commit(this.options); }
        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            if (this.status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            if (this.document.openSubTransactions.Count > 0) throw new Exceptions.InvalidOperationException("A sub-transaction is still open.");
            var result = FailuresAccessor.Process(this.document, options ?? this.options);
            if (result == FailureProcessingResult.ProceedWithRollBack) return this.End(true);
            return this.End(false);
        }

        public TransactionStatus RollBack() { return this.RollBack(this.options); }
        /// <summary>
        /// The options argument is ignored in this stub, which only checks that the transaction has
        /// started and undoes its changes. In Revit the options given here govern how failures are
        /// handled during the rollback.
        /// </summary>
        internal TransactionStatus RollBack(FailureHandlingOptions options)
        {
            if (this.status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            return this.End(true);
        }

        private TransactionStatus End(bool rollBack)
        {
            while (this.document.openSubTransactions.Count > 0) this.document.openSubTransactions.Pop().Abandon();
            if (rollBack) this.document.UndoTo(this.mark);
            this.document.openTransaction = null;
            this.document.postedFailures.Clear();
            this.document.ForgetUndo();
            this.status = rollBack ? TransactionStatus.RolledBack : TransactionStatus.Committed;
            return this.status;
        }

        public void Dispose()
        {
            if (this.status == TransactionStatus.Started) this.End(true);
        }
    }

    /// <summary>A part of an open transaction that can be undone on its own.</summary>
    public partial class SubTransaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private int mark;

        public SubTransaction(Document document)
        {
            if (document == null) throw new Exceptions.ArgumentNullException("document");
            this.document = document;
        }

        public TransactionStatus Start()
        {
            if (this.document.openTransaction == null) throw new Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            if (this.status == TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The sub-transaction has already started.");
            this.mark = this.document.UndoMark;
            this.document.openSubTransactions.Push(this);
            this.status = TransactionStatus.Started;
            return this.status;
        }

        public TransactionStatus Commit() { return this.End(false); }
        public TransactionStatus RollBack() { return this.End(true); }

        private TransactionStatus End(bool rollBack)
        {
            if (this.status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            if (this.document.openSubTransactions.Count == 0 || this.document.openSubTransactions.Peek() != this) throw new Exceptions.InvalidOperationException("An inner sub-transaction is still open.");
            this.document.openSubTransactions.Pop();
            if (rollBack) this.document.UndoTo(this.mark);
            this.status = rollBack ? TransactionStatus.RolledBack : TransactionStatus.Committed;
            return this.status;
        }

        internal void Abandon() { this.document.UndoTo(this.mark); this.status = TransactionStatus.RolledBack; }

        public void Dispose() { if (this.status == TransactionStatus.Started && this.document.openSubTransactions.Count > 0 && this.document.openSubTransactions.Peek() == this) this.End(true); }
    }

    /// <summary>A group of transactions, undone together by RollBack.</summary>
    public partial class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private int mark;

        public TransactionGroup(Document document, string name)
        {
            if (document == null) throw new Exceptions.ArgumentNullException("document");
            if (name == null) throw new Exceptions.ArgumentNullException("name");
            this.document = document; this.name = name;
        }

        public TransactionStatus Start() { return this.Start(this.name); }
        internal TransactionStatus Start(string name)
        {
            if (this.document.openTransaction != null) throw new Exceptions.InvalidOperationException("A transaction is open in the document.");
            this.name = name;
            this.mark = this.document.UndoMark;
            this.document.openGroups.Push(this);
            this.status = TransactionStatus.Started;
            return this.status;
        }

        public TransactionStatus Assimilate() { return this.End(false); }
        public TransactionStatus RollBack() { return this.End(true); }

        private TransactionStatus End(bool rollBack)
        {
            if (this.status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The group has not been started.");
            if (this.document.openTransaction != null) throw new Exceptions.InvalidOperationException("A transaction is still open in the document.");
            if (this.document.openGroups.Count == 0 || this.document.openGroups.Peek() != this) throw new Exceptions.InvalidOperationException("An inner group is still open.");
            if (rollBack) this.document.UndoTo(this.mark);
            this.document.openGroups.Pop();
            this.document.ForgetUndo();
            this.status = rollBack ? TransactionStatus.RolledBack : TransactionStatus.Committed;
            return this.status;
        }

        public void Dispose() { if (this.status == TransactionStatus.Started && this.document.openTransaction == null) this.End(true); }
    }

    /// <summary>How failures are handled at the end of a transaction.</summary>
    public partial class FailureHandlingOptions : IDisposable
    {
        internal IFailuresPreprocessor preprocessor;

        internal FailureHandlingOptions() { }
        internal FailureHandlingOptions Copy() { return (FailureHandlingOptions)this.MemberwiseClone(); }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { this.preprocessor = preprocessor; return this; }
        /// <summary>
        /// The argument is ignored in this stub, and the call only returns this object for
        /// chaining. In Revit it sets whether failures posted during the transaction are cleared
        /// when the transaction rolls back.
        /// </summary>
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) { return this; }
        /// <summary>
        /// The argument is ignored in this stub, and the call only returns this object for
        /// chaining. In Revit it controls when warnings raised by the transaction are shown to the
        /// user.
        /// </summary>
        public FailureHandlingOptions SetDelayedMiniWarnings(bool delayedMiniWarnings) { return this; }
        public void Dispose() { }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    /// <summary>A failure posted to a document during a transaction.</summary>
    internal partial class FailureMessage : IDisposable
    {
        internal readonly List<ElementId> failingIds = new List<ElementId>();
        internal readonly List<FailureResolutionType> resolutions = new List<FailureResolutionType>();
        internal string description = string.Empty;

        /// <summary>
        /// Severity is fixed at Warning in this stub, so every posted failure counts as a warning,
        /// and the error check at the end of FailuresAccessor.Process never finds one. In Revit a
        /// failure's severity comes from its failure definition and can be an error.
        /// </summary>
        internal FailureSeverity Severity { get; } = FailureSeverity.Warning;
        public void Dispose() { }
    }

    /// <summary>A failure as the preprocessor sees it.</summary>
    public partial class FailureMessageAccessor : IDisposable
    {
        internal readonly FailureMessage message;
        internal FailureMessageAccessor(FailureMessage message) { this.message = message; }
        internal FailureSeverity GetSeverity() { return this.message.Severity; }
        public string GetDescriptionText() { return this.message.description; }
        public ICollection<ElementId> GetFailingElementIds() { return this.message.failingIds.ToList(); }
        public bool HasResolutionOfType(FailureResolutionType type) { return this.message.resolutions.Contains(type); }
        public void Dispose() { }
    }

    /// <summary>The failures of a transaction being committed.</summary>
    public partial class FailuresAccessor : IDisposable
    {
        private readonly Document document;
        private readonly List<FailureMessageAccessor> messages;

        internal FailuresAccessor(Document document)
        {
            this.document = document;
            this.messages = document.postedFailures.Select(m => new FailureMessageAccessor(m)).ToList();
        }

        public Document GetDocument() { return this.document; }
        public IList<FailureMessageAccessor> GetFailureMessages() { return this.messages.ToList(); }


        public void DeleteAllWarnings()
        {
            foreach (var m in this.messages.Where(m => m.GetSeverity() == FailureSeverity.Warning).ToList()) this.Forget(m);
        }

        internal void ResolveFailure(FailureMessageAccessor failure)
        {
            var type = failure.message.resolutions.FirstOrDefault();
            if (type == FailureResolutionType.DeleteElements || type == FailureResolutionType.DeleteAndMoveElements)
                this.DeleteElements(failure.GetFailingElementIds().Where(id => this.document.GetElement(id) != null).ToList());
            this.Forget(failure);
        }

        public void ResolveFailures(IList<FailureMessageAccessor> failures)
        {
            foreach (var f in failures.ToList()) this.ResolveFailure(f);
        }

        public void DeleteElements(IList<ElementId> idsToDelete)
        {
            this.document.Delete(idsToDelete.ToList());
            foreach (var m in this.messages.ToList())
                if (m.GetFailingElementIds().All(id => this.document.GetElement(id) == null)) this.Forget(m);
        }


        private void Forget(FailureMessageAccessor m) { this.messages.Remove(m); this.document.postedFailures.Remove(m.message); }

        public void Dispose() { }

        /// <summary>End of a transaction: preprocessor, then FailuresProcessing handlers; errors left over roll back.</summary>
        internal static FailureProcessingResult Process(Document document, FailureHandlingOptions options)
        {
            var accessor = new FailuresAccessor(document);
            var result = FailureProcessingResult.Continue;
            if (options.preprocessor != null) result = options.preprocessor.PreprocessFailures(accessor);
            if (result == FailureProcessingResult.ProceedWithRollBack) return result;
            var app = document.Application;
            if (app != null)
            {
                var args = new Events.FailuresProcessingEventArgs(accessor);
                app.RaiseFailuresProcessing(args);
                if (args.result == FailureProcessingResult.ProceedWithRollBack) return args.result;
            }
            if (accessor.messages.Any(m => m.GetSeverity() >= FailureSeverity.Error)) return FailureProcessingResult.ProceedWithRollBack;
            return FailureProcessingResult.Continue;
        }
    }

    public partial class Document
    {
    }
}

namespace Autodesk.Revit.DB.Events
{
    public partial class RevitAPIEventArgs : EventArgs
    {
        internal RevitAPIEventArgs() { }
    }
    public partial class RevitAPISingleEventArgs : RevitAPIEventArgs { internal RevitAPISingleEventArgs() { } }
    public partial class RevitAPIPreEventArgs : RevitAPIEventArgs { internal RevitAPIPreEventArgs() { } }

    public partial class FailuresProcessingEventArgs : RevitAPISingleEventArgs
    {
        private readonly FailuresAccessor accessor;
        internal FailureProcessingResult result = FailureProcessingResult.Continue;
        internal FailuresProcessingEventArgs(FailuresAccessor accessor) { this.accessor = accessor; }
        public FailuresAccessor GetFailuresAccessor() { return this.accessor; }
        public void SetProcessingResult(FailureProcessingResult result) { this.result = result; }
    }

}
