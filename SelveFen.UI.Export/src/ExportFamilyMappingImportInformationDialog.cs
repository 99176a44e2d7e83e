/*
 * Shows a fixed-size modal Yes/No prompt that describes one item by category, family, type and
 * sweep type, with a checkbox to reuse the answer for the items still to come. Callers fill the
 * write-only properties before showing it and read DialogResult and SameProcessAfter after it
 * closes. Enter maps to Yes and Escape to No because those buttons are the form's accept and
 * cancel buttons. Layout and captions come from the form's resources, and the default font is then
 * applied over them.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelveFen.UI.Export
{
	public class ExportFamilyMappingImportInformationDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Its visibility and text are driven only by RestCount; its checked state is read and
		/// written through SameProcessAfter.
		/// </summary>
		private System.Windows.Forms.CheckBox sameProcessAfterCheckBox;
		/// <summary>
		/// Carries DialogResult.Yes, so clicking it closes the modal dialog with that result
		/// without any click handler; noButton does the same with No.
		/// </summary>
		private System.Windows.Forms.Button yesButton;
		private System.Windows.Forms.Button noButton;
		private System.Windows.Forms.PictureBox iconPictureBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label familyNameLabel;
		private System.Windows.Forms.Label typeNameLabel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label sweepTypeLabel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label categoryNameLabel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExportFamilyMappingImportInformationDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
            InitializeComponent();

            // Runs after InitializeComponent, so the resource-applied fonts are in place before
            // they are replaced.
            SelveFen.LanguageText.SetupDefaultFont(this);

            // The icon is set in code rather than from resources, so it follows the system's
            // information icon.
            iconPictureBox.Image = SystemIcons.Information.ToBitmap();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportFamilyMappingImportInformationDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.sameProcessAfterCheckBox = new System.Windows.Forms.CheckBox();
			this.yesButton = new System.Windows.Forms.Button();
			this.noButton = new System.Windows.Forms.Button();
			this.iconPictureBox = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.familyNameLabel = new System.Windows.Forms.Label();
			this.typeNameLabel = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.sweepTypeLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.categoryNameLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// sameProcessAfterCheckBox
			// 
			resources.ApplyResources(this.sameProcessAfterCheckBox, "sameProcessAfterCheckBox");
			this.sameProcessAfterCheckBox.Name = "sameProcessAfterCheckBox";
			this.sameProcessAfterCheckBox.UseVisualStyleBackColor = true;
			// 
			// yesButton
			// 
			resources.ApplyResources(this.yesButton, "yesButton");
			this.yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.yesButton.Name = "yesButton";
			this.yesButton.UseVisualStyleBackColor = true;
			// 
			// noButton
			// 
			resources.ApplyResources(this.noButton, "noButton");
			this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.noButton.Name = "noButton";
			this.noButton.UseVisualStyleBackColor = true;
			// 
			// iconPictureBox
			// 
			resources.ApplyResources(this.iconPictureBox, "iconPictureBox");
			this.iconPictureBox.Name = "iconPictureBox";
			this.iconPictureBox.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// familyNameLabel
			// 
			resources.ApplyResources(this.familyNameLabel, "familyNameLabel");
			this.familyNameLabel.Name = "familyNameLabel";
			// 
			// typeNameLabel
			// 
			resources.ApplyResources(this.typeNameLabel, "typeNameLabel");
			this.typeNameLabel.Name = "typeNameLabel";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// sweepTypeLabel
			// 
			resources.ApplyResources(this.sweepTypeLabel, "sweepTypeLabel");
			this.sweepTypeLabel.Name = "sweepTypeLabel";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// categoryNameLabel
			// 
			resources.ApplyResources(this.categoryNameLabel, "categoryNameLabel");
			this.categoryNameLabel.Name = "categoryNameLabel";
			// 
			// FamilyMappingImportInformationDialog
			// 
			this.AcceptButton = this.yesButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.noButton;
			this.Controls.Add(this.categoryNameLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.sweepTypeLabel);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.typeNameLabel);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.familyNameLabel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.iconPictureBox);
			this.Controls.Add(this.noButton);
			this.Controls.Add(this.yesButton);
			this.Controls.Add(this.sameProcessAfterCheckBox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FamilyMappingImportInformationDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Write-only, like the other display properties: each setter only changes label text or
		/// visibility, so the values must be set before the dialog is shown.
		/// </summary>
		public string CategoryName
		{
			set
			{
				categoryNameLabel.Text = value;
			}
		}

		public string FamilyName
		{
			set
			{
				familyNameLabel.Text = value;
			}
		}

		public string TypeName
		{
			set
			{
				// The literal "<default>" is shown as a localized caption instead of the raw
				// marker.
				if (value == "<default>")
				{
					typeNameLabel.Text = LanguageText.ExportFamilyMappingImportInformationDialog.TypeName01;
				}
				else
				{
					typeNameLabel.Text = value;
				}
			}
		}

		public SelveFen.Geometries.GeometryTypes SweepType
		{
			set
			{
				// Line and Arc each map to their own localized caption; the raw enum name is never
				// shown.
				if (value == SelveFen.Geometries.GeometryTypes.Line)
				{
					sweepTypeLabel.Text = LanguageText.ExportFamilyMappingImportInformationDialog.SweepTypeName01;
				}
				else if (value == SelveFen.Geometries.GeometryTypes.Arc)
				{
					sweepTypeLabel.Text = LanguageText.ExportFamilyMappingImportInformationDialog.SweepTypeName02;
				}
				else
				{
					// Any sweep type other than Line or Arc hides both the caption and the value,
					// so no empty row is shown.
					label5.Visible = false;
					sweepTypeLabel.Visible = false;
				}
			}
		}

		/// <summary>
		/// Only zero versus nonzero matters: a count of 5 and a count of 1 give the same checkbox
		/// text, and the number itself is never displayed.
		/// </summary>
		public int RestCount
		{
			set
			{
				// With zero remaining items there is nothing to apply the choice to, so the
				// checkbox is hidden; any other count only sets its text.
				if (value == 0)
				{
					sameProcessAfterCheckBox.Visible = false; 
				}
				else
				{
					sameProcessAfterCheckBox.Text = LanguageText.ExportFamilyMappingImportInformationDialog.CheckBoxText01;
				}
			}
		}

		/// <summary>
		/// Read after the dialog closes; when the checkbox is hidden it keeps whatever value was
		/// last set.
		/// </summary>
		public bool SameProcessAfter
		{
			get
			{
				return sameProcessAfterCheckBox.Checked;
			}
			set
			{
				sameProcessAfterCheckBox.Checked = value; 
			}
		}
	}
}
