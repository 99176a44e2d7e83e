// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }



    /// <summary>What Revit hands a command: the UI application and the journal data.</summary>
    public partial class ExternalCommandData : APIObject
    {
        public ExternalCommandData(UIApplication application) { this.Application = application; }
        public UIApplication Application { get; }
    }

    /// <summary>The session as the UI sees it: application, active document and dialog events.</summary>
    public partial class UIApplication : IDisposable
    {
        private UIDocument active;

        public UIApplication(ApplicationServices.Application application)
        {
            this.Application = application;
            TaskDialog.current = this;
        }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get { return this.active != null && !this.active.Document.isClosed ? this.active : null; } }
        public bool IsViewerModeActive { get; set; }

        public event EventHandler<Events.DialogBoxShowingEventArgs> DialogBoxShowing;

        /// <summary>Opens a model and makes it the active document.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            var document = this.Application.OpenDocumentFile(fileName);
            this.active = new UIDocument(document);
            return this.active;
        }

        /// <summary>Shows a dialog: handlers may answer it; else its default result stands.</summary>
        internal int RaiseDialog(Events.DialogBoxShowingEventArgs args, int defaultResult)
        {
            this.DialogBoxShowing?.Invoke(this, args);
            return args.overridden ? args.result : defaultResult;
        }

        public void Dispose() { }
    }

    /// <summary>A document as the UI shows it: its active view and selection.</summary>
    public partial class UIDocument : IDisposable
    {
        internal UIDocument(Document document)
        {
            this.Document = document;
            this.Selection = new Selection.Selection(document);
        }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView { get { return this.Document.ActiveView; } }
        public void Dispose() { }
    }

    public partial class UIView : IDisposable
    {
        /// <summary>
        /// ZoomToFit below has an empty body in this stub and changes nothing, unlike Revit, where
        /// it zooms the view to fit its contents.
        /// </summary>
        internal UIView() { }
        /// <summary>Zooms to the view's contents.</summary>
        public void ZoomToFit() { }
        public void Dispose() { }
    }

    /// <summary>Preview of a document view (a WPF element).</summary>
    public partial class PreviewControl : System.Windows.Controls.Grid, IDisposable
    {
        public PreviewControl(Document document, ElementId viewId)
        {
            if (!(document.GetElement(viewId) is View)) throw new Exceptions.ArgumentException("The id is not a view.");
            // This stub only checks that the id is a view and draws nothing, unlike Revit's
            // PreviewControl, which renders that view.
            this.UIView = new UIView();
        }
        public UIView UIView { get; }
        public void Dispose() { }
    }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogIcon { TaskDialogIconNone = 0, TaskDialogIconWarning = 1, TaskDialogIconError = 2, TaskDialogIconInformation = 3, TaskDialogIconShield = 4 }

    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    /// <summary>A task dialog: printed to the console; answered by dialog handlers, else by its default button.</summary>
    public partial class TaskDialog : APIObject
    {
        private string title;
        private readonly List<Tuple<TaskDialogCommandLinkId, string, string>> links = new List<Tuple<TaskDialogCommandLinkId, string, string>>();

        public TaskDialog(string title)
        {
            if (title == null) throw new Exceptions.ArgumentNullException("title");
            this.title = title;
        }

        /// <summary>
        /// Title has no getter in this stub, so it can only be written, unlike Revit's TaskDialog,
        /// where it can also be read.
        /// </summary>
        public string Title
        {
            set { if (value == null) throw new Exceptions.ArgumentNullException("Title"); this.title = value; }
        }
        public string Id { internal get; set; } = string.Empty;
        public bool TitleAutoPrefix { internal get; set; } = true;
        public bool AllowCancellation { private get; set; } = true;
        public string MainInstruction { internal get; set; } = string.Empty;
        public string MainContent { internal get; set; } = string.Empty;
        public string ExpandedContent { internal get; set; } = string.Empty;
        public TaskDialogIcon MainIcon { private get; set; } = TaskDialogIcon.TaskDialogIconNone;
        public TaskDialogCommonButtons CommonButtons { internal get; set; } = TaskDialogCommonButtons.None;
        public TaskDialogResult DefaultButton { internal get; set; } = TaskDialogResult.None;

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) { this.AddCommandLink(id, mainContent, string.Empty); }
        internal void AddCommandLink(TaskDialogCommandLinkId id, string mainContent, string supportingContent)
        {
            if (mainContent == null) throw new Exceptions.ArgumentNullException("mainContent");
            this.links.RemoveAll(l => l.Item1 == id);
            this.links.Add(Tuple.Create(id, mainContent, supportingContent ?? string.Empty));
        }

        /// <summary>Prints the dialog and returns its answer: a DialogBoxShowing handler's, else the default button (else the first command link or common button).</summary>
        public TaskDialogResult Show()
        {
            var prefix = this.TitleAutoPrefix ? "Stand-in Revit - " : string.Empty;
            Console.WriteLine("[TaskDialog] " + prefix + this.title + (string.IsNullOrEmpty(this.Id) ? string.Empty : " (" + this.Id + ")"));
            if (!string.IsNullOrEmpty(this.MainInstruction)) Console.WriteLine("  " + this.MainInstruction);
            if (!string.IsNullOrEmpty(this.MainContent)) Console.WriteLine("  " + this.MainContent);
            if (!string.IsNullOrEmpty(this.ExpandedContent)) Console.WriteLine("  " + this.ExpandedContent);
            foreach (var l in this.links) Console.WriteLine("  [" + l.Item1 + "] " + l.Item2 + (string.IsNullOrEmpty(l.Item3) ? string.Empty : " - " + l.Item3));
            var answer = this.DefaultAnswer();
            var ui = current;
            if (ui != null)
            {
                var args = new Events.TaskDialogShowingEventArgs(string.IsNullOrEmpty(this.Id) ? "TaskDialog_" + this.title : this.Id);
                answer = (TaskDialogResult)ui.RaiseDialog(args, (int)answer);
            }
            Console.WriteLine("  -> " + answer);
            return answer;
        }

        private TaskDialogResult DefaultAnswer()
        {
            if (this.DefaultButton != TaskDialogResult.None) return this.DefaultButton;
            if (this.links.Count > 0) return (TaskDialogResult)(int)this.links.OrderBy(l => l.Item1).First().Item1;
            foreach (var pair in new[] { Tuple.Create(TaskDialogCommonButtons.Ok, TaskDialogResult.Ok), Tuple.Create(TaskDialogCommonButtons.Yes, TaskDialogResult.Yes), Tuple.Create(TaskDialogCommonButtons.No, TaskDialogResult.No), Tuple.Create(TaskDialogCommonButtons.Retry, TaskDialogResult.Retry), Tuple.Create(TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel), Tuple.Create(TaskDialogCommonButtons.Close, TaskDialogResult.Close) })
                if ((this.CommonButtons & pair.Item1) != 0) return pair.Item2;
            return TaskDialogResult.Close;
        }

        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            return new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = TaskDialogCommonButtons.Close }.Show();
        }

        /// <summary>The UI application whose dialog handlers see task dialogs (the last one made).</summary>
        internal static UIApplication current;
    }

}

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>The elements selected in a document.</summary>
    public partial class Selection : IDisposable
    {
        private readonly Document document;
        private List<ElementId> ids = new List<ElementId>();
        internal Selection(Document document) { this.document = document; }
        public ICollection<ElementId> GetElementIds() { return this.ids.Where(id => this.document.GetElement(id) != null).ToList(); }
        public void SetElementIds(ICollection<ElementId> elementIds) { this.ids = elementIds.ToList(); }
        public void Dispose() { }
    }

}

namespace Autodesk.Revit.UI.Events
{
    /// <summary>A dialog about to show; a handler may answer it.</summary>
    public partial class DialogBoxShowingEventArgs : DB.Events.RevitAPIPreEventArgs
    {
        internal bool overridden;
        internal int result;
        internal DialogBoxShowingEventArgs(string dialogId) { this.DialogId = dialogId; }
        public string DialogId { get; }
        public bool OverrideResult(int resultCode) { this.overridden = true; this.result = resultCode; return true; }
    }

    public partial class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        internal TaskDialogShowingEventArgs(string dialogId) : base(dialogId) { }
    }

}
