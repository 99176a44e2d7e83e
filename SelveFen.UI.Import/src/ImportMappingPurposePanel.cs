/*
 * Shows each MEP system type from imported contents as a row in a grid, where the user picks the
 * Revit MEP system type it maps to; the grid is bound through a BindingSource to a private
 * DataTable. The constructor counts route elements per system type, builds the table and one
 * filter menu per group-key prefix, then applies the filter and sort. SetMappingsToDataTable fills
 * the rows from an ImportMapping, and GetMappingsFromDataTable writes the edited rows back to it.
 * The filter buttons, their drop-down menus and the SqueezeKey property share one filter state,
 * which UpdateFilter turns into a BindingSource filter; the sortDirections dictionary drives
 * UpdateSort. Only the mapping column can change, through a picker form, an in-panel copy and
 * paste, or delete, and AcquireParameters and UpdateParameters load and save the filter, sort and
 * column widths through ImportSettings.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;
using SelveFen.Forms;
using SelveFen.UI.Forms;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Form = System.Windows.Forms.Form;
using DataGridView = System.Windows.Forms.DataGridView;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// The panel needs the import contents and the Revit document when it is constructed; it keeps
    /// both for the life of the control and reads them in the display and drop-down code.
    /// </summary>
    public class ImportMappingPurposePanel : UserControl
    {
        /// <summary>
        /// Column positions shared by the DataTable and the grid: the constructor adds table
        /// columns in this order and binds grid column N to table column N. SetMappingsToDataTable,
        /// paste and IsCellReadOnly index both row.Cells and ItemArray with these values, so
        /// reordering either side breaks all of them.
        /// </summary>
        const int colIndexBunruiGroupKey = 0;
        const int colIndexPurpose = 1;
        const int colIndexSystemCategory = 2;
        const int colIndexMappingPurposeItem = 3;
        const int colIndexImportCount = 4;

        /// <summary>
        /// Background for painting the read-only columns; the editable mapping column paints with
        /// the cell style's own back color instead.
        /// </summary>
        private Color readOnlyBackColor = System.Drawing.Color.FromArgb(236, 236, 224);

        /// <summary>
        /// Sits between the DataTable and the grid; UpdateSort and UpdateFilter rewrite its Sort
        /// and Filter strings, and its EndEdit commits cell changes into the table rows.
        /// </summary>
        private BindingSource bindingSource;
        /// <summary>
        /// Holds one row per MEP system type of the import contents; a sixth column, OverlapCheck,
        /// is added but not bound to any grid column.
        /// </summary>
        private DataTable dataTable;

        /// <summary>
        /// Revit document used for category names, for loading system types and by the picker form.
        /// </summary>
        private Document document;
        /// <summary>
        /// Source of the system types, route elements, MEP systems and group display names read by
        /// the constructor, SetMappingsToDataTable and the group-key display.
        /// </summary>
        private ImportDocumentContents syrarioContents;
        /// <summary>
        /// Loaded once from the document; resolves mapping items to Revit system types and lists
        /// the system types of a category for the picker.
        /// </summary>
        private LoadMEPSystemTypeCollection loadMEPSystemTypes;
        /// <summary>
        /// Number of route elements per system type ID, filled once in the constructor and shown in
        /// the import-count column.
        /// </summary>
        private Dictionary<int, int> elementCountOfPurposes;
        /// <summary>
        /// Wraps a whole grid row as a copy source; Objects reads the bound DataRow's values at the
        /// moment it is called, not at the moment of copying.
        /// </summary>
        private class CopyRowData
        {
            private DataGridViewRow row;
            public CopyRowData(DataGridViewRow row) { this.row = row; }
            public DataGridViewRow Row { get { return this.row; } }
            public object[] Objects { get { return (this.row.DataBoundItem as DataRowView).Row.ItemArray; } }
        }
        /// <summary>
        /// Row copy marker; while it is set, DrawRectangleForCopyingCell draws red top and bottom
        /// lines on each cell of that row.
        /// </summary>
        private CopyRowData copyRowData = null;
        /// <summary>
        /// Wraps the cell chosen by CellCopy; Object reads cell.Value live, so a paste uses the
        /// source cell's value as it is at paste time.
        /// </summary>
        private class CopyCellData
        {
            private DataGridViewCell cell;
            public CopyCellData(DataGridViewCell cell) { this.cell = cell; }
            public DataGridViewCell Cell { get { return this.cell; } }
            public object Object { get { return cell.Value; } }
            public int ColumnIndex { get { return this.cell.ColumnIndex; } }
        }
        /// <summary>
        /// Pending copy source; null means there is nothing to paste, and
        /// PasteToolStripMenuItem_Click returns early in that case.
        /// </summary>
        private CopyCellData copyCellData = null;

        /// <summary>
        /// Maps an English filter name to a group-key prefix and is used in both directions; the
        /// English names must match the middle of the filter button names, such as Pipe in
        /// filterPipeButton.
        /// </summary>
        private Dictionary<string, string> filterCategoryKeys;
        /// <summary>
        /// One context menu per group-key prefix, keyed by its English filter name when one exists;
        /// each item's Tag holds the second key part it filters on, and its Checked state is part
        /// of the filter state.
        /// </summary>
        private Dictionary<string, ContextMenuStrip> filterContextMenuStrips;
        /// <summary>
        /// Sort direction (ASC, DESC or NONE) per DataTable column name; UpdateSort joins the
        /// non-NONE entries in enumeration order, so the first entry is the primary sort key.
        /// </summary>
        private Dictionary<string, string> sortDirections;

        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip mappingContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        /// <summary>
        /// The filter buttons must keep the filter...Button naming, because SqueezeKey and the
        /// click handlers cut the text between "filter" and "Button" out of Name to get the filter
        /// key.
        /// </summary>
        private SelveFen.Forms.FlatButton filterAllButton;
        /// <summary>
        /// Grid whose columns InitializeComponent creates in the order the colIndex constants
        /// expect.
        /// </summary>
        private SelveFen.Forms.DataGridView dataGridView;
        private SelveFen.Forms.SplitFlatButton filterPipeButton;
        private SelveFen.Forms.SplitFlatButton filterDuctButton;
        private SelveFen.Forms.DataGridViewCustomComboBoxColumn syrarioGroupColumn;
        private SelveFen.Forms.DataGridViewCustomComboBoxColumn syrarioPartsColumn;
        private SelveFen.Forms.DataGridViewCustomComboBoxColumn revitCategoryColumn;
        private SelveFen.Forms.DataGridViewCustomComboBoxColumn revitFamilyColumn;
        private SelveFen.Forms.DataGridViewCustomComboBoxColumn importColumn;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The order matters: the filter menus and bindingSource must exist before UpdateFilter and
        /// UpdateSort run at the end, since UpdateFilter reads SqueezeKey, which looks up
        /// filterContextMenuStrips. The table stays empty here; rows come from
        /// SetMappingsToDataTable.
        /// </summary>
        public ImportMappingPurposePanel(ImportDocumentContents syrarioContents, Document document)
        {
            InitializeComponent();
            // 高解像度モニタ対応
            foreach (DataGridViewColumn column in this.dataGridView.Columns)
            {
                // Designer widths are multiplied by the default auto-scale factor and rounded to
                // whole pixels, so a 100-pixel column becomes 150 at a factor of 1.5.
                column.Width = (int)DotCAD.Math.Calc.Round(column.Width * SelveFen.Forms.FormAttribute.DefaultAutoScaleFactor.Width, 0);
            }

            this.document = document;
            this.syrarioContents = syrarioContents;

            // Starts empty, so no column is sorted until AcquireParameters or a header click fills
            // it.
            this.sortDirections = new Dictionary<string, string>();
            this.filterCategoryKeys = new Dictionary<string, string>();
            // Only these two prefixes get English filter names; any other prefix maps to itself.
            this.filterCategoryKeys["Pipe"] = "配管";
            this.filterCategoryKeys["Duct"] = "ダクト";

            this.loadMEPSystemTypes = new LoadMEPSystemTypeCollection(document);

            this.elementCountOfPurposes = new Dictionary<int, int>();
            // Counts route instances per system type. An element counts only if it is a
            // RevitMEPRouteInstance whose MEPSystemID is found in MEPSystems, and it is added
            // under that system's SystemTypeID; for example, three routes in systems of type 5
            // give {5: 3}.
            foreach (RevitElement element in syrarioContents.Contents.Elements)
            {
                RevitMEPRouteInstance route = element as RevitMEPRouteInstance;
                if (route == null) continue;
                int mepSystemID = route.MEPSystemID;
                RevitMEPSystem mepSystem = null;
                if (!syrarioContents.Contents.MEPSystems.TryGetValue(mepSystemID, out mepSystem)) continue;

                int purposeID = mepSystem.SystemTypeID;
                int count;
                // A missing key starts at zero, so the first route of a type stores 1.
                if (!this.elementCountOfPurposes.TryGetValue(purposeID, out count)) count = 0;
                count++;
                this.elementCountOfPurposes[purposeID] = count;
            }

            dataTable = new DataTable();
            dataTable.Columns.Add("BunruiGroupKey");
            // The Purpose, FamilyCategory and MappingPurposeItem columns hold objects rather than
            // text; the grid shows them through the CellFormatting and DrawItem handlers.
            dataTable.Columns.Add("Purpose", typeof(RevitMEPSystemType));
            dataTable.Columns.Add("FamilyCategory", typeof(BuiltInCategory));
            dataTable.Columns.Add("MappingPurposeItem", typeof(ImportMappingPurposeItem));
            dataTable.Columns.Add("ImportCount", typeof(int));
            dataTable.Columns.Add("OverlapCheck", typeof(bool));

            // Automatic generation is off, so the five designer columns are bound by name below
            // and the grid adds no column per table column.
            this.dataGridView.AutoGenerateColumns = false;
            this.dataGridView.Columns[colIndexBunruiGroupKey].DataPropertyName = "BunruiGroupKey";
            this.dataGridView.Columns[colIndexPurpose].DataPropertyName = "Purpose";
            this.dataGridView.Columns[colIndexSystemCategory].DataPropertyName = "FamilyCategory";
            this.dataGridView.Columns[colIndexMappingPurposeItem].DataPropertyName = "MappingPurposeItem";
            this.dataGridView.Columns[colIndexImportCount].DataPropertyName = "ImportCount";

            this.bindingSource = new BindingSource();
            this.bindingSource.DataSource = dataTable;
            this.dataGridView.DataSource = this.bindingSource;

            // 分類グループとそれに含まれる分類ＩＣに行きつくには
            // RevitMEPSystemType Ｓを検索し
            // RevitMEPSystemType から分類グループと分類ＩＣを見つければよい
            Dictionary<string, StringCollection> bunruiIcs =
                new Dictionary<string, StringCollection>();
            // Group keys have the form prefix\item; this loop collects the distinct item parts of
            // each prefix. Part [1] is read without a length check, so every key must contain a
            // backslash.
            foreach (RevitMEPSystemType purpose in syrarioContents.Contents.MEPSystemTypes.Values)
            {
                string[] bunruiKeys = purpose.BunruiGroupKey.Split(
                            new char[] { '\\' }, StringSplitOptions.None);
                if (!bunruiIcs.ContainsKey(bunruiKeys[0]))
                {
                    bunruiIcs[bunruiKeys[0]] = new StringCollection();
                }
                // The Contains check keeps each item once, even when several system types share
                // the same group key.
                if (!bunruiIcs[bunruiKeys[0]].Contains(bunruiKeys[1]))
                {
                    bunruiIcs[bunruiKeys[0]].Add(bunruiKeys[1]);
                }
            }
            this.filterContextMenuStrips = new Dictionary<string, ContextMenuStrip>();
            // Builds one menu per prefix. Items are named English key + ToolStripMenuItem + a
            // running number, such as PipeToolStripMenuItem1, and FilterMenuItem_Click later
            // splits that name to recover the filter key.
            foreach (string bunruiKey in bunruiIcs.Keys)
            {
                ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                string filterKey = this.GetJpnToEngBunruiKey(bunruiKey);
                int contextIndex = 1;
                foreach (string ic in bunruiIcs[bunruiKey])
                {
                    // Itemの名前は大項目 \ 中項目ではないので
                    // 登録を探して登録が見つかれば名前または英前名を使用する
                    string itemName = ic;
                    // The display name is looked up with the full prefix\item key; when it
                    // contains a backslash only the text after the first one is shown, otherwise
                    // the raw item part is used.
                    string registryName = syrarioContents.Contents.BunruiGroupNames.Get(0, bunruiKey + '\\' + ic);
                    if (!string.IsNullOrEmpty(registryName))
                    {
                        int index = registryName.IndexOf('\\');
                        if (index >= 0)
                        {
                            itemName = registryName.Substring((index + 1));
                        }
                    }
                    ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
                    toolStripMenuItem.Name = filterKey + "ToolStripMenuItem" + contextIndex.ToString();
                    toolStripMenuItem.Text = itemName;
                    // The Tag keeps the raw item part, which SqueezeKey compares and returns
                    // whatever text is shown.
                    toolStripMenuItem.Tag = ic;
                    toolStripMenuItem.Click += FilterMenuItem_Click;
                    contextMenuStrip.Items.Add(toolStripMenuItem);
                    contextIndex++;
                }
                filterContextMenuStrips[filterKey] = contextMenuStrip;
            }

            // Applies the filter and sort before any rows exist, so rows later added by
            // SetMappingsToDataTable appear already filtered and sorted.
            this.UpdateFilter();
            this.UpdateSort();
        }

        /// <summary>
        /// Encodes the filter state as one string: All, or prefix\item, where item is All when no
        /// menu entry of that prefix is checked. The getter reads the checked button and its menu;
        /// the setter sets the checks of the matching button and menu entry, then calls
        /// UpdateFilter.
        /// </summary>
        public string SqueezeKey
        {
            get {
                string prefix = "filter";
                int prefixlen = prefix.Length;
                string squeezedata = "";
                // Buttons are scanned in Controls order (pipe, duct, all, as added in
                // InitializeComponent), and the first checked one wins; filterPipeButton yields
                // the key Pipe.
                foreach (System.Windows.Forms.Control control in this.Controls)
                {
                    if (!control.Name.StartsWith(prefix)) continue;
                    if (control is FlatButton)
                    {
                        FlatButton button = control as FlatButton;
                        if (button.Checked)
                        {
                            squeezedata = control.Name.Substring(prefixlen, control.Name.LastIndexOf("Button") - prefixlen);
                            break;
                        }
                    }
                    else if (control is SplitFlatButton)
                    {
                        SplitFlatButton button = control as SplitFlatButton;
                        if (button.Checked)
                        {
                            squeezedata = control.Name.Substring(prefixlen, control.Name.LastIndexOf("Button") - prefixlen);
                            break;
                        }
                    }
                }
                // The all button returns plain All with no backslash part, which UpdateFilter
                // treats as no filter.
                if (squeezedata == "All") return squeezedata;

                // When no entry of the button's menu is checked, the item part defaults to All;
                // with no button checked at all, squeezedata stays empty and the result is \All.
                string bunruiItem = "All";
                ContextMenuStrip contextMenuStrip;
                if (this.filterContextMenuStrips.TryGetValue(squeezedata, out contextMenuStrip))
                {
                    foreach (ToolStripMenuItem menuItem in contextMenuStrip.Items)
                    {
                        if (menuItem.Checked)
                        {
                            bunruiItem = (menuItem.Tag as string);
                            break;
                        }
                    }
                }
                // The English key is mapped back to its group-key prefix, so Pipe with entry X
                // checked returns the pipe prefix followed by \X.
                if (!string.IsNullOrEmpty(squeezedata)) squeezedata = GetEngToJpnBunruiKey(squeezedata);
                return squeezedata + '\\' + bunruiItem;
            }
            // A value without a backslash, such as All, is used as the button key as it stands,
            // and it leaves every menu's checks unchanged unless a menu has that exact key.
            set {
                string prefix = "filter";
                int prefixlen = prefix.Length;
                string squeezedata = value;
                string bunruiItem = "";
                ContextMenuStrip contextMenuStrip;

                if (!string.IsNullOrEmpty(value))
                {
                    string[] bunruiKeys = value.Split(
                                new char[] { '\\' }, StringSplitOptions.None);
                    if (bunruiKeys != null && 2 <= bunruiKeys.Length)
                    {
                        // Only the first two parts are used; the prefix is turned back into its
                        // English key so it matches the menu keys and button names.
                        squeezedata = this.GetJpnToEngBunruiKey(bunruiKeys[0]);
                        bunruiItem = bunruiKeys[1];
                    }
                }

                if (this.filterContextMenuStrips.TryGetValue(squeezedata, out contextMenuStrip))
                {
                    foreach (ToolStripMenuItem menuItem in contextMenuStrip.Items)
                    {
                        // Checks only the entry whose Tag equals the item part and unchecks the
                        // rest, so an item of All unchecks every entry of that menu.
                        menuItem.Checked = (bunruiItem == (menuItem.Tag as string));
                    }
                }
                // Every filter button is set, not just the matching one, so exactly one button
                // ends up checked when the key names an existing button, and none otherwise.
                foreach (System.Windows.Forms.Control control in this.Controls)
                {
                    if (!control.Name.StartsWith(prefix)) continue;
                    if (control is FlatButton)
                    {
                        FlatButton button = control as FlatButton;
                        button.Checked =
                            (control.Name.Substring(prefixlen, control.Name.LastIndexOf("Button") - prefixlen) == squeezedata);
                    }
                    else if (control is SplitFlatButton)
                    {
                        SplitFlatButton button = control as SplitFlatButton;
                        button.Checked =
                            (control.Name.Substring(prefixlen, control.Name.LastIndexOf("Button") - prefixlen) == squeezedata);
                    }
                }
                // UpdateFilter reads the state back through the getter, so the applied filter
                // follows what the controls now show rather than the raw value passed in.
                this.UpdateFilter();
            }
        }
        /// <summary>
        /// false:全表示 true:取込のみ表示
        /// </summary>
        public bool FilterImportOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Restores the saved filter, sort and column widths; the filter is set first, and
        /// UpdateSort runs once after all directions are read. Each visible column i reads a saved
        /// name under SortDirections.i and falls back to its DataPropertyName, because
        /// UpdateParameters numbers the entries in dictionary order rather than by column.
        /// </summary>
        public void AcquireParameters()
        {
            string paramKeyPrefix = "MappingPurpose.";
            this.SqueezeKey = ImportSettings.GetString(paramKeyPrefix + "SqueezeKey", "All");

            for (int columnIndex = 0; columnIndex < this.dataGridView.Columns.Count; columnIndex++)
            {
                if (!this.dataGridView.Columns[columnIndex].Visible) continue;
                string paramKeyColumn = paramKeyPrefix + "SortDirections." + columnIndex.ToString() + ".";
                string parameterName = ImportSettings.GetString(paramKeyColumn + "Name",
                    this.dataGridView.Columns[columnIndex].DataPropertyName);
                string defaultDirection = "NONE";
                // Without saved settings, rows sort by BunruiGroupKey descending, then Purpose
                // ascending, and other columns stay unsorted.
                if (parameterName == "BunruiGroupKey") defaultDirection = "DESC";
                if (parameterName == "Purpose") defaultDirection = "ASC";
                string direction = ImportSettings.GetString(paramKeyColumn + "Direction", defaultDirection);
                this.sortDirections[parameterName] = direction;

                // A missing setting keeps the current, already scaled width.
                this.dataGridView.Columns[columnIndex].Width = ImportSettings.GetInt32(
                    paramKeyPrefix + "Columns." + columnIndex.ToString() + ".Width",
                    this.dataGridView.Columns[columnIndex].Width);
            }
            UpdateSort();
        }
        /// <summary>
        /// Saves what AcquireParameters reads: the SqueezeKey string, one numbered Name/Direction
        /// pair per sortDirections entry in enumeration order, and the width of each visible column
        /// as text.
        /// </summary>
        public void UpdateParameters()
        {
            string paramKeyPrefix = "MappingPurpose.";
            ImportSettings.SetValue(paramKeyPrefix + "SqueezeKey", this.SqueezeKey);

            int index = 0;
            foreach (string parameterName in this.sortDirections.Keys)
            {
                string paramKeyColumn = paramKeyPrefix + "SortDirections." + index.ToString() + ".";
                ImportSettings.SetValue(paramKeyColumn + "Name", parameterName);
                ImportSettings.SetValue(paramKeyColumn + "Direction", this.sortDirections[parameterName]);
                index++;
            }

            for (int columnIndex = 0; columnIndex < this.dataGridView.Columns.Count; columnIndex++)
            {
                if (!this.dataGridView.Columns[columnIndex].Visible) continue;
                ImportSettings.SetValue(paramKeyPrefix + "Columns." + columnIndex.ToString() + ".Width",
                    this.dataGridView.Columns[columnIndex].Width.ToString());
            }
        }
        /// <summary>
        /// Rebuilds all rows from the import's system types. Each row gets the group key, the
        /// system type object, its CategoryID as a BuiltInCategory, the mapping item found for the
        /// key and name (null when importMapping is null or holds none), and the route count.
        /// </summary>
        public void SetMappingsToDataTable(ImportMapping importMapping)
        {
            dataTable.Rows.Clear();
            foreach (RevitMEPSystemType purpose in syrarioContents.Contents.MEPSystemTypes.Values)
            {
                // Enum.ToObject converts the integer without checking that it is a defined
                // BuiltInCategory value.
                Autodesk.Revit.DB.BuiltInCategory familyCategory = (Autodesk.Revit.DB.BuiltInCategory)(Enum.ToObject(
                        typeof(Autodesk.Revit.DB.BuiltInCategory), purpose.CategoryID));

                ImportMappingPurposeItem mappingItem = null;
                if (importMapping != null)
                {
                    mappingItem = importMapping.GetPurposeMappingItem(purpose.BunruiGroupKey, purpose.Name);
                }

                Autodesk.Revit.DB.MEPSystemType mepSystemType = null;
                if (mappingItem != null) {
                    mepSystemType = this.loadMEPSystemTypes.GetMEPSystemType(mappingItem);
                }
                if (mepSystemType == null) {
                    mepSystemType = this.loadMEPSystemTypes.GetFirstMEPSystemType(familyCategory);
                }

                // The array is sized to all six table columns and filled at the shared column
                // positions; OverlapCheck at index 5 is left unset.
                object[] values = new object[dataTable.Columns.Count];
                values[colIndexBunruiGroupKey] = purpose.BunruiGroupKey;
                values[colIndexPurpose] = purpose;
                values[colIndexSystemCategory] = familyCategory;
                values[colIndexMappingPurposeItem] = mappingItem;
                // System types with no counted routes leave the count unset rather than storing 0.
                int importCount = 0;
                if (this.elementCountOfPurposes.TryGetValue(purpose.ID, out importCount))
                {
                    values[colIndexImportCount] = importCount;
                }
                dataTable.Rows.Add(values);
            }
        }
        /// <summary>
        /// Writes the grid back into importMapping per group key and system type name. The first
        /// row for a key removes that key's existing entries, and each row with a mapping item then
        /// adds a Clone() of it; so a row whose item is null clears the mapping for its key, and
        /// two rows with the same key both add their items.
        /// </summary>
        public void GetMappingsFromDataTable(ImportMapping importMapping)
        {
            System.Collections.Generic.Dictionary<string, bool> addedPurposeKeys = new Dictionary<string, bool>();
            foreach (DataRow row in dataTable.Rows)
            {
                object[] values = row.ItemArray;

                string bunruiGroupKey = values[colIndexBunruiGroupKey] as string;
                // Rows lacking a group key or a system type object are skipped entirely and clear
                // nothing.
                if (string.IsNullOrEmpty(bunruiGroupKey)) continue;
                RevitMEPSystemType purpose = values[colIndexPurpose] as RevitMEPSystemType;
                if (purpose == null) continue;
                string purposeKey = bunruiGroupKey + '\\' + purpose.Name;
                if (!addedPurposeKeys.ContainsKey(purposeKey))
                {
                    importMapping.RemovePurposeMappingItem(bunruiGroupKey, purpose.Name);
                    addedPurposeKeys[purposeKey] = true;
                }
                ImportMappingPurposeItem mappingPurposeItem = values[colIndexMappingPurposeItem] as ImportMappingPurposeItem;
                if (mappingPurposeItem == null) continue;
                importMapping.AddPurposeMappingItem(bunruiGroupKey, purpose.Name, mappingPurposeItem.Clone());
            }
        }

        #region Cell追加
        /// <summary>
        /// Maps an English filter name to its group-key prefix; unknown names, including All, come
        /// back unchanged.
        /// </summary>
        protected string GetEngToJpnBunruiKey(string engKey)
        {
            string jpnKey;
            if (this.filterCategoryKeys.TryGetValue(engKey, out jpnKey))
            {
                return jpnKey;
            }
            else return engKey;
        }
        /// <summary>
        /// Reverse lookup that scans the values; a prefix with no English name comes back
        /// unchanged, which is how other prefixes become their own menu keys.
        /// </summary>
        protected string GetJpnToEngBunruiKey(string jpnKey)
        {
            foreach (string engKey in filterCategoryKeys.Keys)
            {
                if (filterCategoryKeys[engKey] == jpnKey) return engKey;
            }
            return jpnKey;
        }
        /// <summary>
        /// Builds the BindingSource sort string from sortDirections, skipping NONE:
        /// {BunruiGroupKey: DESC, Purpose: ASC, ImportCount: NONE} gives "BunruiGroupKey DESC ,
        /// Purpose ASC", and all NONE gives an empty string, which removes sorting. Any copy marker
        /// is cleared, so a paste after re-sorting finds nothing to paste.
        /// </summary>
        protected void UpdateSort()
        {
            ClearCopyData(false);
            string sortData = "";
            foreach (string parameterName in this.sortDirections.Keys)
            {
                if (this.sortDirections[parameterName] == "NONE") continue;
                if (!string.IsNullOrEmpty(sortData)) sortData += " , ";
                sortData += parameterName + " " + this.sortDirections[parameterName];
            }
            this.bindingSource.Sort = sortData;
        }
        /// <summary>
        /// Turns SqueezeKey into a filter on BunruiGroupKey. All gives no filter; prefix\All, or a
        /// key without exactly two parts, gives like 'prefix%'; prefix\item gives an exact match on
        /// the whole key, and \All from no checked button gives like '%'. Single quotes are doubled
        /// so they stay inside the string literal.
        /// </summary>
        protected void UpdateFilter()
        {
            ClearCopyData(false);
            string squeezedata = this.SqueezeKey;
            string filterData = "";
            if (squeezedata != "All")
            {
                string[] squeezedatas = squeezedata.Split(
                        new char[] { '\\' }, StringSplitOptions.None);
                filterData += "( BunruiGroupKey";
                if (squeezedatas.Length != 2 || squeezedatas[1] == "All") filterData += " like '" + squeezedatas[0].Replace("'", "''") + "%";
                else filterData += "='" + squeezedata.Replace("'", "''");
                filterData += "' )";
            }
            if (FilterImportOnly)
            {
                if (!string.IsNullOrEmpty(filterData)) filterData += " AND ";
                filterData += "Import<>'0'";
            }
            this.bindingSource.Filter = filterData;
        }
        #endregion

        /// <summary>
        /// Handles the main part of each filter button: the all button sets All, and the pipe or
        /// duct button sets its prefix with \All, so it shows every group of that prefix whatever
        /// the menu selection was. The SqueezeKey setter then updates the checks and the filter.
        /// </summary>
        private void FilterButton_ButtonClick(object sender, EventArgs e)
        {
            string prefix = "filter";
            int prefixlen = prefix.Length;
            Control control = sender as Control;
            if (control == null || !control.Name.StartsWith(prefix)) return;

            string squeezedata = control.Name.Substring(prefixlen, control.Name.LastIndexOf("Button") - prefixlen);
            if (squeezedata != "All")
            {
                squeezedata = GetEngToJpnBunruiKey(squeezedata);
                squeezedata += "\\All";
            }
            SqueezeKey = squeezedata;
        }

        /// <summary>
        /// Opens the menu for the split button's key just below the button; the all button and keys
        /// without a menu do nothing.
        /// </summary>
        private void FilterButton_DropDownButtonClick(object sender, EventArgs e)
        {
            string prefix = "filter";
            int prefixlen = prefix.Length;
            Control control = sender as Control;
            if (control == null || !control.Name.StartsWith(prefix)) return;

            if (control is SplitFlatButton)
            {
                SplitFlatButton button = sender as SplitFlatButton;

                string squeezedata = button.Name.Substring(prefixlen, button.Name.LastIndexOf("Button") - prefixlen);
                if (squeezedata != "All")
                {
                    ContextMenuStrip contextMenuStrip;
                    if (this.filterContextMenuStrips.TryGetValue(squeezedata, out contextMenuStrip))
                    {
                        contextMenuStrip.Show(button, 0, button.Height);
                    }
                }
            }
        }
        /// <summary>
        /// Recovers the English key from the item name (PipeToolStripMenuItem2 gives Pipe) and
        /// joins its prefix with the item's Tag, so the filter becomes one exact group key. A
        /// missing or empty name part or Tag leaves the filter unchanged.
        /// </summary>
        void FilterMenuItem_Click(object sender, EventArgs e)
        {
            string prefix = "filter";
            int prefixlen = prefix.Length;

            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null) return;
            int index = menuItem.Name.IndexOf("ToolStripMenuItem");
            if (index < 0) return;
            string squeezedata = menuItem.Name.Substring(0, index);
            if (string.IsNullOrEmpty(squeezedata)) return;
            string bunruiItemName = (menuItem.Tag as string);
            if (string.IsNullOrEmpty(bunruiItemName)) return;

            SqueezeKey = GetEngToJpnBunruiKey(squeezedata) + '\\' + bunruiItemName;
        }

        /// <summary>
        /// Looks up the group's display name, read as two backslash-separated parts, and shows them
        /// as "A / B", so X\Y becomes "X / Y"; an empty key, or a name with fewer than two parts,
        /// shows nothing.
        /// </summary>
        private string BunruiGroupKeyCell_GetCellDisplayValue(object value)
        {
            string bunruiGroupKey = value as string;
            if (string.IsNullOrEmpty(bunruiGroupKey)) return "";
            string name = syrarioContents.Contents.BunruiGroupNames.Get(0, bunruiGroupKey);
            string[] bunruiKeys = name.Split(new char[] { '\\' }, StringSplitOptions.None);
            if (bunruiKeys.Length < 2) return "";
            return bunruiKeys[0] + " / " + bunruiKeys[1];
        }
        /// <summary>
        /// Paints a read-only cell with its display text, using the selection colors when selected
        /// and readOnlyBackColor otherwise, then overlays any copy marker; the purpose, category
        /// and count cells paint the same way.
        /// </summary>
        private void BunruiGroupKeyCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            bool selected = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
            Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            Color backColor = selected ? e.CellStyle.SelectionBackColor : readOnlyBackColor;

            string displayString = BunruiGroupKeyCell_GetCellDisplayValue(e.Value);
            SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics,
                displayString, e.CellStyle.Font, e.CellBounds,
                foreColor, backColor);

            this.DrawRectangleForCopyingCell(sender, e);
        }
        /// <summary>
        /// Shows the system type's Name; any other value, including an empty cell, shows nothing.
        /// </summary>
        private string PurposeNameCell_GetCellDisplayValue(object value)
        {
            RevitMEPSystemType purpose = value as RevitMEPSystemType;
            if (purpose == null) return "";
            return purpose.Name;
        }
        private void PurposeNameCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            bool selected = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
            Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            Color backColor = selected ? e.CellStyle.SelectionBackColor : readOnlyBackColor;

            string displayString = PurposeNameCell_GetCellDisplayValue(e.Value);
            SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics,
                displayString, e.CellStyle.Font, e.CellBounds,
                foreColor, backColor);

            this.DrawRectangleForCopyingCell(sender, e);
        }
        /// <summary>
        /// Shows the document's name for the category when the document returns one, and falls back
        /// to the enum name when it returns null or throws.
        /// </summary>
        private string FamilyCategoryCell_GetCellDisplayValue(object value)
        {
            BuiltInCategory builtInCategory = (BuiltInCategory)(Enum.ToObject(
                    typeof(Autodesk.Revit.DB.BuiltInCategory), value));
            try
            {
                var category = this.document.Settings.Categories.get_Item(builtInCategory);
                if (category != null) return category.Name;
                return builtInCategory.ToString();
            }
            catch (System.Exception)
            {
                return builtInCategory.ToString();
            }
        }
        private void FamilyCategoryCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            bool selected = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
            Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            Color backColor = selected ? e.CellStyle.SelectionBackColor : readOnlyBackColor;

            string displayString = FamilyCategoryCell_GetCellDisplayValue(e.Value);
            SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics,
                displayString, e.CellStyle.Font, e.CellBounds,
                foreColor, backColor);

            this.DrawRectangleForCopyingCell(sender, e);
        }
        /// <summary>
        /// Returns the mapped type's name; when no item is set, it returns the resource text
        /// ImportMappingDialog.Name02 and sets temporary so the caller can grey it out.
        /// </summary>
        private string MappingPurposeItemCell_GetCellDisplayValue(DataGridViewCell cell, object value, out bool temporary)
        {
            temporary = false;
            ImportMappingPurposeItem mappingPurposeItem = value as ImportMappingPurposeItem;
            string displayString = "";
            if (mappingPurposeItem != null)
            {
                displayString = mappingPurposeItem.TypeName;
            }
            else
            {
                temporary = true;
                displayString = Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Name02");
            }
            return displayString;
        }
        /// <summary>
        /// Unlike the read-only columns, this keeps the cell style's back color, and the
        /// placeholder text is drawn in GrayText, or in ControlLight when selected.
        /// </summary>
        private void MappingPurposeItemCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell == null) return;

            bool selected = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
            Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            Color backColor = selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;

            bool temporary = false;
            string displayString = MappingPurposeItemCell_GetCellDisplayValue(cell, e.Value, out temporary);
            if (temporary)
            {
                foreColor = selected ? SystemColors.ControlLight : SystemColors.GrayText;
            }
            SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics,
                displayString, e.CellStyle.Font, e.CellBounds,
                foreColor, backColor);

            this.DrawRectangleForCopyingCell(sender, e);
        }
        /// <summary>
        /// Opens the system type picker over the mapping cell. It lists the system types of the
        /// row's category, keyed by integer element ID, passes the purpose's CategoryID as the only
        /// allowed ID, preselects the current mapping if it still resolves, and keeps the cell in
        /// the form's Tag for the Selected handler.
        /// </summary>
        private void MappingPurposeItemCell_DropDown(object sender, EventArgs e)
        {
            ClearCopyData();

            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell == null) return;

            DataGridViewRow row = cell.OwningRow;
            if (row == null) return;
            RevitMEPSystemType purpose = row.Cells[colIndexPurpose].Value as RevitMEPSystemType;
            if (purpose == null) return;

            // The cell rectangle is moved into screen coordinates, then nudged up and narrowed by
            // one pixel before CalcBounds places the form.
            Rectangle cellBounds = this.dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
            Point screenOffset = this.dataGridView.PointToScreen(new Point(0, 0));
            Point location = cellBounds.Location;
            location.Offset(screenOffset);
            cellBounds.Location = location;
            cellBounds.Y -= 1;
            cellBounds.Width -= 1;

            BuiltInCategory builtInCategory = (BuiltInCategory)(Enum.ToObject(
                    typeof(Autodesk.Revit.DB.BuiltInCategory), row.Cells[colIndexSystemCategory].Value));
            Dictionary<int, MEPSystemType> mepSystemTypes = new Dictionary<int, MEPSystemType>();
            foreach (MEPSystemType mepSystemType in this.loadMEPSystemTypes.GetMEPSystemTypes(builtInCategory).Values)
            {
                mepSystemTypes[ElementIdUtils.ToIntValue(mepSystemType.Id)] = mepSystemType;
            }
            List<int> bunruiTypeIDs = new List<int>();
            bunruiTypeIDs.Add(purpose.CategoryID);

            DropDownFormMEPSystemTypeList form = new DropDownFormMEPSystemTypeList();
            form.SetDropDownItems(mepSystemTypes, bunruiTypeIDs, this.document);
            ImportMappingPurposeItem mappingPurposeItem = cell.Value as ImportMappingPurposeItem;
            if (mappingPurposeItem != null)
            {
                MEPSystemType mepSystemType = loadMEPSystemTypes.GetMEPSystemType(mappingPurposeItem);
                if (mepSystemType != null)
                {
                    form.SelectedMEPSystemType = mepSystemType;
                }
            }
            form.CalcBounds(cellBounds);
            form.Tag = cell;
            form.Selected += new DropDownFormMEPSystemTypeListSelectedEventHandler(
                MappingPurposeItemCell_DropDownFormMEPSystemTypeList_Selected);
            // Shown modeless with this panel as owner; the choice arrives through the Selected
            // event, not as a return value.
            form.Show(this);
        }
        /// <summary>
        /// Writes a new mapping item, created from the chosen type, into the cell held in the
        /// form's Tag; EndEdit commits it to the DataTable row, and InvalidateRow repaints the row.
        /// </summary>
        private void MappingPurposeItemCell_DropDownFormMEPSystemTypeList_Selected(Form dropDownForm, MEPSystemType mepSystemType)
        {
            DataGridViewCell cell = dropDownForm.Tag as DataGridViewCell;
            if (cell == null) return;
            DataGridViewRow row = cell.OwningRow;
            if (row == null) return;
            BuiltInCategory builtInCategory = (BuiltInCategory)(Enum.ToObject(
                    typeof(Autodesk.Revit.DB.BuiltInCategory), row.Cells[colIndexSystemCategory].Value));

            ImportMappingPurposeItem mappingPurposeItem = ImportMappingPurposeItem.Create(mepSystemType);
            cell.Value = mappingPurposeItem;
            if (mepSystemType == null) {
                mepSystemType = this.loadMEPSystemTypes.GetFirstMEPSystemType(builtInCategory);
            }

            this.bindingSource.EndEdit();
            this.dataGridView.InvalidateRow(cell.RowIndex);
        }

        /// <summary>
        /// Shows the count through ToString, with no number format.
        /// </summary>
        private string ElementCountCell_GetCellDisplayValue(object value)
        {
            return value.ToString();
        }
        private void ElementCountCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            bool selected = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
            Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            Color backColor = selected ? e.CellStyle.SelectionBackColor : readOnlyBackColor;

            string displayString = ElementCountCell_GetCellDisplayValue(e.Value);
            SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics,
                displayString, e.CellStyle.Font, e.CellBounds,
                foreColor, backColor);

            this.DrawRectangleForCopyingCell(sender, e);
        }

        #region DataGridView追加

        /// <summary>
        /// Each new row, including rows added when SetMappingsToDataTable refills the table, gets
        /// its per-column paint handler, the picker handler on the mapping column, and the row
        /// context menu. Cells that are not DataGridViewCustomComboBoxCell get no handler.
        /// </summary>
        private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int index = 0; index < e.RowCount; index++)
            {
                DataGridViewRow row = this.dataGridView.Rows[index + e.RowIndex];
                for (int columnIndex = 0; columnIndex < row.Cells.Count; columnIndex++)
                {
                    DataGridViewCustomComboBoxCell cell = row.Cells[columnIndex] as DataGridViewCustomComboBoxCell;
                    if (cell != null)
                    {
                        switch (columnIndex)
                        {
                            case colIndexBunruiGroupKey:
                                cell.DrawItem += new DataGridViewCellPaintingEventHandler(BunruiGroupKeyCell_DrawItem);
                                break;
                            case colIndexPurpose:
                                cell.DrawItem += new DataGridViewCellPaintingEventHandler(PurposeNameCell_DrawItem);
                                break;
                            case colIndexSystemCategory:
                                cell.DrawItem += new DataGridViewCellPaintingEventHandler(FamilyCategoryCell_DrawItem);
                                break;
                            case colIndexMappingPurposeItem:
                                cell.DrawItem += new DataGridViewCellPaintingEventHandler(this.MappingPurposeItemCell_DrawItem);
                                cell.DropDown += new EventHandler(this.MappingPurposeItemCell_DropDown);
                                break;
                            case colIndexImportCount:
                                cell.DrawItem += new DataGridViewCellPaintingEventHandler(ElementCountCell_DrawItem);
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Because the menu is attached to each row, right-clicking a row offers copy,
                // paste and delete.
                row.ContextMenuStrip = this.mappingContextMenuStrip;
            }
        }
        /// <summary>
        /// Sizes the column to its widest text: the header width plus 4, compared with each row's
        /// display text plus 4, plus the drop-down button width on the mapping column. For example,
        /// a header of 60, widest text of 90 and a 16-pixel button give 110.
        /// </summary>
        private void DataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
        {
            if (e.ColumnIndex < 0 || this.dataGridView.ColumnCount <= e.ColumnIndex) return;

            Size size = SelveFen.Forms.ControlPaint.MeasureTextItem(this.dataGridView.Columns[e.ColumnIndex].HeaderText, this.dataGridView.Font);
            size.Width += 4;

            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                DataGridViewCell cell = row.Cells[e.ColumnIndex];
                string displayString = "";
                bool isButton = false;
                bool temporary = false;
                switch (e.ColumnIndex)
                {
                    case colIndexBunruiGroupKey:
                        displayString = this.BunruiGroupKeyCell_GetCellDisplayValue(cell.Value);
                        break;
                    case colIndexPurpose:
                        displayString = this.PurposeNameCell_GetCellDisplayValue(cell.Value);
                        break;
                    case colIndexSystemCategory:
                        displayString = this.FamilyCategoryCell_GetCellDisplayValue(cell.Value);
                        break;
                    case colIndexMappingPurposeItem:
                        displayString = this.MappingPurposeItemCell_GetCellDisplayValue(cell, cell.Value, out temporary);
                        isButton = true;
                        break;
                    case colIndexImportCount:
                        displayString = this.ElementCountCell_GetCellDisplayValue(cell.Value);
                        break;
                    default:
                        break;
                }
                Size cellSize = SelveFen.Forms.ControlPaint.MeasureTextItem(displayString, this.dataGridView.Font);
                cellSize.Width += 4;
                DataGridViewCustomComboBoxColumn cellColumn = cell.OwningColumn as DataGridViewCustomComboBoxColumn;
                if (isButton) cellSize.Width += cellColumn.DropDownButtonWidth;
                if (size.Width < cellSize.Width)
                {
                    size.Width = cellSize.Width;
                }
            }
            this.dataGridView.Columns[e.ColumnIndex].Width = size.Width;
            // Marks the event handled so the grid does not apply its own auto-size over this
            // width.
            e.Handled = true;
        }

        /// <summary>
        /// Shortcuts reuse the menu handlers: Ctrl+C and Ctrl+V copy and paste inside this panel,
        /// since the grid's own clipboard copy is disabled in InitializeComponent. Delete clears
        /// the editable selected cells, and Escape drops the copy marker.
        /// </summary>
        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.C)
                {
                    this.CopyToolStripMenuItem_Click(this, null);
                }
                else if (e.KeyCode == Keys.V)
                {
                    this.PasteToolStripMenuItem_Click(this, null);
                }
            }
            else
            {
                // Key.Deleteキーが押されたとき、選択されているセルを空白にする
                if (e.KeyCode == Keys.Delete)
                {
                    this.DeleteToolStripMenuItem_Click(this, null);
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    this.ClearCopyData();
                }
            }
        }
        /// <summary>
        /// Adopts the sort form's dictionary as the new sortDirections and re-sorts; the change is
        /// ignored unless the form carries a grid in its Tag.
        /// </summary>
        private void DataGridView_SortChanging(object sender, DropDownFormSortChangingEventArgs e)
        {
            DropDownFormSortSetting form = sender as DropDownFormSortSetting;
            if(form == null) return;
            DataGridView dataGridView = form.Tag as DataGridView;
            if (dataGridView == null) return;
            
            Dictionary<string, string> backUp = new Dictionary<string, string>();
            foreach (string key in sortDirections.Keys) backUp[key] = sortDirections[key];
            sortDirections = e.SortDirections;
            UpdateSort();
        }

        /// <summary>
        /// A left click toggles the clicked column between ASC and DESC (missing or NONE becomes
        /// ASC) and re-sorts; a right click opens the sort settings form over the header.
        /// </summary>
        private void DataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            if (dataGridView == null) return;
            if (e.ColumnIndex < 0 || dataGridView.Columns.Count <= e.ColumnIndex) return;

            if (e.Button == MouseButtons.Left)
            {
                Dictionary<string, string> backUp = sortDirections;

                string dataProperty = this.dataGridView.Columns[e.ColumnIndex].DataPropertyName;
                string direction;
                if (!sortDirections.TryGetValue(dataProperty, out direction)) direction = "NONE"; 
                string newDirection;
                if (direction == "ASC") newDirection = "DESC";
                else newDirection = "ASC";
                // The clicked column is inserted first and the other entries are copied after it
                // with their old directions, so it leads the order in which UpdateSort joins the
                // terms.
                Dictionary<string, string> sortInfo = new Dictionary<string, string>();
                sortInfo[dataProperty] = newDirection;
                foreach (string key in sortDirections.Keys)
                {
                    if (!sortInfo.ContainsKey(key))
                    {
                        sortInfo[key] = sortDirections[key];
                    }
                }
                sortDirections = sortInfo;
                UpdateSort();
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Header rectangle in screen coordinates, moved up and left by one pixel for
                // placing the form.
                Rectangle bounds = dataGridView.GetColumnDisplayRectangle(e.ColumnIndex, true);
                bounds.Height = dataGridView.ColumnHeadersHeight;
                Point screenOffset = dataGridView.PointToScreen(new Point(0, 0));
                Point location = bounds.Location;
                location.Offset(screenOffset);
                bounds.Location = location;
                bounds.X -= 1;
                bounds.Y -= 1;

                // Maps each DataPropertyName to its header text, so the form works with table
                // column names, the same keys sortDirections uses.
                Dictionary<string, string> sortItems = new Dictionary<string, string>();
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    sortItems[column.DataPropertyName] = column.HeaderText;
                }
                DropDownFormSortSetting form = new DropDownFormSortSetting(sortItems);
                List<string> sortDirections2 = new List<string>();

                form.CalcBounds(bounds);
                form.SortDirections = sortDirections;
                form.SelectedDirection = dataGridView.Columns[e.ColumnIndex].DataPropertyName;
                form.Tag = dataGridView;
                form.SortChanging += new DropDownFormSortChangingEventHandler(this.DataGridView_SortChanging);
                form.Show(this);
            }
        }

        /// <summary>
        /// Supplies the same display text that painting and column sizing use; FormattingApplied
        /// stops the grid from formatting the raw objects itself. Indexes outside the grid are
        /// ignored.
        /// </summary>
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            if (dataGridView == null) return;
            if (!(0 <= e.ColumnIndex && e.ColumnIndex < dataGridView.Columns.Count
                && 0 <= e.RowIndex && e.RowIndex < dataGridView.Rows.Count)) return;
            DataGridViewRow row = dataGridView.Rows[e.RowIndex];
            if (row == null) return;
            DataGridViewCell cell = row.Cells[e.ColumnIndex];
            if (cell == null) return;

            string displayString = "";
            bool temporary = false;
            switch (e.ColumnIndex)
            {
                case colIndexBunruiGroupKey:
                    displayString = this.BunruiGroupKeyCell_GetCellDisplayValue(cell.Value);
                    break;
                case colIndexPurpose:
                    displayString = this.PurposeNameCell_GetCellDisplayValue(cell.Value);
                    break;
                case colIndexSystemCategory:
                    displayString = this.FamilyCategoryCell_GetCellDisplayValue(cell.Value);
                    break;
                case colIndexMappingPurposeItem:
                    displayString = this.MappingPurposeItemCell_GetCellDisplayValue(cell, cell.Value, out temporary);
                    break;
                case colIndexImportCount:
                    displayString = this.ElementCountCell_GetCellDisplayValue(cell.Value);
                    break;
                default:
                    break;
            }
            e.Value = displayString;
            e.FormattingApplied = true;
        }
        #endregion
        #region ToolStripMenuItem追加
        /// <summary>
        /// The context menu items and KeyDown both call these handlers, so each action has one
        /// implementation.
        /// </summary>
        private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CellCopy();
        }
        private void PasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.copyCellData == null) return;
            this.CellPaste();
        }
        private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CellDelete();
        }

        /// <summary>
        /// Overlays the copy markers on a painted cell: the copied cell gets a 2-pixel red
        /// rectangle, inset by one pixel and shrunk by three, and each cell of a copied row gets
        /// only red top and bottom lines so the row reads as one band.
        /// </summary>
        private void DrawRectangleForCopyingCell(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (this.copyCellData != null && this.copyCellData.Cell == (sender as DataGridViewCell))
            {
                Rectangle cellBounds = e.CellBounds;
                cellBounds.X += 1;
                cellBounds.Y += 1;
                cellBounds.Width -= 3;
                cellBounds.Height -= 3;

                // setting the pen
                using (Pen pen = new Pen(
                    System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Red), 2F))
                // drawing the border
                e.Graphics.DrawRectangle(pen, cellBounds);
            }

            if (this.copyRowData != null)
            {
                DataGridViewCell cell = sender as DataGridViewCell;
                if (cell != null)
                {
                    bool findIt = false;
                    foreach (DataGridViewCell rowCell in this.copyRowData.Row.Cells)
                    {
                        if (rowCell == cell)
                        {
                            findIt = true;
                            break;
                        }
                    }
                    if (findIt)
                    {
                        Rectangle cellBounds = e.CellBounds;
                        cellBounds.Y += 1;
                        cellBounds.Height -= 3;
                        using (Pen pen = new Pen(
                            System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Red), 2F))
                        {
                            // 上下線のみ描画
                            e.Graphics.DrawLine(pen,
                                new Point(cellBounds.X, cellBounds.Y),
                                new Point(cellBounds.X + cellBounds.Width, cellBounds.Y));
                            e.Graphics.DrawLine(pen,
                                new Point(cellBounds.X, cellBounds.Y + cellBounds.Height),
                                new Point(cellBounds.X + cellBounds.Width, cellBounds.Y + cellBounds.Height));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears both copy markers and repaints the cells that carried them.
        /// </summary>
        private void ClearCopyData() { ClearCopyData(true); }
        /// <summary>
        /// Each field is set to null before invalidating, so the repaint no longer finds a marker
        /// to draw; passing false only drops the markers.
        /// </summary>
        private void ClearCopyData(bool invalidate)
        {
            if (copyCellData != null)
            {
                DataGridViewCell cell = copyCellData.Cell;
                copyCellData = null;
                if (cell != null && invalidate)
                {
                    cell.DataGridView.InvalidateCell(cell);
                }
            }
            if (copyRowData != null)
            {
                DataGridViewRow row = copyRowData.Row;
                copyRowData = null;
                if (row != null && invalidate)
                {
                    row.DataGridView.InvalidateRow(row.Index);
                }
            }
        }
        /// <summary>
        /// Marks one editable selected cell as the copy source, returning false when whole rows are
        /// selected or no selected cell is editable. With several editable cells selected, the last
        /// one enumerated from SelectedCells is used, and only the cell reference is kept, not its
        /// value.
        /// </summary>
        private bool CellCopy()
        {
            ClearCopyData();
            if (0 < this.dataGridView.SelectedRows.Count)
            {
                return false;
            }
            else
            {
                int columnIndex = -1;
                int rowIndex = -1;
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    DataGridViewRow row = cell.OwningRow;
                    if (row == null) continue;

                    if (IsCellReadOnly(cell))
                    {
                        continue;
                    }
                    columnIndex = cell.ColumnIndex;
                    rowIndex = cell.RowIndex;
                }
                if (columnIndex == -1 || rowIndex == -1) return false;

                DataGridViewCell baseCell = this.dataGridView.Rows[rowIndex].Cells[columnIndex];
                if (baseCell == null) return false;
                copyCellData = new CopyCellData(baseCell);
                this.dataGridView.InvalidateCell(baseCell);
                return true;
            }
        }
        /// <summary>
        /// Pastes the source value into each editable selected cell in the source's column. Strings
        /// are cloned, mapping items are cloned only into rows whose category equals the item's
        /// FamilyCategory, and any other value, including an empty source, clears the cell. The
        /// copy marker stays, so the same source can be pasted again.
        /// </summary>
        private bool CellPaste()
        {
            if (copyCellData == null) return false;

            BindingSource bindingSource = this.dataGridView.DataSource as BindingSource;
            if (bindingSource == null) return false;

            object value = copyCellData.Object;
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                if ( ! (cell.ColumnIndex == copyCellData.ColumnIndex)) continue;
                if (IsCellReadOnly(cell))
                {
                    continue;
                }
                if (value is string)
                {
                    cell.Value = (value as string).Clone();
                }
                else if (value is ImportMappingPurposeItem)
                {
                    DataRowView dataRowView = cell.OwningRow.DataBoundItem as DataRowView;
                    if (dataRowView == null) continue;
                    object[] cellValues = dataRowView.Row.ItemArray;
                    if (cellValues == null) continue;
                    BuiltInCategory builtInCategory = (BuiltInCategory)(Enum.ToObject(
                        typeof(Autodesk.Revit.DB.BuiltInCategory), cellValues[colIndexSystemCategory]));

                    ImportMappingPurposeItem mappingPurposeItem = value as ImportMappingPurposeItem;
                    // A pipe-category item pasted onto a duct-category row, for example, leaves
                    // that row unchanged.
                    if (mappingPurposeItem.FamilyCategory == builtInCategory) {
                        cell.Value = mappingPurposeItem.Clone();
                    }
                }
                else
                {
                    cell.Value = null;
                }
            }
            // EndEdit commits the changed cells into the DataTable rows.
            bindingSource.EndEdit();
            return true;
        }
        /// <summary>
        /// Drops the copy marker, then sets each editable selected cell to null, which
        /// GetMappingsFromDataTable later treats as no mapping for that key.
        /// </summary>
        private bool CellDelete()
        {
            ClearCopyData();
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                if (IsCellReadOnly(cell))
                {
                    continue;
                }
                cell.Value = null;
                this.dataGridView.InvalidateCell(cell);
            }
            bindingSource.EndEdit();
            return true;
        }
        /// <summary>
        /// Only the mapping column of a bound row with a non-empty group key is editable; cells
        /// outside a grid, rows without a DataRowView and every other column count as read-only.
        /// </summary>
        private bool IsCellReadOnly(DataGridViewCell cell) {
            DataGridViewRow row = cell.OwningRow;
            if (row == null) return true;
            if (cell.DataGridView == null) return true;
            DataRowView dataRowView = row.DataBoundItem as DataRowView;
            if (dataRowView == null) return true;
            object[] objects = dataRowView.Row.ItemArray;
            if (objects == null) return true;

            string squeezedata = objects[colIndexBunruiGroupKey] as string;
            if (string.IsNullOrEmpty(squeezedata)) return true;

            if (cell.ColumnIndex == colIndexMappingPurposeItem) return false;
            return true;
        }
        #endregion

        /// <summary>
        /// Disposes the components container, which owns the row context menu created in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the panel: the five grid columns are added in colIndex order, and only
        /// revitFamilyColumn, the mapping column, is not ReadOnly. EditProgrammatically stops users
        /// typing into cells, so values change only through code, and the filter buttons go into
        /// Controls in pipe, duct, all order, the order SqueezeKey scans.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportMappingPurposePanel));
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mappingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filterAllButton = new SelveFen.Forms.FlatButton();
            this.dataGridView = new SelveFen.Forms.DataGridView();
            this.syrarioGroupColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
            this.syrarioPartsColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
            this.revitCategoryColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
            this.revitFamilyColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
            this.importColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
            this.filterPipeButton = new SelveFen.Forms.SplitFlatButton();
            this.filterDuctButton = new SelveFen.Forms.SplitFlatButton();
            this.mappingContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.PasteToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
            // 
            // mappingContextMenuStrip
            // 
            this.mappingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.mappingContextMenuStrip.Name = "mappingContextMenuStrip";
            resources.ApplyResources(this.mappingContextMenuStrip, "mappingContextMenuStrip");
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
            // 
            // filterAllButton
            // 
            resources.ApplyResources(this.filterAllButton, "filterAllButton");
            this.filterAllButton.FlatStyle = false;
            this.filterAllButton.Name = "filterAllButton";
            this.filterAllButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
            this.filterAllButton.ButtonClick += new System.EventHandler(this.FilterButton_ButtonClick);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.syrarioGroupColumn,
            this.syrarioPartsColumn,
            this.revitCategoryColumn,
            this.revitFamilyColumn,
            this.importColumn});
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
            this.dataGridView.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.DataGridView_ColumnDividerDoubleClick);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_ColumnHeaderMouseClick);
            this.dataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridView_KeyDown);
            // 
            // syrarioGroupColumn
            // 
            resources.ApplyResources(this.syrarioGroupColumn, "syrarioGroupColumn");
            this.syrarioGroupColumn.Name = "syrarioGroupColumn";
            this.syrarioGroupColumn.ReadOnly = true;
            this.syrarioGroupColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // syrarioPartsColumn
            // 
            resources.ApplyResources(this.syrarioPartsColumn, "syrarioPartsColumn");
            this.syrarioPartsColumn.Name = "syrarioPartsColumn";
            this.syrarioPartsColumn.ReadOnly = true;
            this.syrarioPartsColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // revitCategoryColumn
            // 
            resources.ApplyResources(this.revitCategoryColumn, "revitCategoryColumn");
            this.revitCategoryColumn.Name = "revitCategoryColumn";
            this.revitCategoryColumn.ReadOnly = true;
            this.revitCategoryColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // revitFamilyColumn
            // 
            resources.ApplyResources(this.revitFamilyColumn, "revitFamilyColumn");
            this.revitFamilyColumn.Name = "revitFamilyColumn";
            this.revitFamilyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // importColumn
            // 
            resources.ApplyResources(this.importColumn, "importColumn");
            this.importColumn.Name = "importColumn";
            this.importColumn.ReadOnly = true;
            this.importColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // filterPipeButton
            // 
            resources.ApplyResources(this.filterPipeButton, "filterPipeButton");
            this.filterPipeButton.FlatStyle = false;
            this.filterPipeButton.HelpTopic = null;
            this.filterPipeButton.Name = "filterPipeButton";
            this.filterPipeButton.TextHorizontalAlignment = SelveFen.Forms.SplitFlatButton.TextAlignment.Center;
            this.filterPipeButton.DropDownButtonClick += new System.EventHandler(this.FilterButton_DropDownButtonClick);
            this.filterPipeButton.ButtonClick += new System.EventHandler(this.FilterButton_ButtonClick);
            // 
            // filterDuctButton
            // 
            resources.ApplyResources(this.filterDuctButton, "filterDuctButton");
            this.filterDuctButton.FlatStyle = false;
            this.filterDuctButton.HelpTopic = null;
            this.filterDuctButton.Name = "filterDuctButton";
            this.filterDuctButton.TextHorizontalAlignment = SelveFen.Forms.SplitFlatButton.TextAlignment.Center;
            this.filterDuctButton.DropDownButtonClick += new System.EventHandler(this.FilterButton_DropDownButtonClick);
            this.filterDuctButton.ButtonClick += new System.EventHandler(this.FilterButton_ButtonClick);
            // 
            // ImportMappingPurposePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.filterPipeButton);
            this.Controls.Add(this.filterDuctButton);
            this.Controls.Add(this.filterAllButton);
            this.Controls.Add(this.dataGridView);
            this.Name = "ImportMappingPurposePanel";
            this.mappingContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
