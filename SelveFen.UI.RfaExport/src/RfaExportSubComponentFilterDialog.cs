/*
 * Shows two editable lists of pattern and note pairs, one for sub-categories and one for
 * sub-families, each in its own read-only grid on a tab. The constructor seeds both grids from the
 * dictionaries passed in. The add and edit buttons, and a double-click on a row, go through a
 * separate pattern dialog that is given the patterns already in that grid. GetSubCategoryPatterns
 * and GetSubFamilyPatterns turn the grids back into dictionaries for the caller once the dialog
 * closes. A drop-down menu under the settings button imports or exports both lists together
 * through an RfaExportFilterSettings file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DotCAD.Math;
using SelveFen.Forms;

namespace SelveFen.UI.RfaExport
{
    public partial class RfaExportSubComponentFilterDialog : Form
    {
        /// <summary>
        /// Each dictionary key becomes one row with the key in the first column and its value in
        /// the second, in the dictionary's enumeration order. The grids are set up so users cannot
        /// add or delete rows directly, so these rows and the button handlers are the only source
        /// of content.
        /// </summary>
        public RfaExportSubComponentFilterDialog(
            Dictionary<string, string> subCategoryPatterns,
            Dictionary<string, string> subFamilyPatterns)
        {
            InitializeComponent();

            // Called after InitializeComponent, so the form and all its controls already exist
            // when it runs.
            LanguageText.SetupDefaultFont(this);

            foreach (string text in subCategoryPatterns.Keys)
            {
                int index = subCategoryPatternsDataGridView.Rows.Add();
                subCategoryPatternsDataGridView.Rows[index].Cells[0].Value = text;
                subCategoryPatternsDataGridView.Rows[index].Cells[1].Value = subCategoryPatterns[text];
            }

            foreach (string text in subFamilyPatterns.Keys)
            {
                int index = subFamilyPatternsDataGridView.Rows.Add();
                subFamilyPatternsDataGridView.Rows[index].Cells[0].Value = text;
                subFamilyPatternsDataGridView.Rows[index].Cells[1].Value = subFamilyPatterns[text];
            }
        }

        /// <summary>
        /// Reads the first-column text of every row into a set, so repeated patterns collapse into
        /// one entry. Each row's first cell must hold a value, because calling ToString on a null
        /// Value throws.
        /// </summary>
        private HashSet<string> GetUsedPatterns(System.Windows.Forms.DataGridView dataGridView)
        {
            HashSet<string> hashSet = [];
            foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
            {
                hashSet.Add(dataGridViewRow.Cells[0].Value.ToString());
            }
            return hashSet;
        }


        /// <summary>
        /// Rebuilds the dictionary in row order. Assigning through the indexer lets a repeated
        /// pattern overwrite the earlier one instead of throwing: rows ("A","x") and ("A","y") give
        /// {"A":"y"}.
        /// </summary>
        public Dictionary<string, string> GetSubCategoryPatterns()
        {
            Dictionary<string, string> dictionary = [];

            for (int i = 0; i < subCategoryPatternsDataGridView.RowCount; i++)
            {
                var filter = subCategoryPatternsDataGridView.Rows[i].Cells[0].Value.ToString();
                var note = subCategoryPatternsDataGridView.Rows[i].Cells[1].Value!.ToString()!;
                dictionary[filter] = note;
            }
            return dictionary;
        }

        /// <summary>
        /// Same row-to-dictionary conversion as GetSubCategoryPatterns, applied to the sub-family
        /// grid, with the same last-row-wins rule for duplicates.
        /// </summary>
        public Dictionary<string, string> GetSubFamilyPatterns()
        {
            Dictionary<string, string> dictionary = [];
            for (int i = 0; i < subFamilyPatternsDataGridView.RowCount; i++)
            {
                var filter = subFamilyPatternsDataGridView.Rows[i].Cells[0].Value.ToString()!;
                var note = subFamilyPatternsDataGridView.Rows[i].Cells[1].Value!.ToString()!;
                dictionary[filter] = note;
            }
            return dictionary;
        }

        /// <summary>
        /// Gives the pattern dialog the set of sub-family patterns already listed. Any result other
        /// than OK leaves the grid untouched, and an accepted entry is appended as the last row.
        /// </summary>
        private void SubFamilyPatternAddButton_ButtonClick(object sender, EventArgs e)
        {
            HashSet<string> usedPatterns = GetUsedPatterns(subFamilyPatternsDataGridView);
            RfaExportSubComponentFilterPatternDialog subComponentFilterPatternDialog = new(usedPatterns);
            if (subComponentFilterPatternDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            int index = subFamilyPatternsDataGridView.Rows.Add();
            subFamilyPatternsDataGridView.Rows[index].Cells[0].Value = subComponentFilterPatternDialog.PatternText;
            subFamilyPatternsDataGridView.Rows[index].Cells[1].Value = subComponentFilterPatternDialog.NoteText;
        }

        /// <summary>
        /// Sub-category counterpart of SubFamilyPatternAddButton_ButtonClick, using the
        /// sub-category grid and its existing patterns.
        /// </summary>
        private void SubCategoryPatternAddButton_ButtonClick(object sender, EventArgs e)
        {
            HashSet<string> usedPatterns = GetUsedPatterns(subCategoryPatternsDataGridView);
            RfaExportSubComponentFilterPatternDialog subComponentFilterPatternDialog = new(usedPatterns);
            if (subComponentFilterPatternDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            int index = subCategoryPatternsDataGridView.Rows.Add();
            subCategoryPatternsDataGridView.Rows[index].Cells[0].Value = subComponentFilterPatternDialog.PatternText;
            subCategoryPatternsDataGridView.Rows[index].Cells[1].Value = subComponentFilterPatternDialog.NoteText;
        }

        /// <summary>
        /// With full-row selection and MultiSelect off, the first selected cell's row is the
        /// selected row.
        /// </summary>
        private void SubFamilyPatternEditButton_ButtonClick(object sender, EventArgs e)
        {
            // edit
            if (subFamilyPatternsDataGridView.SelectedCells.Count == 0)
            {
                return;
            }

            int rowIndex = subFamilyPatternsDataGridView.SelectedCells[0].RowIndex;
            var patternText = subFamilyPatternsDataGridView.Rows[rowIndex].Cells[0].Value.ToString()!;
            HashSet<string> usedPatterns = GetUsedPatterns(subFamilyPatternsDataGridView);
            // The row's own pattern is taken out of the set given to the dialog, so it is not
            // counted as another row's pattern. For example, with rows "A" and "B", editing "A"
            // passes {"B"}.
            usedPatterns.Remove(patternText);
            RfaExportSubComponentFilterPatternDialog subComponentFilterPatternDialog = new(usedPatterns);
            subComponentFilterPatternDialog.PatternText = patternText;
            subComponentFilterPatternDialog.NoteText = subFamilyPatternsDataGridView.Rows[rowIndex].Cells[1].Value.ToString()!;

            // Both cells are overwritten only on OK; cancelling keeps the row exactly as it was.
            if (subComponentFilterPatternDialog.ShowDialog() == DialogResult.OK)
            {
                subFamilyPatternsDataGridView.Rows[rowIndex].Cells[0].Value = subComponentFilterPatternDialog.PatternText;
                subFamilyPatternsDataGridView.Rows[rowIndex].Cells[1].Value = subComponentFilterPatternDialog.NoteText;
            }
        }

        /// <summary>
        /// Sub-category counterpart of SubFamilyPatternEditButton_ButtonClick: same selected-row
        /// lookup, same removal of the row's own pattern, and the same OK-only write-back.
        /// </summary>
        private void SubCategoryPatternEditButton_ButtonClick(object sender, EventArgs e)
        {
            if (subCategoryPatternsDataGridView.SelectedCells.Count == 0)
            {
                return;
            }

            int rowIndex = subCategoryPatternsDataGridView.SelectedCells[0].RowIndex;
            var patternText = subCategoryPatternsDataGridView.Rows[rowIndex].Cells[0].Value.ToString()!;
            HashSet<string> usedPatterns = GetUsedPatterns(subCategoryPatternsDataGridView);
            usedPatterns.Remove(patternText);
            RfaExportSubComponentFilterPatternDialog subComponentFilterPatternDialog = new(usedPatterns);
            subComponentFilterPatternDialog.PatternText = patternText;
            subComponentFilterPatternDialog.NoteText = subCategoryPatternsDataGridView.Rows[rowIndex].Cells[1].Value.ToString()!;

            if (subComponentFilterPatternDialog.ShowDialog() == DialogResult.OK)
            {
                subCategoryPatternsDataGridView.Rows[rowIndex].Cells[0].Value = subComponentFilterPatternDialog.PatternText;
                subCategoryPatternsDataGridView.Rows[rowIndex].Cells[1].Value = subComponentFilterPatternDialog.NoteText;
            }
        }

        /// <summary>
        /// Removes the selected row without asking for confirmation; with nothing selected it does
        /// nothing.
        /// </summary>
        private void SubFamilyPatternDeleteButton_ButtonClick(object sender, EventArgs e)
        {
            if (subFamilyPatternsDataGridView.SelectedCells.Count == 0)
            {
                return;
            }
            subFamilyPatternsDataGridView.Rows.RemoveAt(subFamilyPatternsDataGridView.SelectedCells[0].RowIndex);
        }

        private void SubCategoryPatternDeleteButton_ButtonClick(object sender, EventArgs e)
        {
            if (subCategoryPatternsDataGridView.SelectedCells.Count == 0)
            {
                return;
            }

            subCategoryPatternsDataGridView.Rows.RemoveAt(subCategoryPatternsDataGridView.SelectedCells[0].RowIndex);
        }

        /// <summary>
        /// Reuses the edit handler with a null EventArgs, which that handler never reads, so the
        /// currently selected row is opened for editing.
        /// </summary>
        private void SubFamilyPatternsDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            SubFamilyPatternEditButton_ButtonClick(this, null);
        }

        /// <summary>
        /// Same delegation for the sub-category grid.
        /// </summary>
        private void SubCategoryPatternsDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            SubCategoryPatternEditButton_ButtonClick(this, null);
        }

        /// <summary>
        /// The file filter and dialog title come from localized resources, and the same filter
        /// string is used by export so both dialogs show the same file types. Cancelling the open
        /// dialog changes nothing.
        /// </summary>
        private void ImportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filter = Properties.LanguageText.ResourceManager.GetString("RfaExport.SubComponentFilterFileFilter");

            string title = Properties.LanguageText.ResourceManager.GetString("RfaExport.SubComponentFilterFileImportTitle");
            OpenFileDialog openFileDialog = new()
            {
                Filter = filter,
                RestoreDirectory = true,
                Multiselect = false,
                Title = title
            };

            if (openFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // Both grids are cleared before loading, so an import replaces the current lists
            // rather than merging into them. If Load throws, the grids have already been emptied.
            subCategoryPatternsDataGridView.Rows.Clear();
            subFamilyPatternsDataGridView.Rows.Clear();
            RfaExportFilterSettings rfaExportFilterSettings = new RfaExportFilterSettings();
            rfaExportFilterSettings.Load(openFileDialog.FileName);

            // Imported entries are appended in the enumeration order of the loaded dictionaries,
            // with the pattern in the first column and the note in the second, as the constructor
            // does.
            foreach (string filter1 in rfaExportFilterSettings.ExcludeSubCategoryPatterns.Keys)
            {
                int index = subCategoryPatternsDataGridView.Rows.Add();
                subCategoryPatternsDataGridView.Rows[index].Cells[0].Value = filter1;
                subCategoryPatternsDataGridView.Rows[index].Cells[1].Value = rfaExportFilterSettings.ExcludeSubCategoryPatterns[filter1];
            }

            foreach (string filter2 in rfaExportFilterSettings.ExcludeSubFamilyPatterns.Keys)
            {
                int index = subFamilyPatternsDataGridView.Rows.Add();
                subFamilyPatternsDataGridView.Rows[index].Cells[0].Value = filter2;
                subFamilyPatternsDataGridView.Rows[index].Cells[1].Value = rfaExportFilterSettings.ExcludeSubFamilyPatterns[filter2];
            }
        }

        /// <summary>
        /// The suggested file name formats today's date into a localized name pattern. That name is
        /// then passed, together with the extension, to StringConvert.GetUniqueFileName with an
        /// empty first argument.
        /// </summary>
        private void ExportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var filter = Properties.LanguageText.ResourceManager.GetString("RfaExport.SubComponentFilterFileFilter");
            var title = Properties.LanguageText.ResourceManager.GetString("RfaExport.SubComponentFilterFileExportTitle");
            var fileName01 = Properties.LanguageText.ResourceManager.GetString("RfaExport.SubComponentFilterFileName01");

            SaveFileDialog saveFileDialog = new()
            {
                Filter = filter,
                RestoreDirectory = true,
                DefaultExt = ".SyrarioLinkFamilyFromRevitFilterSetting",
                FileName = StringConvert.GetUniqueFileName(string.Empty, string.Format(fileName01, DateTime.Today), ".SyrarioLinkFamilyFromRevitFilterSetting"),
                Title = title
            };

            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // Collects the current grid contents through the two getters, so the saved file
            // matches what is on screen, including notes. Repeated patterns collapse there as
            // well.
            RfaExportFilterSettings rfaExportFilterSettings = new RfaExportFilterSettings();
            rfaExportFilterSettings.SetFilterPatterns(this.GetSubCategoryPatterns(), this.GetSubFamilyPatterns());
            rfaExportFilterSettings.Save(saveFileDialog.FileName);
        }

        /// <summary>
        /// Opens the import and export menu at x 0 and y equal to the button's height, so it drops
        /// down directly under the button's bottom-left corner.
        /// </summary>
        private void SettingFileButton_ButtonClick(object sender, EventArgs e)
        {
            fileContextMenuStrip.Show(settingFileButton, 0, settingFileButton.Height);
        }
    }
}
