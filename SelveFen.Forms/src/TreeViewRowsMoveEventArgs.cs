/*
 * Carries the node being moved and the target point to a row-move handler, and gives the handler
 * one writable flag to report back through.
 */
namespace SelveFen.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class TreeViewRowsMoveEventArgs : EventArgs
    {
        private TreeNode selectNode;
        private Point targetPoint;
        private bool rowsMove;

        public TreeViewRowsMoveEventArgs(TreeNode selectNode, Point targetPoint)
        {
            this.selectNode = selectNode;
            this.targetPoint = targetPoint;
            // Starts true, so the flag stays set unless a handler clears it.
            rowsMove = true;
        }

        public TreeNode SelectNode
        {
            get { return selectNode; }
        }

        public Point TargetPoint
        {
            get { return targetPoint; }
        }

        public bool RowsMove
        {
            get { return rowsMove; }
            set { rowsMove = value; }
        }
    }
}
