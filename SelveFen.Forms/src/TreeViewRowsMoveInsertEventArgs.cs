/*
 * Holds the node and target row index for a row-move insert, plus a writable Manually flag that a
 * handler can set.
 */
namespace SelveFen.Forms
{
    using System;
    using System.Windows.Forms;

    public class TreeViewRowsMoveInsertEventArgs : EventArgs
    {
        private TreeNode node;
        private int targetRowIndex;
        /// <summary>
        /// Never set by the constructor, so it is false until a handler sets it to true.
        /// </summary>
        private bool manually;

        public TreeViewRowsMoveInsertEventArgs(TreeNode node, int targetRowIndex)
        {
            this.node = node;
            this.targetRowIndex = targetRowIndex;
        }

        public TreeNode Node
        {
            get { return node; }
        }

        public int TargetRowIndex
        {
            get { return targetRowIndex; }
        }

        public bool Manually
        {
            get { return manually; }
            set { manually = value; }
        }
    }
}
