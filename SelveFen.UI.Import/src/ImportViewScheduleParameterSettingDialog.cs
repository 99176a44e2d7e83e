/*
 * Edits how values in key schedules of a Revit document map to Syrario property names and values
 * during import. The constructor builds a two-level tree of category nodes and key schedule nodes.
 * It also builds a lookup of project parameter values. Selecting a schedule node fills the grid
 * from the setting entry for that category and key parameter name. Every grid edit, add or delete
 * rewrites that entry through UpdateToPropertiesSettings. UpdateToAllPropertiesSettings then
 * publishes the edited setting to ImportSettings, and the file menu can load, save or reset the
 * whole setting.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using DotCAD.Math;

using SelveFen.Documents;
using SelveFen.Forms;

using DataGridView = SelveFen.Forms.DataGridView;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.UI.Import;

/// <summary>
/// インポート時の図面パラメータ設定ダイアログ
/// </summary>
public class ImportViewScheduleParameterSettingDialog : Form
{
    /// <summary>
    /// 取込先プロジェクトドキュメント
    /// </summary>
    private Document document;

    /// <summary>
    /// プロジェクトパラメータ
    /// </summary>
    private RevitParameters projectParameters;

    /// <summary>
    /// パラメータキーと関連値セット
    /// <list>
    /// <item>ファミリパラメータ</item>
    /// <item>プロジェクトパラメータ</item>
    /// <item>その他、共有パラメータなど</item>
    /// </list>
    /// </summary>
    private Dictionary<string, ParameterValuesItem> parameterValues;

    /// <summary>
    /// 図面パラメータ設定
    /// </summary>
    private ImportViewScheduleParameterSetting viewScheduleParameterSetting;

    /// <summary>
    /// 必要なデザイナ変数。
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Designer controls. The grid's three columns sit at indices 0, 1 and 2 (property name,
    /// property value, Revit value), and the code throughout reaches cells by these indices.
    /// </summary>
    private SplitContainer splitContainer;
    private Button cancelButton;
    private Button okButton;
    private DataGridView mappingDataGridView;
    private FlatButton addButton;
    private FlatButton deleteButton;
    private FlatButton settingFileButton;
    private ContextMenuStrip contextMenuStrip;
    private ToolStripMenuItem importToolStripMenuItem;
    private ToolStripMenuItem exportToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripMenuItem resetToolStripMenuItem;
    private ThreeStateCheckTreeViewEx viewSchedulePropertyTreeView;
    private Label label1;
    /// <summary>
    /// Columns 0 and 2 are read-only in the designer, so their values only arrive through the
    /// drop-down handlers. Column 1 can also be typed into, and CellEndEdit saves that edit.
    /// </summary>
    private DataGridViewCustomTextColumn syrarioPropertyNameColumn;
    private DataGridViewCustomTextColumn syrarioPropertyValueColumn;
    private DataGridViewCustomTextColumn revitParameterValueColumn;

    /// <summary>
    /// <see cref="ImportViewScheduleParameterSettingDialog"/> クラスのインスタンスを初期化します。
    /// </summary>
    /// <param name="document">取込先プロジェクトドキュメント</param>
    /// <param name="projectParameters">プロジェクトパラメータ</param>
    /// <param name="parameterValuesOfKeys">パラメータキーと値セット</param>
    /// <param name="viewScheduleParameterSetting">図面パラメータ設定</param>
    public ImportViewScheduleParameterSettingDialog(
        Document document,
        RevitParameters projectParameters,
        Dictionary<string, HashSet<string>> parameterValuesOfKeys,
        ImportViewScheduleParameterSetting viewScheduleParameterSetting)
    {
        // Controls must exist before the constructor fills the tree and rescales the grid columns
        // below.
        this.InitializeComponent();

        // Revit画面の基準解像度にフォームの基準解像度を合わせます。
        LanguageText.SetupDefaultFont(this);

        this.document = document;
        this.projectParameters = projectParameters;
        // The dialog edits whatever Clone returns. The caller's object is only written back
        // through UpdateToAllPropertiesSettings.
        this.viewScheduleParameterSetting = viewScheduleParameterSetting.Clone();

        // One entry per project parameter, keyed by ParameterKey. A parameter with no known values
        // still gets an entry, so it can be chosen as a property name with an empty value list.
        this.parameterValues = [];
        foreach (RevitParameter parameter in projectParameters)
        {
            ParameterValuesItem item = new(parameter.ParameterKey, parameter.Group, parameter.Name);
            // Known values come from parameterValuesOfKeys when it has the same key. AddValue
            // decides how repeats are handled.
            if (parameterValuesOfKeys.TryGetValue(
                parameter.ParameterKey,
                out HashSet<string> values) == true)
            {
                foreach (string value in values)
                {
                    item.AddValue(value);
                }
            }
            // Assigning by indexer means that if two parameters share a key, the later one
            // replaces the earlier instead of throwing.
            this.parameterValues[parameter.ParameterKey] = item;
        }

        // Only ViewSchedule elements are walked. Schedules whose KeyScheduleParameterName cannot
        // be read or is empty are skipped, so the tree only lists key schedules.
        FilteredElementCollector collector = new(document);
        foreach (Element element in collector
            .OfClass(typeof(ViewSchedule)))
        {
            // 林業向け日本仕様Revit用個数計算ツール[v2025]1.0.0で不具合報告があったため、おまじないを入れてみます
            string keyScheduleParameterName = "";
            try
            {
                keyScheduleParameterName = (element as ViewSchedule).KeyScheduleParameterName;
            }
            catch (Exception)
            {
                continue;
            }
            if (string.IsNullOrEmpty((element as ViewSchedule).KeyScheduleParameterName))
            {
                continue;
            }

            TreeNode categoryNode = null;
            // The schedule's category id is turned into a BuiltInCategory whose name becomes the
            // node key. Find without searching children looks only at top-level nodes, so each
            // category gets at most one node and later schedules of that category join it.
            BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject(
                typeof(BuiltInCategory),
                (element as ViewSchedule).Definition.CategoryId.ToIntValue());
            TreeNode[] nodes = viewSchedulePropertyTreeView.Nodes.Find(
                builtInCategory.ToString(),
                false);
            if (nodes.Length != 0)
            {
                categoryNode = nodes[0];
            }
            else
            {
                // The first schedule of a category creates its node. The node shows the category's
                // display name and keeps the Category in Tag, which SelectedCategory reads back.
                Category category = document.Settings.Categories[builtInCategory];
                categoryNode = viewSchedulePropertyTreeView.Nodes.Add(builtInCategory.ToString(), category.Name);
                categoryNode.Tag = category;
            }

            // Schedule nodes are keyed by element id and labelled with the key parameter name. Tag
            // holds the ViewSchedule, which the Selected* properties read.
            TreeNode revitParameterNode = categoryNode.Nodes.Add(
                element.Id.ToString(),
                (element as ViewSchedule).KeyScheduleParameterName);
            revitParameterNode.Tag = element as ViewSchedule;
        }
        this.viewSchedulePropertyTreeView.ExpandAll();

        // Revit画面の基準解像度にフォームの基準解像度を合わせる
        foreach (DataGridViewColumn column in this.mappingDataGridView.Columns)
        {
            // Fill columns get their width from the grid, so only fixed-width columns are scaled.
            // For example, width 100 with a factor of 1.5 becomes 150.
            if (column.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
            {
                continue;
            }
            column.Width = (int)Calc.Round(column.Width * FormAttribute.DefaultAutoScaleFactor.Width, 0);
        }
    }

    /// <summary>
    /// 選択されているカテゴリ
    /// </summary>
    public BuiltInCategory SelectedCategory
    {
        get
        {
            // The tree has two levels: categories at level 0 and schedules at level 1. A schedule
            // node is walked up to its parent so both levels give the same category.
            TreeNode node = this.viewSchedulePropertyTreeView.SelectedNode;
            if (node == null)
            {
                // No selection gives INVALID. Callers pass this straight into the setting's
                // Delete, Add and GetSettingItem.
                return BuiltInCategory.INVALID;
            }
            if (node.Level == 1)
            {
                node = node.Parent;
            }
            return (BuiltInCategory)Enum.ToObject(
                typeof(BuiltInCategory),
                (node.Tag as Category).Id.ToIntValue());
        }
    }

    /// <summary>
    /// 選択されているRevitパラメータ名
    /// </summary>
    public string SelectedRevitParameterName
    {
        get
        {
            TreeNode node = this.viewSchedulePropertyTreeView.SelectedNode;
            // A category node or no selection gives an empty name, matching SelectedViewSchedule
            // returning null in the same cases.
            if (node == null || node.Level == 0)
            {
                return "";
            }
            return (node.Tag as ViewSchedule).KeyScheduleParameterName;
        }
    }

    /// <summary>
    /// 選択されている図面
    /// </summary>
    public ViewSchedule SelectedViewSchedule
    {
        get
        {
            TreeNode node = this.viewSchedulePropertyTreeView.SelectedNode;
            if (node == null || node.Level == 0)
            {
                return null;
            }
            return node.Tag as ViewSchedule;
        }
    }

    /// <summary>
    /// 選択している図面のマッピング要素アイテムリスト
    /// </summary>
    private List<ElementItem> SelectedViewScheduleElementItemList
    {
        get
        {
            // Builds the choices for the Revit value column: elements that depend on the selected
            // schedule and are owned by that schedule's view. The list is empty when no schedule
            // is selected.
            List<ElementItem> items = [];
            ViewSchedule viewSchedule = this.SelectedViewSchedule;
            if (viewSchedule == null)
            {
                return items;
            }
            // GetDependentElements with a null filter returns every dependent element id. The
            // owner check below drops those not placed in this schedule view.
            foreach (ElementId elementId in viewSchedule.GetDependentElements(null))
            {
                Element element = this.document.GetElement(elementId);

                if (element.OwnerViewId != viewSchedule.Id)
                {
                    continue;
                }
                items.Add(new ElementItem(element));
            }
            return items;
        }
    }
 
    /// <summary>
    /// 図面設定を全プロパティ設定を更新
    /// </summary>
    public void UpdateToAllPropertiesSettings()
    {
        ImportSettings.ImportViewScheduleParameterSetting = this.viewScheduleParameterSetting.Clone();
    }

    /// <summary>
    /// 図面設定を更新
    /// </summary>
    private void UpdateToPropertiesSettings()
    {
        // The entry for the selected category and parameter is deleted and then rebuilt from the
        // grid. This way removed or changed rows leave nothing stale behind, and the setting
        // always mirrors the visible rows.
        this.viewScheduleParameterSetting.Delete(
            this.SelectedCategory,
            this.SelectedRevitParameterName);
        foreach (DataGridViewRow row in this.mappingDataGridView.Rows)
        {
            // A row needs both a property name and a value to be stored. A row just added by
            // AddButton has neither, so it is not saved until both are filled.
            if (row.Cells[0].Value == null
                || row.Cells[1].Value == null)
            {
                // 不正な行はスキップ
                continue;
            }

            // The Revit value column holds ElementItem objects, set by AddButton, AfterSelect or
            // the Revit drop-down. Only the item's Name is stored in the setting.
            ElementItem revitParameterValue = (ElementItem)row.Cells[2].Value;

            this.viewScheduleParameterSetting.Add(
                this.SelectedCategory,
                this.SelectedRevitParameterName,
                row.Cells[0].Value.ToString(),
                row.Cells[1].Value.ToString(),
                revitParameterValue.Name);
        }
    }

    /// <summary>
    /// Revitパラメータツリービューの行を選択時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void ViewSchedulePropertyTreeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
        // The grid is cleared first, so selecting a category node or having no selection leaves an
        // empty grid. Import and Reset call this handler with null args just to redraw.
        this.mappingDataGridView.Rows.Clear();

        ViewSchedule selectedViewSchedule = this.SelectedViewSchedule;
        if (selectedViewSchedule == null)
        {
            return;
        }

        // 図面に記載されている要素一覧を取得
        List<ElementItem> selectedViewScheduleElementItemList = this.SelectedViewScheduleElementItemList;
        // Elements are indexed by display name so stored names can be matched. If two elements
        // share a name, the later one wins.
        Dictionary<string, ElementItem> selectedViewScheduleElementItems = [];
        foreach (ElementItem item in selectedViewScheduleElementItemList)
        {
            selectedViewScheduleElementItems[item.Name] = item;
        }

        // 図面に記載されている要素から図面パラメータを全設定
        ImportViewScheduleParameterSetting.ParameterSettingItem settingItem = this.viewScheduleParameterSetting.GetSettingItem(this.SelectedCategory, this.SelectedRevitParameterName);
        // When the setting has no entry for this schedule, the grid stays empty.
        if (settingItem == null) return;
        foreach (ImportViewScheduleParameterSetting.ParameterSettingMappingItem mappingItem in settingItem.MappingItems)
        {
            // テーブル行データ作成
            int rowIndex = this.mappingDataGridView.Rows.Add();
            this.mappingDataGridView.Rows[rowIndex].Cells[0].Value = mappingItem.SyrarioPropertyKey;
            this.mappingDataGridView.Rows[rowIndex].Cells[1].Value = mappingItem.SyrarioPropertyValue;
            // A stored name that matches an element in the schedule shows that element. Otherwise
            // a name-only ElementItem keeps the stored text visible, and it is written back
            // unchanged when the settings are rebuilt.
            if (selectedViewScheduleElementItems.TryGetValue(
                mappingItem.RevitParameterValue,
                out ElementItem targetElement))
            {
                // Revit値がマッピング可能の場合
                this.mappingDataGridView.Rows[rowIndex].Cells[2].Value = targetElement;
            }
            else
            {
                // Revit値がマッピング不可の場合
                targetElement = new ElementItem(mappingItem.RevitParameterValue);
                this.mappingDataGridView.Rows[rowIndex].Cells[2].Value = targetElement;
            }
        }
    }

    /// <summary>
    /// 削除ボタンのクリック時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void DeleteButton_ButtonClick(object sender, EventArgs e)
    {
        // Nothing happens without a selected cell. MultiSelect is off, so the first selected
        // cell's row is the one removed.
        if (this.mappingDataGridView.GetSelectedCells().Length == 0)
        {
            return;
        }

        // 図面パラメータ設定行削除
        this.mappingDataGridView.Rows.RemoveAt(this.mappingDataGridView.GetSelectedCells()[0].RowIndex);

        // 図面パラメータ設定を更新
        this.UpdateToPropertiesSettings();
    }

    /// <summary>
    /// 追加ボタンのクリック時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void AddButton_ButtonClick(object sender, EventArgs e)
    {
        // A row can only be added when the selected schedule has elements. The new row starts with
        // the first element as its Revit value and empty Syrario cells.
        List<ElementItem> items = this.SelectedViewScheduleElementItemList;
        if (items.Count == 0)
        {
            return;
        }

        // 図面パラメータ設定行追加
        int rowIndex = this.mappingDataGridView.Rows.Add();
        this.mappingDataGridView.Rows[rowIndex].Cells[2].Value = items[0];
    }

    /// <summary>
    /// マッピング行追加時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void MappingDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
        // 追加行のセル更新
        for (int i = 0; i < e.RowCount; i++)
        {
            // Each new cell gets the drop-down handler for its column. Rows.Add in AfterSelect and
            // AddButton raises this event, so rows are wired before their values are set. Each
            // cell must be a DataGridViewCustomTextCell for this loop.
            foreach (DataGridViewCustomTextCell cell in
                this.mappingDataGridView.Rows[e.RowIndex + i].Cells)
            {
                switch (cell.ColumnIndex)
                {
                    case 0:
                        // リブロプロパティ名
                        cell.DropDownButtonClicked += this.SyrarioPropertyNameCell_DropDownButtonClicked;
                        break;
                    case 1:
                        // リブロプロパティ値
                        cell.DropDownButtonClicked += this.SyrarioPropertyValueCell_DropDownButtonClicked;
                        break;
                    case 2:
                        // Revitパラメータ値
                        cell.DropDownButtonClicked += this.RevitParameterValueCell_DropDownButtonClicked;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// リブロプロパティ名セルのドロップダウンボタンクリック時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void SyrarioPropertyNameCell_DropDownButtonClicked(
        object sender,
        DataGridViewCellEventArgs e)
    {
        DataGridViewCell cell = sender as DataGridViewCell;
        if (cell == null) return;
        // The cell rectangle is in grid client coordinates, so it is moved by the grid's screen
        // origin. For example, a cell at (10,20) in a grid whose origin is at (300,400) gives
        // (310,420). Y then becomes 419 and the width is reduced by 1 before placing the
        // drop-down.
        Rectangle bounds = this.mappingDataGridView.GetCellDisplayRectangle(
            cell.ColumnIndex,
            cell.RowIndex,
            true);
        Point controlLocation = this.mappingDataGridView.PointToScreen(new Point(0, 0));
        Point location = bounds.Location;
        location.Offset(controlLocation);
        bounds.Location = location;
        bounds.Y -= 1;
        bounds.Width -= 1;

        // Tag carries the cell, so the Selected handler knows which cell to fill. The list is
        // built from parameterValues with every property shown.
        DropDownFormPropertyList parameterDialog = new(this.parameterValues)
        {
            Tag = cell,
            IsShowAllProperties = true
        };
        if (cell.Value != null)
        {
            // The current name is preselected when the cell already has one.
            parameterDialog.SetParameter(cell.Value.ToString());
        }
        parameterDialog.CalcBounds(bounds);
        parameterDialog.Selected += this.ParameterSyrarioCell_FamilyParameterDialog_Selected;
        parameterDialog.Closed += this.ParameterSyrarioCell_FamilyParameterDialog_Closed;
        parameterDialog.Show(this);
    }

    /// <summary>
    /// リブロ値セルでファミリ・プロジェクトパラメータ選択時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="parameter">パラメータ文字列</param>
    private void ParameterSyrarioCell_FamilyParameterDialog_Selected(
        object sender,
        string parameter)
    {
        DropDownFormPropertyList dialog = sender as DropDownFormPropertyList;
        if (dialog == null) return;
        DataGridViewCell cell = dialog.Tag as DataGridViewCell;
        if (cell == null) return;
        // The chosen parameter string goes into the name cell, and the schedule entry is then
        // rebuilt from all rows.
        cell.Value = parameter;

        // 図面パラメータ設定を更新
        this.UpdateToPropertiesSettings();
    }

    /// <summary>
    /// リブロ値セルでファミリ・プロジェクトパラメータ非表示時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void ParameterSyrarioCell_FamilyParameterDialog_Closed(
        object sender,
        EventArgs e)
    {
    }

    /// <summary>
    /// リブロ値セルのドロップダウンボタンクリック時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void SyrarioPropertyValueCell_DropDownButtonClicked(
        object sender,
        DataGridViewCellEventArgs e)
    {
        DataGridViewCell cell = sender as DataGridViewCell;
        if (cell == null) return;
        DataGridViewRow row = this.mappingDataGridView.Rows[cell.RowIndex];
        // Values are offered for the parameter whose "Group.Name" text equals the name cell. For
        // example, group A and name B match the cell text "A.B". An empty name cell gives no list.
        object value = row.Cells[0].FormattedValue;
        if (value == null) return;

        // 値リストを作成
        List<string> values = [];
        foreach (string key in this.parameterValues.Keys)
        {
            if (this.parameterValues[key].ParameterGroup + "." + this.parameterValues[key].ParameterName
                == value.ToString())
            {
                foreach (string parameterValue in this.parameterValues[key].ParameterValues)
                {
                    values.Add(parameterValue);
                }
            }
        }

        Rectangle bounds = this.mappingDataGridView.GetCellDisplayRectangle(
            cell.ColumnIndex,
            cell.RowIndex,
            true);
        Point location = this.mappingDataGridView.PointToScreen(new Point(0, 0));
        Point p = bounds.Location;
        p.Offset(location);
        bounds.Location = p;
        bounds.Y -= 1;
        bounds.Width -= 1;

        // The same positioning is used as for the name drop-down. The current value is preselected
        // and Tag carries the cell back to the Selected handler.
        DropDownFormParameterList dropDownForm = new();
        dropDownForm.SetDropDownItems(values);
        dropDownForm.SelectedObject = cell.Value;
        dropDownForm.CalcBounds(bounds);
        dropDownForm.Tag = cell;
        dropDownForm.Selected += this.SyrarioPropertyValueCell_DropDownFormParameterListSelected;
        dropDownForm.Show(this);
    }

    /// <summary>
    /// リブロ値セルでドロップダウンフォーム表示し、選択時のイベントハンドラ
    /// </summary>
    /// <param name="dropDownForm">ドロップダウンフォーム</param>
    /// <param name="value">選択値</param>
    private void SyrarioPropertyValueCell_DropDownFormParameterListSelected(
        Form dropDownForm,
        object value)
    {
        DataGridViewCell cell = dropDownForm.Tag as DataGridViewCell;
        if (cell == null) return;
        DataGridViewRow row = cell.OwningRow;
        if (row == null) return;
        // A selection that is not a string leaves the cell null. UpdateToPropertiesSettings then
        // skips that row.
        string item = value as string;

        // セルにアイテムをそのままセット
        cell.Value = item;

        // 図面パラメータ設定を更新
        this.UpdateToPropertiesSettings();
    }

    /// <summary>
    /// Revit値セルのドロップダウンボタンクリック時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void RevitParameterValueCell_DropDownButtonClicked(
        object sender,
        DataGridViewCellEventArgs e)
    {
        // The offered items are the schedule's elements, boxed as objects for the generic
        // drop-down. Selecting one stores the ElementItem itself in the cell.
        List<ElementItem> items = this.SelectedViewScheduleElementItemList;

        DataGridViewCell cell = sender as DataGridViewCell;
        if (cell == null) return;

        // 値リストを作成
        List<object> values = [];
        foreach (ElementItem mappingItem in items)
        {
            values.Add(mappingItem);
        }

        Rectangle bounds = this.mappingDataGridView.GetCellDisplayRectangle(
            cell.ColumnIndex,
            cell.RowIndex,
            true);
        Point location = this.mappingDataGridView.PointToScreen(new Point(0, 0));
        Point p = bounds.Location;
        p.Offset(location);
        bounds.Location = p;
        bounds.Y -= 1;
        bounds.Width -= 1;
        DropDownFormParameterList dropDownForm = new();
        dropDownForm.SetDropDownItems(values);
        dropDownForm.SelectedObject = cell.Value;
        dropDownForm.CalcBounds(bounds);
        dropDownForm.Tag = cell;
        dropDownForm.Selected += this.RevitParameterValueCell_DropDownFormParameterListSelected;
        dropDownForm.Show(this);
    }

    /// <summary>
    /// Revit値セルでドロップダウンフォーム表示し、選択時のイベントハンドラ
    /// </summary>
    /// <param name="dropDownForm">ドロップダウンフォーム</param>
    /// <param name="value">選択値</param>
    private void RevitParameterValueCell_DropDownFormParameterListSelected(
        Form dropDownForm,
        object value)
    {
        DataGridViewCell cell = dropDownForm.Tag as DataGridViewCell;
        if (cell == null) return;
        DataGridViewRow row = cell.OwningRow;
        if (row == null) return;
        // A value that is not an ElementItem leaves the cell null.
        ElementItem item = value as ElementItem;

        cell.Value = item;

        // 図面パラメータ設定を更新
        this.UpdateToPropertiesSettings();
    }

    /// <summary>
    /// マッピングデータグリッドビューのセル編集完了時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void MappingDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        // 図面パラメータ設定を更新
        this.UpdateToPropertiesSettings();
    }

    /// <summary>
    /// インポートメニュー
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void ImportToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Loads a whole setting file. The current setting is only replaced when Load reports
        // success; otherwise it is kept and an error is shown.
        OpenFileDialog dialog = new()
        {
            Filter = Properties.LanguageText.ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.Filter01"),
            RestoreDirectory = true,
            Multiselect = false,
            Title = Properties.LanguageText.ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.Title01")
        };
        if (dialog.ShowDialog(this)
            != DialogResult.OK)
        {
            return;
        }
        // 図面パラメータ設定を生成
        ImportViewScheduleParameterSetting viewScheduleParameterSetting = new();

        // ダイアログの設定内容をインポート
        if (viewScheduleParameterSetting.Load(dialog.FileName))
        {
            this.viewScheduleParameterSetting = viewScheduleParameterSetting;
            // Redraws the grid for the current tree selection from the loaded setting.
            this.ViewSchedulePropertyTreeView_AfterSelect(this, null);
        }
        else
        {
            MessageBox.Show(
                Properties.LanguageText.ResourceManager.GetString("ImportParametersSettingDialog.ErrorMessage01"),
                this.Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// エクスポートメニュー
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void ExportToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The default file name is a localized prefix plus today's date as yyMMdd.
        // GetUniqueFileName is given the directory, name and extension to choose the suggested
        // name.
        SaveFileDialog dialog = new()
        {
            Filter = Properties.LanguageText.ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.Filter01"),
            RestoreDirectory = true,
            DefaultExt = ".SyrarioLinkToRevitScheduleParameterSetting",
            FileName = Properties.LanguageText.ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.FileName01")
                + DateTime.Today.ToString("yyMMdd"),
            Title = Properties.LanguageText.ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.Title02")
        };
        dialog.FileName = StringConvert.GetUniqueFileName(
            dialog.InitialDirectory,
            dialog.FileName,
            dialog.DefaultExt);

        if (dialog.ShowDialog(this)
            != DialogResult.OK)
        {
            return;
        }

        // 図面パラメータ設定を取得
        ImportViewScheduleParameterSetting viewScheduleParameterSetting = this.viewScheduleParameterSetting;

        // ダイアログの設定内容をエクスポート
        viewScheduleParameterSetting.Save(dialog.FileName);
    }

    /// <summary>
    /// 設定ファイルボタンのボタンクリック時のイベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void SettingFileButton_ButtonClick(object sender, EventArgs e)
    {
        // Opens the import, export and reset menu just below the button.
        this.contextMenuStrip.Show(
            this.settingFileButton,
            0,
            this.settingFileButton.Height);
    }

    /// <summary>
    /// 初期化メニュー
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void ResetToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // [初期化しますか？(I)]
        // [はい(Y)] [いいえ(N)]
        DialogResult result = MessageBox.Show(
            Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Message01"),
            this.resetToolStripMenuItem.Text,
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Information);
        if (result == DialogResult.Yes)
        {
            // 図面パラメータ設定に初期値を設定
            this.viewScheduleParameterSetting = new ImportViewScheduleParameterSetting();

            // 図面パラメータ設定をGUIに設定
            this.ViewSchedulePropertyTreeView_AfterSelect(this, null);
        }
    }

    /// <summary>
    /// フォームロード時の解像度変更イベントハンドラ
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void ImportViewScheduleParameterSettingDialog_Load(object sender, EventArgs e)
    {
        // The fixed left panel width is scaled from 220. For example, a factor of 1.25 gives 275.
        this.splitContainer.SplitterDistance = (int)Calc.Round(220 * FormAttribute.DefaultAutoScaleFactor.Height, 0);
    }

    /// <summary>
    /// 図面要素選択リストのアイテムを表します。
    /// </summary>
    private class ElementItem(Element element)
    {
        /// <summary>
        /// 要素
        /// </summary>
        private Element element = element;

        /// <summary>
        /// Display text for items built from a name only. When an element is given, its Name is
        /// used instead.
        /// </summary>
        private string name;

        /// <summary>
        /// 選択アイテム名称
        /// </summary>
        public ElementItem(string name) : this((Element)null)
        {
            this.name = name;
        }

        /// <summary>
        /// 選択アイテム名称
        /// </summary>
        public string Name
        {
            get
            {
                if (this.element == null)
                {
                    return this.name;
                }
                else
                {
                    return this.element.Name;
                }
            }
        }

        /// <summary>
        /// The grid cells and the drop-down list show this text for each item.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>
    /// 使用されているリソースに、すべてクリーンアップを実行します。
    /// </summary>
    /// <param name="disposing">マネージ リソースを破棄する場合は true を、破棄しない場合は false を指定します。</param>
    protected override void Dispose(bool disposing)
    {
        // Disposes the designer component container when it exists, then lets Form release the
        // rest.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows フォーム デザイナーで生成されたコード

    /// <summary>
    /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディターで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportViewScheduleParameterSettingDialog));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.mappingDataGridView = new SelveFen.Forms.DataGridView();
            this.syrarioPropertyNameColumn = new SelveFen.Forms.DataGridViewCustomTextColumn();
            this.syrarioPropertyValueColumn = new SelveFen.Forms.DataGridViewCustomTextColumn();
            this.revitParameterValueColumn = new SelveFen.Forms.DataGridViewCustomTextColumn();
            this.deleteButton = new SelveFen.Forms.FlatButton();
            this.addButton = new SelveFen.Forms.FlatButton();
            this.viewSchedulePropertyTreeView = new SelveFen.Forms.ThreeStateCheckTreeViewEx();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.settingFileButton = new SelveFen.Forms.FlatButton();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.resetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mappingDataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.viewSchedulePropertyTreeView);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.mappingDataGridView);
            this.splitContainer.Panel2.Controls.Add(this.deleteButton);
            this.splitContainer.Panel2.Controls.Add(this.addButton);
            // 
            // mappingDataGridView
            // 
            this.mappingDataGridView.AllowDrop = true;
            this.mappingDataGridView.AllowUserToAddRows = false;
            this.mappingDataGridView.AllowUserToDeleteRows = false;
            this.mappingDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.mappingDataGridView, "mappingDataGridView");
            this.mappingDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.mappingDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.mappingDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mappingDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.syrarioPropertyNameColumn,
            this.syrarioPropertyValueColumn,
            this.revitParameterValueColumn});
            this.mappingDataGridView.MultiSelect = false;
            this.mappingDataGridView.Name = "mappingDataGridView";
            this.mappingDataGridView.NotSelectColumns = null;
            this.mappingDataGridView.RowHeadersVisible = false;
            this.mappingDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.mappingDataGridView.RowsDownButton = null;
            this.mappingDataGridView.RowsUpButton = null;
            this.mappingDataGridView.RowTemplate.Height = 21;
            this.mappingDataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.MappingDataGridView_CellEndEdit);
            this.mappingDataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.MappingDataGridView_RowsAdded);
            // 
            // syrarioPropertyNameColumn
            // 
            this.syrarioPropertyNameColumn.ButtonText = null;
            this.syrarioPropertyNameColumn.ButtonWidth = 0;
            this.syrarioPropertyNameColumn.FormatString = null;
            resources.ApplyResources(this.syrarioPropertyNameColumn, "syrarioPropertyNameColumn");
            this.syrarioPropertyNameColumn.Name = "syrarioPropertyNameColumn";
            this.syrarioPropertyNameColumn.ReadOnly = true;
            this.syrarioPropertyNameColumn.ShowDropDownButton = true;
            this.syrarioPropertyNameColumn.ShowTextButton = false;
            // 
            // syrarioPropertyValueColumn
            // 
            this.syrarioPropertyValueColumn.ButtonText = null;
            this.syrarioPropertyValueColumn.ButtonWidth = 0;
            this.syrarioPropertyValueColumn.FormatString = null;
            resources.ApplyResources(this.syrarioPropertyValueColumn, "syrarioPropertyValueColumn");
            this.syrarioPropertyValueColumn.Name = "syrarioPropertyValueColumn";
            this.syrarioPropertyValueColumn.ShowDropDownButton = true;
            this.syrarioPropertyValueColumn.ShowTextButton = false;
            // 
            // revitParameterValueColumn
            // 
            this.revitParameterValueColumn.ButtonText = null;
            this.revitParameterValueColumn.ButtonWidth = 0;
            this.revitParameterValueColumn.FormatString = null;
            resources.ApplyResources(this.revitParameterValueColumn, "revitParameterValueColumn");
            this.revitParameterValueColumn.Name = "revitParameterValueColumn";
            this.revitParameterValueColumn.ReadOnly = true;
            this.revitParameterValueColumn.ShowDropDownButton = true;
            this.revitParameterValueColumn.ShowTextButton = false;
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.FlatStyle = false;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Far;
            this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.FlatStyle = false;
            this.addButton.Name = "addButton";
            this.addButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Far;
            this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
            // 
            // viewSchedulePropertyTreeView
            // 
            this.viewSchedulePropertyTreeView.CheckLink = true;
            resources.ApplyResources(this.viewSchedulePropertyTreeView, "viewSchedulePropertyTreeView");
            this.viewSchedulePropertyTreeView.Name = "viewSchedulePropertyTreeView";
            this.viewSchedulePropertyTreeView.RowsDownButton = null;
            this.viewSchedulePropertyTreeView.RowsUpButton = null;
            this.viewSchedulePropertyTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ViewSchedulePropertyTreeView_AfterSelect);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // settingFileButton
            // 
            resources.ApplyResources(this.settingFileButton, "settingFileButton");
            this.settingFileButton.DropDownButton = true;
            this.settingFileButton.FlatStyle = false;
            this.settingFileButton.Name = "settingFileButton";
            this.settingFileButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Far;
            this.settingFileButton.ButtonClick += new System.EventHandler(this.SettingFileButton_ButtonClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripMenuItem1,
            this.resetToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
            this.importToolStripMenuItem.Click += new System.EventHandler(this.ImportToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.ExportToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // resetToolStripMenuItem
            // 
            this.resetToolStripMenuItem.Name = "resetToolStripMenuItem";
            resources.ApplyResources(this.resetToolStripMenuItem, "resetToolStripMenuItem");
            this.resetToolStripMenuItem.Click += new System.EventHandler(this.ResetToolStripMenuItem_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ImportViewScheduleParameterSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.settingFileButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.splitContainer);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportViewScheduleParameterSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ImportViewScheduleParameterSettingDialog_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mappingDataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

    }

    #endregion Windows フォーム デザイナーで生成されたコード
}
