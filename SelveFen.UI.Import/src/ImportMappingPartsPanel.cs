/*
 * Shows one grid row for each part family that the imported Syrario contents actually place, with
 * its group key, part name and mirrored flag, and lets the user pick a loaded Revit family and
 * type for it. SetMappingsToDataTable fills the rows from an ImportMapping. The user then edits
 * the family combo or double-clicks a row to choose through ImportMappingFamilyDialog, and
 * GetMappingsFromDataTable writes the rows back. Each row's Tag carries the ImportMappingPartsItem
 * it came from, so that item's properties survive the round trip. Column widths persist through
 * ImportSettings, and the overlap methods find rows that share a key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using SelveFen.Documents;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// マッピングダイアログの部材タブ
    /// </summary>
    public class ImportMappingPartsPanel : UserControl
    {
        private ImportDocumentContents syrarioContents;
        private Document document;
        private ElementId viewId;
        /// <summary>
        /// Families offered in the family combo, also used by GetMappingsFromDataTable to turn a
        /// chosen name back into its category.
        /// </summary>
        private LoadFamilyCollection loadFamilies;

        private SelveFen.Forms.DataGridView dataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn syrarioGroupColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn syrarioPartsColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn mirroredColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn revitFamilyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn revitTypeColumn;
        private System.ComponentModel.IContainer components = null;

        public ImportMappingPartsPanel(ImportDocumentContents syrarioContents, Document document, ElementId viewId, LoadFamilyCollection loadFamilies)
        {
            InitializeComponent();
            // 高解像度モニタ対応
            foreach (DataGridViewColumn column in this.dataGridView.Columns)
            {
                // Scales the designer widths for high DPI; for example a 100 pixel column with a
                // width factor of 1.5 becomes 150.
                column.Width = (int)DotCAD.Math.Calc.Round(column.Width * SelveFen.Forms.FormAttribute.DefaultAutoScaleFactor.Width, 0);
            }

            this.syrarioContents = syrarioContents;
            this.document = document;
            this.viewId = viewId;
            this.loadFamilies = loadFamilies;

            // 空欄は作成するファミリ
            this.revitFamilyColumn.Items.Add("");
            // A family name listed under several categories is added only once, so the combo holds
            // distinct names after the leading blank.
            foreach (BuiltInCategory category in loadFamilies.Categories)
            {
                foreach (Family family in loadFamilies.GetFamilies(category))
                {
                    if (this.revitFamilyColumn.Items.Contains(family.Name) == false)
                    {
                        this.revitFamilyColumn.Items.Add(family.Name);
                    }
                }
            }
        }

        /// <summary>行のダブルクリック：ファミリ マッピング ダイアログで選ぶ</summary>
        private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index means the header was clicked, so there is no row to map.
            if (e.RowIndex < 0) return;
            DataGridViewRow row = this.dataGridView.Rows[e.RowIndex];
            RevitMEPFamily mepFamily = this.GetMEPFamily(row);
            if (mepFamily == null) return;
            // Cell 2 is the mirrored check box column, which SetMappingsToDataTable always fills
            // with a bool.
            bool mirrored = (bool)row.Cells[2].Value;
            // 部材のインスタンスを型式ごとに
            var instances = new Dictionary<Tuple<int, bool>, Dictionary<int, List<ImportElementMEPPartsInstance>>>();
            // Every part instance is grouped, not only those of this row's family: the outer key
            // is family ID plus mirrored flag and the inner key is the type ID.
            foreach (RevitElement element in this.syrarioContents.Contents.Elements)
            {
                ImportElementMEPPartsInstance partsInstance = element is SelveFen.Elements.RevitMEPPartsInstance ? ImportElement.CreateRevitElement(element) as ImportElementMEPPartsInstance : null;
                if (partsInstance == null) continue;
                var key = new Tuple<int, bool>(partsInstance.MEPFamilyID, partsInstance.Mirrored);
                if (!instances.ContainsKey(key)) instances[key] = new Dictionary<int, List<ImportElementMEPPartsInstance>>();
                if (!instances[key].ContainsKey(partsInstance.MEPTypeID)) instances[key][partsInstance.MEPTypeID] = new List<ImportElementMEPPartsInstance>();
                instances[key][partsInstance.MEPTypeID].Add(partsInstance);
            }
            Dictionary<string, string> propertyKeys = new Dictionary<string, string>();
            // A row without a Tag gets a new item in the family's category with blank family and
            // type, sharing the propertyKeys dictionary passed to the dialog below.
            ImportMappingPartsItem item = row.Tag as ImportMappingPartsItem ?? new ImportMappingPartsItem((BuiltInCategory)mepFamily.CategoryID, "", "", propertyKeys);
            Category category = Category.GetCategory(this.document, item.FamilyCategory);
            ImportMappingFamilyDialog dialog = new ImportMappingFamilyDialog(this.document, this.viewId, this.loadFamilies, this.syrarioContents, category, mepFamily, mirrored, null,
                propertyKeys, instances, new SelveFen.Forms.ParameterValuesCollection());
            dialog.SetFamilySqueeze(null, propertyKeys);
            dialog.SelectedMappingPartsItem = item;
            dialog.AcquireParameters();
            // UpdateParameters runs whatever the result, so the dialog's own settings are saved
            // even on cancel; the row itself changes only on OK.
            DialogResult result = dialog.ShowDialog(this);
            dialog.UpdateParameters();
            if (result != DialogResult.OK) return;
            item = dialog.SelectedMappingPartsItem;
            row.Tag = item;
            row.Cells[3].Value = item.FamilyName;
            row.Cells[4].Value = item.TypeName;
        }

        public void AcquireParameters()
        {
            // Reads each column width from a key such as MappingParts.Columns.3.Width, passing the
            // current width as the fallback.
            string paramKeyPrefix = "MappingParts.";
            for (int columnIndex = 0; columnIndex < this.dataGridView.Columns.Count; columnIndex++)
            {
                this.dataGridView.Columns[columnIndex].Width = ImportSettings.GetInt32(
                    paramKeyPrefix + "Columns." + columnIndex.ToString() + ".Width",
                    this.dataGridView.Columns[columnIndex].Width);
            }
        }

        /// <summary>
        /// Writes every width under the same keys AcquireParameters reads, so the column order must
        /// stay fixed for widths to return to the right columns.
        /// </summary>
        public void UpdateParameters()
        {
            string paramKeyPrefix = "MappingParts.";
            for (int columnIndex = 0; columnIndex < this.dataGridView.Columns.Count; columnIndex++)
            {
                ImportSettings.SetValue(paramKeyPrefix + "Columns." + columnIndex.ToString() + ".Width",
                    this.dataGridView.Columns[columnIndex].Width.ToString());
            }
        }

        /// <summary>マッピングを表に出す：部材を使うファミリごとに1行</summary>
        public void SetMappingsToDataTable(ImportMapping importMapping)
        {
            // Previous rows are discarded, so each call rebuilds the table from scratch.
            this.dataGridView.Rows.Clear();
            HashSet<string> keys = new HashSet<string>();
            foreach (RevitMEPFamily mepFamily in this.syrarioContents.Contents.MEPFamilies.Values)
            {
                foreach (bool mirrored in new bool[] { false, true })
                {
                    // Only family and mirror combinations that some instance uses get a row, so a
                    // family placed only unmirrored yields a single row.
                    if (this.IsUsed(mepFamily, mirrored) == false) continue;
                    // Rows are unique by group key, display name and mirror flag; a later family
                    // with the same group and Name is skipped, although the mapping lookup below
                    // uses FullName.
                    if (keys.Add(mepFamily.BunruiGroupKey + "\\" + mepFamily.Name + "\\" + mirrored) == false) continue;
                    ImportMappingPartsItem item = importMapping != null ? importMapping.GetPartsMappingItem(mepFamily.BunruiGroupKey, mepFamily.FullName, mirrored) : null;
                    // A mapped family that is not among the combo items is shown blank, because a
                    // combo cell may only hold a value from its Items; the type name and Tag are
                    // still kept.
                    string familyName = item != null && this.revitFamilyColumn.Items.Contains(item.FamilyName) ? item.FamilyName : "";
                    int row = this.dataGridView.Rows.Add(mepFamily.BunruiGroupKey, mepFamily.Name, mirrored, familyName, item != null ? item.TypeName : "");
                    this.dataGridView.Rows[row].Tag = item;
                }
            }
        }

        /// <summary>そのファミリを鏡像の指定どおりに使う部材があるか</summary>
        private bool IsUsed(RevitMEPFamily mepFamily, bool mirrored)
        {
            // Linear scan over all elements on each call, so filling the table costs families
            // times two times elements.
            foreach (object element in this.syrarioContents.Contents.Elements)
            {
                SelveFen.Elements.RevitMEPPartsInstance partsInstance = element as SelveFen.Elements.RevitMEPPartsInstance;
                if (partsInstance != null && partsInstance.MEPFamilyID == mepFamily.ID && partsInstance.Mirrored == mirrored) return true;
            }
            return false;
        }

        /// <summary>行の部材のファミリ</summary>
        private RevitMEPFamily GetMEPFamily(DataGridViewRow row)
        {
            foreach (RevitMEPFamily f in this.syrarioContents.Contents.MEPFamilies.Values)
            {
                // Matches the group and display name in cells 0 and 1 and returns the first hit,
                // or null when nothing matches.
                if (f.BunruiGroupKey == (string)row.Cells[0].Value && f.Name == (string)row.Cells[1].Value)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>表からマッピングに書き戻す</summary>
        public void GetMappingsFromDataTable(ImportMapping importMapping)
        {
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                string bunruiGroupKey = row.Cells[0].Value as string;
                // FullName, not the displayed Name, is the key written to the mapping, matching
                // the lookup in SetMappingsToDataTable.
                string partsName = this.GetMEPFamily(row).FullName;
                bool mirrored = (bool)row.Cells[2].Value;
                string familyName = row.Cells[3].Value as string;
                // Existing entries for the key are removed first, so a row left blank ends with no
                // mapping at all.
                importMapping.RemovePartsMappingItems(bunruiGroupKey, partsName, mirrored, null);
                if (string.IsNullOrEmpty(familyName)) continue;
                Family family = this.loadFamilies.GetFamily(familyName);
                // When the name resolves to no loaded family, or to one without a category, the
                // item gets BuiltInCategory.INVALID.
                BuiltInCategory category = family != null && family.FamilyCategory != null ? (BuiltInCategory)family.FamilyCategory.Id.IntegerValue : BuiltInCategory.INVALID;
                ImportMappingPartsItem item = row.Tag as ImportMappingPartsItem;
                // The row's item and its property settings are reused only while the family is
                // unchanged; choosing another family starts a new item with empty properties.
                if (item == null || item.FamilyName != familyName) item = new ImportMappingPartsItem(category, familyName, row.Cells[4].Value as string ?? "", new Dictionary<string, string>());
                item.TypeName = row.Cells[4].Value as string ?? "";
                importMapping.AddPartsMappingItem(bunruiGroupKey, partsName, mirrored, item);
            }
        }

        /// <summary>同じ部材に違うファミリが重なっている行の数</summary>
        public int CheckOverlapMappings()
        {
            // Counts rows whose key was already seen with a different family; the dictionary keeps
            // the latest one, so families A, B, A on one key count 2.
            int count = 0;
            Dictionary<string, string> families = new Dictionary<string, string>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                string key = row.Cells[0].Value + "\\" + row.Cells[1].Value + "\\" + row.Cells[2].Value;
                string familyName = row.Cells[3].Value as string ?? "";
                string other;
                if (families.TryGetValue(key, out other) && other != familyName) count++;
                families[key] = familyName;
            }
            return count;
        }

        /// <summary>重なっている行を選ぶ</summary>
        public void ShowOverlapWarning()
        {
            HashSet<string> keys = new HashSet<string>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                // Every row after the first with a given key is selected and all others are
                // deselected, whether or not their family names differ.
                row.Selected = keys.Add(row.Cells[0].Value + "\\" + row.Cells[1].Value + "\\" + row.Cells[2].Value) == false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column order set here fixes the cell indexes used elsewhere: 0 group, 1 part, 2
        /// mirrored, 3 family, 4 type.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportMappingPartsPanel));
            this.dataGridView = new SelveFen.Forms.DataGridView();
            this.syrarioGroupColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.syrarioPartsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mirroredColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.revitFamilyColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.revitTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.syrarioGroupColumn,
            this.syrarioPartsColumn,
            this.mirroredColumn,
            this.revitFamilyColumn,
            this.revitTypeColumn});
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
            // 
            // syrarioGroupColumn
            // 
            resources.ApplyResources(this.syrarioGroupColumn, "syrarioGroupColumn");
            this.syrarioGroupColumn.Name = "syrarioGroupColumn";
            this.syrarioGroupColumn.ReadOnly = true;
            // 
            // syrarioPartsColumn
            // 
            resources.ApplyResources(this.syrarioPartsColumn, "syrarioPartsColumn");
            this.syrarioPartsColumn.Name = "syrarioPartsColumn";
            this.syrarioPartsColumn.ReadOnly = true;
            // 
            // mirroredColumn
            // 
            resources.ApplyResources(this.mirroredColumn, "mirroredColumn");
            this.mirroredColumn.Name = "mirroredColumn";
            this.mirroredColumn.ReadOnly = true;
            // 
            // revitFamilyColumn
            // 
            resources.ApplyResources(this.revitFamilyColumn, "revitFamilyColumn");
            this.revitFamilyColumn.Name = "revitFamilyColumn";
            // 
            // revitTypeColumn
            // 
            resources.ApplyResources(this.revitTypeColumn, "revitTypeColumn");
            this.revitTypeColumn.Name = "revitTypeColumn";
            // 
            // ImportMappingPartsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dataGridView);
            this.Name = "ImportMappingPartsPanel";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
