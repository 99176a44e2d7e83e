/*
 * Runs a Revit external command that loads export settings for the active document, shows them in
 * a family mapping dialog, and saves the edited values when the user confirms. Settings are read
 * into the dialog before it is shown and copied out only on OK, then saved. A manual transaction
 * stays open while the dialog runs and is rolled back in every outcome, so the document keeps no
 * changes from this command's transaction.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using SelveFen.UI.Export;

namespace SelveFen
{
    /// <summary>
    /// Command Revit Plug-in
    /// </summary>
    /// <remarks>
    /// Revit Add-In Manager Entry
    /// </remarks>
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class ExportSetting : IExternalCommand
    {
        #region Add-In Definition

        public static ExportSettings Settings;

        #endregion

        protected Document document = null;
        protected UIDocument uiDocument = null;

        /// <summary>
        /// constructor
        /// </summary>
        public ExportSetting()
        {
        }

        /// <summary>
        ///  Main Process
        /// </summary>
        public virtual Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            Result result = Result.Succeeded;

            // Each missing link in the chain (application, active UI document, document) ends the
            // command as Failed with a message naming it, before any settings are touched.
            if(null == revit.Application)
            {
                message = "Application is null.";
                return Result.Failed;
            }

            uiDocument = revit.Application.ActiveUIDocument;
            if(null == uiDocument)
            {
                message = "ActiveUIDocument is null.";
                return Result.Failed;
            }

            document = uiDocument.Document;
            if(null == document)
            {
                message = "Document is null.";
                return Result.Failed;
            }

            Transaction transaction = new Transaction(document);

            try
            {
                // A false return from loading fails the command before the transaction starts, so
                // the finally block finds no started transaction and rolls nothing back.
                if(! ExportSettings.Load(this, document))
                {
                    message = UI.Export.LanguageText.ExportSetting.ErrorMessage01;
                    return Result.Failed;
                }

                transaction.Start("Export");

                ExportFamilyMappingDialog dialog = new ExportFamilyMappingDialog(document);
                ExportSettings.LoadToFamilyMappingDialogFromExportSettings(dialog);

                if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ExportSettings.SaveToExportSettingsFromFamilyMappingDialog(dialog);
                    ExportSettings.Save();

                    result = Result.Succeeded;
                }
                else
                {
                    result = Result.Cancelled;
                }
            }
            catch(Exception ex)
            {
                message = ex.ToString();
                result = Result.Failed;
            }
            finally
            {
                // Rollback runs after OK, cancel and exceptions alike, and the check is there
                // because only a started transaction can be rolled back.
                if(transaction.HasStarted())
                {
                    transaction.RollBack();
                }
            }

            return result;
        }

    }
}
