/*
 * Runs the export command in Revit. Execute creates a throwaway project document with an isometric
 * view and a plan view, records which family documents are already open, loads settings, and
 * attaches two event handlers for the duration of ExportMain. ExportMain shows the export dialog
 * and converts each chosen family into an RfaFamilyFile under a three-section progress dialog. It
 * then writes the file, closes the documents it opened and the temporary document, and deletes the
 * temporary folder. Instance fields carry the UI application, the pre-opened titles and the
 * progress handle from Execute into ExportMain and the progress callback.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using SelveFen.Documents;
using SelveFen.Forms;
using SelveFen.UI.RfaExport.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace SelveFen.UI.RfaExport
{
   
    /// <summary>
    /// Reports the command as available in every context, whatever document or selection is active.
    /// </summary>
    public class RfaExportCommandAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }

	/**
	 * @class	RfaExport
	 *
	 * @brief	An external command for Rfa export.
	 */
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class RfaExport : IExternalCommand
    {
		/** @brief	The opened document titles by UI */
		private HashSet<string> uiOpenedDocumentTitles;
		/** @brief	The UI application */
		private UIApplication uiApplication;
		/** @brief	The export progress handle */
		private ProgressHandle exportProgressHandle;


        /**
         * @fn	public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
         *
         * @brief	Executes the given revit
         *
         * @param 		  	revit  	The revit.
         * @param [in,out]	message	The message.
         * @param [in,out]	elements	The elements.
         *
         * @returns	A Result.
         */
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
			string thisClassPath = GetType().Assembly.Location;

			// Get UIApplication
			uiApplication = revit.Application;
            if (uiApplication == null)
            {
				message = "Application is null.";
				return Result.Failed;

			}

			// Create temporary document
			Document temporaryDocument = uiApplication.Application.NewProjectDocument(UnitSystem.Imperial);
            // This throwaway project document hosts the two views created below. It is closed
            // without saving at the end of ExportMain or on cancel.
            if (temporaryDocument == null)
            {
                message = "Temporary document creation error.";
                return Result.Failed;
            }

			// Create isometric view for export.
			// Export conditions will be based on the isometric view conditions.
			View3D isometricViewForExport = RfaExportUtility.CreateIsometricView(temporaryDocument);
            if (isometricViewForExport == null)
            {
				message = "Plan view for symbolic curve creation error.";
				return Result.Failed;
			}

			// Create plan view for symbolic curve creation
			ViewPlan planViewForSymbolicCurve = RfaExportUtility.CreatePlanView(temporaryDocument, true);
            if (planViewForSymbolicCurve == null)
            {
				message = "Plan view for symbolic curve creation error.";
				return Result.Failed;
			}

			// プロジェクトに開かれているファミリエディタの一覧を保存しておく
			uiOpenedDocumentTitles = new HashSet<string>();
            // Titles of family documents that were open before the command are kept so that later
            // cleanup does not close them. Matching is by title only, so a document opened during
            // export with the same title as one already open is also left open.
            foreach (Document document in uiApplication.Application.Documents)
            {
                if (document.IsFamilyDocument)
                {
					uiOpenedDocumentTitles.Add(document.Title);
				}
            }

			// Settings are initialized and loaded here, before ExportMain's dialog uses them;
			// ExportMain saves them back after the dialog closes.
			RevitEnumUtils.Initialize();
			RfaExportSettings.Initialize();
			RfaExportSettings.Load();
			EventHandler<FailuresProcessingEventArgs> failures = new EventHandler<FailuresProcessingEventArgs>(this.FailuresProcessing);
			// The handlers are attached only around ExportMain and removed in finally, so they
			// stop intercepting failures and dialogs even when ExportMain throws.
			uiApplication.Application.FailuresProcessing += failures;
			EventHandler<DialogBoxShowingEventArgs> dialogBoxShowing = new EventHandler<DialogBoxShowingEventArgs>(this.DialogBoxShowing);
			uiApplication.DialogBoxShowing += dialogBoxShowing;

			Result result;
			try
			{
				result = ExportMain(temporaryDocument, isometricViewForExport, planViewForSymbolicCurve, ref message);
			}
			finally
			{
				uiApplication.Application.FailuresProcessing -= failures;
				uiApplication.DialogBoxShowing -= dialogBoxShowing;
			}

			return result;
        }

		/**
		 * Export main function
		 * 
		 * @param   temporaryDocument			Temporary document of Revit.
		 * @param   isometricViewForExport		The 3D view for export condition.
		 * @param   planViewForSymbolicCurve	The Plan view for symbolic curve creation.
		 * @param [in,out]	message				The message.
		 * 
		 * @returns A Result.
		 */
		public Result ExportMain(Document temporaryDocument, View3D isometricViewForExport, ViewPlan planViewForSymbolicCurve, ref string message)
        {
			// Export dialog
			RfaExportDialog exportDialog = new RfaExportDialog(uiApplication, temporaryDocument);
            // If InitializeElements fails, the export aborts before the dialog is shown.
            if (!exportDialog.InitializeElements())
            {
                message = "Initialize elements error.";
                return Result.Failed;
            }

			// Export setting dialog
			DialogResult dlgResult = exportDialog.ShowDialog();
			// Settings are saved whether the user confirmed or cancelled.
			RfaExportSettings.Save();

			List<Document> exportedOtherDocuments = new List<Document>();
			// This is called before the result check because it also fills exportedOtherDocuments,
			// which the cancel path below needs in order to close those documents.
			List<RfaExportFamily> exportFamilies = exportDialog.GetExportFamilies(exportedOtherDocuments);

            if (dlgResult != DialogResult.OK)
            {
				// Dispose temporary document
				exportDialog.TemporaryDocument.Close(false);
				foreach ( Document document in exportedOtherDocuments )
                {
					// UIで開いているドキュメントを保存したものでなければ閉じる
					if (!uiOpenedDocumentTitles.Contains(document.Title))
						document.Close(false);
				}
                // Cancel released.
                return Result.Cancelled;
            }

            // ExportMessage04 is not loaded here; it is the backtracking notice read at the end.
            string waitingText0 = Properties.LanguageText.ResourceManager.GetString("RfaExport.ExportMessage01");
			string waitingText1 = Properties.LanguageText.ResourceManager.GetString("RfaExport.ExportMessage02");
			string waitingText2 = Properties.LanguageText.ResourceManager.GetString("RfaExport.ExportMessage03");
			string waitingText3 = Properties.LanguageText.ResourceManager.GetString("RfaExport.ExportMessage05");
			string waitingText4 = Properties.LanguageText.ResourceManager.GetString("RfaExport.ExportMessage06");
			string waitingTitle = Properties.LanguageText.ResourceManager.GetString("RfaExport.ExportTitle01");

			// The temporary folder created here holds conversion output and is deleted recursively
			// near the end, on both the written path and the backtracking path.
			RfaFamilyFile rfaFile = new RfaFamilyFile(Application.CreateTemporaryFolder());
            // UpdateProgress events raised by the file are forwarded by OnUpdateProgress to the
            // progress dialog.
            rfaFile.UpdateProgress += new RevitContentsUpdateProgressHandler(this.OnUpdateProgress);
			rfaFile.GeneratorVersionName = GetGeneratorVersionName();
			rfaFile.AppVersionName = uiApplication.Application.VersionName;
			rfaFile.AppVersionBuild = uiApplication.Application.VersionBuild;
			rfaFile.AppLanguage = uiApplication.Application.Language.ToString();

			List<ProgressDialog.SectionInfo> sectionInfos = new List<ProgressDialog.SectionInfo>();
			// There are three sections, in order. Section 0 converts families and is the only
			// cancellable one, section 1 writes the file, and section 2 closes opened documents.
			// Section 0 is given 900 and the other two 50 each; the indices match the SetSection
			// calls below.
			sectionInfos.Add(new ProgressDialog.SectionInfo(waitingText1, waitingText0, 900, ProgressDialog.SectionInfo.CancelModes.Enable));
			sectionInfos.Add(new ProgressDialog.SectionInfo(waitingText4, waitingText3, 50,  ProgressDialog.SectionInfo.CancelModes.Disenable));
			sectionInfos.Add(new ProgressDialog.SectionInfo(waitingText2, waitingText0, 50,  ProgressDialog.SectionInfo.CancelModes.Disenable));
			exportProgressHandle = ProgressDialog.Start(waitingTitle, waitingText0, sectionInfos, true);

			// Exportファミリ数からプログレスバーの最大値を決める
			int progressFamilyMaxPosition = 0;
			foreach (RfaExportFamily exportFamily in exportFamilies)
			{
				// Section 0 has one step per exported type, summed over all families; two families
				// with 3 and 2 types give a maximum of 5.
				progressFamilyMaxPosition += exportFamily.ExportTypes.Count;
			}
			ProgressDialog.SetSection(exportProgressHandle, 0, progressFamilyMaxPosition);

			// Viewの非表示カテゴリのデータを作成＆保存しておく
			RfaExportUtility.SetHiddenSubCategoriesToView(isometricViewForExport);
			RfaExportUtility.SetHiddenSubCategoriesToView(planViewForSymbolicCurve);
			
			// ドキュメントのタイトル名を集めておく (シンボリックカーブに使用)
			HashSet<string> exportedOtherDocumentTitles = new HashSet<string>();
			foreach (Document document in exportedOtherDocuments)
			{
				exportedOtherDocumentTitles.Add(document.Title);
			}

			// Once any family sets this flag, the loop stops, the file is not written, a notice is
			// shown, and the command returns Cancelled.
			bool IsNecessaryBacktracking = false;
			foreach (RfaExportFamily exportFamily in exportFamilies)
			{
				RfaFamily syrarioRfa = RfaExportUtility.CreateSyrarioLinkRfaFamily(rfaFile.TemporaryFolder, exportProgressHandle, exportFamily, isometricViewForExport, planViewForSymbolicCurve, exportedOtherDocumentTitles, ref IsNecessaryBacktracking);
                if (IsNecessaryBacktracking)
                {
                    break;
                }
                // A null result means the family produced nothing; it is skipped without stopping
                // the export.
                if(syrarioRfa != null)
                {
					rfaFile.AddFamily(syrarioRfa);
				}
			}

            if(! IsNecessaryBacktracking)
            {
				// Section 1 runs from 0 to 100, and OnUpdateProgress sets its value from the
				// file's UpdateProgress events.
				ProgressDialog.SetSection(exportProgressHandle, 1, 100);
				rfaFile.Write(exportDialog.ExportFileName);
			}
			
			// 開いたファミリドキュメントを閉じる
			ProgressDialog.SetSection(exportProgressHandle, 2, exportedOtherDocuments.Count);
			// Opened documents are closed on both paths, one progress step each, before the
			// progress dialog ends.
			foreach (Document document in exportedOtherDocuments)
			{
				ProgressDialog.PerformStep(exportProgressHandle);
				// UIで開いているドキュメントを保存したものでなければ閉じる
				if (!uiOpenedDocumentTitles.Contains(document.Title))
					document.Close(false);
			}

			ProgressDialog.End(exportProgressHandle);

			// Dispose temporary document
			exportDialog.TemporaryDocument.Close(false);

			// The notice appears only after the progress dialog has ended and the temporary
			// document is closed.
			if (IsNecessaryBacktracking)
			{
				string message4 = Properties.LanguageText.ResourceManager.GetString("RfaExport.ExportMessage04");
				Autodesk.Revit.UI.TaskDialog.Show(waitingTitle, message4);
			}

			// 変換用テンポラリフォルダを削除 
			System.IO.Directory.Delete(rfaFile.TemporaryFolder, true);

			if (IsNecessaryBacktracking)
				return Result.Cancelled;
			return Result.Succeeded;
		}

		/**
		 * Failures processing
		 *
		 * @param   sender	Source of the event.
		 * @param   e		Failures processing event information.
		 */
		private void FailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
			// While the command is active, this handler runs for every failure-processing pass.
			// Whenever messages exist, it deletes all warnings and always sets a result, so no
			// failure prompt is left for the user.
			FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
			if (failuresAccessor == null)
				return;

			// Get failure Messages
			IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();
			if (failureMessages.Count == 0)
			{
				e.SetProcessingResult(FailureProcessingResult.Continue);
				return;
			}

			List<FailureMessageAccessor> resolveFailureMessages = new List<FailureMessageAccessor>();
			// Continue is the default. It becomes ProceedWithCommit when some message offers
			// DeleteElements with failing elements, or when any UnlockConstraints messages are
			// resolved.
			FailureProcessingResult failureProcessingResult = FailureProcessingResult.Continue;
			foreach (FailureMessageAccessor failureMessageAccessor in failureMessages)
			{
				Dictionary<FailureResolutionType, bool> resolutionTypeCollection = new Dictionary<FailureResolutionType, bool>();
				// HasResolutionOfType() is very slow when document fragment growth.
				foreach (FailureResolutionType enumValue in typeof(FailureResolutionType).GetEnumValues())
				{
					bool hasResolutionTypeCollection = failureMessageAccessor.HasResolutionOfType(enumValue);
					resolutionTypeCollection[enumValue] = hasResolutionTypeCollection;
				}
				// Because of the else-if, a message offering both DeleteElements and
				// UnlockConstraints takes only this branch. It is not added to the resolve list;
				// only the result changes.
				if (failureMessageAccessor.HasResolutionOfType(FailureResolutionType.DeleteElements))
				{
					ICollection<ElementId> failingElementIds = failureMessageAccessor.GetFailingElementIds();
					if ((failingElementIds != null) && (failingElementIds.Count > 0))
					{
						failureProcessingResult = FailureProcessingResult.ProceedWithCommit;
					}
				}
				else if (failureMessageAccessor.HasResolutionOfType(FailureResolutionType.UnlockConstraints))
				{
					// Resolve these failures
					ICollection<ElementId> failingElementIds = failureMessageAccessor.GetFailingElementIds();
					if ((failingElementIds != null) && (failingElementIds.Count > 0))
					{
						// These are collected so that all of them are resolved together in one
						// ResolveFailures call after the loop.
						resolveFailureMessages.Add(failureMessageAccessor);
					}
				}
			}
			if (resolveFailureMessages.Count != 0)
			{
				failuresAccessor.ResolveFailures(resolveFailureMessages);
				failureProcessingResult = FailureProcessingResult.ProceedWithCommit;
			}

			// Remove all warnings
			failuresAccessor.DeleteAllWarnings();

			// Final result
			e.SetProcessingResult(failureProcessingResult);
        }

		/**
		 * Gets generator version name
		 *
		 * @returns	The generator version name.
		 */
		private string GetGeneratorVersionName()
        {
			string generatorVersionName = "Unknown Generator";
			try
			{
				FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(GetType().Assembly.Location);
				if (fileVersionInfo != null)
				{
					generatorVersionName = fileVersionInfo.ProductName + " " + fileVersionInfo.FileMajorPart + "." + fileVersionInfo.FileMinorPart + "." + fileVersionInfo.FileBuildPart + "." + fileVersionInfo.FilePrivatePart;
				}
			}
			catch (Exception)
			{
			}

			return generatorVersionName;
		}

		/**
		 * Dialog box showing
		 *
		 * @param   sender	Source of the event.
		 * @param   e		Event information.
		 */
		private void DialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
			// Only the task dialog with this ID is answered, and it is answered with its second
			// command link; every other dialog appears as usual.
			TaskDialogShowingEventArgs taskDialogShowingEventArgs = e as TaskDialogShowingEventArgs;
			if (taskDialogShowingEventArgs != null)
			{
				if (taskDialogShowingEventArgs.DialogId.Equals("TaskDialog_Really_Print_Or_Export_Temp_View_Modes"))
				{
					e.OverrideResult((int)TaskDialogResult.CommandLink2);
				}
			}
		}

		/**
		 * Executes the update progress action
		 *
		 * @param	progressPosition	The progress position.
		 *
		 * @returns	True if it succeeds, false if it fails.
		 */
		private bool OnUpdateProgress(int progressPosition)
		{
			// This sets the value of whichever section is current on exportProgressHandle. That
			// handle is assigned only in ExportMain, so this callback relies on ExportMain having
			// started the progress dialog.
			ProgressDialog.SetValue(exportProgressHandle, progressPosition);
			return false; // No cancel
		}
    }
}
