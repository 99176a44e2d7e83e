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
            this.Controls.Add(this.dataGridView);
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
                ImportMappingPartsItem item = new ImportMappingPartsItem(category, familyName, row.Cells[4].Value as string ?? "", new Dictionary<string, string>());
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
