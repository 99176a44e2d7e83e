namespace SelveFen.UI.RfaExport
{
	partial class RfaExportDialog
	{
		/// <summary>
		/// 必要なデザイナー変数
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップ
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合はtrue</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナーで生成されたコード

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RfaExportDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.familiesDataGridView = new System.Windows.Forms.DataGridView();
			this.exportColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.familyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.categoryColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.typesColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.addButton = new SelveFen.Forms.FlatButton();
			this.removeButton = new SelveFen.Forms.FlatButton();
			this.label2 = new System.Windows.Forms.Label();
			this.directionButton = new SelveFen.Forms.FlatButton();
			this.subComponentFilterButton = new SelveFen.Forms.FlatButton();
			this.debugButton = new SelveFen.Forms.FlatButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.projectButton = new SelveFen.Forms.FlatButton();
			this.projectContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.familiesDataGridView)).BeginInit();
			this.projectContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// familiesDataGridView
			// 
			this.familiesDataGridView.AllowUserToAddRows = false;
			this.familiesDataGridView.AllowUserToDeleteRows = false;
			this.familiesDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.familiesDataGridView, "familiesDataGridView");
			this.familiesDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.familiesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.familiesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.exportColumn, this.familyNameColumn, this.categoryColumn, this.typesColumn });
			this.familiesDataGridView.MultiSelect = false;
			this.familiesDataGridView.Name = "familiesDataGridView";
			this.familiesDataGridView.RowHeadersVisible = false;
			this.familiesDataGridView.RowTemplate.Height = 21;
			this.familiesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// exportColumn
			// 
			resources.ApplyResources(this.exportColumn, "exportColumn");
			this.exportColumn.Name = "exportColumn";
			// 
			// familyNameColumn
			// 
			resources.ApplyResources(this.familyNameColumn, "familyNameColumn");
			this.familyNameColumn.Name = "familyNameColumn";
			this.familyNameColumn.ReadOnly = true;
			// 
			// categoryColumn
			// 
			resources.ApplyResources(this.categoryColumn, "categoryColumn");
			this.categoryColumn.Name = "categoryColumn";
			this.categoryColumn.ReadOnly = true;
			// 
			// typesColumn
			// 
			this.typesColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.typesColumn, "typesColumn");
			this.typesColumn.Name = "typesColumn";
			this.typesColumn.ReadOnly = true;
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.ButtonImageKey = "FolderPlus";
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.ShowImage = true;
			this.addButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
			// 
			// projectButton
			// 
			resources.ApplyResources(this.projectButton, "projectButton");
			this.projectButton.DropDownButton = true;
			this.projectButton.FlatStyle = false;
			this.projectButton.Name = "projectButton";
			this.projectButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.projectButton.ButtonClick += new System.EventHandler(this.ProjectButton_ButtonClick);
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.ButtonImageKey = "FolderMinus";
			this.removeButton.FlatStyle = false;
			this.removeButton.Name = "removeButton";
			this.removeButton.ShowImage = true;
			this.removeButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.removeButton.ButtonClick += new System.EventHandler(this.RemoveButton_ButtonClick);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// directionButton
			// 
			resources.ApplyResources(this.directionButton, "directionButton");
			this.directionButton.DropDownButton = true;
			this.directionButton.FlatStyle = false;
			this.directionButton.Name = "directionButton";
			this.directionButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.directionButton.ButtonClick += new System.EventHandler(this.DirectionButton_ButtonClick);
			// 
			// subComponentFilterButton
			// 
			resources.ApplyResources(this.subComponentFilterButton, "subComponentFilterButton");
			this.subComponentFilterButton.FlatStyle = false;
			this.subComponentFilterButton.Name = "subComponentFilterButton";
			this.subComponentFilterButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.subComponentFilterButton.ButtonClick += new System.EventHandler(this.SubComponentFilterButton_ButtonClick);
			// 
			// debugButton
			// 
			resources.ApplyResources(this.debugButton, "debugButton");
			this.debugButton.FlatStyle = false;
			this.debugButton.Name = "debugButton";
			this.debugButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.debugButton.ButtonClick += new System.EventHandler(this.DebugButton_ButtonClick);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// projectContextMenuStrip
			// 
			this.projectContextMenuStrip.Name = "projectContextMenuStrip";
			// 
			// RfaExportDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.familiesDataGridView);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.projectButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.directionButton);
			this.Controls.Add(this.subComponentFilterButton);
			this.Controls.Add(this.debugButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RfaExportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.familiesDataGridView)).EndInit();
			this.projectContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DataGridView familiesDataGridView;
		private System.Windows.Forms.DataGridViewCheckBoxColumn exportColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn familyNameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn categoryColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn typesColumn;
		private SelveFen.Forms.FlatButton addButton;
		private SelveFen.Forms.FlatButton projectButton;
		private SelveFen.Forms.FlatButton removeButton;
		private SelveFen.Forms.FlatButton directionButton;
		private SelveFen.Forms.FlatButton subComponentFilterButton;
		private SelveFen.Forms.FlatButton debugButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ContextMenuStrip projectContextMenuStrip;
	}
}
