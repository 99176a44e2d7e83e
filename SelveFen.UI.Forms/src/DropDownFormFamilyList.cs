/*
 * Shows Revit families in a drop-down tool window, grouped under category bars in a
 * GroupingDataGridView, with an optional "all categories" checkbox in a bottom panel. The caller
 * fills the list with SetDropDownItems, places the window with CalcBounds and shows it. Hovering
 * highlights a row, and a left press followed by a release on a family row closes the form. Enter
 * closes with the highlighted row, while Escape or losing focus closes with none. OnClosed passes
 * the chosen family, if any, to the Selected handler at most once, and Prev/Next walk the family
 * rows for stepping through the list from outside.
 */
using SelveFen.Forms;

namespace SelveFen.UI.Forms
{
    /// <summary>
    /// ドロップダウンフォームで使用するファミリのリストボックス
    /// </summary>
    public partial class DropDownFormFamilyList : System.Windows.Forms.Form   {
        #region フィールド

        /// <summary>
        /// 終了済み
        /// </summary>
        private bool closed = false;

        /// <summary>
        /// 選択インデックス
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// スケールファクタ
        /// </summary>
        private System.Drawing.SizeF scaleFactor = new System.Drawing.SizeF(1.0f, 1.0f);

        /// <summary>
        /// ファミリの辞書
        /// </summary>
        private System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Family> items;

        /// <summary>
        /// カテゴリフィルタ
        /// </summary>
        private System.Collections.Generic.List<int> categoryFilter;

        /// <summary>
        /// ドキュメント
        /// </summary>
        private Autodesk.Revit.DB.Document document;

        /// <summary>
        /// イベントハンドラ
        /// </summary>        
        private SelveFen.UI.Forms.DropDownFormFamilyListSelectedEventHandler eventHandler = null;

        // 表示済み
        private bool showed = false;

        /// <summary>
        /// コンポーネント
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region コンストラクタ
        /// <summary>
        ///  すべてのカテゴリ
        /// </summary>
        private bool enabledAllCategoryCheck = false;
        #region DropDownFormFamilyList(enabled)

