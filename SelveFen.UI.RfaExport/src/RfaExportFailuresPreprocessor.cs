/*
 * Handles Revit failures raised during a transaction. A message that can be resolved by deleting
 * elements, and that names failing elements, requests a rollback. A message that can be resolved
 * by detaching elements, and that names failing elements, is collected and resolved. All warnings
 * are deleted before the result is returned.
 */
using System.Collections;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

using SelveFen.Geometries;

namespace SelveFen.UI.RfaExport {
    /// <summary>
    /// 警告を無視するプリプロセッサ
    /// </summary>
    public class RfaExportFailuresPreprocessor: IFailuresPreprocessor {
        /// <summary>
        /// 警告を処理する
        /// </summary>
        /// <param name="failuresAccessor">警告</param>
        /// <returns>警告の処理結果</returns>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor) {
			IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();
			if (failureMessages.Count == 0) {
				// 失敗がなければ無視して、処理を継続する。
				return FailureProcessingResult.Continue;
			}

			List<FailureMessageAccessor> resolveMessages = new List<FailureMessageAccessor>();
			FailureProcessingResult result = FailureProcessingResult.Continue;

			foreach (FailureMessageAccessor message in failureMessages) {
				// 解決可能であれば、それを処理する
				if (message.HasResolutionOfType(FailureResolutionType.DeleteElements)) {
					// 削除可能な場合
					ICollection<ElementId> elementIds = message.GetFailingElementIds();
					// A rollback is requested only when the failing-element list is non-null and
					// non-empty.
					if ((elementIds != null) && (elementIds.Count > 0)) {
						// 処理をロールバックする。
						result = FailureProcessingResult.ProceedWithRollBack;
					}
				} else if (message.HasResolutionOfType(FailureResolutionType.DetachElements)) {
					ICollection<ElementId> elementIds = message.GetFailingElementIds();
					if ((elementIds != null) && (elementIds.Count > 0)) {
						// 削除可能な場合(ロードファミリの切断)
						resolveMessages.Add(message);
					}
				}
			}

			// When any detach resolutions were collected, the result becomes ProceedWithCommit.
			// This overrides a rollback set earlier: one delete message plus one detach message
			// ends in a commit.
			if (resolveMessages.Count > 0) {
				// tell API the failure messages to be fixed
				failuresAccessor.ResolveFailures(resolveMessages);

				// return "ProceedWithCommit" to let the fix API works immediately
				result = FailureProcessingResult.ProceedWithCommit;
			}

			// 警告はすべて削除する
			failuresAccessor.DeleteAllWarnings();
			return result;
        }
    }
}
