using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using SelveFen.Documents;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// マッピングダイアログの部材タブ
    /// The parts tab of the mapping dialog: one row per Syrario family (and mirror), mapped to a
    /// loaded Revit family and type; an empty family means the family is generated.
    /// </summary>
    public class ImportMappingPartsPanel : UserControl
    {
        private ImportDocumentContents syrarioContents;
        private Document document;
        private ElementId viewId;
        private LoadFamilyCollection loadFamilies;
        private DataGridView dataGridView;

        public ImportMappingPartsPanel(ImportDocumentContents syrarioContents, Document document, ElementId viewId, LoadFamilyCollection loadFamilies)
        {
            this.syrarioContents = syrarioContents;
            this.document = document;
            this.viewId = viewId;
            this.loadFamilies = loadFamilies;
            this.dataGridView = new DataGridView() { Name = "dataGridView", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn() { Name = "BunruiGroupKey", ReadOnly = true, Width = 160 });
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn() { Name = "Parts", ReadOnly = true, Width = 160 });
            this.dataGridView.Columns.Add(new DataGridViewCheckBoxColumn() { Name = "Mirrored", ReadOnly = true, Width = 60 });
            DataGridViewComboBoxColumn familyColumn = new DataGridViewComboBoxColumn() { Name = "FamilyName", Width = 200 };
            familyColumn.Items.Add("");
            foreach (BuiltInCategory category in loadFamilies.Categories)
            {
                foreach (Family family in loadFamilies.GetFamilies(category)) if (familyColumn.Items.Contains(family.Name) == false) familyColumn.Items.Add(family.Name);
            }
            this.dataGridView.Columns.Add(familyColumn);
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn() { Name = "TypeName", Width = 160 });
            this.dataGridView.CellDoubleClick += this.DataGridView_CellDoubleClick;
            this.Controls.Add(this.dataGridView);
        }

        /// <summary>行のダブルクリック：ファミリ マッピング ダイアログで選ぶ(プレビュー付き)</summary>
        private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            DataGridViewRow row = this.dataGridView.Rows[e.RowIndex];
            RevitMEPFamily mepFamily = null;
            foreach (RevitMEPFamily f in this.syrarioContents.Contents.MEPFamilies.Values) if (f.BunruiGroupKey == (string)row.Cells[0].Value && f.Name == (string)row.Cells[1].Value) mepFamily = f;
            if (mepFamily == null) return;
            bool mirrored = (bool)row.Cells[2].Value;
            // 部材のインスタンスを型式ごとに
            var instances = new Dictionary<Tuple<int, bool>, Dictionary<int, List<ImportElementMEPPartsInstance>>>();
            foreach (RevitElement element in this.syrarioContents.Contents.Elements)
            {
                ImportElementMEPPartsInstance partsInstance = element is SelveFen.Elements.RevitMEPPartsInstance ? ImportElement.CreateRevitElement(element) as ImportElementMEPPartsInstance : null;
                if (partsInstance == null) continue;
                var key = new Tuple<int, bool>(partsInstance.MEPFamilyID, partsInstance.Mirrored);
                if (!instances.ContainsKey(key)) instances[key] = new Dictionary<int, List<ImportElementMEPPartsInstance>>();
                if (!instances[key].ContainsKey(partsInstance.MEPTypeID)) instances[key][partsInstance.MEPTypeID] = new List<ImportElementMEPPartsInstance>();
                instances[key][partsInstance.MEPTypeID].Add(partsInstance);
            }
            ImportMappingPartsItem item = row.Tag as ImportMappingPartsItem;
            Category category = Category.GetCategory(this.document, item != null ? item.FamilyCategory : (BuiltInCategory)mepFamily.CategoryID);
            ImportMappingFamilyDialog dialog = new ImportMappingFamilyDialog(this.document, this.viewId, this.loadFamilies, this.syrarioContents, category, mepFamily, mirrored, null,
                new Dictionary<string, string>(), instances, new SelveFen.Forms.ParameterValuesCollection());
            dialog.SetSelectedFamily(item != null ? this.loadFamilies.GetFamily(item.FamilyName) : null, item != null ? item.TypeName : null);
            dialog.AcquireParameters();
            DialogResult result = dialog.ShowDialog(this);
            dialog.UpdateParameters();
            if (result != DialogResult.OK || dialog.SelectedFamily == null) return;
            row.Tag = dialog.SelectedMappingPartsItem;
            row.Cells[3].Value = dialog.SelectedFamily.Name;
            row.Cells[4].Value = dialog.SelectedTypeName;
        }

        public void AcquireParameters()
        {
        }

        public void UpdateParameters()
        {
        }

        /// <summary>マッピングを表に出す：部材を使うファミリごとに1行</summary>
        public void SetMappingsToDataTable(ImportMapping importMapping)
        {
            this.dataGridView.Rows.Clear();
            HashSet<string> keys = new HashSet<string>();
            foreach (RevitMEPFamily mepFamily in this.syrarioContents.Contents.MEPFamilies.Values)
            {
                foreach (bool mirrored in new bool[] { false, true })
                {
                    if (mirrored && this.IsUsedMirrored(mepFamily) == false) continue;
                    if (keys.Add(mepFamily.BunruiGroupKey + "\\" + mepFamily.Name + "\\" + mirrored) == false) continue;
                    ImportMappingPartsItem item = importMapping != null ? importMapping.GetPartsMappingItem(mepFamily.BunruiGroupKey, mepFamily.Name, mirrored) : null;
                    string familyName = item != null && ((DataGridViewComboBoxColumn)this.dataGridView.Columns["FamilyName"]).Items.Contains(item.FamilyName) ? item.FamilyName : "";
                    int row = this.dataGridView.Rows.Add(mepFamily.BunruiGroupKey, mepFamily.Name, mirrored, familyName, item != null ? item.TypeName : "");
                    this.dataGridView.Rows[row].Tag = item;
                }
            }
        }

        private bool IsUsedMirrored(RevitMEPFamily mepFamily)
        {
            foreach (object element in this.syrarioContents.Contents.Elements)
            {
                SelveFen.Elements.RevitMEPPartsInstance partsInstance = element as SelveFen.Elements.RevitMEPPartsInstance;
                if (partsInstance != null && partsInstance.MEPFamilyID == mepFamily.ID && partsInstance.Mirrored) return true;
            }
            return false;
        }

        /// <summary>表からマッピングに書き戻す</summary>
        public void GetMappingsFromDataTable(ImportMapping importMapping)
        {
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                string bunruiGroupKey = row.Cells[0].Value as string;
                string partsName = row.Cells[1].Value as string;
                bool mirrored = (bool)row.Cells[2].Value;
                string familyName = row.Cells[3].Value as string;
                importMapping.RemovePartsMappingItems(bunruiGroupKey, partsName, mirrored, null);
                if (string.IsNullOrEmpty(familyName)) continue;
                Family family = this.loadFamilies.GetFamily(familyName);
                BuiltInCategory category = family != null && family.FamilyCategory != null ? (BuiltInCategory)family.FamilyCategory.Id.IntegerValue : BuiltInCategory.INVALID;
                ImportMappingPartsItem item = row.Tag as ImportMappingPartsItem;
                if (item == null || item.FamilyName != familyName) item = new ImportMappingPartsItem(category, familyName, row.Cells[4].Value as string ?? "", new Dictionary<string, string>());
                item.TypeName = row.Cells[4].Value as string ?? "";
                importMapping.AddPartsMappingItem(bunruiGroupKey, partsName, mirrored, item);
            }
        }

        /// <summary>同じ部材に違うファミリが重なっている行の数</summary>
        public int CheckOverlapMappings()
        {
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
                row.Selected = keys.Add(row.Cells[0].Value + "\\" + row.Cells[1].Value + "\\" + row.Cells[2].Value) == false;
            }
        }
    }
}
