/*
 * Lets the user confirm import options before Syrario contents are brought into a Revit document.
 * It shows the file, a table pairing each imported level with an existing Revit level or with a
 * blank for a new one, and a set of option check boxes. AcquireParameters and UpdateParameters
 * load and save the check boxes through ImportSettings, and GetLevelMappings turns the level table
 * into the map the caller uses. Two buttons open further dialogs: the part mapping dialog, which
 * replaces ImportSettings.ImportMapping on OK, and the schedule parameter dialog, which sets a
 * change flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using SelveFen.Documents;
using SelveFen.Elements;
using Form = System.Windows.Forms.Form;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// 取り込み設定ダイアログ
    /// </summary>
    public class ImportSettingsDialog : Form
    {
        /// <summary>
        /// Imported contents whose levels fill the table and whose elements and parameters feed the
        /// two sub dialogs.
        /// </summary>
        private ImportDocumentContents contents;
        private Document document;
        /// <summary>
        /// Existing levels of the document, used both for the combo items and to turn chosen names
        /// back into Level objects.
        /// </summary>
        private LoadLevelCollection loadLevels;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label fileLabel;
        private SelveFen.Forms.DataGridView levelGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn syrarioLevelColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn revitLevelColumn;
        private System.Windows.Forms.CheckBox loadProjectLocationCheckBox;
        private System.Windows.Forms.CheckBox loadDirectionCheckBox;
        private System.Windows.Forms.CheckBox createViewCheckBox;
        private System.Windows.Forms.CheckBox paintElectricalRouteCheckBox;
        private System.Windows.Forms.CheckBox summaryLevelCheckBox;
        private System.Windows.Forms.CheckBox readSpaceOnFamilyInstanceCheckBox;
        private System.Windows.Forms.CheckBox autoFamilyNameWithModelNumberCheckBox;
        private System.Windows.Forms.Button mappingButton;
        private System.Windows.Forms.Button scheduleButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>取り込むファイル</summary>
        public string FilePath { get { return this.fileLabel.Text; } set { this.fileLabel.Text = value; } }
        /// <summary>ファイルの形式のバージョン</summary>
        public uint FileVersion;
        /// <summary>パラメータ設定ダイアログで変更したか</summary>
        public bool IsChangedParameterSettingsDialog { get; private set; }
        /// <summary>集計表パラメータ設定ダイアログで変更したか</summary>
        public bool IsChangedScheduleParameterSettingsDialog { get; private set; }

        public ImportSettingsDialog(ImportDocumentContents contents, Document document)
        {
            this.InitializeComponent();
            SelveFen.Forms.LanguageText.SetupDefaultFont(this);
            this.Text = Properties.LanguageText.ResourceManager.GetString("Import.Title01");
            this.ActiveControl = this.okButton;

            this.contents = contents;
            this.document = document;
            this.loadLevels = new LoadLevelCollection(document);

            // レベルの対応：Syrarioのレベルごとに既存のレベルか新規
            this.revitLevelColumn.Items.Add("");
            foreach (Level level in this.loadLevels.LoadLevels)
            {
                this.revitLevelColumn.Items.Add(level.Name);
            }
            foreach (RevitLevel revitLevel in contents.Contents.Levels.Values)
            {
                // A row is prefilled only when an existing level matches in both name and
                // elevation; otherwise the blank entry leaves that level to be created.
                Level same = this.loadLevels.GetSameElevationAndNameLevel(revitLevel.Name, revitLevel.Elevation);
                int row = this.levelGridView.Rows.Add(revitLevel.Name, same != null ? same.Name : "");
                // The Tag keeps the source level so GetLevelMappings can key by its ID regardless
                // of the displayed text.
                this.levelGridView.Rows[row].Tag = revitLevel;
            }
        }

        /// <summary>設定を画面に読み込む</summary>
        public void AcquireParameters()
        {
            string prefix = "Settings.";
            // Each box reads Settings. plus its name and falls back to the designer default, which
            // is checked for every box except the model number option.
            this.loadProjectLocationCheckBox.Checked = ImportSettings.GetBoolean(prefix + "LoadProjectLocation", this.loadProjectLocationCheckBox.Checked);
            this.loadDirectionCheckBox.Checked = ImportSettings.GetBoolean(prefix + "LoadDirection", this.loadDirectionCheckBox.Checked);
            this.createViewCheckBox.Checked = ImportSettings.GetBoolean(prefix + "CreateView", this.createViewCheckBox.Checked);
            this.paintElectricalRouteCheckBox.Checked = ImportSettings.GetBoolean(prefix + "PaintElectricalRoute", this.paintElectricalRouteCheckBox.Checked);
            this.summaryLevelCheckBox.Checked = ImportSettings.GetBoolean(prefix + "SummaryLevel", this.summaryLevelCheckBox.Checked);
            this.readSpaceOnFamilyInstanceCheckBox.Checked = ImportSettings.GetBoolean(prefix + "ReadSpaceOnFamilyInstance", this.readSpaceOnFamilyInstanceCheckBox.Checked);
            this.autoFamilyNameWithModelNumberCheckBox.Checked = ImportSettings.GetBoolean(prefix + "AutoFamilyNameWithModelNumber", this.autoFamilyNameWithModelNumberCheckBox.Checked);
        }

        /// <summary>画面の設定を書き戻す</summary>
        public void UpdateParameters()
        {
            string prefix = "Settings.";
            // Values are stored as bool.ToString text, True or False, under the same keys
            // AcquireParameters reads.
            ImportSettings.SetValue(prefix + "LoadProjectLocation", this.loadProjectLocationCheckBox.Checked.ToString());
            ImportSettings.SetValue(prefix + "LoadDirection", this.loadDirectionCheckBox.Checked.ToString());
            ImportSettings.SetValue(prefix + "CreateView", this.createViewCheckBox.Checked.ToString());
            ImportSettings.SetValue(prefix + "PaintElectricalRoute", this.paintElectricalRouteCheckBox.Checked.ToString());
            ImportSettings.SetValue(prefix + "SummaryLevel", this.summaryLevelCheckBox.Checked.ToString());
            ImportSettings.SetValue(prefix + "ReadSpaceOnFamilyInstance", this.readSpaceOnFamilyInstanceCheckBox.Checked.ToString());
            ImportSettings.SetValue(prefix + "AutoFamilyNameWithModelNumber", this.autoFamilyNameWithModelNumberCheckBox.Checked.ToString());
        }

        /// <summary>SyrarioのレベルIDと、対応するRevitのレベル(新規ならnull)</summary>
        public Dictionary<int, object> GetLevelMappings()
        {
            Dictionary<int, object> mapLevels = new Dictionary<int, object>();
            foreach (DataGridViewRow row in this.levelGridView.Rows)
            {
                RevitLevel revitLevel = row.Tag as RevitLevel;
                string name = row.Cells[1].Value as string;
                Level level = null;
                // If several levels share the chosen name, the last one in LoadLevels wins; a name
                // with no match leaves null, which marks a new level.
                foreach (Level l in this.loadLevels.LoadLevels)
                {
                    if (l.Name == name)
                    {
                        level = l;
                    }
                }
                // A later row with the same level ID overwrites an earlier one.
                mapLevels[revitLevel.ID] = level;
            }
            return mapLevels;
        }

        /// <summary>マッピングダイアログを開く：OKなら設定のマッピングを置き換える</summary>
        private void MappingButton_Click(object sender, EventArgs e)
        {
            // Without an active view the dialog gets InvalidElementId, and families are collected
            // from the document again on every click.
            ImportMappingDialog dialog = new ImportMappingDialog(this.contents, this.document, this.document.ActiveView != null ? this.document.ActiveView.Id : ElementId.InvalidElementId, new LoadFamilyCollection(this.document));
            dialog.SetImportMapping(ImportSettings.ImportMapping);
            dialog.AcquireParameters();
            DialogResult result = dialog.ShowDialog(this);
            // The dialog's settings are saved whether or not OK was pressed; only OK replaces the
            // stored mapping.
            dialog.UpdateParameters();
            if (result == DialogResult.OK) ImportSettings.ImportMapping = dialog.GetImportMapping();
        }

        /// <summary>集計表パラメータ設定ダイアログを開く</summary>
        private void ScheduleButton_Click(object sender, EventArgs e)
        {
            Dictionary<string, HashSet<string>> parameterValuesOfKeys = new Dictionary<string, HashSet<string>>();
            RevitParameters projectParameters = new RevitParameters();
            // All project parameter sets are merged into one collection for the dialog.
            foreach (RevitParameters parameters in this.contents.Contents.ProjectParameters.Values)
            {
                projectParameters.Add(parameters);
            }
            foreach (RevitElement element in this.contents.Contents.Elements)
            {
                foreach (RevitParameter parameter in element.Parameters)
                {
                    HashSet<string> values;
                    // A key gets an entry on first sight even when all its values are null, so
                    // every parameter key appears, possibly with an empty set; two elements with
                    // value 1 under one key leave just the single text 1.
                    if (parameterValuesOfKeys.TryGetValue(parameter.ParameterKey, out values) == false)
                    {
                        values = new HashSet<string>();
                        parameterValuesOfKeys[parameter.ParameterKey] = values;
                    }
                    if (parameter.Value != null) values.Add(parameter.Value.ToString());
                }
            }
            ImportViewScheduleParameterSettingDialog dialog = new ImportViewScheduleParameterSettingDialog(this.document, projectParameters, parameterValuesOfKeys, ImportSettings.ImportViewScheduleParameterSetting);
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Settings are applied only on OK, and this is the only place the flag is set,
                // always to true and never back to false.
                dialog.UpdateToAllPropertiesSettings();
                this.IsChangedScheduleParameterSettingsDialog = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// OK and Cancel carry DialogResult values and serve as the Accept and Cancel buttons, so
        /// Enter or Escape closes the dialog with the matching result.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportSettingsDialog));
            this.fileLabel = new System.Windows.Forms.Label();
            this.levelGridView = new SelveFen.Forms.DataGridView();
            this.syrarioLevelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.revitLevelColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.loadProjectLocationCheckBox = new System.Windows.Forms.CheckBox();
            this.loadDirectionCheckBox = new System.Windows.Forms.CheckBox();
            this.createViewCheckBox = new System.Windows.Forms.CheckBox();
            this.paintElectricalRouteCheckBox = new System.Windows.Forms.CheckBox();
            this.summaryLevelCheckBox = new System.Windows.Forms.CheckBox();
            this.readSpaceOnFamilyInstanceCheckBox = new System.Windows.Forms.CheckBox();
            this.autoFamilyNameWithModelNumberCheckBox = new System.Windows.Forms.CheckBox();
            this.mappingButton = new System.Windows.Forms.Button();
            this.scheduleButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.levelGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // fileLabel
            // 
            resources.ApplyResources(this.fileLabel, "fileLabel");
            this.fileLabel.AutoEllipsis = true;
            this.fileLabel.Name = "fileLabel";
            // 
            // levelGridView
            // 
            this.levelGridView.AllowUserToAddRows = false;
            this.levelGridView.AllowUserToDeleteRows = false;
            this.levelGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.levelGridView, "levelGridView");
            this.levelGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.levelGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.syrarioLevelColumn,
            this.revitLevelColumn});
            this.levelGridView.Name = "levelGridView";
            this.levelGridView.NotSelectColumns = null;
            this.levelGridView.RowHeadersVisible = false;
            this.levelGridView.RowsDownButton = null;
            this.levelGridView.RowsUpButton = null;
            this.levelGridView.RowTemplate.Height = 21;
            // 
            // syrarioLevelColumn
            // 
            resources.ApplyResources(this.syrarioLevelColumn, "syrarioLevelColumn");
            this.syrarioLevelColumn.Name = "syrarioLevelColumn";
            this.syrarioLevelColumn.ReadOnly = true;
            // 
            // revitLevelColumn
            // 
            resources.ApplyResources(this.revitLevelColumn, "revitLevelColumn");
            this.revitLevelColumn.Name = "revitLevelColumn";
            // 
            // loadProjectLocationCheckBox
            // 
            resources.ApplyResources(this.loadProjectLocationCheckBox, "loadProjectLocationCheckBox");
            this.loadProjectLocationCheckBox.Checked = true;
            this.loadProjectLocationCheckBox.Name = "loadProjectLocationCheckBox";
            // 
            // loadDirectionCheckBox
            // 
            resources.ApplyResources(this.loadDirectionCheckBox, "loadDirectionCheckBox");
            this.loadDirectionCheckBox.Checked = true;
            this.loadDirectionCheckBox.Name = "loadDirectionCheckBox";
            // 
            // createViewCheckBox
            // 
            resources.ApplyResources(this.createViewCheckBox, "createViewCheckBox");
            this.createViewCheckBox.Checked = true;
            this.createViewCheckBox.Name = "createViewCheckBox";
            // 
            // paintElectricalRouteCheckBox
            // 
            resources.ApplyResources(this.paintElectricalRouteCheckBox, "paintElectricalRouteCheckBox");
            this.paintElectricalRouteCheckBox.Checked = true;
            this.paintElectricalRouteCheckBox.Name = "paintElectricalRouteCheckBox";
            // 
            // summaryLevelCheckBox
            // 
            resources.ApplyResources(this.summaryLevelCheckBox, "summaryLevelCheckBox");
            this.summaryLevelCheckBox.Checked = true;
            this.summaryLevelCheckBox.Name = "summaryLevelCheckBox";
            // 
            // readSpaceOnFamilyInstanceCheckBox
            // 
            resources.ApplyResources(this.readSpaceOnFamilyInstanceCheckBox, "readSpaceOnFamilyInstanceCheckBox");
            this.readSpaceOnFamilyInstanceCheckBox.Checked = true;
            this.readSpaceOnFamilyInstanceCheckBox.Name = "readSpaceOnFamilyInstanceCheckBox";
            // 
            // autoFamilyNameWithModelNumberCheckBox
            // 
            resources.ApplyResources(this.autoFamilyNameWithModelNumberCheckBox, "autoFamilyNameWithModelNumberCheckBox");
            this.autoFamilyNameWithModelNumberCheckBox.Name = "autoFamilyNameWithModelNumberCheckBox";
            // 
            // mappingButton
            // 
            resources.ApplyResources(this.mappingButton, "mappingButton");
            this.mappingButton.Name = "mappingButton";
            this.mappingButton.UseVisualStyleBackColor = true;
            this.mappingButton.Click += new System.EventHandler(this.MappingButton_Click);
            // 
            // scheduleButton
            // 
            resources.ApplyResources(this.scheduleButton, "scheduleButton");
            this.scheduleButton.Name = "scheduleButton";
            this.scheduleButton.UseVisualStyleBackColor = true;
            this.scheduleButton.Click += new System.EventHandler(this.ScheduleButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ImportSettingsDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.fileLabel);
            this.Controls.Add(this.levelGridView);
            this.Controls.Add(this.loadProjectLocationCheckBox);
            this.Controls.Add(this.loadDirectionCheckBox);
            this.Controls.Add(this.createViewCheckBox);
            this.Controls.Add(this.paintElectricalRouteCheckBox);
            this.Controls.Add(this.summaryLevelCheckBox);
            this.Controls.Add(this.readSpaceOnFamilyInstanceCheckBox);
            this.Controls.Add(this.autoFamilyNameWithModelNumberCheckBox);
            this.Controls.Add(this.mappingButton);
            this.Controls.Add(this.scheduleButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportSettingsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.levelGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
