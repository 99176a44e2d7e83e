/*
 * A dropdown form shows a two-column grid in which each row pairs a sort key with a direction
 * string ("ASC", "DESC" or "NONE"). The caller fills the rows through the SortDirections setter,
 * which also attaches custom drawing and click handlers to each row's cells. Clicking a direction
 * cell cycles its value, and dragging a row or using the up/down buttons reorders rows. Each such
 * change is offered to SortChanging subscribers as a complete key-to-direction dictionary, and a
 * subscriber can cancel it. The form positions itself against a cell rectangle through CalcBounds
 * and closes on Return, Escape or loss of activation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DotCAD.Math;

namespace SelveFen.UI.Forms
{
    /// <summary>
    /// Dropdown Form for Sort Setting.
    /// </summary>
    public class DropDownFormSortSetting : Form
    {
        #region Forms Items Declarations
        private DataGridView sortDataGridView;
        private System.Windows.Forms.Label label1;
        private FlatButton downButton;
        private FlatButton upButton;
        private System.Windows.Forms.Label label2;
        private DataGridViewCustomComboBoxColumn sortKeyColumn;
        private DataGridViewCustomComboBoxColumn sortDirectionColumn;
        #endregion

        #region Private Field Declarations
        private System.ComponentModel.Container components;
#pragma warning disable
        /// <summary>
        /// Maps a sort key to the text shown in its row; SortKeyCell_DrawItem reads it on every
        /// paint, and a key missing here is drawn with a fallback localized text.
        /// </summary>
        private Dictionary<string, string> tableNames;
        private Dictionary<string, string> tableDirections;
        /// <summary>
        /// Cell whose value DropDownFormListBox_Selected replaces; that method clears the field
        /// after each use.
        /// </summary>
        private DataGridViewCell editingCell;
#pragma warning restore
        #endregion

        /// <summary>
        /// Constructor for DropDownFormSortSetting.
        /// </summary>
        /// <param name="tableNames">Display names of the sort keys.</param>
        public DropDownFormSortSetting(Dictionary<string, string> tableNames)
        {
            // If any setup step throws, the half-built form is disposed before the exception is
            // rethrown, so the caller never receives an instance.
            try
            {
                InitializeComponent();
                DotCAD.LanguageText.SetupDefaultFont(this);
                foreach (DataGridViewColumn c in this.sortDataGridView.Columns)
                {
                    // Scales each designer column width by the default auto-scale width factor and
                    // rounds to a whole pixel; for example, 100 at a factor of 1.25 becomes 125.
                    c.Width = (int)DotCAD.Math.Calc.Round(Application.DefaultAutoScaleFactor.Width * c.Width, 0);
                }
                // The dictionary is kept by reference, so later changes the caller makes to it
                // show up the next time a key cell is painted.
                this.tableNames = tableNames;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }
        #region Component Designer Generated Code.
        /// <summary>
        /// The grid is edited only from code, and rows move by drag and drop or through the linked
        /// up/down buttons; both RowsMoveInsert and Deactivate are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormSortSetting));
            this.sortDataGridView = new DataGridView();
            this.sortKeyColumn = new DataGridViewCustomComboBoxColumn();
            this.sortDirectionColumn = new DataGridViewCustomComboBoxColumn();
            this.downButton = new FlatButton();
            this.upButton = new FlatButton();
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
            this.sortDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            this.sortDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sortDataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.sortKeyColumn,
            this.sortDirectionColumn});
            this.sortDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.sortDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.sortDataGridView.MultiSelect = false;
            this.sortDataGridView.Name = "sortDataGridView";
            this.sortDataGridView.NotSelectColumns = null;
            this.sortDataGridView.RowHeadersVisible = false;
            this.sortDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.sortDataGridView.RowsDownButton = this.downButton;
            this.sortDataGridView.RowsUpButton = this.upButton;
            this.sortDataGridView.RowTemplate.Height = 20;
            this.sortDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.sortDataGridView.RowsMoveInsert += new DataGridViewRowsMoveInsertEventHandler(this.SortDataGridView_RowsMoveInsert);
            // 
            // sortKeyColumn
            // 
            this.sortKeyColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.sortKeyColumn, "sortKeyColumn");
            this.sortKeyColumn.Name = "sortKeyColumn";
            this.sortKeyColumn.ReadOnly = true;
            this.sortKeyColumn.Resizable = DataGridViewTriState.False;
            this.sortKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // sortDirectionColumn
            // 
            resources.ApplyResources(this.sortDirectionColumn, "sortDirectionColumn");
            this.sortDirectionColumn.Name = "sortDirectionColumn";
            this.sortDirectionColumn.Resizable = DataGridViewTriState.False;
            this.sortDirectionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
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
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sortDataGridView);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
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
        /// Disposing components sits in a try block so that base.Dispose still runs if it throws;
        /// the finalizer path skips components and calls only base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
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
        #endregion
        /// <summary>
        /// Sort direction.
        /// </summary>
        public Dictionary<string, string> SortDirections
        {
            get
            {
                // A new dictionary is built on every read, so changing the result does not touch
                // the grid; if two rows share a key, the lower row's direction wins.
                Dictionary<string, string> directions = new Dictionary<string, string>();
                foreach (DataGridViewRow row in this.sortDataGridView.Rows)
                {
                    directions[(string)row.Cells[0].Value] = (string)row.Cells[1].Value;
                }
                return directions;
            }
            set
            {
                // Rows are appended and existing rows are never cleared, so assigning this
                // property a second time adds a further set of rows.
                foreach (string name in value.Keys)
                {
                    int index = this.sortDataGridView.Rows.Add();
                    this.sortDataGridView.Rows[index].Cells[0].Value = name;
                    string direction = null;
                    if (!value.TryGetValue(name, out direction))
                    {
                        direction = "NONE";
                    }
                    this.sortDataGridView.Rows[index].Cells[1].Value = direction;
                    ((DataGridViewCustomComboBoxCell)this.sortDataGridView.Rows[index].Cells[0]).DrawItem += this.SortKeyCell_DrawItem;
                    DataGridViewCustomComboBoxCell directionCell = (DataGridViewCustomComboBoxCell)this.sortDataGridView.Rows[index].Cells[1];
                    directionCell.DrawItem += this.SortDirectionCell_DrawItem;
                    directionCell.DropDown += this.SortDirectionCell_DropDown;
                }
            }
        }
        /// <summary>
        /// The sort direction corresponding to the selected line.
        /// </summary>
        public string SelectedDirection
        {
            get
            {
                // MultiSelect is off, so at most one row is selected; this returns the key in
                // column 0 of that row, or an empty string when no row is selected.
                if (this.sortDataGridView.SelectedRows.Count == 0) return "";
                foreach (DataGridViewRow row in this.sortDataGridView.SelectedRows)
                {
                    return (string)row.Cells[0].Value;
                }
                return "";
            }
            set
            {
                // Selects the first row whose key equals value and makes its direction cell
                // current; if no key matches, the selection is left as it was.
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
        /// Occurs before sort change.
        /// </summary>
        public event DropDownFormSortChangingEventHandler SortChanging;
        #region Event Raise Methods
        /// <summary>
        /// Method to raise SortChanging event.
        /// </summary>
        /// <param name="sender">EventHandler sender object.</param>
        /// <param name="e">DropDownFormSortChangingEventArgs object.</param>
        protected void OnSortChanging(object sender, DropDownFormSortChangingEventArgs e)
        {
            // Raising the event with no subscribers does nothing, so the change that triggered it
            // stands.
            if (this.SortChanging != null)
                this.SortChanging(sender, e);
        }
        #endregion
        /// <summary>
        /// Calculate the display coordinates. 
        /// WinFormsにおけるコンボボックスの表示座標を求め、設定する
        /// </summary>
        /// <param name="cellBounds">Cell Rectangle 表示座標</param>
        /// <param name="dropup">Invert Top and Bottom 上下反転オプション
        /// <example>
        /// Set the location of the cell or the location of the dropdown list. 
        /// セルの下部に合わせて表示するか、逆に上部に合わせて表示するか設定する。
        /// </example>
        /// </param>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            // The form's current size and the cell rectangle go to the helper chosen by dropup,
            // and the rectangle it returns becomes the form's bounds.
            Size sz = new Size();
            sz.Width = this.Width;
            sz.Height = this.Height;
            if (dropup)
            {
                this.Bounds = ControlPaint.GetDropUpBounds(cellBounds, sz);
            }
            else
            {
                this.Bounds = ControlPaint.GetDropDownBounds(cellBounds, sz);
            }
        }
        /// <summary>
        /// Calculate the display coordinates. 
        /// WinFormsにおけるコンボボックスの表示座標を求め、設定する（下方向）
        /// </summary>
        /// <param name="cellBounds">Cell Rectangle 表示座標</param>
        public void CalcBounds(Rectangle cellBounds)
        {
            // With no direction given, the form is placed as a drop-down rather than a drop-up.
            this.CalcBounds(cellBounds, false);
        }
        /// <summary>
        /// Override Form.ProcessDialogKey method. 
        /// WinFormのProcessDialogKeyメソッドをオーバーライド
        /// </summary>
        /// <param name="keyData"> キーの状態</param>
        /// <returns>処理済み かどうか</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Return and Escape both just close the form; changes that SortChanging already
            // accepted are not rolled back by either key.
            if (keyData == Keys.Return)
            {
                this.Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
        #region Control Event Procedures
        private void SortKeyCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            string displayValue = null;
            // Selection colors are used while the row is selected, so the key text follows the
            // full-row highlight.
            Color backColor = (e.State & DataGridViewElementStates.Selected) != 0 ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;
            Color foreColor = (e.State & DataGridViewElementStates.Selected) != 0 ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            string tableName = (string)e.Value;
            displayValue = null;
            // A key not found in tableNames is drawn with the Text01 fallback instead of failing.
            if (!this.tableNames.TryGetValue(tableName, out displayValue))
            {
                displayValue = LanguageText.DropDownFormSortSetting.Text01;
            }
            Rectangle cellRect = e.CellBounds;
            ControlPaint.DrawTextItem(e.Graphics, displayValue, e.CellStyle.Font, cellRect, foreColor, backColor);
        }
        private void SortDirectionCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            string displayValue;
            // A selected direction cell is drawn as a button using the cell's ButtonState and is
            // marked handled; an unselected one is drawn as centered text.
            bool isDropDown = (e.State & DataGridViewElementStates.Selected) != 0;
            Color foreColor = e.CellStyle.ForeColor;
            Color backColor = e.CellStyle.BackColor;
            string direction = (string)e.Value;
            // Any value other than "ASC" or "DESC", including null, is displayed with the same
            // text (Text04) as "NONE".
            if (direction == "ASC")
            {
                displayValue = LanguageText.DropDownFormSortSetting.Text02;
            }
            else if (direction == "DESC")
            {
                displayValue = LanguageText.DropDownFormSortSetting.Text03;
            }
            else
            {
                displayValue = LanguageText.DropDownFormSortSetting.Text04;
            }
            if (isDropDown)
            {
                DataGridViewCustomComboBoxCell cell = sender as DataGridViewCustomComboBoxCell;
                // A sender that is not a custom combo cell is left unpainted by this handler.
                if (cell == null) return;
                Rectangle fillrect = e.CellBounds;
                ControlPaint.DrawButton(e.Graphics, fillrect, displayValue, backColor, cell.ButtonState);
                e.Handled = true;
            }
            else
            {
                Rectangle textrect = e.CellBounds;
                ControlPaint.DrawTextItem(e.Graphics, displayValue, e.CellStyle.Font, textrect, foreColor, backColor, StringAlignment.Center);
            }
        }
        private void SortDirectionCell_DropDown(object sender, EventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                Rectangle cellrect = this.sortDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);

                Point zeroPoint = new Point(0, 0);
                Point originScreen = this.sortDataGridView.PointToScreen(zeroPoint);

                Point loc = cellrect.Location;
                loc.Offset(originScreen);
                cellrect.Location = loc;
                cellrect.Y -= 1;
                cellrect.Width -= 1;
                object oldValue = cell.Value;
                // Each click cycles the direction ASC → DESC → NONE → ASC; a value outside these
                // three is left unchanged but is still reported below.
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
                // The cell is repainted before subscribers are notified, and the dictionary they
                // receive already holds the new direction.
                this.sortDataGridView.InvalidateCell(cell);
                // This change is reported after it is applied; a handler that cancels restores
                // the previous direction.
                DropDownFormSortChangingEventArgs e2 = new DropDownFormSortChangingEventArgs(this.SortDirections);
                this.OnSortChanging(this, e2);
                // On cancel, the saved value is restored and the cell is repainted again, so the
                // grid shows the previous direction.
                if (e2.Cancel)
                {
                    cell.Value = oldValue;
                    this.sortDataGridView.InvalidateCell(cell);
                }
            }
        }
        private void DropDownFormListBox_Selected(Form dropDownForm, object value)
        {
            DataGridViewCell cell = this.editingCell;
            if (cell != null)
            {
                // The previous text is saved so that a cancelling subscriber can have it restored;
                // this path does not repaint the cell.
                string oldText = (string)cell.Value;
                this.editingCell.Value = value;
                DropDownFormSortChangingEventArgs e2 = new DropDownFormSortChangingEventArgs(this.SortDirections);
                this.OnSortChanging(this, e2);
                if (e2.Cancel)
                {
                    this.editingCell.Value = oldText;
                }
                // Cleared whether or not the change was cancelled, so one selection applies to the
                // editing cell only once.
                this.editingCell = null;
            }
        }
        private void DropDownFormSortSetting_Deactivate(object sender, EventArgs e)
        {
            // Clicking outside the form deactivates it, which dismisses it the same way as Escape.
            this.Close();
        }
        private void SortDataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            Dictionary<string, string> directions = new Dictionary<string, string>();
            // Only the first moved row is considered. The loops rebuild the order the rows would
            // have after the move: rows above the target except the dragged one, then the dragged
            // row, then the remaining rows. For rows A,B,C,D, dragging index 3 to target 1 gives
            // A,D,B,C; dragging index 0 to target 3 gives B,C,A,D.
            int dragRowIndex = e.RowIndexes[0];
            for (int i = 0; i < e.TargetRowIndex; i++)
            {
                if (i != dragRowIndex)
                {
                    directions[(string)this.sortDataGridView.Rows[i].Cells[0].Value] = (string)this.sortDataGridView.Rows[i].Cells[1].Value;
                }
            }
            directions[(string)this.sortDataGridView.Rows[dragRowIndex].Cells[0].Value] = (string)this.sortDataGridView.Rows[dragRowIndex].Cells[1].Value;
            for (int i = e.TargetRowIndex; i < this.sortDataGridView.RowCount; i++)
            {
                if (i != dragRowIndex)
                {
                    directions[(string)this.sortDataGridView.Rows[i].Cells[0].Value] = (string)this.sortDataGridView.Rows[i].Cells[1].Value;
                }
            }
            // Subscribers see the proposed order before the grid changes, as the insertion order
            // of this dictionary.
            DropDownFormSortChangingEventArgs newEvent = new DropDownFormSortChangingEventArgs(directions);
            this.OnSortChanging(this, newEvent);
            if (newEvent.Cancel)
            {
                // A cancelled move is reported back to the grid through e.Manually.
                e.Manually = true;
            }
        }
        #endregion
    }
}
