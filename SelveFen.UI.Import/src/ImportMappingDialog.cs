/*
 * Hosts three mapping panels (purpose, subset, parts) in tabs and edits one ImportMapping through
 * them. SetImportMapping keeps a reference to the mapping and fills every panel from it.
 * GetImportMapping clones that mapping, or starts a new one, and lets each panel write its table
 * back into the copy, so the stored mapping itself is not changed. Closing with OK is refused
 * while the parts panel reports overlapping mappings. A drop-down menu imports or exports a
 * mapping file or resets all panels.
 */
using System;
using System.Text;
using System.Data;
using System.Windows.Forms;

using SelveFen.Forms;

using Autodesk.Revit.DB;
using Properties = SelveFen.UI.Import.Properties;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// ダイアログ クラスです
    /// </summary>
    public partial class ImportMappingDialog : Form
    {
        private ImportMapping importMapping = null;

        /// <summary>
        /// Each panel is created in the constructor and docked into its own tab page. Every
        /// Acquire, Update, Get and Set call is forwarded to all three panels in the same order.
        /// </summary>
        private ImportMappingPurposePanel purposePanel;
        private ImportMappingSubSetPanel subsetPanel;
        private ImportMappingPartsPanel partsPanel;

        LoadFamilyCollection loadFamilies;

        ElementId viewId;

        #region フォーム

        /// <summary>
        /// The purpose and subset panels get only the contents and the document. The parts panel
        /// also needs the view id and the families to load.
        /// </summary>
        public ImportMappingDialog(ImportDocumentContents contents, Document document, ElementId viewId,
            LoadFamilyCollection loadFamilies)
        {
            this.InitializeComponent();
            SelveFen.Forms.LanguageText.SetupDefaultFont(this);

            this.purposePanel = new ImportMappingPurposePanel(contents, document);
            this.purposePanel.Dock = DockStyle.Fill;
            this.purposeTabPage.Controls.Add(this.purposePanel);

            this.subsetPanel = new ImportMappingSubSetPanel(contents, document);
            this.subsetPanel.Dock = DockStyle.Fill;
            this.subsetTabPage.Controls.Add(this.subsetPanel);

            this.viewId = viewId;
            this.loadFamilies = loadFamilies;
            this.partsPanel = new ImportMappingPartsPanel(contents, document, viewId, loadFamilies);
            this.partsPanel.Dock = DockStyle.Fill;
            this.partsTabPage.Controls.Add(this.partsPanel);
        }

        #endregion

        #region 属性

        /// <summary>
        /// Panels load their own settings first. The dialog size then comes from the
        /// "MappingDialog.Width" and "MappingDialog.Height" keys, with the current size as
        /// fallback.
        /// </summary>
        public void AcquireParameters()
        {
            purposePanel.AcquireParameters();
            subsetPanel.AcquireParameters();
            partsPanel.AcquireParameters();

            string path = "MappingDialog.";
            this.Width = ImportSettings.GetInt32(path + "Width", this.Width);
            this.Height = ImportSettings.GetInt32(path + "Height", this.Height);
        }

        /// <summary>
        /// Mirrors AcquireParameters: panels save their settings first, then the current width and
        /// height are stored as strings under the same keys.
        /// </summary>
        public void UpdateParameters()
        {
            purposePanel.UpdateParameters();
            subsetPanel.UpdateParameters();
            partsPanel.UpdateParameters();

            string path = "MappingDialog.";
            ImportSettings.SetValue(path + "Width", this.Width.ToString());
            ImportSettings.SetValue(path + "Height", this.Height.ToString());
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Cloning means the panels write into a copy. Repeated calls, or a cancelled dialog, leave
        /// the mapping passed to SetImportMapping as it was. After a reset the field is null, so a
        /// fresh mapping is used.
        /// </summary>
        public ImportMapping GetImportMapping()
        {
            ImportMapping importMapping = null;
            if (this.importMapping != null)
                importMapping = this.importMapping.Clone(); 
            else
                importMapping = new ImportMapping(); 

            purposePanel.GetMappingsFromDataTable(importMapping);
            subsetPanel.GetMappingsFromDataTable(importMapping);
            partsPanel.GetMappingsFromDataTable(importMapping);
            return importMapping;
        }

        public void SetImportMapping(ImportMapping importMapping)
        {
            // The reference is kept so that GetImportMapping can clone it later. A null value,
            // passed by reset, makes later reads start from a new mapping.
            this.importMapping = importMapping;

            purposePanel.SetMappingsToDataTable(importMapping);
            subsetPanel.SetMappingsToDataTable(importMapping);
            partsPanel.SetMappingsToDataTable(importMapping);
        }

        #endregion

        #region イベントハンドラ

        private void ImportMappingDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close is checked; Cancel or the window's close box closes without the
            // overlap check.
            if (this.DialogResult == DialogResult.OK)
            {
                int overlapMappingCount = partsPanel.CheckOverlapMappings();
                if(overlapMappingCount != 0)
                {
                    // Index 2 is the parts tab, the third page added to the tab control. The user
                    // is shown the overlapping rows and told their count in the message, and the
                    // close is cancelled.
                    this.tabControl.SelectedIndex = 2;
                    partsPanel.ShowOverlapWarning();
                    MessageBox.Show(string.Format(Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Message02"), 
                        overlapMappingCount), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                }
            }
        }

        private void ImportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Filter01");
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.Title = Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Text01");
            if (dialog.ShowDialog(Import.MainWindowHandle) != DialogResult.OK)
                return;

            // Everything except the parts mappings comes from the file. The parts mappings become
            // the current dialog's items followed by the file's items.
            ImportMapping importMapping = new ImportMapping();
            importMapping.OpenXMLFile(dialog.FileName);

            // The clone must be taken before ClearPartsMappingItems, because it is the only
            // remaining copy of the file's parts items.
            ImportMapping temporaryImportMapping = importMapping.Clone();
            importMapping.ClearPartsMappingItems();


            // Reading the current state through GetImportMapping captures unsaved edits in the
            // parts panel, not just the last mapping that was set.
            ImportMapping currentImportMapping = this.GetImportMapping();
            importMapping.AddPartsMappingItems(currentImportMapping);
            importMapping.AddPartsMappingItems(temporaryImportMapping);

            this.SetImportMapping(importMapping);
        }

        private void ExportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Filter01");
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = ".SyrarioLinkToRevitMapping";
            // The suggested name is a localized prefix plus today's date as yyMMdd.
            // GetUniqueFileName then adjusts it against the dialog's initial directory and the
            // default extension.
            dialog.FileName = Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Name01") + DateTime.Today.ToString("yyMMdd");
            dialog.FileName = DotCAD.Math.StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);

            dialog.Title = Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Text02");
            if (dialog.ShowDialog(Import.MainWindowHandle) != DialogResult.OK)
                return;

            // Exports what the panels currently show, including edits not yet confirmed with OK.
            ImportMapping currentImportMapping = this.GetImportMapping();
            currentImportMapping.SaveXMLFile(dialog.FileName);
        }

        private void ResetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Message01"), 
                this.resetToolStripMenuItem.Text, 
                MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            if (result == DialogResult.Yes)
            {
                // After the user confirms, null is passed to every panel. The stored mapping is
                // also dropped, so a later GetImportMapping starts from a new ImportMapping.
                this.SetImportMapping(null);
            }
        }

        private void ImportMappingButton_ButtonClick(object sender, EventArgs e)
        {
            // The menu opens at x 0 and y equal to the button's height, so it appears directly
            // below the button's left edge.
            this.importContextMenuStrip.Show(this.importMappingButton, 0, this.importMappingButton.Height);
        }

        #endregion
    }
}
