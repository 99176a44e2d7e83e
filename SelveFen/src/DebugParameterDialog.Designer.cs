 using System.Windows.Forms;
namespace SelveFen
{
    partial class DebugParameterDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.DataGridView parameterDataGridView;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label elementClassTypeLabel;
        private System.Windows.Forms.RadioButton elementRadioButton;
        private System.Windows.Forms.RadioButton analyticalModelRadioButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn builtInParameterColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn storageTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebugParameterDialog));
            this.parameterDataGridView = new System.Windows.Forms.DataGridView();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.elementClassTypeLabel = new System.Windows.Forms.Label();
            this.elementRadioButton = new System.Windows.Forms.RadioButton();
            this.analyticalModelRadioButton = new System.Windows.Forms.RadioButton();
            this.builtInParameterColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.storageTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.parameterDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // parameterDataGridView
            // 
            resources.ApplyResources(this.parameterDataGridView, "parameterDataGridView");
            this.parameterDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.parameterDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.builtInParameterColumn,
            this.storageTypeColumn,
            this.valueColumn});
            this.parameterDataGridView.Name = "parameterDataGridView";
            this.parameterDataGridView.RowTemplate.Height = 21;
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
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // elementClassTypeLabel
            // 
            resources.ApplyResources(this.elementClassTypeLabel, "elementClassTypeLabel");
            this.elementClassTypeLabel.Name = "elementClassTypeLabel";
            // 
            // elementRadioButton
            // 
            resources.ApplyResources(this.elementRadioButton, "elementRadioButton");
            this.elementRadioButton.Checked = true;
            this.elementRadioButton.Name = "elementRadioButton";
            this.elementRadioButton.TabStop = true;
            this.elementRadioButton.UseVisualStyleBackColor = true;
            this.elementRadioButton.CheckedChanged += new System.EventHandler(this.ElementRadioButton_CheckedChanged);
            // 
            // analyticalModelRadioButton
            // 
            resources.ApplyResources(this.analyticalModelRadioButton, "analyticalModelRadioButton");
            this.analyticalModelRadioButton.Name = "analyticalModelRadioButton";
            this.analyticalModelRadioButton.UseVisualStyleBackColor = true;
            this.analyticalModelRadioButton.CheckedChanged += new System.EventHandler(this.ElementRadioButton_CheckedChanged);
            // 
            // builtInParameterColumn
            // 
            resources.ApplyResources(this.builtInParameterColumn, "builtInParameterColumn");
            this.builtInParameterColumn.Name = "builtInParameterColumn";
            this.builtInParameterColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // storageTypeColumn
            // 
            resources.ApplyResources(this.storageTypeColumn, "storageTypeColumn");
            this.storageTypeColumn.Name = "storageTypeColumn";
            // 
            // valueColumn
            // 
            this.valueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.valueColumn, "valueColumn");
            this.valueColumn.Name = "valueColumn";
            this.valueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DebugParameterDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.analyticalModelRadioButton);
            this.Controls.Add(this.elementRadioButton);
            this.Controls.Add(this.elementClassTypeLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.parameterDataGridView);
            this.Name = "DebugParameterDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DebugParameterDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.parameterDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
