/*
 * Extends the WinForms tree view with reordering of sibling nodes, by drag and drop or by up and
 * down buttons, plus linked parent and child check boxes, folder and file path lookup, and
 * owner-drawn text. A row drag starts in OnMouseMove, which sets dragDropRowsMoving and hands the
 * selected node to DoDragDrop. While the drag runs, OnQueryContinueDrag decides on each poll
 * whether to continue, drop or cancel, and scrolls when the cursor is outside the control.
 * OnDragOver picks the insertion node and side, OnDrawNode paints the line, and OnDragDrop moves
 * the node. Both reordering paths raise RowsMoveStart and RowsMoveInsert before the move and
 * RowsMoveInserted after it, so handlers can veto the move or do it themselves.
 */
#region using...

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Specialized;
using System.Windows.Forms.Design;

#endregion

namespace SelveFen.Forms
{
    #region TreeNodeの挿入デリゲート

    // デリゲート
    public delegate void TreeViewRowsMoveEventHandler(object sender, TreeViewRowsMoveEventArgs e);

    #endregion

    #region TreeNode.Nodeの移動デリゲート

    // デリゲート
    public delegate void TreeViewRowsMovingEventHandler(object sender, TreeViewRowsMovingEventArgs e);

    #endregion

    #region TreeNode.Nodeの挿入デリゲート

    // デリゲート
    public delegate void TreeViewRowsMoveInsertEventHandler(object sender, TreeViewRowsMoveInsertEventArgs e);

    #endregion

    #region TreeNode.Nodeの挿入時デリゲート

    // デリゲート
    public delegate void TreeViewRowsMoveStartEventHandler(object sender, TreeViewRowsMoveStartEventArgs e);

    #endregion

    #region ドラッグ・ドロップ時にスクロールを行ったことを示すデリゲート

    // デリゲート
    public delegate void TreeViewScrollableEventHandler(object sender, TreeViewScrollableEventArgs e);

    #endregion

    /// <summary>
    /// The drag state lives in private fields shared by the mouse, drag, timer and paint overrides,
    /// so those methods must keep dragDropRowsMoving, dropRowsMoveInsertTargetNode and dragTimer in
    /// step whenever a drag ends by any route.
    /// </summary>
    [Designer(typeof(TreeViewDesigner))]
	public class TreeView : System.Windows.Forms.TreeView
	{

        #region プライベート

        /// <summary>
        /// When true, OnAfterCheck passes a user's check change down to every descendant and then
        /// recomputes the ancestors.
        /// </summary>
        private bool checkLink = false;                                     // チェックリンク
        /// <summary>
        /// When true, owner drawing ignores the hot and selected states, so text keeps ForeColor on
        /// BackColor.
        /// </summary>
        private bool noSelected = false;                                    // 選択表示なし

        /// <summary>
        /// Node under the cursor during any drag, changed only through SetDropTreeNode so repaints
        /// and the hover timer follow it; null outside a drag and after a drop.
        /// </summary>
        private System.Windows.Forms.TreeNode dropTreeNode = null;          // ドロップするノード

        /// <summary>
        /// One-shot timer: SetDropTreeNode starts it when the cursor rests on a collapsed node that
        /// has children, and its first tick, 1000 ms later, expands that node and stops.
        /// </summary>
        private System.Windows.Forms.Timer dragHoverTimer;                  // ドラッグ時、ノードにホバーしていた時


        private bool enabledDisplayLineByDragDrop = false;                  // ドラッグ・ドロップ時に線を表示する/しない

        /// <summary>
        /// Gates both the start of a row drag in OnMouseMove and the drawing of the insertion line
        /// in OnDrawNode.
        /// </summary>
        private bool enabledRowsMoveInsertByDragDrop = false;               // ドラッグ・ドロップによって順序移動を行う/行わない

        /// <summary>
        /// Side stored together with dropRowsMoveInsertTargetNode; OnDragOver compares it with
        /// dropToUpper so the RowsMoving event and the repaint happen only when the node or the
        /// side changes.
        /// </summary>
        private bool dropRowsMoveInsertTargetPosition = false;              // ドロップ時の挿入先ノードの位置

        /// <summary>
        /// Node the insertion line is drawn against; cleared on drop, mouse up, Escape and every
        /// cancel path in OnQueryContinueDrag.
        /// </summary>
        private System.Windows.Forms.TreeNode dropRowsMoveInsertTargetNode = null;      // ドロップ時の挿入先ノード

        /// <summary>
        /// Set by OnMouseMove just before DoDragDrop and cleared on drop, Escape, mouse up or
        /// cancel; the drag overrides do their reordering work only while it is set.
        /// </summary>
        private bool dragDropRowsMoving = false;                            // ドラッグ・ドロップ時に行を順序移動している最中かどうか

        /// <summary>
        /// True means insert before the target node and false after it; OnDragOver sets it from
        /// which half of the node the cursor is over.
        /// </summary>
        private bool dropToUpper = false;                                   // ドロップ時、移動対象ノードが挿入先ノードの上方に移動か下方に移動か

        /// <summary>
        /// Mouse-down position; OnMouseMove treats a left-button move to any other point as the
        /// start of a row drag, so even a one-pixel move counts.
        /// </summary>
        private Point clickStartLocation;                                   //行順序移動を行う為、ドラッグ開始したかの判定用変数

        /// <summary>
        /// While true, OnMouseMove does not start a row drag; OnMouseUp resets it to false when no
        /// row drag is running.
        /// </summary>
        private bool clickNewRow;                                           // ドラッグ開始時、対象ノードが挿入されていないかの判定用

        /// <summary>
        /// Assigned through RowsUpButton; its click moves the selected node one place up, and
        /// OnAfterSelect enables it only when a sibling lies above.
        /// </summary>
        private FlatButton rowsUpButton = null;                             // 行を上に移動させるボタン

        /// <summary>
        /// Assigned through RowsDownButton; its click moves the selected node one place down, and
        /// OnAfterSelect enables it only when a sibling lies below.
        /// </summary>
        private FlatButton rowsDownButton = null;                           // 行を下に移動させるボタン

        /// <summary>
        /// Throttles drag scrolling: DoScroll scrolls one row only while this timer is stopped and
        /// then starts it, and its first tick stops it again, so at most one row scrolls per
        /// Interval, 100 ms unless changed.
        /// </summary>
        private System.Windows.Forms.Timer dragTimer;                       // ノードをドラッグにより上下スクロールさせるタイマ部品

        private bool enableDragDropScroll = false;                          // ドラッグ・ドロップ際スクロールさせるかどうか

        /// <summary>
        /// Kept as a double so repeated ScaleControl factors compound without rounding loss; the
        /// ItemHeight getter rounds it for the base control. Example: 16 scaled by 1.25 gives 20,
        /// and scaled again by 1.25 gives 25.
        /// </summary>
        private double itemHeight = 16;                                     // アイテムの高さ
        #endregion

        #region 構築

