/*
 * Extends a three-state check tree view with row reordering, linked checking and custom painting.
 * Rows move among their siblings either through the up/down FlatButtons assigned to the control or
 * by dragging a label. For a drag, OnMouseMove starts DoDragDrop with the selected node,
 * OnDragOver picks an insertion slot and paints a marker line, OnQueryContinueDrag decides between
 * drop, cancel and auto-scroll, and OnDragDrop performs the move. Button moves and drag moves both
 * raise RowsMoveStart, then RowsMoveInsert (whose handler may take over through Manually), then
 * RowsMoveInserted; drags also raise RowsMoving and RowsMove, so handlers can redirect or veto the
 * slot. Nodes are addressed by backslash paths built from node names, and ImageKey "Folder" or
 * "File" decides how each path segment matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelveFen.Forms
{
    [System.ComponentModel.Designer(typeof(TreeViewDesigner))]
    public class ThreeStateCheckTreeViewEx : ThreeStateCheckTreeView
    {
        #region メンバ変数

        /// <summary>
        /// When true, user-made check changes spread to the node's whole subtree and are recomputed
        /// up through its ancestors.
        /// </summary>
        private bool checkLink;

        /// <summary>
        /// Read only by the owner-draw path in OnDrawNode, where it suppresses the hot-track and
        /// selection colours; the disabled grey still applies.
        /// </summary>
        private bool noSelected;

        /// <summary>
        /// Node under the cursor during any drag over the control, or null. It drives hover-expand,
        /// the drop rectangle in OnDrawNode and the DropTreeNode property.
        /// </summary>
        private TreeNode dropTreeNode;

        /// <summary>
        /// One-shot countdown that expands a collapsed node with children when the drag cursor
        /// stays on it.
        /// </summary>
        private readonly System.Windows.Forms.Timer dragHoverTimer;

        private bool enabledDisplayLineByDragDrop;

        /// <summary>
        /// Gates both the start of a row drag in OnMouseMove and the drawing of the insert marker
        /// in OnDrawNode.
        /// </summary>
        private bool enabledRowsMoveInsertByDragDrop;

        /// <summary>
        /// The dropToUpper value last paired with the target node. OnDragOver compares it so it
        /// repaints and raises RowsMoving only when the slot changes.
        /// </summary>
        private bool dropRowsMoveInsertTargetPosition;

        /// <summary>
        /// Sibling next to which the dragged row will land, or null when the cursor shows no valid
        /// slot.
        /// </summary>
        private TreeNode dropRowsMoveInsertTargetNode;

        /// <summary>
        /// True from the start of a row drag in OnMouseMove until a drop, a cancel or a mouse-up
        /// clears it. Most drag handlers do their row-move work only while it is set.
        /// </summary>
        private bool dragDropRowsMoving;

        /// <summary>
        /// True means insert above the target node and false means below it. While a target exists,
        /// OnDragOver leaves it false only when the target is the last sibling.
        /// </summary>
        private bool dropToUpper;

        /// <summary>
        /// Press point recorded by OnMouseDown; OnMouseMove hit-tests it and compares it with the
        /// current point to decide whether to start a drag.
        /// </summary>
        private Point clickStartLocation;

        private bool clickNewRow;

        private FlatButton rowsUpButton;

        private FlatButton rowsDownButton;

        /// <summary>
        /// Throttle for auto-scrolling: DoScroll scrolls only while this timer is stopped.
        /// </summary>
        private readonly System.Windows.Forms.Timer dragTimer;

        private bool enableDragDropScroll;

        /// <summary>
        /// Delegate lists behind the custom events. Each event's add and remove accessors update
        /// one of these fields, and the matching raise_ method reads it.
        /// </summary>
        private TreeViewRowsMoveEventHandler eventHandlerRowsMove;

        private TreeViewRowsMovingEventHandler eventHandlerRowsMoving;

        private TreeViewRowsMoveStartEventHandler eventHandlerRowsMoveStart;

        private TreeViewRowsMoveInsertEventHandler eventHandlerRowsMoveInsert;

        private TreeViewRowsMoveInsertEventHandler eventHandlerRowsMoveInserted;

        private TreeViewScrollableEventHandler eventHandlerScroll;

        private DragEventHandler eventHandlerDragOverCannotRowsMove;

        #endregion

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        public ThreeStateCheckTreeViewEx()
        {
            // Stays false until every step below has finished. If any step throws, the finally
            // block disposes the half-built control before the exception leaves the constructor.
            var disposeFlag = false;

            try
            {
                // 16 px rows, so OnDragOver splits each collapsed row at 8 px to choose between
                // above and below.
                ItemHeight = 16;
                System.Windows.Forms.Timer tDragHoverTimer;

                tDragHoverTimer = new System.Windows.Forms.Timer();
                dragHoverTimer = tDragHoverTimer;
                // One-second hover delay: a collapsed node with children that stays under the drag
                // cursor this long is expanded by DragHoverTimer_Tick.
                tDragHoverTimer.Interval = 1000;

                dragHoverTimer.Tick += DragHoverTimer_Tick;

                System.Windows.Forms.Timer tDragTimer;

                tDragTimer = new System.Windows.Forms.Timer();
                dragTimer = tDragTimer;
                // DoScroll moves one row only while this timer is stopped and then starts it, and
                // DragTimerTick stops it again. Dragging past an edge therefore scrolls at most
                // one row per 100 ms.
                tDragTimer.Interval = 100;
                dragTimer.Tick += DragTimerTick;

                dropRowsMoveInsertTargetNode = null;
                disposeFlag = true;
            }
            finally
            {
                if (disposeFlag == false)
                {
                    Dispose(true);
                }
            }
        }

        #region ** イベント

        /// <summary>
        /// Raised from OnQueryContinueDrag on each poll while the cursor is inside the control. The
        /// RowsMove flag on its args decides whether releasing the left button drops or cancels.
        /// </summary>
        [Category("TreeView")]
        [Description("DragOver時の挿入線を表示する前に発生するイベント")]
        public event TreeViewRowsMoveEventHandler RowsMove
        {
            add
            {
                // Delegate.Combine with an empty list yields the added handler alone; removing the
                // last handler sets the field back to null.
                eventHandlerRowsMove = (TreeViewRowsMoveEventHandler)Delegate.Combine(eventHandlerRowsMove, value);
                GC.KeepAlive(this);
            }
            remove
            {
                eventHandlerRowsMove = (TreeViewRowsMoveEventHandler)Delegate.Remove(eventHandlerRowsMove, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     行の順序が変更される際の位置や変更許可
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">デリゲートで渡す情報</param>
        protected void raise_RowsMove(Object sender, TreeViewRowsMoveEventArgs e)
        {
            // Copying the field to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation; the other raise_ methods follow the
            // same pattern.
            TreeViewRowsMoveEventHandler handlerRowsMove = eventHandlerRowsMove;
            if (handlerRowsMove != null)
            {
                handlerRowsMove(sender, e);
            }
        }

        /// <summary>
        /// Raised from OnDragOver whenever the candidate slot changes. A handler can cancel the
        /// slot or rewrite TargetRowIndex to redirect it.
        /// </summary>
        [Category("TreeView")]
        [Description("行を順序変更中に発生するイベント")]
        public event TreeViewRowsMovingEventHandler RowsMoving
        {
            add
            {
                eventHandlerRowsMoving = (TreeViewRowsMovingEventHandler)Delegate.Combine(eventHandlerRowsMoving, value);
                GC.KeepAlive(this);
            }
            remove
            {
                eventHandlerRowsMoving = (TreeViewRowsMovingEventHandler)Delegate.Remove(eventHandlerRowsMoving, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     行が順序変更される際の挿入位置
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">デリゲートで渡す情報</param>
        protected void raise_RowsMoving(Object sender, TreeViewRowsMovingEventArgs e)
        {
            TreeViewRowsMovingEventHandler handlerRowsMoving = eventHandlerRowsMoving;
            if (handlerRowsMoving != null)
            {
                handlerRowsMoving(sender, e);
            }
        }

        /// <summary>
        /// Raised before a move starts, from either button or from a drag. Setting Cancel stops the
        /// move before anything changes.
        /// </summary>
        [Category("TreeView")]
        [Description("行を順序変更するためドラッグ開始前に発生するイベント")]
        public event TreeViewRowsMoveStartEventHandler RowsMoveStart
        {
            add
            {
                eventHandlerRowsMoveStart = (TreeViewRowsMoveStartEventHandler)Delegate.Combine(eventHandlerRowsMoveStart, value);
                GC.KeepAlive(this);
            }
            remove
            {
                eventHandlerRowsMoveStart = (TreeViewRowsMoveStartEventHandler)Delegate.Remove(eventHandlerRowsMoveStart, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     行が順序変更される際の順序情報返却
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">デリゲートで渡す情報</param>
        protected void raise_RowsMoveStart(Object sender, TreeViewRowsMoveStartEventArgs e)
        {
            TreeViewRowsMoveStartEventHandler handlerRowsMoveStart = eventHandlerRowsMoveStart;
            if (handlerRowsMoveStart != null)
            {
                handlerRowsMoveStart(sender, e);
            }
        }

        /// <summary>
        /// Raised with the node and its intended index before the collection changes. A handler
        /// that sets Manually moves the node itself, and the built-in Remove/Insert is then
        /// skipped.
        /// </summary>
        [Category("TreeView")]
        [Description("行を順序変更される直前に発生するイベント")]
        public event TreeViewRowsMoveInsertEventHandler RowsMoveInsert
        {
            add
            {
                eventHandlerRowsMoveInsert = (TreeViewRowsMoveInsertEventHandler)Delegate.Combine(eventHandlerRowsMoveInsert, value);
                GC.KeepAlive(this);
            }
            remove
            {
                eventHandlerRowsMoveInsert = (TreeViewRowsMoveInsertEventHandler)Delegate.Remove(eventHandlerRowsMoveInsert, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     行が順序変更される際の順序情報返却
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">デリゲートで渡す情報</param>
        protected void raise_RowsMoveInsert(Object sender, TreeViewRowsMoveInsertEventArgs e)
        {
            TreeViewRowsMoveInsertEventHandler handlerRowsMoveInsert = eventHandlerRowsMoveInsert;
            if (handlerRowsMoveInsert != null)
            {
                handlerRowsMoveInsert(sender, e);
            }
        }

        /// <summary>
        /// Raised after the move with the same args object as RowsMoveInsert, including when the
        /// handler did the move manually.
        /// </summary>
        [Category("TreeView")]
        [Description("行を順序変更された直後に発生するイベント")]
        public event TreeViewRowsMoveInsertEventHandler RowsMoveInserted
        {
            add
            {
                eventHandlerRowsMoveInserted = (TreeViewRowsMoveInsertEventHandler)Delegate.Combine(eventHandlerRowsMoveInserted, value);
                GC.KeepAlive(this);
            }
            remove
            {
                eventHandlerRowsMoveInserted = (TreeViewRowsMoveInsertEventHandler)Delegate.Remove(eventHandlerRowsMoveInserted, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     行が順序変更された後の順序情報返却
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">デリゲートで渡す情報</param>
        protected void raise_RowsMoveInserted(Object sender, TreeViewRowsMoveInsertEventArgs e)
        {
            TreeViewRowsMoveInsertEventHandler handlerRowsMoveInserted = eventHandlerRowsMoveInserted;
            if (handlerRowsMoveInserted != null)
            {
                handlerRowsMoveInserted(sender, e);
            }
        }

        [Category("TreeView")]
        [Description("ドラッグによるスクロールされた直後に発生するイベント")]
        public event TreeViewScrollableEventHandler Scrolled
        {
            add
            {
                eventHandlerScroll = (TreeViewScrollableEventHandler)Delegate.Combine(eventHandlerScroll, value);
                GC.KeepAlive(this);
            }
            remove
            {
                eventHandlerScroll = (TreeViewScrollableEventHandler)Delegate.Remove(eventHandlerScroll, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     ドラッグによりスクロールした
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">デリゲートで渡す情報</param>
        protected void raise_Scrolled(Object sender, TreeViewScrollableEventArgs e)
        {
            TreeViewScrollableEventHandler handlerScroll = eventHandlerScroll;
            if (handlerScroll != null)
            {
                handlerScroll(sender, e);
            }
        }

        /// <summary>
        /// Raised from OnDragOver when the cursor is over no node, or over a node outside the
        /// dragged node's sibling list. Effect has already been set to None when handlers run.
        /// </summary>
        [Category("TreeView")]
        [Description("行の順序変更不可な位置にドラッグした際の時に発生するイベント")]
        public event DragEventHandler DragOverCannotRowsMove
        {
            add
            {
                eventHandlerDragOverCannotRowsMove = (DragEventHandler)Delegate.Combine(eventHandlerDragOverCannotRowsMove, value);
                GC.KeepAlive(this);
            }
            remove
            {
                eventHandlerDragOverCannotRowsMove = (DragEventHandler)Delegate.Remove(eventHandlerDragOverCannotRowsMove, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     行の順序変更不可な位置にドラッグした
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">デリゲートで渡す情報</param>
        protected void raise_DragOverCannotRowsMove(Object sender, DragEventArgs e)
        {
            DragEventHandler handlerDragOver = eventHandlerDragOverCannotRowsMove;
            if (handlerDragOver != null)
            {
                handlerDragOver(sender, e);
            }
        }

        #endregion ** イベント

        /// <summary>
        ///     行の順序変更時、ドロップ先のノード
        /// </summary>
        public TreeNode DropTreeNode
        {
            // Set during any drag over the control and cleared on drag leave and after a drop.
            // During DragDrop handlers it still holds the node under the cursor.
            get { return dropTreeNode; }
        }

        [Browsable(true)]
        [Category("TreeView")]
        [Description("選択表示をなし（オーナー描画時）")]
        [DefaultValue(false)]
        public bool NoSelected
        {
            set { noSelected = value; }
            get { return noSelected; }
        }

        [Category("TreeView")]
        [Description("チェックチェンジで、親子のチェックも連動させる")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool CheckLink
        {
            set { checkLink = value; }
            get { return checkLink; }
        }

        /// <summary>
        ///     行をドラッグで移動出来るかどうか
        /// </summary>
        [Description("行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。")]
        [Category("TreeView")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool EnabledRowsMoveInsertByDragDrop
        {
            set { enabledRowsMoveInsertByDragDrop = value; }
            get { return enabledRowsMoveInsertByDragDrop; }
        }

        /// <summary>
        ///     行をドラッグ＆ドロップ時、挿入箇所に線を表示するかどうか
        /// </summary>
        [Browsable(true)]
        [Category("TreeView")]
        [Description("行をドラッグ＆ドロップ時、挿入箇所に線を表示するかどうかを指定します。")]
        [DefaultValue(false)]
        public bool EnabledDisplayLineByDragDrop
        {
            get { return enabledDisplayLineByDragDrop; }
            set { enabledDisplayLineByDragDrop = value; }
        }

        [Description("行をドラッグで移動した時にスクロールが発生した場合の間隔時間。")]
        [Category("TreeView")]
        [DefaultValue(100)]
        [Browsable(true)]
        public int IntervalScrollByDragDrop
        {
            get
            {
                // Reads and writes the scroll throttle timer, so the value is the number of
                // milliseconds between one-row auto-scroll steps.
                Int32 retVal = dragTimer.Interval;
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                dragTimer.Interval = value;
                GC.KeepAlive(this);
            }
        }

        [Category("TreeView")]
        [Description("行を上に移動させるボタンを指定します。")]
        [Browsable(true)]
        public FlatButton RowsUpButton
        {
            get { return rowsUpButton; }
            set
            {
                // The assigned button's ButtonClick is wired to OnButtonClickRowsUp. OnAfterSelect
                // later enables the button only when the selected node is not the first of its
                // siblings.
                rowsUpButton = value;
                if (value != null)
                {
                    rowsUpButton.ButtonClick += OnButtonClickRowsUp;
                }

                GC.KeepAlive(this);
            }
        }

        [Category("TreeView")]
        [Description("行を下に移動させるボタンを指定します。")]
        [Browsable(true)]
        public FlatButton RowsDownButton
        {
            get { return rowsDownButton; }
            set
            {
                // The assigned button's ButtonClick is wired to OnButtonClickRowsDown.
                // OnAfterSelect later enables the button only when the selected node is not the
                // last of its siblings.
                rowsDownButton = value;
                if (value != null)
                {
                    rowsDownButton.ButtonClick += OnButtonClickRowsDown;
                }

                GC.KeepAlive(this);
            }
        }

        #region ** 公開メソッド

        /// <summary>
        ///     全ノードのチェックを設定する
        /// </summary>
        /// <param name="checked">チェックしているかどうか。trueならTreeViewに表示さえているものをならチェックを着けます。falseならつけません。</param>
        /// <example>
        ///     全てにチェックを付けるTreeView1.SetCheckedAll(true);
        /// </example>
        public void SetCheckedAll(Boolean @checked)
        {
            // Each root is set and then its whole subtree recursively, so every node ends with the
            // same value. Assignments to Checked made in code arrive at OnAfterCheck as
            // TreeViewAction.Unknown, so CheckLink propagation does not run for them.
            foreach (TreeNode node in Nodes)
            {
                node.Checked = @checked;
                SetChildNodeCheck(node, @checked);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        ///     指定した名前のフォルダを閉じます。
        /// </summary>
        /// <param name="name">閉じるフォルダの名前</param>
        public void SetCollapseName(String name)
        {
            if (name == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The name uses the path form from NodeFullName: a trailing backslash resolves to a
            // folder, otherwise the last segment is looked up as a File node.
            TreeNode node = GetNode(name);

            if (node != null)
            {
                node.Collapse();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        ///     指定した名前のフォルダを閉じます。
        /// </summary>
        /// <param name="names">リストにしこまれている名前の文字コレクション</param>
        public void SetCollapseNames(System.Collections.Specialized.StringCollection names)
        {
            if (names != null)
            {
                // Each entry is resolved independently; entries that match no node are skipped.
                foreach (String node in names)
                {
                    TreeNode workNode;

                    workNode = GetNode(node);
                    if (workNode != null)
                    {
                        workNode.Collapse();
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     指定したTreeViewの中で閉じられているフォルダの名前を調べます。再帰呼び出しに対応しています。展開されているフォルダは名前を追加せず、子ノードのみ調べます。
        /// </summary>
        /// <param name="nodes">調べるTreeNodeCollection</param>
        /// <param name="names">閉じられていたノード名(再帰呼び出しによって追加されているかもしれません)</param>
        public void GetCollapseNames(TreeNodeCollection nodes, ref System.Collections.Specialized.StringCollection names)
        {
            if (nodes != null && nodes.Count != 0)
            {
                // Only Folder nodes are examined, so a node with any other ImageKey is skipped
                // along with its subtree. Collapsed folders are recorded and still descended into,
                // so collapsed folders nested inside them are listed too.
                foreach (TreeNode node in nodes)
                {
                    if (node.ImageKey == "Folder")
                    {
                        if (!node.IsExpanded)
                        {
                            // For a collapsed folder Sub under Root this adds "\Root\Sub\", which
                            // GetNode resolves back to that folder.
                            names.Add(NodeFullName(node));
                        }

                        GetCollapseNames(node.Nodes, ref names);
                    }
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        ///     現在のTreeViewの開閉状態を保存したい等、いわゆるビュー状態を保存する用途に使います。
        /// </summary>
        /// <returns>コレクションに閉じられていたノードのリストが置かれています</returns>
        public System.Collections.Specialized.StringCollection GetCollapseNames()
        {
            System.Collections.Specialized.StringCollection retVal = null;

            // Starts from the roots with a fresh collection. The result can be passed to
            // SetCollapseNames to collapse the same folders again.
            retVal = new System.Collections.Specialized.StringCollection();
            GetCollapseNames(Nodes, ref retVal);

            return retVal;
        }

        /// <summary>
        ///     ノードを取得
        /// </summary>
        /// <param name="name">ノードの名前</param>
        public TreeNode GetNode(String name)
        {
            if (Nodes.Count <= 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (String.IsNullOrEmpty(name))
            {
                GC.KeepAlive(this);
                return null;
            }

            String[] splitName;
            int i;
            TreeNode retVal = null;
            TreeNodeCollection nodes;
            // Paths follow NodeFullName. "\Root\Sub\" splits into "", "Root", "Sub", "": element 0
            // is skipped, the middle elements walk down through Folder nodes, and the empty last
            // element returns the last folder reached. "\Root\f" splits into "", "Root", "f", so
            // Root is walked and f is matched among its File children.
            splitName = name.Split('\\');
            nodes = Nodes;

            // Each middle segment must match a child whose Name equals it and whose ImageKey is
            // Folder. The first match wins, and a miss ends the lookup with null.
            for (i = 1; i < splitName.Length - 1; i++)
            {
                TreeNode hit = null;

                foreach (TreeNode node in nodes)
                {
                    if (node.Name == splitName[i] && node.ImageKey == "Folder")
                    {
                        hit = node;
                        break;
                    }
                }

                if (hit == null)
                {
                    return null;
                }

                retVal = hit;
                nodes = hit.Nodes;
            }

            // A non-empty last segment must name a File node in the collection reached; a folder
            // with that name does not match.
            if (!String.IsNullOrEmpty(splitName[splitName.Length - 1]))
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Name == splitName[splitName.Length - 1] && node.ImageKey == "File")
                    {
                        GC.KeepAlive(this);
                        return node;
                    }
                }

                return null;
            }

            // Reached only when the path ends in a backslash. With no middle segments, as in "\",
            // retVal is still null.
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        ///     ノードフルネーム取得
        /// </summary>
        /// <returns>ノードのフルネーム</returns>
        /// <example>
        ///     myNodeと言う名前のノードを与えて∴myFolder\myNodeという文字列が取得できる。
        /// </example>
        public String NodeFullName(TreeNode node)
        {
            // Only the starting node's ImageKey adds the trailing backslash; each ancestor is
            // prefixed by its Name alone, whatever its ImageKey.
            String name = node.Name;

            if (node.ImageKey == "Folder")
            {
                name = name + "\\";
            }

            if (node.Parent != null)
            {
                do
                {
                    node = node.Parent;
                    name = node.Name + "\\" + name;
                } while (node.Parent != null);
            }

            // File node f under Sub under Root: "f" becomes "Root\Sub\f" and then "\Root\Sub\f". A
            // folder Sub under Root yields "\Root\Sub\".
            String retVal = "\\" + name;
            GC.KeepAlive(this);

            return retVal;
        }

        #endregion

        /// <summary>
        /// Repaints a band two rows tall across the full client width, from the top of the row
        /// above the target to the bottom of the target row. A 16 px row at Y 32 invalidates Y 16
        /// to 48. A null target repaints nothing.
        /// </summary>
        private void InvalidateDragDropTargetRows(TreeNode targetNode)
        {
            if (targetNode != null)
            {
                Rectangle rect = targetNode.Bounds;
                rect.X = Bounds.Left;
                rect.Y = rect.Y - rect.Height;
                rect.Height = rect.Height * 2;
                rect.Width = ClientSize.Width;
                Invalidate(rect);
            }
        }

        /// <summary>
        ///     順序を変更する
        /// </summary>
        /// <param name="node">変更するノード</param>
        /// <param name="targetIndex">移動する順番</param>
        private void InsertOrders(TreeNode node, int targetIndex)
        {
            // targetIndex is the target's index before the dragged node is removed. A node above
            // the target shifts it up by one on removal, so an above-drop subtracts one. Siblings
            // A,B,C,D with A dragged above C: 2 becomes 1, removal gives B,C,D, and insertion
            // gives B,A,C,D. A below-drop keeps the index: A below D (3) gives B,C,D,A.
            TreeNodeCollection brothers = GetBrotherNodes(node);

            // The loop only confirms that the node belongs to this sibling collection. If it does
            // not, nothing is moved, but the node is still selected below.
            foreach (TreeNode item in brothers)
            {
                if (item == node)
                {
                    if (node.Index < targetIndex && dropToUpper)
                    {
                        targetIndex = targetIndex - 1;
                    }

                    brothers.Remove(node);
                    brothers.Insert(targetIndex, node);
                    break;
                }
            }

            // Selects the node again so the moved row stays the current one after Remove and
            // Insert.
            SelectedNode = node;
        }

        /// <summary>
        ///     行をドラッグして移動する際のスクロール処理
        /// </summary>
        /// <param name="upper">スクロール方向はどちらか</param>
        private void DoScroll(Boolean upper)
        {
            // Scrolls only during a row drag. The direction comes from the cursor: above the
            // client area TopNode moves to the previous visible node, anywhere else to the next
            // one.
            if (dragDropRowsMoving)
            {
                TreeNode topNode;
                TreeNodeCollection brothers = GetBrotherNodes(SelectedNode);
                topNode = null;

                foreach (TreeNode node in brothers)
                {
                    if (topNode == null)
                    {
                        topNode = node;
                    }
                }

                Point p;
                Point mousePoint;

                p = MousePosition;
                mousePoint = PointToClient(p);
                if (mousePoint.Y < 0)
                {
                    // Skipped while dragTimer runs, so calls within one interval scroll once. The
                    // first or last visible node leaves nothing to scroll to.
                    if (!dragTimer.Enabled && TopNode.PrevVisibleNode != null)
                    {
                        TopNode = TopNode.PrevVisibleNode;
                        Invalidate();
                        dragTimer.Enabled = true;
                        dragTimer.Start();
                    }
                }
                else if (!dragTimer.Enabled && TopNode.NextVisibleNode != null)
                {
                    TopNode = TopNode.NextVisibleNode;
                    Invalidate();
                    dragTimer.Enabled = true;
                    dragTimer.Start();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     行を上に移動させるボタンを押した際の動作
        /// </summary>
        /// <param name="sender">イベントを発生させるオブジェクト</param>
        /// <param name="e">デリゲートで渡す情報</param>
        private void OnButtonClickRowsUp(Object sender, EventArgs e)
        {
            TreeNode selectedNode = SelectedNode;
            if (selectedNode != null)
            {
                Int32 myIndex = selectedNode.Index;

                // The first sibling cannot move up, so nothing happens and no event is raised.
                if (myIndex == 0)
                {
                    // １番目の行が選択されている場合
                    GC.KeepAlive(this);
                }
                else
                {
                    TreeNodeCollection brothers = GetBrotherNodes(selectedNode);

                    if (brothers != null)
                    {
                        TreeViewRowsMoveStartEventArgs st = new(selectedNode);
                        raise_RowsMoveStart(this, st);

                        if (st.Cancel)
                        {
                            GC.KeepAlive(this);
                        }
                        else
                        {
                            // Moving up one place uses myIndex - 1 both in the args and for the
                            // insert, since removal only shifts positions after the node. A,B,C
                            // with C selected: removal gives A,B, and inserting at 1 gives A,C,B.
                            TreeViewRowsMoveInsertEventArgs orderInfo = new(selectedNode, myIndex - 1);
                            raise_RowsMoveInsert(this, orderInfo);
                            if (orderInfo.Manually == false)
                            {
                                brothers.Remove(selectedNode);
                                brothers.Insert(myIndex - 1, selectedNode);
                                SelectedNode = selectedNode;
                            }

                            raise_RowsMoveInserted(this, orderInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     行を下に移動させるボタンを押した際の動作
        /// </summary>
        /// <param name="sender">イベントを発生させるオブジェクト</param>
        /// <param name="e">デリゲートで渡す情報</param>
        private void OnButtonClickRowsDown(Object sender, EventArgs e)
        {
            TreeNode selectedNode = SelectedNode;
            if (selectedNode != null)
            {
                Int32 myIndex = selectedNode.Index;
                TreeNodeCollection brothers;

                brothers = GetBrotherNodes(selectedNode);

                // The last sibling, where Count equals index + 1, cannot move down, so no event is
                // raised.
                if (brothers != null && brothers.Count != myIndex + 1)
                {
                    TreeViewRowsMoveStartEventArgs st = new(selectedNode);
                    raise_RowsMoveStart(this, st);
                    if (st.Cancel)
                    {
                        GC.KeepAlive(this);
                    }
                    else
                    {
                        // The args report the slot counted in the unchanged list, before the node
                        // now at myIndex + 2. The insert uses myIndex + 1 because removal shifts
                        // later nodes up by one. A,B,C,D with B selected: the args carry 3 (before
                        // D), removal gives A,C,D, and inserting at 2 gives A,C,B,D.
                        TreeViewRowsMoveInsertEventArgs orderInfo = new(selectedNode, myIndex + 2);
                        raise_RowsMoveInsert(this, orderInfo);
                        if (orderInfo.Manually == false)
                        {
                            brothers.Remove(selectedNode);
                            brothers.Insert(myIndex + 1, selectedNode);
                            SelectedNode = selectedNode;
                        }

                        raise_RowsMoveInserted(this, orderInfo);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        ///     ドラッグ中のスクロール間隔用タイマーを止めます
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">デリゲートで渡す情報</param>
        private void DragTimerTick(Object sender, EventArgs e)
        {
            // Stopping the timer lets DoScroll take its next one-row step, so each start of the
            // timer allows one step per interval.
            dragTimer.Stop();
            GC.KeepAlive(this);
        }

        /// <summary>
        ///     ドラッグ中に一定時間ノードの上にあった場合、そのノードを展開します
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">デリゲートで渡す情報</param>
        private void DragHoverTimer_Tick(Object sender, EventArgs e)
        {
            // Stopped at once so one hover expands the node at most once. The node's state is
            // checked again because the timer ran for a second before this tick.
            dragHoverTimer.Stop();
            TreeNode node = dropTreeNode;
            if (node != null && !node.IsExpanded && dropTreeNode.Nodes.Count > 0)
            {
                dropTreeNode.Expand();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        ///     行をドラッグで移動する際、挿入位置を表示する
        /// </summary>
        /// <param name="e">デリゲートで渡す情報</param>
        private void DrawRowsMoveInsertLine(DrawTreeNodeEventArgs e)
        {
            if (e.Node.Index < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The marker is drawn only while painting the target node itself. It is a line with
            // end wedges, one pixel inside the target's top edge for an above-drop or inside its
            // bottom edge for a below-drop.
            if (dropRowsMoveInsertTargetNode != null)
            {
                Int32 myIndex = dropRowsMoveInsertTargetNode.Index;

                if (e.Node.Index == myIndex)
                {
                    Int32 x1 = e.Node.Bounds.Left;
                    Int32 x2 = ClientSize.Width;

                    if (e.Node == dropRowsMoveInsertTargetNode)
                    {
                        Int32 iy;

                        if (dropToUpper)
                        {
                            iy = e.Node.Bounds.Top + 1;
                            DrawLineTriangle(e, x1, x2, iy, true, true, true);
                        }
                        else
                        {
                            iy = e.Node.Bounds.Bottom - 1;
                            DrawLineTriangle(e, x1, x2, iy, true, true, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     マウスの下にあるノードと前のノードとを比較してinvalidateするかどうか
        /// </summary>
        /// <param name="treeNode">マウスの下にあるノード</param>
        private void SetDropTreeNode(TreeNode treeNode)
        {
            TreeNode oldDropTreeNode = dropTreeNode;

            // Nothing happens while the cursor stays over the same node, so the hover countdown
            // keeps running.
            if (treeNode != oldDropTreeNode)
            {
                // The old and new hovered rows are repainted so the drop rectangle drawn in
                // OnDrawNode follows the cursor. When either side is null, the selected row is
                // repainted in its place.
                if (oldDropTreeNode != null)
                {
                    Rectangle r = oldDropTreeNode.Bounds;
                    Invalidate(r);
                }
                else if (SelectedNode != null)
                {
                    Rectangle r = SelectedNode.Bounds;
                    Invalidate(r);
                }

                if (treeNode != null)
                {
                    Rectangle r = treeNode.Bounds;
                    Invalidate(r);
                }
                else if (SelectedNode != null)
                {
                    Rectangle r = SelectedNode.Bounds;
                    Invalidate(r);
                }

                dropTreeNode = treeNode;

                // Any running hover countdown restarts for the new node. It starts only when that
                // node is collapsed and has children, because only then would expanding it show
                // anything.
                if (dragHoverTimer.Enabled)
                {
                    dragHoverTimer.Stop();
                }

                TreeNode node = dropTreeNode;
                if (node != null && !node.IsExpanded && dropTreeNode.Nodes.Count > 0)
                {
                    dragHoverTimer.Start();
                }

                GC.KeepAlive(this);
            }
        }

        private void SetChildNodeCheck(TreeNode node, Boolean @checked)
        {
            // Depth-first over the whole subtree; recursion ends at nodes with no children.
            foreach (TreeNode childNode in node.Nodes)
            {
                childNode.Checked = @checked;
                SetChildNodeCheck(childNode, @checked);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        ///     ノードに対して、親ノードにチェックをつける
        /// </summary>
        /// <param name="node">
        ///     対象のノード。大本のノードを指定した場合は処理が行われないのでご注意ください。ツリーの末端１つ前を指定すればツリー全体により良い効果が得られます。
        /// </param>
        /// <example>作業中のノードのみから行う場合にはツリー全体にはチェックが入らないので、ツリー末端を指定してください。 TreeView1.SetParentNodeCheck(TreeView1.SelectedNode);</example>
        private void SetParentNodeCheck(TreeNode node)
        {
            if (node.Parent == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // A parent is checked when at least one of its children (the node and its siblings) is
            // checked, and unchecked otherwise. The result then moves up level by level to the
            // root: unchecking the only checked child unchecks the parent, and the grandparent is
            // re-evaluated in turn.
            Boolean check = false;

            foreach (TreeNode parentNode in node.Parent.Nodes)
            {
                if (parentNode.Checked)
                {
                    check = true;
                    break;
                }
            }

            node.Parent.Checked = check;
            SetParentNodeCheck(node.Parent);
            GC.KeepAlive(this);
        }

        /// <summary>
        ///     クリックポイントがチェックボックスの上かどうかを調べます。
        /// </summary>
        /// <param name="m">ウィンドウメッセージ</param>
        private Boolean HitTestCheckBox(Message m)
        {
            if (!CheckBoxes)
            {
                return false;
            }

            TreeViewHitTestInfo ht;
            TreeView tv = this;
            Int32 x, y;
            // LParam holds client X in its low 16 bits and Y in the bits above. For example,
            // 0x00280064 gives X 100 and Y 40.
            x = m.LParam.ToInt32() & 0xFFFF;
            y = m.LParam.ToInt32() >> 16;
            ht = tv.HitTest(x, y);

            if (ht.Node == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // True only when the point lies on the node's state image, which is where the check
            // boxes are drawn.
            Boolean retVal = ht.Location == TreeViewHitTestLocations.StateImage;
            GC.KeepAlive(this);

            return retVal;
        }

        /// <summary>
        ///     引数のノードの兄弟ノードのコレクションを返します
        /// </summary>
        /// <param name="node">現在選択中のノード</param>
        /// <returns>ツリートップの場合はTreeView.Nodesを返します。</returns>
        private TreeNodeCollection GetBrotherNodes(TreeNode node)
        {
            if (node == null)
            {
                return null;
            }

            TreeNodeCollection retVal;
            // Root nodes have no Parent, so their siblings are the control's own Nodes. A null
            // node gives null, which the button handlers and OnAfterSelect test for.
            if (node.Parent != null)
            {
                retVal = node.Parent.Nodes;
            }
            else
            {
                retVal = Nodes;
            }

            return retVal;
        }

        /// <summary>
        ///     線と線の左右に三角をつける
        /// </summary>
        /// <param name="e">親から</param>
        /// <param name="x1">左x座標</param>
        /// <param name="x2">右x座標</param>
        /// <param name="y">上下y座標</param>
        /// <param name="line">線</param>
        /// <param name="triangleTop">上側の三角</param>
        /// <param name="triangleBottom">下側の三角</param>
        private void DrawLineTriangle(DrawTreeNodeEventArgs e, Int32 x1, Int32 x2, Int32 y, Boolean line, Boolean triangleTop, Boolean triangleBottom)
        {
            // Draws a 2 px ControlText line from x1 to x2 at y. Each triangle flag adds a 3 px
            // wedge at both ends, tapering toward the middle: the top wedges sit just above y, the
            // bottom wedges at and just below it.
            if (line)
            {
                Pen p = new(SystemColors.ControlText, 2);
                e.Graphics.DrawLine(p, x1, y, x2, y);
            }

            if (triangleTop)
            {
                Point[] pc1 = { new Point(x1, y - 1), new Point(x1 + 3, y - 1), new Point(x1, y - 2) };
                e.Graphics.FillPolygon(SystemBrushes.ControlText, pc1);
                Point[] pc2 = { new Point(x2, y - 1), new Point(x2 - 3, y - 1), new Point(x2, y - 2) };
                e.Graphics.FillPolygon(SystemBrushes.ControlText, pc2);
            }

            if (triangleBottom)
            {
                Point[] pc1 = { new Point(x1, y), new Point(x1 + 3, y), new Point(x1, y + 1) };
                e.Graphics.FillPolygon(SystemBrushes.ControlText, pc1);
                Point[] pc2 = { new Point(x2, y), new Point(x2 - 3, y), new Point(x2, y + 1) };
                e.Graphics.FillPolygon(SystemBrushes.ControlText, pc2);
            }

            GC.KeepAlive(this);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            Point localCursor;
            // DragEventArgs X and Y are screen coordinates, so they are converted to client
            // coordinates before looking up the node under the cursor.
            Point mousePosition = new(drgevent.X, drgevent.Y);
            localCursor = PointToClient(mousePosition);
            SetDropTreeNode(GetNodeAt(localCursor));
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            TreeNode workNode;

            Point clientPoint;
            Point mousePoint = new(drgevent.X, drgevent.Y);
            clientPoint = PointToClient(mousePoint);
            // Hover tracking runs for every drag over the control, whether or not it is a row
            // move.
            SetDropTreeNode(GetNodeAt(clientPoint));
            base.OnDragOver(drgevent);

            // The rest runs only for a row drag started in OnMouseMove, and it offers Move
            // whenever a valid slot exists.
            if (dragDropRowsMoving)
            {
                drgevent.Effect = DragDropEffects.Move;

                Point mPoint = new(drgevent.X, drgevent.Y);
                Point mousePoint1, mousePoint2;

                mousePoint1 = PointToClient(mPoint);

                workNode = GetNodeAt(mousePoint1);

                TreeNodeCollection mouseNodeBrothers = GetBrotherNodes(workNode);

                TreeNode selectedNode = SelectedNode;

                TreeNodeCollection selectedNodeBrothers = GetBrotherNodes(selectedNode);

                mousePoint2 = new Point(10, mousePoint1.Y);

                // A slot exists only over a node in the same sibling collection as the selected,
                // dragged node; the two collections are compared as objects.
                if (workNode != null && selectedNode != null && mouseNodeBrothers == selectedNodeBrothers)
                {
                    // A collapsed row is split at half its height. With 16 px rows, a cursor 5 px
                    // below the top means above and 10 px means below. An expanded row always
                    // counts as above.
                    if (!workNode.IsExpanded)
                    {
                        Rectangle boundsRect = workNode.Bounds;

                        Double pos = mousePoint2.Y - boundsRect.Top;

                        if (pos < boundsRect.Height * 0.5)
                        {
                            dropToUpper = true;
                        }
                        else
                        {
                            dropToUpper = false;
                        }

                        // A below-drop is turned into an above-drop on the next sibling, so both
                        // sides of a gap give the same slot. Only the last sibling keeps below,
                        // since it has no next node.
                        if (dropToUpper == false)
                        {
                            Int32 maxIndex = mouseNodeBrothers.Count - 1;

                            if (workNode.Index < maxIndex)
                            {
                                workNode = workNode.NextNode;
                                dropToUpper = true;
                            }
                        }
                    }
                    else
                    {
                        dropToUpper = true;
                    }
                }
                else
                {
                    // Over empty space or a node at another level, the drop is refused and the
                    // target cleared, so the marker disappears.
                    drgevent.Effect = DragDropEffects.None;
                    workNode = null;
                    raise_DragOverCannotRowsMove(this, drgevent);
                }

                // The work below runs only when the slot changed, so RowsMoving is raised once per
                // slot change rather than on every mouse event.
                if (dropRowsMoveInsertTargetNode != workNode || dropRowsMoveInsertTargetPosition != dropToUpper)
                {
                    if (workNode != null)
                    {
                        // RowsMoving gets the insertion point in the unchanged list: the target's
                        // index for above, one more for below. Below the last of four siblings
                        // this gives 4.
                        Int32 mouseNodeBrotherIndex = workNode.Index;
                        if (dropToUpper == false)
                        {
                            mouseNodeBrotherIndex = mouseNodeBrotherIndex + 1;
                        }

                        TreeViewRowsMovingEventArgs movingInfo = new(selectedNode, mouseNodeBrotherIndex);
                        raise_RowsMoving(this, movingInfo);

                        if (movingInfo.Cancel)
                        {
                            workNode = null;
                        }
                        else
                        {
                            // A handler can redirect the slot. A negative index becomes 0 with
                            // above-drop but keeps the current target node. An index equal to a
                            // sibling's index makes that sibling the above-target. Any other
                            // index, such as one past the end, targets the last sibling from
                            // below.
                            if (movingInfo.TargetRowIndex != mouseNodeBrotherIndex)
                            {
                                if (movingInfo.TargetRowIndex < 0)
                                {
                                    movingInfo.TargetRowIndex = 0;
                                    dropToUpper = true;
                                }
                                else
                                {
                                    Boolean targetRowFind = false;
                                    foreach (TreeNode node in mouseNodeBrothers)
                                    {
                                        if (node.Index == movingInfo.TargetRowIndex)
                                        {
                                            workNode = node;
                                            dropToUpper = true;
                                            targetRowFind = true;
                                            break;
                                        }
                                    }

                                    if (!targetRowFind)
                                    {
                                        workNode = mouseNodeBrothers[mouseNodeBrothers.Count - 1];
                                        dropToUpper = false;
                                    }
                                }
                            }
                        }
                    }

                    // Both the previous and the new target are repainted, so the old marker is
                    // erased and the new one drawn.
                    TreeNode oldTargetRowsMoveTargetNode;
                    oldTargetRowsMoveTargetNode = dropRowsMoveInsertTargetNode;
                    dropRowsMoveInsertTargetNode = workNode;
                    dropRowsMoveInsertTargetPosition = dropToUpper;
                    InvalidateDragDropTargetRows(oldTargetRowsMoveTargetNode);
                    InvalidateDragDropTargetRows(workNode);
                }
            }
        }

        protected override void OnDragLeave(EventArgs e)
        {
            // Clearing the hover node stops any pending hover-expand and repaints the old drop
            // rectangle.
            SetDropTreeNode(null);
            base.OnDragLeave(e);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            Point localCursor;

            Point mousePoint = new(drgevent.X, drgevent.Y);
            localCursor = PointToClient(mousePoint);
            // The hover node is set before base raises the DragDrop event so its handlers can read
            // DropTreeNode, and it is cleared right after.
            SetDropTreeNode(GetNodeAt(localCursor));
            base.OnDragDrop(drgevent);
            SetDropTreeNode(null);
            if (dragDropRowsMoving)
            {
                Boolean rowsMoved = false;

                TreeNode targetNode;

                // The target and the drag flag are reset here whether or not the move below
                // happens.
                targetNode = dropRowsMoveInsertTargetNode;
                dropRowsMoveInsertTargetNode = null;
                dragDropRowsMoving = false;
                if (targetNode != null)
                {
                    // The data is the selected TreeNode that OnMouseMove passed to DoDragDrop.
                    if (drgevent.Data.GetDataPresent(typeof(TreeNode)))
                    {
                        TreeNode droppedNode = drgevent.Data.GetData(typeof(TreeNode)) as TreeNode;
                        if (droppedNode != null)
                        {
                            Int32 targetIndex = targetNode.Index;
                            // targetIndex is the value RowsMoveInsert reports: the target's index,
                            // or one past it when dropping below the last sibling, such as 4 below
                            // the fourth of four.
                            if (dropToUpper == false)
                            {
                                if (targetNode.NextNode == null)
                                {
                                    Int32 retVal;
                                    retVal = targetIndex + 1;
                                    targetIndex = retVal;
                                }
                            }

                            TreeViewRowsMoveInsertEventArgs orderInfo = new(droppedNode, targetIndex);
                            raise_RowsMoveInsert(this, orderInfo);

                            if (orderInfo.Manually == false)
                            {
                                // InsertOrders receives the target's current index and applies the
                                // above/below adjustment itself from dropToUpper.
                                InsertOrders(droppedNode, targetNode.Index);
                            }

                            raise_RowsMoveInserted(this, orderInfo);
                            rowsMoved = true;
                        }
                    }

                    InvalidateDragDropTargetRows(targetNode);
                }

                dragTimer.Stop();
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Base runs first. Custom painting follows only when DrawDefault is still true
            // afterwards and DrawMode is OwnerDrawText; in every other case the method only adds
            // the insert marker over what was already drawn.
            base.OnDrawNode(e);
            if (!e.DrawDefault)
            {
                if (enabledRowsMoveInsertByDragDrop)
                {
                    DrawRowsMoveInsertLine(e);
                }

                return;
            }

            if (DrawMode != TreeViewDrawMode.OwnerDrawText)
            {
                if (enabledRowsMoveInsertByDragDrop)
                {
                    DrawRowsMoveInsertLine(e);
                }

                return;
            }

            // Setting DrawDefault to false stops the control from painting its default text over
            // this drawing.
            e.DrawDefault = false;
            Rectangle bounds = e.Bounds;
            Int32 height = bounds.Height;

            // Zero-height or zero-width bounds get no text painting, only the marker.
            if (height == 0)
            {
                if (enabledRowsMoveInsertByDragDrop)
                {
                    DrawRowsMoveInsertLine(e);
                }

                return;
            }

            if (e.Bounds.Width == 0)
            {
                if (enabledRowsMoveInsertByDragDrop)
                {
                    DrawRowsMoveInsertLine(e);
                }

                return;
            }

            Boolean flagHot = false;

            Color foreColor = ForeColor;
            Color backColor = BackColor;

            // Colour precedence: disabled grey wins. Otherwise, unless NoSelected is set, hot sets
            // HotTrack, and selected then overrides the foreground with HighlightText on a
            // Highlight background.
            if (!Enabled)
            {
                foreColor = SystemColors.GrayText;
            }
            else if (!noSelected)
            {
                if ((e.State & TreeNodeStates.Hot) != 0)
                {
                    foreColor = SystemColors.HotTrack;
                    flagHot = true;
                }

                if ((e.State & TreeNodeStates.Selected) != 0)
                {
                    foreColor = SystemColors.HighlightText;
                    backColor = SystemColors.Highlight;
                }
            }

            Font font = Font;

            // Hot rows are underlined only while no drag hovers a node. The underlined Font is
            // created for this one draw and disposed after the text is drawn, so the control's own
            // Font is left untouched.
            if (flagHot && dropTreeNode == null)
            {
                font = new Font(font, font.Style | FontStyle.Underline);
            }

            ControlPaint.FillRectangle(e.Graphics, e.Bounds, backColor);
            TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Node.Bounds, foreColor, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine
                                               | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);

            if (flagHot && font != null && font != Font)
            {
                font.Dispose();
            }

            // During a row drag, the marker takes the place of the focus and drop rectangles.
            if (enabledRowsMoveInsertByDragDrop && dragDropRowsMoving)
            {
                DrawRowsMoveInsertLine(e);
                return;
            }

            if ((e.State & TreeNodeStates.Focused) != 0)
            {
                Rectangle focusBounds = e.Node.Bounds;
                System.Windows.Forms.ControlPaint.DrawFocusRectangle(e.Graphics, focusBounds, foreColor, backColor);
            }

            // Outside a row drag, the node under the drag cursor is outlined in the foreground
            // colour.
            if (dropTreeNode == e.Node)
            {
                Rectangle dropBounds = e.Node.Bounds;
                ControlPaint.DrawRectangleInner(e.Graphics, dropBounds, foreColor);
                _ = SystemColors.HighlightText;
                _ = SystemColors.Highlight;
            }

            GC.KeepAlive(this);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);

            if (checkLink)
            {
                // Assignments to Checked made in code arrive as TreeViewAction.Unknown. Returning
                // here keeps the assignments inside SetChildNodeCheck and SetParentNodeCheck from
                // re-entering this handler and propagating again.
                if (e.Action == TreeViewAction.Unknown)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Children take the node's new state first, then the ancestors are recomputed from
                // their children.
                SetChildNodeCheck(e.Node, e.Node.Checked);
                SetParentNodeCheck(e.Node);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///     選択されている行の位置に応じて、行の上下移動ボタンの有効・無効を切り替える
        /// </summary>
        /// <param name="e">デリゲートで渡す情報</param>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            TreeNode selectedNode = SelectedNode;

            if (selectedNode == null)
            {
                base.OnAfterSelect(e);
                return;
            }

            TreeNodeCollection brothers = GetBrotherNodes(selectedNode);
            if (brothers == null)
            {
                base.OnAfterSelect(e);
                return;
            }

            Int32 myIndex;
            FlatButton workButton;

            // Up is enabled unless the node is first among its siblings, and down unless it is
            // last; an only child disables both buttons.
            myIndex = selectedNode.Index;

            workButton = rowsUpButton;

            if (workButton != null)
            {
                Byte enabled;

                if (myIndex == 0)
                {
                    enabled = 0;
                }
                else
                {
                    enabled = 1;
                }

                workButton.Enabled = enabled != 0;
            }

            if (rowsDownButton != null)
            {
                Byte enabled;

                if (myIndex == brothers.Count - 1)
                {
                    enabled = 0;
                }
                else
                {
                    enabled = 1;
                }

                rowsDownButton.Enabled = enabled != 0;
            }

            base.OnAfterSelect(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            TreeNode node;

            // OnMouseMove hit-tests and compares against this point to decide whether a row drag
            // starts.
            clickStartLocation = e.Location;

            Point cursorPoint;

            cursorPoint = MousePosition;

            Point p = PointToClient(cursorPoint);

            node = GetNodeAt(p.X, p.Y);

            if (node != null)
            {
                // Any mouse button selects the node under the cursor, so the selected node that a
                // drag carries is the row that was pressed.
                SelectedNode = node;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!dragDropRowsMoving)
            {
                base.OnMouseUp(e);
                clickNewRow = false;
            }
            else
            {
                // If the row-drag flag is still set on release, the drag state is reset and the
                // base handler is skipped.
                dragDropRowsMoving = false;
                dropRowsMoveInsertTargetNode = null;
                dragTimer.Stop();
                GC.KeepAlive(this);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A row drag starts on any movement away from the press point with the left button
            // held, with no pixel threshold, and only if the press was on a node's label.
            if (enabledRowsMoveInsertByDragDrop && (e.Button & MouseButtons.Left) != 0 && e.Location != clickStartLocation && clickNewRow == false)
            {
                TreeViewHitTestInfo hitItem;

                hitItem = HitTest(clickStartLocation);
                if (hitItem.Location == TreeViewHitTestLocations.Label)
                {
                    if (SelectedNode != null)
                    {
                        TreeViewRowsMoveStartEventArgs st = new(SelectedNode);
                        raise_RowsMoveStart(this, st);
                        if (st.Cancel)
                        {
                            base.OnMouseMove(e);
                        }
                        else
                        {
                            // The flag is set before DoDragDrop because that call runs the whole
                            // drag loop, during which OnDragOver, OnQueryContinueDrag and
                            // OnDragDrop read it.
                            dragDropRowsMoving = true;
                            DoDragDrop(SelectedNode, DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link | DragDropEffects.Scroll);
                        }
                    }
                    else
                    {
                        base.OnMouseMove(e);
                    }
                }
                else
                {
                    base.OnMouseMove(e);
                }

                return;
            }

            base.OnMouseMove(e);
        }

        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
        {
            if (!dragDropRowsMoving)
            {
                base.OnQueryContinueDrag(qcdevent);
                return;
            }

            // Escape ends the drag at once: the marker is removed, the flag cleared and scrolling
            // stopped.
            if (qcdevent.EscapePressed)
            {
                TreeNode targetNode = dropRowsMoveInsertTargetNode;
                dropRowsMoveInsertTargetNode = null;
                InvalidateDragDropTargetRows(targetNode);
                dragDropRowsMoving = false;
                dragTimer.Stop();
                qcdevent.Action = DragAction.Cancel;
                GC.KeepAlive(this);
                return;
            }

            Point p;
            Point clientPoint;

            p = MousePosition;
            clientPoint = PointToClient(p);

            // Inside the control's Width by Height box, RowsMove handlers decide. Allowed means
            // releasing the left button drops and the cursor returns to the default arrow; refused
            // means releasing cancels and clears the marker.
            if (clientPoint.X >= 0 && clientPoint.X <= Width && clientPoint.Y >= 0 && clientPoint.Y <= Height)
            {
                dragTimer.Stop();
                TreeViewRowsMoveEventArgs rowsMove = new(SelectedNode, clientPoint);
                raise_RowsMove(this, rowsMove);
                if (rowsMove.RowsMove)
                {
                    Cursor = Cursors.Default;
                    if ((MouseButtons & MouseButtons.Left) == 0)
                    {
                        // ドロップ
                        qcdevent.Action = DragAction.Drop;
                    }
                    else
                    {
                        qcdevent.Action = DragAction.Continue;
                    }
                }
                else
                {
                    if ((MouseButtons & MouseButtons.Left) == 0)
                    {
                        // キャンセル
                        TreeNode targetNode;

                        targetNode = dropRowsMoveInsertTargetNode;
                        dropRowsMoveInsertTargetNode = null;
                        InvalidateDragDropTargetRows(targetNode);
                        dragDropRowsMoving = false;
                        qcdevent.Action = DragAction.Cancel;
                    }
                    else
                    {
                        qcdevent.Action = DragAction.Continue;
                    }
                }

                GC.KeepAlive(this);
                return;
            }

            // Outside the control, releasing cancels. Holding continues, and when the cursor is
            // directly above or below the control, with X inside its width, the list scrolls one
            // row toward it, throttled by dragTimer.
            if ((MouseButtons & MouseButtons.Left) == 0)
            {
                TreeNode targetNode = dropRowsMoveInsertTargetNode;
                dropRowsMoveInsertTargetNode = null;
                InvalidateDragDropTargetRows(targetNode);
                dragDropRowsMoving = false;
                dragTimer.Stop();
                qcdevent.Action = DragAction.Cancel;
                Cursor = Cursors.Default;
            }
            else
            {
                qcdevent.Action = DragAction.Continue;

                if (clientPoint.X >= 0 && clientPoint.X < Width)
                {
                    if (clientPoint.Y < 0)
                    {
                        DoScroll(true);
                    }
                    else if (clientPoint.Y > Height)
                    {
                        DoScroll(false);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        protected override void WndProc(ref Message m)
        {
            // For this message number, a hit on a check box is consumed with a zero result and
            // never reaches the base TreeView. Every other message, and this message at any other
            // point, is passed to base.
            if (m.Msg == 0x0203 && HitTestCheckBox(m))
            {
                m.Result = IntPtr.Zero;
                GC.KeepAlive(this);
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
