using System.Drawing;
using System.Windows.Forms;
using SelveFen.Forms;

namespace SelveFen.UI.RfaExport
{
    partial class RfaExportSubComponentFilterDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RfaExportSubComponentFilterDialog));
            label1 = new Label();
            cancelButton = new Button();
            okButton = new Button();
            subCategoryPatternsDataGridView = new SelveFen.Forms.DataGridView();
            subCategoryFilterColumn = new DataGridViewTextBoxColumn();
            subCategoryNoteColumn = new DataGridViewTextBoxColumn();
            subCategoryPatternDownButton = new SelveFen.Forms.FlatButton();
            subCategoryPatternUpButton = new SelveFen.Forms.FlatButton();
            tabControl = new TabControl();
            tabPage1 = new TabPage();
            subCategoryPatternEditButton = new SelveFen.Forms.FlatButton();
            subCategoryPatternAddButton = new SelveFen.Forms.FlatButton();
            subCategoryPatternDeleteButton = new SelveFen.Forms.FlatButton();
            tabPage2 = new TabPage();
            subFamilyPatternEditButton = new SelveFen.Forms.FlatButton();
            subFamilyPatternDownButton = new SelveFen.Forms.FlatButton();
            subFamilyPatternUpButton = new SelveFen.Forms.FlatButton();
            subFamilyPatternDeleteButton = new SelveFen.Forms.FlatButton();
            subFamilyPatternsDataGridView = new SelveFen.Forms.DataGridView();
            subFamilyFilterColumn = new DataGridViewTextBoxColumn();
            subFamilyNoteColumn = new DataGridViewTextBoxColumn();
            subFamilyPatternAddButton = new SelveFen.Forms.FlatButton();
            settingFileButton = new SelveFen.Forms.FlatButton();
            fileContextMenuStrip = new ContextMenuStrip(components);
            importToolStripMenuItem = new ToolStripMenuItem();
            exportToolStripMenuItem = new ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)subCategoryPatternsDataGridView).BeginInit();
            tabControl.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)subFamilyPatternsDataGridView).BeginInit();
            fileContextMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            // 
            // subCategoryPatternsDataGridView
            // 
            subCategoryPatternsDataGridView.AllowDrop = true;
            subCategoryPatternsDataGridView.AllowUserToAddRows = false;
            subCategoryPatternsDataGridView.AllowUserToDeleteRows = false;
            subCategoryPatternsDataGridView.AllowUserToResizeColumns = false;
            subCategoryPatternsDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(subCategoryPatternsDataGridView, "subCategoryPatternsDataGridView");
            subCategoryPatternsDataGridView.BackgroundColor = SystemColors.Window;
            subCategoryPatternsDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            subCategoryPatternsDataGridView.Columns.AddRange(new DataGridViewColumn[] { subCategoryFilterColumn, subCategoryNoteColumn });
            subCategoryPatternsDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            subCategoryPatternsDataGridView.MultiSelect = false;
            subCategoryPatternsDataGridView.Name = "subCategoryPatternsDataGridView";
            subCategoryPatternsDataGridView.NotSelectColumns = null;
            subCategoryPatternsDataGridView.ReadOnly = true;
            subCategoryPatternsDataGridView.RowHeadersVisible = false;
            subCategoryPatternsDataGridView.RowsDownButton = subCategoryPatternDownButton;
            subCategoryPatternsDataGridView.RowsUpButton = subCategoryPatternUpButton;
            subCategoryPatternsDataGridView.RowTemplate.Height = 21;
            subCategoryPatternsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            subCategoryPatternsDataGridView.CellDoubleClick += SubCategoryPatternsDataGridView_CellDoubleClick;
            // 
            // subCategoryFilterColumn
            // 
            resources.ApplyResources(subCategoryFilterColumn, "subCategoryFilterColumn");
            subCategoryFilterColumn.Name = "subCategoryFilterColumn";
            subCategoryFilterColumn.ReadOnly = true;
            subCategoryFilterColumn.Resizable = DataGridViewTriState.True;
            subCategoryFilterColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // subCategoryNoteColumn
            // 
            subCategoryNoteColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(subCategoryNoteColumn, "subCategoryNoteColumn");
            subCategoryNoteColumn.Name = "subCategoryNoteColumn";
            subCategoryNoteColumn.ReadOnly = true;
            subCategoryNoteColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // subCategoryPatternDownButton
            // 
            resources.ApplyResources(subCategoryPatternDownButton, "subCategoryPatternDownButton");
            subCategoryPatternDownButton.ButtonImageKey = "ArrowDown";
            subCategoryPatternDownButton.FlatStyle = false;
            subCategoryPatternDownButton.Name = "subCategoryPatternDownButton";
            subCategoryPatternDownButton.ShowImage = true;
            subCategoryPatternDownButton.ShowText = false;
            subCategoryPatternDownButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // subCategoryPatternUpButton
            // 
            resources.ApplyResources(subCategoryPatternUpButton, "subCategoryPatternUpButton");
            subCategoryPatternUpButton.ButtonImageKey = "ArrowUp";
            subCategoryPatternUpButton.FlatStyle = false;
            subCategoryPatternUpButton.Name = "subCategoryPatternUpButton";
            subCategoryPatternUpButton.ShowImage = true;
            subCategoryPatternUpButton.ShowText = false;
            subCategoryPatternUpButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // tabControl
            // 
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Controls.Add(tabPage1);
            tabControl.Controls.Add(tabPage2);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(subCategoryPatternEditButton);
            tabPage1.Controls.Add(subCategoryPatternDownButton);
            tabPage1.Controls.Add(subCategoryPatternUpButton);
            tabPage1.Controls.Add(subCategoryPatternAddButton);
            tabPage1.Controls.Add(subCategoryPatternDeleteButton);
            tabPage1.Controls.Add(subCategoryPatternsDataGridView);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // subCategoryPatternEditButton
            // 
            resources.ApplyResources(subCategoryPatternEditButton, "subCategoryPatternEditButton");
            subCategoryPatternEditButton.FlatStyle = false;
            subCategoryPatternEditButton.Name = "subCategoryPatternEditButton";
            subCategoryPatternEditButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            subCategoryPatternEditButton.ButtonClick += SubCategoryPatternEditButton_ButtonClick;
            // 
            // subCategoryPatternAddButton
            // 
            resources.ApplyResources(subCategoryPatternAddButton, "subCategoryPatternAddButton");
            subCategoryPatternAddButton.FlatStyle = false;
            subCategoryPatternAddButton.Name = "subCategoryPatternAddButton";
            subCategoryPatternAddButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            subCategoryPatternAddButton.ButtonClick += SubCategoryPatternAddButton_ButtonClick;
            // 
            // subCategoryPatternDeleteButton
            // 
            resources.ApplyResources(subCategoryPatternDeleteButton, "subCategoryPatternDeleteButton");
            subCategoryPatternDeleteButton.FlatStyle = false;
            subCategoryPatternDeleteButton.Name = "subCategoryPatternDeleteButton";
            subCategoryPatternDeleteButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            subCategoryPatternDeleteButton.ButtonClick += SubCategoryPatternDeleteButton_ButtonClick;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(subFamilyPatternEditButton);
            tabPage2.Controls.Add(subFamilyPatternDownButton);
            tabPage2.Controls.Add(subFamilyPatternUpButton);
            tabPage2.Controls.Add(subFamilyPatternDeleteButton);
            tabPage2.Controls.Add(subFamilyPatternsDataGridView);
            tabPage2.Controls.Add(subFamilyPatternAddButton);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // subFamilyPatternEditButton
            // 
            resources.ApplyResources(subFamilyPatternEditButton, "subFamilyPatternEditButton");
            subFamilyPatternEditButton.FlatStyle = false;
            subFamilyPatternEditButton.Name = "subFamilyPatternEditButton";
            subFamilyPatternEditButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            subFamilyPatternEditButton.ButtonClick += SubFamilyPatternEditButton_ButtonClick;
            // 
            // subFamilyPatternDownButton
            // 
            resources.ApplyResources(subFamilyPatternDownButton, "subFamilyPatternDownButton");
            subFamilyPatternDownButton.ButtonImageKey = "ArrowDown";
            subFamilyPatternDownButton.FlatStyle = false;
            subFamilyPatternDownButton.Name = "subFamilyPatternDownButton";
            subFamilyPatternDownButton.ShowImage = true;
            subFamilyPatternDownButton.ShowText = false;
            subFamilyPatternDownButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // subFamilyPatternUpButton
            // 
            resources.ApplyResources(subFamilyPatternUpButton, "subFamilyPatternUpButton");
            subFamilyPatternUpButton.ButtonImageKey = "ArrowUp";
            subFamilyPatternUpButton.FlatStyle = false;
            subFamilyPatternUpButton.Name = "subFamilyPatternUpButton";
            subFamilyPatternUpButton.ShowImage = true;
            subFamilyPatternUpButton.ShowText = false;
            subFamilyPatternUpButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // subFamilyPatternDeleteButton
            // 
            resources.ApplyResources(subFamilyPatternDeleteButton, "subFamilyPatternDeleteButton");
            subFamilyPatternDeleteButton.FlatStyle = false;
            subFamilyPatternDeleteButton.Name = "subFamilyPatternDeleteButton";
            subFamilyPatternDeleteButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            subFamilyPatternDeleteButton.ButtonClick += SubFamilyPatternDeleteButton_ButtonClick;
            // 
            // subFamilyPatternsDataGridView
            // 
            subFamilyPatternsDataGridView.AllowDrop = true;
            subFamilyPatternsDataGridView.AllowUserToAddRows = false;
            subFamilyPatternsDataGridView.AllowUserToDeleteRows = false;
            subFamilyPatternsDataGridView.AllowUserToResizeColumns = false;
            subFamilyPatternsDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(subFamilyPatternsDataGridView, "subFamilyPatternsDataGridView");
            subFamilyPatternsDataGridView.BackgroundColor = SystemColors.Window;
            subFamilyPatternsDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            subFamilyPatternsDataGridView.Columns.AddRange(new DataGridViewColumn[] { subFamilyFilterColumn, subFamilyNoteColumn });
            subFamilyPatternsDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            subFamilyPatternsDataGridView.MultiSelect = false;
            subFamilyPatternsDataGridView.Name = "subFamilyPatternsDataGridView";
            subFamilyPatternsDataGridView.NotSelectColumns = null;
            subFamilyPatternsDataGridView.ReadOnly = true;
            subFamilyPatternsDataGridView.RowHeadersVisible = false;
            subFamilyPatternsDataGridView.RowsDownButton = subFamilyPatternDownButton;
            subFamilyPatternsDataGridView.RowsUpButton = subFamilyPatternUpButton;
            subFamilyPatternsDataGridView.RowTemplate.Height = 21;
            subFamilyPatternsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            subFamilyPatternsDataGridView.CellDoubleClick += SubFamilyPatternsDataGridView_CellDoubleClick;
            // 
            // subFamilyFilterColumn
            // 
            resources.ApplyResources(subFamilyFilterColumn, "subFamilyFilterColumn");
            subFamilyFilterColumn.Name = "subFamilyFilterColumn";
            subFamilyFilterColumn.ReadOnly = true;
            subFamilyFilterColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // subFamilyNoteColumn
            // 
            subFamilyNoteColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(subFamilyNoteColumn, "subFamilyNoteColumn");
            subFamilyNoteColumn.Name = "subFamilyNoteColumn";
            subFamilyNoteColumn.ReadOnly = true;
            subFamilyNoteColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // subFamilyPatternAddButton
            // 
            resources.ApplyResources(subFamilyPatternAddButton, "subFamilyPatternAddButton");
            subFamilyPatternAddButton.FlatStyle = false;
            subFamilyPatternAddButton.Name = "subFamilyPatternAddButton";
            subFamilyPatternAddButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            subFamilyPatternAddButton.ButtonClick += SubFamilyPatternAddButton_ButtonClick;
            // 
            // settingFileButton
            // 
            resources.ApplyResources(settingFileButton, "settingFileButton");
            settingFileButton.DropDownButton = true;
            settingFileButton.FlatStyle = false;
            settingFileButton.Name = "settingFileButton";
            settingFileButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            settingFileButton.ButtonClick += SettingFileButton_ButtonClick;
            // 
            // fileContextMenuStrip
            // 
            fileContextMenuStrip.Items.AddRange(new ToolStripItem[] { importToolStripMenuItem, exportToolStripMenuItem });
            fileContextMenuStrip.Name = "fileContextMenuStrip";
            resources.ApplyResources(fileContextMenuStrip, "fileContextMenuStrip");
            // 
            // importToolStripMenuItem
            // 
            importToolStripMenuItem.Name = "importToolStripMenuItem";
            resources.ApplyResources(importToolStripMenuItem, "importToolStripMenuItem");
            importToolStripMenuItem.Click += ImportToolStripMenuItem_Click;
            // 
            // exportToolStripMenuItem
            // 
            exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            resources.ApplyResources(exportToolStripMenuItem, "exportToolStripMenuItem");
            exportToolStripMenuItem.Click += ExportToolStripMenuItem_Click;
            // 
            // RfaExportSubComponentFilterDialog
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(settingFileButton);
            Controls.Add(tabControl);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(label1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RfaExportSubComponentFilterDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)subCategoryPatternsDataGridView).EndInit();
            tabControl.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)subFamilyPatternsDataGridView).EndInit();
            fileContextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private Label label1;
        private Button cancelButton;
        private Button okButton;
        private SelveFen.Forms.DataGridView subCategoryPatternsDataGridView;
        private TabControl tabControl;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private SelveFen.Forms.DataGridView subFamilyPatternsDataGridView;
        private FlatButton subFamilyPatternAddButton;
        private FlatButton subCategoryPatternAddButton;
        private FlatButton subCategoryPatternDeleteButton;
        private FlatButton subFamilyPatternDeleteButton;
        private FlatButton subCategoryPatternDownButton;
        private FlatButton subCategoryPatternUpButton;
        private FlatButton subFamilyPatternDownButton;
        private FlatButton subFamilyPatternUpButton;
        private FlatButton subCategoryPatternEditButton;
        private FlatButton subFamilyPatternEditButton;
        private FlatButton settingFileButton;
        private ContextMenuStrip fileContextMenuStrip;
        private ToolStripMenuItem importToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private DataGridViewTextBoxColumn subCategoryFilterColumn;
        private DataGridViewTextBoxColumn subCategoryNoteColumn;
        private DataGridViewTextBoxColumn subFamilyFilterColumn;
        private DataGridViewTextBoxColumn subFamilyNoteColumn;
    }
}
