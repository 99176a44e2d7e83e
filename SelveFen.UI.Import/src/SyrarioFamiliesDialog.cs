/*
 * Shows a dialog that lists import family settings in a three-column grid (family name, category,
 * load state) and lets the user choose which ones to load. SetSyrarioFamilies adds one row per
 * setting and seeds its state from a dictionary keyed by FolderFullID. GetSyrarioFamilies reads
 * the states back through each row's Tag, so the caller fills the grid before showing the dialog
 * and collects the result after it closes. Clicks on the state column switch rows between None and
 * Load, and rows that are Loaded never change. A custom paint handler draws that column as a
 * button whose look follows the state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Forms;
using SelveFen.Geometries;
using SelveFen.UI.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SelveFen.UI.Import
{
    public class SyrarioFamiliesDialog : Form
    {
        private ImportSyrarioFamilySettings syrarioFamilySettings;
        private Document document;
        private SelveFen.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label1;
        private SelveFen.Forms.FlatButton loadAllButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn familyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn categoryColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn loadColumn;
        private System.Windows.Forms.Label label2;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Values stored in column 2 of each row. None and Load switch back and forth on click,
        /// while Loaded is left alone by every handler in this dialog.
        /// </summary>
        public enum FamilyCheck
        {
            None,
            Load,
            Loaded,
        }

        public SyrarioFamiliesDialog(Document document, ImportSyrarioFamilySettings syrarioFamilySettings)
        {
            this.InitializeComponent();
            SelveFen.Forms.LanguageText.SetupDefaultFont(this);
            this.syrarioFamilySettings = syrarioFamilySettings;
            this.document = document;
        }

        public void SetSyrarioFamilies(Dictionary<string, FamilyCheck> syrarioFamilies)
        {
            foreach (ImportSyrarioFamilySetting syrarioFamily in this.syrarioFamilySettings)
            {
                FamilyCheck familyCheck;
                // A setting missing from the dictionary starts as None. Dictionary keys that match
                // no setting are ignored.
                if (!syrarioFamilies.TryGetValue(syrarioFamily.FolderFullID, out familyCheck))
                {
                    familyCheck = FamilyCheck.None;
                }

                int index = dataGridView.Rows.Add();
                dataGridView.Rows[index].Cells[0].Value = syrarioFamily.FamilyName;

                // FolderID is read as a BuiltInCategory name. If the document has no category for
                // it, the raw FolderID is shown instead.
                BuiltInCategory builtInCategory = StringConvert.ToEnum<BuiltInCategory>(syrarioFamily.FolderID);
                Categories categories = this.document.Settings.Categories;
                Category category = categories[builtInCategory];
                if (category != null)
                    dataGridView.Rows[index].Cells[1].Value = category.Name;
                else
                    dataGridView.Rows[index].Cells[1].Value = syrarioFamily.FolderID;

                dataGridView.Rows[index].Cells[2].Value = familyCheck;
                // GetSyrarioFamilies maps rows back through this Tag.
                dataGridView.Rows[index].Tag = syrarioFamily;
            }
        }

        public Dictionary<string, FamilyCheck> GetSyrarioFamilies()
        {
            Dictionary<string, FamilyCheck> syrarioFamilies = new Dictionary<string, FamilyCheck>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                ImportSyrarioFamilySetting syrarioFamily = row.Tag as ImportSyrarioFamilySetting;
                if (syrarioFamily == null)
                    continue;
                // Rows without a setting Tag are skipped. If two rows share a FolderFullID, the
                // later row's state overwrites the earlier one.
                syrarioFamilies[syrarioFamily.FolderFullID] = (FamilyCheck)Enum.ToObject(typeof(FamilyCheck), row.Cells[2].Value);
            }
            return syrarioFamilies;
        }

        private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex != 2 || e.RowIndex < 0)
                return;
            if (e.RowIndex >= this.dataGridView.Rows.Count)
                return;

            // When the clicked row is part of the current selection, the new state goes to every
            // selected state cell. Otherwise only the clicked cell changes.
            bool isMulti = false;
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                if (e.RowIndex == cell.RowIndex)
                {
                    isMulti = true;
                    break;
                }
            }

            // The next state comes from the clicked cell alone. For example, with selected rows in
            // states None, Load and Loaded, clicking the None row sets both the first and second
            // rows to Load and leaves the Loaded row untouched.
            FamilyCheck familyCheck = (FamilyCheck)Enum.ToObject(typeof(FamilyCheck), this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            FamilyCheck nextFamilyCheck = FamilyCheck.Load;
            switch (familyCheck)
            {
                case FamilyCheck.None:
                    nextFamilyCheck = FamilyCheck.Load;
                    break;
                case FamilyCheck.Load:
                    nextFamilyCheck = FamilyCheck.None;
                    break;
                case FamilyCheck.Loaded:
                    return;
            }

            if (isMulti)
            {
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    // The selection can include cells from other columns, so only column 2 cells
                    // are changed.
                    if (cell.ColumnIndex != 2)
                        continue;
                    if ((FamilyCheck)Enum.ToObject(typeof(FamilyCheck), cell.Value) == FamilyCheck.Loaded)
                        continue;
                    cell.Value = nextFamilyCheck;
                }
            }
            else
            {
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = nextFamilyCheck;
            }
        }

        /// <summary>
        /// Paints the state column as a button. None and Load share one caption but differ in
        /// button state, and Loaded uses a second caption drawn as pushed.
        /// </summary>
        private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex != 2 || e.RowIndex < 0)
                return;
            if (e.RowIndex >= this.dataGridView.Rows.Count)
                return;

            var back_color = e.CellStyle.BackColor;
            FamilyCheck familyCheck = (FamilyCheck)Enum.ToObject(typeof(FamilyCheck), this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            switch (familyCheck)
            {
                case FamilyCheck.None:
                    SelveFen.Forms.ControlPaint.DrawButton(e.Graphics, e.CellBounds, Properties.LanguageText.ResourceManager.GetString("SyrarioFamilies.ButtonText01"), back_color, SelveFen.Forms.ButtonState.Normal);
                    break;
                case FamilyCheck.Load:
                    SelveFen.Forms.ControlPaint.DrawButton(e.Graphics, e.CellBounds, Properties.LanguageText.ResourceManager.GetString("SyrarioFamilies.ButtonText01"), back_color, SelveFen.Forms.ButtonState.Checked);
                    break;
                case FamilyCheck.Loaded:
                    SelveFen.Forms.ControlPaint.DrawButton(e.Graphics, e.CellBounds, Properties.LanguageText.ResourceManager.GetString("SyrarioFamilies.ButtonText02"), back_color, SelveFen.Forms.ButtonState.Pushed);
                    break;
            }
            // Marks the paint as done so the grid does not also draw its default cell content,
            // which would show the enum value as text.
            e.Handled = true;
        }

        /// <summary>
        /// Sets every row that is not already Loaded to Load. A second click has no further effect.
        /// </summary>
        private void LoadAllButton_ButtonClick(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                FamilyCheck familyCheck = (FamilyCheck)Enum.ToObject(typeof(FamilyCheck), row.Cells[2].Value);
                if (familyCheck == FamilyCheck.Loaded)
                    continue;
                row.Cells[2].Value = FamilyCheck.Load;
            }
        }

        private void SyrarioFamiliesDialog_Load(object sender, EventArgs e)
        {
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Scales the designer column widths by the form's auto-scale factor so they match
                // DPI scaling. For example, a width of 80 with a factor of 1.5 becomes 120.
                column.Width = (int)Calc.Round(column.Width * FormAttribute.DefaultAutoScaleFactor.Width, 0);
            }
        }

        /// <summary>
        /// Disposes designer-created components when called from Dispose(), then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The grid is read-only and edited only in code, and column 2 is
        /// registered in NotSelectColumns, so its state changes only through the click and load-all
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyrarioFamiliesDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridView = new SelveFen.Forms.DataGridView();
            this.familyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.categoryColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.loadColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.loadAllButton = new SelveFen.Forms.FlatButton();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.familyColumn,
            this.categoryColumn,
            this.loadColumn});
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
        2};
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
            // 
            // familyColumn
            // 
            this.familyColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.familyColumn, "familyColumn");
            this.familyColumn.Name = "familyColumn";
            this.familyColumn.ReadOnly = true;
            // 
            // categoryColumn
            // 
            resources.ApplyResources(this.categoryColumn, "categoryColumn");
            this.categoryColumn.Name = "categoryColumn";
            this.categoryColumn.ReadOnly = true;
            // 
            // loadColumn
            // 
            this.loadColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.loadColumn, "loadColumn");
            this.loadColumn.Name = "loadColumn";
            this.loadColumn.ReadOnly = true;
            this.loadColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // loadAllButton
            // 
            resources.ApplyResources(this.loadAllButton, "loadAllButton");
            this.loadAllButton.FlatStyle = false;
            this.loadAllButton.Name = "loadAllButton";
            this.loadAllButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
            this.loadAllButton.ButtonClick += new System.EventHandler(this.LoadAllButton_ButtonClick);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // SyrarioFamiliesDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.loadAllButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.dataGridView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SyrarioFamiliesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SyrarioFamiliesDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
