/*
 * Runs the import command in Revit. Execute checks the application and document and starts the
 * debugger and settings, then asks for a file. Execute_ReadFile unpacks that file and initialises
 * its contents under a progress dialog, and ImportMain shows the settings dialog and writes the
 * elements into the active document inside a transaction group. Execute sets static fields
 * (UIApplication, UIDocument, FileName, Composer, Manufacturer, the main window handle) before the
 * other methods read them, and the instance keeps the document and progress handle between steps.
 * Only a Failed result brings up the error report at the end of Execute; Cancelled ends without
 * it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;
using SelveFen.UI;
using SelveFen.Forms;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the command, so every document
    /// change here happens inside the transaction groups and transactions that ImportMain starts
    /// itself.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual), Journaling(JournalingMode.NoCommandData)]
    public class Import : IExternalCommand
    {
        /// <summary>
        /// 既定のエクスポート指定かを返す
        /// </summary>
        protected bool isExportSelect;
        /// <summary>
        /// 処理中のドキュメントを記憶
        /// </summary>
        protected Document mainDocument = null;
        /// <summary>
        /// 進捗ダイアログのハンドラ
        /// </summary>
        protected ProgressHandle progressHandle;

        /// <summary>
        /// アクティブなRevitのウインドウハンドル
        /// </summary>
        protected static WindowHandle mainWindowHandle = null;
        /// <summary>
        /// アクティブなRevitのウインドウハンドル
        /// </summary>
        public static WindowHandle MainWindowHandle
        {
            // Null until Execute reads the current process; the settings dialog and the open-file
            // dialog use it as their owner window.
            get
            {
                return mainWindowHandle;
            }
        }
        /// <summary>
        /// Revitアプリケーション
        /// </summary>
        public static UIApplication UIApplication = null;
        /// <summary>
        /// Revit文書
        /// </summary>
        public static UIDocument UIDocument = null;
        /// <summary>
        /// ComposerをRevitから取得して保存
        /// </summary>
        public static string Composer = null;
        /// <summary>
        /// ManufacturerをRevitから取得して保存
        /// </summary>
        public static string Manufacturer = null;

        /// <summary>
        /// Path picked in the open-file dialog during Execute. Execute_ReadFile and ImportMain both
        /// read it, so Execute must set it before calling them; an empty value ends the command as
        /// Cancelled.
        /// </summary>
        public static string FileName = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Import()
        {
        }

        /// <summary>
        /// Revitファイルの読み込み中ダイアログ更新ハンドラ
        /// </summary>
        /// <param name="progressPosition">位置</param>
        /// <returns>続行するかどうか</returns>
        private bool OnReadFileUpdateProgress(int progressPosition)
        {
            // RevitFile.UpdateProgress calls this during Load, and it hands back the return value
            // of SetValue to the reader.
            return ProgressDialog.SetValue(this.progressHandle, progressPosition);
        }

        /// <summary>
        /// Revitファイルの読み込みを行う
        /// </summary>
        /// <param name="revitFile">Revitファイル</param>
        /// <param name="importContents">ImportDocumentContents</param>
        /// <param name="message">メッセージ</param>
        /// <param name="detailMessage">中止のメッセージ</param>
        /// <param name="errorCommand1">リンクのメッセージ</param>
        /// <returns>処理結果</returns>
        private Autodesk.Revit.UI.Result Execute_ReadFile(RevitFile revitFile, ref ImportDocumentContents importContents, ref string message, ref string detailMessage, ref string errorCommand1)
        {
            // Builds two cancellable progress sections with weights 400 and 600, one for unpacking
            // the file and one for initialising its elements.
            List<ProgressDialog.SectionInfo> sectionInfos = new List<ProgressDialog.SectionInfo>();
            sectionInfos.Add(new ProgressDialog.SectionInfo(
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Message01"),
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Text02"),
                        400,
                        ProgressDialog.SectionInfo.CancelModes.CanCancel));
            sectionInfos.Add(new ProgressDialog.SectionInfo(
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Message02"),
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Text01"),
                        600,
                        ProgressDialog.SectionInfo.CancelModes.CanCancel));
            // The handle is stored on the instance because OnReadFileUpdateProgress and
            // importContents.Initialize both report through it.
            this.progressHandle = ProgressDialog.Start(Properties.LanguageText.ResourceManager.GetString("Import.Title01"), Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Message01"), sectionInfos);
            // The handler is attached before Load, so progress while the file is read lands in
            // section 0, whose range is set to 100 on the next line.
            revitFile.UpdateProgress += OnReadFileUpdateProgress;
            ProgressDialog.SetSection(this.progressHandle, 0, 100);
            RevitFileLoadErrorNo resultLoad;

            // This catches only exceptions thrown by Load. The dialog is closed, the exception
            // text becomes the expanded detail of the error report, and Failed is returned.
            try
            {
                // ファイルの展開
                resultLoad = revitFile.Load(FileName, RevitFileType.Import);
            }
            catch (Exception ex)
            {
                ProgressDialog.End(this.progressHandle);
                message = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage10");
                detailMessage = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                // The temporary folder is deleted whether Load succeeds or throws, so every read
                // leaves no extracted files behind; Load must therefore have finished with them
                // before it returns. A folder that cannot be deleted is left behind.
                try
                {
                    System.IO.Directory.Delete(revitFile.TemporaryFolder, true);
                }
                catch (Exception e)
                {
                    Debugger.AddException(e);
                }
            }
            // Stored whatever resultLoad says, because the WrongVersion message below needs it and
            // ImportSettings makes it available to other import code.
            ImportSettings.LoadFileFormatVersion = revitFile.LoadFileFormatVersion;
            int spec_rev1;
            int spec_rev2;
            // Versions above 2 hold two numbers in the high byte and low byte. For example, 0x0405
            // gives spec_rev1 = 4 and spec_rev2 = 5, and after the subtraction of 2 below it shows
            // as 2.5, the same as appVer1.appVer2. A value of 1 or 2 is used as spec_rev1 with
            // spec_rev2 = 0, so 2 shows as 0.0.
            if (revitFile.LoadFileFormatVersion > 2)
            {
                spec_rev1 = ((int)revitFile.LoadFileFormatVersion & 0xFF00) >> 8;
                spec_rev2 = (int)revitFile.LoadFileFormatVersion & 0xFF;
            }
            else
            {
                spec_rev1 = (int)revitFile.LoadFileFormatVersion;
                spec_rev2 = 0;
            }
            spec_rev1 -= 2;     // 読み込んだファイルのバージョンからマイナスしたものがそのファイルの仕様Verとなる
            int appVer1 = 4;    // プログラムの仕様バージョン最大値(VersionNo1番目)
            int appVer2 = 5;    // プログラムの仕様バージョン最大値(VersionNo2番目)
            appVer1 -= 2;       // プログラムの仕様バージョン最大値からマイナスしたものがそのプログラムがサポートしている仕様Verの上限となる
            // Composer
            string revAppVer = revitFile.AppVersionBuild;
            // A missing build string becomes Unknown, so Composer is set whenever Load returned
            // without throwing.
            if (string.IsNullOrEmpty(revAppVer))
            {
                revAppVer = "Unknown";
            }
            // Only the part of the build string before the first underscore is kept, e.g.
            // "5.1_x64" gives "Syrario_5.1".
            if (revAppVer.IndexOf('_') >= 0)
            {
                revAppVer = revAppVer.Substring(0, revAppVer.IndexOf('_'));
            }
            Import.Composer = "Syrario_" + revAppVer;

            // Each branch that returns ends the progress dialog first. NotFile returns Cancelled
            // with no message, so Execute shows no report. The other load errors return Failed
            // with a message that goes into the report.
            switch (resultLoad)
            {
                case RevitFileLoadErrorNo.NotFile:
                    ProgressDialog.End(this.progressHandle);
                    return Autodesk.Revit.UI.Result.Cancelled;
                case RevitFileLoadErrorNo.NoContents:
                    ProgressDialog.End(this.progressHandle);
                    message = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage02");
                    return Autodesk.Revit.UI.Result.Failed;
                case RevitFileLoadErrorNo.WrongVersion:
                    ProgressDialog.End(this.progressHandle);
                    message = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage03");
                    message = message + "\n\n" + string.Format(Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage09"),
                        appVer1.ToString() + "." + appVer2.ToString(),
                        spec_rev1.ToString() + "." + spec_rev2.ToString());
                    // This is the only place errorCommand1 is set. Execute turns it into a command
                    // link in the error report that opens a web page.
                    errorCommand1 = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage12");
                    return Autodesk.Revit.UI.Result.Failed;
                case RevitFileLoadErrorNo.PriorVersion:
                    ProgressDialog.End(this.progressHandle);
                    message = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage04");
                    return Autodesk.Revit.UI.Result.Failed;
                default:
                    // A load with no keys is an error; otherwise only the contents at index 0 are
                    // imported.
                    if (revitFile.Keys.Count == 0)
                    {
                        ProgressDialog.End(this.progressHandle);
                        message = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage05");
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                    importContents = new ImportDocumentContents(revitFile.GetContents(0));
                    // Section 1 counts one step per element, and Initialize advances it through
                    // the shared progress handle.
                    ProgressDialog.SetSection(this.progressHandle,
                        1, importContents.Contents.Elements.Count);
                    // Initialize sets isProgramError to separate a program error from an ordinary
                    // failure.
                    bool isProgramError = false;
                    bool isInitialize = importContents.Initialize(this.mainDocument,
                        this.progressHandle, ref message, ref isProgramError);
                    // The dialog is ended before the result is checked, so it is closed whether or
                    // not Initialize succeeded.
                    ProgressDialog.End(this.progressHandle);
                    if (isInitialize == false)
                    {
                        // A program error returns Cancelled, which keeps Execute from showing its
                        // error report; any other failure returns Failed with the message
                        // Initialize wrote.
                        if (isProgramError == true) return Autodesk.Revit.UI.Result.Cancelled;
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                    break;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// SchemaBuilder初期化時の処理ハンドラ
        /// </summary>
        /// <param name="schemaBuilder">SchemaBuilder</param>
        /// <returns>常にtrue</returns>
        private bool OnSchemaUtilsAddField(SchemaBuilder schemaBuilder)
        {
            // The field names "ParameterKey" and "OriginalName" are the keys used when values are
            // written, such as the "ParameterKey" value set on the SyrarioGUID parameter, so
            // renaming them breaks those writes.
            FieldBuilder parameterKey = schemaBuilder.AddSimpleField("ParameterKey", typeof(string));
            parameterKey.SetDocumentation("This is Syrario's property ID.");

            FieldBuilder originalName = schemaBuilder.AddSimpleField("OriginalName", typeof(string));
            return true;
        }
        /// <summary>
        /// Revit calls this entry point for the command. It checks the application, viewer mode,
        /// the active UI document and its document in that order, and the first check that fails
        /// returns Failed with message, which Revit shows to the user.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // These statics are overwritten on every run, so they always describe the latest call
            // of the command.
            Import.UIApplication = revit.Application;
            if (Import.UIApplication == null)
            {
                message = "Application is null.";
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (Import.UIApplication.IsViewerModeActive)
            {
                message = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage16");
                return Autodesk.Revit.UI.Result.Failed;
            }
            Import.UIDocument = revit.Application.ActiveUIDocument;
            if (Import.UIDocument == null)
            {
                message = "ActiveUIDocument is null.";
                return Autodesk.Revit.UI.Result.Failed;
            }
            this.mainDocument = Import.UIDocument.Document;
            if (this.mainDocument == null)
            {
                message = "Document is null.";
                return Autodesk.Revit.UI.Result.Failed;
            }
            RevitEnumUtils.Initialize();
            //メインウィンドウのハンドルを取得する
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            // If there is no process object, the handle keeps whatever value it already had (null
            // on a first run).
            if (currentProcess != null)
            {
                Import.mainWindowHandle = new WindowHandle(currentProcess.MainWindowHandle);
            }
            string debuggerErrMsg0;
            string debuggerErrMsg1;
            // If the debugger cannot start, a warning is shown. Outside debug mode it offers only
            // OK, so the command returns Failed; in debug mode a command link lets the run go on
            // regardless.
            if (Debugger.Initialize("Import", out debuggerErrMsg0, out debuggerErrMsg1) == false)
            {
                TaskDialog td = new TaskDialog("Error Report");
                td.Id = "Error_Report";
                td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                td.Title = Properties.LanguageText.ResourceManager.GetString("Import.Title01");
                td.TitleAutoPrefix = true;
                td.AllowCancellation = true;
                td.MainInstruction = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage13");
                td.MainContent = debuggerErrMsg0;
                if (string.IsNullOrEmpty(debuggerErrMsg1) == false) td.ExpandedContent = debuggerErrMsg1;
                td.CommonButtons = TaskDialogCommonButtons.Ok;
                td.DefaultButton = TaskDialogResult.Ok;
                if (Application.Debug == true)
                {
                    td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "強制的に起動する");
                }
                TaskDialogResult result = td.Show();
                if (result != TaskDialogResult.CommandLink1)
                {
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
            StopWatch.Initialize();

            string errMsg0 = "";
            string errMsg1 = "";
            string errLinkCmd0 = "";
            Autodesk.Revit.UI.Result commandResult = Autodesk.Revit.UI.Result.Failed;
            // When ImportSettings fails to initialise, commandResult stays Failed, so the error report
            // below shows errMsg0 and errMsg1 from that failure.
            if (ImportSettings.Initialize(ref errMsg0, ref errMsg1) == true)
            {
                System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location);
                if (fileVersionInfo != null)
                {
                    // Builds the manufacturer text from a fixed prefix and the four file version
                    // parts of this assembly, for example 1.2.3.4.
                    Import.Manufacturer = "SelveFen " + fileVersionInfo.FileMajorPart.ToString() + "." + fileVersionInfo.FileMinorPart.ToString() + "." + fileVersionInfo.FileBuildPart.ToString() + "." + fileVersionInfo.FilePrivatePart.ToString();
                }
                else
                {
                    Import.Manufacturer = "Unknown";
                }

                // ファイルダイアログの表示 & FileName取得
                FileName = this.GetImportFileName();
                // GetImportFileName returns an empty string when the dialog is cancelled, and that
                // ends the command as Cancelled without an error report.
                if (string.IsNullOrEmpty(FileName) == true)
                {
                    Debugger.End();
                    return Autodesk.Revit.UI.Result.Cancelled;
                }

                // 部材データの初期化
                ImportSettings.Load(this, mainDocument, true);

                // ダクトのプロファイルタイプの初期化
                ImportMappingSubSetItem.ImportMappingSubSetDuctItem.InitializeDuctProfileTypes(mainDocument);
                // Like the duct profile types above, these are prepared from the active document
                // before the file is read.
                ImportMappingSubSetItem.ImportMappingSubSetFlexDuctItem.InitializeFlexDuctProfileTypes(mainDocument);

                // Revitファイルから読み込み
                ImportDocumentContents importContents = null;
                // Each run unpacks into a new temporary folder, which Execute_ReadFile deletes
                // once Load has returned or thrown.
                RevitFile revitFile = new RevitFile(Application.CreateTemporaryFolder());
                // ImportMain runs only after a successful read. A Cancelled or Failed read skips
                // it, and errMsg0, errMsg1 and errLinkCmd0 carry the read's messages to the report
                // below.
                commandResult = this.Execute_ReadFile(revitFile, ref importContents, ref errMsg0, ref errMsg1, ref errLinkCmd0);
                if (commandResult == Autodesk.Revit.UI.Result.Succeeded)
                {
                    // 読み込みデータを取り込む
                    commandResult = this.ImportMain(mainDocument, revitFile, importContents, ref errMsg0);
                }
            }
            // Only Failed shows this report; Succeeded and Cancelled return without it. The extra
            // command link appears only when errLinkCmd0 was set, which happens on a WrongVersion
            // load.
            if (commandResult == Result.Failed)
            {
                TaskDialog td = new TaskDialog("Error Report");
                td.Id = "Error_Report";
                td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                td.Title = Properties.LanguageText.ResourceManager.GetString("Import.Title01");
                td.TitleAutoPrefix = true;
                td.AllowCancellation = true;
                td.MainInstruction = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage01");
                td.MainContent = errMsg0;
                if (string.IsNullOrEmpty(errMsg1) == false) td.ExpandedContent = errMsg1;
                if (string.IsNullOrEmpty(errLinkCmd0) == false) td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, errLinkCmd0);
                td.CommonButtons = TaskDialogCommonButtons.Ok;
                td.DefaultButton = TaskDialogResult.Ok;
                TaskDialogResult result = td.Show();
                // The page is opened through the shell. If the launch throws, its message is shown
                // in a message box and the command still ends normally.
                if (result == TaskDialogResult.CommandLink1) 
                {
                    try
                    {
                        System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo("http://vendor.example/product/revit");
                        pi.UseShellExecute = true;
                        System.Diagnostics.Process.Start(pi);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Properties.LanguageText.ResourceManager.GetString("Import.Title01"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            // Every path that gets this far calls Debugger.End, after any report dialog has
            // closed.
            Debugger.End();
            return commandResult;
        }

        /// <summary>
        /// コピーと貼付け処理のメイン
        /// </summary>
        /// <param name="document">文書</param>
        /// <param name="revitFile">Revitファイル</param>
        /// <param name="importContents">読み込んだデータ</param>
        /// <param name="message">戻りメッセージ</param>
        /// <returns>戻りコード</returns>
        private Autodesk.Revit.UI.Result ImportMain(Document document, RevitFile revitFile, ImportDocumentContents importContents, ref string message)
        {
            // Works in two phases. First a settings dialog runs inside a transaction group that is
            // always rolled back. Then the import itself runs inside a second group, which is kept
            // only when the import succeeds and ending the progress dialog returns true.
            Autodesk.Revit.UI.Result ret = Autodesk.Revit.UI.Result.Succeeded;

            Dictionary<int, object> mapLevels = null;

            TransactionGroup preTransGroup = null;
            try
            {
                // Any document changes made while the settings dialog is open are undone by the
                // rollback. Only settings written to files and the level mappings read from the
                // dialog outlast this phase.
                preTransGroup = new TransactionGroup(this.mainDocument, "ImportSetting");
                if (preTransGroup.Start() != TransactionStatus.Started) return Autodesk.Revit.UI.Result.Failed;
                // AcquireParameters loads the current settings into the dialog before it is shown
                // with the Revit main window as owner.
                ImportSettingsDialog importDialog = new ImportSettingsDialog(importContents, mainDocument);
                importDialog.FilePath = FileName;
                importDialog.FileVersion = revitFile.LoadFileFormatVersion;
                importDialog.AcquireParameters();
                DialogResult result = importDialog.ShowDialog(Import.MainWindowHandle);
                // UpdateParameters and ImportSettings.Save run for OK and Cancel alike.
                importDialog.UpdateParameters();
                // ダイアログの設定をファイルに保存する
                ImportSettings.Save();
                // Parameter and schedule parameter settings are saved on OK, and also on Cancel
                // when their sub-dialog reports a change.
                if (result == DialogResult.OK || importDialog.IsChangedParameterSettingsDialog == true) 
                {
                    ImportSettings.ImportParametersSetting.Save();
                }
                if ((result == DialogResult.OK || importDialog.IsChangedScheduleParameterSettingsDialog == true))
                {
                    ImportSettings.ImportViewScheduleParameterSetting.Save();
                }
                ImportSettings.RefreshStaticSettings();
                // The level mappings are read before the rollback. A result other than OK turns
                // into Cancelled only after the settings have been saved.
                mapLevels = importDialog.GetLevelMappings();
                if (result != DialogResult.OK)
                {
                    ret = Autodesk.Revit.UI.Result.Cancelled;
                }
                // Clearing the variable after RollBack stops the finally block from rolling back a
                // second time; if anything above throws, the finally rolls the group back instead.
                preTransGroup.RollBack();
                preTransGroup = null;
            }
            catch (Exception ex)
            {
                Debugger.ShowExceptionDialog(ex);
                ret = Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                if (preTransGroup != null) preTransGroup.RollBack();
            }
            // Any result from the settings phase other than Succeeded ends here, before the
            // progress dialog and the import group are created.
            if (ret != Autodesk.Revit.UI.Result.Succeeded) return ret;
            // Recorded errors and exceptions are cleared, so the log written after the import
            // covers only what happened during it.
            Debugger.ClearExceptions();
            Debugger.ClearErrors();
            // Three progress sections with weights 300, 600 and 100; in each of them a cancel asks
            // whether to roll back.
            List<ProgressDialog.SectionInfo> sectionInfos = new List<ProgressDialog.SectionInfo>();
            sectionInfos.Add(new ProgressDialog.SectionInfo(
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Message04"),
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Text01"),
                        300,
                        ProgressDialog.SectionInfo.CancelModes.AskRollback));
            sectionInfos.Add(new ProgressDialog.SectionInfo(
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Message05"),
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Text01"),
                        600,
                        ProgressDialog.SectionInfo.CancelModes.AskRollback));
            sectionInfos.Add(new ProgressDialog.SectionInfo(
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Message06"),
                        Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Text01"),
                        100,
                        ProgressDialog.SectionInfo.CancelModes.AskRollback));
            this.progressHandle = ProgressDialog.Start(Properties.LanguageText.ResourceManager.GetString("Import.Title01"), Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Message03"), sectionInfos, true);
            TransactionGroup transGroup = null;

            try
            {
                // Transaction作成
                transGroup = new TransactionGroup(this.mainDocument, Properties.LanguageText.ResourceManager.GetString("Import.Title01"));
                // A group that fails to start returns Failed, and the finally still ends the
                // progress dialog.
                if (transGroup.Start() != TransactionStatus.Started) return Autodesk.Revit.UI.Result.Failed;
                // From format 0x0400 on, the SyrarioGUID shared parameter is created first in its
                // own transaction, so it also exists on categories where no element can be
                // created.
                if (revitFile.LoadFileFormatVersion >= FileFormat.Version_4)
                {
                    // 先にRebroGUIDを作成する(作成できないカテゴリ向け)
                    List<BuiltInCategory> builtInCategories = new List<Autodesk.Revit.DB.BuiltInCategory>();
                    // Category ids from the settings arrive as ints and are converted to
                    // BuiltInCategory so the shared parameter can be bound to those categories.
                    foreach (int v in ImportSettings.GetImportCorrespondedCategories())
                    {
                        builtInCategories.Add((BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), v));
                    }
                    var installTransaction = new Transaction(document);
                    try
                    {
                        installTransaction.Start(@"CreateSharedParameterOfProject");
                        SharedParameterUtils.CreateSharedParameterOfProject(
                            Import.UIApplication,
                            document,
                            Application.ParameterGUIDOfSyrarioGUID,
                            "SyrarioGUID",
                            SpecTypeId.String.Text,
                            Autodesk.Revit.DB.GroupTypeId.IdentityData,
                            true, builtInCategories);

                        var sp = SharedParameterElement.Lookup(document, Application.ParameterGUIDOfSyrarioGUID);
                        if (sp != null)
                        {
                            ImportSettings.ParameterSchema.SetValue(sp, "ParameterKey", "Identification.GUID");
                        }
                        var options = installTransaction.GetFailureHandlingOptions();
                        // Mini-warnings are held until the outermost transaction ends. Clearing
                        // installTransaction after Commit keeps the finally from rolling back a
                        // transaction that has already been committed.
                        installTransaction.Commit(options.SetDelayedMiniWarnings(true));
                        installTransaction = null;
                    }
                    catch (Exception) { }
                    finally
                    {
                        // Exceptions during creation are swallowed. The transaction is rolled back
                        // here and the import goes on, whether or not the parameter was created.
                        if (installTransaction != null) installTransaction.RollBack();
                        installTransaction = null;
                    }
                }

                // Import gets the same progress handle and the level mappings picked in the
                // settings dialog.
                ret = importContents.Import(this.progressHandle, document, mapLevels);
                if (ret == Autodesk.Revit.UI.Result.Succeeded)
                {
                    // When End returns false, the result becomes Cancelled and transGroup stays
                    // set, so the finally rolls back the whole import.
                    if (ProgressDialog.End(this.progressHandle) == false)
                    {
                        ret = Autodesk.Revit.UI.Result.Cancelled;
                    }
                    else
                    {
                        // Assimilate merges the group's transactions into one undo entry. Clearing
                        // the variable keeps the finally from rolling the group back.
                        transGroup.Assimilate();
                        transGroup = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Debugger.ShowExceptionDialog(ex);
                ret = Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                if (transGroup != null) transGroup.RollBack();
                // End is called again here so the dialog also closes on failure and exception
                // paths.
                ProgressDialog.End(this.progressHandle);
            }
            // The contents are closed whatever the import result was.
            importContents.Close();
            if (ret != Autodesk.Revit.UI.Result.Succeeded)
            {
                return ret;
            }
            string logFilePath = "";
            // If a log is written, a report follows. Its wording depends on whether any system or
            // element errors or exceptions were recorded, and its command link opens the log file
            // through the shell.
            if (Debugger.WriteLogFile(FileName, "Import", true, out logFilePath, 
                Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage07"),
                Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage15")) == true)
            {
                TaskDialog td = new TaskDialog("Error Report");
                td.Id = "Error_Report";
                td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                td.Title = Properties.LanguageText.ResourceManager.GetString("Import.Title01");
                td.TitleAutoPrefix = true;
                td.AllowCancellation = true;
                if (Debugger.ContainsErrorMessageOfSystem() == true || Debugger.ContainsErrorMessageOfElement() == true || Debugger.ContainsExceptionMessageOfSystem() == true || Debugger.ContainsExceptionMessageOfElement() == true)
                {
                    td.MainInstruction = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage06");
                    td.MainContent = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage07");
                }
                else
                {
                    td.MainInstruction = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage14");
                    td.MainContent = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage15");
                }
                td.CommonButtons = TaskDialogCommonButtons.Ok;
                td.DefaultButton = TaskDialogResult.Ok;
                td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage08"));
                TaskDialogResult result = td.Show();
                if (result == TaskDialogResult.CommandLink1)
                {
                    try
                    {
                        System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo(logFilePath);
                        pi.UseShellExecute = true;
                        System.Diagnostics.Process.Start(pi);
                    }
                    catch (Exception ex)
                    {
                        Debugger.ShowExceptionDialog(ex);
                    }
                }
            }
            // The timing dialog appears only in debug mode and only after an import that
            // succeeded.
            if (Application.Debug == true)
            {
                StopWatch.ShowDialog("Import");
            }
            return ret;
        }

        /// <summary>
        /// インポートのファイル名を取得する
        /// </summary>
        /// <returns>ファイル名</returns>
        private string GetImportFileName()
        {
            // When the document has been saved, the dialog starts with the document's file name
            // without its extension. Cancel returns an empty string, which Execute treats as
            // Cancelled.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = Properties.LanguageText.ResourceManager.GetString("Import.Title01");
            openFileDialog.DefaultExt = @"SyrarioLinkToRevit";
            openFileDialog.Filter = Properties.LanguageText.ResourceManager.GetString("Import.Filter01");
            openFileDialog.RestoreDirectory = true;
            if (string.IsNullOrEmpty(this.mainDocument.PathName) == false) openFileDialog.FileName = System.IO.Path.GetFileNameWithoutExtension(this.mainDocument.PathName);
            if (openFileDialog.ShowDialog(Import.MainWindowHandle) != DialogResult.OK) return string.Empty;
            return openFileDialog.FileName;
        }
    }
}
