namespace SelveFen.UI.Forms {
    partial class DropDownFormPropertyList {

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormPropertyList));

            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label2 = new System.Windows.Forms.Label();
            this.propertyDataGridView = new SelveFen.UI.Forms.GroupingDataGridView();
            this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valuesListBox = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.sharedCheckBox = new System.Windows.Forms.CheckBox();

            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGridView)).BeginInit();
            this.SuspendLayout();

            // splitContainer1
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.propertyDataGridView);
            this.splitContainer1.Panel2.Controls.Add(this.valuesListBox);
            this.splitContainer1.Panel2.Controls.Add(this.label1);

            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            // propertyDataGridView
            this.propertyDataGridView.AllowUserToAddRows = false;
            this.propertyDataGridView.AllowUserToDeleteRows = false;
            this.propertyDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.propertyDataGridView, "propertyDataGridView");
            this.propertyDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.propertyDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.propertyDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.propertyDataGridView.ColumnHeadersVisible = false;
            this.propertyDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.checkColumn,
                this.nameColumn});
            this.propertyDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.propertyDataGridView.GroupKeyOrder = null;
            this.propertyDataGridView.GroupNamesOfKey = null;
            this.propertyDataGridView.MultiSelect = false;
            this.propertyDataGridView.Name = "propertyDataGridView";
            this.propertyDataGridView.NotSelectColumns = null;
            this.propertyDataGridView.ReadOnly = true;
            this.propertyDataGridView.RowHeadersVisible = false;
            this.propertyDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.propertyDataGridView.RowsDownButton = null;
            this.propertyDataGridView.RowsUpButton = null;
            this.propertyDataGridView.RowTemplate.Height = 20;
            this.propertyDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.propertyDataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.PropertyDataGridView_CellMouseDown);
            this.propertyDataGridView.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.PropertyDataGridView_CellMouseMove);
            this.propertyDataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.PropertyDataGridView_CellMouseUp);
            this.propertyDataGridView.SelectionChanged += new System.EventHandler(this.PropertyDataGridView_SelectionChanged);

            // checkColumn
            resources.ApplyResources(this.checkColumn, "checkColumn");
            this.checkColumn.Name = "checkColumn";
            this.checkColumn.ReadOnly = true;
            this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;

            // nameColumn
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameColumn.FillWeight = 146.4539f;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

            // valuesListBox
            resources.ApplyResources(this.valuesListBox, "valuesListBox");
            this.valuesListBox.FormattingEnabled = true;
            this.valuesListBox.Name = "valuesListBox";
            this.valuesListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // sharedCheckBox
            resources.ApplyResources(this.sharedCheckBox, "sharedCheckBox");
            this.sharedCheckBox.Name = "sharedCheckBox";
            this.sharedCheckBox.UseVisualStyleBackColor = true;
            this.sharedCheckBox.CheckedChanged += new System.EventHandler(this.SharedCheckBox_CheckedChanged);

            // DropDownFormPropertyList
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.sharedCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DropDownFormPropertyList";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Deactivate += new System.EventHandler(this.DropDownFormParameterList_Deactivate);
            this.Load += new System.EventHandler(this.DropDownFormPropertyList_Load);

            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
