/*
 * A pop-up tool window holding the family-generation options: a path text box guarded by a check
 * box, plus three flag check boxes. Callers construct it, copy values in through the properties,
 * place it next to a cell with CalcBounds, and read the properties back. Every value lives only in
 * its control, with no separate backing fields.
 */
using DotCAD.Math;
using SelveFen.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// Pop-up panel for the generation tool's options. It closes on Escape or whenever it loses
    /// activation, so any click elsewhere ends editing.
    /// </summary>
    public class ImportSettingsFamilyManufacturerEngineDropDown : Form
    {
        /// <summary>
        /// Its Enabled state follows bimRvPathCheckBox through BimRvPathCheckBox_CheckedChanged.
        /// </summary>
        private SelveFen.Forms.TextBoxWithHeadline bimRvPathTextBox;
        private System.Windows.Forms.CheckBox bimRvPathCheckBox;
        private System.Windows.Forms.CheckBox showPromptCheckBox;
        private System.Windows.Forms.CheckBox outputLogFileCheckBox;
        private System.Windows.Forms.CheckBox notSkipBugFamilyCreateCheckBox;
        /// <summary>
        /// The designer code adds nothing to this container, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ImportSettingsFamilyManufacturerEngineDropDown()
        {
            // Must run before any property is used, because each property reads or writes a
            // control created here.
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads and writes the text box directly, so the path can be set or read even while the
        /// box is disabled.
        /// </summary>
        public string BimRvPath
        {
            get { return this.bimRvPathTextBox.Text; }
            set { this.bimRvPathTextBox.Text = value; }
        }

        /// <summary>
        /// Assigning a value different from the current one raises CheckedChanged, which also
        /// toggles whether the path box can be edited.
        /// </summary>
        public bool IsBimRvPath
        {
            get { return this.bimRvPathCheckBox.Checked; }
            set { this.bimRvPathCheckBox.Checked = value; }
        }

        public bool IsBimRvShowPrompt
        {
            get { return this.showPromptCheckBox.Checked; }
            set { this.showPromptCheckBox.Checked = value; }
        }

        public bool IsBimRvOutputLogFile
        {
            get { return this.outputLogFileCheckBox.Checked; }
            set { this.outputLogFileCheckBox.Checked = value; }
        }

        public bool IsBimRvNotSkipBugFamily
        {
            get { return this.notSkipBugFamilyCreateCheckBox.Checked; }
            set { this.notSkipBugFamilyCreateCheckBox.Checked = value; }
        }

        /// <summary>
        /// Always places the panel below the cell.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds)
        {
            this.CalcBounds(cellBounds, false);
        }
        /// <summary>
        /// Width starts at twice the border plus the scroll bar width, grows to the cell width, and
        /// is clamped to 400–1000. Height is always 300. For example, a 250-wide cell gives 400 and
        /// a 1200-wide cell gives 1000.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            Size borderSize = SystemInformation.BorderSize;
            Size size = new Size();
            // Width starts from zero, so the border and scroll bar only set a floor; for a
            // 600-wide cell the width becomes 600, and the 400 and 1000 limits leave it unchanged.
            size.Width += borderSize.Width * 2;
            size.Height = 300;
            size.Width += SystemInformation.VerticalScrollBarWidth;
            if (size.Width < cellBounds.Width)
                size.Width = cellBounds.Width;
            if (size.Width < 400)
                size.Width = 400;
            if (size.Width > 1000)
                size.Width = 1000;
            // Drop-up places the panel above the cell rather than below it.
            if (dropup)
                this.Bounds = SelveFen.Forms.ControlPaint.GetDropUpBounds(cellBounds, size);
            else
                this.Bounds = SelveFen.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);

        }

        public void AcquireParameters()
        {
        }

        public void UpdateParameters()
        {
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Returning true consumes Escape so the base form does not handle it again.
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            else
                return base.ProcessDialogKey(keyData);
        }

        private void ImportSettingsFamilyManufacturerEngineDropDown_Deactivate(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The path can be edited only while its check box is ticked.
        /// </summary>
        private void BimRvPathCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.bimRvPathTextBox.Enabled = this.bimRvPathCheckBox.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                // base.Dispose then disposes the child controls and the form itself.
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// StartPosition is Manual here so the Bounds set by CalcBounds take effect, and Deactivate
        /// is wired here so losing activation closes the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.bimRvPathTextBox = new SelveFen.Forms.TextBoxWithHeadline();
            this.bimRvPathCheckBox = new System.Windows.Forms.CheckBox();
            this.showPromptCheckBox = new System.Windows.Forms.CheckBox();
            this.outputLogFileCheckBox = new System.Windows.Forms.CheckBox();
            this.notSkipBugFamilyCreateCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // bimRvPathTextBox
            // 
            this.bimRvPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bimRvPathTextBox.HeadlineWidth = 0;
            this.bimRvPathTextBox.LabelText = "";
            this.bimRvPathTextBox.Location = new System.Drawing.Point(9, 31);
            this.bimRvPathTextBox.Name = "bimRvPathTextBox";
            this.bimRvPathTextBox.Size = new System.Drawing.Size(433, 22);
            this.bimRvPathTextBox.TabIndex = 7;
            // 
            // bimRvPathCheckBox
            // 
            this.bimRvPathCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.bimRvPathCheckBox.Location = new System.Drawing.Point(9, 9);
            this.bimRvPathCheckBox.Name = "bimRvPathCheckBox";
            this.bimRvPathCheckBox.Size = new System.Drawing.Size(433, 22);
            this.bimRvPathCheckBox.TabIndex = 9;
            this.bimRvPathCheckBox.Text = "指定したパスにある SyrarioLinkBimRvFamilyManufacturer.exe を使ってファミリを生成";
            this.bimRvPathCheckBox.UseVisualStyleBackColor = true;
            this.bimRvPathCheckBox.CheckedChanged += new System.EventHandler(this.BimRvPathCheckBox_CheckedChanged);
            // 
            // showPromptCheckBox
            // 
            this.showPromptCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.showPromptCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.showPromptCheckBox.Location = new System.Drawing.Point(142, 53);
            this.showPromptCheckBox.Name = "showPromptCheckBox";
            this.showPromptCheckBox.Size = new System.Drawing.Size(76, 22);
            this.showPromptCheckBox.TabIndex = 10;
            this.showPromptCheckBox.Text = "プロンプト";
            this.showPromptCheckBox.UseVisualStyleBackColor = true;
            // 
            // outputLogFileCheckBox
            // 
            this.outputLogFileCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.outputLogFileCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.outputLogFileCheckBox.Location = new System.Drawing.Point(224, 53);
            this.outputLogFileCheckBox.Name = "outputLogFileCheckBox";
            this.outputLogFileCheckBox.Size = new System.Drawing.Size(82, 22);
            this.outputLogFileCheckBox.TabIndex = 11;
            this.outputLogFileCheckBox.Text = "ログファイル";
            this.outputLogFileCheckBox.UseVisualStyleBackColor = true;
            // 
            // notSkipBugFamilyCreateCheckBox
            // 
            this.notSkipBugFamilyCreateCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.notSkipBugFamilyCreateCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.notSkipBugFamilyCreateCheckBox.Location = new System.Drawing.Point(312, 53);
            this.notSkipBugFamilyCreateCheckBox.Name = "notSkipBugFamilyCreateCheckBox";
            this.notSkipBugFamilyCreateCheckBox.Size = new System.Drawing.Size(130, 22);
            this.notSkipBugFamilyCreateCheckBox.TabIndex = 12;
            this.notSkipBugFamilyCreateCheckBox.Text = "すべてBimRvで作成";
            this.notSkipBugFamilyCreateCheckBox.UseVisualStyleBackColor = true;
            // 
            // ImportSettingsFamilyManufacturerEngineDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(454, 82);
            this.ControlBox = false;
            this.Controls.Add(this.notSkipBugFamilyCreateCheckBox);
            this.Controls.Add(this.outputLogFileCheckBox);
            this.Controls.Add(this.showPromptCheckBox);
            this.Controls.Add(this.bimRvPathCheckBox);
            this.Controls.Add(this.bimRvPathTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportSettingsFamilyManufacturerEngineDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Deactivate += new System.EventHandler(this.ImportSettingsFamilyManufacturerEngineDropDown_Deactivate);
            this.ResumeLayout(false);
        }
    }
}
