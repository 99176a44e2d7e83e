/*
 * A small modal form with one checkbox, whose state is read and written through
 * IsDebugAllPolymesh. OK and Cancel close it with DialogResult OK or Cancel, and Enter and Esc
 * trigger them through AcceptButton and CancelButton.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SelveFen.UI.RfaExport
{
    public class RfaExportDebugSettingDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox allPolygonMeshCheckBox;
        private System.ComponentModel.IContainer components = null;

        public RfaExportDebugSettingDialog() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This reads and writes the checkbox directly, so setting it before ShowDialog presets the
        /// box, and reading it afterwards gives the user's choice.
        /// </summary>
        public bool IsDebugAllPolymesh
        {
            get { return allPolygonMeshCheckBox.Checked; }
            set { allPolygonMeshCheckBox.Checked = value; }
        }

        //--------------------------------------------------------------------
        #region [Designer generated code]
        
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
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.allPolygonMeshCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.cancelButton.Location = new System.Drawing.Point(148, 76);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(80, 22);
            this.cancelButton.TabIndex = 29;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.okButton.Location = new System.Drawing.Point(62, 76);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(80, 22);
            this.okButton.TabIndex = 28;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // allPolygonMeshCheckBox
            // 
            this.allPolygonMeshCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.allPolygonMeshCheckBox.Location = new System.Drawing.Point(12, 12);
            this.allPolygonMeshCheckBox.Name = "allPolygonMeshCheckBox";
            this.allPolygonMeshCheckBox.Size = new System.Drawing.Size(216, 22);
            this.allPolygonMeshCheckBox.TabIndex = 31;
            this.allPolygonMeshCheckBox.Text = "All geometry is polygon mesh";
            this.allPolygonMeshCheckBox.UseVisualStyleBackColor = true;
            // 
            // RfaExportDebugSettingDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(240, 110);
            this.Controls.Add(this.allPolygonMeshCheckBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RfaExportDebugSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RfaExportDebugSettingDialog";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
