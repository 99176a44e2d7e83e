namespace SelveFen.UI.Import {
	partial class ImportMappingFamilyPreviewPanel {

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing ) {
			if( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナーで生成されたコード

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportMappingFamilyPreviewPanel));
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.viewSplitContainer = new System.Windows.Forms.SplitContainer();
			this.bothViewButton = new SelveFen.Forms.FlatButton();
			this.familyViewButton = new SelveFen.Forms.FlatButton();
			this.partsViewButton = new SelveFen.Forms.FlatButton();
			this.elementHost = new System.Windows.Forms.Integration.ElementHost();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.placementPanel = new System.Windows.Forms.Panel();
			this.reverseCheckBox = new System.Windows.Forms.CheckBox();
			this.offsetYUpDown = new System.Windows.Forms.NumericUpDown();
			this.offsetXUpDown = new System.Windows.Forms.NumericUpDown();
			this.label18 = new System.Windows.Forms.Label();
			this.offsetZUpDown = new System.Windows.Forms.NumericUpDown();
			this.alignmentYPanel = new System.Windows.Forms.Panel();
			this.alignmentYTopButton = new SelveFen.Forms.FlatButton();
			this.alignmentYCenterButton = new SelveFen.Forms.FlatButton();
			this.alignmentYBottomButton = new SelveFen.Forms.FlatButton();
			this.alignmentYTrackBar = new System.Windows.Forms.TrackBar();
			this.alignmentXPanel = new System.Windows.Forms.Panel();
			this.alignmentXRightButton = new SelveFen.Forms.FlatButton();
			this.alignmentXCenterButton = new SelveFen.Forms.FlatButton();
			this.alignmentXLeftButton = new SelveFen.Forms.FlatButton();
			this.alignmentXTrackBar = new System.Windows.Forms.TrackBar();
			this.alignmentZPanel = new System.Windows.Forms.Panel();
			this.alignmentZCenterButton = new SelveFen.Forms.FlatButton();
			this.alignmentZLowerButton = new SelveFen.Forms.FlatButton();
			this.alignmentZTrackBar = new System.Windows.Forms.TrackBar();
			this.alignmentZUpperButton = new SelveFen.Forms.FlatButton();
			this.resetButton = new SelveFen.Forms.FlatButton();
			this.label23 = new System.Windows.Forms.Label();
			this.label22 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.rotationYLButton = new SelveFen.Forms.FlatButton();
			this.rotationYRButton = new SelveFen.Forms.FlatButton();
			this.rotationXLButton = new SelveFen.Forms.FlatButton();
			this.rotationXRButton = new SelveFen.Forms.FlatButton();
			this.alignmentZCheckBox = new System.Windows.Forms.CheckBox();
			this.rotationZLButton = new SelveFen.Forms.FlatButton();
			this.alignmentYCheckBox = new System.Windows.Forms.CheckBox();
			this.rotationZRButton = new SelveFen.Forms.FlatButton();
			this.alignmentXCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.viewSplitContainer)).BeginInit();
			this.viewSplitContainer.Panel1.SuspendLayout();
			this.viewSplitContainer.Panel2.SuspendLayout();
			this.viewSplitContainer.SuspendLayout();
			this.panel1.SuspendLayout();
			this.placementPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.offsetYUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetXUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetZUpDown)).BeginInit();
			this.alignmentYPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.alignmentYTrackBar)).BeginInit();
			this.alignmentXPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.alignmentXTrackBar)).BeginInit();
			this.alignmentZPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.alignmentZTrackBar)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			resources.ApplyResources(this.splitContainer, "splitContainer");
			this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.panel2);
			this.splitContainer.Panel1.Layout += new System.Windows.Forms.LayoutEventHandler(this.SplitContainer1_Panel1_Layout);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.panel1);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.viewSplitContainer);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label1.Name = "label1";
			// 
			// viewSplitContainer
			// 
			resources.ApplyResources(this.viewSplitContainer, "viewSplitContainer");
			this.viewSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.viewSplitContainer.Name = "viewSplitContainer";
			// 
			// viewSplitContainer.Panel1
			// 
			this.viewSplitContainer.Panel1.Controls.Add(this.bothViewButton);
			this.viewSplitContainer.Panel1.Controls.Add(this.familyViewButton);
			this.viewSplitContainer.Panel1.Controls.Add(this.partsViewButton);
			// 
			// viewSplitContainer.Panel2
			// 
			this.viewSplitContainer.Panel2.Controls.Add(this.elementHost);
			// 
			// bothViewButton
			// 
			this.bothViewButton.ButtonImageKey = "PartsBoth";
			resources.ApplyResources(this.bothViewButton, "bothViewButton");
			this.bothViewButton.Name = "bothViewButton";
			this.bothViewButton.ShowImage = true;
			this.bothViewButton.ButtonClick += new System.EventHandler(this.ViewButton_ButtonClick);
			// 
			// familyViewButton
			// 
			this.familyViewButton.ButtonImageKey = "PartsRevit";
			resources.ApplyResources(this.familyViewButton, "familyViewButton");
			this.familyViewButton.Name = "familyViewButton";
			this.familyViewButton.ShowImage = true;
			this.familyViewButton.ButtonClick += new System.EventHandler(this.ViewButton_ButtonClick);
			// 
			// partsViewButton
			// 
			this.partsViewButton.ButtonImageKey = "PartsSyrario";
			resources.ApplyResources(this.partsViewButton, "partsViewButton");
			this.partsViewButton.Name = "partsViewButton";
			this.partsViewButton.ShowImage = true;
			this.partsViewButton.ButtonClick += new System.EventHandler(this.ViewButton_ButtonClick);
			// 
			// elementHost
			// 
			this.elementHost.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.elementHost, "elementHost");
			this.elementHost.Name = "elementHost";
			this.elementHost.Child = null;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.placementPanel);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.label2.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label2.Name = "label2";
			// 
			// placementPanel
			// 
			resources.ApplyResources(this.placementPanel, "placementPanel");
			this.placementPanel.Controls.Add(this.reverseCheckBox);
			this.placementPanel.Controls.Add(this.offsetYUpDown);
			this.placementPanel.Controls.Add(this.offsetXUpDown);
			this.placementPanel.Controls.Add(this.label18);
			this.placementPanel.Controls.Add(this.offsetZUpDown);
			this.placementPanel.Controls.Add(this.alignmentYPanel);
			this.placementPanel.Controls.Add(this.alignmentXPanel);
			this.placementPanel.Controls.Add(this.alignmentZPanel);
			this.placementPanel.Controls.Add(this.resetButton);
			this.placementPanel.Controls.Add(this.label23);
			this.placementPanel.Controls.Add(this.label22);
			this.placementPanel.Controls.Add(this.label21);
			this.placementPanel.Controls.Add(this.label20);
			this.placementPanel.Controls.Add(this.label19);
			this.placementPanel.Controls.Add(this.label17);
			this.placementPanel.Controls.Add(this.label16);
			this.placementPanel.Controls.Add(this.label15);
			this.placementPanel.Controls.Add(this.label14);
			this.placementPanel.Controls.Add(this.label13);
			this.placementPanel.Controls.Add(this.label12);
			this.placementPanel.Controls.Add(this.rotationYLButton);
			this.placementPanel.Controls.Add(this.rotationYRButton);
			this.placementPanel.Controls.Add(this.rotationXLButton);
			this.placementPanel.Controls.Add(this.rotationXRButton);
			this.placementPanel.Controls.Add(this.alignmentZCheckBox);
			this.placementPanel.Controls.Add(this.rotationZLButton);
			this.placementPanel.Controls.Add(this.alignmentYCheckBox);
			this.placementPanel.Controls.Add(this.rotationZRButton);
			this.placementPanel.Controls.Add(this.alignmentXCheckBox);
			this.placementPanel.Name = "placementPanel";
			// 
			// reverseCheckBox
			// 
			resources.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
			this.reverseCheckBox.Name = "reverseCheckBox";
			this.reverseCheckBox.UseVisualStyleBackColor = true;
			this.reverseCheckBox.CheckedChanged += new System.EventHandler(this.ReverseCheckBox_CheckedChanged);
			// 
			// offsetYUpDown
			// 
			this.offsetYUpDown.DecimalPlaces = 3;
			resources.ApplyResources(this.offsetYUpDown, "offsetYUpDown");
			this.offsetYUpDown.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.offsetYUpDown.Minimum = new decimal(new int[] { 1000000, 0, 0, -2147483648 });
			this.offsetYUpDown.Name = "offsetYUpDown";
			this.offsetYUpDown.ValueChanged += new System.EventHandler(this.OffsetUpDown_ValueChanged);
			// 
			// offsetXUpDown
			// 
			this.offsetXUpDown.DecimalPlaces = 3;
			resources.ApplyResources(this.offsetXUpDown, "offsetXUpDown");
			this.offsetXUpDown.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.offsetXUpDown.Minimum = new decimal(new int[] { 1000000, 0, 0, -2147483648 });
			this.offsetXUpDown.Name = "offsetXUpDown";
			this.offsetXUpDown.ValueChanged += new System.EventHandler(this.OffsetUpDown_ValueChanged);
			// 
			// label18
			// 
			resources.ApplyResources(this.label18, "label18");
			this.label18.Name = "label18";
			// 
			// offsetZUpDown
			// 
			this.offsetZUpDown.DecimalPlaces = 3;
			resources.ApplyResources(this.offsetZUpDown, "offsetZUpDown");
			this.offsetZUpDown.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.offsetZUpDown.Minimum = new decimal(new int[] { 1000000, 0, 0, -2147483648 });
			this.offsetZUpDown.Name = "offsetZUpDown";
			this.offsetZUpDown.ValueChanged += new System.EventHandler(this.OffsetUpDown_ValueChanged);
			// 
			// alignmentYPanel
			// 
			this.alignmentYPanel.Controls.Add(this.alignmentYTopButton);
			this.alignmentYPanel.Controls.Add(this.alignmentYCenterButton);
			this.alignmentYPanel.Controls.Add(this.alignmentYBottomButton);
			this.alignmentYPanel.Controls.Add(this.alignmentYTrackBar);
			resources.ApplyResources(this.alignmentYPanel, "alignmentYPanel");
			this.alignmentYPanel.Name = "alignmentYPanel";
			// 
			// alignmentYTopButton
			// 
			resources.ApplyResources(this.alignmentYTopButton, "alignmentYTopButton");
			this.alignmentYTopButton.Name = "alignmentYTopButton";
			this.alignmentYTopButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentYTopButton.ButtonClick += new System.EventHandler(this.AlignmentYButton_ButtonClick);
			// 
			// alignmentYCenterButton
			// 
			resources.ApplyResources(this.alignmentYCenterButton, "alignmentYCenterButton");
			this.alignmentYCenterButton.Name = "alignmentYCenterButton";
			this.alignmentYCenterButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentYCenterButton.ButtonClick += new System.EventHandler(this.AlignmentYButton_ButtonClick);
			// 
			// alignmentYBottomButton
			// 
			resources.ApplyResources(this.alignmentYBottomButton, "alignmentYBottomButton");
			this.alignmentYBottomButton.Name = "alignmentYBottomButton";
			this.alignmentYBottomButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentYBottomButton.ButtonClick += new System.EventHandler(this.AlignmentYButton_ButtonClick);
			// 
			// alignmentYTrackBar
			// 
			resources.ApplyResources(this.alignmentYTrackBar, "alignmentYTrackBar");
			this.alignmentYTrackBar.Name = "alignmentYTrackBar";
			this.alignmentYTrackBar.Value = 5;
			this.alignmentYTrackBar.ValueChanged += new System.EventHandler(this.AlignmentTrackBar_ValueChanged);
			// 
			// alignmentXPanel
			// 
			this.alignmentXPanel.Controls.Add(this.alignmentXRightButton);
			this.alignmentXPanel.Controls.Add(this.alignmentXCenterButton);
			this.alignmentXPanel.Controls.Add(this.alignmentXLeftButton);
			this.alignmentXPanel.Controls.Add(this.alignmentXTrackBar);
			resources.ApplyResources(this.alignmentXPanel, "alignmentXPanel");
			this.alignmentXPanel.Name = "alignmentXPanel";
			// 
			// alignmentXRightButton
			// 
			resources.ApplyResources(this.alignmentXRightButton, "alignmentXRightButton");
			this.alignmentXRightButton.Name = "alignmentXRightButton";
			this.alignmentXRightButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentXRightButton.ButtonClick += new System.EventHandler(this.AlignmentXButton_ButtonClick);
			// 
			// alignmentXCenterButton
			// 
			resources.ApplyResources(this.alignmentXCenterButton, "alignmentXCenterButton");
			this.alignmentXCenterButton.Name = "alignmentXCenterButton";
			this.alignmentXCenterButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentXCenterButton.ButtonClick += new System.EventHandler(this.AlignmentXButton_ButtonClick);
			// 
			// alignmentXLeftButton
			// 
			resources.ApplyResources(this.alignmentXLeftButton, "alignmentXLeftButton");
			this.alignmentXLeftButton.Name = "alignmentXLeftButton";
			this.alignmentXLeftButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentXLeftButton.ButtonClick += new System.EventHandler(this.AlignmentXButton_ButtonClick);
			// 
			// alignmentXTrackBar
			// 
			resources.ApplyResources(this.alignmentXTrackBar, "alignmentXTrackBar");
			this.alignmentXTrackBar.Name = "alignmentXTrackBar";
			this.alignmentXTrackBar.Value = 5;
			this.alignmentXTrackBar.ValueChanged += new System.EventHandler(this.AlignmentTrackBar_ValueChanged);
			// 
			// alignmentZPanel
			// 
			this.alignmentZPanel.Controls.Add(this.alignmentZCenterButton);
			this.alignmentZPanel.Controls.Add(this.alignmentZLowerButton);
			this.alignmentZPanel.Controls.Add(this.alignmentZTrackBar);
			this.alignmentZPanel.Controls.Add(this.alignmentZUpperButton);
			resources.ApplyResources(this.alignmentZPanel, "alignmentZPanel");
			this.alignmentZPanel.Name = "alignmentZPanel";
			// 
			// alignmentZCenterButton
			// 
			resources.ApplyResources(this.alignmentZCenterButton, "alignmentZCenterButton");
			this.alignmentZCenterButton.Name = "alignmentZCenterButton";
			this.alignmentZCenterButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentZCenterButton.ButtonClick += new System.EventHandler(this.AlignmentZButton_ButtonClick);
			// 
			// alignmentZLowerButton
			// 
			resources.ApplyResources(this.alignmentZLowerButton, "alignmentZLowerButton");
			this.alignmentZLowerButton.Name = "alignmentZLowerButton";
			this.alignmentZLowerButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentZLowerButton.ButtonClick += new System.EventHandler(this.AlignmentZButton_ButtonClick);
			// 
			// alignmentZTrackBar
			// 
			resources.ApplyResources(this.alignmentZTrackBar, "alignmentZTrackBar");
			this.alignmentZTrackBar.Name = "alignmentZTrackBar";
			this.alignmentZTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.alignmentZTrackBar.ValueChanged += new System.EventHandler(this.AlignmentTrackBar_ValueChanged);
			// 
			// alignmentZUpperButton
			// 
			resources.ApplyResources(this.alignmentZUpperButton, "alignmentZUpperButton");
			this.alignmentZUpperButton.Name = "alignmentZUpperButton";
			this.alignmentZUpperButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.alignmentZUpperButton.ButtonClick += new System.EventHandler(this.AlignmentZButton_ButtonClick);
			// 
			// resetButton
			// 
			resources.ApplyResources(this.resetButton, "resetButton");
			this.resetButton.FlatStyle = false;
			this.resetButton.Name = "resetButton";
			this.resetButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.resetButton.ButtonClick += new System.EventHandler(this.ResetButton_ButtonClick);
			// 
			// label23
			// 
			resources.ApplyResources(this.label23, "label23");
			this.label23.Name = "label23";
			// 
			// label22
			// 
			resources.ApplyResources(this.label22, "label22");
			this.label22.Name = "label22";
			// 
			// label21
			// 
			resources.ApplyResources(this.label21, "label21");
			this.label21.Name = "label21";
			// 
			// label20
			// 
			resources.ApplyResources(this.label20, "label20");
			this.label20.Name = "label20";
			// 
			// label19
			// 
			resources.ApplyResources(this.label19, "label19");
			this.label19.Name = "label19";
			// 
			// label17
			// 
			resources.ApplyResources(this.label17, "label17");
			this.label17.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label17.Name = "label17";
			// 
			// label16
			// 
			resources.ApplyResources(this.label16, "label16");
			this.label16.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label16.Name = "label16";
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label15.Name = "label15";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// rotationYLButton
			// 
			this.rotationYLButton.ButtonImageKey = "Rotate1";
			this.rotationYLButton.FlatStyle = false;
			resources.ApplyResources(this.rotationYLButton, "rotationYLButton");
			this.rotationYLButton.Name = "rotationYLButton";
			this.rotationYLButton.ShowImage = true;
			this.rotationYLButton.ShowText = false;
			this.rotationYLButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Near;
			this.rotationYLButton.ButtonClick += new System.EventHandler(this.RotationButton_ButtonClick);
			// 
			// rotationYRButton
			// 
			this.rotationYRButton.ButtonImageKey = "Rotate2";
			this.rotationYRButton.FlatStyle = false;
			resources.ApplyResources(this.rotationYRButton, "rotationYRButton");
			this.rotationYRButton.Name = "rotationYRButton";
			this.rotationYRButton.ShowImage = true;
			this.rotationYRButton.ShowText = false;
			this.rotationYRButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Near;
			this.rotationYRButton.ButtonClick += new System.EventHandler(this.RotationButton_ButtonClick);
			// 
			// rotationXLButton
			// 
			this.rotationXLButton.ButtonImageKey = "Rotate1";
			this.rotationXLButton.FlatStyle = false;
			resources.ApplyResources(this.rotationXLButton, "rotationXLButton");
			this.rotationXLButton.Name = "rotationXLButton";
			this.rotationXLButton.ShowImage = true;
			this.rotationXLButton.ShowText = false;
			this.rotationXLButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Near;
			this.rotationXLButton.ButtonClick += new System.EventHandler(this.RotationButton_ButtonClick);
			// 
			// rotationXRButton
			// 
			this.rotationXRButton.ButtonImageKey = "Rotate2";
			this.rotationXRButton.FlatStyle = false;
			resources.ApplyResources(this.rotationXRButton, "rotationXRButton");
			this.rotationXRButton.Name = "rotationXRButton";
			this.rotationXRButton.ShowImage = true;
			this.rotationXRButton.ShowText = false;
			this.rotationXRButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Near;
			this.rotationXRButton.ButtonClick += new System.EventHandler(this.RotationButton_ButtonClick);
			// 
			// alignmentZCheckBox
			// 
			resources.ApplyResources(this.alignmentZCheckBox, "alignmentZCheckBox");
			this.alignmentZCheckBox.Name = "alignmentZCheckBox";
			this.alignmentZCheckBox.UseVisualStyleBackColor = true;
			this.alignmentZCheckBox.CheckedChanged += new System.EventHandler(this.AlignmentCheckBox_CheckedChanged);
			// 
			// rotationZLButton
			// 
			this.rotationZLButton.ButtonImageKey = "Rotate1";
			this.rotationZLButton.FlatStyle = false;
			resources.ApplyResources(this.rotationZLButton, "rotationZLButton");
			this.rotationZLButton.Name = "rotationZLButton";
			this.rotationZLButton.ShowImage = true;
			this.rotationZLButton.ShowText = false;
			this.rotationZLButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Near;
			this.rotationZLButton.ButtonClick += new System.EventHandler(this.RotationButton_ButtonClick);
			// 
			// alignmentYCheckBox
			// 
			resources.ApplyResources(this.alignmentYCheckBox, "alignmentYCheckBox");
			this.alignmentYCheckBox.Name = "alignmentYCheckBox";
			this.alignmentYCheckBox.UseVisualStyleBackColor = true;
			this.alignmentYCheckBox.CheckedChanged += new System.EventHandler(this.AlignmentCheckBox_CheckedChanged);
			// 
			// rotationZRButton
			// 
			this.rotationZRButton.ButtonImageKey = "Rotate2";
			this.rotationZRButton.FlatStyle = false;
			resources.ApplyResources(this.rotationZRButton, "rotationZRButton");
			this.rotationZRButton.Name = "rotationZRButton";
			this.rotationZRButton.ShowImage = true;
			this.rotationZRButton.ShowText = false;
			this.rotationZRButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Near;
			this.rotationZRButton.ButtonClick += new System.EventHandler(this.RotationButton_ButtonClick);
			// 
			// alignmentXCheckBox
			// 
			resources.ApplyResources(this.alignmentXCheckBox, "alignmentXCheckBox");
			this.alignmentXCheckBox.Name = "alignmentXCheckBox";
			this.alignmentXCheckBox.UseVisualStyleBackColor = true;
			this.alignmentXCheckBox.CheckedChanged += new System.EventHandler(this.AlignmentCheckBox_CheckedChanged);
			// 
			// ImportMappingFamilyPreviewPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.splitContainer);
			this.Name = "ImportMappingFamilyPreviewPanel";
			this.Load += new System.EventHandler(this.ImportMappingFamilyPreviewPanel_Load);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.viewSplitContainer.Panel1.ResumeLayout(false);
			this.viewSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.viewSplitContainer)).EndInit();
			this.viewSplitContainer.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.placementPanel.ResumeLayout(false);
			this.placementPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.offsetYUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetXUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetZUpDown)).EndInit();
			this.alignmentYPanel.ResumeLayout(false);
			this.alignmentYPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.alignmentYTrackBar)).EndInit();
			this.alignmentXPanel.ResumeLayout(false);
			this.alignmentXPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.alignmentXTrackBar)).EndInit();
			this.alignmentZPanel.ResumeLayout(false);
			this.alignmentZPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.alignmentZTrackBar)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel placementPanel;
		private System.Windows.Forms.Integration.ElementHost elementHost;
		private SelveFen.Forms.FlatButton partsViewButton;
		private SelveFen.Forms.FlatButton bothViewButton;
		private SelveFen.Forms.FlatButton familyViewButton;
		private System.Windows.Forms.TrackBar alignmentXTrackBar;
		private System.Windows.Forms.TrackBar alignmentZTrackBar;
		private System.Windows.Forms.TrackBar alignmentYTrackBar;
		private System.Windows.Forms.CheckBox alignmentXCheckBox;
		private System.Windows.Forms.CheckBox alignmentYCheckBox;
		private System.Windows.Forms.CheckBox alignmentZCheckBox;
		private SelveFen.Forms.FlatButton rotationZRButton;
		private SelveFen.Forms.FlatButton rotationYLButton;
		private SelveFen.Forms.FlatButton rotationYRButton;
		private SelveFen.Forms.FlatButton rotationXLButton;
		private SelveFen.Forms.FlatButton rotationXRButton;
		private SelveFen.Forms.FlatButton rotationZLButton;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label19;
		private SelveFen.Forms.FlatButton resetButton;
		private System.Windows.Forms.Panel alignmentYPanel;
		private System.Windows.Forms.Panel alignmentXPanel;
		private System.Windows.Forms.Panel alignmentZPanel;
		private System.Windows.Forms.SplitContainer viewSplitContainer;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.NumericUpDown offsetZUpDown;
		private System.Windows.Forms.Label label20;
		private SelveFen.Forms.FlatButton alignmentYTopButton;
		private SelveFen.Forms.FlatButton alignmentYCenterButton;
		private SelveFen.Forms.FlatButton alignmentYBottomButton;
		private SelveFen.Forms.FlatButton alignmentXRightButton;
		private SelveFen.Forms.FlatButton alignmentXCenterButton;
		private SelveFen.Forms.FlatButton alignmentXLeftButton;
		private SelveFen.Forms.FlatButton alignmentZCenterButton;
		private SelveFen.Forms.FlatButton alignmentZLowerButton;
		private SelveFen.Forms.FlatButton alignmentZUpperButton;
		private System.Windows.Forms.NumericUpDown offsetYUpDown;
		private System.Windows.Forms.NumericUpDown offsetXUpDown;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.CheckBox reverseCheckBox;
	}
}
