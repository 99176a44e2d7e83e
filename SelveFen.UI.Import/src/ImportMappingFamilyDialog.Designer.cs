namespace SelveFen.UI.Import
{
	partial class ImportMappingFamilyDialog
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナーで生成されたコード

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportMappingFamilyDialog));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.parameterTabControl = new System.Windows.Forms.TabControl();
			this.typeParameterTabPage = new System.Windows.Forms.TabPage();
			this.typeParameterDataGridView = new SelveFen.Forms.GroupingDataGridView();
			this.typeParamRevitColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.typeParamSyrarioColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.elementPropertyTabPage = new System.Windows.Forms.TabPage();
			this.instanceParameterDataGridView = new SelveFen.Forms.GroupingDataGridView();
			this.propertyRevitColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.propertySyrarioColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.label2 = new System.Windows.Forms.Label();
			this.propertyKeysLabel = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.typeNameLabel = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.familyComboBox = new SelveFen.Forms.CustomComboBox();
			this.typeComboBox = new System.Windows.Forms.ComboBox();
			this.familyNameLabel = new System.Windows.Forms.Label();
			this.categoryNameLabel = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.parameterTabControl.SuspendLayout();
			this.typeParameterTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.typeParameterDataGridView)).BeginInit();
			this.elementPropertyTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.instanceParameterDataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.panel1);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.label7);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.parameterTabControl);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.propertyKeysLabel);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.label12);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.typeNameLabel);
			this.panel1.Controls.Add(this.label6);
			this.panel1.Controls.Add(this.familyComboBox);
			this.panel1.Controls.Add(this.typeComboBox);
			this.panel1.Controls.Add(this.familyNameLabel);
			this.panel1.Controls.Add(this.categoryNameLabel);
			this.panel1.Controls.Add(this.label11);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label1.Name = "label1";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// parameterTabControl
			// 
			resources.ApplyResources(this.parameterTabControl, "parameterTabControl");
			this.parameterTabControl.Controls.Add(this.typeParameterTabPage);
			this.parameterTabControl.Controls.Add(this.elementPropertyTabPage);
			this.parameterTabControl.Name = "parameterTabControl";
			this.parameterTabControl.SelectedIndex = 0;
			// 
			// typeParameterTabPage
			// 
			this.typeParameterTabPage.Controls.Add(this.typeParameterDataGridView);
			resources.ApplyResources(this.typeParameterTabPage, "typeParameterTabPage");
			this.typeParameterTabPage.Name = "typeParameterTabPage";
			this.typeParameterTabPage.UseVisualStyleBackColor = true;
			// 
			// typeParameterDataGridView
			// 
			this.typeParameterDataGridView.AllowUserToAddRows = false;
			this.typeParameterDataGridView.AllowUserToDeleteRows = false;
			this.typeParameterDataGridView.AllowUserToResizeRows = false;
			this.typeParameterDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.typeParameterDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.typeParamRevitColumn,
            this.typeParamSyrarioColumn});
			resources.ApplyResources(this.typeParameterDataGridView, "typeParameterDataGridView");
			this.typeParameterDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.typeParameterDataGridView.EnabledGroupingExpend = true;
			this.typeParameterDataGridView.GroupKeyOrder = null;
			this.typeParameterDataGridView.GroupNamesOfKey = null;
			this.typeParameterDataGridView.MultiSelect = false;
			this.typeParameterDataGridView.Name = "typeParameterDataGridView";
			this.typeParameterDataGridView.NotSelectColumns = null;
			this.typeParameterDataGridView.RowHeadersVisible = false;
			this.typeParameterDataGridView.RowsDownButton = null;
			this.typeParameterDataGridView.RowsUpButton = null;
			this.typeParameterDataGridView.RowTemplate.Height = 21;
			this.typeParameterDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.typeParameterDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ParameterDataGridView_CellValueChanged);
			this.typeParameterDataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.ParameterDataGridView_RowsAdded);
			// 
			// typeParamRevitColumn
			// 
			resources.ApplyResources(this.typeParamRevitColumn, "typeParamRevitColumn");
			this.typeParamRevitColumn.Name = "typeParamRevitColumn";
			this.typeParamRevitColumn.ReadOnly = true;
			this.typeParamRevitColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.typeParamRevitColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// typeParamSyrarioColumn
			// 
			this.typeParamSyrarioColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.typeParamSyrarioColumn, "typeParamSyrarioColumn");
			this.typeParamSyrarioColumn.Name = "typeParamSyrarioColumn";
			this.typeParamSyrarioColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// elementPropertyTabPage
			// 
			this.elementPropertyTabPage.Controls.Add(this.instanceParameterDataGridView);
			resources.ApplyResources(this.elementPropertyTabPage, "elementPropertyTabPage");
			this.elementPropertyTabPage.Name = "elementPropertyTabPage";
			this.elementPropertyTabPage.UseVisualStyleBackColor = true;
			// 
			// instanceParameterDataGridView
			// 
			this.instanceParameterDataGridView.AllowUserToAddRows = false;
			this.instanceParameterDataGridView.AllowUserToDeleteRows = false;
			this.instanceParameterDataGridView.AllowUserToResizeRows = false;
			this.instanceParameterDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.instanceParameterDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.propertyRevitColumn,
            this.propertySyrarioColumn});
			resources.ApplyResources(this.instanceParameterDataGridView, "instanceParameterDataGridView");
			this.instanceParameterDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.instanceParameterDataGridView.EnabledGroupingExpend = true;
			this.instanceParameterDataGridView.GroupKeyOrder = null;
			this.instanceParameterDataGridView.GroupNamesOfKey = null;
			this.instanceParameterDataGridView.MultiSelect = false;
			this.instanceParameterDataGridView.Name = "instanceParameterDataGridView";
			this.instanceParameterDataGridView.NotSelectColumns = null;
			this.instanceParameterDataGridView.RowHeadersVisible = false;
			this.instanceParameterDataGridView.RowsDownButton = null;
			this.instanceParameterDataGridView.RowsUpButton = null;
			this.instanceParameterDataGridView.RowTemplate.Height = 21;
			this.instanceParameterDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.instanceParameterDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ParameterDataGridView_CellValueChanged);
			this.instanceParameterDataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.ParameterDataGridView_RowsAdded);
			// 
			// propertyRevitColumn
			// 
			resources.ApplyResources(this.propertyRevitColumn, "propertyRevitColumn");
			this.propertyRevitColumn.Name = "propertyRevitColumn";
			this.propertyRevitColumn.ReadOnly = true;
			this.propertyRevitColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.propertyRevitColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// propertySyrarioColumn
			// 
			this.propertySyrarioColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.propertySyrarioColumn, "propertySyrarioColumn");
			this.propertySyrarioColumn.Name = "propertySyrarioColumn";
			this.propertySyrarioColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// propertyKeysLabel
			// 
			resources.ApplyResources(this.propertyKeysLabel, "propertyKeysLabel");
			this.propertyKeysLabel.Name = "propertyKeysLabel";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.SystemColors.ActiveCaption;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// typeNameLabel
			// 
			resources.ApplyResources(this.typeNameLabel, "typeNameLabel");
			this.typeNameLabel.Name = "typeNameLabel";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// familyComboBox
			// 
			resources.ApplyResources(this.familyComboBox, "familyComboBox");
			this.familyComboBox.Name = "familyComboBox";
			this.familyComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.FamilyComboBox_DrawItem);
			this.familyComboBox.PrevItem += new System.EventHandler(this.FamilyComboBox_PrevItem);
			this.familyComboBox.NextItem += new System.EventHandler(this.FamilyComboBox_NextItem);
			this.familyComboBox.DropDown += new System.EventHandler(this.FamilyComboBox_DropDown);
			// 
			// typeComboBox
			// 
			resources.ApplyResources(this.typeComboBox, "typeComboBox");
			this.typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.typeComboBox.FormattingEnabled = true;
			this.typeComboBox.Name = "typeComboBox";
			this.typeComboBox.SelectedIndexChanged += new System.EventHandler(this.TypeComboBox_SelectedIndexChanged);
			// 
			// familyNameLabel
			// 
			resources.ApplyResources(this.familyNameLabel, "familyNameLabel");
			this.familyNameLabel.Name = "familyNameLabel";
			// 
			// categoryNameLabel
			// 
			resources.ApplyResources(this.categoryNameLabel, "categoryNameLabel");
			this.categoryNameLabel.Name = "categoryNameLabel";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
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
			// ImportMappingFamilyDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MinimizeBox = false;
			this.Name = "ImportMappingFamilyDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportMappingFamilyDialog_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ImportMappingFamilyDialog_FormClosed);
			this.Load += new System.EventHandler(this.ImportMappingFamilyDialog_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.parameterTabControl.ResumeLayout(false);
			this.typeParameterTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.typeParameterDataGridView)).EndInit();
			this.elementPropertyTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.instanceParameterDataGridView)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

        private SelveFen.Forms.CustomComboBox familyComboBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox typeComboBox;
        private System.Windows.Forms.Label propertyKeysLabel;
        private System.Windows.Forms.Label typeNameLabel;
        private System.Windows.Forms.Label familyNameLabel;
        private System.Windows.Forms.Label categoryNameLabel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TabControl parameterTabControl;
        private System.Windows.Forms.TabPage elementPropertyTabPage;
        private SelveFen.Forms.GroupingDataGridView instanceParameterDataGridView;
        private System.Windows.Forms.TabPage typeParameterTabPage;
        private SelveFen.Forms.GroupingDataGridView typeParameterDataGridView;
        private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Panel panel1;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn typeParamRevitColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn typeParamSyrarioColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn propertyRevitColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn propertySyrarioColumn;
	}
}
