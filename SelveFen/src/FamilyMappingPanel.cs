/*
 * Shows a family mapping as a two-level list in one grid: each row's Tag holds either a
 * CategoryItem header or a FamilyMapping.ItemOfMapping, and the item rows under a header run until
 * the next header, so row order is the only grouping. SetFamilyMapping fills the grid from a
 * FamilyMapping, either replacing its contents or merging with a prompt for each item that would
 * overwrite a row, and GetFamilyMapping walks the rows back into a new FamilyMapping. Add, edit
 * and delete buttons, their context-menu entries and double-click open FamilyMappingEditDialog or
 * remove rows, keeping each header together with its items. Custom cell painting draws the header
 * band, the expand box and all captions; mouse-down on the box toggles a group's visibility, and
 * the drag-move handlers keep moved items inside their own category. The document, categoryFilter
 * and familyElements fields are shared by painting, insertion order and the dialogs.
 */
using AMDotCAD.MathObject;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SelveFen
{
    /// <summary>
    /// ファミリマッピング設定パネルクラス
    /// </summary>
    public class FamilyMappingPanel : UserControl
    {
        /// <summary>
        /// カテゴリアイテムクラス
        /// </summary>
        public class CategoryItem
        {
            /// <summary>
            /// カテゴリID
            /// </summary>
            public int ID;

            /// <summary>
            /// 展開フラグ
            /// </summary>
            public bool Expend;
        }

        /// <summary>
        /// 行データの更新ボタン有効化イベント
        /// </summary>
        public event EventHandler UpdateButtonEnabled;

        /// <summary>
        /// カテゴリ絞り込み用リスト
        /// </summary>
        private List<int> categoryFilter = null;

        /// <summary>
        /// ファミリ要素
        /// </summary>
        private Dictionary<int, Family> familyElements = null;

        /// <summary>
        /// ドキュメント
        /// </summary>
        private Document document = null;

        /// <summary>
        /// 展開ボタン幅
        /// </summary>
        private int expendButtonWidth = 16;

        /// <summary>
        /// カテゴリ行アイテム情報を選択セルから取得したカテゴリ行アイテムのプロパティで返します。
        /// </summary>
        private CategoryItem SelectedCategory
        {
            // Returns the header for the first selected cell whose row is a header or has a header
            // somewhere above it. Item rows resolve to the nearest header above them. The result
            // is null when nothing is selected or no header precedes the selection.
            get
            {
                foreach (DataGridViewCell cell in familyDataGridView.SelectedCells)
                {
                    // With full-row selection every cell of the row is in SelectedCells, so only
                    // the row index matters here.
                    DataGridViewRow row = familyDataGridView.Rows[cell.RowIndex];

                    if (typeof(CategoryItem).IsInstanceOfType(row.Tag) == true)
                    {
                        return (CategoryItem)row.Tag;
                    }

                    CategoryItem categoryRowItem = null;
                    // Walks backward from the selected row towards row 0, and the null check at
                    // the top of the loop stops it after the first header is found. For example,
                    // selecting row 5 with headers at rows 0 and 3 checks rows 5, 4 and 3 and
                    // yields row 3's item.
                    for (int i = row.Index; i >= 0; i--)
                    {
                        if (categoryRowItem != null)
                        {
                            break;
                        }

                        DataGridViewRow row2 = familyDataGridView.Rows[i];

                        if (typeof(CategoryItem).IsInstanceOfType(row2.Tag) == true)
                        {
                            categoryRowItem = (CategoryItem)row2.Tag;
                        }
                    }

                    if (categoryRowItem != null)
                    {
                        return categoryRowItem;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 選択
        /// </summary>
        private DataGridViewRow SelectedRow
        {
            // The foreach only takes the first element of SelectedCells and returns its row. The
            // result is null when no cell is selected.
            get
            {
                foreach (DataGridViewCell cell in familyDataGridView.SelectedCells)
                {
                    DataGridViewRow row = familyDataGridView.Rows[cell.RowIndex];
                    return row;
                }

                return null;
            }
        }

        /// <summary>
        /// ファミリマッピング要素情報を選択セルから取得したファミリマッピングが設定された行アイテムのプロパティで返します。
        /// </summary>
        private FamilyMapping.ItemOfMapping SelectedItem
        {
            // Null both when nothing is selected and when the selected row is a category header,
            // which is how the edit controls tell item rows from headers.
            get
            {
                DataGridViewRow row = SelectedRow;
                if (row != null && typeof(FamilyMapping.ItemOfMapping).IsInstanceOfType(row.Tag) == true)
                {
                    return (FamilyMapping.ItemOfMapping)row.Tag;
                }

                return null;
            }
        }

        /// <summary>
        /// ファミリマッピング設定が行われた項目のリストを返します。
        /// </summary>
        private List<FamilyMapping.ItemOfMapping> Items
        {
            // Collects the mapping items of every row in display order, skipping headers but
            // including rows hidden in a collapsed group. The list is new on each call, but its
            // elements are the same objects stored in the row Tags.
            get
            {
                List<FamilyMapping.ItemOfMapping> items = new List<FamilyMapping.ItemOfMapping>();
                foreach (DataGridViewRow row in familyDataGridView.Rows)
                {
                    if (typeof(FamilyMapping.ItemOfMapping).IsInstanceOfType(row.Tag) == true)
                    {
                        items.Add(row.Tag as FamilyMapping.ItemOfMapping);
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// ファミリマッピング設定パネルの値をファミリマッピングデータに変換した値を返します。
        /// </summary>
        public FamilyMapping GetFamilyMapping()
        {
            // Feeds the item rows to AddMappingItem in grid order, so any order set by dragging
            // rows is the order AddMappingItem receives. Header rows carry no data and are
            // skipped; the row Tag objects themselves are passed in, not copies.
            FamilyMapping familyMapping = new FamilyMapping();
            foreach (DataGridViewRow row in familyDataGridView.Rows)
            {
                if (typeof(FamilyMapping.ItemOfMapping).IsInstanceOfType(row.Tag) == true)
                {
                    familyMapping.AddMappingItem(row.Tag as FamilyMapping.ItemOfMapping);
                }
            }

            return familyMapping;
        }

        /// <summary>
        /// ファミリマッピングデータをパネルの値に変換して設定します。
        /// </summary>
        public void SetFamilyMapping(FamilyMapping familyMapping, bool addition)
        {
            // With addition false the grid is cleared and rebuilt below. With addition true the
            // new items are merged into the existing rows and the method returns early, never
            // reaching the rebuild loop.
            if (addition == false)
            {
                familyDataGridView.Rows.Clear();
            }
            else
            {
                // Items that match an existing row are held back in this map so the user can be
                // asked about each one after all non-conflicting items are inserted.
                // Non-conflicting items are inserted at once as clones at the end of their
                // category group.
                Dictionary<FamilyMapping.ItemOfMapping, DataGridViewRow> overrideItems = new Dictionary<FamilyMapping.ItemOfMapping, DataGridViewRow>();
                foreach (int categoryID in familyMapping.Keys)
                {
                    foreach (string familyName in familyMapping[categoryID].Keys)
                    {
                        foreach (string typeName in familyMapping[categoryID][familyName].Keys)
                        {
                            foreach (FamilyMapping.ItemOfMapping mitem in familyMapping[categoryID][familyName][typeName])
                            {
                                DataGridViewRow orow = GetMappingItemOverrideRow(mitem);
                                if (orow != null)
                                {
                                    overrideItems[mitem] = orow;
                                }
                                else
                                {
                                    AddMappingItemToDataGridView(mitem.Clone());
                                }
                            }
                        }
                    }
                }

                // allResult stays None until the user ticks the dialog's same-processing option;
                // from then on that answer is reused for every remaining conflict without showing
                // the dialog. restCount starts at -1, so RestCount is Count-1 for the first
                // conflict and drops by one each pass: with 3 conflicts the dialog shows 2, 1, 0.
                DialogResult allResult = DialogResult.None;
                int restCount = -1;
                foreach (var mitem in overrideItems.Keys)
                {
                    DataGridViewRow orow = overrideItems[mitem];

                    DialogResult result;
                    if (allResult == DialogResult.None)
                    {
                        // The category ID is cast straight to BuiltInCategory to look up its
                        // display name. When the lookup gives null, the localized placeholder text
                        // is shown instead.
                        BuiltInCategory builtInCategory = (BuiltInCategory)mitem.CategoryID;
                        Category category = document.Settings.Categories.get_Item(builtInCategory);

                        FamilyMappingImportInformationDialog form = new FamilyMappingImportInformationDialog();
                        form.CategoryName = (category != null) ? category.Name : SelveFen.LanguageText.FamilyMappingPanel.CategoryName01;
                        form.FamilyName = mitem.FamilyName;
                        form.TypeName = mitem.TypeName;
                        form.RestCount = overrideItems.Count + restCount;
                        // The sweep type is shown only for stick items in the structural framing
                        // category; every other item displays PrimitiveTypes.None.
                        if (typeof(FamilyMapping.ItemOfStick).IsInstanceOfType(mitem) == true && mitem.CategoryID == (int)BuiltInCategory.OST_StructuralFraming)
                        {
                            form.SweepType = ((FamilyMapping.ItemOfStick)mitem).SweepType;
                        }
                        else
                        {
                            form.SweepType = PrimitiveTypes.None;
                        }

                        result = form.ShowDialog();
                        // The apply-to-rest choice is read after the dialog closes, and whichever
                        // button was pressed is the result stored for the remaining items.
                        if (form.SameProcessAfter == true)
                        {
                            allResult = result;
                        }
                    }
                    else
                    {
                        result = allResult;
                    }

                    // Only Yes overwrites; any other result, including a remembered one, keeps the
                    // existing row's item. An overwritten item keeps its row, so its position in
                    // the grid does not change.
                    if (result == DialogResult.Yes)
                    {
                        orow.Tag = mitem.Clone();
                    }

                    restCount--;
                }

                // Raised once after all conflicts are handled; each insertion done through
                // AddMappingItemToDataGridView has already raised it too.
                UpdateButtonEnabled?.Invoke(this, null);
                return;
            }

            // The rebuild follows categoryFilter order, not the mapping's key order, so categories
            // not in the filter are dropped. Each header is immediately followed by its items, and
            // every group starts expanded.
            foreach (var categoryID in categoryFilter)
            {
                if (familyMapping.ContainsKey(categoryID) == false)
                {
                    continue;
                }

                // Rows.Add returns the index of the new row, which is then used to fetch the row
                // and tag it as the header.
                DataGridViewRow categoryRow = familyDataGridView.Rows[familyDataGridView.Rows.Add()];
                CategoryItem citem = new CategoryItem();
                citem.ID = categoryID;
                citem.Expend = true;
                categoryRow.Tag = citem;

                foreach (string familyName in familyMapping[categoryID].Keys)
                {
                    foreach (string typeName in familyMapping[categoryID][familyName].Keys)
                    {
                        foreach (FamilyMapping.ItemOfMapping mitem in familyMapping[categoryID][familyName][typeName])
                        {
                            // Item rows are appended right after their header, which works because
                            // all of a category's items are added before the next header row.
                            int index = familyDataGridView.Rows.Add();
                            familyDataGridView.Rows[index].Tag = mitem.Clone();
                        }
                    }
                }
            }

            // After a rebuild, row 0 is always a header whenever any row exists. The selection
            // handler is then called directly so the edit and delete controls match the new
            // content.
            if (familyDataGridView.RowCount != 0)
            {
                familyDataGridView.Rows[0].Selected = true;
            }

            FamilyDataGridView_SelectionChanged(this, null);
            UpdateButtonEnabled?.Invoke(this, null);
        }

        /// <summary>
        /// ファミリマッピングデータアイテムの上書き対象となる行を取得します。
        /// </summary>
        private DataGridViewRow GetMappingItemOverrideRow(FamilyMapping.ItemOfMapping item)
        {
            // A row matches when its item has the same runtime type, category ID, family name and
            // type name. For stick items the sweep type must also match, so items that differ only
            // in sweep type keep separate rows. Returns the first match in grid order, or null.
            foreach (DataGridViewRow row in familyDataGridView.Rows)
            {
                if (row.Tag is FamilyMapping.ItemOfMapping mitem &&
                    mitem.GetType() == item.GetType() &&
                    mitem.CategoryID == item.CategoryID &&
                    mitem.FamilyName == item.FamilyName &&
                    mitem.TypeName == item.TypeName)
                {
                    // Casting item is valid here because the check above already required both
                    // items to have the same runtime type.
                    if (typeof(FamilyMapping.ItemOfStick).IsInstanceOfType(mitem) == true &&
                        ((FamilyMapping.ItemOfStick)mitem).SweepType != ((FamilyMapping.ItemOfStick)item).SweepType)
                    {
                        continue;
                    }

                    return row;
                }
            }

            return null;
        }

        /// <summary>
        /// ファミリマッピングデータアイテムのデータグリッドを追加します。
        /// </summary>
        private DataGridViewRow AddMappingItemToDataGridView(FamilyMapping.ItemOfMapping item, ref bool newCategory)
        {
            // Finds the end of the item's category group, which is the index of the next header
            // after the category's own header. For example, header A at 0 with items at 1 and 2
            // and header B at 3 gives index 3, so the item lands after row 2.
            newCategory = false;

            int index = -1;
            for (int i = 0; i < familyDataGridView.RowCount; i++)
            {
                if (index != -1)
                {
                    break;
                }

                if (familyDataGridView.Rows[i].Tag is CategoryItem categoryItem &&
                    categoryItem.ID == item.CategoryID)
                {
                    for (int j = i + 1; j < familyDataGridView.RowCount; j++)
                    {
                        if (index != -1)
                        {
                            break;
                        }

                        if (typeof(CategoryItem).IsInstanceOfType(familyDataGridView.Rows[j].Tag) == true)
                        {
                            index = j;
                        }
                    }

                    if (index != -1)
                    {
                        break;
                    }

                    // No later header was found, so the group runs to the end of the grid and the
                    // item is appended there.
                    index = familyDataGridView.RowCount;
                }
            }

            // When no header exists for this category, a new one goes before the first existing
            // header that sits later in categoryFilter, keeping the groups in filter order. If
            // there is no such header, it is appended at the end. Either way, the item row follows
            // the new header directly.
            if (index == -1)
            {
                int filterIndex = categoryFilter.IndexOf(item.CategoryID);

                int categoryIndex = -1;
                for (int i = 0; i < familyDataGridView.RowCount; i++)
                {
                    if (index != -1)
                    {
                        break;
                    }

                    if (familyDataGridView.Rows[i].Tag is CategoryItem categoryItem &&
                        categoryFilter.IndexOf(categoryItem.ID) > filterIndex)
                    {
                        categoryIndex = i;
                        // Inserting the empty header row at i pushes that later group down by one.
                        // Index i+1 is therefore the slot immediately after the new header.
                        familyDataGridView.Rows.Insert(i, 1);
                        index = i + 1;
                    }
                }

                if (index == -1)
                {
                    // The header is appended at the end. The item index then equals RowCount, so
                    // the Insert below acts as an append.
                    categoryIndex = familyDataGridView.Rows.Add();
                    index = categoryIndex + 1;
                }

                CategoryItem citem = new CategoryItem();
                citem.ID = item.CategoryID;
                citem.Expend = true;
                familyDataGridView.Rows[categoryIndex].Tag = citem;
                newCategory = true;
            }

            // The row is inserted empty and tagged afterwards; the item object passed in, not a
            // copy, becomes its Tag.
            familyDataGridView.Rows.Insert(index, 1);
            DataGridViewRow itemRow = familyDataGridView.Rows[index];

            itemRow.Tag = item;
            UpdateButtonEnabled?.Invoke(this, null);
            return itemRow;
        }

        /// <summary>
        /// Overload for callers that do not need to know whether a new header row was created.
        /// </summary>
        private DataGridViewRow AddMappingItemToDataGridView(FamilyMapping.ItemOfMapping item)
        {
            bool newCategory = false;
            return AddMappingItemToDataGridView(item, ref newCategory);
        }

        /// <summary>
        /// カテゴリ名のペイント処理
        /// </summary>
        private void FamilyDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Takes over painting of column 0 (expand box and name) and column 1 (entity-type
            // caption) for rows whose Tag is a header or an item. Any other cell, including the
            // column header cells at index -1, keeps default painting because e.Handled stays
            // false.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.RowIndex < familyDataGridView.RowCount)
            {
                // At most one of these casts succeeds. A row with any other Tag leaves both null
                // and is painted normally.
                CategoryItem categoryRow = familyDataGridView.Rows[e.RowIndex].Tag as CategoryItem;
                FamilyMapping.ItemOfMapping mapRow = familyDataGridView.Rows[e.RowIndex].Tag as FamilyMapping.ItemOfMapping;

                Rectangle cellBounds = e.CellBounds;
                bool selected = ((e.State & DataGridViewElementStates.Selected) != 0);
                int columnIndex = e.ColumnIndex;
                if (columnIndex != 0)
                {
                    if (columnIndex == 1)
                    {
                        // An unselected header cell gets an AliceBlue fill with only the border
                        // painted over it, which sets headers apart from item rows. Selected
                        // headers use the normal selection background, and column 1 of a header
                        // shows no text.
                        if (categoryRow != null)
                        {
                            if (selected == true)
                            {
                                e.PaintBackground(cellBounds, selected);
                            }
                            else
                            {
                                Color cellBackColor = Color.AliceBlue;
                                ControlPaint.FillRectangle(e.Graphics, cellBounds, cellBackColor);
                                e.Paint(cellBounds, DataGridViewPaintParts.Border);
                            }

                            e.Handled = true;
                        }
                        else if (mapRow != null)
                        {
                            e.PaintBackground(cellBounds, selected);
                            if (selected == true)
                            {
                                Color foreBrush = e.CellStyle.SelectionForeColor;
                                // Column 1 shows the caption that ExportSettings.FamilyMapping
                                // returns for the item's entity type name. The text uses the
                                // selection or normal foreground color to match the row state.
                                ControlPaint.DrawTextItem(e.Graphics,
                                    ExportSettings.FamilyMapping.get_EntityTypeCaption(mapRow.EntityTypeName),
                                    e.CellStyle.Font,
                                    cellBounds,
                                    foreBrush);
                            }
                            else
                            {
                                Color foreBrush = e.CellStyle.ForeColor;
                                ControlPaint.DrawTextItem(e.Graphics,
                                    ExportSettings.FamilyMapping.get_EntityTypeCaption(mapRow.EntityTypeName),
                                    e.CellStyle.Font,
                                    cellBounds,
                                    foreBrush);
                            }
                            e.Handled = true;
                        }
                    }
                }
                else
                {
                    // Column 0 of a header row draws the same background as column 1, then the
                    // expand box and the category name.
                    if (categoryRow != null)
                    {
                        if (selected == true)
                        {
                            e.PaintBackground(cellBounds, selected);
                        }
                        else
                        {
                            Color cellBackColor = Color.AliceBlue;
                            ControlPaint.FillRectangle(e.Graphics, cellBounds, cellBackColor);
                            e.Paint(cellBounds, DataGridViewPaintParts.Border);
                        }

                        // Offsets the box inside the expendButtonWidth strip. With the width of 16
                        // and the row template height of 21, xh is (16-10)/2 = 3 and yh is
                        // (21-11)/2 = 5.
                        int xh = (expendButtonWidth - 10) / 2;
                        int yh = (cellBounds.Height - 11) / 2;
                        int x = cellBounds.X + xh;
                        int y = cellBounds.Y + yh;

                        // A minus box is drawn while the group is expanded and a plus box while it
                        // is collapsed; CellMouseDown flips the same Expend flag.
                        if (categoryRow.Expend == true)
                        {
                            Color backBrush = e.CellStyle.BackColor;
                            Color foreBrush = e.CellStyle.ForeColor;
                            ControlPaint.DrawMinusBoxIcon(e.Graphics, foreBrush, backBrush, x, y);
                        }
                        else
                        {
                            Color backBrush = e.CellStyle.BackColor;
                            Color foreBrush = e.CellStyle.ForeColor;
                            ControlPaint.DrawPlusBoxIcon(e.Graphics, foreBrush, backBrush, x, y);
                        }

                        // The text starts after the box strip, and item rows shift by the same
                        // width so their names line up under the header text.
                        cellBounds.X += expendButtonWidth;

                        // Starts with the localized placeholder and switches to the Revit category
                        // name only when the ID is not INVALID and the lookup finds a category.
                        string name = SelveFen.LanguageText.FamilyMappingPanel.CategoryName01;
                        BuiltInCategory builtInCategory = (BuiltInCategory)categoryRow.ID;
                        if (builtInCategory != BuiltInCategory.INVALID)
                        {
                            Category category = document.Settings.Categories.get_Item(builtInCategory);
                            if (category != null)
                            {
                                name = category.Name;
                            }
                        }

                        if (selected == true)
                        {
                            Color foreBrush = e.CellStyle.SelectionForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, name, e.CellStyle.Font, cellBounds, foreBrush);
                        }
                        else
                        {
                            Color foreBrush = e.CellStyle.ForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, name, e.CellStyle.Font, cellBounds, foreBrush);
                        }

                        e.Handled = true;
                    }
                    else if (mapRow != null)
                    {
                        // Item rows paint the standard background first and then draw their label
                        // text on top of it.
                        e.PaintBackground(cellBounds, selected);

                        // The label is the family name, then the type name in brackets unless it
                        // is the literal "<default>", then a localized suffix for arc-swept stick
                        // items. For example, family F with type T shows "F [T]".
                        string name = mapRow.FamilyName;
                        if (mapRow.TypeName != "<default>")
                        {
                            name += " [" + mapRow.TypeName + "]";
                        }

                        if (typeof(FamilyMapping.ItemOfStick).IsInstanceOfType(mapRow) == true &&
                            ((FamilyMapping.ItemOfStick)mapRow).SweepType == PrimitiveTypes.Arc)
                        {
                            name += " " + SelveFen.LanguageText.FamilyMappingPanel.SweepTypeName01;
                        }

                        cellBounds.X += expendButtonWidth;
                        if (selected == true)
                        {
                            Color foreBrush = e.CellStyle.SelectionForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, name, e.CellStyle.Font, cellBounds, foreBrush);
                        }
                        else
                        {
                            Color foreBrush = e.CellStyle.ForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, name, e.CellStyle.Font, cellBounds, foreBrush);
                        }

                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// セルのダブルクリックで編集ダイアログを開きます。
        /// </summary>
        private void FamilyDataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Delegates to EditButton_Click, which returns at once when the selected row is a
            // header, so double-clicking a header opens no dialog.
            EditButton_Click(this, null);
        }

        #region 追加、編集ダイアログのデータ取得

        /// <summary>
        /// 編集ダイアログでOKが押下された時にマッピングデータを取得します。
        /// </summary>
        private void FamilyMappingEditDialog_UpdateItem(object sender, EventArgs e)
        {
            // Performs the same update as the OK branch of EditButton_Click, with the dialog
            // arriving as sender. Its SelectedItem replaces the selected row's Tag, and only that
            // row is repainted.
            FamilyMappingEditDialog dialog = (FamilyMappingEditDialog)sender;

            DataGridViewRow item = SelectedRow;
            FamilyMapping.ItemOfMapping select = dialog.SelectedItem;
            if (item != null && select != null)
            {
                item.Tag = select;
                familyDataGridView.InvalidateRow(item.Index);
                UpdateButtonEnabled?.Invoke(this, null);
            }
        }


        /// <summary>
        /// 追加ボタン押下でマッピングデータ編集ダイアログを開きます。
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            // Opened with false where the edit path passes true. The items already in the grid are
            // also handed to the dialog through SetUsingFamilyNames.
            FamilyMappingEditDialog dialog = new FamilyMappingEditDialog(document, categoryFilter, false);
            dialog.SetFamilyElements(familyElements);
            dialog.SetUsingFamilyNames(Items);

            DataGridViewRow selectedRow = SelectedRow;

            FamilyMapping.ItemOfMapping selectedItem = SelectedItem;
            // When an item row is selected, its item seeds the dialog. Otherwise a blank item is
            // used, preset to the selected header's category when a header is selected, so adding
            // from a header defaults to that category.
            if (selectedItem == null)
            {
                selectedItem = new FamilyMapping.ItemOfMapping();

                if (selectedRow != null && typeof(CategoryItem).IsInstanceOfType(selectedRow.Tag) == true)
                {
                    selectedItem.SetCategoryID(((CategoryItem)selectedRow.Tag).ID);
                }
            }
            dialog.SelectedItem = selectedItem;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The item read back from the dialog after OK is what gets stored in the grid.
                FamilyMapping.ItemOfMapping addItem = dialog.SelectedItem;

                bool newCategory = false;
                DataGridViewRow addedRow;
                // When the dialog reports an override, the existing matching row takes the new
                // item in place and no row is added. Otherwise the item is inserted at the end of
                // its category group, creating a header when needed.
                if (dialog.CreateOverride == true)
                {
                    addedRow = GetMappingItemOverrideRow(addItem);
                    addedRow.Tag = addItem;
                }
                else
                {
                    addedRow = AddMappingItemToDataGridView(addItem, ref newCategory);
                }

                // The new row is hidden when the selected header is collapsed and was not just
                // created. In every other case it becomes the single selection and the current
                // cell.
                if (newCategory == false && selectedRow != null && typeof(CategoryItem).IsInstanceOfType(selectedRow.Tag) == true &&
                    ((CategoryItem)selectedRow.Tag).Expend == false)
                {
                    addedRow.Visible = false;
                }
                else
                {
                    familyDataGridView.ClearSelection();
                    addedRow.Selected = true;
                    familyDataGridView.CurrentCell = addedRow.Cells[0];
                }

                // The whole grid is repainted, since rows may have been inserted and a header
                // added above other groups.
                familyDataGridView.Invalidate();
                deleteButton.Enabled = true;
            }
        }

        /// <summary>
        /// 編集ボタン押下でマッピングデータ編集ダイアログを開きます。
        /// </summary>
        private void EditButton_Click(object sender, EventArgs e)
        {
            // Null for headers and for an empty selection, so the dialog opens only for item rows.
            FamilyMapping.ItemOfMapping selectedItem = SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            FamilyMappingEditDialog dialog = new FamilyMappingEditDialog(document, categoryFilter, true);
            dialog.SetFamilyElements(familyElements);
            dialog.SelectedItem = selectedItem;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The selection is read again after the modal dialog returns. The dialog's
                // SelectedItem replaces the row's Tag rather than changing the old item, and only
                // that row is repainted.
                DataGridViewRow item = SelectedRow;
                FamilyMapping.ItemOfMapping select = dialog.SelectedItem;
                if (item != null && select != null)
                {
                    item.Tag = select;
                    familyDataGridView.InvalidateRow(item.Index);
                    UpdateButtonEnabled?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// 削除ボタン押下でマッピングデータ行データを削除します。
        /// </summary>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            DataGridViewRow row = SelectedRow;
            if (row == null)
            {
                return;
            }

            // Deleting a header asks for confirmation, with No as the default button. On Yes,
            // every row up to the next header is removed first, then the header itself.
            if (typeof(CategoryItem).IsInstanceOfType(row.Tag) == true)
            {
                if (MessageBox.Show(SelveFen.LanguageText.FamilyMappingPanel.InformationMessage01,
                    SelveFen.LanguageText.FamilyMappingPanel.InformationText01,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // Each RemoveAt shifts the following rows up, so itemIndex stays fixed while
                    // the loop runs until the next header or the grid end. The header's own index
                    // is unaffected because every removed row lay below it.
                    int itemIndex = row.Index + 1;
                    if (itemIndex < familyDataGridView.RowCount)
                    {
                        while (typeof(CategoryItem).IsInstanceOfType(familyDataGridView.Rows[itemIndex].Tag) == false)
                        {
                            familyDataGridView.Rows.RemoveAt(itemIndex);

                            if (itemIndex >= familyDataGridView.RowCount)
                            {
                                break;
                            }
                        }
                    }

                    // Deleting a header raises UpdateButtonEnabled but does not set a new
                    // selection or the delete button state.
                    familyDataGridView.Rows.RemoveAt(row.Index);
                    UpdateButtonEnabled?.Invoke(this, null);
                }
            }
            else if (typeof(FamilyMapping.ItemOfMapping).IsInstanceOfType(row.Tag) == true)
            {
                // Removing an item also removes its header when it was the group's only item, that
                // is when the row above is a header and the row below is a header or the grid end.
                // For example, with a header at 4, an item at 5 and a header at 6, rows 5 and 4
                // are removed.
                int index = row.Index;
                bool rcflag = false;
                if (typeof(CategoryItem).IsInstanceOfType(familyDataGridView.Rows[index - 1].Tag) == true)
                {
                    int nextIndex = index + 1;
                    if (nextIndex == familyDataGridView.RowCount || typeof(CategoryItem).IsInstanceOfType(familyDataGridView.Rows[nextIndex].Tag) == true)
                    {
                        rcflag = true;
                    }
                }

                // selectIndex marks where the next selection is looked for: the slot the removed
                // item held, or the removed header's slot when the whole group vanished.
                int selectIndex = index;
                // The item row is removed before its header so that index-1 still points at the
                // header.
                familyDataGridView.Rows.RemoveAt(index);
                if (rcflag == true)
                {
                    selectIndex = index - 1;
                    familyDataGridView.Rows.RemoveAt(index - 1);
                }

                familyDataGridView.ClearSelection();

                if (selectIndex >= 0)
                {
                    if (selectIndex < familyDataGridView.RowCount)
                    {
                        // When the slot now holds a header, the removed item was the last in its
                        // group or the whole group went. Selection then moves to the nearest
                        // visible row above, skipping rows hidden in collapsed groups; at the top
                        // of the grid the header itself is selected.
                        if (typeof(CategoryItem).IsInstanceOfType(familyDataGridView.Rows[selectIndex].Tag) == true)
                        {
                            int forwardIndex = selectIndex - 1;
                            if (forwardIndex >= 0)
                            {
                                int searchIndex = forwardIndex;
                                while (familyDataGridView.Rows[searchIndex].Visible == false)
                                {
                                    searchIndex--;
                                    if (searchIndex < 0)
                                    {
                                        break;
                                    }
                                }

                                if (searchIndex >= 0)
                                {
                                    familyDataGridView.Rows[searchIndex].Selected = true;
                                }
                            }
                            else
                            {
                                familyDataGridView.Rows[selectIndex].Selected = true;
                            }
                        }
                        else
                        {
                            // The next item of the same group has moved up into the freed slot, so
                            // it becomes the selection.
                            familyDataGridView.Rows[selectIndex].Selected = true;
                        }
                    }
                    else
                    {
                        // The freed slot lies past the end of the grid, so the nearest visible row
                        // above is selected; nothing is selected when every row above is hidden or
                        // no rows remain.
                        int backwardIndex = selectIndex - 1;
                        if (backwardIndex >= 0)
                        {
                            int searchIndex = backwardIndex;
                            while (familyDataGridView.Rows[searchIndex].Visible == false)
                            {
                                searchIndex--;
                                if (searchIndex < 0)
                                {
                                    break;
                                }
                            }

                            if (searchIndex >= 0)
                            {
                                familyDataGridView.Rows[searchIndex].Selected = true;
                            }
                        }
                    }
                }

                // Delete stays enabled only while some row is still selected after the removal.
                deleteButton.Enabled = (SelectedRow != null) ? true : false;
                UpdateButtonEnabled?.Invoke(this, null);
            }
        }
        #endregion

        /// <summary>
        /// 追加メニューアイテム押下時の処理
        /// </summary>
        private void AddToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The context menu entries reuse the button handlers, so both paths share the same
            // checks and behavior.
            AddButton_Click(this, null);
        }

        /// <summary>
        /// 更新メニューアイテム押下時の処理
        /// </summary>
        private void EditToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditButton_Click(this, null);
        }

        /// <summary>
        /// 削除メニューアイテム押下時の処理
        /// </summary>
        private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteButton_Click(this, null);
        }

        /// <summary>
        /// 選択が変わったときの処理
        /// </summary>
        private void FamilyDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Edit needs an item row, while delete accepts any selected row, including a header.
            bool enabled = (SelectedItem != null) ? true : false;
            editButton.Enabled = enabled;
            editToolStripMenuItem.Enabled = enabled;

            enabled = (SelectedRow != null) ? true : false;
            deleteButton.Enabled = enabled;
            deleteToolStripMenuItem.Enabled = enabled;
        }

        /// <summary>
        /// マウスダウン押下の処理
        /// </summary>
        private void FamilyDataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only a press on a header row, in column 0 and within its first expendButtonWidth
            // pixels, toggles the group. e.Location is relative to the cell, so this is the strip
            // where the box is painted.
            if (e.RowIndex >= 0)
            {
                if (e.ColumnIndex == 0)
                {
                    if (familyDataGridView.Rows[e.RowIndex].Tag is CategoryItem citem)
                    {
                        var mp = e.Location;
                        if (mp.X < expendButtonWidth)
                        {
                            int itemIndex = e.RowIndex + 1;
                            if (itemIndex < familyDataGridView.RowCount)
                            {
                                while (typeof(CategoryItem).IsInstanceOfType(familyDataGridView.Rows[itemIndex].Tag) == false)
                                {
                                    // Each item row up to the next header is set to the opposite
                                    // of the current flag before the flag flips: an expanded group
                                    // hides its rows and a collapsed group shows them.
                                    familyDataGridView.Rows[itemIndex].Visible = !citem.Expend;
                                    itemIndex++;
                                    if (itemIndex >= familyDataGridView.RowCount)
                                    {
                                        break;
                                    }
                                }
                            }

                            // The flag changes only after the rows are updated, and the next paint
                            // draws the matching plus or minus box.
                            citem.Expend = !citem.Expend;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ＆ドロップによる行移動が開始された時に、カテゴリ行は動かさないようにします。
        /// </summary>
        private void FamilyDataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
        {
            // Cancels the whole drag when any dragged row is a header, so headers never move and
            // grouping by position is kept.
            for (int i = 0; i < e.RowIndexes.Length; i++)
            {
                if (typeof(CategoryItem).IsInstanceOfType(familyDataGridView.Rows[e.RowIndexes[i]].Tag))
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        /// <summary>
        /// ドラッグ＆ドロップによる行移動が実施された時に、移動先を同じカテゴリの範囲内に制限します。
        /// </summary>
        private void FamilyDataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            if (e.RowIndexes.Length != 0)
            {
                // Only the first dragged row's category sets the limits. The allowed target range
                // starts right after that category's header and ends at the next header's index or
                // at RowCount, and TargetRowIndex is clamped into it. For example, a header at 2,
                // items at 3 to 5 and a header at 6 give the range 3 to 6.
                int minIndex = e.RowIndexes[0];

                FamilyMapping.ItemOfMapping mapRow = familyDataGridView.Rows[minIndex].Tag as FamilyMapping.ItemOfMapping;
                if (mapRow != null)
                {
                    int minRange = -1;
                    int maxRange = -1;
                    for (int i = 0; i < familyDataGridView.RowCount; i++)
                    {
                        if (typeof(CategoryItem).IsInstanceOfType(familyDataGridView.Rows[i].Tag))
                        {
                            CategoryItem citem = (CategoryItem)familyDataGridView.Rows[i].Tag;
                            if (minRange == -1)
                            {
                                if (citem.ID == mapRow.CategoryID)
                                {
                                    minRange = i + 1;
                                }
                            }
                            else
                            {
                                maxRange = i;
                                break;
                            }
                        }
                    }

                    // The category is the last group, so the range extends to the end of the grid.
                    if (maxRange == -1)
                    {
                        maxRange = familyDataGridView.RowCount;
                    }

                    // A target above the group is moved to its first item slot, and a target below
                    // it to the slot at the next header.
                    if (e.TargetRowIndex < minRange)
                    {
                        e.TargetRowIndex = minRange;
                    }
                    else if (e.TargetRowIndex > maxRange)
                    {
                        e.TargetRowIndex = maxRange;
                    }
                }
            }
        }

        #region リソース管理
        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // The designer components are released only when called with disposing true; the
            // finally block makes sure the base class still runs if that release throws.
            if (disposing)
            {
                try
                {
                    DisposeWork();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// コンポーネントを破棄します。
        /// </summary>
        private void DisposeWork()
        {
            // components holds the context menu strip, which InitializeComponent creates with this
            // container.
            if (components != null)
            {
                components.Dispose();
            }
        }
        #endregion

        #region コンポーネント デザイナーで生成されたコード

        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button deleteButton;
        /// <summary>
        /// The panel reads its mapping data from these rows and their Tags; this grid type also
        /// raises the RowsMoveStart and RowsMove events handled above.
        /// </summary>
        private DataGridView familyDataGridView;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        /// <summary>
        /// Both columns are read-only and no cell value is set here. Everything shown is painted
        /// from the row Tag: familyColumn holds the name and expand box, and replaceColumn holds
        /// the entity-type caption.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn familyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn replaceColumn;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Texts and layout come from the resource file. The grid uses single full-row selection,
        /// programmatic editing only and drag-drop row moves, blocks user-added and user-deleted
        /// rows, and is wired to the paint, mouse, selection and move handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FamilyMappingPanel));
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.familyDataGridView = new DataGridView();
            this.familyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.replaceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.familyDataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // familyDataGridView
            // 
            resources.ApplyResources(this.familyDataGridView, "familyDataGridView");
            this.familyDataGridView.AllowDrop = true;
            this.familyDataGridView.AllowUserToAddRows = false;
            this.familyDataGridView.AllowUserToDeleteRows = false;
            this.familyDataGridView.AllowUserToResizeRows = false;
            this.familyDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.familyDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.familyDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.familyColumn,
            this.replaceColumn});
            this.familyDataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.familyDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.familyDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.familyDataGridView.IntervalScrollByDragDrop = 100;
            this.familyDataGridView.MultiSelect = false;
            this.familyDataGridView.Name = "familyDataGridView";
            this.familyDataGridView.RowHeadersVisible = false;
            this.familyDataGridView.RowsDownButton = null;
            this.familyDataGridView.RowsUpButton = null;
            this.familyDataGridView.RowTemplate.Height = 21;
            this.familyDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.familyDataGridView.RowsMoveStart += new DataGridViewRowsMoveStartEventHandler(this.FamilyDataGridView_RowsMoveStart);
            this.familyDataGridView.RowsMove += new DataGridViewRowsMoveEventHandler(this.FamilyDataGridView_RowsMove);
            this.familyDataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.FamilyDataGridView_CellMouseDoubleClick);
            this.familyDataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.FamilyDataGridView_CellMouseDown);
            this.familyDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.FamilyDataGridView_CellPainting);
            this.familyDataGridView.SelectionChanged += new System.EventHandler(this.FamilyDataGridView_SelectionChanged);
            // 
            // familyColumn
            // 
            this.familyColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.familyColumn, "familyColumn");
            this.familyColumn.Name = "familyColumn";
            this.familyColumn.ReadOnly = true;
            this.familyColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.familyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // replaceColumn
            // 
            this.replaceColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.replaceColumn, "replaceColumn");
            this.replaceColumn.Name = "replaceColumn";
            this.replaceColumn.ReadOnly = true;
            this.replaceColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.replaceColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // contextMenuStrip
            // 
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            // 
            // addToolStripMenuItem
            // 
            resources.ApplyResources(this.addToolStripMenuItem, "addToolStripMenuItem");
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.AddToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.EditToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // FamilyMappingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.familyDataGridView);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.addButton);
            this.Name = "FamilyMappingPanel";
            ((System.ComponentModel.ISupportInitialize)(this.familyDataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