        // <概要>    コンストラクタ
        // <説明>    初期化すすます。
        // <引数>    なし
        // <戻り値>  なし
        public TreeView()
		{
            // If any setup step throws, the partly built control is disposed before the exception
            // is rethrown to the caller.
            try
            {
                // Goes through the new ItemHeight setter, so the double field and the base control
                // both start at 16.
                ItemHeight = 16;

                // The hover timer is started only by SetDropTreeNode and stops itself in
                // DragHoverTimer_Tick.
                dragHoverTimer = new Timer();
                dragHoverTimer.Interval = 1000;
                dragHoverTimer.Tick += new EventHandler(DragHoverTimer_Tick);

                dragTimer = new Timer();
                dragTimer.Interval = 100;
                dragTimer.Tick += new EventHandler(DragTimerTick);

                dropRowsMoveInsertTargetNode = null;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #endregion

        #region イベント

        #region RowsMove event

        // イングベント
        [Category("TreeView")]
        [Description("DragOver時の挿入線を表示する前に発生するイベント")]
        public event TreeViewRowsMoveEventHandler RowsMove;

        // イベント発生
        protected void raise_RowsMove(object sender, TreeViewRowsMoveEventArgs e)
        {
            // Raised on each OnQueryContinueDrag poll while the cursor is inside the control; the
            // RowsMove flag a handler leaves on the args decides whether releasing the button
            // drops or cancels.
            if (RowsMove != null) RowsMove(sender, e);
        }

        #endregion

        #region RowsMoving event

        // イングベント
        [Category("TreeView")]
        [Description("行を順序変更中に発生するイベント")]
        public event TreeViewRowsMovingEventHandler RowsMoving;

        // イベント発生
        protected void raise_RowsMoving(object sender, TreeViewRowsMovingEventArgs e)
        {
            // Raised from OnDragOver only when the target node or side changes; a handler may set
            // Cancel to hide the line or change TargetRowIndex to redirect it.
            if (RowsMoving != null) RowsMoving(sender, e);
        }

        #endregion

        #region RowsMoveStart event

        // イングベント
        [Category("TreeView")]
        [Description("行を順序変更するためドラッグ開始前に発生するイベント")]
        public event TreeViewRowsMoveStartEventHandler RowsMoveStart;

        // イベント発生
        protected void raise_RowsMoveStart(object sender, TreeViewRowsMoveStartEventArgs e)
        {
            // Handlers run synchronously and the caller reads Cancel right after this returns, so
            // a handler vetoes a move by setting it.
            if (RowsMoveStart != null) RowsMoveStart(sender, e);
        }

        #endregion

        #region RowsMoveInsert event

        // イングベント
        [Category("TreeView")]
        [Description("行を順序変更される直前に発生するイベント")]
        public event TreeViewRowsMoveInsertEventHandler RowsMoveInsert;

        // イベント発生
        protected void raise_RowsMoveInsert(object sender, TreeViewRowsMoveInsertEventArgs e)
        {
            // A handler that moves the node itself sets Manually on the args, and the caller then
            // skips its default Remove and Insert.
            if (RowsMoveInsert != null) RowsMoveInsert(sender, e);
        }

        #endregion

        #region RowsMoveInserted event

        // イングベント
        [Category("TreeView")]
        [Description("行を順序変更された直後に発生するイベント")]
        public event TreeViewRowsMoveInsertEventHandler RowsMoveInserted;

        // イベント発生
        protected void raise_RowsMoveInserted(object sender, TreeViewRowsMoveInsertEventArgs e)
        {
            // Raised after the move with the same args object, whether the default move ran or the
            // handler did the work.
            if (RowsMoveInserted != null) RowsMoveInserted(sender, e);
        }

        #endregion

        #region Scrollabeドこのイベント

        // イングベント
        [Category("TreeView")]
        [Description("ドラッグによるスクロールされた直後に発生するイベント")]
        public event TreeViewScrollableEventHandler Scrolled;

        // イベント発生
        protected void raise_Scrolled(object sender, TreeViewScrollableEventArgs e)
        {
            if (Scrolled != null) Scrolled(sender, e);
        }

        #endregion

        #region 順序変更のできないドラッグ

        // イングベント
        [Category("TreeView")]
        [Description("行の順序変更不可な位置にドラッグした際の時に発生するイベント")]
        public event DragEventHandler DragOverCannotRowsMove;

        // 実行
        protected void raise_DragOverCannotRowsMove(object sender, DragEventArgs e)
        {
            // Raised from OnDragOver when the cursor is not over a sibling of the dragged node;
            // Effect on the args is already None at that point.
            if (this.DragOverCannotRowsMove != null) { DragOverCannotRowsMove(sender, e); }
        }

        #endregion

        #endregion

        #region プロパティ

        #region DropTreeNode

        // <概要>    ドロップするノードを取得します。
        // <説明>    ドロップするノードを取得します。
        // <引数>    なし
        // <戻り値>  なし
        public System.Windows.Forms.TreeNode DropTreeNode
        {
            // During a drop, OnDragDrop sets this to the node under the cursor before the base
            // handlers run and clears it afterwards, so DragDrop handlers can read the target
            // here.
            get { return dropTreeNode; }
        }

        #endregion

        #region NoSelected

        // <概要>    選択表示なし
        // <説明>    選択表示なし
        // <引数>    なし
        // <戻り値>  なし
        [Category("TreeView")]
        [Description("選択表示をなし（オーナー描画時）")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool NoSelected
        {
            get { return (noSelected); }
            set { noSelected = value; }
        }

        #endregion

        #region CheckLink

        // <概要>    チェックリンク
        // <説明>    チェックリンク
        // <引数>    なし
        // <戻り値>  なし
        [Category("TreeView")]
        [Description("チェックチェンジで、親子のチェックも連動させる")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool CheckLink
        {
            get { return checkLink; }
            set { checkLink = value; }
        }

        #endregion

        #region EnabledRowsMoveInsertByDragDrop

        // <概要>    行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。
        // <説明>    行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。
        // <引数>    なし
        // <戻り値>  なし
        [Category("TreeView")]
        [Description("行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool EnabledRowsMoveInsertByDragDrop
        {
            get { return enabledRowsMoveInsertByDragDrop; }
            set { enabledRowsMoveInsertByDragDrop = value; }
        }

        #endregion

        #region EnabledDisplayLineByDragDrop

        // <概要>    行をドラッグ＆ドロップ時、挿入箇所に線を表示するかどうかを指定します。
        // <説明>    行をドラッグ＆ドロップ時、挿入箇所に線を表示するかどうかを指定します。
        // <引数>    なし
        // <戻り値>  なし
        [Category("TreeView")]
        [Description("行をドラッグ＆ドロップ時、挿入箇所に線を表示するかどうかを指定します。")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool EnabledDisplayLineByDragDrop
        {
            get { return enabledDisplayLineByDragDrop; }
            set { enabledDisplayLineByDragDrop = value; }
        }

        #endregion

        #region IntervalScrollByDragDrop

        // <概要>    行をドラッグで移動した時にスクロールが発生した場合の間隔時間を指定します。
        // <説明>    行をドラッグで移動した時にスクロールが発生した場合の間隔時間を指定します。
        // <引数>    なし
        // <戻り値>  なし
        [Category("TreeView")]
        [Description("行をドラッグで移動した時にスクロールが発生した場合の間隔時間。")]
        [Browsable(true)]
        [DefaultValue(100)]
        public int IntervalScrollByDragDrop
        {
            // Delegates to dragTimer, so a new value also changes the minimum gap between drag
            // scroll steps.
            get { return dragTimer.Interval; }
            set { dragTimer.Interval = value; }
        }

        #endregion

        #region RowsUpButton

        // <概要>    行を上に移動させるボタンを指定します。
        // <説明>    行を上に移動させるボタンを指定します。
        // <引数>    なし
        // <戻り値>  なし
        [Category("TreeView")]
        [Description("行を上に移動させるボタンを指定します。")]
        [Browsable(true)]
        public FlatButton RowsUpButton
        {
            get { return rowsUpButton; }
            set
            {
                rowsUpButton = value;
                // Subscribes OnButtonClickRowsUp on the assigned button; assigning null only
                // clears the field.
                if (value != null) rowsUpButton.ButtonClick += new EventHandler(OnButtonClickRowsUp);
            }
        }

        #endregion

        #region RowsDownButton

        // <概要>    行を下に移動させるボタンを指定します。
        // <説明>    行を下に移動させるボタンを指定します。
        // <引数>    なし
        // <戻り値>  なし
        [Category("TreeView")]
        [Description("行を下に移動させるボタンを指定します。")]
        [Browsable(true)]
        public FlatButton RowsDownButton
        {
            get { return rowsDownButton; }
            set
            {
                rowsDownButton = value;
                // Subscribes OnButtonClickRowsDown on the assigned button; assigning null only
                // clears the field.
                if (value != null) rowsDownButton.ButtonClick += new EventHandler(OnButtonClickRowsDown);
            }
        }

        #endregion

        #region ItemHeight

        // <概要>   アイテムの高さを取得します。
        // <説明>   取得します。
        // <引数>     なし
        // <戻り値>  なし
        [Category("ItemHeight")]
        [Description("アイテムの高さ。")]
        [Browsable(true)]
        [DefaultValue(16)]
        public new int ItemHeight
        {
            // Rounds the stored double with Math.Round, which rounds halves to even, so 20.5 reads
            // back as 20 and 21.5 as 22.
            get { return (int)Math.Round(itemHeight); }
            set
            {
                // Stores the exact value first, then hands the rounded getter result to the base
                // control so both agree.
                itemHeight = value;
                base.ItemHeight = ItemHeight;
            }
        }

        #endregion

        #endregion

        #region パブリックメソッド

        #region SetCheckedAll

        // <概要>    全てチェックします。
        // <説明>    全てチェックします。
        // <引数>    なし
        // <戻り値>  なし
        public void SetCheckedAll(bool @checked)
        {
            // Reaches every node at every depth, top-level nodes here and their descendants
            // through SetChildNodeCheck. Each assignment raises AfterCheck with action Unknown,
            // which OnAfterCheck skips, so no parent recalculation runs.
            System.Windows.Forms.TreeNodeCollection nodes = this.Nodes;
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                node.Checked = @checked;
                SetChildNodeCheck(node, @checked);
            }
        }

        #endregion

        #region SetCollapseName

        // <概要>      非展開にしておくノードのフルパスを取得
        // <説明>      <see cref="GetNode"/> を参照してください。
        // <引数>      なし
        // <戻り値>  なし
        public void SetCollapseName(string name)
        {
            // A null name is ignored; an empty name or a path that matches nothing makes GetNode
            // return null, and nothing collapses.
            if (name == null) return;

            System.Windows.Forms.TreeNode node = this.GetNode(name);
            if (node != null) node.Collapse();
        }

        #endregion

        #region SetCollapseNames

        // <概要>      非展開にしておくノードのフルパスを取得
        // <説明>      <see cref="GetNode"/> を参照してください。
        // <引数>      なし
        // <戻り値>  なし
        public void SetCollapseNames(StringCollection names)
        {
            // Each entry is looked up on its own, so an unknown path does not stop the rest from
            // collapsing.
            if (names == null) return;
            foreach (string name in names)
            {
                System.Windows.Forms.TreeNode node = this.GetNode(name);
                if (node != null) node.Collapse();
            }
        }

        #endregion

        #region GetCollapseNames

        // <概要>      非展開にしておくノードのフルパスを取得
        // <説明>      <see cref="GetNode"/> を参照してください。
        // <引数>      なし
        // <戻り値>  なし
        public void GetCollapseNames(System.Windows.Forms.TreeNodeCollection nodes, ref StringCollection names)
        {
            // Only nodes whose ImageKey is "Folder" are recorded or descended into. A collapsed
            // folder is recorded and its children are still walked, so nested collapsed folders
            // are listed too, in the NodeFullName format that GetNode accepts back. names must be
            // non-null when any folder is collapsed.
            if (nodes == null || nodes.Count == 0)
                return;
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (node.ImageKey == "Folder")
                {
                    if (node.IsExpanded == false)
                        names.Add(this.NodeFullName(node));
                    this.GetCollapseNames(node.Nodes, ref names);
                }
            }
        }

        #endregion

        #region GetCollapseNames

        // <概要>    折りたたみ時の名前を取得します。
        // <説明>    取得します。
        // <引数>    なし
        // <戻り値>  なし
        public StringCollection GetCollapseNames()
        {
            // Starts the recursive walk at the top-level nodes; the returned collection is in the
            // form SetCollapseNames reads.
            StringCollection sc = null;
            sc = new StringCollection();
            GetCollapseNames(this.Nodes, ref sc);
            return sc;
        }

        #endregion

        #region GetNode

        // <概要>      ノード名称（フルパスであること）からインデックス番号の取得
        // <説明>      指定の名前（フルパスであること）のノードを捜し、そのインデクスを返します。
        // <引数>      なし
        // <戻り値>  なし
        public System.Windows.Forms.TreeNode GetNode(string name)
        {
            // Resolves a path in the NodeFullName format. Split on backslashes, middle parts must
            // match folder nodes level by level, and the last part names a file node or is empty
            // for a folder path. For "\A\B\" the parts are "", "A", "B", "" so folders A then B
            // are walked and B is returned; for "\A\f" folder A is walked and file f inside it is
            // returned.
            if (this.Nodes.Count <= 0)
                return null;

            if (string.IsNullOrEmpty(name))
                return null;

            System.Windows.Forms.TreeNode node = null;
            string[] strSplit = name.Split(new char[] { '\\' });
            System.Windows.Forms.TreeNodeCollection parentNodes = this.Nodes;
            System.Windows.Forms.TreeNode parentNode = null;

            // Index 0 is skipped because it is the empty text before the leading backslash; a path
            // without that backslash therefore has its first segment ignored, so "A\f" looks for
            // file f at the top level.
            for (int i = 1; i < strSplit.Length - 1; i++)
            {
                node = null;
                foreach (System.Windows.Forms.TreeNode n in parentNodes)
                {
                    // Matching compares Name with ==, case-sensitively, and only against folder
                    // nodes; a missing level ends the search with null.
                    if (n.Name == strSplit[i] && n.ImageKey == "Folder")
                    {
                        node = n;
                        break;
                    }
                }
                if (node == null)
                    return null;
                parentNode = node;
                parentNodes = node.Nodes;
            }

            // A trailing backslash leaves the last part empty, meaning the path names a folder;
            // for the path "\" alone no level is walked and parentNode is still null.
            if ((string.IsNullOrEmpty(strSplit[strSplit.Length - 1])) == false)
                foreach (System.Windows.Forms.TreeNode n in parentNodes)
                {
                    // Only a node whose ImageKey is "File" matches the final part, so a folder
                    // with that name is not returned on this branch.
                    if (n.Name == strSplit[strSplit.Length - 1] && n.ImageKey == "File")
                    {
                        return n;
                    }
                }
            else
                return parentNode;
            return null;
        }

        #endregion

        #region NodeFullName

        // <概要>      ノードのフルパスを取得
        // <説明>      ノードのフルパスを取得
        // <引数>      なし
        // <戻り値>  なし
        public string NodeFullName(System.Windows.Forms.TreeNode node)
        {
            // Builds the path GetNode reads; node must not be null. For file f in folder B inside
            // top-level folder A it yields "\A\B\f", and for folder B itself "\A\B\". Only the
            // node's own ImageKey adds the trailing backslash; ancestors are joined with
            // backslashes whatever their image key.
            string str = node.Name;
            if (node.ImageKey == "Folder")  // フォルダの場合最後に'\'をつける
                str += "\\";
            if (node.Parent != null)
            {
                do
                {
                    node = node.Parent;
                    str = node.Name + "\\" + str;
                } while (node.Parent != null);
            }
            return "\\" + str;
        }

        #endregion

        #endregion

        #region プライベートメソッド

        #region InvalidateDragDropTargetRows

        // <概要>      行の順序変更が行われた際の挿入箇所に線を表示する
        // <説明>      行の順序変更が行われた際の挿入箇所に線を表示する
        // <引数>      なし
        // <戻り値>  なし
        private void InvalidateDragDropTargetRows(System.Windows.Forms.TreeNode targetNode)
        {
            // Repaints a band the width of the client area from one row height above the node down
            // to its bottom, which covers a line at the node's top or bottom edge. With bounds Y
            // 40 and height 16, the band runs from Y 24 to 56. A null node is ignored.
            if (targetNode != null)
            {
                Rectangle boundsTarget = targetNode.Bounds;
                boundsTarget.X = this.Bounds.Left;
                boundsTarget.Y -= boundsTarget.Height;
                boundsTarget.Height *= 2;
                boundsTarget.Width = this.ClientSize.Width;
                this.Invalidate(boundsTarget);
            }
        }

        #endregion

        #region InsertOrders

        // <概要>      行の順序変更
        // <説明>      行の順序変更
        // <引数>      なし
        // <戻り値>  なし
        private void InsertOrders(System.Windows.Forms.TreeNode node, int targetIndex)
        {
            // Moves node within its own sibling collection. The loop only confirms node is among
            // them and breaks right after the move, so the collection is not enumerated after it
            // changes.
            System.Windows.Forms.TreeNodeCollection brothers = GetBrotherNodes(node);

            foreach (System.Windows.Forms.TreeNode brothernode in brothers)
            {
                if (brothernode == node)
                {
                    // Removing the node shifts later siblings down by one, so an upper-side target
                    // after the node is decremented. Example: a node at 1 dropped above index 4 is
                    // inserted at 3, just before the node that was at 4. A target before the node
                    // needs no change.
                    if (node.Index < targetIndex && dropToUpper)
                        targetIndex--;

                    brothers.Remove(node);
                    brothers.Insert(targetIndex, node);
                    break;
                }
            }
            // Reselecting runs OnAfterSelect, which updates the up and down buttons for the new
            // position.
            this.SelectedNode = node;
        }

        #endregion

        #region DoScroll

        /// <summary>
        /// Scrolls one row while a row drag is running: up when the current cursor is above the
        /// control, down otherwise.
        /// </summary>
        void DoScroll(bool upper)
        {
            if (dragDropRowsMoving)
            {
                System.Windows.Forms.TreeNodeCollection brothers = this.GetBrotherNodes(this.SelectedNode);
                System.Windows.Forms.TreeNode targetNode=null;
                foreach (System.Windows.Forms.TreeNode brothernode in brothers)
                {

                    if (targetNode == null)
                        targetNode = brothernode;   // 移動によって取得したnodesの先頭を格納しておく

                }

                Point mousePosition = Control.MousePosition;

                // ScreenCoordsに保持された座標をクライアント座標に変換する
                Point relPoint = this.PointToClient(mousePosition);

                // ノードの移動中に領域外の挙動
                if (relPoint.Y < 0)
                {
                    if (dragTimer.Enabled == false)
                    {
                        // TopNode steps through visible nodes, so collapsed children are passed
                        // over; at the first or last visible node nothing scrolls and the timer is
                        // not started.
                        if (this.TopNode.PrevVisibleNode != null)
                        {
                            TopNode = this.TopNode.PrevVisibleNode;
                            this.Invalidate();
                            // Starting the timer blocks further steps until DragTimerTick stops it
                            // one Interval later.
                            dragTimer.Enabled = true;
                            dragTimer.Start();
                        }
                    }
                }
                else
                {
                    if (dragTimer.Enabled == false)
                    {
                        if (this.TopNode.NextVisibleNode != null)
                        {
                            TopNode = this.TopNode.NextVisibleNode;
                            this.Invalidate();
                            dragTimer.Enabled = true;
                            dragTimer.Start();
                        }
                    }
                }
            }
        }

        #endregion

        #region OnButtonClickRowsUp

        /// <summary>
        /// Moves the selected node one place up among its siblings. With no selection, or a node
        /// already first, nothing is raised or moved.
        /// </summary>
        private void OnButtonClickRowsUp(object sender, EventArgs e)
        {
            System.Windows.Forms.TreeNode node = this.SelectedNode;
            if (node != null)
            {
                int index = node.Index;
                if (index == 0)
                    return;

                System.Windows.Forms.TreeNodeCollection brothers = this.GetBrotherNodes(node);
                if (brothers != null)
                {
                    TreeViewRowsMoveStartEventArgs rowsMoveStartEventArgs = new TreeViewRowsMoveStartEventArgs(node);
                    this.raise_RowsMoveStart(this, rowsMoveStartEventArgs);
                    if (rowsMoveStartEventArgs.Cancel)
                        return;                                                 // ハンドル側で行を挿入可能か判別し、挿入できないならCancelをtrue。（Cancelで挿入行止め。）

                    // 行移動
                    TreeViewRowsMoveInsertEventArgs rowsMoveInsertEventArgs = new TreeViewRowsMoveInsertEventArgs(node, index - 1);
                    // The args carry index - 1, the position the node takes: a node at 3 goes to
                    // 2.
                    this.raise_RowsMoveInsert(this, rowsMoveInsertEventArgs);

                    if (rowsMoveInsertEventArgs.Manually == false)               // ユーザ側で独自に行を移動した時は、既定の移動は行わない。
                    {
                        // 既定の行挿入（ノード移動）は行う。
                        brothers.Remove(node);
                        // The removed slot lies after the insertion point, so index - 1 needs no
                        // adjustment and the node lands before its old previous sibling.
                        brothers.Insert(index - 1, node);
                        this.SelectedNode = node;
                    }
                    this.raise_RowsMoveInserted(this, rowsMoveInsertEventArgs);
                }
            }
        }

        #endregion

        #region OnButtonClickRowsDown

        /// <summary>
        /// Moves the selected node one place down among its siblings, raising the same events as
        /// the up button.
        /// </summary>
        void OnButtonClickRowsDown(object sender, EventArgs e)
        {
            System.Windows.Forms.TreeNode node = this.SelectedNode;
            if (node != null)
            {
                int index = node.Index;

                System.Windows.Forms.TreeNodeCollection brothers = this.GetBrotherNodes(node);
                // The last sibling, where index + 1 equals Count, cannot move down, so nothing is
                // raised.
                if (brothers != null && brothers.Count != (index + 1))
                {
                    TreeViewRowsMoveStartEventArgs rowsMoveStartEventArgs = new TreeViewRowsMoveStartEventArgs(node);
                    this.raise_RowsMoveStart(this, rowsMoveStartEventArgs);
                    if (rowsMoveStartEventArgs.Cancel)
                        return;                                                 // ハンドル側で行を挿入可能か判別し、挿入できないならCancelをtrue。（Cancelで挿入行止め。）

                    // 行移動
                    TreeViewRowsMoveInsertEventArgs rowsMoveInsertEventArgs = new TreeViewRowsMoveInsertEventArgs(node, index + 2);
                    // The args report index + 2, counted before the node is removed, while the
                    // default move inserts at index + 1 because Remove has already shifted later
                    // siblings. For a node at 1 the args say 3, before the sibling then at 3, and
                    // the node ends at 2.
                    this.raise_RowsMoveInsert(this, rowsMoveInsertEventArgs);

                    if (rowsMoveInsertEventArgs.Manually == false)               // ユーザ側で独自に行を移動した時は、既定の移動は行わない。
                    {
                        // 既定の行挿入（ノード移動）は行う。
                        brothers.Remove(node);
                        brothers.Insert(index + 1, node);
                        this.SelectedNode = node;
                    }
                    this.raise_RowsMoveInserted(this, rowsMoveInsertEventArgs);
                }
            }
        }

        #endregion

        #region DragTimerTick

        // タイマ割り込みで実行するイベント
        // <概要>  ドラッグによるスクロール間隔のタイマを停止します。
        // <説明>  ドラッグによるスクロール間隔のタイマを停止します。
        // <引数>  なし
        // <戻り値> なし
        private void DragTimerTick(object sender, System.EventArgs e)
        {
            // Stopping on the first tick makes the timer a one-shot gate; DoScroll checks Enabled
            // to decide whether another row may scroll.
            dragTimer.Stop();
        }

        // ドラッグ中に、ホバー状態で指定秒止まった時にノードを展開します。
        private void DragHoverTimer_Tick(object sender, EventArgs e)
        {
            // Stops first so the expansion happens once per hover; the checks are repeated because
            // the node may have changed state during the wait.
            dragHoverTimer.Stop();
            if (dropTreeNode != null && !dropTreeNode.IsExpanded && dropTreeNode.Nodes.Count > 0)
                dropTreeNode.Expand();
        }

        #endregion

        #region DrawRowsMoveInsertLine

        /// <summary>
        /// Draws the insertion line for the node being painted when it is the stored target, on the
        /// side held in dropToUpper.
        /// </summary>
        private void DrawRowsMoveInsertLine(DrawTreeNodeEventArgs e)
        {
            // A negative index is treated as nothing to draw.
            if (e.Node.Index < 0)
                return;

            if (dropRowsMoveInsertTargetNode != null)
            {
                int index = dropRowsMoveInsertTargetNode.Index;
                // The index comparison is only a quick filter; the reference check below limits
                // the line to the target itself, since nodes in other branches share index
                // numbers.
                if (e.Node.Index == index)
                {
                    int x1 = e.Node.Bounds.Left;
                    int x2 = this.ClientSize.Width;

                    if (e.Node == this.dropRowsMoveInsertTargetNode)
                    {
                        // The line sits one pixel inside the top edge for an upper drop and one
                        // pixel inside the bottom edge for a lower drop, running from the node's
                        // left edge to the client's right edge.
                        if (dropToUpper)
                        {
                            // 挿入線表示
                            Rectangle boundsTarget = e.Node.Bounds;
                            int y = boundsTarget.Top + 1;
                            DrawLineTriangle(e, x1, x2, y, true, true, true);
                        }
                        else
                        {
                            // 挿入線表示
                            Rectangle boundsTarget = e.Node.Bounds;
                            int y = boundsTarget.Bottom - 1;
                            DrawLineTriangle(e, x1, x2, y, true, true, true);
                        }
                    }
                }
            }
        }

        #endregion

        #region SetDropTreeNode

        // <概要>    ドロップするノードをセットします。
        // <説明>    ドロップするノードをセットします。
        // <引数>    なし
        // <戻り値>  なし
        private void SetDropTreeNode(System.Windows.Forms.TreeNode treeNode)
        {
            // Does nothing when the node is unchanged, so the hover timer is not restarted on
            // every DragOver; a different node restarts the one-second wait.
            if (treeNode != this.dropTreeNode)
            {
                // Repaints the old and new nodes so OnDrawNode moves the drop rectangle; when
                // either side is null the selected node is repainted in its place.
                if (dropTreeNode != null)
                {
                    this.Invalidate(dropTreeNode.Bounds);
                }
                else if (SelectedNode != null)
                    this.Invalidate(SelectedNode.Bounds);

                if (treeNode != null)
                {
                    this.Invalidate(treeNode.Bounds);
                }
                else if (SelectedNode != null)
                    this.Invalidate(SelectedNode.Bounds);

                this.dropTreeNode = treeNode;

                // Any pending expansion for the previous node is cancelled before deciding whether
                // to start a new one.
                if (dragHoverTimer.Enabled)
                    dragHoverTimer.Stop();

                if (dropTreeNode != null && !dropTreeNode.IsExpanded && dropTreeNode.Nodes.Count > 0)
                    dragHoverTimer.Start();
            }
        }

        #endregion

        #region SetChildNodeCheck

        // <概要>    指定したノードの子ノードにチェックします。
        // <説明>    親ノードをチェック状態なら子ノードもチェックさせます。
        //           親ノードをチェック解除なら子ノードもチェック解除させます。
        // <引数>    なし
        // <戻り値>  なし
        private void SetChildNodeCheck(System.Windows.Forms.TreeNode node, bool @checked)
        {
            // Depth-first over all descendants. Each assignment raises AfterCheck with action
            // Unknown, which OnAfterCheck skips, so this recursion is the only propagation.
            System.Windows.Forms.TreeNodeCollection nodes = node.Nodes;
            foreach (System.Windows.Forms.TreeNode n in nodes)
            {
                n.Checked = @checked;
                SetChildNodeCheck(n, @checked);
            }
        }

        #endregion

        #region SetParentNodeCheck

        // <概要>    指定したノードの親ノードチェックします。
        // <説明>    子ノードに１つでもチェック状態があれば、親ノードもチェックさせます。
        // <引数>    なし
        // <戻り値>  なし
        private void SetParentNodeCheck(System.Windows.Forms.TreeNode node)
        {
            // A top-level node has no parent, which ends the walk. Otherwise the parent is checked
            // when any child is checked and cleared when none is, and the same rule is applied up
            // to the root. Example: unchecking the last checked child clears the parent, and the
            // grandparent too if none of its other children is checked.
            if (node.Parent == null) return;

            bool target = false;
            System.Windows.Forms.TreeNodeCollection nodes = node.Parent.Nodes;
            foreach (System.Windows.Forms.TreeNode n in nodes)
            {
                if (n.Checked)
                {
                    target = true;
                    break;
                }
            }
            node.Parent.Checked = target;
            SetParentNodeCheck(node.Parent);
        }

        #endregion

        #region HitTestCheckBox

        // <概要>    ヒットテストによりチェックボックスを検査
        // <説明>    ヒットテストによりチェックボックスを検査
        // <引数>    なし
        // <戻り値>  なし
        private bool HitTestCheckBox(Message m)
        {
            if (!this.CheckBoxes)
                return false;

            // The message's LParam packs client coordinates, x in the low 16 bits and y in the
            // high 16 bits.
            int y = m.LParam.ToInt32() >> 16;
            int x = m.LParam.ToInt32() & 0xFFFF;

            System.Windows.Forms.TreeViewHitTestInfo tvHitTestInfo = this.HitTest(x, y);

            if (tvHitTestInfo.Node == null)
                return false;

            // With CheckBoxes on, the state image is the check box, so true means the click landed
            // on a node's check box.
            return tvHitTestInfo.Location == TreeViewHitTestLocations.StateImage;
        }

        #endregion

        #region GetBrotherNodes

        // <概要>      行の順序変更
        // <説明>      兄弟のリスト
        // <引数>      なし
        // <戻り値>  なし
        private System.Windows.Forms.TreeNodeCollection GetBrotherNodes(System.Windows.Forms.TreeNode node)
        {
            // Returns the collection that holds node: its parent's children, or the control's
            // top-level Nodes. Null in gives null out.
            if (node != null)
            {
                System.Windows.Forms.TreeNodeCollection brothers;

                if (node.Parent != null)
                {
                    brothers = node.Parent.Nodes;
                }
                else
                {
                    brothers = this.Nodes;
                }
                return brothers;
            }
            return null;
        }

        #endregion

        #region DrawLineTriangle

        /// <summary>
        /// Draws a 2-pixel line from x1 to x2 at y, with small filled triangles at both ends, above
        /// the line when triangleTop and below it when triangleBottom. With x1 at 10 the upper left
        /// triangle has corners (10, y-1), (13, y-1) and (10, y-2).
        /// </summary>
        private void DrawLineTriangle(DrawTreeNodeEventArgs e, int x1, int x2, int y, bool line, bool triangleTop, bool triangleBottom)
        {
            if (line)
            {
                Pen pen = new Pen(SystemColors.ControlText, 2);

                e.Graphics.DrawLine(pen, x1, y, x2, y);
            }

            if (triangleTop)
            {
                Point[] pointL = new Point[] { new Point(x1, y - 1), new Point(x1 + 3, y - 1), new Point(x1, y - 2) };
                e.Graphics.FillPolygon(SystemBrushes.ControlText, pointL);

                Point[] pointR = new Point[] { new Point(x2, y - 1), new Point(x2 - 3, y - 1), new Point(x2, y - 2) };
                e.Graphics.FillPolygon(SystemBrushes.ControlText, pointR);
            }

            if (triangleBottom)
            {
                Point[] pointL = new Point[] { new Point(x1, y), new Point(x1 + 3, y), new Point(x1, y + 1) };
                e.Graphics.FillPolygon(SystemBrushes.ControlText, pointL);

                Point[] pointR = new Point[] { new Point(x2, y), new Point(x2 - 3, y), new Point(x2, y + 1) };
                e.Graphics.FillPolygon(SystemBrushes.ControlText, pointR);
            }
        }

        #endregion

        #endregion

        #region オーバーライド

        #region OnHandleCreated

        // <概要>    メソッドのオーバーライド
        // <説明>    メソッドのオーバーライド
        // <引数>    なし
        // <戻り値>  なし
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        #endregion

        #region OnDragEnter

        // <概要>    イベントハンドラのオーバーライド
        // <説明>    イベントハンドラのオーバーライド
        // <引数>    なし
        // <戻り値>  なし
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // Drag events carry screen coordinates, so they are converted before GetNodeAt; the
            // node found becomes dropTreeNode before DragEnter handlers run.
            Point relPoint = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            SetDropTreeNode(GetNodeAt(relPoint));

            base.OnDragEnter(drgevent);
        }

        #endregion

        #region OnDragOver

        // <概要>    基本オーバーライドクラスのメソッドです
        // <説明>    基本オーバーライドクラスのメソッドです。
        // <引数>    なし
        // <戻り値>  なし
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // dropTreeNode is updated for any drag; the rest runs only for a row drag started by
            // this control.
            Point relPoint0 = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            SetDropTreeNode(GetNodeAt(relPoint0));

            base.OnDragOver(drgevent);

            if (dragDropRowsMoving)
            {
                // Set after base.OnDragOver, so it overrides any effect a DragOver handler chose.
                drgevent.Effect = DragDropEffects.Move;

                Point relPoint = this.PointToClient(new Point(drgevent.X, drgevent.Y));
                System.Windows.Forms.TreeNode dropNode = GetNodeAt(relPoint);                       // 挿入先ノード

                System.Windows.Forms.TreeNodeCollection insertTargetBrothers = this.GetBrotherNodes(dropNode);           // 挿入先兄弟ノード群
                System.Windows.Forms.TreeNode dragNode = this.SelectedNode;                         // ドラッグするノード
                System.Windows.Forms.TreeNodeCollection selectedBrothers = this.GetBrotherNodes(dragNode);               // ドラッグノードの兄弟ノード群

                relPoint.X = 10;

                // Insertion needs the node under the cursor to share the dragged node's sibling
                // collection, so a node never changes parent here; an expanded node always takes
                // the upper side.
                if (dropNode != null && dragNode != null && insertTargetBrothers == selectedBrothers)
                {

                    // TreeNodeにマウスが乗っている
                    if (!dropNode.IsExpanded)
                    {
                        // For a collapsed node the half under the cursor picks the side: with a
                        // node 16 high, offsets 0 to 7 mean above and 8 to 15 mean below.
                        Rectangle hoverRect = dropNode.Bounds;
                        double hoverPoint = relPoint.Y - hoverRect.Top;

                        // 半分より上のフォーカスか下のフォーカスのノード挿入先を設定する
                        dropToUpper = (hoverPoint < (hoverRect.Height / 2.0D) ? true : false);

                        // A lower drop on any sibling but the last becomes an upper drop on the
                        // next sibling, so a line below a node appears only under the last
                        // sibling. Example: below sibling 2 of 5 becomes above sibling 3.
                        if (dropToUpper == false)
                        {
                            int treeNodeEnd = insertTargetBrothers.Count - 1; // リストの終端値
                            if (dropNode.Index < treeNodeEnd)                 // リストの終端値はリストのカウントから1減算する。
                            {
                                dropNode = dropNode.NextNode;
                                dropToUpper = true;
                            }
                        }
                    }
                    else
                        dropToUpper = true;
                }
                else
                {
                    // TreeNodeにマウスが乗っていない
                    drgevent.Effect = DragDropEffects.None;
                    // With no target, the refresh below erases the line.
                    dropNode = null;
                    this.raise_DragOverCannotRowsMove(this, drgevent);
                }

                // Runs only when the node or side differs from what is stored, so RowsMoving fires
                // once per change rather than on every mouse move.
                if (dropRowsMoveInsertTargetNode != dropNode || dropRowsMoveInsertTargetPosition != dropToUpper)
                {
                    if (dropNode != null)
                    {
                        // targetIndex counts the insertion point before the drop node: above
                        // sibling 3 gives 3, below the last of 5 siblings gives 5.
                        int targetIndex = dropNode.Index;
                        if (dropToUpper == false)
                            targetIndex++;


                        TreeViewRowsMovingEventArgs rowsMovingEventArgs = new TreeViewRowsMovingEventArgs(dragNode, targetIndex);
                        this.raise_RowsMoving(this, rowsMovingEventArgs);

                        // A handler can veto the spot, which leaves no line, or redirect it: a
                        // non-negative index picks the sibling at that index with the upper side,
                        // and an index past the end puts the line below the last sibling. With 4
                        // siblings, 2 gives above sibling 2 and 7 gives below sibling 3.
                        if (rowsMovingEventArgs.Cancel)
                            dropNode = null;                                        // 順序の移動を許可しない
                        else if (rowsMovingEventArgs.TargetRowIndex != targetIndex)
                        {
                            // ノードの挿入位置が異なる場合
                            // Indexが挿入先ノードの下にきているか、挿入なしか？
                            if (rowsMovingEventArgs.TargetRowIndex < 0)
                            {
                                // 挿入なし
                                rowsMovingEventArgs.TargetRowIndex = 0;
                                // A negative index keeps the current drop node but forces its
                                // upper side.
                                dropToUpper = true;
                            }
                            else
                            {
                                // 挿入先ノードの下付近か？
                                bool found = false;
                                System.Windows.Forms.TreeNodeCollection brothers = GetBrotherNodes(dropNode);
                                foreach (System.Windows.Forms.TreeNode insertNode in brothers)
                                {
                                    if (insertNode.Index == rowsMovingEventArgs.TargetRowIndex)
                                    {
                                        dropNode = insertNode;
                                        dropToUpper = true;
                                        found = true;
                                        break;
                                    }
                                }
                                if (found == false)
                                {
                                    dropNode = brothers[brothers.Count - 1];
                                    dropToUpper = false;
                                }
                            }
                        }
                    }

                    // リフレッシュ
                    System.Windows.Forms.TreeNode prevNode = dropRowsMoveInsertTargetNode;
                    // The new target is stored before invalidating, so repainting both the old and
                    // the new band draws from the updated state.
                    dropRowsMoveInsertTargetNode = dropNode;
                    dropRowsMoveInsertTargetPosition = dropToUpper;
                    InvalidateDragDropTargetRows(prevNode);
                    InvalidateDragDropTargetRows(dropNode);
                }
            }
        }

        #endregion

        #region OnDragLeave

        // <概要>    イベントハンドラのオーバーライド
        // <説明>    イベントハンドラのオーバーライド
        // <引数>    なし
        // <戻り値>  なし
        protected override void OnDragLeave(EventArgs e)
        {
            // Clearing the drop node cancels any pending hover expansion and removes the drop
            // rectangle; the row-move state is left as it is here.
            SetDropTreeNode(null);

            base.OnDragLeave(e);
        }

        #endregion

        #region OnDragDrop

        // <概要>    基本オーバーライドクラスのメソッドです
        // <説明>    基本オーバーライドクラスのメソッドです。
        // <引数>    なし
        // <戻り値>  なし
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // dropTreeNode is set to the node under the cursor so DragDrop handlers can read
            // DropTreeNode, and it is cleared once they return.
            Point relPoint = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            SetDropTreeNode(GetNodeAt(relPoint));

            base.OnDragDrop(drgevent);

            SetDropTreeNode(null);
            if (dragDropRowsMoving == true)
            {
                bool handled = false;

                // 行の順序を変更する。
                System.Windows.Forms.TreeNode targetNode = dropRowsMoveInsertTargetNode;
                // The drag state is cleared before the insert events, so handlers see a finished
                // drag and a repaint draws no line.
                dropRowsMoveInsertTargetNode = null;
                dragDropRowsMoving = false;

                if (targetNode != null)
                {
                    // The dragged node comes from the data object that OnMouseMove filled with the
                    // selected node; data of another type leaves the tree unchanged.
                    if (drgevent.Data.GetDataPresent(typeof(System.Windows.Forms.TreeNode)))
                    {
                        System.Windows.Forms.TreeNode node = drgevent.Data.GetData(typeof(System.Windows.Forms.TreeNode)) as System.Windows.Forms.TreeNode;

                        if (node != null)
                        {
                            // The args get the target's index, plus one for a lower drop on the
                            // last sibling; with 5 siblings, a drop below the last gives 5.
                            int targetIndex = targetNode.Index;

                            // 挿入する場所が下方且つ次の兄弟ノードがない場合は、挿入位置を＋１する
                            if (dropToUpper == false && (targetNode.NextNode == null))
                            {
                                targetIndex = targetIndex + 1;
                            }

                            TreeViewRowsMoveInsertEventArgs rowsMoveInsertEventArgs = new TreeViewRowsMoveInsertEventArgs(node, targetIndex);
                            raise_RowsMoveInsert(this, rowsMoveInsertEventArgs);

                            if (rowsMoveInsertEventArgs.Manually == false)               // ユーザ側で独自に行を移動した時は、既定の移動は行わない。
                            {
                                // The default move receives the target's own index; InsertOrders
                                // applies the removal adjustment itself from dropToUpper.
                                this.InsertOrders(node, targetNode.Index);
                            }

                            raise_RowsMoveInserted(this, rowsMoveInsertEventArgs);

                            handled = true;
                        }
                    }

                    // Repaints the band so the line disappears, since the stored target is now
                    // null.
                    InvalidateDragDropTargetRows(targetNode);
                }

                // Stopping the scroll timer lets the next drag scroll at once.
                dragTimer.Stop();
            }
        }

        #endregion

        #region OnDrawNode

        // <概要>      ユーザが描画ノードでノードを描画指定にしている時に呼んでいい
        // <説明>      ユーザが描画ノードでノードを描画指定にしている時に呼んでいい
        // <引数>      なし
        // <戻り値>  なし
        protected override void OnDrawNode(System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            // Base handlers run first. When DrawDefault is false they have painted the node
            // themselves, and only the insertion line is added on top.
            base.OnDrawNode(e);

            if (e.DrawDefault == false)
            {
                if (enabledRowsMoveInsertByDragDrop)
                    DrawRowsMoveInsertLine(e);
            }
            else
            {
                // Only OwnerDrawText gets the custom text painting below; in other modes with
                // DrawDefault set, just the insertion line is added.
                if (this.DrawMode != TreeViewDrawMode.OwnerDrawText)
                {
                    if (enabledRowsMoveInsertByDragDrop)
                        DrawRowsMoveInsertLine(e);
                    return;
                }

                // Clearing DrawDefault stops the system from drawing the node over this painting.
                e.DrawDefault = false;

                // Empty bounds leave nothing to paint apart from the insertion line.
                if (e.Bounds.Height == 0 || e.Bounds.Width == 0)
                {
                    if (enabledRowsMoveInsertByDragDrop)
                        DrawRowsMoveInsertLine(e);
                    return;
                }

                Color fore = this.ForeColor;
                Color back = this.BackColor;

                bool hotMouse = false;

                // Colour priority: disabled grey wins; otherwise, unless NoSelected is set, hot
                // colours apply first and selection colours then replace them, so a selected hot
                // node shows selection colours.
                if (!this.Enabled)                                                  // 使用不可な状態
                {
                    fore = SystemColors.GrayText;
                }
                else if (noSelected == false)
                {
                    if ((e.State & System.Windows.Forms.TreeNodeStates.Hot) != 0)   // ホットマウス状態
                    {
                        fore = SystemColors.HotTrack;
                        hotMouse = true;
                    }

                    if ((e.State & System.Windows.Forms.TreeNodeStates.Selected) != 0)   // ノードが選択状態なら
                    {
                        fore = SystemColors.HighlightText;
                        back = SystemColors.Highlight;
                    }
                }

                // An underlined copy of the font is made only for a hot node outside a drag, and
                // it is disposed after drawing; the control's own Font is never disposed here.
                Font font = this.Font;

                // 下線引き
                if (hotMouse && dropTreeNode == null)               // ドラッグ中は下線を引きない
                    font = new Font(font, font.Style | FontStyle.Underline);

                // 背景描画
                Rectangle rect = e.Bounds;
                ControlPaint.FillRectangle(e.Graphics, rect, back);

                // 名前描画
                rect = e.Node.Bounds;
                // NoPrefix keeps ampersands literal, and the clipping and transform flags keep
                // TextRenderer within the Graphics state set up for this node.
                TextRenderer.DrawText(
                    e.Graphics, e.Node.Text, font, rect, fore,
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                    TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);

                // 下線引きしたフォント破棄
                if (hotMouse && font != this.Font)
                    if (font != null)
                        font.Dispose();

                // During a row drag the insertion line replaces the focus and drop rectangles;
                // otherwise the focused node gets a focus rectangle and the node under a drag gets
                // an inner rectangle.
                if (enabledRowsMoveInsertByDragDrop && dragDropRowsMoving)
                {
                    DrawRowsMoveInsertLine(e);
                }
                else
                {
                    // フォーカス矩形
                    if ((e.State & System.Windows.Forms.TreeNodeStates.Focused) != 0)
                    {
                        rect = e.Node.Bounds;

                        System.Windows.Forms.ControlPaint.DrawFocusRectangle(e.Graphics, rect, fore, back);
                    }

                    if (this.dropTreeNode == e.Node)
                    {
                        rect = e.Node.Bounds;

                        ControlPaint.DrawRectangleInner(e.Graphics, rect, fore);
                    }
                }
            }
        }

        #endregion

        #region OnAfterCheck

        // <概要>      ノードをチェックし終わった後
        // <説明>      ノードをチェックし終わった後
        // <引数>      なし
        // <戻り値>  なし
        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);

            if (this.checkLink)
            {
                // Programmatic changes, including those made by SetChildNodeCheck and
                // SetParentNodeCheck, arrive with action Unknown, so skipping them keeps the
                // cascade from re-entering itself.
                if (e.Action == TreeViewAction.Unknown)                         // 無効
                    return;
                // Children are set first, then ancestors are recomputed from their children's
                // states.
                SetChildNodeCheck(e.Node, e.Node.Checked);
                SetParentNodeCheck(e.Node);
            }
        }

