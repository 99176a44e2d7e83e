namespace SelveFen.UI.RfaExport
{
	partial class RfaExportImportFromProjectDialog
	{
		/// <summary>
		/// 必要なデザイナー変数
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップ
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合はtrue</param>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RfaExportImportFromProjectDialog));
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.familiesTreeView = new SelveFen.Forms.ThreeStateCheckTreeViewEx();
			this.checkAllButton = new SelveFen.Forms.FlatButton();
			this.minusButton = new SelveFen.Forms.FlatButton();
			this.plusButton = new SelveFen.Forms.FlatButton();
			this.uncheckAllButton = new SelveFen.Forms.FlatButton();
			this.elementHost = new System.Windows.Forms.Integration.ElementHost();
			this.label1 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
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
			resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
			this.splitContainer.Panel1.Controls.Add(this.familiesTreeView);
			// 
			// splitContainer.Panel2
			// 
			resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
			this.splitContainer.Panel2.Controls.Add(this.elementHost);
			// 
			// familiesTreeView
			// 
			resources.ApplyResources(this.familiesTreeView, "familiesTreeView");
			this.familiesTreeView.AllowDrop = true;
			this.familiesTreeView.CheckAllButton = this.checkAllButton;
			this.familiesTreeView.CheckLink = true;
			this.familiesTreeView.CollapseAllButton = this.minusButton;
			this.familiesTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.familiesTreeView.EnabledDisplayLineByDragDrop = true;
			this.familiesTreeView.EnabledRowsMoveInsertByDragDrop = true;
			this.familiesTreeView.ExpandAllButton = this.plusButton;
			this.familiesTreeView.Name = "familiesTreeView";
			this.familiesTreeView.RowsDownButton = null;
			this.familiesTreeView.RowsUpButton = null;
			this.familiesTreeView.UncheckAllButton = this.uncheckAllButton;
			this.familiesTreeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.FamiliesTreeView_DrawNode);
			this.familiesTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.FamiliesTreeView_AfterSelect);
			// 
			// checkAllButton
			// 
			resources.ApplyResources(this.checkAllButton, "checkAllButton");
			this.checkAllButton.FlatStyle = false;
			this.checkAllButton.Name = "checkAllButton";
			this.checkAllButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			// 
			// minusButton
			// 
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			// 
			// plusButton
			// 
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			// 
			// uncheckAllButton
			// 
			resources.ApplyResources(this.uncheckAllButton, "uncheckAllButton");
			this.uncheckAllButton.FlatStyle = false;
			this.uncheckAllButton.Name = "uncheckAllButton";
			this.uncheckAllButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			// 
			// elementHost
			// 
			resources.ApplyResources(this.elementHost, "elementHost");
			this.elementHost.BackColor = System.Drawing.SystemColors.Window;
			this.elementHost.Name = "elementHost";
			this.elementHost.Child = null;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// RfaExportImportFromProjectDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.uncheckAllButton);
			this.Controls.Add(this.checkAllButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RfaExportImportFromProjectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RfaExportImportFromProjectDialog_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RfaExportImportFromProjectDialog_FormClosed);
			this.Load += new System.EventHandler(this.RfaExportImportFromProjectDialog_Load);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private SelveFen.Forms.FlatButton uncheckAllButton;
		private SelveFen.Forms.FlatButton checkAllButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.SplitContainer splitContainer;
		private SelveFen.Forms.ThreeStateCheckTreeViewEx familiesTreeView;
		private SelveFen.Forms.FlatButton minusButton;
		private SelveFen.Forms.FlatButton plusButton;
		private System.Windows.Forms.Integration.ElementHost elementHost;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
	}
}
