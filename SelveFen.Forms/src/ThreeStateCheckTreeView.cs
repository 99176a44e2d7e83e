/*
 * Extends the WinForms TreeView with a checkbox on each node that can be unchecked, checked or
 * indeterminate. The state lives only in each node's StateImageIndex: 0 is unchecked, 1 is checked
 * and 2 is indeterminate, and any other value means the node has no box. The matching image list
 * is built in the constructor. A left click on a state image toggles that node, pushes its new
 * state down to its descendants, recomputes each ancestor from its children and then raises
 * CheckBoxClick. Nodes can be built from delimiter-separated path strings, using image keys set by
 * InitImageList, and found again by the same path. Optional FlatButtons drive expand-all,
 * collapse-all, check-all and uncheck-all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace SelveFen.Forms
{
    // 3-state タイプのツリービュー
    [Designer(typeof(SelveFen.Forms.ThreeStateCheckTreeViewDesigner))]
    public class ThreeStateCheckTreeView : TreeView
    {
        // 状態
        public enum CheckBoxState : int
        {
            /// <summary>
            /// None has no image index of its own: SetCheckBoxState writes -1 for it, and
            /// GetCheckBoxState returns it for any index outside 0 to 2.
            /// </summary>
            None,           // なし
            Unchecked,      // 未チェック
            Checked,        // チェック
            Indeterminate   // 不定
        }

        private string parentImageName; // 親ノード用のイメージリスト名
        private string childImageName; // 子ノード用のイメージリスト名
        private char levelNameSplitKey; // ノード名の階層名を分ける区切文字

        private FlatButton expandAllButton; // ＋ボタン
        private FlatButton collapseAllButton; // －ボタン
        private FlatButton checkAllButton; // すべて選択ボタン
        private FlatButton uncheckAllButton; // すべて解除ボタン

        /// <summary>
        /// Kept as a double so that ScaleControl multiplies the unrounded height; the ItemHeight
        /// property rounds only when read, so 16 scaled by 1.3 is stored as 20.8 and reported as
        /// 21.
        /// </summary>
        private double itemHeight;

        // コンストラクター
        public ThreeStateCheckTreeView()
        {
            // Stays false if building the state image list or setting the height throws; the
            // finally block then disposes the base control before the exception leaves the
            // constructor.
            bool DisposalCanceled = false;

            try
            {
                StateImageList = SelveFen.Forms.FormAttribute.CreateCheckBoxIconList();

                // Goes through the new ItemHeight property below, so both the double field and the
                // base TreeView height become 16.
                ItemHeight = 16;

                DisposalCanceled = true;
            }
            finally
            {
                if (DisposalCanceled == false)
                {
                    base.Dispose(true);
                }
            }
        }

        [Category("ThreeStateCheckTreeView")]
        [Description("チェックボックスがクリックされた時に呼ばれます。")]
        public event TreeNodeMouseClickEventHandler CheckBoxClick;

        /// <summary>
        /// Reads the delegate once into a local so that the null test and the invoke use the same
        /// value.
        /// </summary>
        protected void raise_CheckBoxClick(object sender, global::System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            TreeNodeMouseClickEventHandler ev = CheckBoxClick;
            if (ev != null)
            {
                ev.Invoke(sender, e);
            }
        }


        [Category("ThreeStateCheckTreeView")]
        [Description("すべて選択ボタンがクリックされた時に呼ばれます。")]
        public event EventHandler CheckAllButtonClick;

        /// <summary>
        /// Raised by CheckAllButton_Click only after the check-all pass has finished, with this
        /// view as sender rather than the button.
        /// </summary>
        protected void raise_CheckAllButtonClick(object sender, global::System.EventArgs e)
        {
            EventHandler ev = CheckAllButtonClick;
            if (ev != null)
            {
                ev.Invoke(sender, e);
            }
        }


        [Category("ThreeStateCheckTreeView")]
        [Description("すべて解除ボタンがクリックされた時に呼ばれます。")]
        public event EventHandler UnCheckAllButtonClick;

        /// <summary>
        /// Raised by UncheckAllButton_Click after the uncheck-all pass, again with this view as
        /// sender.
        /// </summary>
        protected void raise_UnCheckAllButtonClick(object sender, global::System.EventArgs e)
        {
            EventHandler ev = UnCheckAllButtonClick;
            if (ev != null)
            {
                ev.Invoke(sender, e);
            }
        }

        [Browsable(true)]
        [Category("ThreeStateCheckTreeView")]
        [DefaultValue(null)]
        [Description("＋ボタンを指定します。")]
        public FlatButton ExpandAllButton
        {
            get
            {
                return expandAllButton;
            }
            set
            {
                // Assigning a non-null button subscribes ExpandAllButton_Click to its ButtonClick;
                // assigning null only clears the field.
                this.expandAllButton = value;
                if (value != default(FlatButton))
                {
                    this.expandAllButton.ButtonClick += new EventHandler(this.ExpandAllButton_Click);
                }
            }
        }

        [Browsable(true)]
        [Category("ThreeStateCheckTreeView")]
        [DefaultValue(null)]
        [Description("－ボタンを指定します。")]
        public FlatButton CollapseAllButton
        {
            get
            {
                return collapseAllButton;
            }
            set
            {
                // Wired the same way as the expand button, so a click on it collapses every node.
                this.collapseAllButton = value;
                if (value != default(FlatButton))
                {
                    this.collapseAllButton.ButtonClick += new EventHandler(this.CollapseAllButton_Click);
                }
            }
        }

        [Browsable(true)]
        [Category("ThreeStateCheckTreeView")]
        [DefaultValue(null)]
        [Description("すべて選択ボタンを指定します。")]
        public FlatButton CheckAllButton
        {
            get
            {
                return checkAllButton;
            }
            set
            {
                // A click on this button checks the boxed nodes through CheckAllButton_Click and
                // then raises CheckAllButtonClick.
                this.checkAllButton = value;
                if (value != default(FlatButton))
                {
                    this.checkAllButton.ButtonClick += new EventHandler(this.CheckAllButton_Click);
                }
            }
        }

        [Browsable(true)]
        [Category("ThreeStateCheckTreeView")]
        [DefaultValue(null)]
        [Description("すべて解除ボタンを指定します。")]
        public FlatButton UncheckAllButton
        {
            get
            {
                return uncheckAllButton;
            }
            set
            {
                // A click on this button unchecks the boxed nodes through UncheckAllButton_Click
                // and then raises UnCheckAllButtonClick.
                this.uncheckAllButton = value;
                if (value != default(FlatButton))
                {
                    this.uncheckAllButton.ButtonClick += new EventHandler(this.UncheckAllButton_Click);
                }
            }
        }

        [Browsable(true)]
        [Category("ItemHeight")]
        [DefaultValue(16)]
        [Description("アイテムの高さ。")]
        public new int ItemHeight
        {
            get
            {
                // Math.Round rounds halves to even, so a stored 20.5 is reported as 20.
                return (int)global::System.Math.Round(this.itemHeight);
            }
            set
            {
                // Stores the exact value first, then pushes the rounded getter result to the base
                // TreeView so the two stay in step.
                this.itemHeight = value;
                base.ItemHeight = this.ItemHeight;
            }
        }

        // 指定したノードにチェックを付ける。
        public void SetCheckBoxState(TreeNode node, CheckState state)
        {
            // Maps the WinForms CheckState onto the state image indices used throughout the class:
            // Unchecked to 0, Checked to 1 and Indeterminate to 2. Any other value removes the box
            // with -1.
            if (state == CheckState.Checked)
            {
                node.StateImageIndex = 1;
            }
            else if (state == CheckState.Indeterminate)
            {
                node.StateImageIndex = 2;
            }
            else if (state == CheckState.Unchecked)
            {
                node.StateImageIndex = 0;
            }
            else
            {
                node.StateImageIndex = -1;
            }
        }

        // 指定したノードにチェックを付ける。
        public void SetCheckBoxState(TreeNode node, CheckBoxState state)
        {
            // Same mapping as the CheckState overload. CheckBoxState.None falls to the last branch
            // and gives -1, so the node shows no box.
            if (state == CheckBoxState.Checked)
            {
                node.StateImageIndex = 1;
            }
            else if (state ==CheckBoxState.Indeterminate)
            {
                node.StateImageIndex = 2;
            }
            else if (state == CheckBoxState.Unchecked)
            {
                node.StateImageIndex = 0;
            }
            else
            {
                node.StateImageIndex = -1;
            }
        }

        // 指定したノードにチェックを付ける。
        public void SetCheckBox(TreeNode node, bool @checked)
        {
            // Writes only 0 or 1, so an indeterminate node, or one that had no box, becomes a
            // plain unchecked or checked box.
            node.StateImageIndex = @checked ? 1 : 0;
        }

        // 指定したノードを不明状態にする。
        public void SetCheckBoxIndeterminate(TreeNode node)
        {
            // Also gives a box to a node that had none.
            node.StateImageIndex = 2;
        }

        // 指定したノードの状態を子ノードから決定する。
        public void SetCheckBoxByChild(TreeNode node)
        {
            // Starts at None and folds each child in turn. Children without a box are ignored, any
            // indeterminate child ends the loop as Indeterminate, and a mix of checked and
            // unchecked children also gives Indeterminate. For children Checked, Checked,
            // Unchecked, the third child turns Checked into Indeterminate and breaks.
            CheckBoxState state = CheckBoxState.None;

            foreach (TreeNode childNode in node.Nodes)
            {
                // ノードがないなら、スキップ
                if (IsCheckBoxNone(childNode) == true)
                {
                    continue;
                }

                // ひとつでも不定があれば、不定
                if (IsCheckBoxIndeterminate(childNode) == true)
                {
                    state = CheckBoxState.Indeterminate;
                    break;
                }

                // チェックは、すべてならチェック
                if (IsCheckBoxChecked(childNode) == true)
                {
                    if (state == CheckBoxState.None)
                    {
                        state = CheckBoxState.Checked;
                    }
                    else if (state == CheckBoxState.Checked)
                    {
                        continue; // この場合は処理を継続
                    }
                    else
                    {
                        // 一部がチェックとアンチェックなら不定
                        state = CheckBoxState.Indeterminate;
                        break;
                    }
                }
                else if (IsCheckBoxUnchecked(childNode) == true)
                {
                    // アンチェックは、すべてならアンチェック
                    if (state == CheckBoxState.None)
                    {
                        state = CheckBoxState.Unchecked;
                    }
                    else if (state == CheckBoxState.Unchecked)
                    {
                        continue; // この場合は処理を継続
                    }
                    else
                    {
                        // 一部がチェックとアンチェックなら不定
                        state = CheckBoxState.Indeterminate;
                        break;
                    }
                }
                else
                {
                    continue;
                }
            }

            // This writes the state even when it is still None, so a node with no children, or
            // whose children all lack boxes, loses its own box. UpdateCheckBoxByChildNode instead
            // leaves such a node unchanged.
            SetCheckBoxState(node, state);
        }

        // 指定したノードのチェックマーク状態を取得する。
        public CheckBoxState GetCheckBoxState(TreeNode node)
        {
            System.Windows.Forms.TreeView treeview = node.TreeView;

            // Reads only StateImageIndex; the images in the list are never consulted.
            switch (node.StateImageIndex)
            {
                case 0:
                    return CheckBoxState.Unchecked;
                case 1:
                    return CheckBoxState.Checked;
                case 2:
                    return CheckBoxState.Indeterminate;
            }

            return CheckBoxState.None;
        }

        // 指定したノードがアンチェック状態かどうかを返す。
        public bool IsCheckBoxUnchecked(TreeNode node)
        {
            System.Windows.Forms.TreeView treeview = node.TreeView;
            return node.StateImageIndex == 0;
        }

        // 指定したノードがチェック状態かどうかを返す。
        public bool IsCheckBoxChecked(TreeNode node)
        {
            System.Windows.Forms.TreeView treeview = node.TreeView;
            return node.StateImageIndex == 1;
        }

        // 指定したノードが不明状態かどうかを返す。
        public bool IsCheckBoxIndeterminate(TreeNode node)
        {
            System.Windows.Forms.TreeView treeview = node.TreeView;
            return node.StateImageIndex == 2;
        }

        // 指定したノードがチェック状態か不明状態かどうかを返す。
        public bool IsCheckBoxCheckedOrIndeterminate(TreeNode node)
        {
            System.Windows.Forms.TreeView treeview = node.TreeView;
            return node.StateImageIndex == 1 || node.StateImageIndex == 2;
        }

        public bool IsCheckBoxNone(TreeNode node)
        {
            System.Windows.Forms.TreeView treeview = node.TreeView;
            // True for -1 and for any index above 2, so the rest of the class treats such nodes as
            // having no box.
            return !(node.StateImageIndex >= 0 && node.StateImageIndex <= 2);
        }

        /// <summary>
        /// Walks the whole subtree depth first. With isEffectivenessChecked true, nodes without a
        /// box keep having none; with false, every node, boxed or not, is given a checked or
        /// unchecked box. Either way the walk still descends into the children of a skipped node.
        /// </summary>
        public void UpdateCheckBoxOfAll(TreeNodeCollection nodes, bool @checked, bool isEffectivenessChecked)
        {
            foreach (TreeNode node in nodes)
            {
                if (IsCheckBoxNone(node) == true && isEffectivenessChecked == true)
                {
                    // ノードなしのみのサーチの場合は、ノードなしはスキップ。
                }
                else
                {
                    // ノードなしでなければセットする。ノードなしのみのサーチではない場合もセット。
                    SetCheckBox(node, @checked);
                }

                // 子ノードへ
                UpdateCheckBoxOfAll(node.Nodes, @checked, isEffectivenessChecked);
            }
        }

        /// <summary>
        /// Changes only nodes that already have a box; this is the path used by the check-all and
        /// uncheck-all buttons.
        /// </summary>
        public void UpdateCheckBoxOfAll(bool @checked)
        {
            UpdateCheckBoxOfAll(this.Nodes, @checked, true);
        }

        /// <summary>
        /// Forces a box onto every node in the tree, including nodes that had none.
        /// </summary>
        public void SetCheckBoxOfAll(bool @checked)
        {
            UpdateCheckBoxOfAll(this.Nodes, @checked, false);
        }

        /// <summary>
        /// Returns at the first checked node found in a depth-first search. Indeterminate nodes do
        /// not count themselves, but their checked descendants do.
        /// </summary>
        public bool ContainsChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (IsCheckBoxChecked(node) == true)
                {
                    return true;
                }

                if (ContainsChecked(node.Nodes) == true)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsChecked()
        {
            return ContainsChecked(this.Nodes);
        }

        /// <summary>
        /// None also maps to Unchecked because CheckState has no value for a missing box; the final
        /// return covers integers cast to the enum that match no member.
        /// </summary>
        public static CheckState ChangeWindowsFormState(CheckBoxState state)
        {
            switch (state)
            {
                case CheckBoxState.None:
                case CheckBoxState.Unchecked:
                    return CheckState.Unchecked;
                case CheckBoxState.Checked:
                    return CheckState.Checked;
                case CheckBoxState.Indeterminate:
                    return CheckState.Indeterminate;
            }

            return CheckState.Unchecked;
        }

        /// <summary>
        /// Copies the source state, then pairs children by position and hands each pair back to
        /// CopyCheckBoxState. The two subtrees must therefore line up index by index, with the
        /// target having at least as many children. Because CopyCheckBoxState recomputes ancestors
        /// after each child copy, the copied parent state ends up replaced by what its copied
        /// children imply, unless no child has a box or the target parent has none.
        /// </summary>
        private void CopySourceNodeState(TreeNode sourceNode, TreeNode specifiedNode)
        {
            this.SetCheckBoxState(specifiedNode, this.GetCheckBoxState(sourceNode));

            if (sourceNode.Nodes.Count > 0)
            {
                for (int i = 0; i < sourceNode.Nodes.Count; i ++ )
                {
                    this.CopyCheckBoxState(sourceNode.Nodes[i], specifiedNode.Nodes[i]);
                }
            }
        }

        /// <summary>
        /// Appends nodes in pre-order, each before its descendants, into the list passed in and
        /// returns that same list.
        /// </summary>
        private List<TreeNode> GetAllNodeList(List<TreeNode> treeNodeList, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                treeNodeList.Add(node);

                if (node.Nodes.Count > 0)
                {
                    GetAllNodeList(treeNodeList, node.Nodes);
                }
            }

            return treeNodeList;
        }

        // 全ての子ノードのチェック状態を同じ状態に変更する
        public void UpdateCheckBoxOfChildNode(TreeNode node)
        {
            // Copies this node's state to every boxed descendant. A child without a box is skipped
            // together with its whole subtree, so boxes below it keep their old state.
            foreach (TreeNode childNode in node.Nodes)
            {
                if (IsCheckBoxNone(childNode))  // 無い場合はスキップ
                {
                    continue;
                }

                SetCheckBoxState(childNode, GetCheckBoxState(node));

                // その子ノードへ
                UpdateCheckBoxOfChildNode(childNode);
            }
        }

        // 全ての親ノードのチェック状態を同じ子ノードの状態に変更する
        public void UpdateCheckBoxOfParentNode(TreeNode node)
        {
            // Climbs upward from a changed node. It stops at a root, and it stops at a parent
            // without a box, so state never propagates through a level that has no box.
            if (node.Parent == null)
            {
                return;
            }

            if (IsCheckBoxNone(node.Parent) == true)
            {
                return;
            }

            // Same folding rule as SetCheckBoxByChild, applied over the changed node's siblings,
            // the node itself included.
            CheckBoxState state = CheckBoxState.None;

            foreach (TreeNode childNode in node.Parent.Nodes)
            {
                // ノードがないなら、スキップ
                if (IsCheckBoxNone(childNode) == true)
                {
                    continue;
                }

                // ひとつでも不定があれば、不定
                if (IsCheckBoxIndeterminate(childNode) == true)
                {
                    state = CheckBoxState.Indeterminate;
                    break;
                }

                // チェックは、すべてならチェック
                if (IsCheckBoxChecked(childNode) == true)
                {
                    if (state == CheckBoxState.None)
                    {
                        state = CheckBoxState.Checked;
                    }
                    else if (state == CheckBoxState.Checked)
                    {
                        continue; // この場合は処理を継続
                    }
                    else
                    {
                        // 一部がチェックとアンチェックなら不定
                        state = CheckBoxState.Indeterminate;
                        break;
                    }
                }
                else if (IsCheckBoxUnchecked(childNode) == true)
                {
                    // アンチェックは、すべてならアンチェック
                    if (state == CheckBoxState.None)
                    {
                        state = CheckBoxState.Unchecked;
                    }
                    else if (state == CheckBoxState.Unchecked)
                    {
                        continue; // この場合は処理を継続
                    }
                    else
                    {
                        // 一部がチェックとアンチェックなら不定
                        state = CheckBoxState.Indeterminate;
                        break;
                    }
                }
                else
                {
                    continue;
                }
            }

            // If no sibling has a box, the parent is left alone and the climb ends. Otherwise the
            // parent is written and its own parent is recomputed, one level per call.
            if (state != CheckBoxState.None)
            {
                SetCheckBoxState(node.Parent, state);

                // その親ノードへ
                UpdateCheckBoxOfParentNode(node.Parent);
            }
        }

        // 全てのツリーノードの子ノードから更新する。
        public void UpdateCheckBoxByChildNode()
        {
            // Recomputes each root's subtree from the leaves upward.
            foreach (TreeNode node in this.Nodes)
            {
                UpdateCheckBoxByChildNode(node);
            }
        }

        // 指定したノードの子ノードから更新する。
        public void UpdateCheckBoxByChildNode(TreeNode node)
        {
            // Recurses into a boxed child before reading that child's state, so every state read
            // here has already been recomputed from below. Children without a box are neither read
            // nor descended into. The node itself is written even if it had no box, as long as one
            // child has a box; a node with no boxed children is left unchanged.
            CheckBoxState state = CheckBoxState.None;

            foreach (TreeNode childNode in node.Nodes)
            {
                // ノードがないなら、スキップ
                if (IsCheckBoxNone(childNode) == true)
                {
                    continue;
                }

                // ノードが状態をもっているなら、そのノードに対しても処理を行う
                if (childNode.Nodes.Count > 0)
                {
                    UpdateCheckBoxByChildNode(childNode);
                }

                // Once the result is Indeterminate it cannot change, but the loop keeps running so
                // the remaining children are still recomputed.
                if (state == CheckBoxState.Indeterminate)
                {
                    continue;
                }

                // Get child state
                CheckBoxState tempState = GetCheckBoxState(childNode);

                if (state == CheckBoxState.None) // For the first data
                {
                    state = tempState;
                }
                else
                {
                    // Any child whose state differs from the first boxed child's makes the result
                    // Indeterminate. For example, Checked then Unchecked gives Indeterminate,
                    // while Checked then Checked stays Checked.
                    state = (state == tempState) ? state : CheckBoxState.Indeterminate;
                }
            }

            // 設定する必要がある場合
            if (state != CheckBoxState.None)
            {
                // Set state
                SetCheckBoxState(node, state);
            }
        }

        /// <summary>
        /// Public entry for copying a subtree. After the copy, the target's ancestors are
        /// recomputed from their children, as long as the target is not a root.
        /// </summary>
        public void CopyCheckBoxState(TreeNode sourceNode, TreeNode specifiedNode)
        {
            CopySourceNodeState(sourceNode, specifiedNode);

            // Set parent efficiency when a node is addition
            if (specifiedNode.Parent != null)
            {
                UpdateCheckBoxOfParentNode(specifiedNode);
            }
        }

        /// <summary>
        /// Returns a new list of every node under the collection, in pre-order.
        /// </summary>
        public List<TreeNode> GetAllNodes(TreeNodeCollection nodes)
        {
            // create return
            List<TreeNode> treeNodeList = new List<TreeNode>();

            // return
            return GetAllNodeList(treeNodeList, nodes);
        }

        /// <summary>
        /// Follows Parent links recursively; a root returns itself.
        /// </summary>
        public TreeNode GetTopNode(System.Windows.Forms.TreeNode node)
        {
            TreeNode parentNode = node.Parent;
            if (parentNode == null)
            {
                parentNode = node;
            }
            else
            {
                parentNode = GetTopNode(parentNode);
            }

            return parentNode;
        }

        // 再帰的に呼んで不定のツリーノードのを展開する。
        public void ExpandIndeterminateNode(TreeNodeCollection nodes)
        {
            // Expands only nodes that have children and are indeterminate, but descends into every
            // node with children. A checked or unchecked node can therefore still have
            // indeterminate descendants marked expanded.
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Nodes.Count > 0)
                    {
                        if (IsCheckBoxIndeterminate(node))
                        {
                            node.Expand();
                        }

                        ExpandIndeterminateNode(node.Nodes);
                    }
                }
            }
        }

        public void ExpandIndeterminateNode()
        {
            ExpandIndeterminateNode(this.Nodes);
        }

        // チェックボックスがクリックされたかどうかを返す。
        public bool HitTestCheckBox(Message m)
        {
            // lParam packs the point as two 16-bit halves, with x in the low half and y in the
            // high half, so 0x00140032 gives x 50 and y 20.
            TreeViewHitTestInfo info = this.HitTest(m.LParam.ToInt32() & 65535, m.LParam.ToInt32() >> 16);
            if (info.Node != null)
            {
                // True only when a node is under the point and the point lies on that node's state
                // image.
                return info.Location == TreeViewHitTestLocations.StateImage;
            }

            return false;
        }

        // ノードを追加する。
        // [説明]
        //  ノード名は、XPath 表記で TreeView に登録する。
        //  ノード名が、"AAA\BB\CCC" なら、
        //  階層は、"AAA/BB/CCC" となる。
        // [引数]
        //  name : ノード名
        // [戻り値]
        //  なし
        private void AddNode(string name, char splitKey)
        {
            TreeNode node;

            // Every segment except the last names an intermediate node. Each one is looked up by
            // Name among the current level's nodes and created with the parent image key if
            // missing, so shared prefixes reuse nodes. With a backslash as splitKey, adding
            // AAA\BB\CCC and then AAA\BB\DDD yields one AAA and one BB holding both CCC and DDD.
            string[] names = name.Split(splitKey);

            TreeNodeCollection nodes = this.Nodes;

            for (int i = 0; i < names.Length - 1; i++)
            {
                node = null;

                foreach (TreeNode tempNode in nodes)
                {
                    if (tempNode.Name == names[i])
                    {
                        node = tempNode;
                        break;
                    }
                }

                // ノードがなければ作る。
                if (node == null)
                {
                    node = new TreeNode();
                    node.Text = names[i];
                    node.Name = names[i];
                    // Image keys are read when a node is created, so InitImageList must run before
                    // SetNodes for them to apply. A node first made as a leaf keeps the child key
                    // if a later path reuses it as an intermediate.
                    node.ImageKey = this.parentImageName;
                    node.SelectedImageKey = this.parentImageName;

                    nodes.Add(node);
                }

                nodes = node.Nodes;
            }

            // 子ノードを作る。
            if (nodes != null)
            {
                // An empty last segment, as from AAA\BB\ or an empty name, adds no leaf. A leaf
                // whose Name already exists at that level is not added again, so repeated names
                // add nothing.
                if (string.IsNullOrEmpty(names[names.Length - 1]) == false)
                {
                    bool isNewLeaf = true;

                    foreach (TreeNode tempNode in nodes)
                    {
                        if (tempNode.Name == names[names.Length - 1])
                        {
                            isNewLeaf = false;
                            break;
                        }
                    }

                    if (isNewLeaf == true)
                    {
                        TreeNode childNode = new TreeNode();
                        childNode.Text = names[names.Length - 1];
                        childNode.Name = names[names.Length - 1];
                        childNode.ImageKey = this.childImageName;
                        childNode.SelectedImageKey = this.childImageName;

                        nodes.Add(childNode);
                    }
                }
            }
        }

        // チェックがない(子)ノード名を取得する。
        // [引数]
        //  なし
        // [戻り値]
        //  チェックがない(子)ノード名。
        public System.Collections.Specialized.StringCollection GetUnCheckedChildNames()
        {
            System.Collections.Specialized.StringCollection names = null;

            names = new System.Collections.Specialized.StringCollection();

            GetUnCheckedChildNames(this.Nodes, ref names);

            return names;
        }

        /// <summary>
        /// Collects the Name of every leaf whose box is unchecked. Nodes with children are only
        /// descended into, and leaves that are indeterminate or have no box are left out. The same
        /// Name is added more than once if it appears under different branches.
        /// </summary>
        private void GetUnCheckedChildNames(TreeNodeCollection nodes, ref System.Collections.Specialized.StringCollection names)
        {
            if (nodes != null && nodes.Count > 0)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Nodes != null && node.Nodes.Count > 0)
                    {
                        GetUnCheckedChildNames(node.Nodes, ref names);
                    }
                    else
                    {
                        if (this.IsCheckBoxUnchecked(node) == true)
                        {
                            names.Add(node.Name);
                        }
                    }
                }
            }
        }

        // 指定したノード名のどれかのチェックが付いているかどうかを返す。
        public bool IsCheckedForTargetChildNames(StringCollection names)
        {
            return IsCheckedForTargetChildNames(Nodes, names);
        }

        // 指定したノード名のどれかのチェックが付いているかどうかを返す。
        private bool IsCheckedForTargetChildNames(TreeNodeCollection nodes, StringCollection names)
        {
            // Considers leaves only and returns true at the first checked leaf whose Name is in
            // names, so a checked intermediate node never matches by itself. An empty tree gives
            // false.
            if (nodes != null && nodes.Count > 0)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Nodes != null && node.Nodes.Count > 0)
                    {
                        if (IsCheckedForTargetChildNames(node.Nodes, names))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (IsCheckBoxChecked(node) && names.Contains(node.Name))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        // ＋ボタンがクリックされた時の処理
        private void ExpandAllButton_Click(object sender, EventArgs e)
        {
            this.ExpandAll();
        }

        // －ボタンがクリックされた時の処理
        private void CollapseAllButton_Click(object sender, EventArgs e)
        {
            this.CollapseAll();
        }

        // すべて選択ボタンが選択された時の処理
        private void CheckAllButton_Click(object sender, EventArgs e)
        {
            // UpdateCheckBoxOfAll(true) leaves nodes without a box untouched, and the event fires
            // only after every node has been updated.
            this.UpdateCheckBoxOfAll(true);
            this.raise_CheckAllButtonClick(this, e);
        }

        // すべて解除ボタンがクリックされた時の処理
        private void UncheckAllButton_Click(object sender, EventArgs e)
        {
            // Mirrors the check-all handler: boxed nodes are unchecked first, then the event is
            // raised.
            this.UpdateCheckBoxOfAll(false);
            this.raise_UnCheckAllButtonClick(this, e);
        }

        public void InitImageList(string parentImageKey, string childImageKey)
        {
            // Only stores the keys; nodes already in the tree keep the keys they were created
            // with.
            this.parentImageName = parentImageKey;
            this.childImageName = childImageKey;
        }

        public void SetNodes(StringCollection names, char splitKey)
        {
            // A null collection does nothing. Names are added in order through AddNode, so a later
            // name can extend a path created by an earlier one.
            if (names != null)
            {
                foreach (String name in names)
                {
                    this.AddNode(name, splitKey);
                }
            }
        }

        // 指定したノード名のノードを返す。
        public TreeNode GetNode(string name, char splitKey)
        {
            // An empty tree or an empty name returns null at once.
            if (this.Nodes.Count <= 0)
            {
                return null;
            }

            if (string.IsNullOrEmpty(name) == true)
            {
                return null;
            }

            TreeNode node;

            // Walks the same path format as AddNode, matching Name at each level and returning
            // null as soon as a segment is missing. A trailing empty segment returns the last
            // intermediate node, so AAA\BB\ finds BB, while AAA\BB\CCC must find CCC under BB.
            string[] names = name.Split(splitKey);

            TreeNode findTreeNode = null;

            TreeNodeCollection nodes = this.Nodes;

            for (int i = 0; i < names.Length - 1; i ++)
            {
                node = null;

                foreach (TreeNode tempNode in nodes)
                {
                    if (tempNode.Name == names[i])
                    {
                        node = tempNode;
                        break;
                    }
                }

                if (node == null)
                {
                    return null;
                }

                findTreeNode = node;
                nodes = node.Nodes;
            }

            if (string.IsNullOrEmpty(names[names.Length - 1]) == false)
            {
                foreach (TreeNode tempNode in nodes)
                {
                    if (tempNode.Name == names[names.Length - 1])
                    {
                        return tempNode;
                    }
                }

                return null;
            }
            else
            {
                return findTreeNode;
            }
        }

        /// <summary>
        /// Raises CheckBoxClick with this view as sender; an override that skips the base call
        /// suppresses the event.
        /// </summary>
        protected virtual void OnCheckBoxClick(System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            this.raise_CheckBoxClick(this, e);
        }

        // ノードのマウスのクリックイベント
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);

            if (e.Button == MouseButtons.Left)
            {
                TreeViewHitTestInfo info = this.HitTest(e.Location);

                // The hit test at the click point must land on the same node and on its state
                // image; clicks elsewhere on the node do not toggle anything.
                if (e.Node == info.Node && info.Location == TreeViewHitTestLocations.StateImage)
                {
                    // Nodes without a box ignore clicks. The order of the steps below matters:
                    // descendants take the new state first, then ancestors are recomputed from the
                    // clicked node and its siblings, and only then is CheckBoxClick raised, so
                    // handlers see a consistent tree.
                    if (this.IsCheckBoxNone(e.Node) == false)
                    {
                        // A checked box becomes unchecked; an unchecked or indeterminate box
                        // becomes checked.
                        this.SetCheckBox(e.Node, !this.IsCheckBoxChecked(e.Node));

                        // 全ての子ノードの状態を、このノードで決まったものにする
                        UpdateCheckBoxOfChildNode(e.Node);

                        // 全ての親ノードの状態を、このノードで決まったものたちにする
                        UpdateCheckBoxOfParentNode(e.Node);

                        // サブクラスのための通知
                        OnCheckBoxClick(e);
                    }
                }
            }
        }

        // ウィンドウプロシージャ
        protected override void WndProc(ref Message m)
        {
            // Message 515 over a state image is answered with a zero result and never reaches the
            // base TreeView; every other message passes through unchanged.
            if (m.Msg == 515 && this.HitTestCheckBox(m) == true) // チェックボックス
            {
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        // ウィンドウハンドル作成時に生成
        protected override void OnHandleCreated(EventArgs e)
        {
            // Adds nothing to the base behaviour.
            base.OnHandleCreated(e);
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);

            // Only a full-bounds scale adjusts row height and indent. The stored double is
            // multiplied, so 16 at factor 1.25 becomes 20, and the rounded value is then pushed to
            // the base control.
            if (specified == BoundsSpecified.All)
            {
                this.itemHeight *= factor.Height;
                base.ItemHeight = this.ItemHeight;

                var indent = (float)this.Indent;
                // Indent is scaled by the height factor and rounded half to even, so 19 at factor
                // 1.5 gives 28.5 and then 28.
                this.Indent = (int)global::System.Math.Round((double)factor.Height * indent);
            }
        }
    }
}
