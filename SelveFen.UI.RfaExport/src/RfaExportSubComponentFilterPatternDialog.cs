/*
 * A modal dialog for editing one exclude pattern and its note. OK and Cancel set DialogResult.
 * When the dialog closes with OK, FormClosing rejects an empty pattern or one already in the
 * caller's set: it shows a TaskDialog and keeps the dialog open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Linq;

using Autodesk.Revit.UI;

using SelveFen.Documents;
using SelveFen.Geometries;
using SelveFen.UI.Export.Properties;

namespace SelveFen.UI.RfaExport {
    public class RfaExportSubComponentFilterPatternDialog: System.Windows.Forms.Form {
        private SelveFen.Forms.TextBoxWithHeadline patternTextBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private SelveFen.Forms.TextBoxWithHeadline noteTextBox;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The set is kept by reference. If it contains the pattern being edited, confirming that
        /// pattern unchanged is rejected as a duplicate.
        /// </summary>
        public RfaExportSubComponentFilterPatternDialog(HashSet<string> usedPatterns) {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            Forms.LanguageText.SetupDefaultFont(this);

            this.usedPatterns = usedPatterns;
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RfaExportSubComponentFilterPatternDialog));
			this.patternTextBox = new SelveFen.Forms.TextBoxWithHeadline();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.noteTextBox = new SelveFen.Forms.TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// patternTextBox
			// 
			resources.ApplyResources(this.patternTextBox, "patternTextBox");
			this.patternTextBox.Name = "patternTextBox";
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
			// noteTextBox
			// 
			resources.ApplyResources(this.noteTextBox, "noteTextBox");
			this.noteTextBox.Name = "noteTextBox";
			// 
			// RfaExportSubComponentFilterPatternDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.noteTextBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.patternTextBox);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RfaExportSubComponentFilterPatternDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RfaExportSubComponentFilterPatternDialog_FormClosing);
			this.ResumeLayout(false);

		}
		#endregion

		public string PatternText {
			get { return patternTextBox.Text; }
			set { patternTextBox.Text = value; }
		}

		public string NoteText {
			// Returns "" instead of null, so callers can store the note directly.
			get { return string.IsNullOrEmpty(noteTextBox.Text) ? "" : noteTextBox.Text;  }
			set { noteTextBox.Text = value; }
		}

		/// <summary>
		/// Only an OK close is checked. Cancel or the close box always goes through, and setting
		/// e.Cancel keeps the dialog open so the user can correct the input.
		/// </summary>
		private void RfaExportSubComponentFilterPatternDialog_FormClosing(object sender, FormClosingEventArgs e) {
			if (DialogResult != DialogResult.OK)
				return;

			if (string.IsNullOrEmpty(PatternText)) {
				string message = Properties.LanguageText.ResourceManager.GetString("PatternEmptyError");
				TaskDialog.Show(Text, message);
				e.Cancel = true;
			} else if (usedPatterns.Contains(PatternText)) {
				string message = Properties.LanguageText.ResourceManager.GetString("PatternExistError");
				TaskDialog.Show(Text, message);
				e.Cancel = true;
			}
		}

		private HashSet<string> usedPatterns;
	}
}
