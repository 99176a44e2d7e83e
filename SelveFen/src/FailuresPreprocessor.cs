/*
 * Provides two Revit failure preprocessors for transactions. DeleteElementFailuresPreprocessor
 * resolves each failure that offers a delete resolution by deleting its failing elements. It
 * records their integer IDs and can log an error per failure. It then clears every remaining
 * warning. RollBackFailuresPreprocessor resolves nothing and asks for rollback when any failure
 * offers DeleteElements with failing elements. Both return Continue when there are no failure
 * messages.
 */
using Autodesk.Revit.DB;

using SelveFen.Documents;

using System.Collections.Generic;
using System.IO;

namespace SelveFen
{
    /// <summary>
    /// Set as a transaction's failure handler; afterwards DeletedIds lists which elements were
    /// removed while resolving failures.
    /// </summary>
    public class DeleteElementFailuresPreprocessor : IFailuresPreprocessor
    {
        /// <summary>
        /// False for the parameterless constructor; the RevitElement and Document constructors
        /// without a flag default it to true.
        /// </summary>
        private bool addError = false;
        /// <summary>
        /// Error logging picks its target in order: this element if set, then documentName,
        /// otherwise each failing element found in the document.
        /// </summary>
        private RevitElement revitElement = null;
        private string documentName = null;
        public DeleteElementFailuresPreprocessor() 
        {
            this.revitElement = null;
            this.deletedIds = new Dictionary<int, int>();
        }

        public DeleteElementFailuresPreprocessor(bool addError) 
        {
            this.addError = addError;
            this.revitElement = null;
            this.deletedIds = new Dictionary<int, int>();
        }

        public DeleteElementFailuresPreprocessor(RevitElement revitElement)
        {
            this.revitElement = revitElement;
            this.deletedIds = new Dictionary<int, int>();
            this.addError = true;
        }

        public DeleteElementFailuresPreprocessor(RevitElement revitElement, bool addError)
        {
            this.revitElement = revitElement;
            this.deletedIds = new Dictionary<int , int >();
            this.addError = addError;
        }

        public DeleteElementFailuresPreprocessor(Document document)
        {
            this.documentName = Path.GetFileNameWithoutExtension(document.PathName);
            this.deletedIds = new Dictionary<int , int>();
            this.addError = true;
        }

        public DeleteElementFailuresPreprocessor(Document document, bool addError)
        {
            this.documentName = Path.GetFileNameWithoutExtension(document.PathName);
            this.deletedIds = new Dictionary<int, int>();
            this.addError = addError;
        }


        /// <summary>
        /// Used as a set: key and value are the same ID, so an element that fails in several
        /// messages is stored once.
        /// </summary>
        private Dictionary<int, int> deletedIds;
        public List<int> DeletedIds
        { 
            get
            {
                // Each read builds a new list from the keys, so changing it does not affect the
                // recorded IDs.
                List<int> ret = new List<int>();
                foreach (var key in deletedIds.Keys)
                {
                    ret.Add(key);
                }
                return ret;
            }
        }


        // プリプロセス
        public virtual FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // Inside event handler, get all warnings
            IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();

            // 失敗メッセージがなかったらそのまま返す
            if (failureMessages.Count == 0)
            {
                return FailureProcessingResult.Continue;
            }


            FailureProcessingResult processResult = FailureProcessingResult.Continue;

            // Delete warning elements
            foreach (FailureMessageAccessor item in failureMessages)
            {
                // Both plain delete and delete-and-move resolutions qualify; failures offering
                // neither are left for Revit to handle.
                bool bDelete = item.HasResolutionOfType(FailureResolutionType.DeleteElements);
                bool bDeleteAndMove = item.HasResolutionOfType(FailureResolutionType.DeleteAndMoveElements);

                if (!bDelete && !bDeleteAndMove)
                    continue;

                // The failing-element collection is processed only when it casts to IList;
                // otherwise, or when it is empty, the message is skipped.
                var enumerable = item.GetFailingElementIds() as IList<ElementId>;
                if (enumerable != null && enumerable.Count > 0)
                {
                    var document = failuresAccessor.GetDocument();
                    // Errors are logged only when addError is true and a document is available;
                    // deletion below happens regardless.
                    if (document != null && addError)
                    {
                        if (this.revitElement != null)
                        {
                            Debugger.AddError(item.GetDescriptionText(), this.revitElement);
                        }
                        else if (!string.IsNullOrEmpty(this.documentName))
                        {
                            Debugger.AddError(item.GetDescriptionText(), this.documentName);
                        }
                        else
                        {
                            // Without an element or a document name, one error is logged per
                            // failing element, and IDs that no longer resolve are skipped.
                            foreach (var eleId in enumerable)
                            {
                                var ele = document.GetElement(eleId);
                                if (ele != null)
                                {
                                    Debugger.AddError(item.GetDescriptionText(), ele);
                                }
                            }
                        }
                    }

                    // DeleteElementsに通知される ElementIdの一覧を保持しておく
                    // リソースか失敗かを判定するための材料が欲しいので
                    foreach(var eleId in enumerable)
                    {
                        // ElementIdUtils.ToIntValue narrows the ID's value to int.
                        var val = ElementIdUtils.ToIntValue(eleId);
                        this.deletedIds[val] = val;

                    }
                    failuresAccessor.DeleteElements(enumerable);
                    // Once any elements are deleted, the result is ProceedWithCommit, so Revit
                    // continues the commit with these changes.
                    processResult = FailureProcessingResult.ProceedWithCommit;
                }
            }
            // Runs even when nothing was deleted, so warnings never reach the user; failures of
            // error severity are not removed by this call.
            failuresAccessor.DeleteAllWarnings();
            return processResult;
        }
    }


    /// <summary>
    /// トランザクション失敗時の前処理
    /// 失敗時にエラーを追加しない
    /// </summary>
    public class RollBackFailuresPreprocessor : IFailuresPreprocessor
    {
        public RollBackFailuresPreprocessor()
        { 
        }

        /// <summary>
        /// 失敗時のハンドラー
        /// </summary>
        /// <param name="failuresAccessor">失敗の対象</param>
        /// <returns>処理結果。削除対象の要素があるときはProceedWithRollBackを返却する</returns>
        public virtual FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // Inside event handler, get all warnings
            IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();

            // 失敗メッセージがなかったらそのまま返す
            if (failureMessages.Count == 0)
            {
                return FailureProcessingResult.Continue;
            }



            // Stays Continue unless a qualifying failure is found; once set to rollback, it is
            // never reset.
            FailureProcessingResult processResult = FailureProcessingResult.Continue;

            foreach (FailureMessageAccessor msg in failureMessages)
            {
                if (msg.HasResolutionOfType(FailureResolutionType.DeleteElements))
                {
                    var enumerable = msg.GetFailingElementIds() as IList<ElementId>;
                    if (enumerable != null && enumerable.Count > 0)
                    {
                        // The transaction is rolled back instead of resolving the failure.
                        processResult = FailureProcessingResult.ProceedWithRollBack;
                    }
                }

            }
            
            return processResult;
        }
    }

}
