using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using SelveFen.Documents;
using SelveFen.Elements;
using Form = System.Windows.Forms.Form;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// 取り込み設定ダイアログ
    /// The settings shown before the import: the file, the level mapping, the import options
    /// (ImportSettings "Settings.*") and the buttons that open the mapping dialogs.
    /// </summary>
    public class ImportSettingsDialog : Form
    {
        private ImportDocumentContents contents;
        private Document document;
        private DataGridView levelGridView;
        private Dictionary<string, CheckBox> settingCheckBoxes = new Dictionary<string, CheckBox>();
        private Label fileLabel;
        private LoadLevelCollection loadLevels;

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
            this.contents = contents;
            this.document = document;
            this.loadLevels = new LoadLevelCollection(document);
            this.Text = Properties.LanguageText.ResourceManager.GetString("Import.Title01");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(520, 440);

            this.fileLabel = new Label() { Location = new System.Drawing.Point(12, 12), Size = new Size(496, 20), AutoEllipsis = true };
            this.Controls.Add(this.fileLabel);

            // レベルの対応：Syrarioのレベルごとに既存のレベルか新規
            this.levelGridView = new DataGridView() { Name = "levelGridView", Location = new System.Drawing.Point(12, 36), Size = new Size(496, 150), AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
            this.levelGridView.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Syrario", ReadOnly = true, Width = 240 });
            DataGridViewComboBoxColumn revitColumn = new DataGridViewComboBoxColumn() { HeaderText = "Revit", Width = 240 };
            revitColumn.Items.Add("");
            foreach (Level level in this.loadLevels.LoadLevels) revitColumn.Items.Add(level.Name);
            this.levelGridView.Columns.Add(revitColumn);
            foreach (RevitLevel revitLevel in contents.Contents.Levels.Values)
            {
                Level same = this.loadLevels.GetSameElevationAndNameLevel(revitLevel.Name, revitLevel.Elevation);
                int row = this.levelGridView.Rows.Add(revitLevel.Name, same != null ? same.Name : "");
                this.levelGridView.Rows[row].Tag = revitLevel;
            }
            this.Controls.Add(this.levelGridView);

            // Unsaved settings show RefreshStaticSettings' defaults: every one on but the last.
            string[] keys = { "LoadProjectLocation", "LoadDirection", "CreateView", "PaintElectricalRoute", "SummaryLevel", "ReadSpaceOnFamilyInstance", "AutoFamilyNameWithModelNumber" };
            for (int i = 0; i < keys.Length; i++)
            {
                CheckBox checkBox = new CheckBox() { Name = keys[i], Text = System.Text.RegularExpressions.Regex.Replace(keys[i], "(\\B[A-Z])", " $1"), Location = new System.Drawing.Point(12 + (i % 2) * 250, 196 + (i / 2) * 26), Size = new Size(240, 24), Checked = i < keys.Length - 1 };
                this.settingCheckBoxes[keys[i]] = checkBox;
                this.Controls.Add(checkBox);
            }

            Button mappingButton = new Button() { Name = "mappingButton", Text = "Mapping...", Location = new System.Drawing.Point(12, 310), Size = new Size(160, 28) };
            mappingButton.Click += this.MappingButton_Click;
            Button scheduleButton = new Button() { Name = "scheduleButton", Text = "Schedule parameters...", Location = new System.Drawing.Point(180, 310), Size = new Size(160, 28) };
            scheduleButton.Click += this.ScheduleButton_Click;
            Button okButton = new Button() { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(340, 400), Size = new Size(80, 28) };
            Button cancelButton = new Button() { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(428, 400), Size = new Size(80, 28) };
            this.Controls.AddRange(new Control[] { mappingButton, scheduleButton, okButton, cancelButton });
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.ActiveControl = okButton;
        }

        /// <summary>設定を画面に読み込む</summary>
        public void AcquireParameters()
        {
            foreach (KeyValuePair<string, CheckBox> pair in this.settingCheckBoxes)
            {
                pair.Value.Checked = ImportSettings.GetBoolean("Settings." + pair.Key, pair.Value.Checked);
            }
        }

        /// <summary>画面の設定を書き戻す</summary>
        public void UpdateParameters()
        {
            foreach (KeyValuePair<string, CheckBox> pair in this.settingCheckBoxes)
            {
                ImportSettings.SetValue("Settings." + pair.Key, pair.Value.Checked.ToString());
            }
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
                foreach (Level l in this.loadLevels.LoadLevels) if (l.Name == name) level = l;
                mapLevels[revitLevel.ID] = level;
            }
            return mapLevels;
        }

        /// <summary>マッピングダイアログを開く：OKなら設定のマッピングを置き換える</summary>
        private void MappingButton_Click(object sender, EventArgs e)
        {
            ImportMappingDialog dialog = new ImportMappingDialog(this.contents, this.document, this.document.ActiveView != null ? this.document.ActiveView.Id : ElementId.InvalidElementId, new LoadFamilyCollection(this.document));
            dialog.SetImportMapping(ImportSettings.ImportMapping);
            dialog.AcquireParameters();
            DialogResult result = dialog.ShowDialog(this);
            dialog.UpdateParameters();
            if (result == DialogResult.OK) ImportSettings.ImportMapping = dialog.GetImportMapping();
        }

        /// <summary>集計表パラメータ設定ダイアログを開く</summary>
        private void ScheduleButton_Click(object sender, EventArgs e)
        {
            Dictionary<string, HashSet<string>> parameterValuesOfKeys = new Dictionary<string, HashSet<string>>();
            RevitParameters projectParameters = new RevitParameters();
            foreach (RevitParameters parameters in this.contents.Contents.ProjectParameters.Values)
            {
                foreach (RevitParameter parameter in parameters) projectParameters.Add(parameter);
            }
            foreach (RevitElement element in this.contents.Contents.Elements)
            {
                foreach (RevitParameter parameter in element.Parameters)
                {
                    HashSet<string> values;
                    if (parameterValuesOfKeys.TryGetValue(parameter.ParameterKey, out values) == false) parameterValuesOfKeys[parameter.ParameterKey] = values = new HashSet<string>();
                    if (parameter.Value != null) values.Add(parameter.Value.ToString());
                }
            }
            ImportViewScheduleParameterSettingDialog dialog = new ImportViewScheduleParameterSettingDialog(this.document, projectParameters, parameterValuesOfKeys, ImportSettings.ImportViewScheduleParameterSetting);
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                dialog.UpdateToAllPropertiesSettings();
                this.IsChangedScheduleParameterSettingsDialog = true;
            }
        }
    }
}
