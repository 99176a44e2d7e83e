namespace SelveFen.UI.Import
{
    partial class ImportMappingDebugDropDown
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportMappingDebugDropDown));
            this.allAutoFamilyCheckBox = new System.Windows.Forms.CheckBox();
            this.notUseFamilyCacheCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.loadPartsInstanceFamilyInstanceRadioButton = new System.Windows.Forms.RadioButton();
            this.loadPartsInstanceDirectShapeRadioButton = new System.Windows.Forms.RadioButton();
            this.loadPartsInstanceDefaultRadioButton = new System.Windows.Forms.RadioButton();
            this.notConnectRouteCheckBox = new System.Windows.Forms.CheckBox();
            this.cacheClearButton = new SelveFen.Forms.FlatButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // allAutoFamilyCheckBox
            // 
            resources.ApplyResources(this.allAutoFamilyCheckBox, "allAutoFamilyCheckBox");
            this.allAutoFamilyCheckBox.Name = "allAutoFamilyCheckBox";
            this.allAutoFamilyCheckBox.UseVisualStyleBackColor = true;
            // 
            // notUseFamilyCacheCheckBox
            // 
            resources.ApplyResources(this.notUseFamilyCacheCheckBox, "notUseFamilyCacheCheckBox");
            this.notUseFamilyCacheCheckBox.Name = "notUseFamilyCacheCheckBox";
            this.notUseFamilyCacheCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.loadPartsInstanceFamilyInstanceRadioButton);
            this.groupBox1.Controls.Add(this.loadPartsInstanceDirectShapeRadioButton);
            this.groupBox1.Controls.Add(this.loadPartsInstanceDefaultRadioButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // loadPartsInstanceFamilyInstanceRadioButton
            // 
            resources.ApplyResources(this.loadPartsInstanceFamilyInstanceRadioButton, "loadPartsInstanceFamilyInstanceRadioButton");
            this.loadPartsInstanceFamilyInstanceRadioButton.Name = "loadPartsInstanceFamilyInstanceRadioButton";
            this.loadPartsInstanceFamilyInstanceRadioButton.TabStop = true;
            this.loadPartsInstanceFamilyInstanceRadioButton.UseVisualStyleBackColor = true;
            // 
            // loadPartsInstanceDirectShapeRadioButton
            // 
            resources.ApplyResources(this.loadPartsInstanceDirectShapeRadioButton, "loadPartsInstanceDirectShapeRadioButton");
            this.loadPartsInstanceDirectShapeRadioButton.Name = "loadPartsInstanceDirectShapeRadioButton";
            this.loadPartsInstanceDirectShapeRadioButton.TabStop = true;
            this.loadPartsInstanceDirectShapeRadioButton.UseVisualStyleBackColor = true;
            // 
            // loadPartsInstanceDefaultRadioButton
            // 
            resources.ApplyResources(this.loadPartsInstanceDefaultRadioButton, "loadPartsInstanceDefaultRadioButton");
            this.loadPartsInstanceDefaultRadioButton.Name = "loadPartsInstanceDefaultRadioButton";
            this.loadPartsInstanceDefaultRadioButton.TabStop = true;
            this.loadPartsInstanceDefaultRadioButton.UseVisualStyleBackColor = true;
            // 
            // notConnectRouteCheckBox
            // 
            resources.ApplyResources(this.notConnectRouteCheckBox, "notConnectRouteCheckBox");
            this.notConnectRouteCheckBox.Name = "notConnectRouteCheckBox";
            this.notConnectRouteCheckBox.UseVisualStyleBackColor = true;
            // 
            // cacheClearButton
            // 
            resources.ApplyResources(this.cacheClearButton, "cacheClearButton");
            this.cacheClearButton.FlatStyle = false;
            this.cacheClearButton.Name = "cacheClearButton";
            this.cacheClearButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
            this.cacheClearButton.ButtonClick += new System.EventHandler(this.CacheClearButton_ButtonClick);
            // 
            // ImportMappingDebugDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.cacheClearButton);
            this.Controls.Add(this.notConnectRouteCheckBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.notUseFamilyCacheCheckBox);
            this.Controls.Add(this.allAutoFamilyCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportMappingDebugDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Deactivate += new System.EventHandler(this.DropDownFormParameterList_Deactivate);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox allAutoFamilyCheckBox;
        private System.Windows.Forms.CheckBox notUseFamilyCacheCheckBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton loadPartsInstanceFamilyInstanceRadioButton;
        private System.Windows.Forms.RadioButton loadPartsInstanceDirectShapeRadioButton;
        private System.Windows.Forms.RadioButton loadPartsInstanceDefaultRadioButton;
        private System.Windows.Forms.CheckBox notConnectRouteCheckBox;
        private SelveFen.Forms.FlatButton cacheClearButton;
    }
}
