/*
 * Implements a borderless drop-down form that lists sort keys with their sort directions in a
 * two-column grid and lets the user reorder them and change their directions. The caller fills the
 * grid through SortDirections, which also attaches the drawing and click handlers to each new
 * row's cells. A click on a direction cell cycles its value, and moving a row with the up/down
 * buttons or drag-and-drop builds the proposed order. Each change raises SortChanging with the
 * resulting key-to-direction dictionary, and a handler that sets Cancel makes the form undo the
 * change. The form closes on Enter, Escape or losing activation.
 */
using DotCAD.Math;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms
{
    public class DropDownFormSortSetting : Form
    {
        private DataGridView sortDataGridView;
        private Label label1;
        private FlatButton downButton;
        private FlatButton upButton;
        private Label label2;
        private DataGridViewCustomComboBoxColumn sortKeyColumn;
        private DataGridViewCustomComboBoxColumn sortDirectionColumn;
        private System.ComponentModel.Container components = null;

        /// <summary>表名の辞書</summary>
        private Dictionary<string, string> tableNames;
        /// <summary>ソート方向の辞書</summary>
        private Dictionary<string, string> tableDirections;

        /// <summary>リストから値を選択したセル</summary>
        private DataGridViewCell editingCell;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="tableNames">表名の辞書</param>
        public DropDownFormSortSetting(Dictionary<string, string> tableNames)
        {
            // Stays false until every setup step has finished, so the finally block can tell a
            // failed construction from a successful one.
            bool succeeded = false;
            try
            {
                // デザイナで設定した値を初期化する
                this.InitializeComponent();

                // このメソッド呼出し後に、コントロールが追加、削除される可能性がある
                // 呼出し直後はコントロールが無い状態をさせないために、これより上に記述する
                LanguageText.SetupDefaultFont(this);

                foreach (DataGridViewColumn column in this.sortDataGridView.Columns)
                {
                    // Scales each designer column width by the default auto-scale factor and
                    // rounds it to a whole number; for example, a factor of 1.5 turns a width of
                    // 100 into 150.
                    column.Width = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * column.Width, 0);
                }

                // 引数を受け取る
                this.tableNames = tableNames;

                succeeded = true;
            }
            finally
            {
                // When an exception leaves the constructor early, the partly built form is
                // disposed here before the exception continues up to the caller.
                if (!succeeded)
                {
                    // この中で例外が発生しても、コントロールのリソースは解放される
                    this.Dispose();
                }
            }
        }

        /// <summary>
        /// 使用中のリソースをすべて解放する
        /// </summary>
        /// <param name="disposing">マネージ リソースを解放する場合true</param>
        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on the managed path, and base.Dispose still
            // runs in both cases.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Grid edits are programmatic only, and the key column is read-only, so values change only
        /// through this form's handlers. The up and down buttons are wired to the grid as its
        /// row-move buttons, and a row move raises RowsMoveInsert. Deactivate is bound so that the
        /// form closes when focus leaves it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormSortSetting));
            this.sortDataGridView = new SelveFen.Forms.DataGridView();
            this.sortKeyColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
            this.sortDirectionColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
            this.downButton = new SelveFen.Forms.FlatButton();
            this.upButton = new SelveFen.Forms.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.sortDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // sortDataGridView
            // 
            this.sortDataGridView.AllowDrop = true;
            this.sortDataGridView.AllowUserToAddRows = false;
            this.sortDataGridView.AllowUserToDeleteRows = false;
            this.sortDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.sortDataGridView, "sortDataGridView");
            this.sortDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.sortDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.sortDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sortDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sortKeyColumn,
            this.sortDirectionColumn});
            this.sortDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.sortDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.sortDataGridView.MultiSelect = false;
            this.sortDataGridView.Name = "sortDataGridView";
            this.sortDataGridView.NotSelectColumns = null;
            this.sortDataGridView.RowHeadersVisible = false;
            this.sortDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.sortDataGridView.RowsDownButton = this.downButton;
            this.sortDataGridView.RowsUpButton = this.upButton;
            this.sortDataGridView.RowTemplate.Height = 20;
            this.sortDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sortDataGridView.RowsMoveInsert += new SelveFen.Forms.DataGridViewRowsMoveInsertEventHandler(this.SortDataGridView_RowsMoveInsert);
            // 
            // sortKeyColumn
            // 
            this.sortKeyColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.sortKeyColumn, "sortKeyColumn");
            this.sortKeyColumn.Name = "sortKeyColumn";
            this.sortKeyColumn.ReadOnly = true;
            this.sortKeyColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.sortKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // sortDirectionColumn
            // 
            resources.ApplyResources(this.sortDirectionColumn, "sortDirectionColumn");
            this.sortDirectionColumn.Name = "sortDirectionColumn";
            this.sortDirectionColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.sortDirectionColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.Vertical = true;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.Vertical = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // DropDownFormSortSetting
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sortDataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DropDownFormSortSetting";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Deactivate += new System.EventHandler(this.DropDownFormSortSetting_Deactivate);
            ((System.ComponentModel.ISupportInitialize)(this.sortDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// ソート方向のリストを取得する
        /// </summary>
        /// <returns>ソート方向の辞書</returns>
        public Dictionary<string, string> SortDirections
        {
            get
            {
                // Builds a new dictionary on every read, with one entry per grid row, keyed by
                // column 0 and holding column 1's direction string.
                var sortDirections = new Dictionary<string, string>();

                foreach (DataGridViewRow row in this.sortDataGridView.Rows)
                {
                    // If two rows hold the same key, the assignment lets the later row overwrite
                    // the earlier one instead of throwing.
                    sortDirections[(string)row.Cells[0].Value] = (string)row.Cells[1].Value;
                }

                return sortDirections;
            }

            set
            {
                int index;
                string direction;

                // Appends one row per key without clearing existing rows, so assigning twice adds
                // the keys again.
                foreach (string tableName in value.Keys)
                {
                    index = this.sortDataGridView.Rows.Add();
                    this.sortDataGridView.Rows[index].Cells[0].Value = tableName;
                    direction = null;
                    if (!value.TryGetValue(tableName, out direction))
                    {
                        direction = "NONE";
                    }
                    this.sortDataGridView.Rows[index].Cells[1].Value = direction;
                    ((DataGridViewCustomComboBoxCell)this.sortDataGridView.Rows[index].Cells[0]).DrawItem
                        += new DataGridViewCellPaintingEventHandler(this.SortKeyCell_DrawItem);
                    // Only the direction cell gets the DropDown handler, so a click on it is what
                    // cycles the direction.
                    var cell = (DataGridViewCustomComboBoxCell)this.sortDataGridView.Rows[index].Cells[1];
                    cell.DrawItem
                        += new DataGridViewCellPaintingEventHandler(this.SortDirectionCell_DrawItem);
                    cell.DropDown
                        += new EventHandler(this.SortDirectionCell_DropDown);
                }
            }
        }

        /// <summary>
        /// 現在選択されているソート方向を取得する
        /// </summary>
        /// <returns>選択されているソート方向</returns>
        public string SelectedDirection
        {
            get
            {
                // Returns the column-0 key of the first selected row, not a direction string, and
                // returns an empty string when no row is selected.
                if (0 < this.sortDataGridView.SelectedRows.Count)
                {
                    foreach (DataGridViewRow row in this.sortDataGridView.SelectedRows)
                    {
                        return (string)row.Cells[0].Value;
                    }
                }
                return "";
            }

            set
            {
                // Selects the first row whose key equals the given value and makes its direction
                // cell current; if no row matches, the selection is left unchanged.
                foreach (DataGridViewRow row in this.sortDataGridView.Rows)
                {
                    if ((string)row.Cells[0].Value == value)
                    {
                        row.Selected = true;
                        this.sortDataGridView.CurrentCell = row.Cells[1];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// ソートが変更されたときに呼び出されるイベント
        /// </summary>
        public event DropDownFormSortChangingEventHandler SortChanging;

        /// <summary>
        /// ソートが変更されたときに呼び出されるイベントを発生させる
        /// </summary>
        /// <param name="sender">このイベントを発生するオブジェクト</param>
        /// <param name="e">イベントのデータ</param>
        protected void raise_SortChanging(object sender, DropDownFormSortChangingEventArgs e)
        {
            // Copies the delegate to a local first, so the null check and the call both use the
            // same subscriber list.
            var del = this.SortChanging;
            if (del != null) del(sender, e);
        }

        /// <summary>
        /// ドロップ・ダウンのサイズを計算する
        /// </summary>
        /// <param name="cellBounds">親のデータグリッドのセルの大きさ</param>
        /// <param name="dropup">親のデータグリッドのセルが下限にかかる時true</param>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            // Uses the form's current size unchanged; only the position is derived from the cell
            // bounds.
            Size dropDownSize = new Size();
            dropDownSize.Width = this.Width;
            dropDownSize.Height = this.Height;

            // When dropup is true, the form is placed by the drop-up helper so that it opens above
            // the cell instead of below it.
            if (dropup)
            {
                var bounds = ControlPaint.GetDropUpBounds(cellBounds, dropDownSize);
                this.Bounds = bounds;
            }
            else
            {
                var bounds = ControlPaint.GetDropDownBounds(cellBounds, dropDownSize);
                this.Bounds = bounds;
            }
        }

        /// <summary>
        /// ドロップ・ダウンのサイズを計算する
        /// </summary>
        /// <param name="cellBounds">親のデータグリッドのセルの大きさ</param>
        public void CalcBounds(Rectangle cellBounds)
        {
            CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// Enterキーで判定して閉じる
        /// </summary>
        /// <param name="keyData">キーコード</param>
        /// <returns>true:処理を完了</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter and Escape both just close the form. Each change was already written to the
            // grid and reported through SortChanging when it happened, so closing neither commits
            // nor discards anything.
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// ビューが表示された直後に発生するイベント
        /// </summary>
        /// <param name="e">イベントのデータ</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// ビューが閉じられた直後に発生するイベント
        /// </summary>
        /// <param name="e">イベントのデータ</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// ソート表示部のセルが描画される前に発生するイベント
        /// </summary>
        /// <param name="sender">このイベントを発生したオブジェクト</param>
        /// <param name="e">イベントのデータ</param>
        private void SortKeyCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            string name = null;

            Color foreColor;
            Color backColor;

            // A selected row is painted with the cell style's selection colors; otherwise the
            // normal colors are used.
            bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;

            if (isSelected)
            {
                foreColor = e.CellStyle.SelectionForeColor;
                backColor = e.CellStyle.SelectionBackColor;
            }
            else
            {
                foreColor = e.CellStyle.ForeColor;
                backColor = e.CellStyle.BackColor;
            }

            var key = (string)e.Value;
            name = null;
            // Shows the display name that tableNames maps the key to, and falls back to an error
            // text when the key is not in the dictionary.
            if (!this.tableNames.TryGetValue(key, out name))
            {
                name = LanguageText.DropDownFormSortSetting.Text01; // エラー
            }

            var bounds = e.CellBounds;

            // 文字列基準で上下中央で表示する
            ControlPaint.DrawTextItem(e.Graphics, name, e.CellStyle.Font, bounds, foreColor, backColor);
        }

        /// <summary>
        /// ソート方向表示部のセルが描画される前に発生するイベント
        /// </summary>
        /// <param name="sender">このイベントを発生したオブジェクト</param>
        /// <param name="e">イベントのデータ</param>
        private void SortDirectionCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            string name;

            bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;

            var foreColor = e.CellStyle.ForeColor;
            var backColor = e.CellStyle.BackColor;

            // Only "ASC" and "DESC" get their own labels; "NONE" and any other value show the
            // no-sort text.
            var dir = (string)e.Value;
            if (dir == "ASC")
            {
                name = LanguageText.DropDownFormSortSetting.Text02; // "昇順";
            }
            else if (dir == "DESC")
            {
                name = LanguageText.DropDownFormSortSetting.Text03; // "降順";
            }
            else
            {
                name = LanguageText.DropDownFormSortSetting.Text04; // "ソートなし";
            }

            // A selected direction cell is drawn as a button using the cell's current button
            // state, and Handled is set. A sender that is not the custom combo cell returns early
            // without drawing.
            if (isSelected)
            {
                var sortDirectionCell = sender as DataGridViewCustomComboBoxCell;
                if (sortDirectionCell == null)
                {
                    return;
                }

                var bounds = e.CellBounds;

                ControlPaint.DrawButton(e.Graphics, bounds, name, backColor, sortDirectionCell.ButtonState);
                e.Handled = true;
            }
            else
            {
                // Unlike the key column, an unselected direction cell keeps its normal colors, and
                // its text is centered horizontally.
                var bounds = e.CellBounds;

                // 文字列基準で上下中央で表示する
                ControlPaint.DrawTextItem(e.Graphics, name, e.CellStyle.Font, bounds, foreColor, backColor, System.Drawing.StringAlignment.Center);
            }
        }

        /// <summary>
        /// ソート方向のドロップ・ダウンを開いた後に発生するイベント
        /// </summary>
        /// <param name="sender">このイベントを発生したオブジェクト</param>
        /// <param name="e">イベントのデータ</param>
        private void SortDirectionCell_DropDown(object sender, EventArgs e)
        {
            var cell = sender as DataGridViewCell;
            if (cell != null)
            {
                var cellBounds = this.sortDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
                var offset = this.sortDataGridView.PointToScreen(new Point(0, 0));
                var location = cellBounds.Location;
                location.Offset(offset);
                cellBounds.Location = location;
                cellBounds.Y -= 1;
                cellBounds.Width -= 1;

                // Cycles ASC, then DESC, then NONE, then back to ASC. Any other value is left as
                // it is, but the change event still fires; a handler that cancels restores the
                // previous direction.
                var oldValue = cell.Value;
                if ((string)cell.Value == "ASC")
                {
                    cell.Value = "DESC";
                }
                else if ((string)cell.Value == "DESC")
                {
                    cell.Value = "NONE";
                }
                else if ((string)cell.Value == "NONE")
                {
                    cell.Value = "ASC";
                }
                // Repaints the cell immediately so the new direction label appears before any
                // handler reacts.
                this.sortDataGridView.InvalidateCell(cell);

                // Handlers receive the full dictionary as read from the grid, which already holds
                // the cycled value.
                var eventArgs = new DropDownFormSortChangingEventArgs(this.SortDirections);
                raise_SortChanging(this, eventArgs);

                if (eventArgs.Cancel)
                {
                    // A cancelled change puts back the earlier value and repaints the cell, so the
                    // grid matches what the handler accepted.
                    cell.Value = oldValue;
                    this.sortDataGridView.InvalidateCell(cell);
                }
            }
        }

        /// <summary>
        /// 値を選択したとき
        /// </summary>
        /// <param name="dropDownForm">値を選択したドロップ・ダウン・フォーム</param>
        /// <param name="value">値</param>
        private void DropDownFormListBox_Selected(Form dropDownForm, object value)
        {
            // Works only while editingCell is set. It writes the chosen value, raises SortChanging
            // with the resulting directions, restores the old value if the change is cancelled,
            // and then clears editingCell so a later call does nothing.
            var cell = this.editingCell;
            if (cell != null)
            {
                var oldValue = (string)cell.Value;

                this.editingCell.Value = value;

                var eventArgs = new DropDownFormSortChangingEventArgs(this.SortDirections);
                raise_SortChanging(this, eventArgs);

                if (eventArgs.Cancel)
                {
                    this.editingCell.Value = oldValue;
                }

                this.editingCell = null;
            }
        }

        /// <summary>
        /// アクティブでなくなったときに発生するイベント
        /// </summary>
        /// <param name="sender">このイベントを発生したオブジェクト</param>
        /// <param name="e">イベントのデータ</param>
        private void DropDownFormSortSetting_Deactivate(object sender, EventArgs e)
        {
            // Losing activation, for example when the user clicks outside, closes the form like
            // Enter or Escape.
            Close();
        }

        /// <summary>
        /// 行を移動した後に発生するイベント
        /// </summary>
        /// <param name="sender">このイベントを発生したオブジェクト</param>
        /// <param name="e">イベントのデータ</param>
        private void SortDataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            // Builds the order the grid would have after the move, adding entries in that order:
            // rows before the target, then the moved row, then the remaining rows. The moved row
            // is skipped in both loops. Example: with rows A, B, C and C (index 2) moved to target
            // 0, the first loop adds nothing, C is added, and the second loop adds A and B, giving
            // C, A, B.
            var sortDirections = new Dictionary<string, string>();
            int index;

            // Only the first moved row index is used, so the order is built for moving one row.
            var currentIndex = e.RowIndexes[0];

            for (index = 0; index < e.TargetRowIndex; index++)
            {
                if (index != currentIndex)
                {
                    sortDirections[(string)this.sortDataGridView.Rows[index].Cells[0].Value] = (string)this.sortDataGridView.Rows[index].Cells[1].Value;
                }
            }

            sortDirections[(string)this.sortDataGridView.Rows[currentIndex].Cells[0].Value] = (string)this.sortDataGridView.Rows[currentIndex].Cells[1].Value;

            for (index = e.TargetRowIndex; index < this.sortDataGridView.RowCount; index++)
            {
                if (index != currentIndex)
                {
                    sortDirections[(string)this.sortDataGridView.Rows[index].Cells[0].Value] = (string)this.sortDataGridView.Rows[index].Cells[1].Value;
                }
            }

            var eventArgs = new DropDownFormSortChangingEventArgs(sortDirections);
            raise_SortChanging(this, eventArgs);
            if (eventArgs.Cancel)
            {
                // On cancel, the form sets Manually on the event data instead of changing the rows
                // itself.
                e.Manually = true;
            }
        }
    }
}
