/*
 * Passes the node being moved and its target row index to handlers, who may set Cancel.
 */
namespace SelveFen.Forms
{
    using System;
    using System.Windows.Forms;

    public class TreeViewRowsMovingEventArgs : EventArgs
    {
        private TreeNode selectNode;
        /// <summary>
        /// Writable, unlike the node, so a handler can retarget the move and the index read back
        /// afterwards may differ from the one passed in.
        /// </summary>
        private int targetRowIndex;
        private bool cancel;

        public TreeViewRowsMovingEventArgs(TreeNode selectNode, int targetRowIndex)
        {
            this.selectNode = selectNode;
            this.targetRowIndex = targetRowIndex;
        }

        public TreeNode SelectNode
        {
            get { return selectNode; }
        }

        public int TargetRowIndex
        {
            get { return targetRowIndex; }
            set { targetRowIndex = value; }
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
    }
}