        /// <summary>
        /// コンストラクタ
        /// </summary> 
        public DropDownFormFamilyList(bool enabledAllCategoryCheck)
        {
            // If any setup step throws, the half-built form is disposed before the exception is
            // rethrown, so the caller never gets a form that leaks its window handle.
            try
            {
                this.InitializeComponent();

                // デフォルトの言語のフォントを設定
                LanguageText.SetupDefaultFont(this);

                this.enabledAllCategoryCheck = enabledAllCategoryCheck;
                // scaleFactor is only filled in by ScaleControl. If no scaling has run yet it is
                // 1 and the minimum becomes 22. With a factor of 1.5 the checkbox panel keeps at
                // least 33 pixels (1.5 × 22).
                this.splitContainer1.Panel2MinSize = (int)DotCAD.Math.Calc.Round(this.scaleFactor.Height * 22.0, 0);
                this.splitContainer1.SplitterDistance = this.splitContainer1.Height;
                // With the checkbox disabled the whole bottom panel is hidden, and the public
                // SetDropDownItems can then never ask for all categories.
                if (!enabledAllCategoryCheck)
                {
                    this.splitContainer1.Panel2Collapsed = true;
                }
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion
        #endregion

        #region メソッド

        #region Dispose(dispoaing)

        /// <summary>
        /// 使用されているアンマネージドリソースをすべてクリーンアップし、オプションでマネージドリソースを解放します。
        /// </summary>  
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose. The finally makes sure the base
            // form is still disposed if the container's Dispose throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region コンポーネント デザイナで生成されたコード

        #region InitializeComponent()

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormFamilyList));
            this.dataGridView = new GroupingDataGridView();
            this.columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.allCategoryCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ColumnHeadersVisible = false;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnName});
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.EnabledChildItemIndent = true;
            this.dataGridView.GroupKeyOrder = null;
            this.dataGridView.GroupNamesOfKey = null;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
            this.dataGridView.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseMove);
            this.dataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseUp);
            // 
            // columnName
            // 
            this.columnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.columnName, "columnName");
            this.columnName.Name = "columnName";
            this.columnName.ReadOnly = true;
            this.columnName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.columnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.allCategoryCheckBox);
            // 
            // allCategoryCheckBox
            // 
            resources.ApplyResources(this.allCategoryCheckBox, "allCategoryCheckBox");
            this.allCategoryCheckBox.Name = "allCategoryCheckBox";
            this.allCategoryCheckBox.UseVisualStyleBackColor = true;
            this.allCategoryCheckBox.CheckedChanged += new System.EventHandler(this.AllCategoryCheckBox_CheckedChanged);
            // 
            // DropDownFormFamilyList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DropDownFormFamilyList";
            this.ShowInTaskbar = false;
            this.Deactivate += new System.EventHandler(this.DropDownFormListView_Deactivate);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Rows are either category group bars or family rows. The grid's row indexer holds the
        /// Family object for each family row, and every lookup in this class goes through that
        /// indexer rather than the cell text.
        /// </summary>
        private GroupingDataGridView dataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnName;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.CheckBox allCategoryCheckBox;
        #endregion

        #region プロパティ

        #region Selected

        /// <summary>
        /// 選択時のイベントハンドラ
        /// </summary>
        public SelveFen.UI.Forms.DropDownFormFamilyListSelectedEventHandler Selected
        {
            // The handler is invoked from OnClosed with this form and SelectedFamily, and only
            // when a row index was chosen.
            get { return this.eventHandler; }
            set { this.eventHandler = value; }
        }
        #endregion

        #region SelectedFamily

        /// <summary>
        /// 選択ファミリ
        /// </summary>        
        public Autodesk.Revit.DB.Family SelectedFamily
        {
            get
            {
                // selectedIndex counts all grid rows, group bars included. A value of -1 set by
                // Escape, deactivation or a cancelled click yields null, and a group-bar row also
                // yields null through the as-cast.
                if (this.selectedIndex >= 0 && this.selectedIndex < this.dataGridView.Rows.Count)
                {
                    return this.dataGridView[this.selectedIndex] as Autodesk.Revit.DB.Family;
                }
                return null;
            }
            set
            {
                // The selection is cleared first, so assigning null leaves no row highlighted.
                // This setter does not change selectedIndex, so it affects only the visible
                // highlight and the current cell.
                this.dataGridView.ClearSelection();
                if (value != null)
                {
                    foreach (System.Windows.Forms.DataGridViewRow item in this.dataGridView.Rows)
                    {
                        if (this.dataGridView.IsGroupBar(item.Index)) { continue; }
                        var family = this.dataGridView[item.Index] as Autodesk.Revit.DB.Family;
                        if (family == null) { continue; }

                        // Families are matched by element Id. The first matching row is selected
                        // and made current, which also scrolls it into view.
                        if (family.Id == value.Id)
                        {
                            item.Selected = true;
                            this.dataGridView.CurrentCell = item.Cells[0];
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region CategoryCheck

        /// <summary>
        /// すべてのカテゴリを表示するか        
        /// </summary>		
        public bool IsShowAllCategories
        {
            // Changing Checked raises CheckedChanged. Once the form has been shown, that rebuilds
            // the rows in the other mode.
            set { this.allCategoryCheckBox.Checked = value; }
            get { return (this.allCategoryCheckBox.Checked); }
        }
        #endregion
        #endregion

        #region SetDropDownItems(ファミリとカテゴリフィルタ、ドキュメント)

        /// <summary>
        /// ドロップダウンアイテムを設定
        /// </summary>        
        public Autodesk.Revit.DB.Family SetDropDownItems(
          System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Family> items,
          System.Collections.Generic.List<int> categoryFilter, Autodesk.Revit.DB.Document document)
        {
            // All categories are listed only when the form was built with the checkbox enabled and
            // the box is ticked. The return value is the first family row, or null, for the caller
            // to preselect.
            return SetDropDownItems(items, categoryFilter, document, (this.enabledAllCategoryCheck && this.IsShowAllCategories));
        }
        #endregion

        #region SetDropDownItems(ファミリ、カテゴリフィルタ、ドキュメント、すべてのカテゴリ)

        /// <summary>
        /// ドロップダウンアイテムを設定
        /// </summary>        
        private Autodesk.Revit.DB.Family SetDropDownItems(
          System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Family> items,
          System.Collections.Generic.List<int> categoryFilter, Autodesk.Revit.DB.Document document, bool isAllCategory)
        {
            // The arguments are stored so that toggling the checkbox can rebuild the list later
            // from the same data.
            this.dataGridView.Rows.Clear();

            this.items = items;
            this.categoryFilter = categoryFilter;
            this.document = document;

            // グループキー、グループ名を登録
            var key2groupName = new System.Collections.Generic.Dictionary<string, string>();
            var groupKeyOrder = new System.Collections.Generic.List<string>();
            // Group keys are BuiltInCategory enum names. In all-category mode each document
            // category's integer Id is cast to the enum, and an Id with no enum member turns into
            // its digits as the key. Assigning through the indexer means a repeated key just
            // overwrites the display name.
            if (isAllCategory)
            {
                // すべてのカテゴリ
                var categories = document.Settings.Categories;

                foreach (Autodesk.Revit.DB.Category item in categories)
                {
                    var key = ((Autodesk.Revit.DB.BuiltInCategory)item.Id.IntegerValue).ToString();
                    key2groupName[key] = item.Name;
                    groupKeyOrder.Add(key);
                }
            }
            else
            {
                // The filter holds integer category Ids, and each one is cast to BuiltInCategory
                // here. A category the document returns null for gets no group, but its families
                // can still pass the row filter below.
                foreach (Autodesk.Revit.DB.BuiltInCategory item in categoryFilter)
                {
                    // 対象カテゴリ                    
                    var c = document.Settings.Categories[item];
                    if (c != null)
                    {
                        string key = item.ToString();
                        key2groupName[key] = c.Name;
                        groupKeyOrder.Add(key);
                    }
                }
            }
            this.dataGridView.GroupKeyOrder = groupKeyOrder;
            this.dataGridView.GroupNamesOfKey = key2groupName;

            // 行追加   
            foreach (int id in items.Keys)
            {
                // Rows follow the dictionary's enumeration order within their group, and each
                // row's group key is built the same way as the keys above so the grid can place
                // the row under its bar. A negative row index means the grid did not add the row,
                // so no name or family is attached.
                if (isAllCategory || categoryFilter.Contains(items[id].FamilyCategoryId.IntegerValue))
                {
                    int rowIndex = this.dataGridView.RowAdd(((Autodesk.Revit.DB.BuiltInCategory)(items[id].FamilyCategory.Id.IntegerValue)).ToString());
                    if (rowIndex >= 0)
                    {
                        this.dataGridView.Rows[rowIndex].Cells[0].Value = items[id].Name;
                        this.dataGridView[rowIndex] = items[id];
                    }
                }
            }

            // 初期選択アイテムを返す
            Autodesk.Revit.DB.Family initialFamily = null;
            // Takes the first non-bar row that holds a Family, or null when the list is empty or
            // has only bars.
            foreach (System.Windows.Forms.DataGridViewRow item in this.dataGridView.Rows)
            {
                if (this.dataGridView.IsGroupBar(item.Index)) { continue; }
                initialFamily = this.dataGridView[item.Index] as Autodesk.Revit.DB.Family;
                if (initialFamily == null) { continue; }

                break;
            }
            return initialFamily;
        }
        #endregion

        #region GetPrevFamily(family)

        /// <summary>
        /// 前のファミリを取得
        /// </summary>        
        public Autodesk.Revit.DB.Family GetPrevFamily(Autodesk.Revit.DB.Family family)
        {
            // Walks rows top to bottom, keeping the last family seen, and stops at the first row
            // whose category Id and name match (Ids are not compared). For rows A, [bar], B, C,
            // the previous of C is B and the previous of A is null. If nothing matches, the last
            // family C is returned.
            if(family==null) return null;

            Autodesk.Revit.DB.Family retFamily = null;
            foreach (System.Windows.Forms.DataGridViewRow item in this.dataGridView.Rows)
            {
                if (this.dataGridView.IsGroupBar(item.Index)) { continue; }
                var f = this.dataGridView[item.Index] as Autodesk.Revit.DB.Family;
                if (f == null) { continue; }

                // 同じカテゴリ
                if (f.FamilyCategoryId.IntegerValue == family.FamilyCategoryId.IntegerValue
                 && f.Name == family.Name)
                {
                    break;
                }
                retFamily = f;
            }
            return retFamily;
        }
		#endregion

        #region GetNextFamily(family)		

		/// <summary>
		/// 次のファミリを取得
		/// </summary>        
		public Autodesk.Revit.DB.Family GetNextFamily(Autodesk.Revit.DB.Family family)
        {
            // With a null argument the first family row is returned. Otherwise the first family
            // row after the match is returned, skipping group bars. If the match is the last
            // family or nothing matches (by category Id and name), the result is null.
            Autodesk.Revit.DB.Family retFamily = null;

			bool isHit = false;
            foreach (System.Windows.Forms.DataGridViewRow item in this.dataGridView.Rows)
            {
				if (retFamily != null) { break; }
				if (this.dataGridView.IsGroupBar(item.Index)) { continue; }
                var f = this.dataGridView[item.Index] as Autodesk.Revit.DB.Family;
                if (f == null) { continue; }
				
				if (family == null || isHit)
				{
					retFamily = f;
					break;
				}
				
                // 同じカテゴリ
                if (f.FamilyCategoryId.IntegerValue == family.FamilyCategoryId.IntegerValue
                    && f.Name == family.Name) {
					
					isHit = true;
				}
			}

			return retFamily;
		}
        #endregion

        #region CalcBounds(セルサイズ、下に開く)		

		/// <summary>
		/// 描画位置を調整する
		/// </summary>
		public void CalcBounds(System.Drawing.Rectangle cellBounds, bool dropup)
        {
            // Only the width is measured, from the widest cell text. The height is a fixed 300
            // scaled by Application.DefaultAutoScaleFactor.
            var preferredSize = new System.Drawing.Size();
            foreach (System.Windows.Forms.DataGridViewRow item in this.dataGridView.Rows)
            {
                var len = ControlPaint.MeasureTextItem((string)item.Cells[0].Value, this.dataGridView.Font);
                if (preferredSize.Width < len.Width)
                {
                    preferredSize.Width = len.Width;
                }
            }

            var border = System.Windows.Forms.SystemInformation.BorderSize;

            float widthScale = Application.DefaultAutoScaleFactor.Width;
            int maxWidth = (int)DotCAD.Math.Calc.Round(widthScale * 1000.0, 0);

            float heightScale = Application.DefaultAutoScaleFactor.Height;
            int height = (int)DotCAD.Math.Calc.Round(heightScale * 300.0, 0);

            // Worked example: text 180 plus two 1-pixel borders gives 182, and a 17-pixel
            // scrollbar makes 199. A 250-pixel cell then raises it to 250. The cap is 1000 times
            // the width scale, so 1500 at a scale of 1.5.
            int borderInner = (border.Width * 2);
            preferredSize.Width = preferredSize.Width + borderInner;
            preferredSize.Height = height;
            preferredSize.Width += System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
            if (preferredSize.Width < cellBounds.Width)
            {
                preferredSize.Width = cellBounds.Width;
            }
            // 最大サイズ
            if (preferredSize.Width > maxWidth)
            {
                preferredSize.Width = maxWidth;
            }
            // The dropup flag picks which ControlPaint helper turns the cell rectangle and
            // preferred size into the form's Bounds.
            if (dropup)
            {
                // 上に開く
                this.Bounds = ControlPaint.GetDropUpBounds(cellBounds, preferredSize);
            }
            else
            {
                // 下に開く
                this.Bounds = ControlPaint.GetDropDownBounds(cellBounds, preferredSize);
            }
        }
        #endregion

        #region CalcBounds(セルサイズ)

        /// <summary>
        /// 描画位置を調整する
        /// </summary>
        public void CalcBounds(System.Drawing.Rectangle cellBounds)
        {
            CalcBounds(cellBounds, false);
        }
        #endregion

        #region ProcessDialogKey(キー)

        /// <summary>
        /// キー入力を処理する
        /// </summary>        
        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Enter takes the last selected non-bar row, because the loop does not break. With
            // nothing selected the index is -1, so the form closes and OnClosed fires no handler.
            // Returning true marks the key as handled.
            if (keyData == System.Windows.Forms.Keys.Enter)
            {
                int index = -1;
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    if (this.dataGridView.IsGroupBar(i)) { continue; }
                    if (this.dataGridView.Rows[i].Selected)
                    {
                        index = i;
                    }
                }
                this.selectedIndex = index;
                this.Close();
                return true;
            }
            else if (keyData == System.Windows.Forms.Keys.Escape)
            {
                // Escape closes as a cancel, so OnClosed skips the handler.
                this.selectedIndex = -1;
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        #endregion

        #region OnShown(コンテキスト)

        /// <summary>
        /// 表示完了時
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // Checkbox changes before the first show, such as setting IsShowAllCategories before
            // any items are supplied, must not rebuild rows from unset data.
            this.showed = true;
        }

        #endregion

        #region OnClosed(コンテキスト)       

        ///<summary>
        /// フォーム終了時
        /// </summary> 
        protected override void OnClosed(System.EventArgs e)
        {
            if (!this.closed)
            {
                // The closed flag limits the handler to one call per form instance. It runs before
                // base.OnClosed, so Closed event subscribers see the choice only after the handler
                // has run.
                this.closed = true;
                if (this.selectedIndex >= 0 && eventHandler != null)
                {
                    this.eventHandler(this, this.SelectedFamily);
                }
            }
            base.OnClosed(e);
        }
        #endregion

        #region ScaleControl(スケールファクタ、コントロール属性指定子)

        /// <summary>
        /// スケール変更時
        /// </summary> 
        protected override void ScaleControl(
            System.Drawing.SizeF factor, System.Windows.Forms.BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Keeps the factor of the most recent call, not a product of several calls. The
            // constructor reads it for the checkbox panel's minimum height.
            this.scaleFactor = factor;
        }
        #endregion

        #region DropDownFormListView_Deactivate(送信元、e)

        /// <summary>
        /// 非アクティブになった時
        /// </summary>        
        private void DropDownFormListView_Deactivate(object sender, System.EventArgs e)
        {
            // Clicking outside the drop-down deactivates it, and that is treated as a cancel.
            this.selectedIndex = -1;
            this.Close();

        }
        #endregion

        #region DataGridView_CellMouseDown(送信元、e)

        /// <summary>
        /// 選択
        /// </summary>        
        private void DataGridView_CellMouseDown(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            // A press on a group bar, or with a button other than left, leaves -1, so the
            // following release does not close the form.
            this.selectedIndex = -1;
            if (e.RowIndex >= 0 && e.RowIndex < this.dataGridView.RowCount)
            {
                if (this.dataGridView.IsGroupBar(e.RowIndex)) { return; }
                if ((e.Button & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left)
                {
                    int index = -1;
                    // The scan starts at the pressed row and keeps the last selected non-bar row
                    // at or below it. Because hovering has already selected the row under the
                    // cursor, this is normally the pressed row.
                    for (int i = e.RowIndex; i < this.dataGridView.RowCount; i++)
                    {
                        if (this.dataGridView.IsGroupBar(i)) { continue; }
                        if (this.dataGridView.Rows[i].Selected)
                        {
                            index = i;
                        }
                    }
                    this.dataGridView.Invalidate();
                    this.selectedIndex = index;
                }
            }
        }
        #endregion

        #region DataGridView_CellMouseMove(送信元、e)

        /// <summary>
        /// 選択(動作中)
        /// </summary>        
        private void DataGridView_CellMouseMove(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            // Every move resets selectedIndex and moves the single highlight to the hovered row,
            // so an index recorded by a press lasts only until the next move event.
            this.selectedIndex = -1;
            this.dataGridView.ClearSelection();
            if (e.RowIndex >= 0 && e.RowIndex < this.dataGridView.RowCount)
            {
                if (this.dataGridView.IsGroupBar(e.RowIndex)) { return; }
                this.dataGridView.Rows[e.RowIndex].Selected = true;
                this.dataGridView.CurrentCell = this.dataGridView.Rows[e.RowIndex].Cells[0];
            }
        }
        #endregion

        #region DataGridView_CellMouseUp(送信元、e)

        /// <summary>
        /// フォーム閉じる
        /// </summary>        
        private void DataGridView_CellMouseUp(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            // A release closes the form only if a left press recorded a row index. OnClosed then
            // reports that row.
            if ((e.Button & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left && this.selectedIndex >= 0)
            {
                this.Close();
            }
        }
        #endregion

        #region AllCategoryCheckBox_CheckedChanged(送信元、e)

        /// <summary>
        /// すべてのカテゴリチェックボックスが変更されたとき
        /// </summary>        
        private void AllCategoryCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // The list is rebuilt from the stored items, filter and document. This clears the
            // previous rows and highlight and discards the returned initial family.
            if (this.showed)
            {
                this.SetDropDownItems(this.items, this.categoryFilter, this.document,
                  (this.enabledAllCategoryCheck && this.IsShowAllCategories));
            }
        }
        #endregion
        #endregion

    }
}