        #endregion

        #region OnAfterSelect

        // <概要>      ノードを選択し終わった後
        // <説明>      ノードを選択し終わった後
        // <引数>      なし
        // <戻り値>  なし
        protected override void OnAfterSelect(System.Windows.Forms.TreeViewEventArgs e)
        {
            System.Windows.Forms.TreeNode node = this.SelectedNode;
            if (node == null)
            {
                base.OnAfterSelect(e);                             // 選択がないことを知らせる
                return;
            }

            System.Windows.Forms.TreeNodeCollection brothers = this.GetBrotherNodes(node);

            if (brothers == null)
            {
                base.OnAfterSelect(e);                             // なにもすることはない
                return;
            }

            // Buttons follow the position among siblings: up is enabled unless the node is first,
            // down unless it is last. With 3 siblings, index 0 enables only down and index 2 only
            // up.
            int index = node.Index;

            // [上へ]ボタン
            if (this.rowsUpButton != null)
                this.rowsUpButton.Enabled = (index > 0);

            // [下へ]ボタン
            if (this.rowsDownButton != null)
                this.rowsDownButton.Enabled = (index < brothers.Count - 1);

            // Called last, so AfterSelect handlers see the button states already updated.
            base.OnAfterSelect(e);
        }

        #endregion

        #region OnMouseDown

