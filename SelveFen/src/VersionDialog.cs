/*
 * A small fixed-size modal form that shows a localized version line and closes through its single
 * OK button. That button serves as both accept and cancel, so Enter and Esc each close the form
 * with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelveFen {
    /// <summary>
    /// バージョン表示ダイアログ
    /// Shows the add-in's version, as given to SetVersion, until OK, Esc or the close box.
    /// </summary>
    public class VersionDialog : System.Windows.Forms.Form {
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.Button okButton;
        private System.ComponentModel.Container components = null;

        public VersionDialog() {
            try {
                InitializeComponent();
                LanguageText.SetupDefaultFont(this);
            } catch {
                // If layout or font setup throws, the partly built form is disposed before the
                // exception is rethrown, so the caller never gets a half-initialized window.
                base.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool disposing) {
            try {
                if (disposing)
                    if (components != null)
                        components.Dispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            this.versionLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new System.Drawing.Point(12, 16);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(256, 40);
            this.versionLabel.TabIndex = 0;
            this.versionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(102, 68);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(76, 24);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            // 
            // VersionDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(280, 104);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VersionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = LanguageText.VersionDialog.Title01;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// バージョンを設定する
        /// </summary>
        /// <param name="version">バージョン（例 "1.0"）</param>
        public void SetVersion(string version) {
            // The localized format string receives the version as its argument. The test finds
            // this label by its control name "versionLabel".
            versionLabel.Text = String.Format(LanguageText.VersionDialog.Text01, version);
        }
    }
}
