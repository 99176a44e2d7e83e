/*
 * Turns a grid into a grouped list where header rows, marked by a RowTag in their Tag, head the
 * run of data rows that follows them up to the next header. RowAdd and RowRemoveAt keep each row
 * inside its group's run, create a header for a new key and drop headers left empty; plain
 * Rows.Add or RemoveAt bypass these rules. Expand, Collapse and the group check state all work on
 * that run, which is found by scanning from the header to the next header. Mouse and painting
 * overrides draw each header as a full-width bar with an optional check box and plus/minus button,
 * route clicks on those areas, and keep row moves inside one group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.Drawing;
using DotCAD.Math;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms
{
    /// <summary>DataGridViewを拡張してグループ化機能を実装したクラス</summary>
    public partial class GroupingDataGridView: DataGridView
    {
        /// <summary>行情報クラス</summary>
        public class RowTag
        {
            /// <summary>展開フラグ</summary>
            public bool Expend;
            /// <summary>項目に紐づける汎用情報</summary>
            public object Tag;
            /// <summary>グループ化キー</summary>
            public string GroupKey;
        }

        /// <summary>■ グループの横にある展開ボタン幅のDPI対応値</summary>
        private int ExpendButtonWidth
        {
            get
            {
                // Computed on first read as 20 times the form's width scale factor, then cached; a
                // factor of 1.5 gives 30. A result of 0 is not cached, so it is recomputed on each
                // read.
                if (expendButtonWidth == 0)
                {
                    expendButtonWidth = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * 20d, 0);
                }
                return expendButtonWidth;
            }
        }        

        /// <summary>展開ボタン幅</summary>
        private int expendButtonWidth = 0;

        /// <summary>■ グループ隠蔽、展開の有効無効フラグ</summary>
        [Category("GroupingDataGridView")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("グループの隠蔽や展開の有効・無効を指定します。")]
        public bool EnabledGroupingExpend
        {
            // The setter only stores the flag. Click handling and painting read it when they run,
            // and nothing here repaints the grid on a change.
            get
            {
                return enabledGroupingExpend;
            }
            set
            {
                enabledGroupingExpend = value;
            }
        }

        /// <summary>グループ隠蔽、展開の有効無効フラグ</summary>
        private bool enabledGroupingExpend = false;

        /// <summary>■ グループのチェックボックス有効無効フラグ</summary>
        [Category("GroupingDataGridView")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("グループにチェックボックスを表示します。")]
        public bool EnabledGroupingCheckBox
        {
            // When on, new headers get CheckState.Unchecked in cell 0. A square as wide as the row
            // height at the bar's left then acts as the check box for clicks and painting, and the
            // bar text and expand button shift right by that width.
            get
            {
                return enabledGroupingCheckBox;
            }
            set
            {
                enabledGroupingCheckBox = value;
            }
        }

        /// <summary>グループのチェックボックス有効無効フラグ</summary>
        private bool enabledGroupingCheckBox = false;

        /// <summary>■ 子供項目インデント有効無効フラグ</summary>
        [Category("GroupingDataGridView")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("子項目のインデント有効・無効を設定します。")]
        public bool EnabledChildItemIndent
        {
            // When on, OnCellPainting paints non-header cells itself, and column 0 text is shifted
            // right by the expand button width.
            get
            {
                return enabledChildItemIndent;
            }
            set
            {
                enabledChildItemIndent = value;
            }
        }

        /// <summary>子供項目インデント有効無効フラグ</summary>
        private bool enabledChildItemIndent = false;

        /// <summary>グループ化キーの並び順リスト</summary>
        private List<string> groupKeyOrder = null;

        /// <summary>■ グループ化キーの並び順リスト</summary>
        public List<string> GroupKeyOrder
        {
            // Only RowAdd reads this, and only when it creates a header; headers already in the
            // grid are not reordered when the list changes. A null list gives every key order -1.
            get
            {
                return groupKeyOrder;
            }
            set
            {
                groupKeyOrder = value;
            }
        }

        /// <summary>グループへの表示名ディクショナリ</summary>
        private Dictionary<string,string> groupNamesOfKey = null;

        /// <summary>■ グループへの表示名ディクショナリ</summary>
        public Dictionary<string, string> GroupNamesOfKey
        {
            // Read only when a header bar is painted. A null dictionary or a missing key shows the
            // group key itself.
            get
            {
                return groupNamesOfKey;
            }
            set
            {
                groupNamesOfKey = value;
            }
        }

        /// <summary>■ 行情報</summary>
        /// <param name="index">
        /// 行インデックス。
        /// 負の値を指定した場合、または行数以上の値を指定した場合はnull。
        /// </param>
        [System.Runtime.CompilerServices.IndexerName("RowTags")]
        public object this[int index]
        {
            get
            {
                // Every method here treats any row whose Tag is a RowTag as a header. For a
                // header, the caller's object lives in RowTag.Tag; a data row keeps it directly in
                // Row.Tag. An out-of-range index returns null.
                if (index >= 0 && index < this.RowCount)
                {
                    if (this.Rows[index].Tag is RowTag tag)
                    {
                        return tag.Tag;
                    }
                    else
                    {
                        return Rows[index].Tag;
                    }
                }
                return null;
            }
            set
            {
                // A RowTag set on a data row through this path would make that row a header for
                // every other method here. Out-of-range indexes are ignored.
                if (index >= 0 && index < this.RowCount)
                {
                    if (this.Rows[index].Tag is RowTag tag)
                    {
                        tag.Tag = value;
                    }
                    else
                    {
                        Rows[index].Tag = value;
                    }
                }
            }
        }

        /// <summary>項目追加（表示制御の為、DataGridView.Rows.Addの代わりに使用）</summary>
        /// <param name="groupKey">グループ化キー</param>
        /// <returns>
        /// 追加した行のインデックス。
        /// </returns>
        public int RowAdd(string groupKey)
        {
            // insertIndex becomes the new row's position and visible its visibility.
            // temporarySelectIndex is the header to select when the new row is hidden.
            int insertIndex = -1;
            bool visible = true;
            int temporarySelectIndex = -1;
            // A null or empty key skips grouping, and the row is appended at the end with no
            // header.
            if (!string.IsNullOrEmpty(groupKey))
            {
                // Only the first header with a matching key is used.
                foreach (DataGridViewRow row in this.Rows)
                {
                    if (!(row.Tag is RowTag tag))
                    {
                        continue;
                    }
                    if (groupKey == tag.GroupKey)
                    {
                        insertIndex = row.Index;
                        temporarySelectIndex = row.Index;
                        // With expand handling off, a new row is always visible, even under a
                        // collapsed header.
                        if (!enabledGroupingExpend)
                        {
                            break;
                        }

                        // The new row is shown only if its group is expanded and the header itself
                        // is visible.
                        if (tag.Expend && row.Visible)
                        {
                            visible = true;
                        }
                        else
                        {
                            visible = false;
                        }
                        break;
                    }
                }

                // No header exists for this key yet, so one is created at its ordered position.
                if (insertIndex == -1)
                {
                    // Keys missing from GroupKeyOrder get order -1, as do all keys when the list
                    // is null.
                    int targetOrder = -1;
                    if (groupKeyOrder != null)
                    {
                        targetOrder = groupKeyOrder.IndexOf(groupKey);
                    }
                    int barIndex = -1;
                    // The header goes before the first header with a greater order. Example: with
                    // order A,B,C and headers A and C present, B has order 1, A has 0 and C has 2,
                    // so the new B header takes C's index. An unlisted key (-1) lands before the
                    // first listed header, and listed keys land after unlisted ones.
                    for (int i = 0; i < this.RowCount; i++)
                    {
                        if (!(Rows[i].Tag is RowTag rowTag))
                        {
                            continue;
                        }
                        int order = -1;
                        if (groupKeyOrder != null)
                        {
                            order = groupKeyOrder.IndexOf(rowTag.GroupKey);
                        }
                        if (targetOrder < order)
                        {
                            barIndex = i;
                            break;
                        }
                    }
                    if (barIndex != -1)
                    {
                        Rows.Insert(barIndex, new object[] { });
                    }
                    else
                    {
                        // No later-ordered header was found, so the new header is appended.
                        barIndex = Rows.Add();
                    }
                    // New groups start expanded.
                    var tag = new RowTag
                    {
                        GroupKey = groupKey,
                        Expend = true
                    };
                    Rows[barIndex].Tag = tag;
                    // Header cells are made read-only so the bar cannot be edited as data.
                    foreach (DataGridViewCell cell in Rows[barIndex].Cells)
                    {
                        cell.ReadOnly = true;
                    }
                    // Headers store a CheckState in cell 0, while UpdateGroupCheckState reads cell
                    // 0 of data rows as a bool.
                    if (enabledGroupingCheckBox)
                    {
                        Rows[barIndex].Cells[0].Value = CheckState.Unchecked;
                    }

                    temporarySelectIndex = barIndex;
                    insertIndex = barIndex;
                }

                // Steps past the header, then past its data rows, to the next header or the end,
                // so the new row becomes the last row of its group.
                insertIndex++;
                if (insertIndex < this.RowCount)
                {
                    for (; insertIndex < this.RowCount; insertIndex++)
                    {
                        if (Rows[insertIndex].Tag is RowTag)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                insertIndex = RowCount;
            }

            // The row is inserted with no cell values.
            Rows.Insert(insertIndex, new object[] { });
            // Selection is reset so only one row ends up selected: the new row when it is shown,
            // otherwise its group header.
            ClearSelection();
            Rows[insertIndex].Visible = visible;

            if (visible)
            {
                Rows[insertIndex].Selected = true;
            }
            else
            {
                if (temporarySelectIndex != -1)
                {
                    Rows[temporarySelectIndex].Selected = true;
                }
            }

            // The index is the new row's position after the insert, ready to pass to the indexer
            // or RowRemoveAt.
            return insertIndex;
        }

        /// <summary>指定位置の項目を削除（表示制御の為、DataGridView.Rows.RemoveAtの代わりに使用）</summary>
        /// <param name="removeIndex">削除を行う項目の位置。</param>
        /// <returns>項目を削除した場合はtrue、削除に失敗した場合はfalse。</returns>
        public bool RowRemoveAt(int removeIndex)
        {
            // Indexes outside 0 to RowCount-1 return false with no change.
            if (removeIndex >= 0 && removeIndex < this.RowCount)
            {
                var row = Rows[removeIndex];
                if (row == null)
                {
                    return false;
                }
                // Removing a header also removes its data rows. removeIndex becomes h+1 when the
                // group has rows, else the header's own index h. Example: a header at 0, rows at 1
                // and 2 and the next header at 3 give count 2 and no 1, so one row at index 1 is
                // removed in this loop.
                if (row.Tag is RowTag)
                {
                    int headerIndex = RowCount;
                    int i = row.Index + 1;
                    if (i < this.RowCount)
                    {
                        for (; i < this.RowCount; i++)
                        {
                            if (Rows[i].Tag is RowTag)
                            {
                                headerIndex = i;
                                break;
                            }
                        }
                    }
                    removeIndex = headerIndex > row.Index + 1 ? row.Index + 1 : row.Index;
                    int count = headerIndex - 1;
                    i = row.Index + 1;
                    if (i < count)
                    {                        
                        int no = count - i;
                        do
                        {
                            Rows.RemoveAt(removeIndex);
                        } while (--no > 0);
                    }
                }
                // After a header's children are gone, removeIndex points at the row after the
                // header, so this removes the last child; the header itself is left in place with
                // no rows. A header that had no rows is itself removed here.
                Rows.RemoveAt(removeIndex);
                ClearSelection();
                // This branch runs when the removal took the last row. A header left at the end
                // with no rows is removed, and the new last row is selected. Example: removing a1
                // from [H_A, a1] leaves [H_A], which is then removed, leaving an empty grid.
                // Removing a header that had rows always ends in this branch or the next one,
                // which drops the emptied header.
                if (RowCount <= removeIndex)
                {
                    if (RowCount > 0)
                    {
                        if (Rows[RowCount - 1].Tag is RowTag)
                        {
                            Rows.RemoveAt(RowCount - 1);
                        }
                    }
                    if (RowCount > 0)
                    {
                        Rows[RowCount - 1].Selected = true;
                    }
                }
                else if (Rows[removeIndex].Tag is RowTag)
                {                    
                    // The removed row was the last of a group that is followed by another header.
                    // If the row before it is now a header, that group is empty and its header is
                    // removed. Example: removing a1 from [H_A, a1, H_B, b1] gives [H_A, H_B, b1];
                    // H_A is removed and H_B, now at index 0, is selected.
                    int i = removeIndex - 1;
                    if (i >= 0)
                    {
                        if (Rows[i].Tag is RowTag)
                        {
                            Rows.RemoveAt(i);
                        }
                        if (RowCount > i)
                        {
                            Rows[i].Selected = true;
                        }
                    }
                }                
                else
                {
                    // A data row now sits at the removed position and is selected.
                    Rows[removeIndex].Selected = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>指定インデックスがヘッダー行であるか調べる</summary>
        /// <param name="index">調べる行のインデックス。</param>
        /// <returns>引数で指定した位置がヘッダー行ならtrueを返す。</returns>
        public bool IsGroupBar(int index)
        {
            // True only for an in-range row whose Tag is a RowTag.
            if (index >= 0 && index < this.RowCount)
            {
                if (Rows[index].Tag is RowTag)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>展開されているグループかを調べる</summary>
        /// <inheritdoc cref="IsGroupBar" path="/param[@name='index']"/>
        /// <returns>展開されているグループであればtrue。</returns>
        public bool IsExpand(int index)
        {
            // Data rows and out-of-range indexes give false, so true means a header whose group is
            // expanded.
            if (index >= 0 && index < this.RowCount)
            {
                var tag = Rows[index].Tag as RowTag;
                if (tag != null && tag.Expend)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>行が所属するグループキー取得</summary>
        /// <inheritdoc cref="IsGroupBar" path="/param[@name='index']"/>
        public string GetGroupKey(int index)
        {
            // Walks upward to the nearest header, so a header returns its own key and a data row
            // returns its group's key. Rows above the first header and out-of-range indexes give
            // an empty string.
            if (index >= 0 && index < this.RowCount)
            {
                for (; index >= 0; index--)
                {
                    var tag = Rows[index].Tag as RowTag;
                    if (tag != null)
                    {
                        return tag.GroupKey;
                    }
                }
            }
            return "";
        }

        /// <summary>グループキーの一覧を返す</summary>
        /// <returns>グループキーの一覧</returns>
        public List<string> GetGroupKeys()
        {
            // Keys come in display order, one per header, so duplicate headers give duplicate
            // keys.
            var keys = new List<string>();
            for (int i = 0; i < this.RowCount; i++)
            {
                var tag = Rows[i].Tag as RowTag;
                if (tag != null)
                {
                    keys.Add(tag.GroupKey);
                }
            }
            return keys;
        }

        /// <summary>指定グループの項目をリストで返す</summary>
        /// <param name="groupKey">グループ化キー。</param>
        /// <returns>指定したグループが持つ項目一覧</returns>
        public List<DataGridViewRow> GetGroupRows(string groupKey)
        {
            // Collects the rows between the first header with this key and the next header. An
            // unknown key, or a group with no rows, gives an empty list.
            var rows = new List<DataGridViewRow>();
            for (int i = 0; i < this.RowCount; i++)
            {
                var tag = Rows[i].Tag as RowTag;
                if (tag != null)
                {
                    if (tag.GroupKey == groupKey)
                    {
                        for (int j = i + 1; j < RowCount; j++)
                        {
                            if (Rows[j].Tag is RowTag)
                            {
                                break;
                            }
                            else
                            {
                                rows.Add(Rows[j]);
                            }
                        }
                        break;
                    }
                }
            }
            return rows;
        }

        /// <summary>指定グループのヘッダー行を返す</summary>
        /// <param name="groupKey">グループ化キー。</param>
        public DataGridViewRow GetGroupBarRow(string groupKey)
        {
            // Returns the first header with this key, or null if there is none.
            for (int i = 0; i < this.RowCount; i++)
            {
                var tag = Rows[i].Tag as RowTag;
                if (tag != null)
                {
                    if (tag.GroupKey == groupKey)
                    {
                        return Rows[i];
                    }
                }
            }
            return null;
        }

        /// <summary>指定グループのヘッダー行のチェック状態を更新する</summary>
        /// <param name="groupKey">グループ化キー。</param>
        public void UpdateGroupCheckState(string groupKey)
        {
            // Cell 0 of each data row is read as a bool. The first row sets Checked or Unchecked,
            // and the first later row that differs makes it Indeterminate and stops the scan.
            // Example: true, true, false gives Checked, then Indeterminate.
            var rows = GetGroupRows(groupKey);

            CheckState state = CheckState.Unchecked;
            bool hasFirstState = false;
            foreach (var row in rows)
            {
                if (hasFirstState == false)
                {
                    state = (bool)row.Cells[0].Value ? CheckState.Checked : CheckState.Unchecked;
                    hasFirstState = true;
                }
                else
                {
                    if (state == CheckState.Checked)
                    {
                        if ((bool)row.Cells[0].Value == false)
                        {
                            state = CheckState.Indeterminate;
                            break;
                        }
                    }
                    else if (state == CheckState.Unchecked)
                    {
                        if ((bool)row.Cells[0].Value == true)
                        {
                            state = CheckState.Indeterminate;
                            break;
                        }
                    }
                }
            }
            // A group with no rows leaves its header's state unchanged.
            if (hasFirstState)
            {
                DataGridViewRow row = GetGroupBarRow(groupKey);
                if(row != null)
                {
                    row.Cells[0].Value = state;
                }
            }
        }

        /// <summary>グループのヘッダー行のチェック状態を全て更新する</summary>
        public void UpdateGroupCheckStateAll()
        {
            // UpdateGroupCheckState looks up each key again with a full scan, so the work grows
            // with rows times groups.
            var groupKeys = GetGroupKeys();
            foreach(var item in groupKeys)
            {
                UpdateGroupCheckState(item);
            }
        }

        /// <summary>指定グループを展開状態にする</summary>
        /// <param name="groupKey">グループ化キー。</param>
        public void Expand(string groupKey)
        {
            // A group that is already expanded is left untouched. Data rows take the header's own
            // visibility, so expanding under a hidden header keeps them hidden but still marks the
            // group expanded.
            DataGridViewRow row = GetGroupBarRow(groupKey);
            if(row != null)
            {
                if (!(row.Tag is RowTag tag))
                {
                    return;
                }
                if (tag.Expend)
                {
                    return;
                }
                for(int i = row.Index + 1; i < RowCount; i++)
                {
                    if (Rows[i].Tag is RowTag)
                    {
                        break;
                    }
                    Rows[i].Visible = row.Visible;
                }
                tag.Expend = true;
            }
        }

        /// <summary>全てのグループを展開状態にする</summary>
        public void ExpandAll()
        {
            // Expands each group in display order; Expand skips groups that are already expanded.
            var groupKey = GetGroupKeys();
            foreach(var item in groupKey)
            {
                Expand(item);
            }
        }

        /// <summary>指定グループを収縮状態にする</summary>
        /// <param name="groupKey">グループ化キー。</param>
        public void Collapse(string groupKey)
        {
            // Hides every data row up to the next header and marks the group collapsed. A group
            // that is already collapsed is left untouched.
            var row = GetGroupBarRow(groupKey);
            if (row != null)
            {
                if (!(row.Tag is RowTag tag))
                {
                    return;
                }
                if (tag.Expend == false)
                {
                    return;
                }
                for (int i = row.Index + 1; i<this.RowCount; i++)
                {
                    if (Rows[i].Tag is RowTag)
                    {
                        break;
                    }
                    Rows[i].Visible = false;
                }
                tag.Expend = false;
            }
        }

        /// <summary>全てのグループを収縮状態にする</summary>
        public void CollapseAll()
        {
            // Collapses each group in display order; Collapse skips groups that are already
            // collapsed.
            var groupKey = GetGroupKeys();
            foreach (var item in groupKey)
            {
                Collapse(item);
            }
        }

        /// <summary>
        /// このメソッドは、
        /// <see cref="DataGridView.CellMouseDown"/> イベントを発生させます。ユーザーが DataGridView コントロールのセルをクリックして
        /// <see cref="DataGridView.CellMouseDown"/> イベントを発生させるときは、まずこのメソッドが呼び出されます。 基本クラスの実装で
        /// <see cref="DataGridView.CellMouseDown"/> イベントを発生させることができます。
        /// </summary>
        /// <param name="e">
        /// <inheritdoc cref="DataGridView.OnCellMouseDown"/>
        /// プロパティには、クリックされたセルの水平方向と垂直方向のインデックスが保持されます。
        /// </param>
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            // Only column headers and data rows reach the base handler; mouse-downs on header rows
            // are handled here alone.
            if (e.RowIndex < 0)
            {
                base.OnCellMouseDown(e);
                return;
            }

            var tag = Rows[e.RowIndex].Tag as RowTag;
            if (tag == null)
            {
                base.OnCellMouseDown(e);
                return;
            }

            // With both features off, a click on a header row does nothing.
            if (enabledGroupingExpend || enabledGroupingCheckBox)
            {
                // e.Location is relative to the clicked cell, so the display widths of the columns
                // to its left are added to get X from the start of column 0. Example: columns 100
                // and 80 wide and a click at X 5 in column 2 give 185.
                var location = e.Location;
                for (int i = 0; i < e.ColumnIndex; i++)
                {
                    Rectangle cellRect = GetCellDisplayRectangle(i, e.RowIndex, false);
                    location.X += cellRect.Width;
                }

                Rectangle rowRect = GetRowDisplayRectangle(e.RowIndex, false);
                // The check box area is a square as wide as the row height at the bar's left.
                if (enabledGroupingCheckBox)
                {
                    if (location.X < rowRect.Height)
                    {
                        // When the header is Unchecked or Indeterminate, a synthetic click is
                        // raised for each data row whose cell 0 is false. When it is Checked, the
                        // click is raised for each row whose cell 0 is true. The header's cell is
                        // not changed here, and the group is not expanded or collapsed.
                        if ((CheckState)Rows[e.RowIndex].Cells[0].Value != CheckState.Checked)
                        {
                            for (int i = e.RowIndex + 1; i < RowCount; i++)
                            {
                                if (Rows[i].Tag is RowTag)
                                {
                                    break;
                                }
                                if ((bool)Rows[i].Cells[0].Value == false)
                                {
                                    // The click targets column 0 of row i, with zero offsets and
                                    // one left-button press.
                                    var mouseEventArgs = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                                    var cellMouseEventArgs = new DataGridViewCellMouseEventArgs(0, i, 0, 0, mouseEventArgs);
                                    base.raise_NotSelectColumnCellClick(this, cellMouseEventArgs);
                                }
                            }
                            return;
                        }
                        else
                        {
                            for (int i = e.RowIndex + 1; i < RowCount; i++)
                            {
                                if (Rows[i].Tag is RowTag)
                                {
                                    break;
                                }
                                if ((bool)Rows[i].Cells[0].Value)
                                {
                                    var mouseEventArgs = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                                    var cellMouseEventArgs = new DataGridViewCellMouseEventArgs(0, i, 0, 0, mouseEventArgs);
                                    base.raise_NotSelectColumnCellClick(this, cellMouseEventArgs);
                                }
                            }
                            return;
                        }
                    }
                    else if (enabledGroupingExpend && location.X < ExpendButtonWidth + rowRect.Height)
                    {
                        // 展開ボタン押下
                    }
                    else
                    {
                        // Clicks to the right of the check box and button areas are ignored.
                        return;
                    }
                }
                else
                {
                    // Without the check box, the button area starts at X 0. With it, the button
                    // spans from the row height to the row height plus ExpendButtonWidth, for
                    // example 22 to 41 for a 22-pixel row at scale 1.
                    if (location.X < ExpendButtonWidth)
                    {
                        // 展開ボタン押下
                    }
                    else
                    {                        
                        return;
                    }
                }

                // Reached only from a click in the button area; it toggles the group.
                if (tag.Expend)
                {
                    Collapse(tag.GroupKey);
                }
                else
                {
                    Expand(tag.GroupKey);
                }
            }
        }

        /// <summary>
        /// このメソッドは、
        /// <see cref="DataGridView.CellMouseDoubleClick" /> イベントを発生させます。ユーザーが DataGridView コントロールのセル内をダブル
        /// クリックすると、このメソッドが呼び出されます。
        /// </summary>
        /// <param name="e">
        /// <inheritdoc cref="DataGridView.OnCellMouseDoubleClick"/>
        /// プロパティには、クリックされたセルの水平方向と
        /// 垂直方向のインデックスが保持されます。
        /// </param>
        protected override void OnCellMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            // Column headers and columns other than 0 get the default double-click handling.
            if (e.RowIndex < 0)
            {
                base.OnCellMouseDoubleClick(e);
                return;
            }
            if(e.ColumnIndex != 0)
            {
                base.OnCellMouseDoubleClick(e);
                return;
            }

            // On a header, a double click within the button width of the cell's left edge is
            // swallowed and never reaches the base handler. X here is not shifted past the check
            // box square.
            var tag = Rows[e.RowIndex].Tag as RowTag;
            if (tag != null)
            {
                var cellRect = GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                var location = e.Location;
                if (location.X < ExpendButtonWidth)
                {
                    return;
                }
            }

            base.OnCellMouseDoubleClick(e);
        }

        /// <summary>
        /// このメソッドは、
        /// <see cref="DataGridView.CellPainting"/> イベントを発生させます。 基本クラスの実装で
        /// <see cref="DataGridView.CellMouseDown"/> イベントを発生させることができます。
        /// </summary>
        /// <param name="e">
        /// <inheritdoc cref="DataGridView.OnCellPainting"/>
        /// プロパティには、クリックされたセルの水平方向と垂直方向のインデックスが保持されます。
        /// </param>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // Column and row header cells, and out-of-range rows, are left to base painting.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.RowIndex < this.RowCount)
            {
                var cellBounds = e.CellBounds;
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;

                var tag = Rows[e.RowIndex].Tag as RowTag;
                // Each cell of a header row paints the whole row rectangle, so the bar appears as
                // one strip across all columns, whichever cell is being painted.
                if (tag != null)
                {
                    // グループバー描画

                    // グループバー全体を取得
                    cellBounds = GetRowDisplayRectangle(e.RowIndex, false);

                    // 表示テキスト取得
                    string text = null;
                    if (groupNamesOfKey == null || (groupNamesOfKey.TryGetValue(tag.GroupKey, out text) == false))
                    {
                        text = tag.GroupKey;
                    }

                    // テキスト空白設定
                    var layout = cellBounds;
                    // Text starts 3 scaled pixels in, then moves past the check box square and the
                    // button when they are shown. Example: at scale 1 with a 22-pixel row and both
                    // shown, text starts 3 + 22 + 20 = 45 from the bar's left.
                    var space = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * 3d, 0);
                    layout.X += space;
                    layout.Width -= space;
                    if (enabledGroupingCheckBox)
                    {
                        layout.X += cellBounds.Height;
                    }
                    if (enabledGroupingExpend)
                    {
                        layout.X += ExpendButtonWidth;
                    }

                    // 太字にして描画
                    var fontStyle = e.CellStyle.Font.Style | FontStyle.Bold;
                    // Bold is added to the cell font's style for the bar text.
                    var font = new Font(e.CellStyle.Font, fontStyle);
                    var backColor = Color.LightSteelBlue;
                    ControlPaint.FillRectangle(e.Graphics, cellBounds, backColor);
                    var foreColor = e.CellStyle.ForeColor;
                    ControlPaint.DrawTextItem(e.Graphics, text, font, layout, foreColor);

                    // 展開・収縮ボタン描画
                    if (enabledGroupingExpend)
                    {
                        // The button is offset by half of the button width minus 10 scaled pixels
                        // across, and half of the row height minus 11 scaled pixels down. At scale
                        // 1 with a 22-pixel row that is 5 right and 5 down, then shifted past the
                        // check box square.
                        var wscalingSize = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * 10d, 0);
                        var bsize = (ExpendButtonWidth - wscalingSize) / 2;
                        var cx = cellBounds.X + bsize;
                        var hscalingSize = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Height * 11d, 0);
                        bsize = (cellBounds.Height - hscalingSize) / 2;
                        var cy = cellBounds.Y + bsize;
                        if (enabledGroupingCheckBox)
                        {
                            cx += cellBounds.Height;
                        }
                        // A minus icon marks an expanded group and a plus icon a collapsed one.
                        if (tag.Expend)
                        {
                            ControlPaint.DrawMinusBoxIcon(e.Graphics, e.CellStyle.ForeColor, e.CellStyle.BackColor, cx, cy);
                        }
                        else
                        {
                            ControlPaint.DrawPlusBoxIcon(e.Graphics, e.CellStyle.ForeColor, e.CellStyle.BackColor, cx, cy);
                        }
                    }

                    // チェックボックス描画
                    if (enabledGroupingCheckBox)
                    {
                        // Header cell 0 holds a CheckState. Any value other than Checked or
                        // Unchecked shows the mixed glyph.
                        var box = CheckBoxState.MixedNormal;
                        var curState = (CheckState)Rows[e.RowIndex].Cells[0].Value;
                        if (curState == CheckState.Checked)
                        {
                            box = CheckBoxState.CheckedNormal;
                        }
                        else if (curState == CheckState.Unchecked)
                        {
                            box = CheckBoxState.UncheckedNormal;
                        }

                        var glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, box);
                        // The glyph is centred in the row-height square at the bar's left.
                        var pos = new Point(cellBounds.X + cellBounds.Height / 2, cellBounds.Y + cellBounds.Height / 2);
                        pos.X -= glyphSize.Width / 2;
                        pos.Y -= glyphSize.Height / 2;

                        CheckBoxRenderer.DrawCheckBox(e.Graphics, pos, box);
                    }

                    // With Single borders, a GridColor rectangle is drawn one pixel above the
                    // bar's top; other styles use the cell's standard border painting.
                    if(CellBorderStyle == DataGridViewCellBorderStyle.Single)
                    {
                        var borderRect = cellBounds;
                        borderRect.Y -= 1;
                        var gridLineColor = GridColor;
                        ControlPaint.DrawRectangle(e.Graphics, borderRect, gridLineColor);
                    }
                    else
                    {
                        e.Paint(cellBounds, DataGridViewPaintParts.Border);
                    }

                    // Handled marks the header cell as fully painted here.
                    e.Handled = true;
                }
                else if (enabledChildItemIndent)
                {
                    // The background follows the row's selection state.
                    if (selected)
                    {
                        e.PaintBackground(cellBounds, true);
                    }
                    else
                    {
                        e.PaintBackground(cellBounds, false);
                    }
                    if (e.ColumnIndex == 0)
                    {
                        // Only column 0 text is indented, by the expand button width.
                        cellBounds.X += ExpendButtonWidth;
                    }
                    var text = e.Value as string;
                    if (!string.IsNullOrEmpty(text))
                    {
                        if (selected)
                        {
                            var foreColor = e.CellStyle.SelectionForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, cellBounds, foreColor);
                        }
                        else
                        {
                            var foreColor = e.CellStyle.ForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, cellBounds, foreColor);
                        }
                    }                    
                    if (e.Value is bool)
                    {
                        e.Paint(e.CellBounds, DataGridViewPaintParts.ContentForeground);
                    }
                    // Child rows are drawn entirely here when indenting is on, which covers
                    // string and bool values; cells with other values show only the background.
                    e.Handled = true;
                }

                // The base implementation still receives every in-range cell, including header
                // cells and indented rows after Handled has been set on them.
                base.OnCellPainting(e);
            }
            else
            {
                base.OnCellPainting(e);
            }
        }

        /// <summary>
        /// このメソッドは、
        /// <see cref="DataGridView.RowsMove" /> イベントを発生させます。このメソッドは、selectedRows 配列に選択された行が含まれている場合
        /// に呼び出されます。そのあと、プロパティは新しい場所に移動するように再配置されます。
        /// </summary>
        /// <param name="e">
        /// <inheritdoc cref="DataGridView.OnRowsMove"/>
        /// </param>
        protected override void OnRowsMove(DataGridViewRowsMoveEventArgs e)
        {
            // An empty move passes straight to the base.
            if(e.RowIndexes.Length == 0)
            {
                base.OnRowsMove(e);
                return;
            }

            // Walks up from the first moved row to its header, so the first moved row's group
            // decides the allowed range.
            int index = e.RowIndexes[0];
            if (index >= 0)
            {
                while (!(Rows[index].Tag is RowTag))
                {
                    index--;
                    if(index < 0)
                    {
                        break;
                    }
                }
            }

            // Rows above every header move without limits.
            if(index == -1)
            {
                base.OnRowsMove(e);
            }
            else
            {
                // The target is clamped between the first row after the group's header and the
                // next header, or RowCount. Example: header A at 0 with rows 1 to 3 and header B
                // at 4 give limits 1 and 4, so a target of 0 becomes 1 and a target of 6 becomes
                // 4.
                int reachUpperLimit = -1;
                int reachLowerLimit = -1;
                // The range comes from the first header with this key, which is the walked-to
                // header only when keys are unique.
                string groupKey = (Rows[index].Tag as RowTag).GroupKey;
                for (int i = 0; i < this.RowCount; i++)
                {
                    if (Rows[i].Tag is RowTag tag)
                    {
                        if(reachUpperLimit != -1)
                        {
                            reachLowerLimit = i;
                            break;
                        }
                        else if(groupKey == tag.GroupKey)
                        {
                            reachUpperLimit = i + 1;
                        }
                    }
                }
                if(reachLowerLimit == -1)
                {
                    reachLowerLimit = RowCount;
                }

                if (e.TargetRowIndex < reachUpperLimit)
                {
                    e.TargetRowIndex = reachUpperLimit;
                }
                else if (e.TargetRowIndex > reachLowerLimit)
                {
                    e.TargetRowIndex = reachLowerLimit;
                }
                base.OnRowsMove(e);
            }
        }

        /// <summary>
        /// このメソッドは、
        /// <see cref="DataGridView.RowsMoveStart" /> イベントを発生させます。RowsMoveStart イベントはバインドされているデータソースに行が追加されたり削除されることを許可していません。
        /// </summary>
        /// <param name="e">
        /// <inheritdoc cref="DataGridView.OnRowsMoveStart"/>
        /// </param>
        protected override void OnRowsMoveStart(DataGridViewRowsMoveStartEventArgs e)
        {
            // Any header among the moved rows cancels the whole move, and the base handling runs
            // only for moves made up of data rows alone.
            for (int i = 0; i < e.RowIndexes.Length; i++)
            {
                int index = e.RowIndexes[i];
                if (Rows[index].Tag is RowTag)
                {
                    e.Cancel = true;
                    break;
                }
            }
            if (!e.Cancel)
            {
                base.OnRowsMoveStart(e);
            }
        }
    }
}
