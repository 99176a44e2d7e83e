namespace SelveFen.UI.Import
{
    partial class ImportMappingDialog
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportMappingDialog));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.purposeTabPage = new System.Windows.Forms.TabPage();
            this.subsetTabPage = new System.Windows.Forms.TabPage();
            this.partsTabPage = new System.Windows.Forms.TabPage();
            this.importMappingButton = new SelveFen.Forms.FlatButton();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.importContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.resetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl.SuspendLayout();
            this.importContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.purposeTabPage);
            this.tabControl.Controls.Add(this.subsetTabPage);
            this.tabControl.Controls.Add(this.partsTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // purposeTabPage
            // 
            resources.ApplyResources(this.purposeTabPage, "purposeTabPage");
            this.purposeTabPage.Name = "purposeTabPage";
            this.purposeTabPage.UseVisualStyleBackColor = true;
            // 
            // subsetTabPage
            // 
            resources.ApplyResources(this.subsetTabPage, "subsetTabPage");
            this.subsetTabPage.Name = "subsetTabPage";
            this.subsetTabPage.UseVisualStyleBackColor = true;
            // 
            // partsTabPage
            // 
            resources.ApplyResources(this.partsTabPage, "partsTabPage");
            this.partsTabPage.Name = "partsTabPage";
            this.partsTabPage.UseVisualStyleBackColor = true;
            // 
            // importMappingButton
            // 
            resources.ApplyResources(this.importMappingButton, "importMappingButton");
            this.importMappingButton.DropDownButton = true;
            this.importMappingButton.FlatStyle = false;
            this.importMappingButton.Name = "importMappingButton";
            this.importMappingButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
            this.importMappingButton.ButtonClick += new System.EventHandler(this.ImportMappingButton_ButtonClick);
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
            // importContextMenuStrip
            // 
            resources.ApplyResources(this.importContextMenuStrip, "importContextMenuStrip");
            this.importContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripSeparator1,
            this.resetToolStripMenuItem});
            this.importContextMenuStrip.Name = "importContextMenuStrip";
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
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // resetToolStripMenuItem
            // 
            resources.ApplyResources(this.resetToolStripMenuItem, "resetToolStripMenuItem");
            this.resetToolStripMenuItem.Name = "resetToolStripMenuItem";
            this.resetToolStripMenuItem.Click += new System.EventHandler(this.ResetToolStripMenuItem_Click);
            // 
            // ImportMappingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.importMappingButton);
            this.Controls.Add(this.tabControl);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "ImportMappingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportMappingDialog_FormClosing);
            this.tabControl.ResumeLayout(false);
            this.importContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage subsetTabPage;
        private System.Windows.Forms.TabPage partsTabPage;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private SelveFen.Forms.FlatButton importMappingButton;
        private System.Windows.Forms.ContextMenuStrip importContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.TabPage purposeTabPage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem resetToolStripMenuItem;
    }
}
