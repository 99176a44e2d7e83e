/*
 * Carries a row index to handlers and lets them answer through a start and end group index and two
 * flags.
 */
namespace SelveFen.Forms
{
    using System;

    public class TreeViewScrollableEventArgs : EventArgs
    {
        private int index;
        /// <summary>
        /// StartGroupIndex and EndGroupIndex stay 0 until a handler sets them, so 0 is what the
        /// raiser reads if no handler sets them.
        /// </summary>
        private int startGroupIndex;
        private int endGroupIndex;
        /// <summary>
        /// Starts false because the constructor leaves it unset.
        /// </summary>
        private bool limitScroll;
        private bool scrollable;

        public TreeViewScrollableEventArgs(int index)
        {
            this.index = index;
            // Scrollable starts true, so it stays true unless a handler sets it to false.
            scrollable = true;
        }

        public int Index
        {
            get { return index; }
        }

        public int StartGroupIndex
        {
            get { return startGroupIndex; }
            set { startGroupIndex = value; }
        }

        public int EndGroupIndex
        {
            get { return endGroupIndex; }
            set { endGroupIndex = value; }
        }

        public bool LimitScroll
        {
            get { return limitScroll; }
            set { limitScroll = value; }
        }

        public bool Scrollable
        {
            get { return scrollable; }
            set { scrollable = value; }
        }
    }
}
