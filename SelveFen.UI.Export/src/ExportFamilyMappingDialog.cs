/*
 * Shows the family mapping editor as a modal OK/Cancel dialog. The constructor builds the designer
 * controls, scales the form by its font and records that scale factor for other forms, then places
 * an ExportFamilyMappingPanel on the only tab page. GetFamilyMapping and SetFamilyMapping pass
 * straight through to the panel, so all mapping state lives in the panel. The file drop-down
 * button opens a context menu. Its import item reads an XML file into a new mapping and loads it
 * into the panel, and its export item writes the panel's current mapping to a file the user
 * chooses.
 */
using System;
using System.Windows.Forms;

namespace SelveFen.UI.Export
{
	/// <summary>
	/// 設定用ダイアログ
	/// </summary>
	public class ExportFamilyMappingDialog : Form
	{
		/// <summary>
		/// Created in the constructor after InitializeComponent, so it is still null while the
		/// designer code runs. GetFamilyMapping and SetFamilyMapping both rely on it having been
		/// set.
		/// </summary>
		private ExportFamilyMappingPanel familyMappingPanel;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ExportFamilyMappingDialog(Autodesk.Revit.DB.Document document)
		{
			// InitializeComponent must run first, because exportTabControl and its first page are
			// created there and are read below to size the panel.
			InitializeComponent();
			SelveFen.LanguageText.SetupDefaultFont(this);
			
			// ダイアログのリサイズ
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// The factor is read after the mode is switched to Font, so it reflects the current
			// font against the 6x12 base. For example, current dimensions of 7.5x15 give a factor
			// of 1.25x1.25.
			SelveFen.Forms.FormAttribute.SetDefaultAutoScaleFactor(this.AutoScaleFactor);
			// Scaling happens inside this suspended block, so the tab page sizes read below are
			// taken after the font has been applied.
			this.ResumeLayout(false);
			// ファミリマッピングパネル
			familyMappingPanel = new ExportFamilyMappingPanel(document);
			familyMappingPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
			familyMappingPanel.Location = new System.Drawing.Point(3, 5);
			// The size is taken after layout and leaves 3 px left and right, 5 px at the top and 3
			// px at the bottom. A 400x300 page gives a 394x292 panel. Anchoring on all sides keeps
			// these margins when the dialog is resized.
			familyMappingPanel.Size = new System.Drawing.Size(exportTabControl.TabPages[0].ClientSize.Width - 6, exportTabControl.TabPages[0].ClientSize.Height - 8);
			familyMappingPanel.TabIndex = 0;
			// Page 0 is mappingTabPage, the only page InitializeComponent adds to
			// exportTabControl.
			exportTabControl.TabPages[0].Controls.Add(familyMappingPanel);
		}

		/// <summary>
		/// 使用されているすべてのリソースに対し、後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The base form is released in the finally block, even if disposing the component
			// container throws.
			try
			{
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportFamilyMappingDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.exportTabControl = new System.Windows.Forms.TabControl();
			this.mappingTabPage = new System.Windows.Forms.TabPage();
			this.fileButton = new SelveFen.Forms.FlatButton();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpPictureBox = new System.Windows.Forms.PictureBox();
			this.exportTabControl.SuspendLayout();
			this.contextMenuStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.helpPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// exportTabControl
			// 
			resources.ApplyResources(this.exportTabControl, "exportTabControl");
			this.exportTabControl.Controls.Add(this.mappingTabPage);
			this.exportTabControl.Name = "exportTabControl";
			this.exportTabControl.SelectedIndex = 0;
			// 
			// mappingTabPage
			// 
			resources.ApplyResources(this.mappingTabPage, "mappingTabPage");
			this.mappingTabPage.Name = "mappingTabPage";
			this.mappingTabPage.UseVisualStyleBackColor = true;
			// 
			// fileButton
			// 
			resources.ApplyResources(this.fileButton, "fileButton");
			this.fileButton.DropDownButton = true;
			this.fileButton.FlatStyle = false;
			this.fileButton.Name = "fileButton";
			this.fileButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.fileButton.ButtonClick += new System.EventHandler(this.FileButton_ButtonClick);
			// 
			// contextMenuStrip
			// 
			resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			// 
			// importToolStripMenuItem
			// 
			resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
			this.importToolStripMenuItem.Name = "importToolStripMenuItem";
			this.importToolStripMenuItem.Click += new System.EventHandler(this.ImportToolStripMenuItem_Click);
			// 
			// exportToolStripMenuItem
			// 
			resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
			this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
			this.exportToolStripMenuItem.Click += new System.EventHandler(this.ExportToolStripMenuItem_Click);
			// 
			// helpPictureBox
			// 
			resources.ApplyResources(this.helpPictureBox, "helpPictureBox");
			this.helpPictureBox.Name = "helpPictureBox";
			this.helpPictureBox.TabStop = false;
			this.helpPictureBox.Click += new System.EventHandler(this.HelpPictureBox_Click);
			// 
			// SettingDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.helpPictureBox);
			this.Controls.Add(this.fileButton);
			this.Controls.Add(this.exportTabControl);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.exportTabControl.ResumeLayout(false);
			this.contextMenuStrip.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.helpPictureBox)).EndInit();
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.TabControl exportTabControl;
		private System.Windows.Forms.TabPage mappingTabPage;
		private SelveFen.Forms.FlatButton fileButton;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
		private System.Windows.Forms.PictureBox helpPictureBox;
		private System.ComponentModel.IContainer components;

