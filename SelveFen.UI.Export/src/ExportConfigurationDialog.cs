/*
 * A Windows Forms dialog that collects export options: whole model or current view, the link,
 * symbol and unjoin flags, a checkbox tree of categories, and a set of debug values. SetCategories
 * fills the tree from the category lists of Revit documents. ExportCategories reads and writes the
 * check states by node key. The tree's AfterCheck handler carries a user's click down to the
 * children and up to the ancestors. Reset reloads the category states from Settings.xml. The debug
 * values go to a drop-down debug dialog and come back when it closes; its button shows only while
 * the shared Application.Debug flag is on.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Xml;

using Autodesk.Revit.DB;

using DotCAD.Math;

using SelveFen;
using SelveFen.Forms;


namespace SelveFen.UI.Export
{
	/// <summary>
	/// 输出构造目录对话框
	/// </summary>
	public class ExportConfigurationDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Debug values are plain fields: DebugButton_ButtonClick copies them into the debug
		/// dialog, and DropDown_Closed copies them back when it closes.
		/// </summary>
		public uint DebugSaveVersion;
		public bool DebugWarningLog;
		public bool DebugMustExportSolids;
		public bool DebugExportAllFamilies;
		public bool DebugDisableOpeningCheckToBoard;
		public bool DebugNotIgnoreThinOpening;
		public bool DebugBreakElement;
		public int DebugBreakElementID;

		private Label viewportNameLabel;
		private Label label1;
		private RadioButton allModelRadioButton;
		private RadioButton currentViewportRadioButton;
		private Button cancelButton;
		private Button okButton;
		private GroupBox categoryGroupBox;
		private Button deselectionAllButton;
		private Button selectionAllButton;
		private System.Windows.Forms.TreeView categoryTreeView;
		private FlatButton debugButton;
		private CheckBox saveLinkCheckBox;
		private CheckBox unjoinCheckBox;
		private Button resetButton;
		private CheckBox exportSymbolCheckBox;

			/// <summary>
			/// Required designer variable.
			/// </summary>
		private IContainer components = null;

			/// <summary>
			/// 构建函数
			/// </summary>
		public ExportConfigurationDialog( Autodesk.Revit.DB.View activeView )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();


			SelveFen.LanguageText.SetupDefaultFont( this );


		    // 分类树形视图
			try
			{
				// The unchecked image is added before the checked one because a checkbox tree
				// shows the state image at index 0 for unchecked and index 1 for checked. Any
				// failure while loading these resources is swallowed, so the dialog still opens
				// with the default check boxes.
				ImageList imageList = new ImageList();

				ResourceManager resourceManager = new ResourceManager("SelveFen.UI.Export.Resource", GetType().Assembly);

                // 未选中
				#pragma warning disable IL2026, IL3000
				Bitmap checkOff = resourceManager.GetObject("CheckOff2") as Bitmap;
				#pragma warning restore IL2026, IL3000
				if( checkOff != null ) imageList.Images.Add( checkOff );

                // 选中
				#pragma warning disable IL2026, IL3000
				Bitmap checkOn = resourceManager.GetObject("CheckOn2") as Bitmap;
				#pragma warning restore IL2026, IL3000
				imageList.ImageSize = new Size( 16, 16 );
				if( checkOn != null ) imageList.Images.Add( checkOn );

				this.categoryTreeView.StateImageList = imageList;
			}
			catch( Exception )
			{
			}

			// With sorting on, root nodes and child nodes added later by SetCategories are listed
			// alphabetically by their display text.
			this.categoryTreeView.Sorted = true;

			// A null view leaves the label with its designer text.
			if( activeView != null )
			{
				this.viewportNameLabel.Text = activeView.Name;
			}
		
			// This goes through the property, not just the flag, so the debug button's visibility
			// matches the shared Application.Debug state when the dialog opens.
			Debug = Application.Debug;
		}


			/// <summary>
			/// 获取 或者 设置 是否打开调试模式
			/// </summary>
		public bool Debug
		{
			get { return Application.Debug; }
			set
			{
				// Application.Debug is static and shared, so toggling it here also changes it for
				// the rest of the application.
				Application.Debug = value;
				this.debugButton.Visible = value;
			}
		}







			/// <summary>
			/// 获取或设置是否保存项目模型
			/// </summary>
		public bool IsSaveModel
		{
			get { return this.allModelRadioButton.Checked; }
			set
			{
				// Both radios are written explicitly, and each change raises
				// RadioButton_CheckedChanged, which updates which controls are enabled.
				this.allModelRadioButton.Checked = value;
				this.currentViewportRadioButton.Checked = !value;
			}
		}

			/// <summary>
			/// 获取或设置是否取消框架合并
			/// </summary>
		public bool IsUnjoinFrame
		{
			get { return this.unjoinCheckBox.Checked; }
			set { this.unjoinCheckBox.Checked = value; }
		}

			/// <summary>
			/// 获取 或设置 链接模型也要输出
			/// </summary>
		public bool IsSaveLink
		{
			get { return this.saveLinkCheckBox.Checked; }
			set { this.saveLinkCheckBox.Checked = value; }
		}

			/// <summary>
			/// 获取 或设置 符号也要输出
			/// </summary>
		public bool IsSaveSymbol
		{
			get { return this.exportSymbolCheckBox.Checked; }
			set { this.exportSymbolCheckBox.Checked = value;}
		}

			/// <summary>
			/// 获取或设置指定分类是否输出
			/// </summary>
            /// <remarks>
            /// Key: 分类名称
            /// Value: 是否输出
            /// </remarks>
		public Dictionary<string,bool> ExportCategories
		{
			get
			{
				// Each call builds a new dictionary by walking every root node recursively, so
				// changing the returned dictionary does not change the tree.
				Dictionary<string,bool> ret = new Dictionary<string, bool>();

				foreach ( TreeNode node in this.categoryTreeView.Nodes )
				{
                    AddCategoryCheck(ret, node);
				}

				return ret;
			}
			set
			{
				// Keys that match no node, or more than one node (the search covers all levels),
				// are ignored. Nodes whose key is absent keep their current state. A child is
				// judged against its parent's state at the moment the child's key is reached, so
				// the outcome depends on the dictionary's order.
				foreach( string key in value.Keys )
				{
					TreeNode[] nodes = this.categoryTreeView.Nodes.Find( key, true );
                    if (nodes != null && nodes.Length == 1)
                    {
                        // 根据父子关系，确定需要选中的节点
                        bool check = value[key];

                        // 旧版本的界面无法判定父节点是否选中，但的确选择了父节点和子节点
                        // 直接保存输出时，旧版本的保存需要父节点和子节点都选中，子节点才会选中
                        // 当界面未选择父节点时，父节点也保存了子节点，导致旧版本的保存未选中这个子节点
                        // 这里做兼容，对于父节点未选中的，这里也不用选中子节点
                        if (nodes[0].Parent != null && !nodes[0].Parent.Checked)
                        {
                            check = false;
                        }
                        // A programmatic assignment raises AfterCheck with TreeViewAction.Unknown,
                        // which the handler ignores. Unchecking therefore has to clear the
                        // children here explicitly, and ancestors are not recomputed.
                        nodes[0].Checked = check;
                        if (!check)
                        {
                            // 不输出是，强制子节点不输出
                            SetChildNodeCheck(nodes[0], check);
                        }
                    }
				}
			}
		}

			/// <summary>
			/// 设置输出分类
			/// </summary>
		public void SetCategories( List<Document> documents )
		{
			// Nodes are found by key and reused, so a category present in several documents
			// appears only once. Only newly created nodes start checked; existing nodes keep their
			// state.
			foreach( Document document in documents )
			{
                CategoryNameMap categories = document.Settings.Categories;
                foreach ( Category category in categories )
				{
					string categoryName = null;

					// Only model and annotation categories are listed. A negative id is a built-in
					// category keyed by its enum name (for example "OST_Walls"). Any other
					// category is keyed by its name in parentheses, so a category "Foo" becomes
					// "(Foo)". The display text is always category.Name.
					if( category.CategoryType == CategoryType.Model || category.CategoryType == CategoryType.Annotation )
					{
						if( ElementIdUtils.ToIntValue(category.Id) < 0 )
						{
							BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject( typeof(BuiltInCategory), ElementIdUtils.ToIntValue(category.Id) );
							// The exclusion list is consulted only for built-in categories;
							// non-built-in ones are always added.
							if( ! this.EnabledCategory(builtInCategory) ) continue;
							categoryName = builtInCategory.ToString();
						}
						else
						{
							categoryName = "(" + category.Name + ")";
						}

						// 尝试查找节点
						TreeNode parentNode;
						// Only the root level is searched, because category keys live there.
						TreeNode[] findParentNodes = this.categoryTreeView.Nodes.Find(categoryName,false);
						if( findParentNodes != null && findParentNodes.Length > 0 )
						{
                            // 已找到
							parentNode = findParentNodes[0];
						}
						else
						{
                            // 未找到，添加节点
							parentNode = this.categoryTreeView.Nodes.Add( categoryName, category.Name );
							// The key is stored in Tag because AddCategoryCheck only collects
							// nodes whose Tag is a string.
							parentNode.Tag = categoryName;
							parentNode.Checked = true;
						}
                        
                        // 处理子分类
                        CategoryNameMap subcategories = category.SubCategories;
                        foreach ( Category subcategory in subcategories )
						{
							// Subcategories that are null or have no parent are skipped.
							if (subcategory == null || subcategory.Parent == null)
							continue;
							// A child key is the parent key, a backslash, and then the built-in
							// enum name or the parenthesised name. For example, a subcategory
							// "Foo" under walls becomes "OST_Walls\(Foo)".
							string subcategoryName = categoryName + "\\";
							if( ElementIdUtils.ToIntValue(subcategory.Id) < 0 )
							{
								BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject( typeof(BuiltInCategory), ElementIdUtils.ToIntValue(subcategory.Id) );
								subcategoryName += builtInCategory.ToString();
							}
							else
							{
								subcategoryName = subcategoryName + "(" + subcategory.Name + ")";
							}

                            // 查找子节点
							TreeNode childNode;
							// Only this parent's children are searched, so a subcategory seen
							// again in another document reuses its existing node.
							TreeNode[] findChildNodes = parentNode.Nodes.Find(subcategoryName,false);
							if( findChildNodes != null && findChildNodes.Length > 0 )
							{
								childNode = findChildNodes[0];
							}
							else
							{
								childNode = parentNode.Nodes.Add( subcategoryName, subcategory.Name );
								childNode.Tag = subcategoryName;
								childNode.Checked = true;
							}
						}
					}
				}
			}
		}

		private bool EnabledCategory( BuiltInCategory builtInCategory )
		{
            // Piping system and duct system categories return false and are left out of the tree;
            // every other built-in category is allowed.
            switch (builtInCategory)
            {
                // 以下类型暂不支持
                case BuiltInCategory.OST_PipingSystem:  // 管道系统
                case BuiltInCategory.OST_DuctSystem:    // 风管系统
                    return false;
                default:
                    break;
            }
			return true;
		}

		private bool CheckedCategory( BuiltInCategory builtInCategory )
		{
			return true;
		}


            /// <summary>
            /// 将选项数据添加到指定字典中
            /// </summary>
            /// <remarks>
            /// Key:   分类名称
            /// Value: 是否输出
            /// </remarks>
		private void AddCategoryCheck( Dictionary<string,bool> dic, TreeNode node )
		{
			// A node without a string Tag is skipped together with its whole subtree, because the
			// recursion happens only after the key check.
			string key = node.Tag as string;
			if( key == null ) return;
			dic[key] = node.Checked;
			foreach( TreeNode child in node.Nodes )
			{
				this.AddCategoryCheck( dic, child );
			}
		}

			/// <summary>
			/// 递归设置子节点选中状态
			/// </summary>
            /// <param name="node">起始节点，已做选择判断</param>
            /// <param name="check">是否选中</param>
		private void SetChildNodeCheck( TreeNode node, bool check )
		{
			// Each assignment raises AfterCheck with an Unknown action, which the handler ignores,
			// so this recursion does not trigger itself again.
			foreach( TreeNode child in node.Nodes )
			{
				child.Checked = check;
				this.SetChildNodeCheck( child, check );
			}
		}

			/// <summary>
			/// 递归设置父节点选中状态
			/// </summary>
            /// <param name="node">起始节点，已做选择判断</param>
		private void SetParentNodeCheck( TreeNode node )
		{
			// A parent ends up checked if at least one of its direct children is checked, and the
			// same rule is applied all the way up to the root. For example, unchecking the last
			// checked child of a category unchecks the category, and checking any one child checks
			// it again.
			if( node.Parent == null ) return;
			bool check = false;
			foreach( TreeNode child in node.Parent.Nodes )
			{
				if( child.Checked ) 
				{
					check = true;
					break;
				}
			}

			node.Parent.Checked = check;
			
			// 递归设置
			this.SetParentNodeCheck( node.Parent );
		}
		
		#region 界面操作

		private void RadioButton_CheckedChanged( object sender, EventArgs e )
		{
			// The category tree is usable only when exporting the whole model, and the viewport
			// name only when exporting the current view.
			this.categoryGroupBox.Enabled = this.allModelRadioButton.Checked;
			this.label1.Enabled = this.currentViewportRadioButton.Checked;
			this.viewportNameLabel.Enabled = this.currentViewportRadioButton.Checked;
		}

		private void CategoryTreeView_AfterCheck( object sender, TreeViewEventArgs e )
		{
			// Unknown marks a change made in code, not by the user. Returning here stops the
			// assignments made in SetChildNodeCheck and SetParentNodeCheck from propagating again.
			if( e.Action == TreeViewAction.Unknown ) return;
			// Children are set first so that the parent recomputation sees their new states.
			SetChildNodeCheck( e.Node, e.Node.Checked );
			SetParentNodeCheck(e.Node);
		}

		private void SelectionAllButton_Click( object sender, EventArgs e )
		{
			// Root nodes are assigned in code, so the descendants must be set explicitly.
			foreach( TreeNode node in this.categoryTreeView.Nodes )
			{
				node.Checked = true;
				SetChildNodeCheck( node, true );
			}
		}

		private void DeselectionAllButton_Click( object sender, EventArgs e )
		{
			foreach( TreeNode node in this.categoryTreeView.Nodes )
			{
				node.Checked = false;
				SetChildNodeCheck( node, false );
			}
		}

            /// <summary>
            /// 分类输出设置重置
            /// </summary>
		private void ResetButton_Click( object sender, EventArgs e )
		{
			// 全选
			SelectionAllButton_Click( sender, e );

			// 加载旧的输出配置
			Dictionary<string,string> options = new Dictionary<string, string>();

			// If the file is missing, is not valid XML, or has no root element, the options stay
			// empty and the tree stays fully checked from the select-all above.
			string fileName = System.IO.Path.Combine(Application.GetInstallFilesDirectory(), "Settings.xml");

			XmlDocument xmlDocument = new XmlDocument();

			try
			{
				xmlDocument.Load(fileName);
				XmlElement rootNode = xmlDocument.DocumentElement;
				if( rootNode == null ) return;
				// Only direct child elements named "Value" with a non-empty Key attribute are
				// read; a repeated key keeps its last value.
				foreach( XmlNode node in rootNode.ChildNodes )
				{
					XmlElement element = node as XmlElement;
					if( element != null && element.Name == "Value" )
					{
						string key = element.GetAttribute("Key");
						string value = element.InnerText;
						if( !string.IsNullOrEmpty(key) )
						{
							options[key] = value;
						}
					}
				}
			}
			catch( Exception )
			{
			}

            // 构建输出分类数据，其中的Key是分类的全名，如，“墙\砖墙”
			Dictionary<string,bool> categories = new Dictionary<string, bool>();
			foreach( string key in options.Keys )
			{
				if( key.StartsWith("ExportCategories.") )
				{
					// The name is everything after the first dot, which is the prefix's own dot.
					// For example, "ExportCategories.OST_Walls\(Foo)" gives "OST_Walls\(Foo)", and
					// any later dots stay in the name.
					string name = key.Substring( key.IndexOf('.')+1 );
					bool check = StringConvert.ToBoolean( options[key] );
					categories[name] = check;
				}
			}

            // 应用到界面
			this.ExportCategories = categories;
		}

			/// <summary>
			/// 初始对话框展现后
			/// </summary>
		private void ExportConfigurationDialog_Load( object sender, EventArgs e)
		{
            // 修正显示文字
			this.RadioButton_CheckedChanged(this,null);
		}

		private void ExportConfigurationDialog_KeyDown( object sender, KeyEventArgs e)
		{
			// The form's KeyPreview is on, so this shortcut works whichever control has focus.
			if( e.Control && e.Shift && e.Alt && e.KeyCode == Keys.D )
			{
                // 切换调试功能
				Debug = !Debug;
			}
		}

			/// <summary>
			/// 显示调试设置菜单
			/// </summary>
		private void DebugButton_ButtonClick( object sender, EventArgs e )
		{
			// A new debug dialog is created on each click and shown modeless with this form as
			// owner. Its bounds are computed from the button's screen rectangle and the dialog's
			// own size.
			ExportConfigurationDebugDialog exportConfigurationDebugDialog = new ExportConfigurationDebugDialog();
			exportConfigurationDebugDialog.DebugSaveVersion = DebugSaveVersion;
			exportConfigurationDebugDialog.DebugWarningLog = DebugWarningLog;
			exportConfigurationDebugDialog.DebugMustExportSolids = DebugMustExportSolids;
			exportConfigurationDebugDialog.DebugExportAllFamilies = DebugExportAllFamilies;
			exportConfigurationDebugDialog.DebugDisableOpeningCheckToBoard = DebugDisableOpeningCheckToBoard;
            exportConfigurationDebugDialog.DebugNotIgnoreThinOpening = DebugNotIgnoreThinOpening;
			exportConfigurationDebugDialog.DebugBreakElement = this.DebugBreakElement;
			exportConfigurationDebugDialog.DebugBreakElementID = this.DebugBreakElementID;
			exportConfigurationDebugDialog.Bounds = SelveFen.Forms.ControlPaint.GetDropDownBounds( this.RectangleToScreen(debugButton.Bounds), exportConfigurationDebugDialog.Size );
			// Edited values come back only through this Closed handler; until then the fields keep
			// their old values.
			exportConfigurationDebugDialog.Closed += DropDown_Closed;
			exportConfigurationDebugDialog.Show( this );
		}

		private void DropDown_Closed( object sender, EventArgs e )
		{
			// Any sender that is not the debug dialog is ignored.
			ExportConfigurationDebugDialog exportConfigurationDebugDialog = sender as ExportConfigurationDebugDialog;
			if( exportConfigurationDebugDialog == null ) return;
			DebugSaveVersion = exportConfigurationDebugDialog.DebugSaveVersion;
			DebugWarningLog = exportConfigurationDebugDialog.DebugWarningLog;
			DebugMustExportSolids = exportConfigurationDebugDialog.DebugMustExportSolids;
			DebugExportAllFamilies = exportConfigurationDebugDialog.DebugExportAllFamilies;
			DebugDisableOpeningCheckToBoard = exportConfigurationDebugDialog.DebugDisableOpeningCheckToBoard;
            DebugNotIgnoreThinOpening = exportConfigurationDebugDialog.DebugNotIgnoreThinOpening;
			DebugBreakElement = exportConfigurationDebugDialog.DebugBreakElement;
			DebugBreakElementID = exportConfigurationDebugDialog.DebugBreakElementID;
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on an explicit Dispose, not from the finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportConfigurationDialog));
			this.viewportNameLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.allModelRadioButton = new System.Windows.Forms.RadioButton();
			this.currentViewportRadioButton = new System.Windows.Forms.RadioButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.categoryGroupBox = new System.Windows.Forms.GroupBox();
			this.resetButton = new System.Windows.Forms.Button();
			this.categoryTreeView = new System.Windows.Forms.TreeView();
			this.deselectionAllButton = new System.Windows.Forms.Button();
			this.selectionAllButton = new System.Windows.Forms.Button();
			this.saveLinkCheckBox = new System.Windows.Forms.CheckBox();
			this.debugButton = new SelveFen.Forms.FlatButton();
			this.unjoinCheckBox = new System.Windows.Forms.CheckBox();
			this.exportSymbolCheckBox = new System.Windows.Forms.CheckBox();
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
			this.categoryGroupBox.Controls.Add(this.resetButton);
			this.categoryGroupBox.Controls.Add(this.categoryTreeView);
			this.categoryGroupBox.Controls.Add(this.deselectionAllButton);
			this.categoryGroupBox.Controls.Add(this.selectionAllButton);
			this.categoryGroupBox.Name = "categoryGroupBox";
			this.categoryGroupBox.TabStop = false;
			//
			// resetButton
			//
			resources.ApplyResources(this.resetButton, "resetButton");
			this.resetButton.Name = "resetButton";
			this.resetButton.UseVisualStyleBackColor = true;
			this.resetButton.Click += new System.EventHandler(this.ResetButton_Click);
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
			this.debugButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.debugButton.ButtonClick += new System.EventHandler(this.DebugButton_ButtonClick);
			//
			// unjoinCheckBox
			//
			resources.ApplyResources(this.unjoinCheckBox, "unjoinCheckBox");
			this.unjoinCheckBox.Name = "unjoinCheckBox";
			this.unjoinCheckBox.UseVisualStyleBackColor = true;
			//
			// exportSymbolCheckBox
			//
			resources.ApplyResources(this.exportSymbolCheckBox, "exportSymbolCheckBox");
			this.exportSymbolCheckBox.Name = "exportSymbolCheckBox";
			this.exportSymbolCheckBox.UseVisualStyleBackColor = true;
			//
			// ExportConfigurationDialog
			//
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.exportSymbolCheckBox);
			this.Controls.Add(this.unjoinCheckBox);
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
		#endregion
	}
}
