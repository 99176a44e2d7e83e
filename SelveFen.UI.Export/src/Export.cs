/*
 * Runs as a Revit external command that writes the host model, and optionally its loaded links, to
 * an export file the user picks. Execute checks the Revit context and asks for the target file.
 * GetExportDocuments then unloads each loaded link type and reopens its file as a detached
 * standalone document, keyed by link instance id, with key 0 reserved for the host. ExportMain
 * picks elements from the configuration dialog or the selection, then runs its stages inside
 * transactions it rolls back: element conversion into per-instance ExportDocumentContents, MEP
 * family analysis, and one DWG per distinct annotation symbol. Whatever happens, Execute's finally
 * block rolls back open transactions, closes opened documents, reloads unloaded links and removes
 * the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using DotCAD.Math;
using SelveFen.Forms;
using SelveFen.UI.Forms;
using Point = DotCAD.Math.Point;
using View = Autodesk.Revit.DB.View;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using TaskDialogIcon = Autodesk.Revit.UI.TaskDialogIcon;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// Manual transaction mode lets the command open and roll back its own Transaction and
    /// SubTransaction objects on the host and on the opened link documents. An instance keeps the
    /// Revit context of one Execute call in its fields. The owner window handle is static and is
    /// exposed through MainWindowHandle.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    [JournalingAttribute(JournalingMode.NoCommandData)]
    public class Export : IExternalCommand
    {
        /// <summary>
        /// When false, ExportMain shows the configuration dialog and collects from the model or the
        /// active view. When true, it skips the dialog and takes host elements from the current
        /// selection, plus the whole model of each link instance that is itself selected.
        /// </summary>
        protected bool isExportSelect = false;

        /// <summary>
        /// Set at the start of Execute and read by every later step. uiDocument supplies the
        /// selection and the active view; mainDocument is the host that link type and level ids are
        /// resolved against.
        /// </summary>
        protected UIApplication uiApplication = null;
        protected Autodesk.Revit.DB.Document mainDocument = null;
        protected UIDocument uiDocument = null;
        /// <summary>
        /// Assigned only when ExportMain starts the progress dialog, which happens after it has
        /// created the family document list. Each stage calls PerformStep on it both to advance and
        /// to detect a cancel. Execute's cleanup reads a non-null handle as proof that the stages
        /// were reached.
        /// </summary>
        protected ProgressHandle progressHandle = null;

        /// <summary>
        /// Refreshed by each Execute from the current process's main window. It is used as the
        /// owner of the save dialog and of the configuration dialog.
        /// </summary>
        protected static WindowHandle mainWindowHandle = null;

        public Export()
        {
        }

        /// <summary>
        /// Returns the handle captured by the most recent Execute call. It is null until a command
        /// has run.
        /// </summary>
        public static WindowHandle MainWindowHandle
        {
            get
            {
                return mainWindowHandle;
            }
        }

        /// <summary>
        /// Revit's entry point for the command. It returns Failed with message set when the
        /// application, UI document or document is missing. It returns Cancelled when the file
        /// dialog is dismissed or when the progress dialog ends as cancelled. Otherwise it returns
        /// the result of the export stages. Any exception from those stages is caught, shown to the
        /// user after cleanup, and turned into Failed.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData revit, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // The three checks run in order because each object is reached through the one before
            // it. The first null stops the command before any settings, dialogs or documents are
            // touched.
            uiApplication = revit.Application;
            if (uiApplication == null)
            {
                message = "Application is null.";
                return Autodesk.Revit.UI.Result.Failed;
            }
            uiDocument = revit.Application.ActiveUIDocument;
            if (uiDocument == null)
            {
                message = "ActiveUIDocument is null.";
                return Autodesk.Revit.UI.Result.Failed;
            }
            mainDocument = uiDocument.Document;
            if (mainDocument == null)
            {
                message = "Document is null.";
                return Autodesk.Revit.UI.Result.Failed;
            }

            // Records the location of this add-in assembly before settings are initialized and
            // loaded further down.
            ExportSettings.AssemblyLocation = GetType().Assembly.Location;
            RevitEnumUtils.Initialize();
            // Revit's main window becomes the owner of the file and configuration dialogs. If no
            // process object comes back, the handle from an earlier run is kept.
            Process currentProcess = Process.GetCurrentProcess();
            if (currentProcess != null)
            {
                mainWindowHandle = new WindowHandle(currentProcess.MainWindowHandle);
            }
            string userMessage;
            string detailMessage;
            // If the debugger can't start, its user message and detail message go into a warning
            // dialog and the command fails before any file name is requested. The detail text
            // fills the expandable section only when it is non-empty.
            if (Debugger.Initialize(null, out userMessage, out detailMessage) == false)
            {
                TaskDialog td = new TaskDialog("Error Report");
                td.Id = "Error_Report";
                td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                td.Title = Properties.LanguageText.ResourceManager.GetString("Export.Title01");
                td.TitleAutoPrefix = true;
                td.AllowCancellation = true;
                td.MainInstruction = Properties.LanguageText.ResourceManager.GetString("Export.ErrorMessage10");
                td.MainContent = userMessage;
                if (!String.IsNullOrEmpty(detailMessage)) td.ExpandedContent = detailMessage;
                td.CommonButtons = TaskDialogCommonButtons.Ok;
                td.DefaultButton = TaskDialogResult.Ok;
                td.Show();
                return Autodesk.Revit.UI.Result.Failed;
            }
            // From here on, every exit path ends with Debugger.End, including the early return for
            // a dismissed file dialog.
            StopWatch.Initialize();
            ExportSettings.Initialize();
            // An empty name means the save dialog was not confirmed. The command returns Cancelled
            // before any link is unloaded or any document is opened.
            string filename = GetExportFileName();
            if (String.IsNullOrEmpty(filename))
            {
                Debugger.End();
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            if (Application.Debug)
            {
                // Bottleneck profiling is initialized only when Application.Debug is set. The
                // SelectCategory, Enter and Leave calls below are made either way.
                BottleNeckChecker.Initialize();
            }
            // Settings for this host document are loaded only once a target file is known.
            ExportSettings.Load(this, mainDocument);
            Autodesk.Revit.UI.Result result = Autodesk.Revit.UI.Result.Succeeded;
            // Both dictionaries are filled by GetExportDocuments: instance infos keyed by link
            // instance id, and type infos keyed by link type id, each with an extra entry 0 for
            // the host. They are declared outside the try so the finally block can still roll back
            // and close whatever was opened when a later step throws.
            Dictionary<int, LinkInstanceInfo> linkInstanceInfos = new Dictionary<int, LinkInstanceInfo>();
            Dictionary<int, LinkTypeInfo> linkTypeInfos = new Dictionary<int, LinkTypeInfo>();
            // Holds the link types unloaded by GetExportDocuments. The finally block reloads each
            // one, so the host's links come back even after a failure or a cancel.
            List<int> unloadedLinkTypeIds = new List<int>();
            // Titles of family documents that were already open before anything was exported. The
            // scan runs first so that only the user's own families are recorded.
            HashSet<string> openedFamilyTitles = new HashSet<string>();
            foreach (Autodesk.Revit.DB.Document document in uiApplication.Application.Documents)
            {
                if (document.IsFamilyDocument)
                {
                    openedFamilyTitles.Add(document.Title);
                }
            }
            // Default output format for this run. Execute uses this copy to choose the progress
            // section for closing families.
            uint exportFileVersion = FileFormat.Version_4_3;
            // ExportMain fills this with the family documents produced during family analysis.
            // They are closed and disposed in the finally block.
            List<Autodesk.Revit.DB.Document> needCloseFamilyDocuments = null;
            // Both are passed by reference. ExportMain reports the export file's temporary folder
            // so it can be deleted afterwards, and writes a user-facing failure message into
            // messageFilePath; the catch below overwrites that with the exception text.
            string temporaryFolderPath = "";
            string messageFilePath = "";
            try
            {
                BottleNeckChecker.SelectCategory("CollectElement");
                // Link discovery, unloading and opening happen before ExportMain so that the
                // configuration dialog can list categories from every opened document.
                GetExportDocuments(linkInstanceInfos, linkTypeInfos, unloadedLinkTypeIds);
                result = ExportMain(filename, exportFileVersion, linkInstanceInfos, linkTypeInfos, ref needCloseFamilyDocuments, ref temporaryFolderPath, ref messageFilePath);
            }
            catch (Exception e)
            {
                // The exception text becomes the content of the file error dialog shown after
                // cleanup.
                messageFilePath = e.Message;
                result = Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                // Detached here too, in case the symbol export threw while it was attached.
                uiApplication.DialogBoxShowing -= OnDialogBoxShowing;
                // Transactions left in the Started state by a cancelled or failed stage are rolled
                // back first, before the documents they belong to are closed in the next loop.
                foreach (LinkTypeInfo linkTypeInfo in linkTypeInfos.Values)
                {
                    if ((linkTypeInfo.Transaction != null) && (linkTypeInfo.Transaction.GetStatus() == TransactionStatus.Started))
                        linkTypeInfo.Transaction.RollBack();
                }
                foreach (LinkTypeInfo linkTypeInfo in linkTypeInfos.Values)
                {
                    // Entry 0 holds mainDocument itself, which stays open. Every other entry is a
                    // link file opened by GetExportDocuments; it is closed without saving, and any
                    // error from closing is ignored.
                    if (linkTypeInfo.Id == 0)
                        continue;
                    if (linkTypeInfo.Document != null)
                    {
                        try
                        {
                            linkTypeInfo.Document.Close(false);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
                // Reloads every link type that GetExportDocuments unloaded, whether the unload was
                // local or full. Ids that no longer resolve to a RevitLinkType are skipped.
                foreach (int linkTypeId in unloadedLinkTypeIds)
                {
                    Autodesk.Revit.DB.RevitLinkType linkType = mainDocument.GetElement(new ElementId((long)linkTypeId)) as Autodesk.Revit.DB.RevitLinkType;
                    if (linkType != null)
                    {
                        linkType.Load();
                    }
                }
                // A non-null handle means ExportMain reached its progress dialog. That happens
                // only after it has created needCloseFamilyDocuments, so the list exists here.
                if (progressHandle != null)
                {
                    StopWatch.Start("Close families");
                    // Family cleanup reuses the dialog's last section. With exportFileVersion at
                    // version 4 or later, the DWG section is present and the index is 4; otherwise
                    // it is 3. The section steps once per family document.
                    ProgressDialog.SetSection(progressHandle, exportFileVersion >= FileFormat.Version_4 ? 4 : 3, needCloseFamilyDocuments.Count);
                    foreach (Autodesk.Revit.DB.Document document in needCloseFamilyDocuments)
                    {
                        ProgressDialog.PerformStep(progressHandle);
                        // A family the user already had open, matched by title, is only disposed
                        // and not closed. All others are closed without saving, and errors from
                        // closing are logged rather than thrown.
                        if (!openedFamilyTitles.Contains(document.Title))
                        {
                            try
                            {
                                document.Close(false);
                            }
                            catch (Exception e)
                            {
                                Debugger.AddException(e);
                            }
                        }
                        document.Dispose();
                    }
                    StopWatch.Stop("Close families");
                }
                // Deletes the export file's temporary folder and everything inside it. A failure
                // is logged and does not change the result.
                if (!String.IsNullOrEmpty(temporaryFolderPath))
                {
                    try
                    {
                        System.IO.Directory.Delete(temporaryFolderPath, true);
                    }
                    catch (Exception e)
                    {
                        Debugger.AddException(e);
                    }
                }
                // When ProgressDialog.End returns false, a Succeeded result is downgraded to
                // Cancelled. Failed and Cancelled results are kept as they are.
                if (ProgressDialog.End(progressHandle) == false)
                {
                    if (result == Autodesk.Revit.UI.Result.Succeeded)
                    {
                        result = Autodesk.Revit.UI.Result.Cancelled;
                    }
                }
            }
            // Profiling data is written on every path that reaches this point, including failed
            // and cancelled runs.
            BottleNeckChecker.OutputXml("Export", "BottleNeck");
            string debugWarningLogPath = "";
            // Debugger writes its warning log only after a successful export. When it reports that
            // a log was written, a warning dialog shows the log path and offers a command link
            // that opens it.
            if ((result == Autodesk.Revit.UI.Result.Succeeded) && Debugger.WriteLogFile(filename, "Export", ExportSettings.DebugWarningLog, out debugWarningLogPath))
            {
                TaskDialog td = new TaskDialog("Error Report");
                td.Id = "Error_Report";
                td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                td.Title = Properties.LanguageText.ResourceManager.GetString("Export.Title01");
                td.TitleAutoPrefix = true;
                td.AllowCancellation = true;
                td.MainInstruction = Properties.LanguageText.ResourceManager.GetString("Export.ErrorMessage06");
                td.MainContent = Properties.LanguageText.ResourceManager.GetString("Export.ErrorMessage07") + "\n\n" + debugWarningLogPath;
                td.CommonButtons = TaskDialogCommonButtons.Ok;
                td.DefaultButton = TaskDialogResult.Ok;
                td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, Properties.LanguageText.ResourceManager.GetString("Export.ErrorMessage08"));
                // Show returns the chosen button or link as a TaskDialogResult, so both sides are
                // cast to int to compare against the command link id.
                if ((int)td.Show() == (int)TaskDialogCommandLinkId.CommandLink1)
                {
                    try
                    {
                        // With UseShellExecute, the log opens in whatever program the system
                        // associates with its file type. Any launch error is shown in a message
                        // box and not rethrown.
                        ProcessStartInfo processStartInfo = new ProcessStartInfo(debugWarningLogPath);
                        processStartInfo.UseShellExecute = true;
                        Process.Start(processStartInfo);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Properties.LanguageText.ResourceManager.GetString("Export.Title01"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            // A Failed result shows messageFilePath, which holds either ExportMain's localized
            // message or the caught exception text. A Cancelled result shows no dialog.
            if (result == Autodesk.Revit.UI.Result.Failed)
            {
                TaskDialog td = new TaskDialog("File Error Report");
                td.Id = "File_Error_Report";
                td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                td.Title = Properties.LanguageText.ResourceManager.GetString("Export.Title01");
                td.TitleAutoPrefix = true;
                td.AllowCancellation = true;
                td.MainInstruction = Properties.LanguageText.ResourceManager.GetString("Export.ErrorMessage09");
                td.MainContent = messageFilePath;
                td.CommonButtons = TaskDialogCommonButtons.Ok;
                td.DefaultButton = TaskDialogResult.Ok;
                td.Show();
            }
            // Closes the debugger session opened at the start. The stopwatch summary appears only
            // when Application.Debug is set.
            Debugger.End();
            if (Application.Debug)
            {
                StopWatch.ShowDialog("Export");
            }
            return result;
        }

        /// <summary>
        /// Runs the export stages in order: choose documents and elements, convert elements,
        /// analyze MEP families, optionally export DWG symbols, and save. A stage that returns
        /// anything other than Succeeded stops the rest, and Execute cleans up the leftovers. The
        /// ref parameters hand back what Execute must clean up or show: family documents to close,
        /// the temporary folder, and a failure message.
        /// </summary>
        private Autodesk.Revit.UI.Result ExportMain(string filename, uint version, Dictionary<int, LinkInstanceInfo> linkInstanceInfos, Dictionary<int, LinkTypeInfo> linkTypeInfos, ref List<Autodesk.Revit.DB.Document> needCloseFamilyDocuments, ref string temporaryFolder, ref string message)
        {
            // Created first so that Execute's cleanup can iterate it even when this method returns
            // early.
            needCloseFamilyDocuments = new List<Autodesk.Revit.DB.Document>();
            View activeView = uiDocument.ActiveView;
            // Without an active view the command fails with a message. The configuration dialog
            // and the view-based collectors both take this view.
            if (activeView == null)
            {
                message = Properties.LanguageText.ResourceManager.GetString("Export.ErrorMessage03");
                return Autodesk.Revit.UI.Result.Failed;
            }
            StopWatch.Start("Detach link documents");
            // One contents object is created up front for each link instance, plus key 0 for the
            // host. Later steps look them up by instance id, so two instances of the same link get
            // separate contents that share one opened document.
            Dictionary<int, ExportDocumentContents> contentsDictionary = new Dictionary<int, ExportDocumentContents>();
            foreach (int linkInstanceId in linkInstanceInfos.Keys)
            {
                contentsDictionary[linkInstanceId] = new ExportDocumentContents(linkInstanceId);
            }
            Dictionary<int, Autodesk.Revit.DB.Document> exportDocuments = new Dictionary<int, Autodesk.Revit.DB.Document>();
            Dictionary<int, List<ElementId>> exportElements = new Dictionary<int, List<ElementId>>();
            bool isSaveModel = false;
            bool isSaveLink = false;
            // Configuration path. The dialog lists categories from every opened document,
            // including the host, which is entry 0 of linkTypeInfos.
            if (isExportSelect == false)
            {
                List<Autodesk.Revit.DB.Document> linkTypeDocuments = new List<Autodesk.Revit.DB.Document>();
                foreach (LinkTypeInfo linkTypeInfo in linkTypeInfos.Values)
                {
                    linkTypeDocuments.Add(linkTypeInfo.Document);
                }
                ExportConfigurationDialog exportConfigurationDialog = new ExportConfigurationDialog(activeView);
                exportConfigurationDialog.SetCategories(linkTypeDocuments);
                ExportSettings.LoadToConfigurationDialogFromExportSettings(exportConfigurationDialog);
                BottleNeckChecker.Parse();
                DialogResult dialogResult = exportConfigurationDialog.ShowDialog(MainWindowHandle);
                BottleNeckChecker.Restart();
                // Settings are copied back and saved before the dialog result is checked, so
                // choices made in a cancelled dialog still persist.
                ExportSettings.SaveToExportSettingsFromConfigurationDialog(exportConfigurationDialog);
                ExportSettings.Save();
                if (dialogResult != DialogResult.OK)
                {
                    return Autodesk.Revit.UI.Result.Cancelled;
                }

                // IsSaveModel selects whole-model collection instead of active-view collection.
                // IsSaveLink adds the link instances; without it, only key 0 is processed.
                isSaveModel = exportConfigurationDialog.IsSaveModel;
                isSaveLink = exportConfigurationDialog.IsSaveLink;
                foreach (int linkInstanceId in linkInstanceInfos.Keys)
                {
                    if ((isSaveLink == false) && (linkInstanceId != 0))
                        continue;
                    var linkInstanceInfo = linkInstanceInfos[linkInstanceId];

                    LinkTypeInfo linkTypeInfo;
                    // An instance whose link type wasn't opened (not loaded, or failed to open)
                    // has no type info. It is skipped and gets no entry in exportDocuments or
                    // exportElements.
                    if (!linkTypeInfos.TryGetValue(linkInstanceInfo.LinkTypeId, out linkTypeInfo))
                    {
                        continue;
                    }
                    // Current contents is switched before collecting because the collectors call
                    // the static ExportDocumentContents.AddWallSweep and AddOpening.
                    ExportDocumentContents.SetCurrentContents(contentsDictionary[linkInstanceId]);
                    exportDocuments[linkInstanceId] = linkTypeInfo.Document;
                    if (isSaveModel)
                    {
                        // In whole-model mode, each document, host or link, is collected entirely,
                        // with no view test.
                        exportElements[linkInstanceId] = GetExportElementsFromModel(exportDocuments[linkInstanceId]);
                    }
                    else
                    {
                        // The host's view can't scope a collector on a linked document. Links are
                        // therefore clipped by their bounding boxes against the view range or
                        // section box, shifted by the instance offset, while the host uses a
                        // collector scoped to the active view.
                        if (linkInstanceId != 0)
                            exportElements[linkInstanceId] = GetExportElementsFromActiveViewForLinkDocument(exportDocuments[linkInstanceId], linkInstanceInfos[linkInstanceId].ExternalOffset, activeView);
                        else
                            exportElements[linkInstanceId] = GetExportElementsFromActiveView(exportDocuments[linkInstanceId], activeView);
                    }
                }
            }
            else
            {
                // Selection path: the host contributes the selected elements, and each link
                // instance that is itself selected contributes its entire model.
                ExportDocumentContents.SetCurrentContents(contentsDictionary[0]);
                exportDocuments[0] = mainDocument;
                exportElements[0] = GetExportElementsFromSelection();
                foreach (int linkInstanceId in linkInstanceInfos.Keys)
                {
                    if (linkInstanceId == 0)
                        continue;
                    if (linkInstanceInfos[linkInstanceId].Selection == false)
                        continue;
                    var linkInstanceInfo = linkInstanceInfos[linkInstanceId];

                    LinkTypeInfo linkTypeInfo;
                    if (!linkTypeInfos.TryGetValue(linkInstanceInfo.LinkTypeId, out linkTypeInfo))
                    {
                        continue;
                    }
                    ExportDocumentContents.SetCurrentContents(contentsDictionary[linkInstanceId]);
                    exportDocuments[linkInstanceId] = linkTypeInfo.Document;
                    exportElements[linkInstanceId] = GetExportElementsFromModel(exportDocuments[linkInstanceId]);
                }
            }
            StopWatch.Stop("Detach link documents");

            // When Application.Debug is set, the version used for the rest of this method comes
            // from settings. Execute's own copy stays unchanged.
            if (Application.Debug)
            {
                version = ExportSettings.DebugSaveVersion;
            }
            // The export fails if no document produced any element, with a different message for
            // view collection and for selection. Levels, grids and rooms are not counted here
            // because they are collected later.
            bool hasExportElements = false;
            foreach (int linkInstanceId in exportElements.Keys)
            {
                if (exportElements[linkInstanceId].Count > 0)
                {
                    hasExportElements = true;
                    break;
                }
            }
            if (!hasExportElements)
            {
                if (isExportSelect == false)
                    message = Properties.LanguageText.ResourceManager.GetString("Export.ErrorMessage03");
                else
                    message = Properties.LanguageText.ResourceManager.GetString("Export.ErrorMessage01");
                return Autodesk.Revit.UI.Result.Failed;
            }
            // Section order fixes the indexes used later: 0 is element conversion, 1 is family
            // analysis, and 2 is DWG export, present only for version 4 and later. Saving and
            // closing families follow: at 3 and 4 for version 4, or at 2 and 3 below it. The first
            // section's third argument is 600 from version 4 on, otherwise 700. The last two
            // sections use NoCancel.
            List<ProgressDialog.SectionInfo> progressSections = new List<ProgressDialog.SectionInfo>();
            progressSections.Add(new ProgressDialog.SectionInfo(Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Message02"), Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Text01"), version >= FileFormat.Version_4 ? 600 : 700, ProgressDialog.SectionInfo.CancelModes.AfterResponse));
            progressSections.Add(new ProgressDialog.SectionInfo(Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Message03"), Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Text01"), 200, ProgressDialog.SectionInfo.CancelModes.AfterResponse));
            if (version >= FileFormat.Version_4)
            {
                progressSections.Add(new ProgressDialog.SectionInfo(Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Message04"), Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Text01"), 100, ProgressDialog.SectionInfo.CancelModes.AfterResponse));
            }
            progressSections.Add(new ProgressDialog.SectionInfo(Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Message05"), Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Text02"), 50, ProgressDialog.SectionInfo.CancelModes.NoCancel));
            progressSections.Add(new ProgressDialog.SectionInfo(Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Message06"), Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Text01"), 50, ProgressDialog.SectionInfo.CancelModes.NoCancel));
            // From this point progressHandle is set, which tells Execute's cleanup to close the
            // family documents through the last section.
            progressHandle = ProgressDialog.Start(Properties.LanguageText.ResourceManager.GetString("Export.Title01"), Properties.LanguageText.ResourceManager.GetString("Export.ProgressDialog.Message01"), progressSections);

            Autodesk.Revit.UI.Result result = Autodesk.Revit.UI.Result.Succeeded;
            StopWatch.Start("Export elements");
            // The temporary folder is captured before any stage runs, so Execute can delete it
            // even if conversion fails or is cancelled.
            ExportDocumentFile revitFile = new ExportDocumentFile();
            temporaryFolder = revitFile.File.TemporaryFolder;
            result = ExportMain_ExportElements(version, activeView, isSaveModel, revitFile, linkInstanceInfos, linkTypeInfos, contentsDictionary, exportDocuments, exportElements);
            StopWatch.Stop("Export elements");
            if (result != Autodesk.Revit.UI.Result.Succeeded)
                return result;
            StopWatch.Start("Analyzing families");
            // Section 1 expects one step per entry in each document's SaveMepFamilyIDs. For
            // example, 3 families in the host and 2 in one link give 5 steps.
            int totalMEPFamilyCount = 0;
            foreach (int linkInstanceId in exportDocuments.Keys)
            {
                var contents = contentsDictionary[linkInstanceId];
                totalMEPFamilyCount += contents.SaveMepFamilyIDs.Count;
            }
            ProgressDialog.SetSection(progressHandle, 1, totalMEPFamilyCount);
            // Receives, per family id, whether the family holds annotation text. The DWG stage
            // exports symbols only for families marked true.
            Dictionary<int, bool> containsAnnotationTextOfMEPFamilies = new Dictionary<int, bool>();
            result = ExportMain_AnalyzeFamily(contentsDictionary, exportDocuments, exportElements, ref containsAnnotationTextOfMEPFamilies, needCloseFamilyDocuments);
            StopWatch.Stop("Analyzing families");
            if (result != Autodesk.Revit.UI.Result.Succeeded)
                return result;
            // DWG symbols are exported only from version 4 on and only when
            // ExportSettings.IsSaveSymbol is set.
            if ((version >= FileFormat.Version_4) && ExportSettings.IsSaveSymbol)
            {
                StopWatch.Start("Export DWG");
                result = ExportMain_ExportDWG(revitFile, linkTypeInfos, contentsDictionary, exportDocuments, exportElements, containsAnnotationTextOfMEPFamilies);
                StopWatch.Stop("Export DWG");
                if (result != Autodesk.Revit.UI.Result.Succeeded)
                    return result;
            }
            // The save runs in section 3 when the DWG section exists, otherwise in section 2, with
            // 100 steps handed to revitFile.Save.
            ProgressDialog.SetSection(progressHandle, (version >= FileFormat.Version_4) ? 3 : 2, 100);
            StopWatch.Start("Save file");
            BottleNeckChecker.SelectCategory("SaveFile");
            BottleNeckChecker.Enter("-[Save]");
            // The file is written only after every earlier stage has succeeded.
            revitFile.Save(progressHandle, filename, version);
            BottleNeckChecker.Leave();
            StopWatch.Stop("Save file");
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Converts each document's chosen items into its ExportDocumentContents in two passes. The
        /// first pass gathers the lists, lifts elements to their top-level family instance, drops
        /// hidden categories and totals the progress steps. The second pass runs inside
        /// transactions opened on every document, feeds each list to the contents, and rolls
        /// everything back at the end. A cancel returns at once with the transactions still open;
        /// Execute rolls them back.
        /// </summary>
        private Autodesk.Revit.UI.Result ExportMain_ExportElements(uint version, View activeView, bool isSaveModel, ExportDocumentFile revitFile, Dictionary<int, LinkInstanceInfo> linkInstanceInfos, Dictionary<int, LinkTypeInfo> linkTypeInfos, Dictionary<int, ExportDocumentContents> contentsDictionary, Dictionary<int, Autodesk.Revit.DB.Document> exportDocuments, Dictionary<int, List<ElementId>> exportElements)
        {
            Dictionary<int, List<Category>> exportCategories = new Dictionary<int, List<Category>>();
            Dictionary<int, List<ElementId>> exportLevels = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportGrids = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportRooms = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportMEPSystems = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportMEPSystemTypes = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportMEPElementTypes = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportBoardTypes = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportMEPRouteTypes = new Dictionary<int, List<ElementId>>();
            int totalCount = 0;
            revitFile.SetApplication(uiApplication);
            foreach (int linkInstanceId in exportDocuments.Keys)
            {
                Autodesk.Revit.DB.Document document = exportDocuments[linkInstanceId];
                ExportDocumentContents contents = contentsDictionary[linkInstanceId];
                revitFile.AddContents(contents);
                ExportDocumentContents.SetCurrentContents(contents);
                // Only the host, key 0, supplies the file's location and project information.
                if (linkInstanceId == 0)
                {
                    revitFile.SetLocation(document);
                    revitFile.SetProjectInformation(document);
                }
                // The link instance's offset and orientation are copied into its contents. For the
                // host they are the empty point and the identity matrix.
                contents.ExternalOffset = linkInstanceInfos[linkInstanceId].ExternalOffset;
                contents.ExternalMatrix = linkInstanceInfos[linkInstanceId].ExternalMatrix;
                // Replaces the collected list with top-level family instances, so nested
                // components are exported through their parent.
                exportElements[linkInstanceId] = CollectSuperComponents(document, exportElements[linkInstanceId]);
                exportCategories[linkInstanceId] = GetExportCategories(document);
                exportLevels[linkInstanceId] = GetExportLevels(document);
                exportGrids[linkInstanceId] = GetExportGrids(document);
                exportRooms[linkInstanceId] = null;
                exportMEPSystems[linkInstanceId] = GetExportMEPSystems(document);
                exportMEPSystemTypes[linkInstanceId] = null;
                exportMEPElementTypes[linkInstanceId] = null;
                exportBoardTypes[linkInstanceId] = null;
                exportMEPRouteTypes[linkInstanceId] = null;
                // In selection mode, rooms come from the selection for the host only, and the MEP
                // system type, MEP element type, board type and route type lists stay empty.
                // Otherwise each list is collected from the whole document.
                if (isExportSelect)
                {
                    if (linkInstanceId == 0)
                        exportRooms[linkInstanceId] = GetExportRoomsFromSelection();
                    else
                        exportRooms[linkInstanceId] = new List<ElementId>();
                    exportMEPSystemTypes[linkInstanceId] = new List<ElementId>();
                    exportMEPElementTypes[linkInstanceId] = new List<ElementId>();
                    exportBoardTypes[linkInstanceId] = new List<ElementId>();
                    exportMEPRouteTypes[linkInstanceId] = new List<ElementId>();
                }
                else
                {
                    exportRooms[linkInstanceId] = GetExportRooms(document);
                    exportMEPSystemTypes[linkInstanceId] = GetExportMEPSystemTypes(document);
                    exportMEPElementTypes[linkInstanceId] = GetExportMEPElementTypes(document);
                    exportBoardTypes[linkInstanceId] = GetExportBoardTypes(document);
                    exportMEPRouteTypes[linkInstanceId] = GetExportMEPRouteTypes(document);
                }
                // When saving the whole model, hidden categories come from the export settings.
                // Otherwise they come from the active view, checked against this document's
                // categories. With no active view, nothing is initialized here.
                if (isSaveModel)
                {
                    contents.InitializeHiddenCategories(ExportSettings.ExportCategories);
                }
                else
                {
                    if (activeView != null)
                    {
                        contents.InitializeHiddenCategories(activeView, exportCategories[linkInstanceId]);
                    }
                }
                // Must run after hidden categories are initialized, because it asks
                // ExportDocumentContents.IsHiddenCategory which elements and rooms to drop. Both
                // lists are changed in place.
                CloseInspectionCategoryElements(document, exportElements[linkInstanceId], exportRooms[linkInstanceId]);
                // The section 0 total grows with the version. For example, 100 elements, 5 levels,
                // 4 grids and 10 rooms give 119 steps below version 2. From version 2, categories,
                // MEP systems, MEP system types and MEP element types are added. From
                // FileFormat.Version_4_2, board and route types are added as well.
                int elementCount = exportElements[linkInstanceId].Count + exportLevels[linkInstanceId].Count + exportGrids[linkInstanceId].Count + exportRooms[linkInstanceId].Count;
                if (version >= 2u)
                {
                    elementCount += exportCategories[linkInstanceId].Count;
                    elementCount += exportMEPSystems[linkInstanceId].Count;
                    elementCount += exportMEPSystemTypes[linkInstanceId].Count;
                    elementCount += exportMEPElementTypes[linkInstanceId].Count;
                }
                if (version >= FileFormat.Version_4_2)
                {
                    elementCount += exportBoardTypes[linkInstanceId].Count;
                    elementCount += exportMEPRouteTypes[linkInstanceId].Count;
                }
                totalCount += elementCount;
            }
            // Transactions are opened on every opened document, host included, because creating
            // the helper views below needs an open transaction. They are rolled back at the end,
            // which leaves the models unchanged.
            ExportMain_TransactionStart(linkTypeInfos);
            ProgressDialog.SetSection(progressHandle, 0, totalCount);
            foreach (int linkInstanceId in exportDocuments.Keys)
            {
                Autodesk.Revit.DB.Document document = exportDocuments[linkInstanceId];
                ExportDocumentContents contents = contentsDictionary[linkInstanceId];
                ExportDocumentContents.SetCurrentContents(contents);
                // The profiler label uses only the part of PathName after the last backslash; for
                // example, a path ending in Models\A.rvt gives A.rvt. A path with no backslash is
                // used whole.
                string documentName = document.PathName;
                int nameIndex = documentName.LastIndexOf('\\');
                if (nameIndex >= 0)
                {
                    documentName = documentName.Substring(nameIndex + 1);
                }
                BottleNeckChecker.SelectCategory("PrepareOutput\\" + documentName);
                // A failure to create either helper view is logged and conversion continues. The
                // false argument here differs from the true that the DWG stage passes when it
                // creates the plan again.
                try
                {
                    contents.CreateViewPlanForSymbolicCurve(document, false);
                }
                catch (Exception e)
                {
                    Debugger.AddException(e);
                }
                try
                {
                    contents.CreateViewThreeDimensionalForRebar(document);
                }
                catch (Exception e)
                {
                    Debugger.AddException(e);
                }
                // Each MEP system costs one progress step, but only electrical systems record
                // members.
                foreach (ElementId elementId in exportMEPSystems[linkInstanceId])
                {
                    if (ProgressDialog.PerformStep(progressHandle))
                        return Autodesk.Revit.UI.Result.Cancelled;
                    Autodesk.Revit.DB.MEPSystem element = document.GetElement(elementId) as Autodesk.Revit.DB.MEPSystem;
                    Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem = element as Autodesk.Revit.DB.Electrical.ElectricalSystem;
                    if (electricalSystem != null)
                    {
                        foreach (Autodesk.Revit.DB.Element memberElement in electricalSystem.Elements)
                        {
                            List<Connector> connectors = ExportElement.GetConnectors(memberElement);
                            if (connectors != null)
                            {
                                foreach (Connector connector in connectors)
                                {
                                    // For each member, wires reached through curve, logical or end
                                    // connectors are recorded under the system before the member
                                    // itself is.
                                    foreach (Connector refConnector in connector.AllRefs)
                                    {
                                        if (refConnector.ConnectorType == ConnectorType.Curve || refConnector.ConnectorType == ConnectorType.Logical || refConnector.ConnectorType == ConnectorType.End)
                                        {
                                            Autodesk.Revit.DB.Element connectedElement = refConnector.Owner;
                                            if ((connectedElement != null) && (connectedElement is Autodesk.Revit.DB.Electrical.Wire))
                                            {
                                                contents.AddElementOfSystem(connectedElement, element);
                                            }
                                        }
                                    }
                                }
                            }
                            contents.AddElementOfSystem(memberElement, element);
                        }
                    }
                }
                // Each element is wrapped on its own, so a conversion that fails is logged with
                // its element and the rest continue. A cancel from PerformStep returns Cancelled
                // at once.
                foreach (ElementId elementId in exportElements[linkInstanceId])
                {
                    if (ProgressDialog.PerformStep(progressHandle))
                        return Autodesk.Revit.UI.Result.Cancelled;
                    Autodesk.Revit.DB.Element element = document.GetElement(elementId);
                    try
                    {
                        BottleNeckChecker.SelectCategory("OutputElement\\" + element.Category.Name);
                        contents.AddElement(element, version);
                    }
                    catch (Exception e)
                    {
                        Debugger.AddException(e, element);
                    }
                }
                BottleNeckChecker.SelectCategory("OutputAttribute\\レベル");
                foreach (ElementId elementId in exportLevels[linkInstanceId])
                {
                    if (ProgressDialog.PerformStep(progressHandle))
                        return Autodesk.Revit.UI.Result.Cancelled;
                    // Levels and grids are added without per-item error handling; an exception
                    // here leaves the loop and reaches Execute's catch.
                    contents.AddLevel(document.GetElement(elementId) as Autodesk.Revit.DB.Level);
                }
                BottleNeckChecker.SelectCategory("OutputAttribute\\通り芯");
                foreach (ElementId elementId in exportGrids[linkInstanceId])
                {
                    if (ProgressDialog.PerformStep(progressHandle))
                        return Autodesk.Revit.UI.Result.Cancelled;
                    contents.AddGrid(document.GetElement(elementId) as Autodesk.Revit.DB.Grid);
                }
                // Rooms go through the compatible path only for formats older than
                // FileFormat.Version_3_1. For newer formats this loop is skipped.
                if (version < FileFormat.Version_3_1)
                {
                    BottleNeckChecker.SelectCategory("OutputAttribute\\部屋(旧式)");
                    foreach (ElementId elementId in exportRooms[linkInstanceId])
                    {
                        if (ProgressDialog.PerformStep(progressHandle))
                            return Autodesk.Revit.UI.Result.Cancelled;
                        try
                        {
                            contents.AddRoomCompatible(document.GetElement(elementId) as Autodesk.Revit.DB.Architecture.Room);
                        }
                        catch (Exception e)
                        {
                            Debugger.AddException(e, document.GetElement(elementId) as Autodesk.Revit.DB.Architecture.Room);
                        }
                    }
                }
                // Categories and MEP system and element types need format version 2 or later. MEP
                // element types go through a static method, not through the contents instance.
                if (version >= 2u)
                {
                    if (exportCategories != null)
                    {
                        foreach (Category category in exportCategories[linkInstanceId])
                        {
                            if (ProgressDialog.PerformStep(progressHandle))
                                return Autodesk.Revit.UI.Result.Cancelled;
                            contents.AddCategory(category);
                        }
                    }
                    BottleNeckChecker.SelectCategory("OutputAttribute\\MEPシステムタイプ");
                    if (exportMEPSystemTypes != null)
                    {
                        foreach (ElementId elementId in exportMEPSystemTypes[linkInstanceId])
                        {
                            if (ProgressDialog.PerformStep(progressHandle))
                                return Autodesk.Revit.UI.Result.Cancelled;
                            contents.AddMEPSystemType(document.GetElement(elementId) as Autodesk.Revit.DB.MEPSystemType);
                        }
                    }
                    BottleNeckChecker.SelectCategory("OutputAttribute\\MEPファミリタイプ");
                    if (exportMEPElementTypes != null)
                    {
                        foreach (ElementId elementId in exportMEPElementTypes[linkInstanceId])
                        {
                            if (ProgressDialog.PerformStep(progressHandle))
                                return Autodesk.Revit.UI.Result.Cancelled;
                            ExportDocumentContents.AddMEPElementType(document.GetElement(elementId) as Autodesk.Revit.DB.ElementType);
                        }
                    }
                }
                // Board types (wall, floor, ceiling and roof) and route types (pipe, flexible
                // pipe, duct, flexible duct, cable tray and conduit) need FileFormat.Version_4_2
                // or later.
                if (version >= FileFormat.Version_4_2)
                {
                    if (exportBoardTypes != null)
                    {
                        BottleNeckChecker.SelectCategory("OutputAttribute\\ボードタイプ");
                        foreach (ElementId elementId in exportBoardTypes[linkInstanceId])
                        {
                            if (ProgressDialog.PerformStep(progressHandle))
                                return Autodesk.Revit.UI.Result.Cancelled;
                            contents.AddBoardType(document.GetElement(elementId) as Autodesk.Revit.DB.ElementType);
                        }
                    }
                    if (exportMEPRouteTypes != null)
                    {
                        BottleNeckChecker.SelectCategory("OutputAttribute\\ルートタイプ");
                        foreach (ElementId elementId in exportMEPRouteTypes[linkInstanceId])
                        {
                            if (ProgressDialog.PerformStep(progressHandle))
                                return Autodesk.Revit.UI.Result.Cancelled;
                            contents.AddMEPRouteType(document.GetElement(elementId) as Autodesk.Revit.DB.ElementType);
                        }
                    }
                }
            }
            // Rolls back every transaction, discarding the helper views and any other change made
            // during conversion.
            ExportMain_TransactionRollBack(linkTypeInfos);
            BottleNeckChecker.SelectCategory(null);
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Analyzes each MEP family listed in every document's SaveMepFamilyIDs through
        /// AnalizeMEPFamily and records, per family id, whether it contains annotation text. A
        /// FailuresProcessing handler that deletes warnings stays attached for the duration and is
        /// removed in the finally block. That block also adds every returned family document to
        /// needCloseFamilyDocuments, so Execute closes them even when analysis throws.
        /// </summary>
        private Autodesk.Revit.UI.Result ExportMain_AnalyzeFamily(Dictionary<int, ExportDocumentContents> contentsDictionary, Dictionary<int, Autodesk.Revit.DB.Document> exportDocuments, Dictionary<int, List<ElementId>> exportElements, ref Dictionary<int, bool> containsAnnotationTextOfMEPFamilies, List<Autodesk.Revit.DB.Document> needCloseFamilyDocuments)
        {
            containsAnnotationTextOfMEPFamilies = new Dictionary<int, bool>();
            uiApplication.Application.FailuresProcessing += FailuresProcessing;
            Dictionary<string, Autodesk.Revit.DB.Document> tempMEPFamilies = new Dictionary<string, Autodesk.Revit.DB.Document>();
            bool isCancelled = false;
            try
            {
                foreach (int linkInstanceId in exportDocuments.Keys)
                {
                    Autodesk.Revit.DB.Document document = exportDocuments[linkInstanceId];
                    ExportDocumentContents contents = contentsDictionary[linkInstanceId];
                    foreach (ElementId familyId in contents.SaveMepFamilyIDs.Values)
                    {
                        // A cancel stops the current document's families and sets isCancelled. The
                        // method returns Cancelled only after the finally block has handed over
                        // the family documents.
                        if (ProgressDialog.PerformStep(progressHandle))
                        {
                            isCancelled = true;
                            break;
                        }
                        bool containsAnnotationText = false;
                        // The returned map names the family documents used for the analysis.
                        // Merging by key keeps one document per key; when a key repeats, the later
                        // one wins.
                        Dictionary<string, Autodesk.Revit.DB.Document> tempPaths = contents.AnalizeMEPFamily(document, familyId, ref containsAnnotationText);
                        foreach (string key in tempPaths.Keys)
                        {
                            tempMEPFamilies[key] = tempPaths[key];
                        }
                        // Keyed by the family's integer id. The DWG stage looks it up by
                        // RevitMEPFamily.ID.
                        containsAnnotationTextOfMEPFamilies[ElementIdUtils.ToIntValue(familyId)] = containsAnnotationText;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                foreach (string key in tempMEPFamilies.Keys)
                {
                    needCloseFamilyDocuments.Add(tempMEPFamilies[key]);
                }
                uiApplication.Application.FailuresProcessing -= FailuresProcessing;
            }
            if (isCancelled)
                return Autodesk.Revit.UI.Result.Cancelled;
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Exports one DWG per distinct annotation symbol among the MEP family instances whose
        /// family contains annotation text. Instances are grouped per document by family. Each
        /// instance is matched against the symbols already recorded for its family by MEP type and
        /// annotation parameters; only an unmatched one is isolated in the symbol plan view and
        /// exported. Every instance id joins its symbol's TargetElementIds, and all view changes
        /// are rolled back at the end.
        /// </summary>
        private Autodesk.Revit.UI.Result ExportMain_ExportDWG(ExportDocumentFile revitFile, Dictionary<int, LinkTypeInfo> linkTypeInfos, Dictionary<int, ExportDocumentContents> contentsDictionary, Dictionary<int, Autodesk.Revit.DB.Document> exportDocuments, Dictionary<int, List<ElementId>> exportElements, Dictionary<int, bool> containsAnnotationTextOfMEPFamilies)
        {
            // Transactions are opened on every document because the symbol plan view is created
            // again below.
            ExportMain_TransactionStart(linkTypeInfos);
            // Maps instance id to a map from family id to instance ids. The inner key is the
            // Family id of the instance's symbol, held in the variable named familySymbol.
            Dictionary<int, Dictionary<int, List<ElementId>>> exportElementInfos = new Dictionary<int, Dictionary<int, List<ElementId>>>();
            foreach (int linkInstanceId in exportElements.Keys)
            {
                Autodesk.Revit.DB.Document document = exportDocuments[linkInstanceId];
                ExportDocumentContents contents = contentsDictionary[linkInstanceId];
                Dictionary<int, List<ElementId>> exportDwgElements = new Dictionary<int, List<ElementId>>();
                foreach (ElementId elementId in exportElements[linkInstanceId])
                {
                    Autodesk.Revit.DB.FamilyInstance familyInstance = document.GetElement(elementId) as Autodesk.Revit.DB.FamilyInstance;
                    if (familyInstance != null)
                    {
                        if (familyInstance.Symbol != null)
                        {
                            ElementId familySymbol = familyInstance.Symbol.Family.Id;
                            SelveFen.Documents.RevitMEPFamily mepFamily;
                            if (contents.Contents.MEPFamilies.TryGetValue(ElementIdUtils.ToIntValue(familySymbol), out mepFamily))
                            {
                                bool containsAnnotationText;
                                // Only families that analysis marked as containing annotation text
                                // are grouped. Families missing from the map, or not converted
                                // into MEPFamilies, are skipped.
                                if (containsAnnotationTextOfMEPFamilies.TryGetValue(mepFamily.ID, out containsAnnotationText))
                                {
                                    if (containsAnnotationText)
                                    {
                                        List<ElementId> exportDwgElement = null;
                                        if (!exportDwgElements.TryGetValue(ElementIdUtils.ToIntValue(familySymbol), out exportDwgElement))
                                        {
                                            exportDwgElement = new List<ElementId>();
                                            exportDwgElements[ElementIdUtils.ToIntValue(familySymbol)] = exportDwgElement;
                                        }
                                        exportDwgElement.Add(elementId);
                                    }
                                }
                            }
                        }
                    }
                }
                exportElementInfos[linkInstanceId] = exportDwgElements;
            }
            // Section 2 expects one step per grouped instance, summed over all documents and
            // families.
            int totalCount = 0;
            foreach (int linkInstanceId in exportElementInfos.Keys)
            {
                foreach (int familySymbol in exportElementInfos[linkInstanceId].Keys)
                {
                    totalCount += exportElementInfos[linkInstanceId][familySymbol].Count;
                }
            }
            ProgressDialog.SetSection(progressHandle, 2, totalCount);
            // While attached, the handler answers Revit's temporary view mode export prompt, so
            // the isolated exports below run without waiting for the user.
            uiApplication.DialogBoxShowing += OnDialogBoxShowing;
            bool isCancelled = false;
            foreach (int linkInstanceId in exportDocuments.Keys)
            {
                if (isCancelled == true)
                {
                    break;
                }
                Autodesk.Revit.DB.Document document = exportDocuments[linkInstanceId];
                ExportDocumentContents contents = contentsDictionary[linkInstanceId];
                // A document whose contents give no temporary DWG folder is skipped entirely.
                string documentTemporaryFolderPath = contents.GetTemporaryDWGFolder(revitFile.File);
                if (String.IsNullOrEmpty(documentTemporaryFolderPath))
                {
                    continue;
                }
                string documentName = document.PathName;
                int nameIndex = documentName.LastIndexOf('\\');
                if (nameIndex >= 0)
                {
                    documentName = documentName.Substring(nameIndex + 1);
                }
                BottleNeckChecker.SelectCategory("ExportDWG\\" + documentName);
                try
                {
                    contents.CreateViewPlanForSymbolicCurve(document, true);
                }
                catch (Exception e)
                {
                    Debugger.AddException(e);
                }
                List<ElementId> exportViewIds = new List<ElementId>();
                // The plan view created above is the only view exported. If it couldn't be
                // created, the document is skipped.
                Autodesk.Revit.DB.ViewPlan viewPlan = contents.ViewPlanForSymbolicCurve;
                if (viewPlan == null)
                    continue;
                exportViewIds.Add(viewPlan.Id);
                Dictionary<int, List<int>> localContentsMepFamilyIds = new Dictionary<int, List<int>>();
                foreach (int familySymbol in exportElementInfos[linkInstanceId].Keys)
                {
                    if (isCancelled == true)
                    {
                        break;
                    }
                    // The family id came from MEPFamilies when the groups were built, so the
                    // lookup finds the same entry. A null entry is skipped.
                    SelveFen.Documents.RevitMEPFamily mepFamily = contents.Contents.MEPFamilies[familySymbol];
                    if (mepFamily == null)
                    {
                        continue;
                    }
                    BottleNeckChecker.Enter("-[ExportFamily] : " + mepFamily.Name);
                    foreach (ElementId elementId in exportElementInfos[linkInstanceId][familySymbol])
                    {
                        if (ProgressDialog.PerformStep(progressHandle))
                        {
                            isCancelled = true;
                            break;
                        }
                        Autodesk.Revit.DB.FamilyInstance instance = document.GetElement(elementId) as Autodesk.Revit.DB.FamilyInstance;
                        if ((instance == null) || (instance.Symbol == null))
                        {
                            continue;
                        }
                        // Instances that weren't converted to a RevitMEPPartsInstance during
                        // element conversion are skipped, but they still use up a progress step.
                        SelveFen.Elements.RevitMEPPartsInstance contentInstance = contents.Contents.Elements[ElementIdUtils.ToIntValue(elementId)] as SelveFen.Elements.RevitMEPPartsInstance;
                        if (contentInstance == null)
                        {
                            continue;
                        }
                        BottleNeckChecker.Enter("-[AnnotationSymbolDWGInfo]", instance);
                        SelveFen.Documents.RevitAnnotationSymbolDWGInfo mepFamilyProperty = null;
                        // An existing entry is reused when its instance has the same MEPTypeID and
                        // EqualsForAnnotationSymbol reports equal parameters. For example, ten
                        // instances of one type with equal annotation parameters produce a single
                        // DWG, named after the first instance's id, whose TargetElementIds lists
                        // all ten.
                        foreach (Int32 mepFamilyPropertyKey in mepFamily.AnnotationSymbolDWGInfos.Keys)
                        {
                            SelveFen.Elements.RevitMEPPartsInstance targetInstance = contents.Contents.Elements[mepFamilyPropertyKey] as SelveFen.Elements.RevitMEPPartsInstance;
                            if (targetInstance == null)
                            {
                                continue;
                            }
                            if (targetInstance.MEPTypeID == contentInstance.MEPTypeID)
                            {
                                if (targetInstance.Parameters.EqualsForAnnotationSymbol(contentInstance.Parameters))
                                {
                                    mepFamilyProperty = mepFamily.AnnotationSymbolDWGInfos[mepFamilyPropertyKey];
                                    break;
                                }
                            }
                        }
                        // A new symbol entry copies the instance's point, normal and vector and is
                        // keyed by the instance id, which also names its DWG file.
                        if (mepFamilyProperty == null)
                        {
                            mepFamilyProperty = new SelveFen.Documents.RevitAnnotationSymbolDWGInfo();
                            mepFamilyProperty.Offset = contentInstance.Point;
                            mepFamilyProperty.Normal = contentInstance.Normal;
                            mepFamilyProperty.Vector = contentInstance.Vector;
                            mepFamily.AnnotationSymbolDWGInfos[ElementIdUtils.ToIntValue(elementId)] = mepFamilyProperty;

                            // The isolate is made inside a sub-transaction and rolled back right
                            // after the export, so the next instance starts from a view with
                            // nothing isolated. The outer transaction stays open throughout.
                            Autodesk.Revit.DB.SubTransaction contentsSubTransaction = new Autodesk.Revit.DB.SubTransaction(document);
                            contentsSubTransaction.Start();
                            BottleNeckChecker.Enter("-[IsolateElementsTemporary]", instance);
                            List<ElementId> isolateElementIds = new List<ElementId>();
                            isolateElementIds.Add(elementId);
                            viewPlan.IsolateElementsTemporary(isolateElementIds);
                            BottleNeckChecker.Leave();
                            BottleNeckChecker.Enter("-[Export]", instance);
                            Autodesk.Revit.DB.DWGExportOptions dwgExportOptions = new Autodesk.Revit.DB.DWGExportOptions();
                            dwgExportOptions.FileVersion = Autodesk.Revit.DB.ACADVersion.R2018;
                            // Writes into the document's temporary DWG folder, using the element's
                            // integer id as the file name. Only the symbol plan view is exported,
                            // in the ACADVersion.R2018 DWG format.
                            document.Export(documentTemporaryFolderPath, ElementIdUtils.ToIntValue(elementId).ToString(), exportViewIds, dwgExportOptions);
                            BottleNeckChecker.Leave();

                            contentsSubTransaction.RollBack();
                        }
                        // Runs for both reused and new entries, so every grouped, converted
                        // instance ends up listed under exactly one symbol entry.
                        mepFamilyProperty.TargetElementIds.Add(ElementIdUtils.ToIntValue(elementId));
                        BottleNeckChecker.Leave();
                    }
                    // After each family, every *.pcp file in the folder is deleted. Errors from
                    // deleting are ignored.
                    IEnumerable<string> pcpPaths = System.IO.Directory.EnumerateFiles(documentTemporaryFolderPath, @"*.pcp");
                    foreach (string pcpPath in pcpPaths)
                    {
                        try
                        {
                            System.IO.File.Delete(pcpPath);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    BottleNeckChecker.Leave();
                }
            }
            // The handler is detached and the transactions rolled back even when a cancel broke
            // out of the loops.
            uiApplication.DialogBoxShowing -= OnDialogBoxShowing;
            ExportMain_TransactionRollBack(linkTypeInfos);
            if (isCancelled)
                return Autodesk.Revit.UI.Result.Cancelled;
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Opens a transaction named Export on every document in linkTypeInfos, host included. Its
        /// failure options clear failures after rollback and route failures to
        /// DeleteElementFailuresPreprocessor. A document whose transaction can't be started or
        /// configured gets a null Transaction, which the rollback code skips.
        /// </summary>
        private void ExportMain_TransactionStart(Dictionary<int, LinkTypeInfo> linkTypeInfos)
        {
            foreach (LinkTypeInfo linkTypeInfo in linkTypeInfos.Values)
            {
                Transaction transaction = null;
                try
                {
                    transaction = new Transaction(linkTypeInfo.Document);
                    transaction.Start("Export");
                    var options = transaction.GetFailureHandlingOptions();
                    options.SetClearAfterRollback(true);
                    options.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
                    transaction.SetFailureHandlingOptions(options);
                }
                catch (Exception e)
                {
                    transaction = null;
                }
                linkTypeInfo.Transaction = transaction;
            }
        }

        /// <summary>
        /// Rolls back each transaction still in the Started state and clears every stored
        /// transaction, so the next TransactionStart begins from null. Entries that have no
        /// transaction are left alone.
        /// </summary>
        private void ExportMain_TransactionRollBack(Dictionary<int, LinkTypeInfo> linkTypeInfos)
        {
            foreach (LinkTypeInfo linkTypeInfo in linkTypeInfos.Values)
            {
                if (linkTypeInfo.Transaction != null)
                {
                    if (linkTypeInfo.Transaction.GetStatus() == TransactionStatus.Started)
                    {
                        BottleNeckChecker.Enter("-[Transaction.RollBack]");
                        linkTypeInfo.Transaction.RollBack();
                        BottleNeckChecker.Leave();
                    }
                    linkTypeInfo.Transaction = null;
                }
            }
        }

        /// <summary>
        /// Answers the Revit task dialog with id TaskDialog_Really_Print_Or_Export_Temp_View_Modes
        /// by choosing its second command link, so the DWG export of an isolated view continues
        /// without user input. Every other dialog is left to Revit.
        /// </summary>
        void OnDialogBoxShowing(object sender, Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs e)
        {
            var tdArgs = e as Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs;
            if ((tdArgs != null) && (tdArgs.DialogId == "TaskDialog_Really_Print_Or_Export_Temp_View_Modes"))
            {
                e.OverrideResult((int)TaskDialogResult.CommandLink2);
            }
        }

        /// <summary>
        /// Attached only during family analysis. When a failure batch contains any messages, all
        /// warnings in it are deleted; errors are left to Revit's normal handling. A missing
        /// accessor or an empty batch is ignored.
        /// </summary>
        void FailuresProcessing(object sender, Autodesk.Revit.DB.Events.FailuresProcessingEventArgs e)
        {
            FailuresAccessor accessor = e.GetFailuresAccessor();
            if (accessor == null)
                return;

            IList<FailureMessageAccessor> failureMessages = accessor.GetFailureMessages();
            if (failureMessages.Count == 0)
            {
                return;
            }
            else
            {
                accessor.DeleteAllWarnings();
                return;
            }
        }

        /// <summary>
        /// Fills the instance and type dictionaries and the unloaded list in passes over the host's
        /// link instances. It records each instance with its offset, orientation and selection
        /// state; registers each loaded link type with its absolute path; unloads those types; then
        /// opens each path as a standalone document detached from central with worksets discarded.
        /// Types whose file fails to open are removed. Entry 0 for the host is added last.
        /// </summary>
        private void GetExportDocuments(Dictionary<int, LinkInstanceInfo> linkInstanceInfos, Dictionary<int, LinkTypeInfo> linkTypeInfos, List<int> unloadedLinkTypeIds)
        {
            List<int> localLinkTypeIds = new List<int>();
            // Read once, so that each instance's Selection flag says whether the user selected
            // that link instance.
            ICollection<ElementId> selectionIds = uiDocument.Selection.GetElementIds();
            FilteredElementCollector collector = new FilteredElementCollector(mainDocument);
            collector.OfClass(typeof(Autodesk.Revit.DB.RevitLinkInstance));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.RevitLinkInstance linkInstance = element as Autodesk.Revit.DB.RevitLinkInstance;
                if (linkInstance == null)
                    continue;

                LinkInstanceInfo linkInstanceInfo = new LinkInstanceInfo();
                linkInstanceInfo.Id = ElementIdUtils.ToIntValue(linkInstance.Id);
                linkInstanceInfos[linkInstanceInfo.Id] = linkInstanceInfo;
                linkInstanceInfo.LinkTypeId = ElementIdUtils.ToIntValue(linkInstance.GetTypeId());
                // Several instances can share a type. The type list keeps each id once, so each
                // link file is opened only once.
                if (!localLinkTypeIds.Contains(linkInstanceInfo.LinkTypeId))
                {
                    localLinkTypeIds.Add(linkInstanceInfo.LinkTypeId);
                }
                linkInstanceInfo.Selection = selectionIds.Contains(linkInstance.Id);
                // The offset is the transform origin scaled by DesignContents.UnitInMillimeter.
                // The orientation matrix is built from the transform's Z and X basis vectors. When
                // no transform is returned, both keep their defaults.
                Autodesk.Revit.DB.Transform transform = linkInstance.GetTransform();
                if (transform != null)
                {
                    linkInstanceInfo.ExternalOffset = GeometryUtils.CreatePoint(transform.Origin) * DesignContents.UnitInMillimeter;
                    linkInstanceInfo.ExternalMatrix = Matrix.FromPlane(GeometryUtils.CreatePoint(transform.BasisZ), GeometryUtils.CreatePoint(transform.BasisX));
                }
            }
            foreach (int linkTypeId in localLinkTypeIds)
            {
                Autodesk.Revit.DB.RevitLinkType linkType = mainDocument.GetElement(new ElementId((long)linkTypeId)) as Autodesk.Revit.DB.RevitLinkType;
                if (linkType == null)
                    continue;
                Autodesk.Revit.DB.LinkedFileStatus status = Autodesk.Revit.DB.LinkedFileStatus.Invalid;
                Autodesk.Revit.DB.ExternalFileReference externalFileReference = null;
                try
                {
                    externalFileReference = linkType.GetExternalFileReference();
                    status = externalFileReference.GetLinkedFileStatus();
                }
                catch (Exception e)
                {
                    externalFileReference = null;
                    status = Autodesk.Revit.DB.LinkedFileStatus.Invalid;
                }
                // Types whose reference can't be read, or whose file isn't currently loaded, are
                // ignored, so their instances are never exported.
                if ((externalFileReference == null) || (status != Autodesk.Revit.DB.LinkedFileStatus.Loaded))
                {
                    continue;
                }
                LinkTypeInfo linkTypeInfo = new LinkTypeInfo();
                linkTypeInfo.Id = ElementIdUtils.ToIntValue(linkType.Id);
                linkTypeInfos[linkTypeInfo.Id] = linkTypeInfo;
                // The absolute path is kept so the next passes can reopen the same file as its own
                // document.
                linkTypeInfo.ModelPath = externalFileReference.GetAbsolutePath();
            }
            // Repeats the loaded check for the same types, then unloads each one before the files
            // are opened in the following pass.
            foreach (int linkTypeId in localLinkTypeIds)
            {
                Autodesk.Revit.DB.RevitLinkType linkType = mainDocument.GetElement(new ElementId((long)linkTypeId)) as Autodesk.Revit.DB.RevitLinkType;
                if (linkType == null)
                    continue;
                Autodesk.Revit.DB.LinkedFileStatus status = Autodesk.Revit.DB.LinkedFileStatus.Invalid;
                Autodesk.Revit.DB.ExternalFileReference externalFileReference = null;
                try
                {
                    externalFileReference = linkType.GetExternalFileReference();
                    status = externalFileReference.GetLinkedFileStatus();
                }
                catch (Exception e)
                {
                    externalFileReference = null;
                    status = Autodesk.Revit.DB.LinkedFileStatus.Invalid;
                }
                if ((externalFileReference == null) || (status != Autodesk.Revit.DB.LinkedFileStatus.Loaded))
                {
                    continue;
                }
                bool locallyUnloaded = false;
                // In a workshared host the type is first unloaded locally. If that returns false
                // or throws, a full unload is done instead.
                if (mainDocument.IsWorkshared)
                {
                    BottleNeckChecker.Enter("-[UnloadLocally]", linkType);
                    try
                    {
                        locallyUnloaded = linkType.UnloadLocally(null);
                    }
                    catch (Exception e)
                    {
                        locallyUnloaded = false;
                    }
                    BottleNeckChecker.Leave();
                }
                if (!locallyUnloaded)
                {
                    BottleNeckChecker.Enter("-[Unload]", linkType);
                    linkType.Unload(null);
                    BottleNeckChecker.Leave();
                }
                // Recorded whichever unload ran. Execute's cleanup calls Load for every id in this
                // list.
                unloadedLinkTypeIds.Add(linkTypeId);
            }
            List<int> removeLinkTypeIds = new List<int>();
            foreach (LinkTypeInfo linkTypeInfo in linkTypeInfos.Values)
            {
                BottleNeckChecker.Enter("-[OpenDocumentFile] : " + linkTypeInfo.ModelPath);
                try
                {
                    // DetachAndDiscardWorksets opens the link file detached from any central model
                    // and without its worksets. Execute later closes it without saving.
                    var options = new Autodesk.Revit.DB.OpenOptions();
                    options.DetachFromCentralOption = DetachFromCentralOption.DetachAndDiscardWorksets;
                    linkTypeInfo.Document = uiApplication.Application.OpenDocumentFile(linkTypeInfo.ModelPath, options);
                }
                catch (Exception e)
                {
                    linkTypeInfo.Document = null;
                }
                // A file that fails to open is queued for removal, because removing entries from
                // linkTypeInfos while enumerating its Values would throw.
                if (linkTypeInfo.Document == null)
                {
                    removeLinkTypeIds.Add(linkTypeInfo.Id);
                    BottleNeckChecker.Leave();
                    continue;
                }
                // Loaded nested links inside each opened link file are unloaded, using the same
                // status check as for the host's links. These unloads are not added to
                // unloadedLinkTypeIds.
                FilteredElementCollector nestedLinkCollector = new FilteredElementCollector(linkTypeInfo.Document);
                foreach (Autodesk.Revit.DB.Element element in nestedLinkCollector.OfClass(typeof(Autodesk.Revit.DB.RevitLinkInstance)))
                {
                    Autodesk.Revit.DB.RevitLinkInstance linkInstance = element as Autodesk.Revit.DB.RevitLinkInstance;
                    if (linkInstance == null)
                        continue;
                    Autodesk.Revit.DB.RevitLinkType linkType = linkTypeInfo.Document.GetElement(linkInstance.GetTypeId()) as Autodesk.Revit.DB.RevitLinkType;
                    if (linkType == null)
                        continue;

                    Autodesk.Revit.DB.LinkedFileStatus status = Autodesk.Revit.DB.LinkedFileStatus.Invalid;
                    Autodesk.Revit.DB.ExternalFileReference externalFileReference = null;
                    try
                    {
                        externalFileReference = linkType.GetExternalFileReference();
                        status = externalFileReference.GetLinkedFileStatus();
                    }
                    catch (Exception e)
                    {
                        externalFileReference = null;
                        status = Autodesk.Revit.DB.LinkedFileStatus.Invalid;
                    }
                    if ((externalFileReference == null) || (status != Autodesk.Revit.DB.LinkedFileStatus.Loaded))
                    {
                        continue;
                    }
                    BottleNeckChecker.Enter(linkType);
                    linkType.Unload(null);
                    BottleNeckChecker.Leave();
                }
                BottleNeckChecker.Leave();
            }
            // removeLinkTypeIds holds link type ids, matching the keys of linkTypeInfos.
            foreach (int linkTypeId in removeLinkTypeIds)
            {
                linkTypeInfos.Remove(linkTypeId);
            }
            // Entry 0 stands for the host in both dictionaries. Every later loop treats key 0 as
            // mainDocument, and cleanup never closes it.
            LinkInstanceInfo localLinkInstanceInfo = new LinkInstanceInfo();
            localLinkInstanceInfo.Id = 0;
            localLinkInstanceInfo.LinkTypeId = 0;
            localLinkInstanceInfo.ExternalOffset = Point.Empty;
            localLinkInstanceInfo.ExternalMatrix = Matrix.Identity;
            linkInstanceInfos[localLinkInstanceInfo.Id] = localLinkInstanceInfo;
            LinkTypeInfo localLinkTypeInfo = new LinkTypeInfo();
            localLinkTypeInfo.Id = 0;
            localLinkTypeInfo.Document = mainDocument;
            linkTypeInfos[localLinkTypeInfo.Id] = localLinkTypeInfo;
        }

        /// <summary>
        /// One per link instance, keyed by its element id as an int; Id 0 is the host.
        /// ExternalOffset and ExternalMatrix are copied into that instance's
        /// ExportDocumentContents. Selection marks instances the user had selected.
        /// </summary>
        private class LinkInstanceInfo
        {
            public int Id;
            public int LinkTypeId;
            public Point ExternalOffset;
            public Matrix ExternalMatrix;
            public bool Selection;
        }
        /// <summary>
        /// One per opened link type. ModelPath is the absolute path of the file, Document is the
        /// standalone copy opened from it (mainDocument for Id 0), and Transaction is the
        /// transaction of the current stage, or null between stages.
        /// </summary>
        private class LinkTypeInfo
        {
            public int Id;
            public ModelPath ModelPath;
            public Autodesk.Revit.DB.Document Document;
            public Transaction Transaction;
        }

        /// <summary>
        /// Shows the save dialog owned by Revit's main window. It proposes the host file name
        /// without extension when the host has been saved, and returns an empty string when the
        /// user doesn't confirm.
        /// </summary>
        private string GetExportFileName()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = Properties.LanguageText.ResourceManager.GetString("Export.Title01");
            dlg.DefaultExt = "SyrarioLinkFromRevit";
            dlg.Filter = Properties.LanguageText.ResourceManager.GetString("Export.Filter01");
            dlg.RestoreDirectory = true;
            if (!String.IsNullOrEmpty(mainDocument.PathName))
                dlg.FileName = System.IO.Path.GetFileNameWithoutExtension(mainDocument.PathName);
            if (dlg.ShowDialog(MainWindowHandle) != DialogResult.OK)
                return String.Empty;
            return dlg.FileName;
        }

        /// <summary>
        /// Tests the element's category id against a fixed set of built-in structural connection
        /// category ids. The element must have a category; IsExportElement checks that before
        /// calling here.
        /// </summary>
        public static bool IsStructConnectionCategory(Autodesk.Revit.DB.Element element)
        {
            int categoryId = ElementIdUtils.ToIntValue(element.Category.Id);
            if ((categoryId
                == -2009046 //Autodesk.Revit.DB.BuiltInCategory.OST_PFConnectionCarbonAndComposit
                ) ||
                (categoryId
                == -2009045 //Autodesk.Revit.DB.BuiltInCategory.OST_PFConnectionPrecastCpncrete
                ) ||
                (categoryId
                == -2009047 //Autodesk.Revit.DB.BuiltInCategory.OST_PFConnectionSteelAndOtherFerro
                ) ||
                (categoryId
                == -2009044 //Autodesk.Revit.DB.BuiltInCategory.OST_PFConnectionReinforcedConcrete
                ) ||
                (categoryId
                == -2009041 //Autodesk.Revit.DB.BuiltInCategory.OST_PFBoltOnCarbonAndComposite
                ) ||
                (categoryId
                == -2009039 //Autodesk.Revit.DB.BuiltInCategory.OST_PFBoltOnSteelAndOtherFerrous
                ) ||
                (categoryId
                == -2009038 //Autodesk.Revit.DB.BuiltInCategory.OST_PFboltOnReinforcedCoconcrete
                ))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rules apply in order. No category excludes. Not a structural connection and with no name
        /// and no type also excludes. No parameters excludes. Grids, spatial elements, zones and
        /// structural connections are included. Anything else needs a category with material
        /// quantities or a created phase. For example, an element with a created phase passes,
        /// while one with neither passes nothing and is excluded.
        /// </summary>
        private static bool IsExportElement(Autodesk.Revit.DB.Element element)
        {
            if (element.Category == null)
                return false;

            bool isStructConnectionCategory = Export.IsStructConnectionCategory(element);

            if ((isStructConnectionCategory == false) && ((String.IsNullOrEmpty(element.Name) == true) && (element.GetTypeId() == Autodesk.Revit.DB.ElementId.InvalidElementId)))
                return false;

            if (element.Parameters.Size == 0)
                return false;

            if (element is Autodesk.Revit.DB.Grid)
                return true;

            if ((element is Autodesk.Revit.DB.SpatialElement) || (element is Autodesk.Revit.DB.Mechanical.Zone) || (isStructConnectionCategory == true))
                return true;

            bool hasMaterialQuantities = (element.Category.HasMaterialQuantities);
            bool isNew = (element.CreatedPhaseId != Autodesk.Revit.DB.ElementId.InvalidElementId);
            if (hasMaterialQuantities || isNew)
                return true;

            return false;
        }

        /// <summary>
        /// A plan view test on the points from the element box's GetEdges, with a 1.0E-3 tolerance.
        /// The element is dropped when all points are at or below lowerLevel, or all at or above
        /// upperLevel. With lower 0 and upper 3000, a box spanning Z 100 to 500 is kept, -500 to 0
        /// is dropped because it only touches the lower bound, and -500 to 100 is kept.
        /// </summary>
        private static bool IsExportElement(Box elementBox, double lowerLevel, double upperLevel)
        {
            var edges = elementBox.GetEdges();
            bool putLower = true;
            bool putUpper = true;
            foreach (var edge in edges)
            {
                if (lowerLevel < edge.Z - 1.0E-3)
                {
                    putLower = false;
                    break;
                }
            }
            // The upper check runs only when the lower check didn't already exclude the element.
            if (putLower == false)
            {
                foreach (var edge in edges)
                {
                    if (upperLevel > edge.Z + 1.0E-3)
                    {
                        putUpper = false;
                        break;
                    }
                }
            }
            if (putLower || putUpper)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A section box test along the box's own axes Normal, Vector and YVector, with a 1.0E-3
        /// tolerance. For each axis it asks whether every element point lies on the low side of
        /// every section point, then on the high side. Either result means the element lies wholly
        /// outside, so it is dropped. Each check runs only if the earlier ones didn't exclude.
        /// </summary>
        private static bool IsExportElement(Box elementBox, Box sectionBox)
        {
            var edges = elementBox.GetEdges();
            var sectionEdges = sectionBox.GetEdges();
            bool recordNormalLow = true;
            bool recordNormalUp = true;
            bool recordVectorLow = true;
            bool recordVectorUp = true;
            bool recordYVectorLow = true;
            bool recordYVectorUp = true;
            foreach (var edge in edges)
            {
                foreach (var sectionEdge in sectionEdges)
                {
                    double dot = Point.Dot(edge - sectionEdge, sectionBox.Normal);
                    if (dot > 1.0E-3)
                    {
                        recordNormalLow = false;
                        break;
                    }
                }
            }
            if (recordNormalLow == false)
            {
                foreach (var edge in edges)
                {
                    foreach (var sectionEdge in sectionEdges)
                    {
                        double dot = Point.Dot(edge - sectionEdge, sectionBox.Normal);
                        if (dot < -1.0E-3)
                        {
                            recordNormalUp = false;
                            break;
                        }
                    }
                }
                if (recordNormalUp == false)
                {
                    foreach (var edge in edges)
                    {
                        foreach (var sectionEdge in sectionEdges)
                        {
                            double dot = Point.Dot(edge - sectionEdge, sectionBox.Vector);
                            if (dot > 1.0E-3)
                            {
                                recordVectorLow = false;
                                break;
                            }
                        }
                    }
                    if (recordVectorLow == false)
                    {
                        foreach (var edge in edges)
                        {
                            foreach (var sectionEdge in sectionEdges)
                            {
                                double dot = Point.Dot(edge - sectionEdge, sectionBox.Vector);
                                if (dot < -1.0E-3)
                                {
                                    recordVectorUp = false;
                                    break;
                                }
                            }
                        }
                        if (recordVectorUp == false)
                        {
                            foreach (var edge in edges)
                            {
                                foreach (var sectionEdge in sectionEdges)
                                {
                                    double dot = Point.Dot(edge - sectionEdge, sectionBox.YVector);
                                    if (dot > 1.0E-3)
                                    {
                                        recordYVectorLow = false;
                                        break;
                                    }
                                }
                            }
                            if (recordYVectorLow == false)
                            {
                                foreach (var edge in edges)
                                {
                                    foreach (var sectionEdge in sectionEdges)
                                    {
                                        double dot = Point.Dot(edge - sectionEdge, sectionBox.YVector);
                                        if (dot < -1.0E-3)
                                        {
                                            recordYVectorUp = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (recordNormalLow || recordNormalUp || recordVectorLow || recordVectorUp || recordYVectorLow || recordYVectorUp)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first 3D view named {3D} in the document, or null when there is none.
        /// </summary>
        private Autodesk.Revit.DB.View GetExportView(Autodesk.Revit.DB.Document document)
        {
            FilteredElementCollector collectorView = new FilteredElementCollector(document);
            collectorView.OfClass(typeof(View3D));
            foreach (Autodesk.Revit.DB.Element element in collectorView)
            {
                Autodesk.Revit.DB.View3D view3D = element as Autodesk.Revit.DB.View3D;
                if (view3D != null)
                {
                    if (view3D.Name == "{3D}")
                    {
                        return view3D;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lifts each family instance to its topmost parent by following SuperComponent while it is
        /// a FamilyInstance; other elements are kept as they are. A dictionary keyed by integer id
        /// removes duplicates. For example, two nested components of one parent plus that parent
        /// yield the parent's id once.
        /// </summary>
        private List<ElementId> CollectSuperComponents(Autodesk.Revit.DB.Document document, List<ElementId> elements)
        {
            Dictionary<int, ElementId> exportElementDictionary = new Dictionary<int, ElementId>();
            foreach (ElementId elementId in elements)
            {
                Autodesk.Revit.DB.Element element = document.GetElement(elementId);
                bool skipElement = false;
                if (element is Autodesk.Revit.DB.FamilyInstance)
                {
                    Autodesk.Revit.DB.FamilyInstance instance = element as Autodesk.Revit.DB.FamilyInstance;
                    while (instance.SuperComponent != null)
                    {
                        Autodesk.Revit.DB.FamilyInstance parentInstance = instance.SuperComponent as Autodesk.Revit.DB.FamilyInstance;
                        if (parentInstance == null)
                        {
                            break;
                        }
                        instance = parentInstance;
                    }
                    int intElementId = ElementIdUtils.ToIntValue(instance.Id);
                    if (!exportElementDictionary.ContainsKey(intElementId))
                    {
                        exportElementDictionary[intElementId] = instance.Id;
                    }
                }
                else
                {
                    int intElementId = ElementIdUtils.ToIntValue(element.Id);
                    if (!exportElementDictionary.ContainsKey(intElementId))
                    {
                        exportElementDictionary[intElementId] = element.Id;
                    }
                }
            }
            List<ElementId> newElements = new List<ElementId>();
            foreach (ElementId element in exportElementDictionary.Values)
            {
                newElements.Add(element);
            }
            return newElements;
        }

        /// <summary>
        /// Takes selected elements that pass IsExportElement. For selected family instances that
        /// pass, it also adds their sub-components that pass. Wall sweeps and openings are
        /// registered with ExportDocumentContents even when they fail the test.
        /// CollectSuperComponents later maps sub-component ids back to their parent.
        /// </summary>
        private List<ElementId> GetExportElementsFromSelection()
        {
            List<ElementId> elements = new List<ElementId>();
            ICollection<ElementId> selectionIds = uiDocument.Selection.GetElementIds();
            foreach (ElementId elementId in selectionIds)
            {
                Autodesk.Revit.DB.Element element = uiDocument.Document.GetElement(elementId);
                if (element != null)
                {
                    if (Export.IsExportElement(element))
                    {
                        elements.Add(element.Id);
                        Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                        if (familyInstance != null)
                        {
                            ICollection<ElementId> subElementIds = familyInstance.GetSubComponentIds();
                            if (subElementIds != null)
                            {
                                foreach (ElementId subElementId in subElementIds)
                                {
                                    Autodesk.Revit.DB.Element subElement = element.Document.GetElement(subElementId);
                                    if (subElement != null)
                                    {
                                        if (Export.IsExportElement(subElement))
                                        {
                                            elements.Add(subElement.Id);
                                        }
                                        if (subElement is Autodesk.Revit.DB.WallSweep)
                                        {
                                            ExportDocumentContents.AddWallSweep(element.Document, subElement);
                                        }
                                        if (subElement is Autodesk.Revit.DB.Opening)
                                        {
                                            ExportDocumentContents.AddOpening(element.Document, subElement);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (element is Autodesk.Revit.DB.WallSweep)
                    {
                        ExportDocumentContents.AddWallSweep(element.Document, element);
                    }
                    if (element is Autodesk.Revit.DB.Opening)
                    {
                        ExportDocumentContents.AddOpening(element.Document, element);
                    }
                }
            }
            return elements;
        }

        /// <summary>Revitファイルから出力対象の要素IDを取得する</summary>
        /// <remarks>現在のビューに遮られているかどうかはチェックしない</remarks>
        private List<ElementId> GetExportElementsFromModel(Autodesk.Revit.DB.Document document)
        {
            return GetExportElementsFromActiveView(document, null);
        }

        /// <summary>Revitファイルから出力対象の要素IDを取得する</summary>
        /// <remarks>現在のビューに遮られているかどうかをチェックする</remarks>
        private List<ElementId> GetExportElementsFromActiveView(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.View activeView)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector;
            // A view id limits the collector to elements visible in that view. Null, as passed by
            // GetExportElementsFromModel, scans the whole document. Element types are excluded
            // either way.
            if (activeView != null)
                collector = new FilteredElementCollector(document, activeView.Id);
            else
                collector = new FilteredElementCollector(document);
            collector = collector.WhereElementIsNotElementType();
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                if (Export.IsExportElement(element))
                {
                    elements.Add(element.Id);
                }
                // Wall sweeps and openings are registered with ExportDocumentContents whether or
                // not they pass the export filter.
                if (element is Autodesk.Revit.DB.WallSweep)
                {
                    ExportDocumentContents.AddWallSweep(element.Document, element);
                }
                if (element is Autodesk.Revit.DB.Opening)
                {
                    ExportDocumentContents.AddOpening(element.Document, element);
                }
            }
            return elements;
        }

        /// <summary>
        /// Chooses a linked document's elements for the host's active view. Plan views clip by the
        /// view depth and top clip elevations, and 3D views by the section box. Any other view
        /// keeps every element that passes IsExportElement. If reading the view range or section
        /// box throws, that clipping is switched off.
        /// </summary>
        private List<ElementId> GetExportElementsFromActiveViewForLinkDocument(Autodesk.Revit.DB.Document document, Point externalOffset, Autodesk.Revit.DB.View activeView)
        {
            bool isExportViewPlan = (activeView != null) && (activeView is Autodesk.Revit.DB.ViewPlan);
            double lowerLevel = 0;
            double upperLevel = 0;
            if (isExportViewPlan)
            {
                Autodesk.Revit.DB.ViewPlan viewPlan = activeView as Autodesk.Revit.DB.ViewPlan;
                try
                {
                    Autodesk.Revit.DB.PlanViewRange viewRange = viewPlan.GetViewRange();
                    if (viewRange != null)
                    {
                        // Each bound is the level's elevation plus the plane offset, then scaled
                        // by DesignContents.UnitInMillimeter. For example, a level at 10 with
                        // offset -1 gives 9 times that factor. A missing level leaves its bound at
                        // 0.
                        Autodesk.Revit.DB.Level lowerLevelElement = mainDocument.GetElement(viewRange.GetLevelId(PlanViewPlane.ViewDepthPlane)) as Autodesk.Revit.DB.Level;
                        if (lowerLevelElement != null)
                        {
                            lowerLevel += lowerLevelElement.Elevation;
                            lowerLevel += viewRange.GetOffset(PlanViewPlane.ViewDepthPlane);
                            lowerLevel = lowerLevel * DesignContents.UnitInMillimeter;
                        }
                        Autodesk.Revit.DB.Level upperLevelElement = mainDocument.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane)) as Autodesk.Revit.DB.Level;
                        if (upperLevelElement != null)
                        {
                            upperLevel += upperLevelElement.Elevation;
                            upperLevel += viewRange.GetOffset(PlanViewPlane.TopClipPlane);
                            upperLevel = upperLevel * DesignContents.UnitInMillimeter;
                        }
                    }
                    // When the underlay orientation parameter is an integer equal to 1, lowerLevel
                    // and upperLevel are swapped before filtering.
                    Autodesk.Revit.DB.Parameter underlay = viewPlan.get_Parameter(BuiltInParameter.VIEW_UNDERLAY_ORIENTATION);
                    if ((underlay != null) && (underlay.StorageType == StorageType.Integer))
                    {
                        int index = underlay.AsInteger();
                        if (index == 1)
                        {
                            Calc.Swap(ref lowerLevel, ref upperLevel);
                        }
                    }
                }
                catch (Exception e)
                {
                    isExportViewPlan = false;
                }
            }
            bool isExport3DView = (activeView != null) && (activeView is Autodesk.Revit.DB.View3D);
            Box sectionBox = new Box();
            if (isExport3DView)
            {
                Autodesk.Revit.DB.View3D localView3D = activeView as Autodesk.Revit.DB.View3D;
                try
                {
                    // The section box's local min and max are scaled and its axes are taken from
                    // the box transform. Its center sits at mid X and mid Y but at the minimum Z.
                    // Height receives the Y extent and Depth the Z extent, the same layout used
                    // for element boxes below.
                    Autodesk.Revit.DB.BoundingBoxXYZ view3DSectionBox = localView3D.GetSectionBox();
                    if (view3DSectionBox != null)
                    {
                        DotCAD.Math.Point min = GeometryUtils.CreatePoint(view3DSectionBox.Min * DesignContents.UnitInMillimeter);
                        DotCAD.Math.Point max = GeometryUtils.CreatePoint(view3DSectionBox.Max * DesignContents.UnitInMillimeter);
                        DotCAD.Math.Point zVector = GeometryUtils.CreatePoint(view3DSectionBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisZ));
                        DotCAD.Math.Point xVector = GeometryUtils.CreatePoint(view3DSectionBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisX));
                        DotCAD.Math.Point yVector = GeometryUtils.CreatePoint(view3DSectionBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisY));
                        double width = max.X - min.X;
                        double depth = max.Y - min.Y;
                        double height = max.Z - min.Z;
                        DotCAD.Math.Point center = GeometryUtils.CreatePoint(view3DSectionBox.Transform.Origin * DesignContents.UnitInMillimeter) + xVector * (min.X + width * 0.5) + yVector * (min.Y + depth * 0.5) + zVector * (min.Z);
                        sectionBox.Center = center;
                        sectionBox.Normal = zVector;
                        sectionBox.Vector = xVector;
                        sectionBox.Width = width;
                        sectionBox.Height = depth;
                        sectionBox.Depth = height;
                    }
                }
                catch (Exception e)
                {
                    isExport3DView = false;
                }
            }

            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector = collector.WhereElementIsNotElementType();
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                if (Export.IsExportElement(element))
                {
                    bool recordElement = true;
                    if (isExportViewPlan || recordElement)
                    {
                        try
                        {
                            // Element boxes use the same layout. For example, min (0,0,0) and max
                            // (1000,2000,3000) after scaling, with an identity transform, give
                            // center (500,1000,0), Width 1000, Height 2000 and Depth 3000.
                            Autodesk.Revit.DB.BoundingBoxXYZ elementBoundingBox = element.get_BoundingBox(null);
                            Box elementBox = new Box();
                            if (elementBoundingBox != null)
                            {
                                DotCAD.Math.Point min = GeometryUtils.CreatePoint(elementBoundingBox.Min * DesignContents.UnitInMillimeter);
                                DotCAD.Math.Point max = GeometryUtils.CreatePoint(elementBoundingBox.Max * DesignContents.UnitInMillimeter);
                                DotCAD.Math.Point zVector = GeometryUtils.CreatePoint(elementBoundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisZ));
                                DotCAD.Math.Point xVector = GeometryUtils.CreatePoint(elementBoundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisX));
                                DotCAD.Math.Point yVector = GeometryUtils.CreatePoint(elementBoundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisY));
                                double width = max.X - min.X;
                                double depth = max.Y - min.Y;
                                double height = max.Z - min.Z;
                                DotCAD.Math.Point center = GeometryUtils.CreatePoint(elementBoundingBox.Transform.Origin * DesignContents.UnitInMillimeter) + xVector * (min.X + width * 0.5) + yVector * (min.Y + depth * 0.5) + zVector * (min.Z);
                                // The center is moved by the link instance's offset so it can be
                                // compared with the host's view range or section box.
                                elementBox.Center = center + externalOffset;
                                elementBox.Normal = zVector;
                                elementBox.Vector = xVector;
                                elementBox.Width = width;
                                elementBox.Height = depth;
                                elementBox.Depth = height;
                            }

                            // If the box can't be built or tested, the exception is swallowed and
                            // the element stays recorded.
                            if (isExportViewPlan)
                                recordElement = Export.IsExportElement(elementBox, lowerLevel, upperLevel);
                            else if (isExport3DView)
                                recordElement = Export.IsExportElement(elementBox, sectionBox);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    if (recordElement)
                    {
                        elements.Add(element.Id);
                    }
                }
                if (element is Autodesk.Revit.DB.WallSweep)
                {
                    ExportDocumentContents.AddWallSweep(element.Document, element);
                }
                if (element is Autodesk.Revit.DB.Opening)
                {
                    ExportDocumentContents.AddOpening(element.Document, element);
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns every level of the document, with no view filtering.
        /// </summary>
        private List<ElementId> GetExportLevels(Autodesk.Revit.DB.Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Level));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Level level = element as Autodesk.Revit.DB.Level;
                if (level != null)
                {
                    elements.Add(level.Id);
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns every grid of the document, with no view filtering.
        /// </summary>
        private List<ElementId> GetExportGrids(Autodesk.Revit.DB.Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Grid));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Grid grid = element as Autodesk.Revit.DB.Grid;
                if (grid != null)
                {
                    elements.Add(grid.Id);
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns only the host's selected Room elements; other selected spatial elements are
        /// ignored.
        /// </summary>
        private List<ElementId> GetExportRoomsFromSelection()
        {
            List<ElementId> elements = new List<ElementId>();
            ICollection<ElementId> selectionIds = uiDocument.Selection.GetElementIds();
            foreach (ElementId elementId in selectionIds)
            {
                Autodesk.Revit.DB.Element element = uiDocument.Document.GetElement(elementId);
                if (element != null)
                {
                    Autodesk.Revit.DB.Architecture.Room room = element as Autodesk.Revit.DB.Architecture.Room;
                    if (room != null)
                    {
                        elements.Add(room.Id);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Collects spatial elements and keeps only rooms, so areas and spaces are left out.
        /// </summary>
        private List<ElementId> GetExportRooms(Autodesk.Revit.DB.Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.SpatialElement));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Architecture.Room room = element as Autodesk.Revit.DB.Architecture.Room;
                if (room != null)
                {
                    elements.Add(room.Id);
                }
            }
            return elements;
        }

        /// <summary>
        /// Lists every category followed by its subcategories; for example, a category with three
        /// subcategories contributes four entries. A document without settings gives an empty list.
        /// </summary>
        private List<Category> GetExportCategories(Autodesk.Revit.DB.Document document)
        {
            List<Category> elements = new List<Category>();
            if (document.Settings == null)
                return elements;
            foreach (Category category in document.Settings.Categories)
            {
                elements.Add(category);
                Autodesk.Revit.DB.CategoryNameMap subCategories = category.SubCategories;
                foreach (Category subCategory in subCategories)
                {
                    if (subCategory != null)
                    {
                        elements.Add(subCategory);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns every MEP system. During conversion, electrical ones also link their members and
        /// attached wires.
        /// </summary>
        private List<ElementId> GetExportMEPSystems(Autodesk.Revit.DB.Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.MEPSystem));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.MEPSystem mepSystem = element as Autodesk.Revit.DB.MEPSystem;
                if (mepSystem != null)
                {
                    elements.Add(mepSystem.Id);
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns every MEP system type in the document.
        /// </summary>
        private List<ElementId> GetExportMEPSystemTypes(Autodesk.Revit.DB.Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.MEPSystemType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.MEPSystemType mepSystemType = element as Autodesk.Revit.DB.MEPSystemType;
                if (mepSystemType != null)
                {
                    elements.Add(mepSystemType.Id);
                }
            }
            return elements;
        }

        /// <summary>
        /// Keeps element types whose category is one of the listed duct, pipe, cable tray, conduit,
        /// electrical and device categories, or any category when
        /// ExportSettings.DebugExportAllFamilies is set. Sleeve family symbols are dropped, as are
        /// types that ExportSettings.ExportFamilyMapping marks as ExcludedFromPart for their
        /// category, family name and type name.
        /// </summary>
        private List<ElementId> GetExportMEPElementTypes(Autodesk.Revit.DB.Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.ElementType));
            Dictionary<Autodesk.Revit.DB.BuiltInCategory, bool> exportCategories = new Dictionary<Autodesk.Revit.DB.BuiltInCategory, bool>();
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_DuctAccessory] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_DuctTerminal] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_PipeAccessory] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_PlumbingFixtures] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_Sprinklers] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_Wire] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_CableTray] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_CableTrayFitting] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_Conduit] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_ConduitFitting] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalEquipment] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalFixtures] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_CommunicationDevices] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_DataDevices] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_FireAlarmDevices] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_LightingDevices] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_NurseCallDevices] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_SecurityDevices] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_TelephoneDevices] = true;
            exportCategories[Autodesk.Revit.DB.BuiltInCategory.OST_LightingFixtures] = true;
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.ElementType elementType = element as Autodesk.Revit.DB.ElementType;
                if (elementType != null)
                {
                    if (elementType.Category != null)
                    {
                        // The integer category id is cast to BuiltInCategory. Ids of categories
                        // that aren't built in become values missing from the dictionary, so those
                        // types are left out unless the debug flag is set.
                        Autodesk.Revit.DB.BuiltInCategory categoryId = (Autodesk.Revit.DB.BuiltInCategory)Enum.ToObject(typeof(Autodesk.Revit.DB.BuiltInCategory), ElementIdUtils.ToIntValue(elementType.Category.Id));
                        if (ExportSettings.DebugExportAllFamilies || exportCategories.ContainsKey(categoryId))
                        {
                            if (GetExportMEPElementTypes_IsSyrarioSleeveFamilySymbol(elementType) == false)
                            {
                                var mapItem = ExportSettings.ExportFamilyMapping[ElementIdUtils.ToIntValue(elementType.Category.Id), elementType.FamilyName, elementType.Name, SelveFen.Geometries.GeometryTypes.None];
                                if (!((mapItem != null) && (mapItem.ElementType == SelveFen.Documents.ElementTypes.ExcludedFromPart)))
                                {
                                    elements.Add(elementType.Id);
                                }
                            }
                        }
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Collects wall, floor, ceiling and roof types, in that order.
        /// </summary>
        private List<ElementId> GetExportBoardTypes(Autodesk.Revit.DB.Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.WallType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.WallType wallType = element as Autodesk.Revit.DB.WallType;
                if (wallType != null)
                {
                    elements.Add(wallType.Id);
                }
            }
            collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.FloorType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.FloorType floorType = element as Autodesk.Revit.DB.FloorType;
                if (floorType != null)
                {
                    elements.Add(floorType.Id);
                }
            }
            collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.CeilingType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.CeilingType ceilingType = element as Autodesk.Revit.DB.CeilingType;
                if (ceilingType != null)
                {
                    elements.Add(ceilingType.Id);
                }
            }
            collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.RoofType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.RoofType roofType = element as Autodesk.Revit.DB.RoofType;
                if (roofType != null)
                {
                    elements.Add(roofType.Id);
                }
            }
            return elements;
        }

        /// <summary>
        /// Collects pipe, flexible pipe, duct, flexible duct, cable tray and conduit types, in that
        /// order.
        /// </summary>
        private List<ElementId> GetExportMEPRouteTypes(Autodesk.Revit.DB.Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Plumbing.PipeType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Plumbing.PipeType pipeType = element as Autodesk.Revit.DB.Plumbing.PipeType;
                if (pipeType != null)
                {
                    elements.Add(pipeType.Id);
                }
            }
            collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Plumbing.FlexPipeType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Plumbing.FlexPipeType flexPipeType = element as Autodesk.Revit.DB.Plumbing.FlexPipeType;
                if (flexPipeType != null)
                {
                    elements.Add(flexPipeType.Id);
                }
            }
            collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Mechanical.DuctType ductType = element as Autodesk.Revit.DB.Mechanical.DuctType;
                if (ductType != null)
                {
                    elements.Add(ductType.Id);
                }
            }
            collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.FlexDuctType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Mechanical.FlexDuctType flexDuctType = element as Autodesk.Revit.DB.Mechanical.FlexDuctType;
                if (flexDuctType != null)
                {
                    elements.Add(flexDuctType.Id);
                }
            }
            collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Electrical.CableTrayType cableTrayType = element as Autodesk.Revit.DB.Electrical.CableTrayType;
                if (cableTrayType != null)
                {
                    elements.Add(cableTrayType.Id);
                }
            }
            collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Electrical.ConduitType));
            foreach (Autodesk.Revit.DB.Element element in collector)
            {
                Autodesk.Revit.DB.Electrical.ConduitType conduitType = element as Autodesk.Revit.DB.Electrical.ConduitType;
                if (conduitType != null)
                {
                    elements.Add(conduitType.Id);
                }
            }
            return elements;
        }

        /// <summary>
        /// Null and non-family types are never treated as sleeves. A family symbol is tested by its
        /// family name through ExportElementSleeve.IsSyrarioSleeveFamily.
        /// </summary>
        private bool GetExportMEPElementTypes_IsSyrarioSleeveFamilySymbol(Autodesk.Revit.DB.ElementType elementType)
        {
            if (elementType == null)
                return false;
            Autodesk.Revit.DB.FamilySymbol familySymbol = elementType as Autodesk.Revit.DB.FamilySymbol;
            if (familySymbol == null)
                return false;
            return ExportElementSleeve.IsSyrarioSleeveFamily(familySymbol.FamilyName);
        }

        /// <summary>
        /// Removes in place, from both lists, elements whose category
        /// ExportDocumentContents.IsHiddenCategory reports as hidden. A hidden family instance
        /// stays when any of its sub-components has a category that isn't hidden. The hidden
        /// categories must already be initialized for the current contents.
        /// </summary>
        private void CloseInspectionCategoryElements(Autodesk.Revit.DB.Document document, List<ElementId> exportElements, List<ElementId> exportRooms)
        {
            for (int index = 0; index < exportElements.Count; index++)
            {
                Autodesk.Revit.DB.Element element = document.GetElement(exportElements[index]);
                bool isHiddenCategory = false;
                if ((element.Category != null) && (ExportDocumentContents.IsHiddenCategory(element.Category)))
                {
                    isHiddenCategory = true;
                    Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                    if (familyInstance != null)
                    {
                        foreach (ElementId subId in familyInstance.GetSubComponentIds())
                        {
                            Autodesk.Revit.DB.Element subInstance = document.GetElement(subId);
                            if ((subInstance != null) && (subInstance.Category != null) && (!ExportDocumentContents.IsHiddenCategory(subInstance.Category)))
                            {
                                isHiddenCategory = false;
                                break;
                            }
                        }
                    }
                }
                if (isHiddenCategory)
                {
                    // After RemoveAt the next item slides into this index, so the index steps back
                    // to examine it. For [A hidden, B], A is removed at 0, the index becomes -1
                    // then 0, and B is checked.
                    exportElements.RemoveAt(index);
                    index--;
                }
            }
            // Rooms are removed by their own category only; there is no sub-component rescue for
            // them.
            for (int index = 0; index < exportRooms.Count; index++)
            {
                Autodesk.Revit.DB.Element element = document.GetElement(exportRooms[index]);
                if ((element.Category != null) && (ExportDocumentContents.IsHiddenCategory(element.Category)))
                {
                    exportRooms.RemoveAt(index);
                    index--;
                }
            }
        }
    }
}
