/*
 * Revit external command that lets the user choose families listed in the SyrarioFamilies settings
 * folder under the install directory and loads them into the active document. Before the dialog
 * opens, sleeve families that are already loaded and not flagged by
 * AnalyzeNeedUpdateSyrarioFamilyNames are marked Loaded, and every other setting is marked None.
 * After the dialog is confirmed, the families marked Load are loaded one by one under a progress
 * dialog inside a transaction group. Convert then copies nominal sizes to outer sizes on every
 * cylinder and cube sleeve instance. The group is assimilated on success and rolled back if
 * anything throws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using SelveFen.Forms;
using SelveFen.UI.Import.Properties;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// レブロファミリ読込み
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class SyrarioFamilies : IExternalCommand
    {
        #region フィールド
        /// <summary>
        /// Assigned in Execute and read by Convert, so Convert depends on Execute having set it
        /// first.
        /// </summary>
        protected Document mainDocument; // ドキュメント
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SyrarioFamilies()
        {
        }
        #endregion

        #region 操作
        /// <summary>
        /// 実行
        /// </summary>
        /// <param name="revit">コマンドデータ</param>
        /// <param name="message">メッセージ</param>
        /// <param name="elements">エレメントセット</param>
        /// <returns>実行結果</returns>
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            if (revit.Application.ActiveUIDocument is null)
            {
                message = "ActiveUIDocument is null.";
                return Result.Failed;
            }
            mainDocument = revit.Application.ActiveUIDocument.Document;
            if (mainDocument is null)
            {
                message = "Document is null.";
                return Result.Failed;
            }

            RevitEnumUtils.Initialize();

            var settings = new ImportSyrarioFamilySettings(Application.GetInstallFilesDirectory() + "\\SyrarioFamilies");
            settings.Load();
            // Names of sleeve families whose copy in the document needs an update; these are
            // marked None even when loaded, so they are not shown as Loaded.
            var updateSyrarioFamilyNames = settings.AnalyzeNeedUpdateSyrarioFamilyNames(mainDocument);

            LoadFamilyCollection loadedFamilies = new LoadFamilyCollection(mainDocument);
            Dictionary<string, SyrarioFamiliesDialog.FamilyCheck> SyrarioFamilyChecks = new Dictionary<string, SyrarioFamiliesDialog.FamilyCheck>();
            foreach (ImportSyrarioFamilySetting setting in settings)
            {
                // FolderID is parsed as a BuiltInCategory name, and the family is looked up only
                // within that category.
                BuiltInCategory builtInCategory = DotCAD.Math.StringConvert.ToEnum<BuiltInCategory>(setting.FolderID);
                SyrarioFamiliesDialog.FamilyCheck familyCheck = SyrarioFamiliesDialog.FamilyCheck.None;
                // A loaded family that is neither a cylinder sleeve nor a cube sleeve stays None,
                // the same as one that is not loaded.
                if (loadedFamilies.ContainsFamily(builtInCategory, setting.FamilyName))
                {
                    if (ImportSyrarioFamilySettings.IsSyrarioFamilyCylinderSleeve(setting.FamilyName))
                    {
                        if (updateSyrarioFamilyNames.Contains(setting.FamilyName))
                            familyCheck = SyrarioFamiliesDialog.FamilyCheck.None;
                        else
                            familyCheck = SyrarioFamiliesDialog.FamilyCheck.Loaded;

                    }
                    else if (ImportSyrarioFamilySettings.IsSyrarioFamilyCubeSleeve(setting.FamilyName))
                    {
                        if (updateSyrarioFamilyNames.Contains(setting.FamilyName))
                            familyCheck = SyrarioFamiliesDialog.FamilyCheck.None;
                        else
                            familyCheck = SyrarioFamiliesDialog.FamilyCheck.Loaded;
                    }
                }
                // Keyed by FolderFullID, so a later setting with the same id overwrites the
                // earlier check.
                SyrarioFamilyChecks[setting.FolderFullID] = familyCheck;
            }
            SyrarioFamiliesDialog dialog = new SyrarioFamiliesDialog(mainDocument, settings);
            dialog.SetSyrarioFamilies(SyrarioFamilyChecks);
            DialogResult dialogResult = dialog.ShowDialog();
            // Any result other than OK, including closing the dialog, ends the command as Failed
            // before anything is loaded.
            if (dialogResult != DialogResult.OK)
                return Result.Failed;

            StopWatch.Initialize();
            List<ProgressDialog.SectionInfo> sections = new List<ProgressDialog.SectionInfo>();
            sections.Add(new ProgressDialog.SectionInfo(Properties.LanguageText.ResourceManager.GetString("SyrarioFamilies.Message01"), Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Text01"), 1000, ProgressDialog.SectionInfo.CancelModes.Process));
            var progress = ProgressDialog.Start(Properties.LanguageText.ResourceManager.GetString("SyrarioFamilies.Title01"), Properties.LanguageText.ResourceManager.GetString("ProgressDialog.Message01"), sections, true);

            // ファミリーの数の取得
            var syrarioFamilies = dialog.GetSyrarioFamilies();
            // The count uses the same filters as the loading loop, skipping entries not marked
            // Load or with no setting, so the section total matches the number of steps performed.
            int familyCount = 0;
            foreach (var familyName in syrarioFamilies.Keys)
            {
                if (syrarioFamilies[familyName] != SyrarioFamiliesDialog.FamilyCheck.Load)
                    continue;

                ImportSyrarioFamilySetting setting = settings.GetFamilySetting(familyName);
                if (setting is null)
                {
                    continue;
                }
                familyCount++;
            }

            // ロード
            Result result = Result.Succeeded;
            TransactionGroup transactionGroup = null;
            try
            {
                // The group lets the family loads and the sleeve conversion be assimilated as one
                // undo step or rolled back together.
                transactionGroup = new TransactionGroup(mainDocument, "レブロファミリ");
                TransactionStatus status = transactionGroup.Start();
                if (status != TransactionStatus.Started) return Result.Failed;

                // ファミリーの読込み
                ProgressDialog.SetSection(progress, 0, familyCount);
                foreach (var familyName in syrarioFamilies.Keys)
                {
                    if (syrarioFamilies[familyName] != SyrarioFamiliesDialog.FamilyCheck.Load)
                        continue;

                    ImportSyrarioFamilySetting setting = settings.GetFamilySetting(familyName);
                    if (setting is null)
                    {
                        continue;
                    }

                    ProgressDialog.SetChildMessage(progress, setting.FamilyName + ".rfa");
                    ProgressDialog.SetChildValue(progress, 0);
                    ProgressDialog.VisibleChildProgress(progress, true, true);

                    // The child bar jumps straight from 0 to 1000, the range given to the section,
                    // for each family.
                    ProgressDialog.SetChildValue(progress, 1000);

                    // PerformStep returns true on cancel; the break skips the remaining families,
                    // but Convert and Assimilate still run.
                    if (ProgressDialog.PerformStep(progress)) // ユーザがキャンセルしたか
                    {
                        break;
                    }

                    // A family that fails to load is skipped without stopping the rest.
                    Family family = ImportFamilyManufacturer.LoadFamily(mainDocument, setting.FamilyFileName);
                    if (family is null)
                    {
                        continue;
                    }
                }

                // Runs over every family instance in the document, not only instances of the
                // families just loaded.
                Convert();

                ProgressDialog.End(progress);
                result = Result.Succeeded;

                // Nulling the group after Assimilate keeps the finally block from rolling it back.
                transactionGroup.Assimilate();
                transactionGroup = null;
            }
            catch (Exception exception)
            {
                // Any exception, including one rethrown from Convert, leaves transactionGroup set,
                // so the finally block rolls back every load in the group.
                Debugger.ShowExceptionDialog(exception);
                result = Result.Failed;
            }
            finally
            {
                if (transactionGroup is not null) transactionGroup.RollBack();
            }

            return result;
        }
        /// <summary>
        /// レブロスリーブの変換
        /// </summary>
        private void Convert()
        {
            Transaction transaction = new Transaction(this.mainDocument);

            try
            {
                transaction.Start("ConvertSleeve");
                FailureHandlingOptions option = transaction.GetFailureHandlingOptions();
                // With clear-after-rollback on, pending failures are discarded if this transaction
                // rolls back.
                option.SetClearAfterRollback(true);
                // Failures raised during this transaction are passed to
                // DeleteElementFailuresPreprocessor when it is committed.
                option.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(true));
                transaction.SetFailureHandlingOptions(option);

                FilteredElementCollector collector = new FilteredElementCollector(mainDocument);
                // Takes every FamilyInstance in the document; the sleeve kind is decided from the
                // symbol's family name.
                collector.OfClass(typeof(FamilyInstance));
                foreach (Element element in collector)
                {
                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (familyInstance is null)
                    {

                    }
                    else if (ImportSyrarioFamilySettings.IsSyrarioFamilyCylinderSleeve(familyInstance.Symbol.FamilyName))
                    {
                        // Parameters are found by shared-parameter GUIDs held in the settings; an
                        // instance missing either one is left unchanged.
                        Parameter nominalDiameter = element.get_Parameter(new Guid(ImportSyrarioFamilySettings.NominalCylinderSizeGUID));
                        Parameter outerDiameter = element.get_Parameter(new Guid(ImportSyrarioFamilySettings.OuterCylinderSizeGUID));
                        if (nominalDiameter is null || outerDiameter is null)
                        {
                            continue;
                        }
                        // AsDouble and Set both use Revit internal units, so the value is copied
                        // without conversion.
                        outerDiameter.Set(nominalDiameter.AsDouble());
                    }
                    else if (ImportSyrarioFamilySettings.IsSyrarioFamilyCubeSleeve(familyInstance.Symbol.FamilyName))
                    {
                        Parameter nominalWidth = element.get_Parameter(new Guid(ImportSyrarioFamilySettings.NominalCubeSizeWGUID));
                        Parameter nominalHeight = element.get_Parameter(new Guid(ImportSyrarioFamilySettings.NominalCubeSizeHGUID));
                        Parameter outerWidth = element.get_Parameter(new Guid(ImportSyrarioFamilySettings.OuterCubeSizeWGUID));
                        Parameter outerHeight = element.get_Parameter(new Guid(ImportSyrarioFamilySettings.OuterCubeSizeHGUID));
                        // All four parameters must exist, or the instance is left unchanged.
                        if (nominalWidth is null || nominalHeight is null || outerWidth is null || outerHeight is null)
                        {
                            continue;
                        }
                        // Cube sleeves copy two values: the nominal width and height to the outer ones.
                        outerWidth.Set(nominalWidth.AsDouble());
                        outerHeight.Set(nominalHeight.AsDouble());
                    }
                    else
                    {
                        continue;
                    }
                }
                transaction.Commit();
                // Nulling the transaction after Commit keeps the finally block from rolling it
                // back.
                transaction = null;
            }
            catch (Exception exception)
            {
                // The finally block rolls this transaction back first; the rethrown exception then
                // reaches Execute's handler, which rolls back the whole group.
                throw exception;
            }
            finally
            {
                if (transaction is not null)
                {
                    transaction.RollBack();
                    transaction = null;
                }
            }
        }
        #endregion
    }
}
