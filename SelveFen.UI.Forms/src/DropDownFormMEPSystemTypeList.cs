/*
 * Shows a drop-down window that lists Revit MEP system types in a grouping grid, grouped by
 * category, and hands the chosen type to the Selected handler when the window closes. The caller
 * fills the rows with SetDropDownItems. It may then preselect a type through SelectedMEPSystemType
 * and place the window with CalcBounds, which measures the row texts. Hovering highlights the row
 * under the cursor, and a left press followed by a release records that row and closes the window.
 * Enter also records the row and closes, while Escape and losing activation close with
 * selectedIndex set to -1. OnClosed then calls the handler only when selectedIndex is zero or
 * more.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DotCAD.Math;
using SelveFen.Forms;
using ControlPaint = SelveFen.Forms.ControlPaint;

namespace SelveFen.UI.Forms
{
    /// <summary>
    /// ドロップダウンフォーム　配管システムリスト
    /// </summary>
    public class DropDownFormMEPSystemTypeList : System.Windows.Forms.Form
    {
        /// <summary>
        /// Each row holds a display name and, through the grid's int indexer, the MEPSystemType it
        /// stands for; group bar rows hold no type.
        /// </summary>
        GroupingDataGridView dataGridView;

        /// <summary>
        /// 列
        /// </summary>
        System.Windows.Forms.DataGridViewTextBoxColumn columnName;

        /// <summary>
        /// コンポーネント
        /// </summary>
        System.ComponentModel.Container components;

        /// <summary>
        /// 閉じられたかどうか
        /// </summary>
        bool closed;

        /// <summary>
        /// 選択されている行のインデックス
        /// </summary>
        int selectedIndex;

        /// <summary>
        /// 項目が選択された時のイベントハンドラ
        /// </summary>
        DropDownFormMEPSystemTypeListSelectedEventHandler eventHandler;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DropDownFormMEPSystemTypeList()
        {
            InitializeComponent();
            SelveFen.LanguageText.SetupDefaultFont(this);
        }

        /// <summary>
        /// フォームを破棄する場合にリソースをクリーンアップします
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // 破棄
                if (components != null)
                {
                    components.Dispose();
                }
                GC.KeepAlive(this);
            }
            base.Dispose(disposing);
        }

        #region コンポーネントの初期化作業
        /// <summary>
        /// 必要なメソッド - コード エディタを使用して変更しないでください。
        /// </summary>
        void InitializeComponent()
        {
            dataGridView = new GroupingDataGridView();
            columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(dataGridView)).BeginInit();
            SuspendLayout();

            // データグリッドビュー
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToResizeColumns = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.ColumnHeadersVisible = false;
            dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { columnName });
            dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            dataGridView.EnabledChildItemIndent = true;
            dataGridView.GroupKeyOrder = null;
            dataGridView.GroupNamesOfKey = null;
            dataGridView.Location = new System.Drawing.Point(0, 0);
            dataGridView.Name = "dataGridView";
            dataGridView.NotSelectColumns = null;
            dataGridView.ReadOnly = true;
            dataGridView.RowHeadersVisible = false;
            dataGridView.RowsDownButton = null;
            dataGridView.RowsUpButton = null;
            dataGridView.RowTemplate.Height = 21;
            dataGridView.Size = new System.Drawing.Size(192, 171);
            dataGridView.TabIndex = 0;
            dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(DataGridView_CellMouseDown);
            dataGridView.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(DataGridView_CellMouseMove);
            dataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(DataGridView_CellMouseUp);

            // columnName
            columnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            columnName.HeaderText = "Column1";
            columnName.Name = "columnName";
            columnName.ReadOnly = true;
            columnName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            columnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

            // フォーム
            System.Drawing.SizeF sizeF = new System.Drawing.SizeF(6F, 12F);
            AutoScaleDimensions = sizeF;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(192, 171);
            ControlBox = false;
            this.Controls.Add(dataGridView);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimumSize = new System.Drawing.Size(100, 100);
            this.Name = "DropDownFormMEPSystemTypeList";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Deactivate += new System.EventHandler(DropDownFormListView_Deactivate);
            ((System.ComponentModel.ISupportInitialize)(dataGridView)).EndInit();
            ResumeLayout(false);
        }
        #endregion コンポーネントの初期化作業

        /// <summary>
        /// 項目が選択された時のイベントハンドラ
        /// </summary>
        public DropDownFormMEPSystemTypeListSelectedEventHandler Selected
        {
            get { return eventHandler; }
            set { eventHandler = value; }
        }

        /// <summary>
        /// 選択されているデータタイプ
        /// </summary>
        public Autodesk.Revit.DB.MEPSystemType SelectedMEPSystemType
        {
            get
            {
                // Reads the row recorded in selectedIndex by a click or Enter, not the grid's
                // current highlight, so -1 or an index past the last row gives null.
                if (0 <= this.selectedIndex && this.selectedIndex < this.dataGridView.Rows.Count)
                {
                    Autodesk.Revit.DB.MEPSystemType mepSystemType = this.dataGridView[this.selectedIndex] as Autodesk.Revit.DB.MEPSystemType;
                    GC.KeepAlive(this);
                    return mepSystemType;
                }
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                // Selection is cleared first, so a null value or a type with no matching row
                // leaves nothing selected; selectedIndex is not changed here.
                dataGridView.ClearSelection();
                if (value == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    if (dataGridView.IsGroupBar(row.Index))
                    {
                        continue;
                    }
                    Autodesk.Revit.DB.MEPSystemType mepSystemType = this.dataGridView[row.Index] as Autodesk.Revit.DB.MEPSystemType;
                    if (mepSystemType == null)
                    {
                        continue;
                    }
                    // Types are matched by element Id, not by reference, so an instance fetched
                    // separately from the listed one still matches; the first matching row wins.
                    if (mepSystemType.Id == value.Id)
                    {
                        row.Selected = true;
                        // Moving the current cell as well as selecting the row lets keyboard
                        // navigation start from the preselected item.
                        dataGridView.CurrentCell = row.Cells[0];
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ドロップダウンアイテムの設定
        /// </summary>
        public Autodesk.Revit.DB.MEPSystemType SetDropDownItems(
            Dictionary<int, Autodesk.Revit.DB.MEPSystemType> items, List<int> categoryFilter, Autodesk.Revit.DB.Document document)
        {
            Autodesk.Revit.DB.MEPSystemType selectedType = null;
            Dictionary<string, string> nameOfGroup = new Dictionary<string, string>();
            List<string> groupNameOfKey = new List<string>();
            // Each id is cast to BuiltInCategory; its enum name becomes the group key and the
            // document's category name the group title, and ids the document has no category for
            // are skipped.
            foreach (int builtInCategory in categoryFilter)
            {
                Autodesk.Revit.DB.Category category = document.Settings.Categories.get_Item(
                    (Autodesk.Revit.DB.BuiltInCategory)builtInCategory);
                if (category != null)
                {
                    string name = ((Autodesk.Revit.DB.BuiltInCategory)builtInCategory).ToString();
                    nameOfGroup[name] = category.Name;
                    groupNameOfKey.Add(name);
                }
            }
            // Group keys are listed in categoryFilter order, so they must be set before rows are
            // added under those keys.
            dataGridView.GroupKeyOrder = groupNameOfKey;
            dataGridView.GroupNamesOfKey = nameOfGroup;


            //ドロップダウンリストの項目をAdd
            foreach (int id in items.Keys)
            {
                // Each item goes under the group key built from its own category's enum name,
                // which matches the keys above; a negative index means no row was added and the
                // item is skipped.
                int index = dataGridView.RowAdd(
                    ((Autodesk.Revit.DB.BuiltInCategory)items[id].Category.Id.IntegerValue).ToString());
                if (00 <= index)
                {
                    dataGridView.Rows[index].Cells[0].Value = items[id].Name;
                    // The type object is stored against the row here and read back by
                    // SelectedMEPSystemType and the loops that skip group bars.
                    dataGridView[index] = items[id];
                }
            }


            // Finds the first data row holding a type, so callers get a default pick; with no such
            // row the result is null.
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                if (dataGridView.IsGroupBar(row.Index))
                {
                    continue;
                }
                Autodesk.Revit.DB.MEPSystemType mepSystemType = this.dataGridView[row.Index] as Autodesk.Revit.DB.MEPSystemType;
                if (mepSystemType == null)
                {
                    continue;
                }
                selectedType = mepSystemType;
                break;
            }
            GC.KeepAlive(this);
            return selectedType;
        }

        /// <summary>
        /// 表示位置、サイズを計算する
        /// </summary>
        public void CalcBounds(System.Drawing.Rectangle cellBounds, bool dropup)
        {
            System.Drawing.Size cellSize = new System.Drawing.Size();
            System.Drawing.Size textSize = new System.Drawing.Size();
            Size border = SystemInformation.BorderSize;
            // Width comes from the widest text of any row, so rows must already be filled by
            // SetDropDownItems.
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                textSize = ControlPaint.MeasureTextItem((String)row.Cells[0].Value, dataGridView.Font);
                if (cellSize.Width < textSize.Width)
                {
                    cellSize.Width = textSize.Width;
                }
            }
            SizeF autoScaleFactor;
            autoScaleFactor = Application.DefaultAutoScaleFactor;
            // Both limits scale with the default auto-scale factor; at a factor of 1.5 the width
            // cap is 1500 and the height 450.
            int scaledWidthLimit = (int)Calc.Round(autoScaleFactor.Width * 1000.0, 0);
            autoScaleFactor = Application.DefaultAutoScaleFactor;
            int scaledHeightItem = (int)Calc.Round(autoScaleFactor.Height * 300.0, 0);
            int borderWidth = border.Width * 2;
            cellSize.Width += borderWidth;
            // Height is a fixed scaled value that does not depend on the row count, so long lists
            // scroll.
            cellSize.Height = scaledHeightItem;
            // Example: text 120 wide, border 1 and scroll bar 17 give 120 + 2 + 17 = 139, which
            // the next check raises to a cell 200 wide.
            cellSize.Width += SystemInformation.VerticalScrollBarWidth;
            // The window is never narrower than the cell it drops from, then is capped at the
            // scaled limit even if that cuts text.
            if (cellSize.Width < cellBounds.Width)
            {
                cellSize.Width = cellBounds.Width;
            }
            if (cellSize.Width > scaledWidthLimit)
            {
                cellSize.Width = scaledWidthLimit;
            }
            // dropup places the window above the cell instead of below it, using the same size.
            if (dropup)
            {
                System.Drawing.Rectangle rectangle = ControlPaint.GetDropUpBounds(cellBounds, cellSize);
                Bounds = rectangle;
            }
            else
            {
                System.Drawing.Rectangle rectangle = ControlPaint.GetDropDownBounds(cellBounds, cellSize);
                Bounds = rectangle;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 表示位置、サイズを計算する
        /// </summary>
        public void CalcBounds(System.Drawing.Rectangle cellBounds)
        {
            // Defaults to opening below the cell.
            this.CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// キーを押した時
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                int selectedIndex = -1;
                // Keeps the last selected non-group row; if none is selected selectedIndex stays
                // -1, so closing fires no handler.
                for (int index = 0; index < this.dataGridView.RowCount; index++)
                {
                    if (!this.dataGridView.IsGroupBar(index))
                    {
                        selectedIndex = (this.dataGridView.Rows[index].Selected ? index : selectedIndex);
                    }
                }
                this.selectedIndex = selectedIndex;
                this.Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                // Escape closes with no selection, so OnClosed skips the handler.
                this.selectedIndex = -1;
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// フォームが表示された時
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// フォームが閉じられた時
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // The closed flag makes the handler run at most once, even if OnClosed is entered
            // again.
            if (!this.closed)
            {
                this.closed = true;
                if (0 <= this.selectedIndex && this.eventHandler != null)
                {
                    this.eventHandler(this, this.SelectedMEPSystemType);
                }
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// フォームが非アクティブになった時
        /// </summary>
        void DropDownFormListView_Deactivate(object sender, EventArgs e)
        {
            // Clicking outside the window closes it as a cancel, with no selection reported.
            this.selectedIndex = -1;
            this.Close();
        }

        /// <summary>
        /// マウスカーソルの位置下にあるセルの上でマウスのボタンが押されたときに発生する
        /// </summary>
        void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Resetting first means a press on a group bar or outside the rows leaves no pending
            // selection for the release.
            this.selectedIndex = -1;
            if (0 <= e.RowIndex && e.RowIndex < dataGridView.RowCount)
            {
                if (dataGridView.IsGroupBar(e.RowIndex))
                {
                    GC.KeepAlive(this);
                    return;
                }

                if ((e.Button & MouseButtons.Left) != 0)
                {
                    int selectedIndex = -1;
                    // Scans from the pressed row down and keeps the last selected data row; hover
                    // has already selected the pressed row, so normally that is the one recorded.
                    for (int index = e.RowIndex; index < this.dataGridView.RowCount; ++index)
                    {
                        if (!this.dataGridView.IsGroupBar(index))
                        {
                            selectedIndex = (this.dataGridView.Rows[index].Selected ? index : selectedIndex);
                        }
                    }
                    dataGridView.Invalidate();
                    this.selectedIndex = selectedIndex;
                    return;
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// マウスカーソルがセルの上を移動したときに発生する
        /// </summary>
        void DataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Every move clears the selection and selectedIndex, so the highlight follows the
            // cursor, and a move between press and release stops the release from closing.
            this.selectedIndex = -1;
            dataGridView.ClearSelection();

            if (0 <= e.RowIndex && e.RowIndex < dataGridView.RowCount)
            {
                if (dataGridView.IsGroupBar(e.RowIndex))
                {
                    GC.KeepAlive(this);
                    return;
                }

                dataGridView.Rows[e.RowIndex].Selected = true;
                dataGridView.CurrentCell = dataGridView.Rows[e.RowIndex].Cells[0];
                GC.KeepAlive(this);
                return;
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// マウスカーソルの位置下にあるセルの上でマウスのボタンが離されたときに発生する
        /// </summary>
        void DataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Closes only after a left press recorded a row; OnClosed then reports it through the
            // handler.
            if ((e.Button & MouseButtons.Left) != 0 && 0 <= this.selectedIndex)
            {
                this.Close();
            }
        }
    }
}
