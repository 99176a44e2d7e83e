/*
 * A small tool-window form for debug export options: a format-version list, several check boxes
 * and an element-ID text box. Each public property reads or writes its control directly, so a
 * caller sets the values before showing the form and reads them back after it closes. Two check
 * boxes enable or disable a dependent control when they change. The form closes when it loses
 * focus or when Enter or Escape is pressed.
 */
using System.Windows.Forms;
using SelveFen.Documents;
using SelveFen.UI.Forms;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// ★ Rebroデバッグ設定ダイアログ
    /// </summary>
    public partial class ExportConfigurationDebugDialog : Form
    {
        /// <summary>
        /// Wraps a format number so the combo box can hold it as an item, showing the ToString
        /// label while DebugSaveVersion reads Format back.
        /// </summary>
        private class TagVersion
        {
            public uint Format;

            public TagVersion(uint format)
            {
                Format = format;
            }

            public override string ToString()
            {
                // Maps each known format constant to its display text; any value not matched falls
                // through to the same text as Version_4_2.
                switch (Format)
                {
                    case FileFormat.Version_1:
                        return "Version 1.0 - Syrario2015";
                    case FileFormat.Version_2:
                        return "Version 2.0 - Syrario2016";
                    case FileFormat.Version_2_1:
                        return "Version 2.1 - Syrario2016 (Rev.2)";
                    case FileFormat.Version_3:
                        return "Version 3.0 - Syrario2018";
                    case FileFormat.Version_3_1:
                        return "Version 3.1 - Syrario2018";
                    case FileFormat.Version_3_2:
                        return "Version 3.2 - Syrario2018 SP1 (Rev.1)";
                    case FileFormat.Version_4:
                        return "Version 4.0 - Syrario2020";
                    case FileFormat.Version_4_2:
                        return "Version 4.2 - Syrario2021";
                }

                return "Version 4.2 - Syrario2021";
            }
        };

        /// <summary>
        /// The items are added after InitializeComponent because versionComboBox exists only after
        /// that call; no item is selected here, so DebugSaveVersion returns 1024u until a value is
        /// set or the user picks one.
        /// </summary>
        public ExportConfigurationDebugDialog()
        {
            InitializeComponent();
        
            versionComboBox.Items.Add(new TagVersion(FileFormat.Version_1));
            versionComboBox.Items.Add(new TagVersion(FileFormat.Version_2));
            versionComboBox.Items.Add(new TagVersion(FileFormat.Version_2_1));
            versionComboBox.Items.Add(new TagVersion(FileFormat.Version_3_1));
            versionComboBox.Items.Add(new TagVersion(FileFormat.Version_3_2));
            versionComboBox.Items.Add(new TagVersion(FileFormat.Version_4));
            versionComboBox.Items.Add(new TagVersion(FileFormat.Version_4_2));
        }

        public uint DebugSaveVersion
        {
            get
            {
                // SelectedIndex is -1 when nothing is selected, and both out-of-range cases return
                // 1024u.
                if ((versionComboBox.SelectedIndex < 0 ||
                     versionComboBox.SelectedIndex >= versionComboBox.Items.Count))
                {
                    return 1024u;
                }

                // Guards against an item that is not a TagVersion, which also returns 1024u.
                if (!(versionComboBox.Items[versionComboBox.SelectedIndex] is TagVersion tagVersion))
                {
                    return 1024u;
                }

                return tagVersion.Format;
            }
            set
            {
                // Selects the first item whose Format equals value by linear search. If nothing
                // matches, the selection is left unchanged, so setting Version_3, which is not in
                // the list, leaves the getter returning the earlier choice or 1024u.
                for (int i = 0; i < versionComboBox.Items.Count; i++)
                {
                    if (!(versionComboBox.Items[i] is TagVersion tagVersion)) continue;
                    if (tagVersion.Format != value) continue;

                    versionComboBox.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// [Debug]警告ログチェックボックス
        /// </summary>
        public bool DebugWarningLog
        {
            get
            {
                return warningLogCheckBox.Checked;
            }
            set
            {
                warningLogCheckBox.Checked = value;
            }
        }
        /// <summary>
        /// [Debug]全部Solidsにチェックボックス
        /// </summary>
        public bool DebugMustExportSolids
        {
            get
            {
                return exportPolygonMeshAlwaysCheckBox.Checked;
            }
            set
            {
                exportPolygonMeshAlwaysCheckBox.Checked = value;
            }
        }
        /// <summary>
        /// [Debug]全ファミリチェックチェックボックス
        /// </summary>
        public bool DebugExportAllFamilies
        {
            get
            {
                return exportAllFamiliesCheckBox.Checked;
            }
            set
            {
                exportAllFamiliesCheckBox.Checked = value;
            }
        }
        /// <summary>
        /// [Debug]開口渡しの機能を無効にするチェックボックス
        /// </summary>
        public bool DebugDisableOpeningCheckToBoard
        {
            get
            {
                return disableOpeningCheckToBoardCheckBox.Checked;
            }
            set
            {
                disableOpeningCheckToBoardCheckBox.Checked = value;
            }
        }
        /// <summary>
        /// [Debug]開口渡し機能で、薄い開口を無視しないチェックボックス
        /// </summary>
        public bool DebugNotIgnoreThinOpening
        {
            get
            {
                return notIgnoreThinOpeningCheckBox.Checked;
            }
            set
            {
                notIgnoreThinOpeningCheckBox.Checked = value;
            }
        }
        /// <summary>
        /// [Debug]要素分割チェックボックス
        /// </summary>
        public bool DebugBreakElement
        {
            get
            {
                return breakElementCheckBox.Checked;
            }
            set
            {
                breakElementCheckBox.Checked = value;
            }
        }
        /// <summary>
        /// [Debug]要素分割する要素ID
        /// </summary>
        public int DebugBreakElementID
        {
            get
            {
                // The designer sets this text box to the Integer value type, and the getter
                // returns its ValueInteger.
                return breakElementTextBox.ValueInteger;
            }
            set
            {
                breakElementTextBox.ValueInteger = value;
            }
        }

        /// <summary>
        /// Closes as soon as the form loses focus, for example when the user clicks another window,
        /// so the properties must be read after closing.
        /// </summary>
        private void ExportConfigurationDebugDialog_Deactivate(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Enables the element-ID box only while element breaking is checked; setting
        /// DebugBreakElement also runs this when the value actually changes.
        /// </summary>
        private void BreakElementCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            this.breakElementTextBox.Enabled = this.breakElementCheckBox.Checked;
        }

        private void DisableOpeningCheckToBoardCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // The thin-opening option is disabled while the opening check is disabled.
            this.notIgnoreThinOpeningCheckBox.Enabled = !this.disableOpeningCheckToBoardCheckBox.Checked;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter closes the form like Escape does, and returning true marks the key as handled
            // so base processing never sees it.
            if (keyData == Keys.Enter)
            {
                Close();

                return true;
            }
            else if (keyData == Keys.Escape)
            {
                // Closeにより自動でDialogResult.Cancelに設定される
                Close();

                return true;
            }
            else
            {
                // Any other key goes through normal dialog key handling, such as Tab navigation.
                return base.ProcessDialogKey(keyData);
            }
        }
    }
}
