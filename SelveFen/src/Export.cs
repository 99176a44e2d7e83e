/*
 * Exports the active Revit model and its loaded links into a single file the user chooses. Execute
 * checks the UI objects and asks for a file name. It then opens every loaded link as its own
 * document and starts a transaction on each document. ExportMain gathers element, level, grid,
 * room, category and MEP id lists for each document, feeds them into per-document RevitContents
 * under a cancellable progress dialog, and saves through RevitFile. Execute's finally block rolls
 * back those transactions, closes the opened link documents and reloads the links it unloaded. If
 * the Debugger recorded errors, it writes a log file next to the export.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using DotCAD.Math;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Architecture;
using Point = DotCAD.Math.Point;
using View = Autodesk.Revit.DB.View;

namespace SelveFen
{
    /// <summary>
    /// Manual transaction mode lets the command start and roll back its own transactions, which
    /// GetExportDocuments and the cleanup in Execute rely on.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual), Journaling(JournalingMode.NoCommandData)]
    public class Export : IExternalCommand
    {
        /// <summary>
        /// When false, ExportMain shows the configuration dialog and collects by view or model.
        /// When true, it skips the dialog and collects from the current selection and the selected
        /// link instances.
        /// </summary>
        protected bool isExportSelect = false;
        /// <summary>
        /// Cached by Execute before any other method runs; GetExportDocuments uses it to open link
        /// files.
        /// </summary>
        protected UIApplication uiApplication;
        /// <summary>
        /// Host document; it gets document id 0 in every per-document dictionary.
        /// </summary>
        protected Document mainDocument;
        /// <summary>
        /// Supplies the active view and the selection that drive element collection.
        /// </summary>
        protected UIDocument uiDocument;

        /// <summary>
        /// Timestamps taken at phase boundaries; in Debug mode Execute reports the differences
        /// between them as the result message.
        /// </summary>
        private DateTime time0;
        private DateTime time1;
        private DateTime time2;
        private DateTime time3;
        private DateTime time4;

        /// <summary>
        /// Debugger is initialized here so that errors added during collection are available to the
        /// log writing at the end of Execute.
        /// </summary>
        public Export()
        {
            Debugger.Initialize();
        }

        /// <summary>
        /// Entry point for the command. It returns Failed when the application, active UI document
        /// or document is missing, and Cancelled when the file dialog is dismissed. Otherwise the
        /// export runs inside try/finally, so every transaction, opened document and unloaded link
        /// is restored even when ExportMain throws or is cancelled.
        /// </summary>
        public virtual Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            UIApplication uiapp = revit.Application;
            uiApplication = uiapp;

            if (uiapp == null) {
                message = "Application is null.";
                return Result.Failed;
            }

            UIDocument uidoc = revit.Application.ActiveUIDocument;
            this.uiDocument = uidoc;

            if (uidoc == null) {
                message = "ActiveUIDocument is null.";
                return Result.Failed;
            }

            Document doc = uidoc.Document;
            this.mainDocument = doc;

            if (doc == null) {
                message = "Document is null.";
                return Result.Failed;
            }

            string filename = GetExportFileName();

            if (string.IsNullOrEmpty(filename)) {
                return Result.Cancelled;
            }

            // Settings are loaded before the documents are opened, because ExportMain and the
            // element-type filter read ExportSettings values.
            ExportSettings.Load(this, this.mainDocument, true);

            Result result = Result.Succeeded;

            // Keyed by document id: 0 for the host, and the link instance's integer id for each
            // link.
            Dictionary<int, DocumentInfo> documentInfos = new Dictionary<int, DocumentInfo>();

            // Link types that were loaded in the host and then unloaded; the finally block calls
            // Load on each one.
            Dictionary<int, Autodesk.Revit.DB.RevitLinkType> loadedLinks = new Dictionary<int, Autodesk.Revit.DB.RevitLinkType>();

            // Link documents opened by path. Keying by path means a file linked several times is
            // opened only once.
            Dictionary<string, Document> documentByPaths = new Dictionary<string, Document>();

            // One export transaction per document path, including the host's, so cleanup can roll
            // back each one.
            Dictionary<string, Autodesk.Revit.DB.Transaction> transactionByPaths = new Dictionary<string, Autodesk.Revit.DB.Transaction>();

            time0 = DateTime.Now;
            try {
                GetExportDocuments(documentInfos, loadedLinks, documentByPaths, transactionByPaths);

                result = ExportMain(filename, documentInfos, ref message);

                time4 = DateTime.Now;

                if (result == Result.Succeeded) {
                    // In Debug mode a successful run is turned into Cancelled, and the four phase
                    // durations replace the message.
                    if (ExportSettings.Debug == true) {
                        result = Result.Cancelled;
                        message = "time1 = " + (time1 - time0).ToString();
                        message += "\r\ntime2 = " + (time2 - time1).ToString();
                        message += "\r\ntime3 = " + (time3 - time2).ToString();
                        message += "\r\ntime4 = " + (time4 - time3).ToString();
                    }
                } else if (result == Result.Cancelled) {
                    // Cancellation from the configuration dialog, the empty-selection check or the
                    // progress dialog all reach here, and all get the same informational message.
                    message = LanguageText.Export.InformationMessage01;
                }
            } catch (Exception ex) {
                message = ex.ToString();
                result = Result.Failed;
            } finally {
                // Each opened link document has its transaction rolled back and removed from the
                // map before the document is closed without saving. Any close failure is swallowed
                // so the remaining documents are still cleaned up.
                foreach (string path in documentByPaths.Keys) {
                    if (transactionByPaths.ContainsKey(path)) {
                        if (transactionByPaths[path].GetStatus() == TransactionStatus.Started) {
                            transactionByPaths[path].RollBack();
                        }

                        transactionByPaths.Remove(path);
                    }

                    try {
                        documentByPaths[path].Close(false);
                    } catch (Exception) {
                    }
                }

                // Only transactions not removed above remain here, such as the host document's,
                // which must be rolled back but not closed.
                foreach (string path in transactionByPaths.Keys) {
                    if (transactionByPaths[path].GetStatus() == TransactionStatus.Started) {
                        transactionByPaths[path].RollBack();
                    }
                }

                // Reloading happens after the link documents are closed, which restores the host's
                // links to their loaded state.
                foreach (Autodesk.Revit.DB.RevitLinkType link in loadedLinks.Values) {
                    link.Load();
                }

                ExportProgressDialog.End();
            }

            List<string> errorMessages = Debugger.GetErrorMessages();
            List<string> warningMessages = Debugger.GetWarningMessages();

            // && binds tighter than ||, so any error writes the log. Warnings alone write it only
            // when DebugWarningLog is set.
            if (0 < errorMessages.Count || ExportSettings.DebugWarningLog && 0 < warningMessages.Count) {
                // The log sits next to the export file with ".errlog" appended to the full name,
                // so "plan.SyrarioLinkFromRevit" gives "plan.SyrarioLinkFromRevit.errlog". An existing
                // log is overwritten.
                string errorFilename = System.IO.Path.GetDirectoryName(filename);
                errorFilename += "\\" + System.IO.Path.GetFileName(filename) + ".errlog";
                System.IO.StreamWriter wr = new System.IO.StreamWriter(errorFilename, false, System.Text.Encoding.UTF8);

                // The current result message, such as the timing report or an exception text, goes
                // first in the log.
                if (!string.IsNullOrEmpty(message)) {
                    wr.Write(message);
                }

                // Each entry is a separator line, the message, a localized caption, and then the
                // elements that Debugger recorded under that message.
                if (0 < errorMessages.Count) {
                    foreach (string errorMessage in errorMessages) {
                        wr.WriteLine("\n----------------------------------------------------------------------");
                        wr.WriteLine(errorMessage);
                        wr.WriteLine(LanguageText.Export.LogFileText01);

                        foreach (string element in Debugger.GetErrorElements(errorMessage)) {
                            wr.WriteLine(element);
                        }
                    }
                }

                if (ExportSettings.DebugWarningLog && 0 < warningMessages.Count) {
                    foreach (string warningMessage in warningMessages) {
                        wr.WriteLine("\n----------------------------------------------------------------------");
                        wr.WriteLine(warningMessage);
                        wr.WriteLine(LanguageText.Export.LogFileText02);

                        foreach (string element in Debugger.GetWarningElements(warningMessage)) {
                            wr.WriteLine(element);
                        }
                    }
                }

                wr.Close();

                // A run that did not fail still returns Cancelled, with a message that names the
                // log file, so problems are not reported as a clean success.
                if (result != Result.Failed) {
                    message = string.Format(LanguageText.Export.ErrorMessage04, errorFilename);
                    result = Result.Cancelled;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the export in two progress sections. First it chooses documents and element ids,
        /// filters them by hidden categories, and adds MEP systems, elements, levels, grids, rooms,
        /// categories and MEP types to each RevitContents. Then it rolls back the transactions and
        /// resolves family property candidates before saving. It returns Cancelled when the dialog
        /// is dismissed, nothing qualifies for export, or the progress dialog is cancelled.
        /// </summary>
        private Result ExportMain(string filename, Dictionary<int, DocumentInfo> documentInfos, ref string message)
        {
            RevitFile revitFile = new RevitFile();
            // Default format version passed to AddElement and RevitFile.Save. In Debug mode it is
            // replaced by DebugSaveVersion.
            uint saveVersion = 513;
            View activeView = this.uiDocument.ActiveView;

            // Without an active view a 3D isometric view is created. This needs the export
            // transaction already started on the host, and it vanishes when that transaction is
            // rolled back.
            if (activeView == null) {
                activeView = this.CreateExportView(this.uiDocument.Document);
            }

            // Every collected document gets a RevitContents up front, even if it is later skipped.
            Dictionary<int, RevitContents> contentsByIDs = new Dictionary<int, RevitContents>();

            foreach (int documentId in documentInfos.Keys) {
                contentsByIDs[documentId] = new RevitContents(documentId);
            }

            Dictionary<int, Document> exportDocuments = new Dictionary<int, Document>();

            Dictionary<int, List<ElementId>> exportElementIDLists = new Dictionary<int, List<ElementId>>();

            bool isSaveModel = false;

            if (this.isExportSelect == false) {
                List<Document> documents = new List<Document>();

                foreach (DocumentInfo documentInfo in documentInfos.Values) {
                    documents.Add(documentInfo.Document);
                }

                ExportConfigurationDialog dialogForm = new ExportConfigurationDialog(activeView);
                dialogForm.SetCategories(documents);

                // The dialog is filled from stored settings, and its values are written back and
                // saved even when the user cancels.
                ExportSettings.LoadToConfigurationDialogFromExportSettings(dialogForm);

                DialogResult dialogResult = dialogForm.ShowDialog();

                ExportSettings.SaveToExportSettingsFromConfigurationDialog(dialogForm);

                ExportSettings.Save();

                if (dialogResult != DialogResult.OK) {
                    message = LanguageText.Export.InformationMessage01;
                    return Result.Cancelled;
                }

                isSaveModel = dialogForm.IsSaveModel;
                bool isSaveLink = dialogForm.IsSaveLink;

                // Without "save link" only document 0 is exported. "Save model" takes every
                // non-type element that passes the filter. Otherwise the host is limited to
                // elements visible in the active view, and each link is limited geometrically to
                // the view's range or section box.
                foreach (int documentId in documentInfos.Keys) {
                    if (isSaveLink == false && documentId != 0) {
                        continue;
                    }

                    // Current contents is set before collecting because the collectors call static
                    // RevitContents members (AddWallSweep, AddOpening).
                    RevitContents.SetCurrentContents(contentsByIDs[documentId]);
                    exportDocuments[documentId] = documentInfos[documentId].Document;

                    if (isSaveModel == true) {
                        List<ElementId> exportElementIDs = this.GetExportElementsFromActiveView(exportDocuments[documentId], null);
                        exportElementIDLists[documentId] = exportElementIDs;
                    } else {
                        if (documentId != 0) {
                            exportElementIDLists[documentId] = this.GetExportElementsFromActiveViewForLinkDocument(exportDocuments[documentId], documentInfos[documentId].ExternalOffset, activeView);
                        } else {
                            exportElementIDLists[0] = this.GetExportElementsFromActiveView(exportDocuments[0], activeView);
                        }
                    }
                }
            } else {
                // Selection mode always exports the host's selected elements. A link is exported
                // as a whole model only when its link instance is part of the selection.
                RevitContents.SetCurrentContents(contentsByIDs[0]);
                exportDocuments[0] = this.mainDocument;
                exportElementIDLists[0] = this.GetExportElementsFromSelection();

                foreach (int documentId in documentInfos.Keys) {
                    if (documentId == 0) {
                        continue;
                    }

                    if (documentInfos[documentId].Selection == false) {
                        continue;
                    }

                    RevitContents.SetCurrentContents(contentsByIDs[documentId]);
                    exportDocuments[documentId] = documentInfos[documentId].Document;
                    List<ElementId> exportElementIDs = this.GetExportElementsFromActiveView(exportDocuments[documentId], null);
                    exportElementIDLists[documentId] = exportElementIDs;
                }
            }

            bool existsExportElements = false;

            // Stops at the first document that has at least one id; only if every list is empty
            // does the export abort with a mode-specific message.
            foreach (int documentId in exportElementIDLists.Keys) {
                if (0 < exportElementIDLists[documentId].Count) {
                    existsExportElements = true;
                    break;
                }
            }

            if (existsExportElements == false) {
                if (this.isExportSelect == false) {
                    message = LanguageText.Export.ErrorMessage03;
                } else {
                    message = LanguageText.Export.ErrorMessage01;
                }

                return Result.Cancelled;
            }

            ExportProgressDialog.Start();

            Dictionary<int, List<Category>> exportCategoriesByDocumentIDs = new Dictionary<int, List<Category>>();
            Dictionary<int, List<ElementId>> exportLevelIDListByDocumentIDs = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportGridIDListByDocumentIDs = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportRoomIDListsByDocumentIDs = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportMEPSystemIDListsByDocumentIDs = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportMEPSystemTypeIDListsByDocumentIDs = new Dictionary<int, List<ElementId>>();
            Dictionary<int, List<ElementId>> exportMEPElementTypeIDListsByDocumentIDs = new Dictionary<int, List<ElementId>>();

            // Total number of progress steps for section 1. It is the sum over documents of every
            // list that the next loop steps through.
            int sectionSize = 0;

            foreach (int documentId in exportDocuments.Keys) {
                Document exportDocument = documentInfos[documentId].Document;
                RevitContents exportContents = contentsByIDs[documentId];
                revitFile.AddContents(exportContents);
                RevitContents.SetCurrentContents(exportContents);

                if (documentId == 0) {
                    // Site location and project information come only from the host document.
                    revitFile.SetLocation(exportDocument);
                    revitFile.SetProjectInformation(exportDocument);
                }

                exportContents.ExternalOffset = documentInfos[documentId].ExternalOffset;
                // Nested family instances are replaced by their outermost parent before counting,
                // so progress and export use the reduced list.
                exportElementIDLists[documentId] = this.CollectSuperComponents(exportDocument, exportElementIDLists[documentId]);
                exportCategoriesByDocumentIDs[documentId] = this.GetExportCategories(exportDocument);
                exportLevelIDListByDocumentIDs[documentId] = this.GetExportLevels(exportDocument);
                exportGridIDListByDocumentIDs[documentId] = this.GetExportGrids(exportDocument);
                // Null placeholders are replaced in both branches below before any Count is read.
                exportRoomIDListsByDocumentIDs[documentId] = null;
                exportMEPSystemIDListsByDocumentIDs[documentId] = this.GetExportMEPSystems(exportDocument);
                exportMEPSystemTypeIDListsByDocumentIDs[documentId] = null;
                exportMEPElementTypeIDListsByDocumentIDs[documentId] = null;

                if (this.isExportSelect == true) {
                    if (documentId == 0) {
                        exportRoomIDListsByDocumentIDs[0] = this.GetExportRoomsFromSelection();
                    } else {
                        exportRoomIDListsByDocumentIDs[documentId] = new List<ElementId>();
                    }

                    exportMEPSystemTypeIDListsByDocumentIDs[documentId] = new List<ElementId>();
                    exportMEPElementTypeIDListsByDocumentIDs[documentId] = new List<ElementId>();
                } else {
                    exportRoomIDListsByDocumentIDs[documentId] = this.GetExportRooms(exportDocument);
                    exportMEPSystemTypeIDListsByDocumentIDs[documentId] = this.GetExportMEPSystemTypes(exportDocument);
                    exportMEPElementTypeIDListsByDocumentIDs[documentId] = this.GetExportMEPElementTypes(exportDocument);
                }

                // The hidden-category set must be initialized before
                // CloseInspectionCategoryElements, which queries it through the current contents.
                // It comes from the saved export categories for a full-model export, otherwise
                // from the active view.
                if (isSaveModel == true) {
                    exportContents.InitializeHiddenCategories(ExportSettings.ExportCategories);
                } else if (activeView != null) {
                    exportContents.InitializeHiddenCategories(activeView, exportCategoriesByDocumentIDs[documentId]);
                }

                this.CloseInspectionCategoryElements(exportDocument, exportElementIDLists[documentId], exportRoomIDListsByDocumentIDs[documentId]);

                // Example: 100 elements, 5 rooms, 4 grids, 3 levels, 50 categories, 2 systems, 10
                // system types and 20 element types give 194 steps for that document.
                int size1 = exportElementIDLists[documentId].Count + exportRoomIDListsByDocumentIDs[documentId].Count;
                int size2 = exportGridIDListByDocumentIDs[documentId].Count + size1;
                int size3 = exportLevelIDListByDocumentIDs[documentId].Count + size2;
                size3 += exportCategoriesByDocumentIDs[documentId].Count;
                size3 += exportMEPSystemIDListsByDocumentIDs[documentId].Count;
                size3 += exportMEPSystemTypeIDListsByDocumentIDs[documentId].Count;
                size3 += exportMEPElementTypeIDListsByDocumentIDs[documentId].Count;

                sectionSize += size3;
            }

            time1 = DateTime.Now;

            if (ExportSettings.Debug == true) {
                saveVersion = ExportSettings.DebugSaveVersion;
            }

            ExportProgressDialog.SetSection(1, sectionSize);

            // Contents are fetched through revitFile's indexer, which returns the same objects
            // that were registered with AddContents above.
            foreach (int documentId in exportDocuments.Keys) {
                Document exportDocument = documentInfos[documentId].Document;
                RevitContents exportContents = revitFile[documentId];
                RevitContents.SetCurrentContents(exportContents);

                // Each MEP system takes one progress step. Only electrical systems add members:
                // every element in the system is added, together with any Wire elements reached
                // through its connectors' references.
                foreach (ElementId collectSystemId in exportMEPSystemIDListsByDocumentIDs[documentId]) {
                    MEPSystem collectSystem = (MEPSystem)exportDocument.GetElement(collectSystemId);
                    ElectricalSystem electricalSystem = collectSystem as ElectricalSystem;

                    if (electricalSystem != null) {
                        IEnumerator enumerator1 = electricalSystem.Elements.GetEnumerator();

                        try {
                            while (enumerator1.MoveNext()) {
                                Element element = (Element)enumerator1.Current;
                                List<Connector> connectors = RevitElement.GetConnectors(element);

                                if (connectors != null) {
                                    foreach (Connector connector in connectors) {
                                        IEnumerator enumerator2 = connector.AllRefs.GetEnumerator();

                                        try {
                                            while (enumerator2.MoveNext()) {
                                                Connector connector2 = (Connector)enumerator2.Current;

                                                // Only End, Curve and AllModes references are
                                                // followed. A wire may be added once for each
                                                // connector that reaches it.
                                                if (connector2.ConnectorType == Autodesk.Revit.DB.ConnectorType.End ||
                                                    connector2.ConnectorType == Autodesk.Revit.DB.ConnectorType.Curve ||
                                                    connector2.ConnectorType == Autodesk.Revit.DB.ConnectorType.AllModes) {
                                                    Element owner = connector2.Owner;

                                                    if (owner != null && typeof(Wire).IsInstanceOfType(owner)) {
                                                        exportContents.AddElementOfSystem(owner, collectSystem);
                                                    }
                                                }
                                            }
                                        } finally {
                                            // The enumerators are disposed in finally blocks so
                                            // they are released even if adding an element throws.
                                            IDisposable disposable = enumerator2 as IDisposable;

                                            if (disposable != null) {
                                                disposable.Dispose();
                                            }
                                        }
                                    }
                                }

                                exportContents.AddElementOfSystem(element, collectSystem);
                            }
                        } finally {
                            IDisposable disposable = enumerator1 as IDisposable;

                            if (disposable != null) {
                                disposable.Dispose();
                            }
                        }
                    }

                    if (ExportProgressDialog.PerformStep()) {
                        return Result.Cancelled;
                    }
                }

                foreach (ElementId elementId in exportElementIDLists[documentId]) {
                    Element element = exportDocument.GetElement(elementId);

                    // A failure on one element is logged against that element and the export
                    // continues.
                    try {
                        exportContents.AddElement(element, saveVersion);
                    } catch (Exception ex) {
                        Debugger.AddError(ex, ex.ToString(), element);
                    }

                    if (ExportProgressDialog.PerformStep()) {
                        return Result.Cancelled;
                    }
                }

                foreach (ElementId levelId in exportLevelIDListByDocumentIDs[documentId]) {
                    exportContents.AddLevel((Level)exportDocument.GetElement(levelId));

                    if (ExportProgressDialog.PerformStep()) {
                        return Result.Cancelled;
                    }
                }

                foreach (ElementId gridId in exportGridIDListByDocumentIDs[documentId]) {
                    exportContents.AddGrid((Autodesk.Revit.DB.Grid)exportDocument.GetElement(gridId));

                    if (ExportProgressDialog.PerformStep()) {
                        return Result.Cancelled;
                    }
                }

                foreach (ElementId roomId in exportRoomIDListsByDocumentIDs[documentId]) {
                    try {
                        exportContents.AddRoom((Room)exportDocument.GetElement(roomId));
                    } catch (Exception ex) {
                        Debugger.AddError(ex, ex.ToString(), (Room)exportDocument.GetElement(roomId));
                    }

                    if (ExportProgressDialog.PerformStep()) {
                        return Result.Cancelled;
                    }
                }

                // Categories and MEP types are written only for save versions 2 and above. The
                // default 513 qualifies, but a lower debug version leaves these steps out even
                // though they were counted in sectionSize.
                if (2 <= saveVersion) {
                    if (exportCategoriesByDocumentIDs != null) {
                        foreach (Category category in exportCategoriesByDocumentIDs[documentId]) {
                            exportContents.AddCategory(category);

                            if (ExportProgressDialog.PerformStep()) {
                                return Result.Cancelled;
                            }
                        }
                    }

                    if (exportMEPSystemTypeIDListsByDocumentIDs != null) {
                        foreach (ElementId mepSystemTypeId in exportMEPSystemTypeIDListsByDocumentIDs[documentId]) {
                            exportContents.AddMEPSystemType((MEPSystemType)exportDocument.GetElement(mepSystemTypeId));

                            if (ExportProgressDialog.PerformStep()) {
                                return Result.Cancelled;
                            }
                        }
                    }

                    if (exportMEPElementTypeIDListsByDocumentIDs != null) {
                        foreach (ElementId mepElementTypeID in exportMEPElementTypeIDListsByDocumentIDs[documentId]) {
                            // Element types are added through a static call with this document's
                            // level ids. The target is whatever contents were set current at the
                            // top of this loop.
                            RevitContents.AddMEPElementType((ElementType)exportDocument.GetElement(mepElementTypeID), exportLevelIDListByDocumentIDs[documentId]);

                            if (ExportProgressDialog.PerformStep()) {
                                return Result.Cancelled;
                            }
                        }
                    }
                }
            }

            // The export transactions are rolled back once collection ends, before family property
            // lookup. Execute's finally skips any transaction that is no longer Started.
            foreach (int documentId in exportDocuments.Keys) {
                if (documentInfos[documentId].Transaction.GetStatus() == TransactionStatus.Started) {
                    documentInfos[documentId].Transaction.RollBack();
                }
            }

            time2 = DateTime.Now;

            // Section 2 has one step per MEP family id that each document's contents gathered
            // while elements were added.
            int sectionSize2 = 0;

            foreach (int documentId in exportDocuments.Keys) {
                RevitContents exportContents = contentsByIDs[documentId];
                sectionSize2 += exportContents.SaveMepFamilyIDs.Count;
            }

            ExportProgressDialog.SetSection(2, sectionSize2);

            foreach (int documentId in exportDocuments.Keys) {
                Document exportDocument = documentInfos[documentId].Document;
                RevitContents exportContents = contentsByIDs[documentId];

                foreach (ElementId mepFamilyId in exportContents.SaveMepFamilyIDs.Values) {
                    exportContents.SetFamilyPropertyCandidates(exportDocument, mepFamilyId);

                    if (ExportProgressDialog.PerformStep()) {
                        return Result.Cancelled;
                    }
                }
            }

            time3 = DateTime.Now;

            // Writing happens only after both sections finish without cancellation.
            revitFile.Save(filename, saveVersion);

            return Result.Succeeded;
        }

        /// <summary>
        /// Asks for the output path and returns an empty string when the dialog is not confirmed,
        /// which Execute treats as a cancel. A saved host document pre-fills the dialog with its
        /// file name without extension.
        /// </summary>
        private string GetExportFileName()
        {
            SaveFileDialog dialogForm = new SaveFileDialog();
            dialogForm.Title = LanguageText.Export.Title01;
            dialogForm.DefaultExt = "SyrarioLinkFromRevit";
            dialogForm.Filter = LanguageText.Export.Filter01;
            dialogForm.RestoreDirectory = true;

            if (string.IsNullOrEmpty(this.mainDocument.PathName) == false) {
                dialogForm.FileName = System.IO.Path.GetFileNameWithoutExtension(this.mainDocument.PathName);
            }

            if (dialogForm.ShowDialog() != DialogResult.OK) {
                return string.Empty;
            }

            return dialogForm.FileName;
        }

        /// <summary>
        /// Tests an element box against an oriented section box along three axes: Normal, Vector
        /// and YVector. On each axis, the "inclusion" flag is cleared when some element corner
        /// projects more than 0.001 beyond some section corner, and the "exists" flag is cleared
        /// when some corner projects more than 0.001 below one. The inner break only leaves the
        /// inner loop. The method returns true only when both flags are cleared on all three axes.
        /// Otherwise it returns false as soon as one check fails.
        /// </summary>
        private static bool IsExportElement(Box elementBox, Box sectionBox)
        {
            PointArray elementPoints = elementBox.GetEdges();
            PointArray sectionPoints = sectionBox.GetEdges();

            bool inclusionX1 = true;
            bool existsX1 = true;
            bool inclusionX2 = true;
            bool existsX2 = true;
            bool inclusionY1 = true;
            bool existsY1 = true;

            foreach (Point elementPoint in elementPoints) {
                foreach (Point sectionPoint in sectionPoints) {
                    if (0.001 < Point.Dot(elementPoint - sectionPoint, sectionBox.Normal)) {
                        inclusionX1 = false;

                        break;
                    }
                }
            }

            if (inclusionX1 == false) {
                foreach (Point elementPoint in elementPoints) {
                    foreach (Point sectionPoint in sectionPoints) {
                        if (Point.Dot(elementPoint - sectionPoint, sectionBox.Normal) < -0.001) {
                            existsX1 = false;

                            break;
                        }
                    }
                }

                if (existsX1 == false) {
                    foreach (Point elementPoint in elementPoints) {
                        foreach (Point sectionPoint in sectionPoints) {
                            if (0.001 < Point.Dot(elementPoint - sectionPoint, sectionBox.Vector)) {
                                inclusionX2 = false;

                                break;
                            }
                        }
                    }

                    if (inclusionX2 == false) {
                        foreach (Point elementPoint in elementPoints) {
                            foreach (Point sectionPoint in sectionPoints) {
                                if (Point.Dot(elementPoint - sectionPoint, sectionBox.Vector) < -0.001) {
                                    existsX2 = false;

                                    break;
                                }
                            }
                        }

                        if (existsX2 == false) {
                            foreach (Point elementPoint in elementPoints) {
                                foreach (Point sectionPoint in sectionPoints) {
                                    Point vectorY = sectionBox.YVector;

                                    if (0.001 < Point.Dot(elementPoint - sectionPoint, vectorY)) {
                                        inclusionY1 = false;

                                        break;
                                    }
                                }
                            }

                            if (inclusionY1 == false) {
                                foreach (Point elementPoint in elementPoints) {
                                    foreach (Point sectionPoint in sectionPoints) {
                                        Point vectorY = sectionBox.YVector;

                                        if (Point.Dot(elementPoint - sectionPoint, vectorY) < -0.001) {
                                            existsY1 = false;

                                            break;
                                        }
                                    }
                                }

                                if (inclusionX1 == false && existsX1 == false &&
                                    inclusionX2 == false && existsX2 == false &&
                                    inclusionY1 == false && existsY1 == false) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Vertical test against a plan range in millimetres. It returns true when at least one
        /// corner lies more than 0.001 above lowerLevel and at least one corner lies more than
        /// 0.001 below upperLevel. Example: lower 0, upper 3000, corners at Z 100 and 500 gives
        /// true. Corners at Z 4000 and 5000 give false, because no corner is below 2999.999.
        /// </summary>
        private static bool IsExportElement(Box elementBox, double lowerLevel, double upperLevel)
        {
            PointArray elementPoints = elementBox.GetEdges();

            bool inclusionZ = true;
            bool existsZ = true;

            foreach (Point elementPoint in elementPoints) {
                if (lowerLevel < elementPoint.Z - 0.001) {
                    inclusionZ = false;

                    break;
                }
            }

            if (inclusionZ == false) {
                foreach (Point elementPoint in elementPoints) {
                    if (upperLevel > elementPoint.Z + 0.001) {
                        existsZ = false;

                        break;
                    }
                }

                if (inclusionZ == false && existsZ == false) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rejects elements with no category, with neither a name nor a type, or with no
        /// parameters. Elements other than grids are also rejected when their category has no
        /// material quantities and they have no created phase.
        /// </summary>
        private static bool IsExportElement(Element element)
        {
            if (element.Category == null) {
                return false;
            }

            if (string.IsNullOrEmpty(element.Name) == true && element.GetTypeId() == ElementId.InvalidElementId) {
                return false;
            }

            if (element.Parameters.Size == 0) {
                return false;
            }

            if (typeof(Autodesk.Revit.DB.Grid).IsInstanceOfType(element) == false) {
                if (element.Category.HasMaterialQuantities == false && element.CreatedPhaseId == ElementId.InvalidElementId) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the document map. First it records each loaded link of the host. Then it unloads
        /// the host's loaded links and remembers them for reload. It opens each link file once by
        /// path and unloads that file's own loaded links. It starts one export transaction per
        /// path. Finally it adds the host as id 0 with its own transaction.
        /// </summary>
        private void GetExportDocuments(Dictionary<int, DocumentInfo> documentInfos, Dictionary<int, Autodesk.Revit.DB.RevitLinkType> loadedLinks, Dictionary<string, Document> documentByPaths, Dictionary<string, Autodesk.Revit.DB.Transaction> transactionByPaths)
        {
            GetExportDocuments(this.mainDocument, documentInfos);
            FilteredElementCollector collector = new FilteredElementCollector(this.mainDocument);

            foreach (Element element in collector.OfClass(typeof(RevitLinkInstance))) {
                RevitLinkInstance instance = element as RevitLinkInstance;

                if (instance == null) {
                    continue;
                }

                Autodesk.Revit.DB.RevitLinkType type = this.mainDocument.GetElement(instance.GetTypeId()) as Autodesk.Revit.DB.RevitLinkType;

                if (type == null) {
                    continue;
                }

                Autodesk.Revit.DB.ExternalFileReference fileReference = type.GetExternalFileReference();

                // Only links whose file status is Loaded are unloaded and recorded. Links that
                // were already unloaded are left alone and not reloaded afterwards.
                if (fileReference != null && fileReference.GetLinkedFileStatus() == Autodesk.Revit.DB.LinkedFileStatus.Loaded) {
                    type.Unload(null);
                    loadedLinks[type.Id.IntegerValue] = type;
                }
            }

            foreach (int documentId in documentInfos.Keys) {
                string filename = documentInfos[documentId].DocumentPathName;

                Document linkedDocument = null;

                // A file shared by several link instances is opened once, and every instance's
                // info points to that same document.
                if (documentByPaths.TryGetValue(filename, out linkedDocument) == false) {
                    linkedDocument = this.uiApplication.Application.OpenDocumentFile(filename);

                    if (linkedDocument == null) {
                        continue;
                    }

                    collector = new FilteredElementCollector(linkedDocument);

                    foreach (Element element in collector.OfClass(typeof(RevitLinkInstance))) {
                        RevitLinkInstance instance = element as RevitLinkInstance;

                        if (instance == null) {
                            continue;
                        }

                        Autodesk.Revit.DB.RevitLinkType type = linkedDocument.GetElement(instance.GetTypeId()) as Autodesk.Revit.DB.RevitLinkType;

                        if (type == null) {
                            continue;
                        }

                        Autodesk.Revit.DB.ExternalFileReference fileReference = type.GetExternalFileReference();

                        if (fileReference != null && fileReference.GetLinkedFileStatus() == Autodesk.Revit.DB.LinkedFileStatus.Loaded) {
                            type.Unload(null);
                        }
                    }

                    documentByPaths[filename] = linkedDocument;
                }

                if (linkedDocument != null) {
                    documentInfos[documentId].Document = linkedDocument;
                }
            }

            foreach (int documentId in documentInfos.Keys) {
                Autodesk.Revit.DB.Transaction transaction = null;

                // Infos that share a path share one transaction, so it is started only once per
                // file.
                if (transactionByPaths.TryGetValue(documentInfos[documentId].DocumentPathName, out transaction) == false) {
                    transaction = new Autodesk.Revit.DB.Transaction(documentInfos[documentId].Document);
                    transaction.Start("Export");
                    Autodesk.Revit.DB.FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
                    options.SetClearAfterRollback(true);
                    transaction.SetFailureHandlingOptions(options);

                    transactionByPaths[documentInfos[documentId].DocumentPathName] = transaction;
                }

                if (transaction != null) {
                    documentInfos[documentId].Transaction = transaction;
                }
            }

            // The host transaction is created last. It is stored under the host's PathName, which
            // lets the finally block roll it back without closing the host.
            Autodesk.Revit.DB.Transaction ts = new Autodesk.Revit.DB.Transaction(this.mainDocument);
            ts.Start("Export");
            Autodesk.Revit.DB.FailureHandlingOptions opt = ts.GetFailureHandlingOptions();
            opt.SetClearAfterRollback(true);
            ts.SetFailureHandlingOptions(opt);

            // SetClearAfterRollback makes rolling back also discard the failure messages raised
            // inside the transaction.
            transactionByPaths[this.mainDocument.PathName] = ts;

            DocumentInfo currentDocumentInfo = new DocumentInfo();
            currentDocumentInfo.DocumentId = 0;
            currentDocumentInfo.Document = this.mainDocument;
            currentDocumentInfo.DocumentPathName = this.mainDocument.PathName;
            // The host is always marked as selected, and it has a zero offset because its
            // coordinates are the reference.
            currentDocumentInfo.Selection = true;
            Point externalOffset = Point.Empty;
            currentDocumentInfo.ExternalOffset = externalOffset;
            currentDocumentInfo.Transaction = ts;
            documentInfos[0] = currentDocumentInfo;
        }

        /// <summary>
        /// Per-document record shared by collection and cleanup. ExternalOffset is the link
        /// instance's origin in millimetres. Selection says whether the link instance was in the
        /// user's selection. Transaction is shared by all infos with the same path.
        /// </summary>
        private class DocumentInfo
        {
            public int DocumentId;
            public string DocumentPathName;
            public Document Document;
            public Point ExternalOffset;
            public Autodesk.Revit.DB.Transaction Transaction;
            public bool Selection;
        }

        /// <summary>
        /// Adds one info for each loaded link instance in searchDocument, keyed by the instance id.
        /// Only the transform origin, converted from feet to millimetres (×304.8), becomes the
        /// offset; rotation is not kept. The link file is opened detached with worksets discarded,
        /// and the info is added only if that succeeds.
        /// </summary>
        private void GetExportDocuments(Document searchDocument, Dictionary<int, DocumentInfo> documentInfos)
        {
            ICollection<ElementId> selectedIds = this.uiDocument.Selection.GetElementIds();
            List<int> parentDocumentIDs = new List<int>();

            foreach (Element element in new FilteredElementCollector(searchDocument).OfClass(typeof(RevitLinkInstance))) {
                RevitLinkInstance instance = element as RevitLinkInstance;

                if (instance == null) {
                    continue;
                }

                Autodesk.Revit.DB.RevitLinkType type = searchDocument.GetElement(instance.GetTypeId()) as Autodesk.Revit.DB.RevitLinkType;

                if (type == null) {
                    continue;
                }

                Autodesk.Revit.DB.ExternalFileReference fileReference = type.GetExternalFileReference();

                if (fileReference != null && fileReference.GetLinkedFileStatus() == Autodesk.Revit.DB.LinkedFileStatus.Loaded) {
                    Point externalOffset = Point.Empty;
                    Autodesk.Revit.DB.ModelPath filepath = fileReference.GetAbsolutePath();

                    Autodesk.Revit.DB.Transform transform = instance.GetTransform();

                    if (transform != null) {
                        externalOffset = RevitPrimitive.CreatePoint(transform.Origin) * 304.8;
                    }

                    Autodesk.Revit.DB.OpenOptions options = new Autodesk.Revit.DB.OpenOptions();
                    options.DetachFromCentralOption = Autodesk.Revit.DB.DetachFromCentralOption.DetachAndDiscardWorksets;
                    Document linkedDocument = this.uiApplication.Application.OpenDocumentFile(filepath, options);

                    if (linkedDocument != null) {
                        DocumentInfo linkedDocumentInfo = new DocumentInfo();
                        linkedDocumentInfo.DocumentId = instance.Id.IntegerValue;
                        linkedDocumentInfo.DocumentPathName = linkedDocument.PathName;
                        linkedDocumentInfo.ExternalOffset = externalOffset;

                        // Selection stays false when the selection set is null. Otherwise it is
                        // true only if this link instance id was selected.
                        if (selectedIds != null) {
                            linkedDocumentInfo.Selection = selectedIds.Contains(instance.Id);
                        }

                        documentInfos[linkedDocumentInfo.DocumentId] = linkedDocumentInfo;

                        if (type.GetParentId() != ElementId.InvalidElementId) {
                            parentDocumentIDs.Add(type.GetParentId().IntegerValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first 3D view named "{3D}", or null when the document has none.
        /// </summary>
        private View GetExportView(Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(View3D));

            foreach (Element element in collector) {
                View3D exportView = element as View3D;

                if (exportView != null && exportView.Name == "{3D}") {
                    return exportView;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates an isometric view from the first 3D view family type found, and returns null
        /// when there is none. This requires an open transaction on the document.
        /// </summary>
        private View CreateExportView(Autodesk.Revit.DB.Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(ViewFamilyType));

            foreach (Element viewFamilyType in collector) {
                ViewFamilyType type = viewFamilyType as ViewFamilyType;

                if (type != null && type.ViewFamily == Autodesk.Revit.DB.ViewFamily.ThreeDimensional) {
                    View3D threeDview = Autodesk.Revit.DB.View3D.CreateIsometric(document, type.Id);

                    return threeDview;
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces each family instance with its topmost super component and removes duplicates by
        /// integer id. Example: nested instances B and C inside A, plus A itself, collapse to a
        /// single A. The climb stops early when a super component is not a FamilyInstance. Other
        /// elements pass through unchanged, one copy per id.
        /// </summary>
        private List<ElementId> CollectSuperComponents(Document document, List<ElementId> elements)
        {
            Dictionary<int, ElementId> superComponents = new Dictionary<int, ElementId>();

            foreach (ElementId elementId in elements) {
                Element element = document.GetElement(elementId);

                if (typeof(FamilyInstance).IsInstanceOfType(element)) {
                    FamilyInstance familyInstance = (FamilyInstance)element;

                    if (familyInstance.SuperComponent != null) {
                        do {
                            FamilyInstance superComponent = familyInstance.SuperComponent as FamilyInstance;

                            if (superComponent == null) {
                                break;
                            }

                            familyInstance = superComponent;
                        } while (familyInstance.SuperComponent != null);
                    }

                    int familyId = familyInstance.Id.IntegerValue;

                    if (superComponents.ContainsKey(familyId) == false) {
                        superComponents[familyId] = familyInstance.Id;
                    }
                } else {
                    int elementId_int = element.Id.IntegerValue;

                    if (superComponents.ContainsKey(elementId_int) == false) {
                        superComponents[elementId_int] = element.Id;
                    }
                }
            }

            List<ElementId> results = new List<ElementId>();

            foreach (ElementId superComponent in superComponents.Values) {
                results.Add(superComponent);
            }

            return results;
        }

        /// <summary>
        /// Collects selected host elements that pass IsExportElement, together with the
        /// sub-components of selected family instances that also pass. Wall sweeps and openings are
        /// registered with RevitContents even if they fail the filter, but a sub-component is only
        /// looked at when its parent passed. A sub-component that is also selected can appear
        /// twice; CollectSuperComponents removes the duplicate later.
        /// </summary>
        private List<ElementId> GetExportElementsFromSelection()
        {
            List<ElementId> elements = new List<ElementId>();

            foreach (ElementId id in this.uiDocument.Selection.GetElementIds()) {
                Element element1 = this.uiDocument.Document.GetElement(id);

                if (element1 != null) {
                    if (IsExportElement(element1) == true) {
                        elements.Add(element1.Id);

                        FamilyInstance familyInstance = element1 as FamilyInstance;

                        if (familyInstance != null) {
                            ICollection<ElementId> subComponentIds =  familyInstance.GetSubComponentIds();

                            if (subComponentIds != null) {
                                foreach (ElementId subComponentId in subComponentIds) {
                                    Element element2 = element1.Document.GetElement(subComponentId);

                                    if (element2 != null) {
                                        if (IsExportElement(element2) == true) {
                                            elements.Add(element2.Id);
                                        }

                                        if (typeof(WallSweep).IsInstanceOfType(element2)) {
                                            RevitContents.AddWallSweep(element1.Document, element2);
                                        }

                                        if (typeof(Opening).IsInstanceOfType(element2)) {
                                            RevitContents.AddOpening(element1.Document, element2);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (typeof(WallSweep).IsInstanceOfType(element1)) {
                        RevitContents.AddWallSweep(element1.Document, element1);
                    }

                    if (typeof(Opening).IsInstanceOfType(element1)) {
                        RevitContents.AddOpening(element1.Document, element1);
                    }
                }
            }

            return elements;
        }

        /// <summary>
        /// With no view the collector spans the whole document, so this returns the full-model
        /// list.
        /// </summary>
        private List<ElementId> GetExportElementsFromModel(Document document)
        {
            return this.GetExportElementsFromActiveView(document, null);
        }

        /// <summary>
        /// With a view, the collector holds only elements visible in that view; with null it covers
        /// the whole document. Type elements are excluded. Every wall sweep and opening seen is
        /// registered, whether or not it passes IsExportElement.
        /// </summary>
        private List<ElementId> GetExportElementsFromActiveView(Document document, View activeView)
        {
            List<ElementId> elements = new List<ElementId>();

            FilteredElementCollector collector = null;

            if (activeView != null) {
                collector = new FilteredElementCollector(document, activeView.Id);
            } else {
                collector = new FilteredElementCollector(document);
            }

            collector = collector.WhereElementIsNotElementType();

            foreach (Element element in collector) {
                if (IsExportElement(element) == true) {
                    elements.Add(element.Id);
                }

                if (typeof(WallSweep).IsInstanceOfType(element))
                {
                    {
                        RevitContents.AddWallSweep(element.Document, element);
                    }
                }

                if (typeof(Opening).IsInstanceOfType(element)) {
                    RevitContents.AddOpening(element.Document, element);
                }
            }

            return elements;
        }

        /// <summary>
        /// The active view belongs to the host, so a link document is scanned in full and each
        /// element is filtered geometrically. Plan views use a vertical range, 3D views use the
        /// section box, and any other view keeps every element that passes IsExportElement.
        /// </summary>
        private List<ElementId> GetExportElementsFromActiveViewForLinkDocument(Document document, Point externalOffset, View activeView)
        {
            List<ElementId> elements = new List<ElementId>();
            bool isViewPlan = false;

            if (activeView != null && typeof(ViewPlan).IsInstanceOfType(activeView)) {
                isViewPlan = true;
            }

            double lowerLevel = 0;
            double upperLevel = 0;

            if (isViewPlan == true) {
                ViewPlan activeViewPlan = (ViewPlan)activeView;

                // The range's levels are looked up in the host document. The top is the top clip
                // plane and the bottom is the view depth plane, each as level elevation plus
                // offset, converted to millimetres. Example: a level at 10 ft with a 4 ft offset
                // gives 14 × 304.8 = 4267.2. A missing level leaves that bound at 0, and any
                // exception turns plan filtering off.
                try {
                    PlanViewRange planViewRange = activeViewPlan.GetViewRange();

                    if (planViewRange != null) {
                        Level levelTop = this.uiDocument.Document.GetElement(planViewRange.GetLevelId(PlanViewPlane.TopClipPlane)) as Level;

                        if (levelTop != null) {
                            upperLevel += levelTop.Elevation;
                            upperLevel += planViewRange.GetOffset(PlanViewPlane.TopClipPlane);
                            upperLevel *= 304.8;
                        }

                        Level levelBottom = this.uiDocument.Document.GetElement(planViewRange.GetLevelId(PlanViewPlane.ViewDepthPlane)) as Level;

                        if (levelBottom != null) {
                            lowerLevel += levelBottom.Elevation;
                            lowerLevel += planViewRange.GetOffset(PlanViewPlane.ViewDepthPlane);
                            lowerLevel *= 304.8;
                        }
                    }

                    Autodesk.Revit.DB.Parameter viewDirectionParam = activeViewPlan.get_Parameter(BuiltInParameter.GRAPHIC_DISPLAY_OPTIONS_IN_REVERSE);

                    if (viewDirectionParam != null && viewDirectionParam.StorageType == StorageType.Integer) {
                        // When the view's reverse-display parameter is 1, the bounds are swapped.
                        if (viewDirectionParam.AsInteger() == 1) {
                            Calc.Swap(ref lowerLevel, ref upperLevel);
                        }
                    }
                } catch (Exception) {
                    isViewPlan = false;
                }
            }

            bool isView3D = false;

            if (activeView != null && typeof(View3D).IsInstanceOfType(activeView)) {
                isView3D = true;
            }

            Box sectionBox = new Box();

            if (isView3D == true) {
                View3D activeView3D = (View3D)activeView;

                try {
                    // The box is built in millimetres with X and Y taken at the middle of the
                    // extents and Z at the minimum, then moved by the transform origin. Example:
                    // identity transform, Min (0,0,0) and Max (10,20,3) ft give width 3048, depth
                    // 6096, height 914.4 and center (1524, 3048, 0). Box.Height receives the Y
                    // extent and Box.Depth the Z extent. An exception turns 3D filtering off.
                    BoundingBoxXYZ sectionBoundingBox = activeView3D.GetSectionBox();

                    if (sectionBoundingBox != null) {
                        Point p1 = RevitPrimitive.CreatePoint(sectionBoundingBox.Min * 304.8);
                        Point p2 = RevitPrimitive.CreatePoint(sectionBoundingBox.Max * 304.8);

                        Point normal = RevitPrimitive.CreatePoint(sectionBoundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisZ));
                        Point vector = RevitPrimitive.CreatePoint(sectionBoundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisX));
                        Point vectorY = RevitPrimitive.CreatePoint(sectionBoundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisY));

                        double wl = p1.X;
                        double width = p2.X - wl;

                        double dl = p1.Y;
                        double depth = p2.Y - dl;

                        double hl = p1.Z;
                        double height = p2.Z - hl;

                        Point ahh = normal * hl;
                        Point ahd = vectorY * (depth * 0.5 + dl);
                        Point ahw = vector * (width * 0.5 + wl);

                        Point center = RevitPrimitive.CreatePoint(sectionBoundingBox.Transform.Origin * 304.8) + ahw + ahd + ahh;

                        sectionBox.Center = center;
                        sectionBox.Normal = normal;
                        sectionBox.Vector = vector;
                        sectionBox.Width = width;
                        sectionBox.Height = depth;
                        sectionBox.Depth = height;
                    }
                } catch (Exception) {
                    isView3D = false;
                }
            }

            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector = collector.WhereElementIsNotElementType();

            foreach (Element element in collector) {
                if (IsExportElement(element) == true) {
                    bool isIn = true;

                    try {
                        // Passing null asks for the element's model bounding box. The box is built
                        // like the section box and then shifted by the link offset into host
                        // coordinates.
                        Autodesk.Revit.DB.BoundingBoxXYZ boundingBox = element.get_BoundingBox(null);
                        Box elementBox = new Box();

                        // With no bounding box, the default Box is still tested.
                        if (boundingBox != null) {
                            Point pointMin = RevitPrimitive.CreatePoint(boundingBox.Min * 304.8);
                            Point pointMax = RevitPrimitive.CreatePoint(boundingBox.Max * 304.8);

                            Point normal = RevitPrimitive.CreatePoint(boundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisZ));
                            Point vector = RevitPrimitive.CreatePoint(boundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisX));
                            Point vectorY = RevitPrimitive.CreatePoint(boundingBox.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisY));

                            double wl = pointMin.X;
                            double width = pointMax.X - wl;

                            double dl = pointMin.Y;
                            double depth = pointMax.Y - dl;

                            double hl = pointMin.Z;
                            double height = pointMax.Z - hl;

                            Point ahh = normal * hl;
                            Point ahd = vectorY * (depth * 0.5 + dl);
                            Point ahw = vector * (width * 0.5 + wl);

                            Point center = RevitPrimitive.CreatePoint(boundingBox.Transform.Origin * 304.8) + ahw + ahd + ahh;

                            Point another = center + externalOffset;

                            elementBox.Center = another;
                            elementBox.Normal = normal;
                            elementBox.Vector = vector;
                            elementBox.Width = width;
                            elementBox.Height = depth;
                            elementBox.Depth = height;
                        }

                        if (isViewPlan == true) {
                            isIn = IsExportElement(elementBox, lowerLevel, upperLevel);
                        } else if (isView3D == true) {
                            isIn = IsExportElement(elementBox, sectionBox);
                        }
                    } catch (Exception) {
                    }

                    if (isIn == true) {
                        elements.Add(element.Id);
                    }
                }

                if (typeof(WallSweep).IsInstanceOfType(element))
                {
                    {
                        RevitContents.AddWallSweep(element.Document, element);
                    }
                }

                if (typeof(Opening).IsInstanceOfType(element)) {
                    RevitContents.AddOpening(element.Document, element);
                }
            }

            return elements;
        }

        /// <summary>
        /// Returns every Level in the document, whether or not it is visible in the view.
        /// </summary>
        private List<ElementId> GetExportLevels(Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Level));

            foreach (Element element in collector) {
                Level level = element as Level;

                if (level != null) {
                    elements.Add(level.Id);
                }
            }

            return elements;
        }

        /// <summary>
        /// Returns every grid in the document, regardless of view or selection.
        /// </summary>
        private List<ElementId> GetExportGrids(Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Grid));

            foreach (Element element in collector) {
                Autodesk.Revit.DB.Grid grid = element as Autodesk.Revit.DB.Grid;

                if (grid != null) {
                    elements.Add(grid.Id);
                }
            }

            return elements;
        }

        /// <summary>
        /// Only rooms in the host selection count; selection mode gives links empty room lists.
        /// </summary>
        private List<ElementId> GetExportRoomsFromSelection()
        {
            List<ElementId> elements = new List<ElementId>();

            foreach (ElementId id in this.uiDocument.Selection.GetElementIds()) {
                Element element = this.uiDocument.Document.GetElement(id);

                if (element != null) {
                    Room room = element as Room;

                    if (room != null) {
                        elements.Add(room.Id);
                    }
                }
            }

            return elements;
        }

        /// <summary>
        /// Spatial elements are collected, and only those that are Rooms are kept, so other spatial
        /// types are skipped.
        /// </summary>
        private List<ElementId> GetExportRooms(Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(SpatialElement));

            foreach (Element element in collector) {
                Room room = element as Room;

                if (room != null) {
                    elements.Add(room.Id);
                }
            }

            return elements;
        }

        /// <summary>
        /// Flattens the document's categories into one list: each top-level category followed by
        /// its non-null subcategories. Returns an empty list when Settings is null.
        /// </summary>
        private List<Category> GetExportCategories(Document document)
        {
            List<Category> categories = new List<Category>();

            if (document.Settings == null) {
                return categories;
            }

            foreach (Category category in document.Settings.Categories) {
                categories.Add(category);

                foreach (Category subCategory in category.SubCategories) {
                    if (subCategory != null) {
                        categories.Add(subCategory);
                    }
                }
            }

            return categories;
        }

        /// <summary>
        /// Every MEP system in the document; ExportMain only adds members for the electrical ones.
        /// </summary>
        private List<ElementId> GetExportMEPSystems(Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector1 = new FilteredElementCollector(document);
            collector1.OfClass(typeof(MEPSystem));

            foreach (Element element in collector1) {
                MEPSystem mepSystem = element as MEPSystem;

                if (mepSystem != null) {
                    elements.Add(mepSystem.Id);
                }
            }

            return elements;
        }

        private List<ElementId> GetExportMEPSystemTypes(Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector1 = new FilteredElementCollector(document);
            collector1.OfClass(typeof(MEPSystemType));

            foreach (Element element in collector1) {
                MEPSystemType mepSystemType = element as MEPSystemType;

                if (mepSystemType != null) {
                    elements.Add(mepSystemType.Id);
                }
            }

            return elements;
        }

        /// <summary>
        /// Returns element types whose category id, read as a BuiltInCategory, is in the duct,
        /// pipe, electrical, device and fixture set below. When DebugExportAllFamilies is set it
        /// returns every type that has a category.
        /// </summary>
        private List<ElementId> GetExportMEPElementTypes(Document document)
        {
            List<ElementId> elements = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(ElementType));

            Dictionary<BuiltInCategory, bool> exportBuiltInCategories = new Dictionary<BuiltInCategory, bool>();
            exportBuiltInCategories[BuiltInCategory.OST_DuctCurves] = true;
            exportBuiltInCategories[BuiltInCategory.OST_FlexDuctCurves] = true;
            exportBuiltInCategories[BuiltInCategory.OST_DuctFitting] = true;
            exportBuiltInCategories[BuiltInCategory.OST_DuctAccessory] = true;
            exportBuiltInCategories[BuiltInCategory.OST_DuctTerminal] = true;
            exportBuiltInCategories[BuiltInCategory.OST_MechanicalEquipment] = true;
            exportBuiltInCategories[BuiltInCategory.OST_PipeCurves] = true;
            exportBuiltInCategories[BuiltInCategory.OST_FlexPipeCurves] = true;
            exportBuiltInCategories[BuiltInCategory.OST_PipeFitting] = true;
            exportBuiltInCategories[BuiltInCategory.OST_PipeAccessory] = true;
            exportBuiltInCategories[BuiltInCategory.OST_PlumbingFixtures] = true;
            exportBuiltInCategories[BuiltInCategory.OST_Sprinklers] = true;
            exportBuiltInCategories[BuiltInCategory.OST_Wire] = true;
            exportBuiltInCategories[BuiltInCategory.OST_CableTray] = true;
            exportBuiltInCategories[BuiltInCategory.OST_Conduit] = true;
            exportBuiltInCategories[BuiltInCategory.OST_ElectricalEquipment] = true;
            exportBuiltInCategories[BuiltInCategory.OST_ElectricalFixtures] = true;
            exportBuiltInCategories[BuiltInCategory.OST_CommunicationDevices] = true;
            exportBuiltInCategories[BuiltInCategory.OST_DataDevices] = true;
            exportBuiltInCategories[BuiltInCategory.OST_FireAlarmDevices] = true;
            exportBuiltInCategories[BuiltInCategory.OST_LightingDevices] = true;
            exportBuiltInCategories[BuiltInCategory.OST_NurseCallDevices] = true;
            exportBuiltInCategories[BuiltInCategory.OST_SecurityDevices] = true;
            exportBuiltInCategories[BuiltInCategory.OST_TelephoneDevices] = true;
            exportBuiltInCategories[BuiltInCategory.OST_LightingFixtures] = true;

            foreach (Element element in collector) {
                ElementType elementType = element as ElementType;

                if (elementType == null || elementType.Category == null) {
                    continue;
                }

                BuiltInCategory builtInCategory = (BuiltInCategory)elementType.Category.Id.IntegerValue;

                if (ExportSettings.DebugExportAllFamilies == true || exportBuiltInCategories.ContainsKey(builtInCategory)) {
                    elements.Add(elementType.Id);
                }
            }

            return elements;
        }

        /// <summary>
        /// Removes, in place, elements and rooms whose category is hidden in the current contents;
        /// elements with no category are kept. It changes the lists stored in ExportMain's
        /// dictionaries. After RemoveAt the index steps back so the next item is not skipped.
        /// Example: in [a, b, c] with b hidden, b is removed at index 1, the index goes back to 0
        /// and then to 1, so c is checked next.
        /// </summary>
        private void CloseInspectionCategoryElements(Document document, List<ElementId> exportElements, List<ElementId> exportRooms)
        {
            for (int index = 0; index < exportElements.Count; index++) {
                Element element = document.GetElement(exportElements[index]);

                if (element.Category != null) {
                    if (RevitContents.IsHiddenCategory(element.Category) == true) {
                        exportElements.RemoveAt(index);
                        index--;
                    }
                }
            }

            for (int index = 0; index < exportRooms.Count; index++) {
                Element element = document.GetElement(exportRooms[index]);

                if (element.Category != null) {
                    if (RevitContents.IsHiddenCategory(element.Category) == true) {
                        exportRooms.RemoveAt(index);
                        index--;
                    }
                }
            }
        }
    }
}
