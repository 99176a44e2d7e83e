/*
 * Three event-argument types carry arrays of row indexes, a target row and flags between the code
 * that raises them and its handlers. Each stores the caller's array reference as given, so a
 * handler that changes its elements also changes the caller's array. Writable properties such as
 * Cancel, RowsMove, TargetRowIndex and Manually let a handler hand a value back to whoever reads
 * the arguments after the event.
 */
using System;
using System.Drawing;

namespace SelveFen.Forms
{
    /// <summary>
    /// Unlike the move arguments, RowIndexes is writable here, while DropToLower is fixed once the
    /// constructor has run.
    /// </summary>
    public class DataGridViewRowsMoveInsertEventArgs : EventArgs
    {
        private int[] rowIndexes;
        private int targetRowIndex;
        /// <summary>
        /// The constructor never sets this, so it reads false until someone assigns it.
        /// </summary>
        private bool manually;
        private bool dropToLower;

        public DataGridViewRowsMoveInsertEventArgs(int[] rowIndexes, int targetRowIndex, bool dropToLower)
        {
            this.rowIndexes = rowIndexes;
            this.targetRowIndex = targetRowIndex;
            this.dropToLower = dropToLower;
        }

        public int[] RowIndexes
        {
            get { return this.rowIndexes; }
            set { this.rowIndexes = value; }
        }

        public int TargetRowIndex
        {
            get { return this.targetRowIndex; }
            set { this.targetRowIndex = value; }
        }

        public bool Manually
        {
            get { return this.manually; }
            set { this.manually = value; }
        }
        public bool DropToLower
        {
            get { return this.dropToLower; }
        }
    }
    /// <summary>
    /// Carries a drop Point alongside the target row index, and only TargetRowIndex, RowsMove and
    /// DropToLower can be changed after construction.
    /// </summary>
    public class DataGridViewRowsMoveEventArgs : EventArgs
    {
        private int[] rowIndexes;
        private int targetRowIndex;
        private Point targetPoint;
        private bool rowsMove;
        /// <summary>
        /// This is not a constructor parameter, so it starts false until a handler sets it.
        /// </summary>
        private bool dropToLower;

        public DataGridViewRowsMoveEventArgs(int[] rowIndexes, int targetRowIndex, Point targetPoint)
        {
            this.rowIndexes = rowIndexes;
            this.targetRowIndex = targetRowIndex;
            this.targetPoint = targetPoint;
            // The constructor sets this to true, so it reads true unless a handler clears it.
            this.rowsMove = true;
        }

        public int[] RowIndexes
        {
            get { return this.rowIndexes; }
        }

        public int TargetRowIndex
        {
            get { return this.targetRowIndex; }
            set { this.targetRowIndex = value; }
        }

        public Point TargetPoint
        {
            get { return this.targetPoint; }
        }

        public bool RowsMove
        {
            get { return this.rowsMove; }
            set { this.rowsMove = value; }
        }
        
        public bool DropToLower
        {
            get { return this.dropToLower; }
            set { this.dropToLower = value; }
        }
    }

    public class DataGridViewRowsMoveStartEventArgs : EventArgs
    {
        private int[] rowIndexes;
        /// <summary>
        /// It starts false and stays false unless a handler sets it to true.
        /// </summary>
        private bool cancel;

        public DataGridViewRowsMoveStartEventArgs(int[] rowIndexes)
        {
            this.rowIndexes = rowIndexes;
        }

        public int[] RowIndexes
        {
            get { return this.rowIndexes; }
        }

        public bool Cancel
        {
            get { return this.cancel; }
            set { this.cancel = value; }
        }
    }
}
