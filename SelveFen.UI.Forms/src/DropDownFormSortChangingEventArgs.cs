using System;
using System.Collections.Generic;

namespace SelveFen.UI.Forms
{
    /// <summary>
    /// ソート変更中のイベント
    /// </summary>
    public class DropDownFormSortChangingEventArgs : EventArgs
    {
        /// <summary>
        /// ディクショナリ
        /// </summary>
        Dictionary<string, string> sortDirections; 

        /// <summary>
        /// キャンセル
        /// </summary>
        public bool Cancel;

        /// <summary>
        /// ソート変更中のイベント
        /// </summary>
        public DropDownFormSortChangingEventArgs(Dictionary<string, string> sortDirections)
        {
            // The dictionary is stored and returned as is, so a handler's changes reach the
            // caller's instance. The caller reads Cancel after raising the event.
            this.sortDirections = sortDirections;
        }

        /// <summary>
        /// ディクショナリ
        /// </summary>
        public Dictionary<string, string> SortDirections { get { return sortDirections; } }
    }
}
