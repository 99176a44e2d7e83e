/*
 * Shows export family mappings in a grid grouped by category, and lets the user add, edit, delete,
 * collapse and reorder them. Each grid row stores its data only in Tag: a CategoryItem for a
 * header row or an ExportFamilyMapping.Item for a mapping row. GetFamilyMapping rebuilds the
 * result from those Tags. Every item row sits under the header of its category, up to the next
 * header. Insertion, deletion, collapsing and drag-moving all depend on that layout. The
 * constructor gathers the Revit families of the filtered categories for the edit dialogs, and
 * UpdateButtonEnabled is raised after most changes to the rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using DotCAD.Math;
using SelveFen;
using SelveFen.Forms;
using ControlPaint = SelveFen.Forms.ControlPaint;

namespace SelveFen.UI.Export
{
  /// <summary>
  /// エクスポート設定ファミリマッピングタブページの表示を行うコントロールです。
  /// </summary>
  public class ExportFamilyMappingPanel : UserControl
  {
    /// <summary>
    /// 対象カテゴリ
    /// </summary>
    private List<int> categoryFilter;

    /// <summary>
    /// ファミリ要素
    /// </summary>
    private Dictionary<int, Family> familyElements;

    /// <summary>
    /// Document
    /// </summary>
    private Document document;

    /// <summary>
    /// 展開ボタンの幅
    /// </summary>
    private int expendButtonWidth;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="document">Document</param>
    public ExportFamilyMappingPanel(Document document)
    {
      // Must run first, because replaceColumn and the other designer controls are created here and
      // used just below.
      InitializeComponent();

      SelveFen.Forms.LanguageText.SetupDefaultFont(this);

      this.document = document;

      // The base widths are multiplied by the default auto-scale width factor and passed through
      // Calc.Round with 0 digits before the int cast; with a factor of 1.5 the button strip
      // becomes 30 pixels and the column 262 or 263.
      this.expendButtonWidth = (int)Calc.Round(20 * FormAttribute.DefaultAutoScaleFactor.Width, 0);
      this.replaceColumn.Width = (int)Calc.Round(175 * FormAttribute.DefaultAutoScaleFactor.Width, 0);

      // The order of these entries is the display order of category headers in the grid.
      this.categoryFilter = new List<int>();
      this.categoryFilter.Add((int)BuiltInCategory.OST_StructuralFraming);
      this.categoryFilter.Add((int)BuiltInCategory.OST_Columns);
      this.categoryFilter.Add((int)BuiltInCategory.OST_StructuralColumns);
      this.categoryFilter.Add((int)BuiltInCategory.OST_StructuralFoundation);
      this.categoryFilter.Add((int)BuiltInCategory.OST_Doors);
      this.categoryFilter.Add((int)BuiltInCategory.OST_Windows);
      this.categoryFilter.Add((int)BuiltInCategory.OST_DuctTerminal);
      this.categoryFilter.Add((int)BuiltInCategory.OST_MechanicalEquipment);
      this.categoryFilter.Add((int)BuiltInCategory.OST_PlumbingFixtures);
      this.categoryFilter.Add((int)BuiltInCategory.OST_Sprinklers);
      this.categoryFilter.Add((int)BuiltInCategory.OST_ElectricalEquipment);
      this.categoryFilter.Add((int)BuiltInCategory.OST_ElectricalFixtures);
      this.categoryFilter.Add((int)BuiltInCategory.OST_CommunicationDevices);
      this.categoryFilter.Add((int)BuiltInCategory.OST_DataDevices);
      this.categoryFilter.Add((int)BuiltInCategory.OST_FireAlarmDevices);
      this.categoryFilter.Add((int)BuiltInCategory.OST_LightingDevices);
      this.categoryFilter.Add((int)BuiltInCategory.OST_NurseCallDevices);
      this.categoryFilter.Add((int)BuiltInCategory.OST_SecurityDevices);
      this.categoryFilter.Add((int)BuiltInCategory.OST_TelephoneDevices);
      this.categoryFilter.Add((int)BuiltInCategory.OST_LightingFixtures);
      this.categoryFilter.Add((int)BuiltInCategory.OST_GenericModel);

      this.familyElements = new Dictionary<int, Family>();

      // Every Family in the document is visited, but only those whose FamilyCategoryId is in
      // categoryFilter are kept; a repeated id would overwrite the earlier entry.
      FilteredElementCollector collector = new FilteredElementCollector(document);
      collector = collector.OfClass(typeof(Family));
      foreach (Autodesk.Revit.DB.Element element in collector) {
        if (element is Family) {
          Family family = element as Family;
          if (this.categoryFilter.Contains(ElementIdUtils.ToIntValue(family.FamilyCategoryId))) {
            this.familyElements[ElementIdUtils.ToIntValue(family.Id)] = family;
          }
        }
      }
    }

    /// <summary>
    /// 表示内容が更新されて、編集ボタンの有効状態（enable）が変化するときに発生します。
    /// </summary>
    public event EventHandler UpdateButtonEnabled;

    #region property CategoryItem SelectedCategory
    /// <summary>
    /// 選択されているカテゴリ行を取得します。
    /// カテゴリ行が選択されていない場合は、nullを返します。
    /// </summary>
    private CategoryItem SelectedCategory
    {
      // For a header row the result is its own CategoryItem; for an item row it walks upward to
      // the nearest header. Because MultiSelect is off, only the first selected cell matters in
      // practice.
      get {
        foreach (DataGridViewCell cell in this.familyDataGridView.SelectedCells) {
          DataGridViewRow row = this.familyDataGridView.Rows[cell.RowIndex];
          if (row.Tag is CategoryItem) {
            return row.Tag as CategoryItem;
          } else {
            CategoryItem categoryItem = null;
            // Scans upward from the selected row and stops at the first header found or at row 0.
            for (int rowIndex = row.Index; rowIndex >= 0 && categoryItem == null; rowIndex--) {
              DataGridViewRow rowUp = this.familyDataGridView.Rows[rowIndex];
              if (rowUp.Tag is CategoryItem) {
                categoryItem = rowUp.Tag as CategoryItem;
              }
            }
            if (categoryItem != null)
              return categoryItem;
          }
        }
        return null;
      }
    }
    #endregion

    #region property DataGridViewRow SelectedRow
    /// <summary>
    /// 選択されている行を取得します。
    /// 行が選択されていない場合は、nullを返します。
    /// </summary>
    private DataGridViewRow SelectedRow
    {
      get
      {
        // With FullRowSelect and MultiSelect off, every selected cell belongs to one row, so the
        // first cell found decides the result.
        foreach (DataGridViewCell cell in this.familyDataGridView.SelectedCells) {
          return this.familyDataGridView.Rows[cell.RowIndex];
        }
        return null;
      }
    }
    #endregion

    #region property ExportFamilyMapping.Item SelectedItem
    /// <summary>
    /// 選択されているファミリマッピングアイテムを取得します。
    /// データグリッドビュー行が選択されていない場合は、nullを返します。
    /// </summary>
    private ExportFamilyMapping.Item SelectedItem
    {
      get {
        // Returns null when nothing is selected and also when the selected row is a category
        // header.
        DataGridViewRow row = this.SelectedRow;
        if (row != null) {
          if (row.Tag is ExportFamilyMapping.Item) {
            return row.Tag as ExportFamilyMapping.Item;
          }
        }
        return null;
      }
    }
    #endregion

    #region property List<ExportFamilyMapping.Item> Items
    /// <summary>
    /// ファミリマッピングアイテムの一覧を取得します。
    /// </summary>
    private List<ExportFamilyMapping.Item> Items
    {
      get {
        // Collects items in grid order and skips header rows; AddButton_Click passes this list to
        // the dialog as the names already in use.
        List<ExportFamilyMapping.Item> items = new List<ExportFamilyMapping.Item>();
        foreach (DataGridViewRow row in this.familyDataGridView.Rows) {
          if (row.Tag is ExportFamilyMapping.Item) {
            items.Add(row.Tag as ExportFamilyMapping.Item);
          }
        }
        return items;
      }
    }
    #endregion

    /// <summary>
    /// データグリッドビューに表示しているファミリマッピングの情報をディクショナリ形式で返します。
    /// </summary>
    /// <returns>ファミリマッピング</returns>
    public ExportFamilyMapping GetFamilyMapping()
    {
      // Items are added in grid row order. Rows hidden by a collapsed header are still in Rows, so
      // they are included.
      ExportFamilyMapping familyMapping = new ExportFamilyMapping();
      foreach (DataGridViewRow row in this.familyDataGridView.Rows) {
        if (row.Tag is ExportFamilyMapping.Item) {
          familyMapping.AddMappingItem(row.Tag as ExportFamilyMapping.Item);
        }
      }
      return familyMapping;
    }

    /// <summary>
    /// ディクショナリ形式で指定されたファミリマッピング情報を
    /// データグリッドビューにを表示します。
    /// </summary>
    /// <param name="familyMapping">ファミリマッピング</param>
    /// <param name="addition">追加</param>
    public void SetFamilyMapping(ExportFamilyMapping familyMapping, bool addition)
    {
      // Replace mode starts from an empty grid; merge mode keeps the current rows.
      if (!addition) {
        // データグリッドビュー行をクリアして追加するかどうか
        this.familyDataGridView.Rows.Clear();
      }

      if (addition) {
        // In merge mode, an incoming item that matches an existing row (see
        // GetMappingItemOverrideRow) is held here for a prompt. Every other item is cloned and
        // inserted at the end of its category group, and its header is created if needed.
        Dictionary<ExportFamilyMapping.Item, DataGridViewRow> overrides = new Dictionary<ExportFamilyMapping.Item, DataGridViewRow>();
        foreach (int cat in familyMapping.Keys) {
          foreach (string family in familyMapping[cat].Keys) {
            foreach (string type in familyMapping[cat][family].Keys) {
              List<ExportFamilyMapping.Item> items = familyMapping[cat][family][type];
              foreach (ExportFamilyMapping.Item item in items) {
                DataGridViewRow overrideRow = this.GetMappingItemOverrideRow(item);
                if (overrideRow != null) {
                  overrides[item] = overrideRow;
                } else {
                  this.AddMappingItemToDataGridView(item.Clone());
                }
              }
            }
          }
        }

        // Once the user ticks the same-process-after option, the answer is stored here and reused
        // for every remaining override without showing the dialog again.
        DialogResult dialogResult = DialogResult.None;
        int count = 0;
        foreach (ExportFamilyMapping.Item item in overrides.Keys) {
          DataGridViewRow overrideRow = overrides[item];
          DialogResult result;
          if (dialogResult != DialogResult.None) {
            result = dialogResult;
          } else {
            // The int id is turned back into a BuiltInCategory to get the display name; if the
            // document has no such category, a resource string is shown instead.
            BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), item.CategoryID);
            Category category = this.document.Settings.Categories.get_Item(builtInCategory);
            ExportFamilyMappingImportInformationDialog informationDialog = new ExportFamilyMappingImportInformationDialog();
            informationDialog.CategoryName = category != null ? category.Name : Properties.LanguageText.ResourceManager.GetString("ExportFamilyMappingPanel.CategoryName01");
            informationDialog.FamilyName = item.FamilyName;
            informationDialog.TypeName = item.TypeName;
            // Number of prompts still to come after this one: with 3 overrides, the first dialog
            // shows 2 and the last shows 0.
            informationDialog.RestCount = overrides.Count - count - 1;
            // The sweep type is passed only for stick items of the structural framing. All others
            // get the enum default.
            if (item is ExportFamilyMapping.ItemOfStick && item.CategoryID == (int)BuiltInCategory.OST_StructuralFraming) {
              informationDialog.SweepType = (item as ExportFamilyMapping.ItemOfStick).SweepType;
            } else {
              informationDialog.SweepType = default(Geometries.GeometryTypes);
            }
            // The dialog is modal and owned by this panel; its result decides whether the existing
            // row is replaced.
            result = informationDialog.ShowDialog(this);
            // 以降同じ処理
            if (informationDialog.SameProcessAfter) {
              dialogResult = result;
            }
          }
          // Only Yes replaces the existing row's Tag with a clone of the incoming item; any other
          // answer keeps the current mapping.
          if (result == DialogResult.Yes) {
            overrideRow.Tag = item.Clone();
          }
          count++;
        }
      } else {
        // Replace mode walks categoryFilter in order, so headers follow the filter order. Mapping
        // categories not in the filter are dropped. A category that is present but has no items
        // still gets a header row.
        foreach (int category in this.categoryFilter) {
          if (!familyMapping.ContainsKey(category)) continue;

          // Rows.Add returns the new row's index; a header row has no cell values, because
          // CellPainting draws it from the Tag.
          DataGridViewRow categoryRow = this.familyDataGridView.Rows[this.familyDataGridView.Rows.Add()];
          CategoryItem categoryItem = new CategoryItem();
          categoryItem.ID = category;
          categoryItem.Expend = true;
          categoryRow.Tag = categoryItem;

          foreach (string family in familyMapping[category].Keys) {
            foreach (string type in familyMapping[category][family].Keys) {
              List<ExportFamilyMapping.Item> items = familyMapping[category][family][type];
              foreach (ExportFamilyMapping.Item item in items) {
                // Item rows are appended right after their header, in the dictionary order of
                // family and then type names.
                int rowIndex = this.familyDataGridView.Rows.Add();

                this.familyDataGridView.Rows[rowIndex].Tag = item.Clone();
              }
            }
          }
        }
        // Selects the first row if there is one. The SelectionChanged handler is then called
        // directly so the edit and delete buttons match that selection; its arguments are unused.
        if (this.familyDataGridView.RowCount != 0) {
          this.familyDataGridView.Rows[0].Selected = true;
        }
        this.FamilyDataGridView_SelectionChanged(this, null);
        
      }
      // Raised in both modes, after the prompts in merge mode.
      if (UpdateButtonEnabled != null) UpdateButtonEnabled(this, EventArgs.Empty);
    }

    /// <summary>
    /// オーバーライドアイテムに等しい行を取り出します。
    /// </summary>
    /// <param name="item">アイテム</param>
    /// <returns>行</returns>
    private DataGridViewRow GetMappingItemOverrideRow(ExportFamilyMapping.Item item)
    {
      // Finds the first item row with the same runtime type, category id, family name and type
      // name. Stick items must also share a sweep type. Header rows fail the cast and are skipped.
      foreach (DataGridViewRow row in this.familyDataGridView.Rows) {
        ExportFamilyMapping.Item i = row.Tag as ExportFamilyMapping.Item;
        if (i != null
          && i.GetType() == item.GetType()
          && i.CategoryID == item.CategoryID
          && i.FamilyName == item.FamilyName
          && i.TypeName == item.TypeName) {
          bool same = true;
          if (i is ExportFamilyMapping.ItemOfStick) {
            // The cast on item cannot fail here, because both objects were checked to have the
            // same runtime type.
            if ((i as ExportFamilyMapping.ItemOfStick).SweepType !=
              (item as ExportFamilyMapping.ItemOfStick).SweepType) {
              same = false;
            }
          }
          if (same) {
            return row;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// データグリッドビューにファミリマッピングアイテムを追加します。
    /// </summary>
    /// <param name="item">アイテム</param>
    private DataGridViewRow AddMappingItemToDataGridView(ExportFamilyMapping.Item item)
    {
      // Same as the overload below, with the new-category flag discarded.
      return this.AddMappingItemToDataGridView(item, out _);
    }

    /// <summary>
    /// データグリッドビューにファミリマッピングアイテムを追加します。
    /// </summary>
    /// <param name="item">アイテム</param>
    private DataGridViewRow AddMappingItemToDataGridView(ExportFamilyMapping.Item item, out bool newCategory)
    {
      newCategory = false;

      // First pass: find the header for item's category, then take the index of the next header,
      // or RowCount if there is none. The item goes to the end of its group. Example: rows [H(A),
      // a1, H(B)] and an item of A give insertIndex 2.
      int insertIndex = -1;
      for (int row = 0; row < this.familyDataGridView.RowCount && insertIndex == -1; row++) {

        CategoryItem categoryItem = this.familyDataGridView.Rows[row].Tag as CategoryItem;
        if (categoryItem != null) {
          if (categoryItem.ID == item.CategoryID) {
            for (int rowDown = row + 1; rowDown < this.familyDataGridView.RowCount && insertIndex == -1; rowDown++) {
              if (this.familyDataGridView.Rows[rowDown].Tag is CategoryItem) {
                insertIndex = rowDown;
              }
            }
            if (insertIndex == -1) {
              insertIndex = this.familyDataGridView.RowCount;
            }
          }
        }
      }

      // No header exists yet. The new header goes before the first header whose position in
      // categoryFilter is greater. An id missing from the filter has IndexOf -1, so such a header
      // lands before any filtered one.
      if (insertIndex == -1) {
        int itemCategoryIndex = this.categoryFilter.IndexOf(item.CategoryID);
        int categoryInsertIndex = -1;
        for (int row = 0; row < this.familyDataGridView.RowCount && insertIndex == -1; row++) {
          CategoryItem categoryItem = this.familyDataGridView.Rows[row].Tag as CategoryItem;
          if (categoryItem != null) {
            int categoryIndex = this.categoryFilter.IndexOf(categoryItem.ID);
            if (categoryIndex > itemCategoryIndex) {
              categoryInsertIndex = row;
              // A blank row is inserted where the header goes, and the item row goes directly
              // after it. Setting insertIndex ends the loop.
              this.familyDataGridView.Rows.Insert(categoryInsertIndex, 1);
              insertIndex = categoryInsertIndex + 1;
            }
          }
        }
        if (insertIndex == -1) {
          // No later category was found, so the header is appended at the end and the item row
          // follows it.
          categoryInsertIndex = this.familyDataGridView.Rows.Add();
          insertIndex = categoryInsertIndex + 1;
        }
        CategoryItem categoryItemNew = new CategoryItem();
        categoryItemNew.ID = item.CategoryID;
        categoryItemNew.Expend = true;
        // The header is tagged after the loop because categoryInsertIndex comes from either branch
        // above.
        this.familyDataGridView.Rows[categoryInsertIndex].Tag = categoryItemNew;

        newCategory = true;
      }

      // Inserting at insertIndex shifts the next header down, so the item becomes the last row of
      // its group.
      this.familyDataGridView.Rows.Insert(insertIndex, 1);
      DataGridViewRow addRow = this.familyDataGridView.Rows[insertIndex];
      addRow.Tag = item;
      if (UpdateButtonEnabled != null) UpdateButtonEnabled(this, EventArgs.Empty);

      return addRow;
    }

    /// <summary>
    /// データグリッドビュー ペイントイベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void FamilyDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
      // Header cells have index -1 and are left to default painting.
      if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.RowIndex < this.familyDataGridView.RowCount)
      {
        CategoryItem categoryItem = this.familyDataGridView.Rows[e.RowIndex].Tag as CategoryItem;
        ExportFamilyMapping.Item item = this.familyDataGridView.Rows[e.RowIndex].Tag as ExportFamilyMapping.Item;

        // Rectangle is a struct, so moving rec.X below does not change e.CellBounds.
        System.Drawing.Rectangle rec = e.CellBounds;
        bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;

        switch (e.ColumnIndex)
        {
          // Column 0 draws the expand icon and category name for headers, and the indented family
          // text for items.
          case 0:
            if (categoryItem != null) {
              if (selected) {
                e.PaintBackground(rec, selected); 
              } else {
                // Unselected headers get an AliceBlue fill with only the border painted over it,
                // so they stand out from item rows.
                ControlPaint.FillRectangle(e.Graphics, rec, System.Drawing.Color.AliceBlue);
                e.Paint(rec, DataGridViewPaintParts.Border); 
              }

              // With expendButtonWidth 30 and a row height of 21, the icon starts 10 pixels right
              // of and 5 pixels below the cell's top-left corner.
              int buttonLeft = rec.X + (this.expendButtonWidth - 10) / 2;
              int buttonTop = rec.Y + (rec.Height - 11) / 2;
              // A minus icon means the group is expanded; a plus icon means its item rows are
              // hidden.
              if (categoryItem.Expend) ControlPaint.DrawMinusBoxIcon(e.Graphics, e.CellStyle.ForeColor, e.CellStyle.BackColor, buttonLeft, buttonTop);
              else ControlPaint.DrawPlusBoxIcon(e.Graphics, e.CellStyle.ForeColor, e.CellStyle.BackColor, buttonLeft, buttonTop);

              // The name is drawn after the icon strip.
              rec.X += this.expendButtonWidth;
              string text = Properties.LanguageText.ResourceManager.GetString("ExportFamilyMappingPanel.CategoryName01");
              BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), categoryItem.ID);
              // Only a valid category is looked up; otherwise, or if the document lacks it, the
              // resource fallback name remains.
              if (builtInCategory != BuiltInCategory.INVALID) {
                Category category = this.document.Settings.Categories.get_Item(builtInCategory);
                if (category != null) {
                  text = category.Name;
                }
              }
              if (selected) ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, rec, e.CellStyle.SelectionForeColor);
              else ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, rec, e.CellStyle.ForeColor);

              // Handled stops the grid from painting the cell again over the custom drawing.
              e.Handled = true;
            } else if (item != null) {
              e.PaintBackground(rec, selected);

              string text = item.FamilyName;
              // The type name is left out when it equals the literal "<default>"; otherwise family
              // "F" with type "T" shows as "F [T]". Arc sweeps get a localized suffix.
              if (item.TypeName != "<default>") text += " [" + item.TypeName + "]";
              if (item is ExportFamilyMapping.ItemOfStick) {
                if ((item as ExportFamilyMapping.ItemOfStick).SweepType == Geometries.GeometryTypes.Arc) text += " " + Properties.LanguageText.ResourceManager.GetString("ExportFamilyMappingPanel.SweepTypeName01");
              }

              // Item text is indented by the same strip width, so it lines up with the header
              // names.
              rec.X += this.expendButtonWidth;
              if (selected) ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, rec, e.CellStyle.SelectionForeColor);
              else ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, rec, e.CellStyle.ForeColor);

              e.Handled = true;
            }
            break;
          case 1:
            // Headers show no text in column 1, only the same background as in column 0.
            if (categoryItem != null) {
              if (selected) {
                e.PaintBackground(rec, selected);
              } else {
                ControlPaint.FillRectangle(e.Graphics, rec, System.Drawing.Color.AliceBlue);
                e.Paint(rec, DataGridViewPaintParts.Border);
              }

              e.Handled = true;
            } else if (item != null) {
              e.PaintBackground(rec, selected);

              // Column 1 shows the caption returned for the item's entity type name.
              if (selected) ControlPaint.DrawTextItem(e.Graphics, ExportSettings.ExportFamilyMapping.GetEntityTypeCaption(item.EntityTypeName), e.CellStyle.Font, rec, e.CellStyle.SelectionForeColor);
              else ControlPaint.DrawTextItem(e.Graphics, ExportSettings.ExportFamilyMapping.GetEntityTypeCaption(item.EntityTypeName), e.CellStyle.Font, rec, e.CellStyle.ForeColor);

              e.Handled = true;
            }
            break;
        }
      }
    }

    /// <summary>
    /// データグリッドビュー マウスダブルクリックイベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void FamilyDataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
      // Routed through EditButton_Click, which returns at once when a header row is selected.
      this.EditButton_Click(this, null);
    }

    /// <summary>
    /// ファミリマッピング編集ダイアログ 更新アイテムイベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void FamilyMappingEditDialog_UpdateItem(object sender, EventArgs e)
    {
      // Puts the dialog's item into the Tag of the selected row and repaints that row; nothing
      // happens without both a selection and an item.
      ExportFamilyMappingEditDialog familyMappingEditDialog = sender as ExportFamilyMappingEditDialog;

      DataGridViewRow row = this.SelectedRow;
      ExportFamilyMapping.Item item = familyMappingEditDialog.SelectedItem;
      if (row != null && item != null) {
        row.Tag = item;
        this.familyDataGridView.InvalidateRow(row.Index);
        if (UpdateButtonEnabled != null) UpdateButtonEnabled(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// 追加ボタン クリックイベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void AddButton_Click(object sender, EventArgs e)
    {
      // Every add dialog gets the same category filter and families as this panel.
      ExportFamilyMappingEditDialog familyMappingEditDialog = new ExportFamilyMappingEditDialog(this.document, this.categoryFilter, false);
      familyMappingEditDialog.SetFamilyElements(this.familyElements);
      familyMappingEditDialog.SetUsingFamilyNames(this.Items);

      DataGridViewRow categoryRow = this.SelectedRow;
      ExportFamilyMapping.Item item = this.SelectedItem;
      // When an item row is selected, that item seeds the dialog. Otherwise a new item is used,
      // preset to the selected header's category if a header is selected.
      if (item == null) {
        item = new ExportFamilyMapping.Item();
        if (categoryRow != null && categoryRow.Tag is CategoryItem) {
          item.SetCategoryID((categoryRow.Tag as CategoryItem).ID);
        }
      }
      familyMappingEditDialog.SelectedItem = item;

      if (familyMappingEditDialog.ShowDialog(this) == DialogResult.OK) {
        ExportFamilyMapping.Item addItem = familyMappingEditDialog.SelectedItem;
        DataGridViewRow addRow = null;
        bool newCategory = false;

        // CreateOverride replaces the Tag of the matching existing row rather than inserting a new
        // row.
        if (familyMappingEditDialog.CreateOverride) {
          addRow = this.GetMappingItemOverrideRow(addItem);
          addRow.Tag = addItem;
        } else {
          addRow = this.AddMappingItemToDataGridView(addItem, out newCategory);
        }

        // categoryRow is the row selected before the dialog opened. If it is a collapsed header
        // and no new header was created, the added row is hidden to match the collapse; otherwise
        // the added row is selected.
        if (!newCategory && categoryRow != null && categoryRow.Tag is CategoryItem && !(categoryRow.Tag as CategoryItem).Expend) {
          addRow.Visible = false;
        } else {
          this.familyDataGridView.ClearSelection();
          addRow.Selected = true;
          // Setting CurrentCell moves focus to the added row as well as selecting it.
          this.familyDataGridView.CurrentCell = addRow.Cells[0];
        }

        this.familyDataGridView.Invalidate();
        this.deleteButton.Enabled = true;
      }
    }

    /// <summary>
    /// 編集ボタン クリックイベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void EditButton_Click(object sender, EventArgs e)
    {
      ExportFamilyMapping.Item selectedItem = this.SelectedItem;
      if (selectedItem == null) return;

      // The edit dialog works on the selected item with the same filter and families; the true
      // flag sets its mode.
      ExportFamilyMappingEditDialog familyMappingEditDialog = new ExportFamilyMappingEditDialog(this.document, this.categoryFilter, true);
      familyMappingEditDialog.SetFamilyElements(this.familyElements);
      familyMappingEditDialog.SelectedItem = selectedItem;

      if (familyMappingEditDialog.ShowDialog(this) == DialogResult.OK) {
        // The selection is read again after the modal dialog, and the row's Tag is replaced with
        // the dialog's result.
        DataGridViewRow row = this.SelectedRow;
        ExportFamilyMapping.Item item = familyMappingEditDialog.SelectedItem;
        if (row != null && item != null) {
          row.Tag = item;
          this.familyDataGridView.InvalidateRow(row.Index);
          if (UpdateButtonEnabled != null) UpdateButtonEnabled(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 行削除ボタン クリックイベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void DeleteButton_Click(object sender, EventArgs e)
    {
      DataGridViewRow deleteRow = this.SelectedRow;
      if (deleteRow == null) return;

      if (deleteRow.Tag is CategoryItem) {
        // Deleting a header asks first, with No as the default. Item rows are removed at the same
        // index because each removal shifts the next row up, until a header or the end is reached;
        // then the header itself is removed.
        if (System.Windows.Forms.MessageBox.Show(Properties.LanguageText.ResourceManager.GetString("ExportFamilyMappingPanel.InformationMessage01"), Properties.LanguageText.ResourceManager.GetString("ExportFamilyMappingPanel.InformationText01"), MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
          int rowDown = deleteRow.Index + 1;
          while (rowDown < this.familyDataGridView.RowCount && !(this.familyDataGridView.Rows[rowDown].Tag is CategoryItem)) {
            this.familyDataGridView.Rows.RemoveAt(rowDown);
          }
          this.familyDataGridView.Rows.RemoveAt(deleteRow.Index);
          if (UpdateButtonEnabled != null) UpdateButtonEnabled(this, EventArgs.Empty);
        }
      } else if (deleteRow.Tag is ExportFamilyMapping.Item) {
        int rowIndex = deleteRow.Index;
        bool removeCategory = false;
        // Relies on each item row having its header somewhere above it. If the header is directly
        // above and the next row is a header or the end, this is the last item, so the header goes
        // too.
        if (this.familyDataGridView.Rows[rowIndex - 1].Tag is CategoryItem) {
          if (rowIndex + 1 == this.familyDataGridView.RowCount || this.familyDataGridView.Rows[rowIndex + 1].Tag is CategoryItem) {
            removeCategory = true;
          }
        }

        // After removal, the row now at nextIndex is selected. If that row is the next group's
        // header, the nearest visible row above is chosen instead. Example: [H(A), a1, a2, H(B)]
        // with a2 deleted selects a1.
        int nextIndex = rowIndex;
        this.familyDataGridView.Rows.RemoveAt(rowIndex);
        if (removeCategory) {
          nextIndex--;
          this.familyDataGridView.Rows.RemoveAt(rowIndex - 1);
        }

        this.familyDataGridView.ClearSelection();
        if (nextIndex >= 0) {
          if (nextIndex < this.familyDataGridView.RowCount) {
            if (this.familyDataGridView.Rows[nextIndex].Tag is CategoryItem && nextIndex - 1 >= 0) {
              int visibleRowIndex = nextIndex - 1;
              while (visibleRowIndex >= 0 && !this.familyDataGridView.Rows[visibleRowIndex].Visible) visibleRowIndex--;
              if (visibleRowIndex >= 0) this.familyDataGridView.Rows[visibleRowIndex].Selected = true;
            } else {
              this.familyDataGridView.Rows[nextIndex].Selected = true;
            }
          } else {
            // Deleting the last row moves the selection to the nearest visible row above;
            // collapsed rows are skipped.
            int visibleRowIndex = nextIndex - 1;
            while (visibleRowIndex >= 0 && !this.familyDataGridView.Rows[visibleRowIndex].Visible) visibleRowIndex--;
            if (visibleRowIndex >= 0) this.familyDataGridView.Rows[visibleRowIndex].Selected = true;
          }
        }

        // Deleting a header removes its rows without changing the selection here; SelectionChanged
        // handles that case.
        this.deleteButton.Enabled = this.SelectedRow != null;
        if (UpdateButtonEnabled != null) UpdateButtonEnabled(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// コンテキストメニュー 追加メニュー選択イベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void AddToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.AddButton_Click(this, null);
    }

    /// <summary>
    /// コンテキストメニュー 編集メニュー選択イベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void EditToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.EditButton_Click(this, null);
    }

    /// <summary>
    /// コンテキストメニュー 行削除メニュー選択イベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.DeleteButton_Click(this, null);
    }

    /// <summary>
    /// データグリッドビュー セレクト変更イベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void FamilyDataGridView_SelectionChanged(object sender, EventArgs e)
    {
      // Edit applies only to item rows, while delete applies to any selected row, including
      // headers.
      bool sel = this.SelectedItem != null;
      this.editButton.Enabled = sel;
      this.editToolStripMenuItem.Enabled = sel;

      bool del = this.SelectedRow != null;
      this.deleteButton.Enabled = del;
      this.deleteToolStripMenuItem.Enabled = del;
    }

    /// <summary>
    /// データグリッドビュー マウスダウンイベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void FamilyDataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
    {
      // Only column-0 clicks on data rows can toggle a group.
      if (e.RowIndex < 0 || e.ColumnIndex != 0) return;

      CategoryItem categoryItem = this.familyDataGridView.Rows[e.RowIndex].Tag as CategoryItem;
      if (categoryItem != null) {
        System.Drawing.Rectangle cellRec = this.familyDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
        // e.Location is relative to the cell, so only a click inside the icon strip toggles the
        // group. Rows up to the next header get the opposite of the old Expend value, and then the
        // flag is flipped.
        if (e.Location.X < this.expendButtonWidth) {
          for (int rowUpDown = e.RowIndex + 1; rowUpDown < this.familyDataGridView.RowCount; rowUpDown++) {
            if (this.familyDataGridView.Rows[rowUpDown].Tag is CategoryItem) {
              break;
            }
            this.familyDataGridView.Rows[rowUpDown].Visible = !categoryItem.Expend;
          }
          categoryItem.Expend = !categoryItem.Expend;
        }
      }
    }

    /// <summary>
    /// データグリッドビュー 行移動イベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void FamilyDataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
    {
      // Keeps a dragged item inside its own category group. startIndex is the row after its
      // header, and endIndex is the next header or RowCount. Example: [H(A), a1, a2, H(B), b1]
      // with a1 targeted at 4 is clamped to 3.
      if (e.RowIndexes.Length == 0) return;

      int rowIndex = e.RowIndexes[0];
      ExportFamilyMapping.Item item = this.familyDataGridView.Rows[rowIndex].Tag as ExportFamilyMapping.Item;
      if (item == null)
        return;

      int startIndex = -1, endIndex = -1;
      for (int rowUpDown = 0; rowUpDown < this.familyDataGridView.RowCount; rowUpDown++) {
        if (this.familyDataGridView.Rows[rowUpDown].Tag is CategoryItem) {
          CategoryItem categoryItem = this.familyDataGridView.Rows[rowUpDown].Tag as CategoryItem;
          if (startIndex == -1) {
            if (categoryItem.ID == item.CategoryID) {
              startIndex = rowUpDown + 1;
            }
          } else {
            endIndex = rowUpDown;
            break;
          }
        }
      }
      if (endIndex == -1) {
        endIndex = this.familyDataGridView.RowCount;
      }

      if (e.TargetRowIndex < startIndex) {
        e.TargetRowIndex = startIndex;
      } else if (e.TargetRowIndex > endIndex) {
        e.TargetRowIndex = endIndex;
      }
    }

    /// <summary>
    /// データグリッドビュー 行移動開始チェックイベント
    /// </summary>
    /// <param name="sender">イベント対象オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void FamilyDataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
    {
      // A drag is cancelled if any dragged row is a header, so headers never move and the group
      // layout stays intact.
      for (int r = 0; r < e.RowIndexes.Length; r++) {
        if (this.familyDataGridView.Rows[e.RowIndexes[r]].Tag is CategoryItem) {
          e.Cancel = true;
          return;
        }
      }      
    }

    #region DISPOSE

    /// <summary>
    /// アンマネージド リソースを解放し、オプションでマネージド リソースも解放します。
    /// </summary>
    /// <param name="disposing">マネージド リソースを解放する場合は true。アンマネージド リソースだけを解放する場合は false。</param>
    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container, which owns the context menu, before the base cleanup.
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion


    #region VisualStudioGenerateProgram

    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private IContainer components = null;

    private System.Windows.Forms.Button addButton;
    private System.Windows.Forms.Button deleteButton;
    /// <summary>
    /// A grid type from SelveFen.Forms that supplies the RowsMoveStart and RowsMove events and
    /// drag-and-drop row reordering used above.
    /// </summary>
    private SelveFen.Forms.DataGridView familyDataGridView;
    private System.Windows.Forms.Button editButton;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
    private DataGridViewTextBoxColumn familyColumn;
    private DataGridViewTextBoxColumn replaceColumn;

    #region コードエディタ生成
    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportFamilyMappingPanel));
      this.addButton = new System.Windows.Forms.Button();
      this.deleteButton = new System.Windows.Forms.Button();
      this.familyDataGridView = new SelveFen.Forms.DataGridView();
      this.familyColumn = new DataGridViewTextBoxColumn();
      this.replaceColumn = new DataGridViewTextBoxColumn();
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
      this.familyDataGridView.AllowDrop = true;
      this.familyDataGridView.AllowUserToAddRows = false;
      this.familyDataGridView.AllowUserToDeleteRows = false;
      this.familyDataGridView.AllowUserToResizeRows = false;
      resources.ApplyResources(this.familyDataGridView, "familyDataGridView");
      this.familyDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
      this.familyDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this.familyDataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.familyColumn,
            this.replaceColumn});
      this.familyDataGridView.ContextMenuStrip = this.contextMenuStrip;
      this.familyDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
      this.familyDataGridView.EnabledRowsMoveInsertByDragDrop = true;
      this.familyDataGridView.MultiSelect = false;
      this.familyDataGridView.Name = "familyDataGridView";
      this.familyDataGridView.NotSelectColumns = null;
      this.familyDataGridView.RowHeadersVisible = false;
      this.familyDataGridView.RowsDownButton = null;
      this.familyDataGridView.RowsUpButton = null;
      this.familyDataGridView.RowTemplate.Height = 21;
      this.familyDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.familyDataGridView.RowsMoveStart += new SelveFen.Forms.DataGridViewRowsMoveStartEventHandler(this.FamilyDataGridView_RowsMoveStart);
      this.familyDataGridView.RowsMove += new SelveFen.Forms.DataGridViewRowsMoveEventHandler(this.FamilyDataGridView_RowsMove);
      this.familyDataGridView.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.FamilyDataGridView_CellMouseDoubleClick);
      this.familyDataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(this.FamilyDataGridView_CellMouseDown);
      this.familyDataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(this.FamilyDataGridView_CellPainting);
      this.familyDataGridView.SelectionChanged += new System.EventHandler(this.FamilyDataGridView_SelectionChanged);
      // 
      // familyColumn
      // 
      this.familyColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.familyColumn, "familyColumn");
      this.familyColumn.Name = "familyColumn";
      this.familyColumn.ReadOnly = true;
      this.familyColumn.Resizable = DataGridViewTriState.True;
      this.familyColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
      // 
      // replaceColumn
      // 
      this.replaceColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
      resources.ApplyResources(this.replaceColumn, "replaceColumn");
      this.replaceColumn.Name = "replaceColumn";
      this.replaceColumn.ReadOnly = true;
      this.replaceColumn.Resizable = DataGridViewTriState.True;
      this.replaceColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.addToolStripMenuItem,
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem});
      this.contextMenuStrip.Name = "contextMenuStrip";
      resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
      // 
      // addToolStripMenuItem
      // 
      this.addToolStripMenuItem.Name = "addToolStripMenuItem";
      resources.ApplyResources(this.addToolStripMenuItem, "addToolStripMenuItem");
      this.addToolStripMenuItem.Click += new System.EventHandler(this.AddToolStripMenuItem_Click);
      // 
      // editToolStripMenuItem
      // 
      this.editToolStripMenuItem.Name = "editToolStripMenuItem";
      resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
      this.editToolStripMenuItem.Click += new System.EventHandler(this.EditToolStripMenuItem_Click);
      // 
      // deleteToolStripMenuItem
      // 
      this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
      resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
      this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
      // 
      // editButton
      // 
      resources.ApplyResources(this.editButton, "editButton");
      this.editButton.Name = "editButton";
      this.editButton.UseVisualStyleBackColor = true;
      this.editButton.Click += new System.EventHandler(this.EditButton_Click);
      // 
      // ExportFamilyMappingPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.editButton);
      this.Controls.Add(this.familyDataGridView);
      this.Controls.Add(this.deleteButton);
      this.Controls.Add(this.addButton);
      this.Name = "ExportFamilyMappingPanel";
      ((System.ComponentModel.ISupportInitialize)(this.familyDataGridView)).EndInit();
      this.contextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion
    
    #endregion

    /// <summary>
    /// カテゴリアイテムです。
    /// </summary>
    public class CategoryItem
    {
      /// <summary>
      /// ID is the int value of a BuiltInCategory. Expend is true while the group's item rows are
      /// shown; it is flipped by CellMouseDown and read by CellPainting and AddButton_Click.
      /// </summary>
      public int ID;
      public bool Expend;

      public CategoryItem()
      {
      }
    }
  }
}
