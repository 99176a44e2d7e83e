/*
 * Holds the node whose move is starting and a writable Cancel flag that handlers use to report
 * back.
 */
namespace SelveFen.Forms
{
    using System;
    using System.Windows.Forms;

    public class TreeViewRowsMoveStartEventArgs : EventArgs
    {
        private TreeNode selectNode;
        /// <summary>
        /// Left at its default of false by the constructor.
        /// </summary>
        private bool cancel;

        public TreeViewRowsMoveStartEventArgs(TreeNode selectNode)
        {
            this.selectNode = selectNode;
        }

        public TreeNode SelectNode
        {
            get { return selectNode; }
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
    }
}
