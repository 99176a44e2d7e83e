/*
 * Shows MEP curve types in a borderless tool-window drop-down whose grid groups rows under their
 * family name, and reports the type the user picks. SetDropDownItems fills the grid, and
 * CalcBounds sizes and places the form against a cell before it is shown. Hovering selects the row
 * under the cursor, and a left click, Enter, Escape or losing activation closes the form. Each
 * path to closing first sets selectedIndex, and OnClosed turns a non-negative index into one call
 * of the Selected handler with the chosen type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using DotCAD.Math;
using SelveFen.Forms;
using ControlPaint = SelveFen.Forms.ControlPaint;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.UI.Forms
{
    /// <summary>
    /// ダウンドロップフォーム : MEPCurveTypeのdataGridView
    /// </summary>
    public partial class DropDownFormMEPCurveTypeList : Form
    {
        /// <summary>
        /// Set on the first OnClosed so the Selected handler is raised at most once.
        /// </summary>
        private bool closed; // closing event done once
        /// <summary>
        /// Grid row index of the chosen type, or -1 for a cancel or no choice, in which case
        /// OnClosed raises nothing. It starts at 0 until a key, mouse or deactivate handler
        /// overwrites it.
        /// </summary>
        private int selectedIndex;
        private DropDownFormMEPCurveTypeListSelectedEventHandler eventHandler;
        public DropDownFormMEPCurveTypeList()
        {
            // If building the controls or applying the font fails, the half-built form is disposed
            // before the exception is rethrown.
            try
            {
                InitializeComponent();
                LanguageText.SetupDefaultFont(this);
            }
            catch
            {
                Dispose(true);
                throw;
            }

        }

        /// <summary>
        /// 選択イベント
        /// </summary>
        public DropDownFormMEPCurveTypeListSelectedEventHandler Selected
        {
            get { return eventHandler; }
            set { eventHandler = value; }
        }

        /// <summary>
        /// 選択されているMEPCurveType
        /// </summary>
        public MEPCurveType SelectedMEPCurveType
        {
            get
            {
                // Returns the object stored on the row at selectedIndex; a group bar or any object
                // that is not an MEPCurveType yields null through the as cast.
                if (selectedIndex >= 0
                    && selectedIndex < this.dataGridView.Rows.Count)
                {
                    return dataGridView[selectedIndex] as MEPCurveType;
                }
                return null;
            }
            set
            {
                // Clearing first means null or an unknown type leaves no row selected; matching is
                // by element Id, and only the first match is selected and made current.
                // selectedIndex is not changed here.
                this.dataGridView.ClearSelection();
                if (value == null) return;
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    if (this.dataGridView.IsGroupBar(row.Index)) continue;
                    MEPCurveType selectItem = dataGridView[row.Index] as MEPCurveType;
                    if (selectItem == null) continue;
                    if (selectItem.Id == value.Id)
                    {
                        row.Selected = true;
                        this.dataGridView.CurrentCell = row.Cells[0];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// ドロップダウン表示項目を設定する
        /// </summary>
        /// <param name="items">表示アイテムリスト</param>
        /// <returns>最初に表示されるMEPCurveType</returns>
        public MEPCurveType SetDropDownItems(Dictionary<int, MEPCurveType> items)
        {
            foreach (int key in items.Keys)
            {
                // RowAdd places the row under the group for the family name and returns its index,
                // or a negative number when no row was added, and such items are skipped. The cell
                // shows the type name, and the indexer keeps the MEPCurveType for later lookup.
                // Rows follow the dictionary's enumeration order.
                int rowNo = this.dataGridView.RowAdd(items[key].FamilyName);
                if(rowNo >= 0)
                {
                    this.dataGridView.Rows[rowNo].Cells[0].Value = items[key].Name;
                    this.dataGridView[rowNo] = items[key];

                }
            }
            // Despite its name, lastElem ends as the first non-group row holding an MEPCurveType,
            // or null when there is none.
            MEPCurveType lastElem = null;
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                if (this.dataGridView.IsGroupBar(row.Index)) continue;
                lastElem = dataGridView[row.Index] as MEPCurveType;
                if (lastElem == null) continue;
                break;
            }
            return lastElem;
        }

        /// <summary>
        /// ドロップダウンの表示位置の計算
        /// </summary>
        /// <param name="cellBounds">表示するセルの境界</param>
        /// <param name="dropup">上方向表示有無</param>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            // The width starts as the widest first-column text over all rows, measured in the grid
            // font.
            Size szBounds = new System.Drawing.Size();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                Size itemSize = ControlPaint.MeasureTextItem(row.Cells[0].Value as string,
                    this.dataGridView.Font);
                if (szBounds.Width < itemSize.Width)
                    szBounds.Width = itemSize.Width;
            }

            // 最大サイズ調整
            int maxWidth = (int)Calc.Round(Application.DefaultAutoScaleFactor.Width * 1000, 0);
            int maxHeight = (int)Calc.Round(Application.DefaultAutoScaleFactor.Height * 300, 0);
            // Both side borders and one scrollbar width are added, and the height is always the
            // fixed cap. Example at factor 1 with a 1-pixel border and a 17-pixel scrollbar:
            // widest text 150 gives 150+2+17=169 wide and 300 high.
            int borderSize = SystemInformation.BorderSize.Width * 2;
            szBounds.Width += borderSize;
            szBounds.Height = maxHeight;

            // スクロールバーの幅追加
            szBounds.Width += SystemInformation.VerticalScrollBarWidth;

            // (2)もし幅がセルを含んでいるよりも小さいなら、大きくする
            if (szBounds.Width < cellBounds.Width)
                szBounds.Width = cellBounds.Width;
            // 幅の最大幅制限
            if (szBounds.Width > maxWidth)
                szBounds.Width = maxWidth;
            // Calculate drop-down/up bounds
            if (dropup)
            {
                // The cell width acts as a floor and maxWidth as a ceiling; the ceiling is applied
                // last, so it wins when the cell is wider than maxWidth. dropup places the form
                // above the cell instead of below, and the rectangle replaces the form's bounds.
                Rectangle bounds = ControlPaint.GetDropUpBounds(cellBounds, szBounds);
                this.Bounds = bounds;
            }
            else
            {
                Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, szBounds);
                this.Bounds = bounds;
            }
        }

        /// <summary>
        /// ドロップダウンの表示位置の計算
        /// </summary>
        /// <param name="cellBounds">表示するセルの境界</param>
        public void CalcBounds(Rectangle cellBounds)
        {
            // Defaults to opening below the cell.
            CalcBounds(cellBounds, false);
        }


        #region OverrideMethod
        /// <summary>
        /// ダイアログのキー処理
        /// </summary>
        /// <param name="keyData">キー情報</param>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                // 返車はOK
                int selectedIndex = -1;
                // Enter takes the last selected non-group row, or -1 when none is selected, so
                // OnClosed then reports nothing.
                for (int bi = 0; bi < this.dataGridView.RowCount; bi++)
                {
                    if(this.dataGridView.IsGroupBar(bi))
                        continue;
                    if (this.dataGridView.Rows[bi].Selected)
                        selectedIndex = bi;
                }
                this.selectedIndex = selectedIndex;
                this.Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                // ESCキーでキャンセル
                this.selectedIndex = -1;
                this.Close();
                return true;
            }

            // Other keys keep the standard dialog handling.
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// ダイアログ表示イベント
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// ダイアログクローズイベント
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // The Selected handler runs before base.OnClosed raises the Closed event, and only on
            // the first pass.
            if (!this.closed)
            {
                this.closed = true;
                // 選択されている場合はイベントを送信する
                if (this.selectedIndex >= 0 && this.eventHandler != null)
                {
                    eventHandler(this, this.SelectedMEPCurveType);
                }
            }
            base.OnClosed(e);
        }
        #endregion


        #region eventMethod
        private void DropDownFormListView_Deactivate(object sender, EventArgs e)
        {
            // Losing activation closes the form as a cancel.
            this.selectedIndex = -1;
            this.Close();
        }

        private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A press first cancels any choice, and only a left press on an item row sets one. The
            // scan from the pressed row downward keeps the last selected row, which the hover
            // handler has normally made the pressed row itself.
            this.selectedIndex = -1;

            if (e.RowIndex >= 0 && e.RowIndex < this.dataGridView.RowCount)
            {
                if (this.dataGridView.IsGroupBar(e.RowIndex))
                    return;

                if ((e.Button & MouseButtons.Left) != 0)
                {
                    int selectedIndex = -1;
                    for (int bi = e.RowIndex; bi < this.dataGridView.RowCount; bi++)
                    {
                        if (this.dataGridView.IsGroupBar(bi))
                            continue;
                        if (this.dataGridView.Rows[bi].Selected)
                        {
                            selectedIndex = bi;
                        }
                    }
                    // Repaints so the shown selection matches the recorded choice.
                    this.dataGridView.Invalidate();
                    this.selectedIndex = selectedIndex;
                }
            }
        }

        private void DataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Every move, including one with a button held, clears the choice and re-selects the
            // row under the cursor, so moving between press and release cancels the click. Group
            // bars and positions outside rows leave nothing selected.
            this.selectedIndex = -1;
            this.dataGridView.ClearSelection();

            if (e.RowIndex >= 0 && e.RowIndex < this.dataGridView.RowCount)
            {
                if (this.dataGridView.IsGroupBar(e.RowIndex))
                {
                    return;
                }
                this.dataGridView.Rows[e.RowIndex].Selected = true;
                this.dataGridView.CurrentCell = this.dataGridView.Rows[e.RowIndex].Cells[0];
            }
        }

        private void DataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only a left release after a press that chose a row closes the form, and OnClosed
            // then reports that row.
            if ((e.Button & MouseButtons.Left) != 0 && this.selectedIndex >= 0)
            {
                this.Close();
            }
        }
        #endregion
    }
}
