using System.Drawing;
using System.Windows.Forms;
using SelveFen.Forms;

namespace SelveFen.UI.RfaExport
{
    partial class RfaExportDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RfaExportDialog));
            label1 = new Label();
            familiesDataGridView = new System.Windows.Forms.DataGridView();
            exportColumn = new DataGridViewCheckBoxColumn();
            familyNameColumn = new DataGridViewTextBoxColumn();
            categoryColumn = new DataGridViewTextBoxColumn();
            typesColumn = new DataGridViewTextBoxColumn();
            addButton = new SelveFen.Forms.FlatButton();
            removeButton = new SelveFen.Forms.FlatButton();
            label2 = new Label();
            directionButton = new SelveFen.Forms.FlatButton();
            subComponentFilterButton = new SelveFen.Forms.FlatButton();
            debugButton = new SelveFen.Forms.FlatButton();
            okButton = new Button();
            cancelButton = new Button();
            projectButton = new SelveFen.Forms.FlatButton();
            projectContextMenuStrip = new ContextMenuStrip(components);
            ((System.ComponentModel.ISupportInitialize)familiesDataGridView).BeginInit();
            projectContextMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // familiesDataGridView
            // 
            familiesDataGridView.AllowUserToAddRows = false;
            familiesDataGridView.AllowUserToDeleteRows = false;
            familiesDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(familiesDataGridView, "familiesDataGridView");
            familiesDataGridView.BackgroundColor = SystemColors.Window;
            familiesDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            familiesDataGridView.Columns.AddRange(new DataGridViewColumn[] { exportColumn, familyNameColumn, categoryColumn, typesColumn });
            familiesDataGridView.MultiSelect = false;
            familiesDataGridView.Name = "familiesDataGridView";
            familiesDataGridView.RowHeadersVisible = false;
            familiesDataGridView.RowTemplate.Height = 21;
            familiesDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // exportColumn
            // 
            resources.ApplyResources(exportColumn, "exportColumn");
            exportColumn.Name = "exportColumn";
            // 
            // familyNameColumn
            // 
            resources.ApplyResources(familyNameColumn, "familyNameColumn");
            familyNameColumn.Name = "familyNameColumn";
            familyNameColumn.ReadOnly = true;
            // 
            // categoryColumn
            // 
            resources.ApplyResources(categoryColumn, "categoryColumn");
            categoryColumn.Name = "categoryColumn";
            categoryColumn.ReadOnly = true;
            // 
            // typesColumn
            // 
            typesColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(typesColumn, "typesColumn");
            typesColumn.Name = "typesColumn";
            typesColumn.ReadOnly = true;
            // 
            // addButton
            // 
            resources.ApplyResources(addButton, "addButton");
            addButton.ButtonImageKey = "FolderPlus";
            addButton.FlatStyle = false;
            addButton.Name = "addButton";
            addButton.ShowImage = true;
            addButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            addButton.ButtonClick += AddButton_ButtonClick;
            // 
            // projectButton
            // 
            resources.ApplyResources(projectButton, "projectButton");
            projectButton.DropDownButton = true;
            projectButton.FlatStyle = false;
            projectButton.Name = "projectButton";
            projectButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            projectButton.ButtonClick += ProjectButton_ButtonClick;
            // 
            // removeButton
            // 
            resources.ApplyResources(removeButton, "removeButton");
            removeButton.ButtonImageKey = "FolderMinus";
            removeButton.FlatStyle = false;
            removeButton.Name = "removeButton";
            removeButton.ShowImage = true;
            removeButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            removeButton.ButtonClick += RemoveButton_ButtonClick;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // directionButton
            // 
            resources.ApplyResources(directionButton, "directionButton");
            directionButton.DropDownButton = true;
            directionButton.FlatStyle = false;
            directionButton.Name = "directionButton";
            directionButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            directionButton.ButtonClick += DirectionButton_ButtonClick;
            // 
            // subComponentFilterButton
            // 
            resources.ApplyResources(subComponentFilterButton, "subComponentFilterButton");
            subComponentFilterButton.FlatStyle = false;
            subComponentFilterButton.Name = "subComponentFilterButton";
            subComponentFilterButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            subComponentFilterButton.ButtonClick += SubComponentFilterButton_ButtonClick;
            // 
            // debugButton
            // 
            resources.ApplyResources(debugButton, "debugButton");
            debugButton.FlatStyle = false;
            debugButton.Name = "debugButton";
            debugButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            debugButton.ButtonClick += DebugButton_ButtonClick;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += OkButton_Click;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // projectContextMenuStrip
            // 
            projectContextMenuStrip.Name = "projectContextMenuStrip";
            // 
            // RfaExportDialog
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(label1);
            Controls.Add(familiesDataGridView);
            Controls.Add(addButton);
            Controls.Add(projectButton);
            Controls.Add(removeButton);
            Controls.Add(label2);
            Controls.Add(directionButton);
            Controls.Add(subComponentFilterButton);
            Controls.Add(debugButton);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RfaExportDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)familiesDataGridView).EndInit();
            projectContextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private Label label1;
        private Label label2;
        private System.Windows.Forms.DataGridView familiesDataGridView;
        private DataGridViewCheckBoxColumn exportColumn;
        private DataGridViewTextBoxColumn familyNameColumn;
        private DataGridViewTextBoxColumn categoryColumn;
        private DataGridViewTextBoxColumn typesColumn;
        private FlatButton addButton;
        private FlatButton projectButton;
        private FlatButton removeButton;
        private FlatButton directionButton;
        private FlatButton subComponentFilterButton;
        private FlatButton debugButton;
        private Button okButton;
        private Button cancelButton;
        private ContextMenuStrip projectContextMenuStrip;
    }
}