		#endregion
		/// <summary>
		/// Returns whatever the panel builds from its current contents. The dialog keeps no copy of
		/// its own.
		/// </summary>
		public ExportFamilyMapping GetFamilyMapping()
		{
			return familyMappingPanel.GetFamilyMapping();
		}

		/// <summary>
		/// Loads a mapping from the caller into the panel, replacing what the panel showed.
		/// </summary>
		public void SetFamilyMapping(ExportFamilyMapping familyMapping)
		{
			familyMappingPanel.SetFamilyMapping(familyMapping, false);
		}

		private void FileButton_ButtonClick(object sender, EventArgs e)
		{
			// The menu opens directly below the button, at the button's height in its own
			// coordinates.
			contextMenuStrip.Show(fileButton, 0, fileButton.Height);
		}

		private void HelpPictureBox_Click(object sender, EventArgs e)
		{
			try{
				// Failures to open help are shown in a message box and do not propagate into the
				// host.
				System.Diagnostics.Process.Start(Application.GetHelpPath(this));
			}catch(Exception ex){
				MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ImportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Only one file may be picked. RestoreDirectory puts the working directory back once
			// the dialog closes.
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = LanguageText.ExportFamilyMappingDialog.Filter01;
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Multiselect = false;
			openFileDialog.Title = LanguageText.ExportFamilyMappingDialog.Title01;
			// Cancelling leaves the panel untouched.
			if(openFileDialog.ShowDialog() != DialogResult.OK)
				return;
			ExportFamilyMapping familyMapping = new ExportFamilyMapping();
			// The file is read into a fresh mapping first. If reading throws, SetFamilyMapping is
			// never reached and the panel keeps its previous mapping.
			familyMapping.OpenXMLFile(openFileDialog.FileName);
			// An imported mapping is passed with true, while SetFamilyMapping passes false.
			familyMappingPanel.SetFamilyMapping(familyMapping, true);
		}

		private void ExportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = LanguageText.ExportFamilyMappingDialog.Filter01;
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.DefaultExt = ".SyrarioLinkFromRevitMapping";
			// "yyMMdd" appends six digits: two each for year, month and day.
			saveFileDialog.FileName = LanguageText.ExportFamilyMappingDialog.FileName01 + System.DateTime.Today.ToString("yyMMdd");
			// The suggested name, the initial directory and the default extension are passed in,
			// and the result replaces the suggested name before the dialog opens.
			saveFileDialog.FileName = DotCAD.Math.StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory,
																				  saveFileDialog.FileName,
																				  saveFileDialog.DefaultExt);
			saveFileDialog.Title = LanguageText.ExportFamilyMappingDialog.Title02;
			if(saveFileDialog.ShowDialog() !=  DialogResult.OK)
				return;
			// The mapping is built from the panel only after OK, so cancelling writes nothing.
			familyMappingPanel.GetFamilyMapping().SaveXMLFile(saveFileDialog.FileName);
		}
	}
}