        // <概要>      マウスを押した時の動作
        // <説明>      マウスを押した時の動作
        // <引数>      なし
        // <戻り値>    なし
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Recorded so OnMouseMove can tell a drag from a click.
            clickStartLocation = e.Location;

            // Any button selects the node under the cursor at once, so a following drag or
            // right-click acts on that node and not on the previous selection.
            Point relPoint = PointToClient(Control.MousePosition);
            System.Windows.Forms.TreeNode node = this.GetNodeAt(relPoint.X, relPoint.Y);
            if (node != null)
            {

                this.SelectedNode = node;
            }
        }

        #endregion

        #region OnMouseUp

        // <概要>      マウスを上げた時の動作
        // <説明>      マウスを上げた時の動作
        // <引数>      なし
        // <戻り値>  なし
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // When a row drag is still flagged, its state is reset and the base handler is
            // skipped, so MouseUp handlers do not see the end of a row drag.
            if (!dragDropRowsMoving)
            {
                base.OnMouseUp(e);
                clickNewRow = false;
            }
            else
            {
                dragDropRowsMoving = false;
                dropRowsMoveInsertTargetNode = null;
                dragTimer.Stop();
            }
        }

        #endregion

        #region OnMouseMove

        // <概要>      マウスを押した状態にある時の動作
        // <説明>      マウスを押した状態にある時の動作
        // <引数>      なし
        // <戻り値>  なし
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            // 行のドラッグ・ドロップ
            if (enabledRowsMoveInsertByDragDrop == true && (e.Button & System.Windows.Forms.MouseButtons.Left) != 0 && clickStartLocation != e.Location && clickNewRow == false)
            {
                // Any left-button move away from the mouse-down point starts the drag at once,
                // provided a node is selected.
                if (this.SelectedNode != null)
                {
                    TreeViewRowsMoveStartEventArgs rowsMoveStartEventArgs = new TreeViewRowsMoveStartEventArgs(this.SelectedNode);
                    this.raise_RowsMoveStart(this, rowsMoveStartEventArgs);
                    if (rowsMoveStartEventArgs.Cancel)
                    {
                        // A cancelled start falls back to normal move handling.
                        base.OnMouseMove(e);                                // ハンドル側でドラッグが開始されることを抑止するメッセージを送っているか判別し、送っているならドラッグをさせない。
                        return;
                    }

                    // ドラッグ開始
                    dragDropRowsMoving = true;
                    // DoDragDrop blocks until the drag ends while OnQueryContinueDrag, OnDragOver
                    // and OnDragDrop run; the selected node is the data OnDragDrop reads back.
                    this.DoDragDrop(SelectedNode, DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link | DragDropEffects.Scroll);
                }
                else
                    base.OnMouseMove(e);
            }
            else
                base.OnMouseMove(e);
        }

        #endregion

        #region OnQueryContinueDrag

        // <概要>     このイベントは、ドラッグイベントが発生したとき毎に繰り返します。
        // <説明>     カーソルの移動が無くても、ドラッグ中常に発生し続けるので注意してください。
        // <引数>      なし
        // <戻り値>  なし
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
        {
            // Drags that are not row moves get the default handling.
            if (!dragDropRowsMoving)
            {
                base.OnQueryContinueDrag(qcdevent);
            }
            else
            {
                // Escapeキーを押下すると抜ける。
                if (qcdevent.EscapePressed)
                {
                    // Escape clears the target, erases its line, stops scrolling and ends the drag
                    // as cancelled.
                    System.Windows.Forms.TreeNode targetNode = dropRowsMoveInsertTargetNode;
                    dropRowsMoveInsertTargetNode = null;
                    InvalidateDragDropTargetRows(targetNode);
                    dragDropRowsMoving = false;
                    dragTimer.Stop();
                    qcdevent.Action = System.Windows.Forms.DragAction.Cancel;
                    return;
                }
                else
                {

                    Point mousePosition = Control.MousePosition;
                    // ScreenCoordsに保持された座標をクライアント座標に変換する
                    Point relPoint = this.PointToClient(mousePosition);

                    // 枠内のドラッグ・ドロップ
                    if (relPoint.X >= 0 && relPoint.X <= this.Width && relPoint.Y >= 0 && relPoint.Y <= this.Height)
                    {
                        // Inside the control, edges included, scrolling pauses, and RowsMove
                        // decides what releasing does: an allowed move drops, otherwise the line
                        // is erased and the drag cancelled. While the left button is held the drag
                        // always continues.
                        dragTimer.Stop();
                        // ドロップ実行前に作動するイベント
                        TreeViewRowsMoveEventArgs rowsMoveEventArgs = new TreeViewRowsMoveEventArgs(SelectedNode, relPoint);
                        raise_RowsMove(this, rowsMoveEventArgs);
                        if (rowsMoveEventArgs.RowsMove) // [行移動] がOKの場合
                        {
                            this.Cursor = Cursors.Default;

                            // ドラッグ中はクリックを解除させないのでボタンチェック２。
                            if (((Control.MouseButtons & System.Windows.Forms.MouseButtons.Left) != 0))
                            {
                                qcdevent.Action = System.Windows.Forms.DragAction.Continue;
                            }
                            else
                                qcdevent.Action = System.Windows.Forms.DragAction.Drop;
                        }
                        else // [行移動] がNGの場合
                        {
                            // ドラッグ中はクリックを解除させないのでボタンチェック２。
                            if (((Control.MouseButtons & System.Windows.Forms.MouseButtons.Left) != 0))
                            {
                                qcdevent.Action = System.Windows.Forms.DragAction.Continue;
                            }
                            else
                            {
                                System.Windows.Forms.TreeNode targetNode = dropRowsMoveInsertTargetNode;
                                dropRowsMoveInsertTargetNode = null;
                                InvalidateDragDropTargetRows(targetNode);
                                dragDropRowsMoving = false;

                                qcdevent.Action = System.Windows.Forms.DragAction.Cancel;
                            }
                        }
                    }
                    // 枠外のドラッグ・ドロップ
                    else
                    {
                        // Outside the control, releasing cancels the drag; holding it scrolls when
                        // the cursor is horizontally within the control and above or below it.
                        if ((Control.MouseButtons & System.Windows.Forms.MouseButtons.Left) == 0) // 左クリックを離すとキャンセルする。
                        {
                            System.Windows.Forms.TreeNode targetNode = dropRowsMoveInsertTargetNode;
                            dropRowsMoveInsertTargetNode = null;
                            InvalidateDragDropTargetRows(targetNode);
                            dragDropRowsMoving = false;

                            dragTimer.Stop();
                            qcdevent.Action = System.Windows.Forms.DragAction.Cancel;
                            this.Cursor = Cursors.Default;
                        }
                        else
                        {
                            qcdevent.Action = System.Windows.Forms.DragAction.Continue;

                            // ドラッグ時、スクロールする
                            if ((relPoint.X >= 0) && (relPoint.X < this.Width))
                            {
                                // DoScroll is throttled by dragTimer, so the frequent polls scroll
                                // at most one row per interval.
                                if (relPoint.Y < 0)
                                    DoScroll(true);
                                else if (relPoint.Y > Height)
                                    DoScroll(false);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region WndProc

        // <概要>    ユーザのメッセージを処理するオーバーライド
        // <説明>    ユーザのメッセージを処理するオーバーライド
        // <引数>    なし
        // <戻り値>  なし
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // A double-click on a node's check box is answered here and never reaches the native
            // control.
            if (m.Msg == 0x0203)   // ユーザがマウスの左ボタンをダブルクリックしたときに呼ばれる
            {
                if (this.HitTestCheckBox(m)) // テストに該当するならば
                {
                    // Returning without calling base marks the message handled with a zero result.
                    m.Result = IntPtr.Zero;  // 無視
                    return;
                }
            }
            base.WndProc(ref m);     // デフォルト
        }

        #endregion

        #region ScaleControl

        /// <summary>
        /// コントロールの拡大率を設定する。
        /// </summary>
		protected override void ScaleControl(System.Drawing.SizeF factor, System.Windows.Forms.BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);

			// Only a full rescale, with BoundsSpecified.All, changes row height and indent. The
			// stored double is multiplied so rounding happens only when values go to the base
			// control. With factor 1.5, a height of 16 becomes 24, and an indent of 19 becomes
			// 28.5, rounded to 28.
			if (specified == System.Windows.Forms.BoundsSpecified.All)
    		{
                itemHeight = itemHeight * factor.Height;
                base.ItemHeight = this.ItemHeight;
        		double indent = this.Indent;
				this.Indent = (int)Math.Round(factor.Height * indent);
			}
		}

        #endregion

        #endregion
    }
}
