/*
 * Arranges grid rows into collapsible groups. Each group starts with a bar row whose Tag is a
 * RowTag holding the group key, expand flag and user data, and every row after it up to the next
 * bar belongs to that group. RowAdd and RowRemoveAt keep this layout: they create a bar, placed by
 * GroupKeyOrder, when a key first appears, and drop a bar once its group is empty. Lookups walk
 * Rows testing Tag for RowTag, so all group state lives in the rows themselves. The mouse,
 * painting and row-move overrides share one layout: checkbox square, then expand button, then
 * title.
 */
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;
using SelveFen.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelveFen.UI.Forms
{
    /// <summary>
    ///  グループ化コントローラー
    /// </summary>
    public class GroupingDataGridView :DataGridView
    {
        /// <summary>
        /// 展開ボタン横幅
        /// </summary>
        int expendButtonWidth = 0;

        /// <summary>
        /// 展開ボタン横幅
        /// </summary>
        int ExpendButtonWidth
        {
            get
            {
                // Zero marks the width as not yet computed. The first read computes and caches it,
                // and later reads reuse the cached value, so a scale change after that point is
                // not picked up. Example: a width factor of 1.25 gives 20 × 1.25 = 25 pixels.
                if (expendButtonWidth == 0)
                {
                    var scale = Application.DefaultAutoScaleFactor;
                    expendButtonWidth = (int)Calc.Round(scale.Width * 20, 0);
                }
                return expendButtonWidth;
            }
        }

        /// <summary>
        /// 各列タグ
        /// </summary>
        public class RowTag
        {
            /// <summary>
            /// 展開区分
            /// </summary>
            public bool Expend;

            /// <summary>
            /// ユーザーデータ
            /// </summary>
            public object Tag;

            /// <summary>
            /// グループキー区分
            /// </summary>
            public string GroupKey;
        }

        /// <summary>
        /// グループの隠蔽や展開の有効・無効
        /// </summary>
        bool enabledGroupingExpend = false;

        /// <summary>
        /// グループの隠蔽や展開の有効・無効を指定します。
        /// </summary>
        [Category("GroupingDataGridView")]            // プロパティが属するカテゴリ名
        [DefaultValue(false)]                         // プロパティの既定値
        [Description("グループの隠蔽や展開の有効・無効を指定します。")]    // プロパティにカーソルを合わせたときに表示される文字列
        [Browsable(true)]                             // プロパティがプロパティ ウィンドウに表示されるか
        public bool EnabledGroupingExpend
        {
            // RowAdd reads this to decide child visibility, OnCellMouseDown to enable the expand
            // button hit area, and OnCellPainting to reserve and draw the plus/minus box.
            set { enabledGroupingExpend = value; }
            get { return enabledGroupingExpend; }
        }

        /// <summary>
        /// グループにチェックボックスを表示します。
        /// </summary>
        bool enabledGroupingCheckBox = false;

        /// <summary>
        /// グループにチェックボックスを表示します。
        /// </summary>
        [Category("GroupingDataGridView")]            // プロパティが属するカテゴリ名
        [DefaultValue(false)]                         // プロパティの既定値
        [Description("グループにチェックボックスを表示します。")]    // プロパティにカーソルを合わせたときに表示される文字列
        [Browsable(true)]                             // プロパティがプロパティ ウィンドウに表示されるか
        public bool EnabledGroupingCheckBox
        {
            // When on, RowAdd stores a CheckState in cell 0 of each new bar, and OnCellPainting
            // and OnCellMouseDown read it back with a direct cast, so it must be on before bars
            // are created. Child rows are then expected to hold a bool in cell 0.
            set { enabledGroupingCheckBox = value; }
            get { return enabledGroupingCheckBox; }
        }

        /// <summary>
        /// 子項目のインデント有効・無効
        /// </summary>
        bool enabledChildItemIndent = false;

        /// <summary>
        /// 子項目のインデント有効・無効を指定します。
        /// </summary>
        [Category("GroupingDataGridView")]            // プロパティが属するカテゴリ名
        [DefaultValue(false)]                         // プロパティの既定値
        [Description("子項目のインデント有効・無効を設定します。")]    // プロパティにカーソルを合わせたときに表示される文字列
        [Browsable(true)]                             // プロパティがプロパティ ウィンドウに表示されるか
        public bool EnabledChildItemIndent
        {
            // When on, OnCellPainting draws every non-bar cell itself, shifting column 0 text
            // right by the expand button width.
            set { enabledChildItemIndent = value; }
            get { return enabledChildItemIndent; }
        }


        /// <summary>
        /// グループキーの表示順
        /// </summary>
        List<string> groupKeyOrder;

        /// <summary>
        /// グループキーの表示順
        /// </summary>
        public List<string> GroupKeyOrder
        {
            // A key's position in this list sets where RowAdd inserts its bar. A key not in the
            // list, or any key when the list is null, gets index -1. Duplicate entries count at
            // their first position.
            get { return groupKeyOrder; }
            set { groupKeyOrder = value; }
        }

        /// <summary>
        /// グループキーに対応したグループの表示名
        /// </summary>
        Dictionary<string, string> groupNamesOfKey;

        /// <summary>
        /// グループキーに対応したグループの表示名
        /// </summary>
        public Dictionary<string, string> GroupNamesOfKey
        {
            // Used only for painting bar titles; a null dictionary or a missing key shows the raw
            // group key instead.
            get { return groupNamesOfKey; }
            set { groupNamesOfKey = value; }
        }

        /// <summary>
        /// 要素追加
        /// </summary>
        /// <param name="groupKey"></param>
        /// <returns></returns>
        public int RowAdd(string groupKey)
        {
            // Returns the index of the new, empty child row. A non-empty key puts the row after
            // the last child of that group, first creating the group's bar if no bar has the key.
            // A null or empty key appends the row at the very end of the grid, which is below the
            // last group's children when groups exist.
            int addRow = -1;
            int groupRow = -1;
            bool rowVisible = true;
            if (!string.IsNullOrEmpty(groupKey))
            {
                // Only the first bar with a matching key is used.
                foreach (DataGridViewRow row in Rows)
                {
                    RowTag dataRow = row.Tag as RowTag;
                    if (dataRow != null)
                    {
                        if (groupKey == dataRow.GroupKey)
                        {
                            addRow = row.Index;
                            groupRow = row.Index;
                            // With expand enabled, the new child follows its group: it is hidden
                            // if the group is collapsed or its bar is hidden.
                            if (enabledGroupingExpend)
                            {
                                rowVisible = dataRow.Expend && row.Visible;
                            }
                            break;
                        }
                    }
                }
                // No bar has this key yet, so a bar is inserted before the first existing bar
                // whose order index is greater than the new key's. Example: with order [A, B, C]
                // and bars A and C present, adding B gives index 1; A (0) does not qualify, C (2)
                // does, so B's bar goes directly above C.
                if (addRow == -1)
                {
                    int addIndex = -1;
                    if (groupKeyOrder != null)
                    {
                        addIndex = groupKeyOrder.IndexOf(groupKey);
                    }
                    int insertIndex = -1;
                    int index = 0;
                    while (index < RowCount)
                    {
                        var searchRow = Rows[index].Tag as RowTag;
                        if (searchRow != null)
                        {
                            int searchIndex = -1;
                            if (groupKeyOrder != null)
                            {
                                searchIndex = groupKeyOrder.IndexOf(searchRow.GroupKey);
                            }
                            // With a null order every index is -1, nothing qualifies and the bar
                            // is appended. A key missing from a non-null order (-1) lands before
                            // the first bar whose key is listed, since -1 < 0.
                            if (addIndex < searchIndex)
                            {
                                insertIndex = index;
                                break;
                            }
                        }
                        index++;
                    }
                    if (insertIndex != -1)
                    {
                        addRow = insertIndex;
                        Rows.Insert(addRow, new object[0]);
                    }
                    else
                    {
                        addRow = Rows.Add();
                    }
                    // The RowTag is what marks this row as a bar everywhere else. A new group
                    // starts expanded, so rowVisible stays true for its first child. Bar cells are
                    // made read-only.
                    var groupData = new RowTag();
                    groupData.GroupKey = groupKey;
                    groupData.Expend = true;
                    Rows[addRow].Tag = groupData;
                    foreach (DataGridViewCell cell in Rows[addRow].Cells)
                    {
                        cell.ReadOnly = true;
                    }
                    if (enabledGroupingCheckBox)
                    {
                        // The bar's cell 0 holds a CheckState, unlike children, which hold a bool.
                        // UpdateGroupCheckState later replaces it with the state derived from the
                        // children.
                        Rows[addRow].Cells[0].Value = CheckState.Unchecked;
                    }
                    groupRow = addRow;
                }
                // Step past the bar and scan to the next bar or the end; that position is just
                // after the group's last child. For a freshly inserted bar, the next row is the
                // old bar it was placed above, so the scan stops at once and the child goes
                // directly under the new bar.
                addRow++;
                if (addRow < RowCount)
                {
                    do
                    {
                        if (typeof(RowTag).IsInstanceOfType(Rows[addRow].Tag))
                        {
                            break;
                        }
                    }
                    while (++addRow < RowCount);
                }
            }
            else
            {
                addRow = RowCount;
            }
            // Selection moves to the new row, or to its bar when the row is hidden, so the
            // selection stays on a visible row.
            Rows.Insert(addRow, new object[0]);
            ClearSelection();
            Rows[addRow].Visible = rowVisible;
            if (rowVisible)
            {
                Rows[addRow].Selected = true;
            }
            else if (groupRow != -1)
            {
                Rows[groupRow].Selected = true;
            }
            return addRow;
        }

        /// <summary>
        /// 要素削除
        /// </summary>
        /// <param name="removeIndex"></param>
        /// <returns></returns>
        public bool RowRemoveAt(int removeIndex)
        {
            // Removing a bar removes its whole group. Removing a child that was the last in its
            // group also removes the now-empty bar. An index outside the rows returns false.
            if (removeIndex >= 0 && removeIndex < RowCount)
            {
                var row = Rows[removeIndex];
                if (row == null)
                {
                    return false;
                }
                if (row.Tag is RowTag)
                {
                    // groupEndIndex becomes the next bar's index, or RowCount when this is the
                    // last group.
                    int groupEndIndex = RowCount;
                    int index = row.Index + 1;
                    if (index < RowCount)
                    {
                        do
                        {
                            if (Rows[index].Tag is RowTag)
                            {
                                groupEndIndex = index;
                                break;
                            }
                        }
                        while (++index < RowCount);
                    }
                    // With children, removal starts at the first child; the loop removes all but
                    // one of them and the RemoveAt below takes the last. The bar is left for the
                    // empty-bar cleanup further down. Example: bar at 2, children 3–5, next bar at
                    // 6. The loop runs 5 - 3 = 2 times at index 3, the final RemoveAt takes the
                    // third child, row 3 is then the next bar, so the bar at 2 is removed. With no
                    // children, removal starts at the bar itself.
                    removeIndex = groupEndIndex > row.Index + 1 ? row.Index + 1 : row.Index;
                    int removeEndIndex = groupEndIndex - 1;
                    int removeTimes = row.Index + 1;
                    if (removeTimes < removeEndIndex)
                    {
                        int times = removeEndIndex - removeTimes;
                        do
                        {
                            Rows.RemoveAt(removeIndex);
                        }
                        while (--times > 0);
                    }
                }
                Rows.RemoveAt(removeIndex);
                ClearSelection();
                // Removal reached the end of the grid. If the last remaining row is a bar, it has
                // no children left and is dropped; then the last row is selected.
                if (RowCount <= removeIndex)
                {
                    if (RowCount > 0 && typeof(RowTag).IsInstanceOfType(Rows[RowCount - 1].Tag))
                    {
                        Rows.RemoveAt(RowCount - 1);
                    }
                    if (RowCount > 0)
                    {
                        Rows[RowCount - 1].Selected = true;
                    }
                }
                else if (typeof(RowTag).IsInstanceOfType(Rows[removeIndex].Tag))
                {
                    int prevRemove = removeIndex - 1;
                    if (prevRemove >= 0)
                    {
                        if (typeof(RowTag).IsInstanceOfType(Rows[prevRemove].Tag))
                        {
                            Rows.RemoveAt(prevRemove);
                        }
                        if (RowCount > prevRemove)
                        {
                            Rows[prevRemove].Selected = true;
                        }
                    }
                }
                else
                {
                    // Otherwise the next child slid into the removed position and is selected.
                    Rows[removeIndex].Selected = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 郡バーの判定
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool IsGroupBar(int index)
        {
            // A row is a bar exactly when its Tag is a RowTag; out-of-range indexes give false.
            if (index >= 0 && index < RowCount)
            {
                return Rows[index].Tag is RowTag;
            }
            return false;
        }

        /// <summary>
        /// 展開判定
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool IsExpand(int index)
        {
            // True only for a bar whose group is expanded; child rows and out-of-range indexes
            // give false.
            if (index >= 0 && index < RowCount)
            {
                if (Rows[index].Tag is RowTag groupData && groupData.Expend)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 「DataGridView」に格納された情報インスタンスプロパティ
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("RowTags")]
        public Object this[int index]
        {
            get
            {
                // For a bar, the user object lives in RowTag.Tag, so the row's Tag keeps its
                // RowTag and stays recognizable as a bar. Other rows keep the user object in Tag
                // directly. Out-of-range reads give null.
                if (index >= 0 && index < RowCount)
                {
                    DataGridViewRow row = Rows[index];
                    RowTag rowTag = row.Tag as RowTag;
                    return rowTag == null ? row.Tag : rowTag.Tag;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Out-of-range writes are ignored. Writing to a bar replaces only its user object,
                // never the RowTag itself.
                if (index >= 0 && index < RowCount)
                {
                    DataGridViewRow row = Rows[index];
                    RowTag rowTag = row.Tag as RowTag;
                    if (rowTag != null)
                    {
                        rowTag.Tag = value;
                        return;
                    }
                    row.Tag = value;
                }
            }
        }

        /// <summary>
        /// グループキーの取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetGroupKey(int index)
        {
            // Walks upward from index to the nearest bar, so a bar returns its own key and a child
            // returns its group's key. Rows above the first bar, and out-of-range indexes, give an
            // empty string.
            if (index >= 0 && index < RowCount)
            {
                int targetIndex = index;
                RowTag groupDataRow;
                do
                {
                    groupDataRow = Rows[targetIndex].Tag as RowTag;
                    if (groupDataRow != null)
                    {
                        return groupDataRow.GroupKey;
                    }
                }
                while (--targetIndex >= 0);
                return "";
            }
            return "";
        }

        /// <summary>
        /// グループキーの一覧取得
        /// </summary>
        /// <returns></returns>
        public List<string> GetGroupKeys()
        {
            // Keys come back in row order, which is the bars' display order.
            var list = new List<string>();
            int index = 0;
            if (index < RowCount)
            {
                do
                {
                    RowTag groupDataRow = Rows[index].Tag as RowTag;
                    if (groupDataRow != null)
                    {
                        list.Add(groupDataRow.GroupKey);
                    }
                }
                while (++index < RowCount);
            }
            return list;
        }

        /// <summary>
        /// グループキーに属するすべての行を取得
        /// </summary>
        /// <param name="groupKey"></param>
        /// <returns></returns>
        public List<DataGridViewRow> GetGroupRows(string groupKey)
        {
            // Collects the rows after the first bar with the key, stopping at the next bar. The
            // bar itself is not included. The list is empty when no bar has the key or the group
            // has no children.
            var list = new List<DataGridViewRow>();
            int index = 0;
            if (index < RowCount)
            {
                do
                {
                    RowTag dataRow = Rows[index].Tag as RowTag;
                    if (dataRow != null && dataRow.GroupKey == groupKey)
                    {
                        int childIndex = index + 1;
                        if (index + 1 < RowCount)
                        {
                            do
                            {
                                if (Rows[childIndex].Tag is RowTag)
                                {
                                    return list;
                                }
                                list.Add(Rows[childIndex]);
                            }
                            while (++childIndex < RowCount);
                        }
                    }
                }
                while (++index < RowCount);
            }
            return list;
        }

        /// <summary>
        /// グループタイトルの取得
        /// </summary>
        /// <param name="groupKey"></param>
        /// <returns></returns>
        public DataGridViewRow GetGroupBarRow(string groupKey)
        {
            // Returns the first bar whose key matches, or null when none does.
            int index = 0;
            if (index < RowCount)
            {
                do
                {
                    RowTag groupData = Rows[index].Tag as RowTag;
                    if (groupData != null && groupData.GroupKey == groupKey)
                    {
                        return Rows[index];
                    }
                }
                while (++index < RowCount);
            }
            return null;
        }

        /// <summary>
        /// グループチェックボックスの更新
        /// </summary>
        /// <param name="groupKey"></param>
        public void UpdateGroupCheckState(string groupKey)
        {
            // Derives the bar's tri-state from cell 0 of the children. The first child sets
            // Checked or Unchecked, and any later child that disagrees makes it Indeterminate.
            // Example: children true, true, false give Checked, then Indeterminate at the third.
            // Each child's cell 0 must hold a bool because it is cast directly.
            var groupRows = GetGroupRows(groupKey);
            var checkState = CheckState.Unchecked;
            bool checkStateFirst = false;
            foreach (DataGridViewRow row in groupRows)
            {
                if (!checkStateFirst)
                {
                    checkState = (bool)row.Cells[0].Value ? CheckState.Checked : CheckState.Unchecked;
                    checkStateFirst = true;
                }
                else if (checkState == CheckState.Unchecked)
                {
                    if ((bool)row.Cells[0].Value)
                    {
                        checkState = CheckState.Indeterminate;
                        break;
                    }
                }
                else if (checkState == CheckState.Checked)
                {
                    if (!(bool)row.Cells[0].Value)
                    {
                        checkState = CheckState.Indeterminate;
                        break;
                    }
                }
            }
            // A group without children keeps its current bar state.
            if (checkStateFirst)
            {
                var titleRow = GetGroupBarRow(groupKey);
                if (titleRow != null)
                {
                    titleRow.Cells[0].Value = checkState;
                }
            }
        }

        /// <summary>
        /// すべてのグループチェックボックスの更新
        /// </summary>
        public void UpdateGroupCheckStateAll()
        {
            // Each key runs its own scans from the top of the grid, so the work grows with rows
            // times groups.
            foreach (var groupKey in GetGroupKeys())
            {
                UpdateGroupCheckState(groupKey);
            }
        }

        /// <summary>
        /// グループを展開します
        /// </summary>
        /// <param name="groupKey"></param>
        public void Expand(string groupKey)
        {
            var titleRow = GetGroupBarRow(groupKey);
            if (titleRow != null)
            {
                var groupData = titleRow.Tag as RowTag;
                if (groupData == null)
                {
                    return;
                }
                // Only a collapsed group is changed. Children take the bar's own visibility, so
                // expanding a group whose bar is hidden leaves its children hidden.
                if (!groupData.Expend)
                {
                    int index = titleRow.Index + 1;
                    if (index < RowCount)
                    {
                        while (!typeof(RowTag).IsInstanceOfType(Rows[index].Tag))
                        {
                            Rows[index].Visible = titleRow.Visible;
                            if (++index >= RowCount)
                            {
                                break;
                            }
                        }
                    }
                    groupData.Expend = true;
                }
            }
        }

        /// <summary>
        /// すべてのグループを展開します
        /// </summary>
        public void ExpandAll()
        {
            foreach (var groupKey in GetGroupKeys())
            {
                Expand(groupKey);
            }
        }

        /// <summary>
        /// グループを隠蔽化します
        /// </summary>
        /// <param name="groupKey"></param>
        public void Collapse(string groupKey)
        {
            var titleRowData = GetGroupBarRow(groupKey);
            if (titleRowData != null)
            {
                var groupData = titleRowData.Tag as RowTag;
                if (groupData == null)
                {
                    return;
                }
                // Only an expanded group is changed. Every child up to the next bar is hidden and
                // the flag cleared, which RowAdd then reads to hide children added later.
                if (groupData.Expend)
                {
                    int index = titleRowData.Index + 1;
                    if (index < RowCount)
                    {
                        while (!typeof(RowTag).IsInstanceOfType(Rows[index].Tag))
                        {
                            Rows[index].Visible = false;
                            if (++index >= RowCount)
                            {
                                break;
                            }
                        }
                    }
                    groupData.Expend = false;
                }
            }
        }

        /// <summary>
        /// すべてのグループを隠蔽化します
        /// </summary>
        public void CollapseAll()
        {
            foreach (var groupKey in GetGroupKeys())
            {
                Collapse(groupKey);
            }
        }

        /// <summary>
        /// Header clicks and clicks on ordinary rows get the base handling. A click on a bar never
        /// reaches the base handler on any of the paths below.
        /// </summary>
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                base.OnCellMouseDown(e);
                return;
            }
            RowTag rowData = Rows[e.RowIndex].Tag as RowTag;
            if (rowData == null)
            {
                base.OnCellMouseDown(e);
                return;
            }
            // When neither expand nor the checkbox is enabled, clicks on a bar are swallowed
            // completely.
            if (!enabledGroupingExpend && !enabledGroupingCheckBox)
            {
                return;
            }
            // The location is relative to the clicked cell. Adding the display widths of the
            // columns to its left makes X relative to the row's left edge, matching where
            // OnCellPainting draws the checkbox and button.
            var mouseLocation = e.Location;
            {
                int index = 0;
                if (0 < e.ColumnIndex)
                {
                    do
                    {
                        var colWidth = GetCellDisplayRectangle(index, e.RowIndex, false);
                        mouseLocation.X = colWidth.Width + mouseLocation.X;
                    }
                    while (++index < e.ColumnIndex);
                }
            }
            // Hit areas follow the painted layout. With the checkbox on, the checkbox is a square
            // as wide as the row is high at the left, and the expand button follows it,
            // ExpendButtonWidth wide. Example at scale 1 with a 22-pixel row: checkbox 0–21,
            // button 22–41, and clicks elsewhere are ignored.
            var rowRect = GetRowDisplayRectangle(e.RowIndex, false);
            if (enabledGroupingCheckBox)
            {
                if (mouseLocation.X >= rowRect.Height)
                {
                    int w = ExpendButtonWidth + rowRect.Height;
                    if (!enabledGroupingExpend || mouseLocation.X >= w)
                    {
                        return;
                    }
                }
                else
                {
                    // A click on the bar checkbox sends a synthetic single left click on column 0
                    // through raise_NotSelectColumnCellClick for certain children. When the bar is
                    // Checked, it goes to each checked child. Otherwise (Unchecked or
                    // Indeterminate), it goes to each unchecked child. The bar's own value is not
                    // changed here.
                    var checkState = (CheckState)Rows[e.RowIndex].Cells[0].Value;
                    if (checkState == CheckState.Checked)
                    {
                        int index = e.RowIndex + 1;
                        if (index >= RowCount)
                        {
                            return;
                        }
                        do
                        {
                            if (Rows[index].Tag is RowTag)
                            {
                                break;
                            }
                            if ((bool)Rows[index].Cells[0].Value)
                            {
                                var mouseButton = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0);
                                var cellEvent = new DataGridViewCellMouseEventArgs(0, index, 0, 0, mouseButton);
                                raise_NotSelectColumnCellClick(this, cellEvent);
                            }
                        }
                        while (++index < RowCount);
                    }
                    else
                    {
                        int index = e.RowIndex + 1;
                        if (index >= RowCount)
                        {
                            return;
                        }
                        do
                        {
                            if (Rows[index].Tag is RowTag)
                            {
                                break;
                            }
                            if (!(bool)Rows[index].Cells[0].Value)
                            {
                                var mouseButton = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0);
                                var cellEvent = new DataGridViewCellMouseEventArgs(0, index, 0, 0, mouseButton);
                                raise_NotSelectColumnCellClick(this, cellEvent);
                            }
                        }
                        while (++index < RowCount);
                    }
                    return;
                }
            }
            else
            {
                // Without the checkbox, the expand button occupies the first ExpendButtonWidth
                // pixels of the row.
                if (mouseLocation.X >= ExpendButtonWidth)
                {
                    return;
                }
            }
            // Reaching here means the click hit the expand button, so the group toggles.
            if (rowData.Expend)
            {
                Collapse(rowData.GroupKey);
            }
            else
            {
                Expand(rowData.GroupKey);
            }
        }

        /// <summary>
        /// A double click on a bar's column 0 within the first ExpendButtonWidth pixels is dropped,
        /// so the button area does not also produce a double click. Further right, and on every
        /// other cell, the base handles it.
        /// </summary>
        protected override void OnCellMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 0 && Rows[e.RowIndex].Tag is RowTag)
            {
                var cellLocation = e.Location;
                var rect = GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                if (cellLocation.X >= ExpendButtonWidth)
                {
                    base.OnCellMouseDoubleClick(e);
                }
            }
            else
            {
                base.OnCellMouseDoubleClick(e);
            }
        }

        /// <summary>
        /// Bar rows are drawn over their whole row from each cell's paint call and marked handled.
        /// With child indent on, ordinary cells are drawn here too. The base is still invoked at
        /// the end of each branch, with Handled set wherever this method drew the cell.
        /// </summary>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.RowIndex < RowCount)
            {
                var cellBounds = e.CellBounds;
                bool cellSelected = (e.State & DataGridViewElementStates.Selected) != 0;
                var groupData = Rows[e.RowIndex].Tag as RowTag;
                if (groupData != null)
                {
                    // The bar uses the full row rectangle, not the cell's, so the fill and title
                    // run across all columns.
                    cellBounds = GetRowDisplayRectangle(e.RowIndex, false);
                    string title = null;
                    if (groupNamesOfKey == null || !groupNamesOfKey.TryGetValue(groupData.GroupKey, out title))
                    {
                        title = groupData.GroupKey;
                    }
                    var titleRect = cellBounds;

                    {
                        // The title starts a scaled 3 pixels in, then moves past the checkbox
                        // square (row height) and the expand button when those are shown.
                        var scale = Application.DefaultAutoScaleFactor;
                        int titleOffset = (int)Calc.Round(scale.Width * 3, 0);
                        titleRect.X = titleRect.X + titleOffset;
                        titleRect.Width = titleRect.Width - titleOffset;
                    }
                    if (enabledGroupingCheckBox)
                    {
                        titleRect.X = titleRect.X + cellBounds.Height;
                    }
                    if (enabledGroupingExpend)
                    {
                        titleRect.X = ExpendButtonWidth + titleRect.X;
                    }
                    var font = new System.Drawing.Font(e.CellStyle.Font, e.CellStyle.Font.Style | System.Drawing.FontStyle.Bold);
                    var color = System.Drawing.Color.LightSteelBlue;
                    ControlPaint.FillRectangle(e.Graphics, cellBounds, color);
                    var textColor = e.CellStyle.ForeColor;
                    ControlPaint.DrawTextItem(e.Graphics, title, font, titleRect, textColor);
                    if (enabledGroupingExpend)
                    {
                        // The plus/minus box is about 10 by 11 scaled pixels, centered in the
                        // button width and the row height. Example at scale 1 with a 20-pixel
                        // button and a 22-pixel row: offsetX = (20 - 10) / 2 = 5, offsetY = (22 -
                        // 11) / 2 = 5.
                        var scale = Application.DefaultAutoScaleFactor;
                        int expendBoxW = (int)Calc.Round(scale.Width * 10, 0);
                        int offsetX = (ExpendButtonWidth - expendBoxW) / 2;
                        int sourceX = cellBounds.X + offsetX;
                        var scale2 = Application.DefaultAutoScaleFactor;
                        int expendBoxH = (int)Calc.Round(scale2.Height * 11, 0);
                        int offsetY = (cellBounds.Height - expendBoxH) / 2;
                        int sourceY = cellBounds.Y + offsetY;
                        // With the checkbox on, the button sits after the checkbox square, as in
                        // the mouse hit test.
                        if (enabledGroupingCheckBox)
                        {
                            sourceX = sourceX + cellBounds.Height;
                        }
                        if (groupData.Expend)
                        {
                            var scaleBackColor = e.CellStyle.BackColor;
                            var scaleForeColor = e.CellStyle.ForeColor;
                            ControlPaint.DrawMinusBoxIcon(e.Graphics, scaleForeColor, scaleBackColor, sourceX, sourceY);
                        }
                        else
                        {
                            var scaleBackColor = e.CellStyle.BackColor;
                            var scaleForeColor = e.CellStyle.ForeColor;
                            ControlPaint.DrawPlusBoxIcon(e.Graphics, scaleForeColor, scaleBackColor, sourceX, sourceY);
                        }
                    }
                    if (enabledGroupingCheckBox)
                    {
                        // Any state other than Checked or Unchecked, which leaves Indeterminate,
                        // draws the mixed glyph.
                        var state = System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal;
                        var checkState = (CheckState)Rows[e.RowIndex].Cells[0].Value;
                        if (checkState == CheckState.Checked)
                        {
                            state = System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal;
                        }
                        else if (checkState == CheckState.Unchecked)
                        {
                            state = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
                        }
                        // The glyph is centered in the square of row height at the row's left
                        // edge, the same square OnCellMouseDown treats as the checkbox.
                        var boxSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, state);
                        int centeringY = cellBounds.Height / 2;
                        int centeringX = cellBounds.Height / 2;
                        var pos = new System.Drawing.Point(cellBounds.X + centeringX, cellBounds.Y + centeringY);
                        int centeringX2 = boxSize.Width / 2;
                        pos.X = pos.X - centeringX2;
                        int centeringY2 = boxSize.Height / 2;
                        pos.Y = pos.Y - centeringY2;
                        CheckBoxRenderer.DrawCheckBox(e.Graphics, pos, state);
                    }
                    // With single borders, the bar's outline is drawn in the grid color, one pixel
                    // higher than the row bounds. Otherwise the cell's own border parts are
                    // painted over the row rectangle.
                    if (CellBorderStyle == DataGridViewCellBorderStyle.Single)
                    {
                        var borderRect = cellBounds;
                        --borderRect.Y;
                        var gridColor = GridColor;
                        ControlPaint.DrawRectangle(e.Graphics, borderRect, gridColor);
                    }
                    else
                    {
                        e.Paint(cellBounds, DataGridViewPaintParts.Border);
                    }
                    e.Handled = true;
                }
                else if (enabledChildItemIndent)
                {
                    // Column 0 text is shifted right by the expand button width, so children
                    // appear indented under their bar.
                    e.PaintBackground(cellBounds, cellSelected);
                    if (e.ColumnIndex == 0)
                    {
                        cellBounds.X = ExpendButtonWidth + cellBounds.X;
                    }
                    string str = e.Value as string;
                    if (!string.IsNullOrEmpty(str))
                    {
                        if (cellSelected)
                        {
                            var foreColor = e.CellStyle.SelectionForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, str, e.CellStyle.Font, cellBounds, foreColor);
                        }
                        else
                        {
                            var foreColor = e.CellStyle.ForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, str, e.CellStyle.Font, cellBounds, foreColor);
                        }
                    }
                    // Bool values are painted with the default content at the unshifted cell
                    // bounds, so their checkboxes are not indented.
                    if (e.Value is bool)
                    {
                        e.Paint(e.CellBounds, DataGridViewPaintParts.ContentForeground);
                    }
                    e.Handled = true;
                }
                base.OnCellPainting(e);
                return;
            }
            else
            {
                base.OnCellPainting(e);
                return;
            }
        }

        /// <summary>
        /// Keeps a row drag within a group, using only the first moved row's group, found by
        /// walking up to its bar. Rows above every bar are moved without a limit.
        /// </summary>
        protected override void OnRowsMove(DataGridViewRowsMoveEventArgs e)
        {
            if (e.RowIndexes.Length == 0)
            {
                base.OnRowsMove(e);
                return;
            }
            int groupStart = e.RowIndexes[0];
            if (groupStart >= 0)
            {
                while (!typeof(RowTag).IsInstanceOfType(Rows[groupStart].Tag))
                {
                    if (--groupStart < 0)
                    {
                        break;
                    }
                }
            }
            if (groupStart == -1)
            {
                base.OnRowsMove(e);
                return;
            }
            // minLimit is the row after the matching bar, and maxLimit is the next bar's index or
            // RowCount. Example: bar at 2, children 3–5, next bar at 6 give limits 3 and 6, so a
            // target of 8 becomes 6 and a target of 1 becomes 3.
            int minLimit;
            int maxLimit;
            RowTag rowTag;
            var rowData = (RowTag)Rows[groupStart].Tag;
            var groupKey = rowData.GroupKey;
            minLimit = -1;
            maxLimit = RowCount;
            int index = 0;
            while (index < RowCount)
            {
                if (typeof(RowTag).IsInstanceOfType(Rows[index].Tag))
                {
                    rowTag = (RowTag)Rows[index].Tag;
                    if (minLimit != -1)
                    {
                        maxLimit = index;
                        break;
                    }
                    if (groupKey == rowTag.GroupKey)
                    {
                        minLimit = index + 1;
                    }
                }
                index++;
            }
            if (e.TargetRowIndex < minLimit)
            {
                e.TargetRowIndex = minLimit;
            }
            else if (e.TargetRowIndex > maxLimit)
            {
                e.TargetRowIndex = maxLimit;
            }
            base.OnRowsMove(e);
        }

        /// <summary>
        /// Cancels the whole move when any moved row is a bar, so bars cannot be dragged. The base
        /// runs only when the move is allowed, and OnRowsMove then limits its target.
        /// </summary>
        protected override void OnRowsMoveStart(DataGridViewRowsMoveStartEventArgs e)
        {
            int index = 0;
            if (0 < e.RowIndexes.Length)
            {
                do
                {
                    int selectIndex = e.RowIndexes[index];
                    if (typeof(RowTag).IsInstanceOfType(Rows[selectIndex].Tag))
                    {
                        e.Cancel = true;
                        break;
                    }
                }
                while (++index < e.RowIndexes.Length);
            }
            if (!e.Cancel)
            {
                base.OnRowsMoveStart(e);
            }
        }
    }
}
