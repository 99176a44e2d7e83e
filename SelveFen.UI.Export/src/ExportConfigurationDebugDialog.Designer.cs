namespace SelveFen.UI.Export
{
    partial class ExportConfigurationDebugDialog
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportConfigurationDebugDialog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.versionComboBox = new System.Windows.Forms.ComboBox();
            this.exportAllFamiliesCheckBox = new System.Windows.Forms.CheckBox();
            this.exportPolygonMeshAlwaysCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.warningLogCheckBox = new System.Windows.Forms.CheckBox();
            this.notIgnoreThinOpeningCheckBox = new System.Windows.Forms.CheckBox();
            this.disableOpeningCheckToBoardCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.breakElementTextBox = new SelveFen.Forms.TextBoxWithHeadline();
            this.breakElementCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.versionComboBox);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // versionComboBox
            // 
            this.versionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.versionComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.versionComboBox, "versionComboBox");
            this.versionComboBox.Name = "versionComboBox";
            // 
            // exportAllFamiliesCheckBox
            // 
            resources.ApplyResources(this.exportAllFamiliesCheckBox, "exportAllFamiliesCheckBox");
            this.exportAllFamiliesCheckBox.Name = "exportAllFamiliesCheckBox";
            this.exportAllFamiliesCheckBox.UseVisualStyleBackColor = true;
            // 
            // exportPolygonMeshAlwaysCheckBox
            // 
            resources.ApplyResources(this.exportPolygonMeshAlwaysCheckBox, "exportPolygonMeshAlwaysCheckBox");
            this.exportPolygonMeshAlwaysCheckBox.Name = "exportPolygonMeshAlwaysCheckBox";
            this.exportPolygonMeshAlwaysCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.warningLogCheckBox);
            this.groupBox2.Controls.Add(this.exportPolygonMeshAlwaysCheckBox);
            this.groupBox2.Controls.Add(this.exportAllFamiliesCheckBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // warningLogCheckBox
            // 
            resources.ApplyResources(this.warningLogCheckBox, "warningLogCheckBox");
            this.warningLogCheckBox.Name = "warningLogCheckBox";
            this.warningLogCheckBox.UseVisualStyleBackColor = true;
            // 
            // notIgnoreThinOpeningCheckBox
            // 
            resources.ApplyResources(this.notIgnoreThinOpeningCheckBox, "notIgnoreThinOpeningCheckBox");
            this.notIgnoreThinOpeningCheckBox.Name = "notIgnoreThinOpeningCheckBox";
            this.notIgnoreThinOpeningCheckBox.UseVisualStyleBackColor = true;
            // 
            // disableOpeningCheckToBoardCheckBox
            // 
            resources.ApplyResources(this.disableOpeningCheckToBoardCheckBox, "disableOpeningCheckToBoardCheckBox");
            this.disableOpeningCheckToBoardCheckBox.Name = "disableOpeningCheckToBoardCheckBox";
            this.disableOpeningCheckToBoardCheckBox.UseVisualStyleBackColor = true;
            this.disableOpeningCheckToBoardCheckBox.CheckedChanged += new System.EventHandler(this.DisableOpeningCheckToBoardCheckBox_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.breakElementTextBox);
            this.groupBox3.Controls.Add(this.breakElementCheckBox);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // breakElementTextBox
            // 
            resources.ApplyResources(this.breakElementTextBox, "breakElementTextBox");
            this.breakElementTextBox.Name = "breakElementTextBox";
            this.breakElementTextBox.ValueType = SelveFen.Forms.ValueType.Integer;
            // 
            // breakElementCheckBox
            // 
            resources.ApplyResources(this.breakElementCheckBox, "breakElementCheckBox");
            this.breakElementCheckBox.Name = "breakElementCheckBox";
            this.breakElementCheckBox.UseVisualStyleBackColor = true;
            this.breakElementCheckBox.CheckedChanged += new System.EventHandler(this.BreakElementCheckBox_CheckedChanged);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.notIgnoreThinOpeningCheckBox);
            this.groupBox4.Controls.Add(this.disableOpeningCheckToBoardCheckBox);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // ExportConfigurationDebugDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportConfigurationDebugDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Deactivate += new System.EventHandler(this.ExportConfigurationDebugDialog_Deactivate);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox exportAllFamiliesCheckBox;
        private System.Windows.Forms.CheckBox exportPolygonMeshAlwaysCheckBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox warningLogCheckBox;
        private System.Windows.Forms.CheckBox disableOpeningCheckToBoardCheckBox;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox breakElementCheckBox;
        private SelveFen.Forms.TextBoxWithHeadline breakElementTextBox;
        private System.Windows.Forms.CheckBox notIgnoreThinOpeningCheckBox;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ComboBox versionComboBox;
    }
}
