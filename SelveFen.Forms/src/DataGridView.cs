/*
 * Extends the WinForms grid so selected rows can be reordered, either with external up/down
 * buttons or by dragging them with the left mouse button. Both paths gather the selected row
 * indexes and raise RowsMoveStart, which can cancel the move. They then raise RowsMove, which can
 * refuse or change the target, and finish in MoveRowsInsert. That method raises RowsMoveInsert and
 * then removes and reinserts the row objects. During a drag, dragRowIndexes, dropTargetRowIndex
 * and dropToLower carry state from OnMouseMove through OnDragOver, OnDragDrop and OnPaint, and a
 * timer limits edge scrolling to one row per interval.
 */
#region using...

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace SelveFen.Forms
{
    /// <summary>
    /// 行をボタンとドラッグ・ドロップで順序移動できるDataGridView
    /// </summary>
    public class DataGridView : System.Windows.Forms.DataGridView
    {
        #region プライベート

        /// <summary>
        /// Checked only in OnMouseDown, so turning it off during a drag does not stop a drag that
        /// has already begun.
        /// </summary>
        private bool enabledRowsMoveInsertByDragDrop = false;              // ドラッグ・ドロップによって順序移動を行う/行わない

        /// <summary>
        /// Column indexes; null means every column selects normally.
        /// </summary>
        private IList<int> notSelectColumns = null;                         // クリックで選択しない列

        private FlatButton rowsUpButton = null;                             // 行を上に移動させるボタン

        private FlatButton rowsDownButton = null;                           // 行を下に移動させるボタン

        /// <summary>
        /// While it runs, DoScroll does nothing; its Tick handler only stops it, so Enabled means a
        /// scroll step happened less than one interval ago.
        /// </summary>
        private System.Windows.Forms.Timer dragTimer;                       // ドラッグによる上下スクロールの間隔タイマ

        /// <summary>
        /// Rectangle.Empty means no drag is pending; only a left press that qualifies sets it.
        /// </summary>
        private Rectangle dragBoxFromMouseDown = Rectangle.Empty;           // この範囲の外にマウスが出たらドラッグ開始

        /// <summary>
        /// Non-null only while DoDragDrop runs for a drag started here, so OnDragOver and
        /// OnDragDrop ignore drags from other sources.
        /// </summary>
        private int[] dragRowIndexes = null;                                // ドラッグ中の行

        /// <summary>
        /// -1 hides the insertion line and tells OnDragDrop that there is no valid target.
        /// </summary>
        private int dropTargetRowIndex = -1;                                // 挿入先（この行の前に挿入、RowCountは末尾）

        /// <summary>
        /// Only passed on to RowsMoveInsert; the insertion position comes from dropTargetRowIndex
        /// alone.
        /// </summary>
        private bool dropToLower = false;                                   // 挿入先行の下半分にドロップするか

        #endregion

        #region 構築

        // <概要>    コンストラクタ
        public DataGridView()
        {
            dragTimer = new System.Windows.Forms.Timer();
            // Matches the DefaultValue of IntervalScrollByDragDrop.
            dragTimer.Interval = 100;
            dragTimer.Tick += new EventHandler(DragTimerTick);
        }

        #endregion

        #region イベント

        [Category("DataGridView")]
        [Description("ドラッグ中、挿入先を決める前に発生するイベント")]
        public event DataGridViewRowsMoveEventHandler RowsMove;

        [Category("DataGridView")]
        [Description("行を順序変更するため移動を開始する前に発生するイベント")]
        public event DataGridViewRowsMoveStartEventHandler RowsMoveStart;

        [Category("DataGridView")]
        [Description("行を順序変更される直前に発生するイベント")]
        public event DataGridViewRowsMoveInsertEventHandler RowsMoveInsert;

        [Category("DataGridView")]
        [Description("選択しない列のセルをクリックした時に発生するイベント")]
        public event DataGridViewCellMouseEventHandler NotSelectColumnCellClick;

        /// <summary>
        /// Raised on every DragOver and once per button move; afterwards RowsMove, TargetRowIndex
        /// and DropToLower are read back from the args.
        /// </summary>
        protected virtual void OnRowsMove(DataGridViewRowsMoveEventArgs e)
        {
            if (RowsMove != null) RowsMove(this, e);
        }

        protected virtual void OnRowsMoveStart(DataGridViewRowsMoveStartEventArgs e)
        {
            if (RowsMoveStart != null) RowsMoveStart(this, e);
        }

        /// <summary>
        /// The built-in move uses RowIndexes and TargetRowIndex as they stand in the args after
        /// handlers run.
        /// </summary>
        protected virtual void OnRowsMoveInsert(DataGridViewRowsMoveInsertEventArgs e)
        {
            if (RowsMoveInsert != null) RowsMoveInsert(this, e);
        }

        protected void raise_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (NotSelectColumnCellClick != null) NotSelectColumnCellClick(sender, e);
        }

        #endregion

        #region プロパティ

        [Category("DataGridView")]
        [Description("行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。")]
        [DefaultValue(false)]
        public bool EnabledRowsMoveInsertByDragDrop
        {
            get { return enabledRowsMoveInsertByDragDrop; }
            set
            {
                // Setting false leaves AllowDrop as it was.
                enabledRowsMoveInsertByDragDrop = value;
                // ドロップを受けるにはAllowDropが必要
                if (value) AllowDrop = true;
            }
        }

        [Category("DataGridView")]
        [Description("行をドラッグで移動した時にスクロールが発生した場合の間隔時間。")]
        [DefaultValue(100)]
        public int IntervalScrollByDragDrop
        {
            get { return dragTimer.Interval; }
            // Milliseconds between one-row scroll steps while the pointer is dragged near the top
            // or bottom edge.
            set { dragTimer.Interval = value; }
        }

        [Category("DataGridView")]
        [Description("クリックで行を選択しない列のインデックスを指定します。")]
        public IList<int> NotSelectColumns
        {
            get { return notSelectColumns; }
            set { notSelectColumns = value; }
        }

        [Category("DataGridView")]
        [Description("行を上に移動させるボタンを指定します。")]
        public FlatButton RowsUpButton
        {
            get { return rowsUpButton; }
            set
            {
                // Detaching from the old button first means that replacing the button, or
                // assigning the same one again, never leaves two handlers moving rows.
                if (rowsUpButton != null) rowsUpButton.ButtonClick -= new EventHandler(OnButtonClickRowsUp);
                rowsUpButton = value;
                if (value != null) rowsUpButton.ButtonClick += new EventHandler(OnButtonClickRowsUp);
            }
        }

        [Category("DataGridView")]
        [Description("行を下に移動させるボタンを指定します。")]
        public FlatButton RowsDownButton
        {
            get { return rowsDownButton; }
            set
            {
                if (rowsDownButton != null) rowsDownButton.ButtonClick -= new EventHandler(OnButtonClickRowsDown);
                rowsDownButton = value;
                if (value != null) rowsDownButton.ButtonClick += new EventHandler(OnButtonClickRowsDown);
            }
        }

        #endregion

        #region パブリックメソッド

        // <概要>    選択中のセルを行・列の順で取得します。
        public DataGridViewCell[] GetSelectedCells()
        {
            // Sorted by row and then by column, whatever order the user selected the cells in.
            return SelectedCells.Cast<DataGridViewCell>().OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex).ToArray();
        }

        #endregion

        #region プライベートメソッド

        // <概要>    行を移動します。targetRowIndexは移動前の行番号で、その行の前に挿入します（RowCountで末尾）。
        // <説明>    RowsMoveInsertイベントでManuallyがtrueにされた場合は移動しません。
        private void MoveRowsInsert(int[] rowIndexes, int targetRowIndex, bool toLower)
        {
            DataGridViewRowsMoveInsertEventArgs e = new DataGridViewRowsMoveInsertEventArgs(rowIndexes, targetRowIndex, toLower);
            OnRowsMoveInsert(e);
            if (e.Manually) return;

            // Sorting in ascending order lets removal and reinsertion keep the rows' relative
            // order.
            int[] indexes = e.RowIndexes.OrderBy(i => i).ToArray();
            // Row objects are captured before anything is removed, because each removal shifts the
            // indexes of all later rows.
            List<DataGridViewRow> rows = indexes.Select(i => Rows[i]).ToList();
            // 移動する行を除いた後の挿入位置
            int insertIndex = e.TargetRowIndex - indexes.Count(i => i < e.TargetRowIndex);
            int columnIndex = CurrentCell != null ? CurrentCell.ColumnIndex : -1;
            foreach (DataGridViewRow row in rows)
                Rows.Remove(row);
            for (int i = 0; i < rows.Count; i++)
                Rows.Insert(insertIndex + i, rows[i]);

            // The selection is cleared, and the moved rows are reselected only after CurrentCell
            // is set, because setting the current cell can change the selection.
            ClearSelection();
            // A hidden cell cannot become current, so in that case the grid keeps whatever current
            // cell the removal left.
            if (columnIndex >= 0 && rows[0].Cells[columnIndex].Visible)
                CurrentCell = rows[0].Cells[columnIndex];
            foreach (DataGridViewRow row in rows)
                row.Selected = true;
        }

        // 選択中の行（行番号順）
        private int[] GetSelectedRowIndexes()
        {
            // Both cell and full-row selections are collected, so the result is the same in every
            // selection mode.
            List<int> indexes = SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex)
                .Concat(SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index)).ToList();
            // With nothing selected, the row of the current cell counts as the selection.
            if (indexes.Count == 0 && CurrentCell != null)
                indexes.Add(CurrentCell.RowIndex);
            // Header hits (-1) and the new row are dropped, and a row with several selected cells
            // appears once.
            return indexes.Where(i => i >= 0 && i != NewRowIndex).Distinct().OrderBy(i => i).ToArray();
        }

        // 挿入できる最後の位置（新規行の前まで）
        private int LastInsertIndex
        {
            // Keeps both drops and button moves from placing rows after the new row; without a new
            // row, RowCount means the end.
            get { return NewRowIndex >= 0 ? NewRowIndex : RowCount; }
        }

        // ボタンによる1行分の移動
        private void MoveRowsByButton(bool up)
        {
            int[] rowIndexes = GetSelectedRowIndexes();
            if (rowIndexes.Length == 0) return;
            int first = rowIndexes[0];
            int last = rowIndexes[rowIndexes.Length - 1];
            // Up inserts before first - 1; down inserts before last + 2, which means just after
            // the row below the block. Example: rows 3-4 moving down give 6, and MoveRowsInsert
            // then inserts at 6 - 2 = 4.
            int targetRowIndex = up ? first - 1 : last + 2;
            // Stops at the edges. Example: with the new row at 5, rows 3-4 moving down give 6 > 5,
            // so nothing moves.
            if (targetRowIndex < 0 || targetRowIndex > LastInsertIndex) return;

            DataGridViewRowsMoveStartEventArgs startArgs = new DataGridViewRowsMoveStartEventArgs(rowIndexes);
            OnRowsMoveStart(startArgs);
            if (startArgs.Cancel) return;

            DataGridViewRowsMoveEventArgs moveArgs = new DataGridViewRowsMoveEventArgs(rowIndexes, targetRowIndex, Point.Empty);
            // A down move is reported as a lower-half drop, the same as a drag onto the lower half
            // of a row.
            moveArgs.DropToLower = !up;
            OnRowsMove(moveArgs);
            // ハンドラが移動を禁止、または移動先を元の位置に戻した場合は何もしない
            if (!moveArgs.RowsMove || (first <= moveArgs.TargetRowIndex && moveArgs.TargetRowIndex <= last + 1)) return;

            MoveRowsInsert(rowIndexes, moveArgs.TargetRowIndex, moveArgs.DropToLower);
        }

        private void OnButtonClickRowsUp(object sender, EventArgs e)
        {
            MoveRowsByButton(true);
        }

        private void OnButtonClickRowsDown(object sender, EventArgs e)
        {
            MoveRowsByButton(false);
        }

        // タイマ割り込みで実行するイベント：次のスクロールを許可する
        private void DragTimerTick(object sender, EventArgs e)
        {
            dragTimer.Stop();
        }

        // ドラッグ中、上下端でスクロールする
        private void DoScroll(Point clientPoint)
        {
            // No scroll happens while the timer runs, so holding the pointer at an edge scrolls
            // one row per IntervalScrollByDragDrop.
            if (dragTimer.Enabled || RowCount == 0) return;
            int first = FirstDisplayedScrollingRowIndex;
            if (first < 0) return;
            // The top zone ends half a template row below the column headers; headers 23 px high
            // and rows 22 px high give y < 34. It only scrolls up while the first shown row is not
            // row 0.
            if (clientPoint.Y < ColumnHeadersHeight + RowTemplate.Height / 2 && first > 0)
            {
                FirstDisplayedScrollingRowIndex = first - 1;
                dragTimer.Start();
            }
            else if (clientPoint.Y > ClientSize.Height - RowTemplate.Height / 2 && first + DisplayedRowCount(false) < RowCount)
            {
                // The bottom zone is the last half template row of the client area; scrolling down
                // stops once the last row is fully displayed.
                FirstDisplayedScrollingRowIndex = first + 1;
                dragTimer.Start();
            }
        }

        // 挿入線の位置を設定する
        private void SetDropTarget(int targetRowIndex, bool toLower)
        {
            // Repaints only when the target changes, so repeated DragOver events at the same spot
            // do not redraw the grid.
            if (dropTargetRowIndex == targetRowIndex && dropToLower == toLower) return;
            dropTargetRowIndex = targetRowIndex;
            dropToLower = toLower;
            Invalidate();
        }

        #endregion

        #region オーバーライド

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            // 選択しない列のセルは、選択を変えずにイベントだけ通知する
            if (notSelectColumns != null && e.RowIndex >= 0 && notSelectColumns.Contains(e.ColumnIndex))
            {
                // Base handling is skipped, so the click neither selects nor moves the current
                // cell; header cells (row -1) are handled normally.
                raise_NotSelectColumnCellClick(this, e);
                return;
            }
            base.OnCellMouseDown(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            HitTestInfo hit = HitTest(e.X, e.Y);
            base.OnMouseDown(e);

            // Cleared on every press, so only a press that passes the test below can start a drag.
            dragBoxFromMouseDown = Rectangle.Empty;
            if (enabledRowsMoveInsertByDragDrop && e.Button == MouseButtons.Left && hit.RowIndex >= 0 && hit.RowIndex != NewRowIndex && !(notSelectColumns != null && notSelectColumns.Contains(hit.ColumnIndex)))
            {
                Size dragSize = SystemInformation.DragSize;
                // A box the size of SystemInformation.DragSize, centred on the press point; the
                // drag starts only after the pointer leaves it, so plain clicks still select.
                dragBoxFromMouseDown = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the button before leaving the box cancels the pending drag.
            dragBoxFromMouseDown = Rectangle.Empty;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if ((e.Button & MouseButtons.Left) != MouseButtons.Left || dragBoxFromMouseDown == Rectangle.Empty || dragBoxFromMouseDown.Contains(e.X, e.Y))
                return;

            // Cleared first, so one press starts at most one drag even when RowsMoveStart cancels
            // it.
            dragBoxFromMouseDown = Rectangle.Empty;
            int[] rowIndexes = GetSelectedRowIndexes();
            if (rowIndexes.Length == 0) return;
            DataGridViewRowsMoveStartEventArgs startArgs = new DataGridViewRowsMoveStartEventArgs(rowIndexes);
            OnRowsMoveStart(startArgs);
            if (startArgs.Cancel) return;

            // Set before DoDragDrop, because OnDragOver and OnDragDrop run inside that call and
            // need the rows.
            dragRowIndexes = rowIndexes;
            try
            {
                // DoDragDropはドラッグ終了まで戻らない
                DoDragDrop(rowIndexes, DragDropEffects.Move);
            }
            finally
            {
                // Runs however the drag ends, including a cancel or an exception, and resets the
                // timer and the insertion line.
                dragRowIndexes = null;
                dragTimer.Stop();
                SetDropTarget(-1, false);
            }
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            if (dragRowIndexes == null) return;

            // Drag event coordinates are screen coordinates.
            Point clientPoint = PointToClient(new Point(drgevent.X, drgevent.Y));
            DoScroll(clientPoint);

            HitTestInfo hit = HitTest(clientPoint.X, clientPoint.Y);
            // Over the column headers the target is the first displayed row; Max guards the -1
            // returned when no row is shown. Anywhere else off the rows, such as blank space below
            // them, means the last insert position.
            int targetRowIndex;
            bool toLower = false;
            if (hit.RowIndex >= 0)
            {
                Rectangle rowBounds = GetRowDisplayRectangle(hit.RowIndex, false);
                // The lower half means insert after the row. Example: a row with top 100 and
                // height 22 at y 115 (≥ 111) gives row + 1.
                toLower = clientPoint.Y >= rowBounds.Top + rowBounds.Height / 2;
                targetRowIndex = toLower ? hit.RowIndex + 1 : hit.RowIndex;
            }
            else if (clientPoint.Y < ColumnHeadersHeight)
                targetRowIndex = Math.Max(0, FirstDisplayedScrollingRowIndex);
            else
                targetRowIndex = LastInsertIndex;
            // The clamp turns a drop on or below the new row into a drop just before it.
            targetRowIndex = Math.Min(targetRowIndex, LastInsertIndex);

            DataGridViewRowsMoveEventArgs e = new DataGridViewRowsMoveEventArgs(dragRowIndexes, targetRowIndex, clientPoint);
            e.DropToLower = toLower;
            OnRowsMove(e);
            // A refused target shows the no-drop cursor and sets dropTargetRowIndex to -1, so a
            // drop there does nothing.
            if (e.RowsMove)
            {
                drgevent.Effect = DragDropEffects.Move;
                SetDropTarget(e.TargetRowIndex, e.DropToLower);
            }
            else
            {
                drgevent.Effect = DragDropEffects.None;
                SetDropTarget(-1, false);
            }
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            // Only the line is hidden; dragRowIndexes stays set, so re-entering the grid works.
            SetDropTarget(-1, false);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            if (dragRowIndexes == null || dropTargetRowIndex < 0) return;

            int[] rowIndexes = dragRowIndexes;
            int targetRowIndex = dropTargetRowIndex;
            bool toLower = dropToLower;
            // The values are copied first, because SetDropTarget resets the fields the move needs.
            SetDropTarget(-1, false);
            MoveRowsInsert(rowIndexes, targetRowIndex, toLower);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (dropTargetRowIndex < 0 || RowCount == 0) return;

            // 挿入先行の上端（末尾の場合は最終行の下端）に挿入線を描く
            Rectangle rowBounds = dropTargetRowIndex < RowCount ? GetRowDisplayRectangle(dropTargetRowIndex, false) : GetRowDisplayRectangle(RowCount - 1, false);
            // A zero height means the row is scrolled out of view, so no line is drawn.
            if (rowBounds.Height == 0) return;
            // At the end position the line sits on the last row's bottom pixel row, inside that
            // row.
            int y = dropTargetRowIndex < RowCount ? rowBounds.Top : rowBounds.Bottom - 1;
            using (Pen pen = new Pen(SystemColors.Highlight, 2))
                e.Graphics.DrawLine(pen, rowBounds.Left, y, rowBounds.Right, y);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer belongs to this control and is released with it.
            if (disposing) dragTimer.Dispose();
            base.Dispose(disposing);
        }

        #endregion
    }
}
