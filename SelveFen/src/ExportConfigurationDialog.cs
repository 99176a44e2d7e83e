/*
 * Collects export options from the user: whole model or current view only, whether linked files
 * are embedded, a tree of model categories with check boxes, and hidden debug values. Callers fill
 * the tree with SetCategories first, can then restore saved checks through the ExportCategories
 * setter (it only matches nodes that already exist), and after the dialog closes read
 * ExportCategories back as a tag-to-checked map. Each node's key and Tag hold the same tag string,
 * either the built-in category enum name or "(name)", and a subcategory's tag is its parent's tag,
 * a backslash, then its own part. Checks the user clicks spread down to children and up to
 * parents, but checks set from code do not spread. The debug values are copied into a drop-down
 * debug dialog and copied back when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace SelveFen
{
	/// <summary>
	/// エクスポート設定用ダイアログ
	/// </summary>
	public class ExportConfigurationDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Backing field for Debug; the setter also shows or hides debugButton.
		/// </summary>
		private bool debug = false;
		/// <summary>
		/// Plain fields that are copied into the debug drop-down when it opens and overwritten from
		/// it when it closes.
		/// </summary>
		public uint DebugSaveVersion;
		public bool DebugWarningLog;
		public bool DebugMustExportSolids;
		public bool DebugExportAllFamilies;

		/// <summary>
		/// デバッグモードの設定
		/// </summary>
		public bool Debug
		{
			get
			{
				return debug;
			}
			set
			{
				debug = value;
				debugButton.Visible = value;
			}
		}

		/// <summary>
		/// 全モデル出力かどうかの設定
		/// </summary>
		public bool IsSaveModel
		{
			get
			{
				return allModelRadioButton.Checked;
			}
			set
			{
				allModelRadioButton.Checked = value;
				// Both buttons are set so the pair stays consistent before the form is shown; each
				// change raises RadioButton_CheckedChanged.
				currentViewportRadioButton.Checked = !value;
			}
		}

		/// <summary>
		/// 参照ファイル埋め込みのデフォルト有効化
		/// </summary>
		public bool IsSaveLink
		{
			get{return saveLinkCheckBox.Checked;}
			set{saveLinkCheckBox.Checked = value;}
		}

		/// <summary>
		/// 出力カテゴリのチェック
		/// </summary>
		public Dictionary<string, bool> ExportCategories{
			get{
				// Walks each root recursively through AddCategoryCheck, so a root tagged "(Foo)"
				// with one subcategory yields two keys, "(Foo)" and "(Foo)\(Bar)".
				Dictionary<string, bool> dic = new Dictionary<string, bool>();
				foreach(TreeNode node in categoryTreeView.Nodes){
					AddCategoryCheck(dic, node);
				}
				return dic;
			}
			set{
				foreach(string key in value.Keys){
					// Searches the whole tree by node key, which SetCategories set equal to the
					// tag; keys with no match or several matches are ignored.
					TreeNode[] nodes = categoryTreeView.Nodes.Find(key, true);
					if(nodes != null && nodes.Length == 1){
						// StarlingLineからコンバートした時に正確に出力されない事があるので、その対策
						bool check = value[key];
						// The parent's state is whatever it holds at this point in the loop, so it
						// depends on whether the parent's key was applied earlier.
						if(nodes[0].Parent != null && !nodes[0].Parent.Checked)
							check = false;
						nodes[0].Checked = check;
						
						// Setting Checked from code does not spread through AfterCheck, so
						// clearing descendants is done explicitly here.
						if(!check)
							SetChildNodeCheck(nodes[0], false);
					}
				}
			}
		}

		/// <summary>
		/// エクスポートカテゴリを設定する
		/// </summary>
		/// <param name="documents"></param>
		public void SetCategories(List<Document> documents)
		{
			// Nodes are merged across documents: a tag already in the tree reuses its node, so a
			// category shared by several documents appears once.
			foreach(Document document in documents){
				foreach(Category category in document.Settings.Categories){
					// モデルカテゴリ以外はここで除外
					if(category.CategoryType != CategoryType.Model)
						continue;
					
					// 組込みカテゴリの場合
					string tag;
					// Built-in categories have negative ids and are tagged with the enum name;
					// other categories are tagged "(name)".
					if(0 > category.Id.IntegerValue){
						BuiltInCategory builtInCategory = (BuiltInCategory)category.Id.IntegerValue;
						
						// 除外リストにあるカテゴリの場合はここで除外
						if(!EnabledCategory(builtInCategory))
							continue;
						
						tag = builtInCategory.ToString();
					}else{
						tag = "(" + category.Name + ")";
					}
					
					// カテゴリノードを登録する
					TreeNode categoryNode;
				    // Only root nodes are searched here; new nodes start checked.
				    TreeNode[] nodes = categoryTreeView.Nodes.Find(tag, false);
					if(nodes != null && 0 < nodes.Length){
						categoryNode = nodes[0];
					}else{
						categoryNode = categoryTreeView.Nodes.Add(tag, category.Name);
						categoryNode.Tag = tag;
						categoryNode.Checked = true;
					}
					
					foreach(Category subCategory in category.SubCategories){
						// サブカテゴリの通常は0であるが1の場合があり、Exportされないので単にスキップする
						if(subCategory == null || subCategory.Parent == null)
							continue;
						
						// カテゴリノードを登録する
						string subTag = tag + "\\";
						// Example: parent tag "(Foo)" and a non-built-in subcategory "Bar" give
						// the tag "(Foo)\(Bar)".
						if(0 > subCategory.Id.IntegerValue){
							BuiltInCategory builtInCategory = (BuiltInCategory)subCategory.Id.IntegerValue;
							subTag += builtInCategory.ToString();
						}else{
							subTag += "(" + subCategory.Name + ")";
						}
						TreeNode subCategoryNode;
					    TreeNode[] subNodes = categoryNode.Nodes.Find(subTag, false);
						if(subNodes != null && 0 < subNodes.Length){
							subCategoryNode = subNodes[0];
						}else{
							subCategoryNode = categoryNode.Nodes.Add(subTag, subCategory.Name);
							subCategoryNode.Tag = subTag;
							subCategoryNode.Checked = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// 除外カテゴリかどうかを判定する
		/// </summary>
		/// <param name="builtInCategory"></param>
		/// <returns></returns>
		private bool EnabledCategory(BuiltInCategory builtInCategory)
		{
			// Piping systems and duct systems are left out of the tree; every other built-in
			// category is allowed.
			switch(builtInCategory){
				// 配管系統
				case BuiltInCategory.OST_PipingSystem:
				// ダクト系統
				case BuiltInCategory.OST_DuctSystem:
					return false;
				default:
					break;
			}
			return true;
		}
		
		/// <summary>
		/// チェック状態にするカテゴリかどうかを判定する
		/// </summary>
		/// <param name="builtInCategory"></param>
		/// <returns></returns>
		private bool CheckedCategory(BuiltInCategory builtInCategory)
		{
			return true;
		}

		/// <summary>
		/// ノードのチェック状態を辞書に追加する
		/// </summary>
		/// <param name="dic"></param>
		/// <param name="node"></param>
		private void AddCategoryCheck(Dictionary<string, bool> dic, TreeNode node)
		{
			// A node without a string Tag is skipped together with its whole subtree.
			string tag = node.Tag as string;
			if(tag != null){
				dic[tag] = node.Checked;
				foreach(TreeNode childNode in node.Nodes){
					AddCategoryCheck(dic, childNode);
				}
			}
		}

		/// <summary>
		/// チェックを子ノードに伝播させる
		/// </summary>
		/// <param name="node"></param>
		/// <param name="are_checked"></param>
		private void SetChildNodeCheck(TreeNode node, bool are_checked)
		{
			// Visits every descendant; each assignment raises AfterCheck with an Unknown action,
			// so no further spreading happens.
			foreach(TreeNode childNode in node.Nodes){
				childNode.Checked = are_checked;
				SetChildNodeCheck(childNode, are_checked);
			}
		}

		/// <summary>
		/// チェックを親ノードに伝播させる
		/// </summary>
		/// <param name="node"></param>
		private void SetParentNodeCheck(TreeNode node)
		{
			if(node.Parent != null){
				// The parent becomes checked if any of its children is checked and unchecked when
				// none are, and the same test then repeats upward; unchecking the last checked
				// child clears the parent and re-evaluates the grandparent.
				bool are_checked = false;
				foreach(TreeNode childNode in node.Parent.Nodes){
					if(childNode.Checked){
						are_checked = true;
						break;
					}
				}
				node.Parent.Checked = are_checked;
				SetParentNodeCheck(node.Parent);
			}
		}



		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="activeView">出力対象の図面ビュー</param>
		public ExportConfigurationDialog(Autodesk.Revit.DB.View activeView)
		{
			InitializeComponent();
			LanguageText.SetupDefaultFont(this);

			try{
				// Two 16x16 state images from the embedded resources; with CheckBoxes on, the tree
				// uses state image 0 for unchecked and 1 for checked.
				System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("SelveFen.Resource",
																										this.GetType().Assembly);
				ImageList imageList = new ImageList();
				System.Drawing.Bitmap  bitmap0 = resourceManager.GetObject("CheckOff2") as System.Drawing.Bitmap;
				if(bitmap0 != null){
					imageList.Images.Add(bitmap0);
				}
				System.Drawing.Bitmap  bitmap1 = resourceManager.GetObject("CheckOn2") as System.Drawing.Bitmap;
				imageList.ImageSize = new System.Drawing.Size(16, 16);
				if(bitmap1 != null){
					imageList.Images.Add(bitmap1);
				}
				categoryTreeView.StateImageList = imageList;
			}catch(Exception){
			}

			// Nodes are kept in alphabetical order of their text as they are added.
			categoryTreeView.Sorted = true;
			// With no view the label keeps the text set in the designer.
			if(activeView == null)
				return;
			viewportNameLabel.Text = activeView.Name;
		}

		/// <summary>
		/// 使用されているすべてのリソースに対し、後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Designer components are released only on an explicit dispose, and the base form
				// is always disposed.
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportConfigurationDialog));
            this.viewportNameLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.allModelRadioButton = new System.Windows.Forms.RadioButton();
            this.currentViewportRadioButton = new System.Windows.Forms.RadioButton();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.categoryGroupBox = new System.Windows.Forms.GroupBox();
            this.categoryTreeView = new System.Windows.Forms.TreeView();
            this.deselectionAllButton = new System.Windows.Forms.Button();
            this.selectionAllButton = new System.Windows.Forms.Button();
            this.saveLinkCheckBox = new System.Windows.Forms.CheckBox();
            this.debugButton = new SelveFen.FlatButton();
            this.categoryGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // viewportNameLabel
            // 
            resources.ApplyResources(this.viewportNameLabel, "viewportNameLabel");
            this.viewportNameLabel.Name = "viewportNameLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // allModelRadioButton
            // 
            resources.ApplyResources(this.allModelRadioButton, "allModelRadioButton");
            this.allModelRadioButton.Name = "allModelRadioButton";
            this.allModelRadioButton.TabStop = true;
            this.allModelRadioButton.UseVisualStyleBackColor = true;
            this.allModelRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // currentViewportRadioButton
            // 
            resources.ApplyResources(this.currentViewportRadioButton, "currentViewportRadioButton");
            this.currentViewportRadioButton.Checked = true;
            this.currentViewportRadioButton.Name = "currentViewportRadioButton";
            this.currentViewportRadioButton.TabStop = true;
            this.currentViewportRadioButton.UseVisualStyleBackColor = true;
            this.currentViewportRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // categoryGroupBox
            // 
            resources.ApplyResources(this.categoryGroupBox, "categoryGroupBox");
            this.categoryGroupBox.Controls.Add(this.categoryTreeView);
            this.categoryGroupBox.Controls.Add(this.deselectionAllButton);
            this.categoryGroupBox.Controls.Add(this.selectionAllButton);
            this.categoryGroupBox.Name = "categoryGroupBox";
            this.categoryGroupBox.TabStop = false;
            // 
            // categoryTreeView
            // 
            resources.ApplyResources(this.categoryTreeView, "categoryTreeView");
            this.categoryTreeView.CheckBoxes = true;
            this.categoryTreeView.Name = "categoryTreeView";
            this.categoryTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.CategoryTreeView_AfterCheck);
            // 
            // deselectionAllButton
            // 
            resources.ApplyResources(this.deselectionAllButton, "deselectionAllButton");
            this.deselectionAllButton.Name = "deselectionAllButton";
            this.deselectionAllButton.UseVisualStyleBackColor = true;
            this.deselectionAllButton.Click += new System.EventHandler(this.DeselectionAllButton_Click);
            // 
            // selectionAllButton
            // 
            resources.ApplyResources(this.selectionAllButton, "selectionAllButton");
            this.selectionAllButton.Name = "selectionAllButton";
            this.selectionAllButton.UseVisualStyleBackColor = true;
            this.selectionAllButton.Click += new System.EventHandler(this.SelectionAllButton_Click);
            // 
            // saveLinkCheckBox
            // 
            resources.ApplyResources(this.saveLinkCheckBox, "saveLinkCheckBox");
            this.saveLinkCheckBox.Name = "saveLinkCheckBox";
            this.saveLinkCheckBox.UseVisualStyleBackColor = true;
            // 
            // debugButton
            // 
            resources.ApplyResources(this.debugButton, "debugButton");
            this.debugButton.DropDownButton = true;
            this.debugButton.FlatStyle = false;
            this.debugButton.Name = "debugButton";
            this.debugButton.TextHorizontalAlignment = SelveFen.FlatButton.TextAlignment.Center;
            this.debugButton.ButtonClick += new System.EventHandler(this.DebugButton_ButtonClick);
            // 
            // ExportConfigurationDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.saveLinkCheckBox);
            this.Controls.Add(this.debugButton);
            this.Controls.Add(this.categoryGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.viewportNameLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.allModelRadioButton);
            this.Controls.Add(this.currentViewportRadioButton);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportConfigurationDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ExportConfigurationDialog_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExportConfigurationDialog_KeyDown);
            this.categoryGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		private System.Windows.Forms.Label viewportNameLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton allModelRadioButton;
		private System.Windows.Forms.RadioButton currentViewportRadioButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.GroupBox categoryGroupBox;
		private System.Windows.Forms.Button deselectionAllButton;
		private System.Windows.Forms.Button selectionAllButton;
		private System.Windows.Forms.TreeView categoryTreeView;
		private FlatButton debugButton;
		private System.Windows.Forms.CheckBox saveLinkCheckBox;
		private System.ComponentModel.Container components = null;

		#endregion
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// The category tree only applies to whole-model export, and the view name only applies
			// to current-view export.
			categoryGroupBox.Enabled = allModelRadioButton.Checked;
			label1.Enabled = currentViewportRadioButton.Checked;
			viewportNameLabel.Enabled = currentViewportRadioButton.Checked;
		}

		private void CategoryTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// コードからのチェック変更では伝播させない
			if(e.Action == TreeViewAction.Unknown)
				return;
			
			// 子要素
			SetChildNodeCheck(e.Node, e.Node.Checked);
			SetParentNodeCheck(e.Node);
		}

		private void SelectionAllButton_Click(object sender, EventArgs e)
		{
			// Root checks set from code do not spread, so every subtree is set explicitly.
			foreach(TreeNode node in categoryTreeView.Nodes){
				node.Checked = true;
				SetChildNodeCheck(node, true);
				
			}
		}

		private void DeselectionAllButton_Click(object sender, EventArgs e)
		{
			// As with select all, each subtree is cleared explicitly because code-set checks do
			// not spread.
			foreach(TreeNode node in categoryTreeView.Nodes){
				node.Checked = false;
				SetChildNodeCheck(node, false);
			}
		}

		private void ExportConfigurationDialog_Load(object sender, EventArgs e)
		{
			// Applies the enabled states once for the initial radio selection, which may not raise
			// a change event.
			RadioButton_CheckedChanged(this, null);
		}

		private void ExportConfigurationDialog_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+Shift+Alt+D toggles the hidden debug button.
			if(e.Control == true && e.Shift == true && e.Alt == true && e.KeyCode == Keys.D){
				Debug = !Debug;
			}
		}

		private void DebugButton_ButtonClick(object sender, EventArgs e)
		{
			ExportConfigurationDebugDialog debugDialog = new ExportConfigurationDebugDialog();
			debugDialog.DebugSaveVersion = DebugSaveVersion;
			debugDialog.DebugWarningLog = DebugWarningLog;
			debugDialog.DebugMustExportSolids = DebugMustExportSolids;
			debugDialog.DebugExportAllFamilies = DebugExportAllFamilies;
			
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
            System.Drawing.Size size = debugDialog.Size;
            System.Drawing.Rectangle rect2 = debugButton.Bounds;
            // Places the debug dialog as a drop-down under the debug button, converting the button
            // bounds to screen coordinates first.
            rect = ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect2), size);
            debugDialog.Bounds = rect;
            debugDialog.Closed += DropDown_Closed;
			// Shown modeless and owned by this form; the edited values come back in
			// DropDown_Closed.
			debugDialog.Show(this);
		}

		void DropDown_Closed(object sender, EventArgs e)
		{
			// Only an ExportConfigurationDebugDialog sender is copied back; closing always
			// overwrites the four debug fields.
			ExportConfigurationDebugDialog debugDialog = sender as ExportConfigurationDebugDialog;
			if(debugDialog != null){
				DebugSaveVersion = debugDialog.DebugSaveVersion;
				DebugWarningLog = debugDialog.DebugWarningLog;
				DebugMustExportSolids = debugDialog.DebugMustExportSolids;
				DebugExportAllFamilies = debugDialog.DebugExportAllFamilies;
			}
		}
	}
}
