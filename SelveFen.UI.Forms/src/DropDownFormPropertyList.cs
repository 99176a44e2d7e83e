/*
 * A drop-down popup that lists parameters under group bar rows and lets the user pick one by
 * hovering and left-clicking. The pick is reported as "Group.Name" through the Selected callback
 * when the form closes. The constructor adds one row per dictionary item and stores the item both
 * on the row and as the Tag of its name cell; the check column marks the picked row. Hovering
 * moves the selection, which fills the values list once the form has been shown. Mouse down copies
 * the selection into the check column and mouse up closes, while the shared checkbox hides or
 * shows rows outside the "Parts" group.
 */
namespace SelveFen.UI.Forms {
    public partial class DropDownFormPropertyList : System.Windows.Forms.Form {
        private System.Windows.Forms.CheckBox sharedCheckBox;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private GroupingDataGridView propertyDataGridView;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox valuesListBox;
        private System.Windows.Forms.DataGridViewCheckBoxColumn checkColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Callback behind the Selected property; OnClosed invokes it with the chosen "Group.Name"
        /// text.
        /// </summary>
        private DropDownFormPropertyListSelectedEventHandler eventHandler;
        /// <summary>
        /// Set in OnShown. Until then, SelectionChanged leaves the values list alone and mouse down
        /// does not record a pick, so selection changes made during construction or by SetParameter
        /// are not treated as user choices.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// True when the last left mouse down after showing found a selected item row. Mouse up
        /// closes the form only then, and OnClosed reports only then.
        /// </summary>
        private bool selected;
        /// <summary>
        /// Set at the end of the first OnClosed, so a second close never raises the callback again.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Rows are filled in the dictionary's enumeration order, and only the values are used, not
        /// the keys. The index returned by RowAdd addresses each new row for all the writes that
        /// follow.
        /// </summary>
        public DropDownFormPropertyList(System.Collections.Generic.Dictionary<string, ParameterValuesItem> parameterValues) {
            try {
                this.InitializeComponent();
                SelveFen.LanguageText.SetupDefaultFont(this);
                foreach (string key in parameterValues.Keys) {
                    ParameterValuesItem item = parameterValues[key];
                    int num = this.propertyDataGridView.RowAdd(item.ParameterGroup);
                    // The row indexer keeps the item so SharedCheckBox_CheckedChanged can tell
                    // item rows from group bar rows.
                    this.propertyDataGridView[num] = item;
                    // The name cell is replaced by a custom cell drawn by NameCell_DrawItem. Its
                    // Tag holds the item that SetParameter, OnClosed and SelectionChanged read
                    // back.
                    DataGridViewCustomComboBoxCell dataGridViewCustomComboBoxCell = new DataGridViewCustomComboBoxCell();
                    dataGridViewCustomComboBoxCell.DrawItem += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.NameCell_DrawItem);
                    dataGridViewCustomComboBoxCell.Value = item.ParameterName;
                    dataGridViewCustomComboBoxCell.Tag = item;
                    // Every check cell starts as a bool false; OnClosed casts this value to bool,
                    // so it must never be left null.
                    this.propertyDataGridView.Rows[num].Cells[0].Value = false;
                    this.propertyDataGridView.Rows[num].Cells[1] = dataGridViewCustomComboBoxCell;
                }
                // Applies the checkbox's initial state before the form is shown, so rows outside
                // "Parts" start hidden unless the box is checked.
                this.SharedCheckBox_CheckedChanged(this, null);
            } catch {
                // A form that fails partway through construction releases what it already created
                // before the exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    System.ComponentModel.Container container2 = this.components;
                    if (container2 != null) {
                        container2.Dispose();
                    }
                    return;
                } finally {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
		}
		/// <summary>
		/// Draws the name as plain text, using the selection colours when the cell state includes
		/// Selected. The cast requires a string value, which the constructor sets from
		/// ParameterName.
		/// </summary>
		private void NameCell_DrawItem(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e) {
            bool flag = ((e.State & System.Windows.Forms.DataGridViewElementStates.Selected) != System.Windows.Forms.DataGridViewElementStates.None);
            System.Drawing.Color backColor;
            System.Drawing.Color foreColor;
            if (flag) {
                foreColor = e.CellStyle.SelectionForeColor;
                backColor = e.CellStyle.SelectionBackColor;
            } else {
                foreColor = e.CellStyle.ForeColor;
                backColor = e.CellStyle.BackColor;
            }
            string value = (string)e.Value;
            System.Drawing.Rectangle cellBounds = e.CellBounds;
            System.Windows.Forms.TextRenderer.DrawText(e.Graphics, value, e.CellStyle.Font, cellBounds, foreColor, backColor);
        }
		public DropDownFormPropertyListSelectedEventHandler Selected {
            get {
                return this.eventHandler;
            }
            set {
                this.eventHandler = value;
            }
        }

        /// <summary>
        /// True shows rows of every group; false shows only rows whose key starts with "Parts".
        /// Setting the value raises CheckedChanged when it actually changes, which reapplies row
        /// visibility.
        /// </summary>
        public bool IsShowAllProperties {
            get {
                bool result = this.sharedCheckBox.Checked;
                return result;
            }
            set {
                this.sharedCheckBox.Checked = value;
            }
        }
        public void CalcBounds(System.Drawing.Rectangle cellBounds) {
            this.CalcBounds(cellBounds, false);
        }
        /// <summary>
        /// Width starts as twice the border width plus the scrollbar width, is raised to the cell
        /// width, then to at least 400 scaled, and is finally capped at 1000 scaled; height is 300
        /// scaled. At scale 1.0, a 250-pixel cell gives 400 wide, and a 1200-pixel cell is capped
        /// to 1000. At scale 1.5 the range becomes 600 to 1500 and the height 450. Dropup places
        /// the form above the cell instead of below it.
        /// </summary>
        public void CalcBounds(System.Drawing.Rectangle cellBounds, bool dropup) {
            System.Drawing.Rectangle dropDownBounds;
            System.Drawing.Size preferredSize = default(System.Drawing.Size);
            System.Drawing.Size borderSize = System.Windows.Forms.SystemInformation.BorderSize;
            System.Drawing.SizeF defaultAutoScaleFactor = this.AutoScaleFactor;
            int value = (int)DotCAD.Math.Calc.Round((double)(defaultAutoScaleFactor.Width * 1000.0), 0);
            int value2;
            defaultAutoScaleFactor = this.AutoScaleFactor;
            value2 = (int)DotCAD.Math.Calc.Round((double)(defaultAutoScaleFactor.Width * 400.0), 0);
            int num;
            defaultAutoScaleFactor = this.AutoScaleFactor;
            num = (int)DotCAD.Math.Calc.Round((double)(defaultAutoScaleFactor.Height * 300.0), 0);
            int num2 = borderSize.Width * 2;
            preferredSize.Width += num2;
            preferredSize.Height = num;
            preferredSize.Width += System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
            if (preferredSize.Width < cellBounds.Width) {
                preferredSize.Width = cellBounds.Width;
            }
            if (preferredSize.Width < value2) {
                preferredSize.Width = value2;
            }
            if (preferredSize.Width > value) {
                preferredSize.Width = value;
            }
            if (dropup) {
                dropDownBounds = System.Windows.Forms.ControlPaint.GetDropUpBounds(cellBounds, preferredSize);
                this.Bounds = dropDownBounds;
                return;
            }
			dropDownBounds = System.Windows.Forms.ControlPaint.GetDropDownBounds(cellBounds, preferredSize);
            this.Bounds = dropDownBounds;
        }
        /// <summary>
        /// Expects "Group.Name" and splits at the first dot, so "A.b.c" matches group "A" and name
        /// "b.c". Empty input or input without a dot changes nothing. The matching row is checked
        /// and selected, and every other item row is unchecked.
        /// </summary>
        public void SetParameter(string parameter) {
            if (string.IsNullOrEmpty(parameter)) {
                return;
            }
            int dotIndex = parameter.IndexOf('.');
            if (dotIndex == -1) {
                return;
            }
            string groupName = parameter.Substring(0, dotIndex);
            string parameterName = parameter.Substring(dotIndex + 1);
            for (int rowIndex = 0; rowIndex < this.propertyDataGridView.RowCount; rowIndex++) {
                if (this.propertyDataGridView.IsGroupBar(rowIndex)) {
                    continue;
                }
                ParameterValuesItem item = this.propertyDataGridView.Rows[rowIndex].Cells[1].Tag as ParameterValuesItem;
                if (item != null && item.ParameterGroup == groupName && item.ParameterName == parameterName) {
                    this.propertyDataGridView.Rows[rowIndex].Cells[0].Value = true;
                    this.propertyDataGridView.Rows[rowIndex].Selected = true;
                    // DataGridView throws when the current cell is set inside a hidden row, so
                    // only a visible match becomes current.
                    if (this.propertyDataGridView.Rows[rowIndex].Visible) {
                        this.propertyDataGridView.CurrentCell = this.propertyDataGridView.Rows[rowIndex].Cells[1];
                    }
                } else {
                    this.propertyDataGridView.Rows[rowIndex].Cells[0].Value = false;
                }
            }
        }
        /// <summary>
        /// Marks the form ready, then fills the values list by hand for any selection made before
        /// it was shown, for example by SetParameter.
        /// </summary>
        protected override void OnShown(System.EventArgs e) {
            base.OnShown(e);
            this.initialized = true;
            this.PropertyDataGridView_SelectionChanged(this, null);
        }
        /// <summary>
        /// Reports only when the form was not already closed, a callback is set and a pick was
        /// recorded. Closing by Escape or by deactivation therefore reports nothing unless a left
        /// mouse down already recorded a selection.
        /// </summary>
        protected override void OnClosed(System.EventArgs e) {
            base.OnClosed(e);
            if (!this.closed && this.eventHandler != null && this.selected) {
                string text = "";
                // The first checked item row wins; for group "Parts" and name "Width" the text
                // becomes "Parts.Width". If no item row is checked, the text stays empty and the
                // callback is skipped.
                for (int rowIndex = 0; rowIndex < this.propertyDataGridView.RowCount; rowIndex++) {
                    if (this.propertyDataGridView.IsGroupBar(rowIndex) || !(bool)this.propertyDataGridView.Rows[rowIndex].Cells[0].Value) {
                        continue;
                    }
                    ParameterValuesItem item = this.propertyDataGridView.Rows[rowIndex].Cells[1].Tag as ParameterValuesItem;
                    if (item != null) {
                        text = item.ParameterGroup + "." + item.ParameterName;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(text)) {
                    this.eventHandler(this, text);
                }
            }
            this.closed = true;
        }
        /// <summary>
        /// Escape closes the popup and returns true, so the key counts as handled.
        /// </summary>
        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData) {
            if (keyData == System.Windows.Forms.Keys.Escape) {
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Rebuilds the values list from the ParameterValues of each selected item row; group bar
        /// rows contribute nothing. Before the form is shown it does nothing at all.
        /// </summary>
        private void PropertyDataGridView_SelectionChanged(object sender, System.EventArgs e) {
            if (this.initialized) {
                this.valuesListBox.Items.Clear();
                foreach (System.Windows.Forms.DataGridViewRow dataGridViewRow in this.propertyDataGridView.SelectedRows) {
                    if (!this.propertyDataGridView.IsGroupBar(dataGridViewRow.Index)) {
                        ParameterValuesItem parameterValuesItem;
                        if ((parameterValuesItem = (dataGridViewRow.Cells[1].Tag as ParameterValuesItem)) != null) {
                            using (System.Collections.Generic.Dictionary<string, string>.ValueCollection.Enumerator enumerator2 = parameterValuesItem.ParameterValues.GetEnumerator()) {
                                while (enumerator2.MoveNext()) {
                                    string item = enumerator2.Current;
                                    this.valuesListBox.Items.Add(item);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The first pass sets visibility on item rows only. A row whose key prefix before its
        /// first dot (or whole key when there is no dot) is "Parts" always stays visible; other
        /// rows follow the checkbox.
        /// </summary>
        private void SharedCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            bool visible = this.sharedCheckBox.Checked;
            for (int index = 0; index < this.propertyDataGridView.Rows.Count; ++index)
            {
                ParameterValuesItem obj = this.propertyDataGridView[index] as ParameterValuesItem;
                if (obj != null)
                {
                    string parameterKey = obj.ParameterKey;
                    int length = parameterKey.IndexOf('.');
                    string str = length < 0 ? parameterKey : parameterKey.Substring(0, length);
                    this.propertyDataGridView.Rows[index].Visible = !(str == "Parts") ? visible : true;
                }
            }
            // The second pass walks the non-item rows. Each stays visible only if one of the item
            // rows directly after it, up to the next non-item row, is visible. A bar followed only
            // by hidden rows is hidden, so no empty group headings remain.
            for (int index1 = 0; index1 < this.propertyDataGridView.Rows.Count; ++index1)
            {
                if (!(this.propertyDataGridView[index1] is ParameterValuesItem))
                {
                    bool flag = false;
                    for (int index2 = index1 + 1; index2 < this.propertyDataGridView.Rows.Count && this.propertyDataGridView[index2] is ParameterValuesItem; ++index2)
                    {
                        if (this.propertyDataGridView.Rows[index2].Visible)
                        {
                            flag = true;
                            break;
                        }
                    }
                    this.propertyDataGridView.Rows[index1].Visible = flag;
                }
            }
            this.propertyDataGridView.Select();
        }
        /// <summary>
        /// Clicks on the header row (index -1) and on group bars are ignored. A left press checks
        /// each selected item row, which is the row the hover selected, and unchecks all the
        /// others. It records whether anything was picked only after the form is shown.
        /// </summary>
        private void PropertyDataGridView_CellMouseDown(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            if (e.RowIndex >= 0 && e.RowIndex < this.propertyDataGridView.RowCount) {
                if (this.propertyDataGridView.IsGroupBar(e.RowIndex)) {
                    return;
                }
                if ((e.Button & System.Windows.Forms.MouseButtons.Left) != System.Windows.Forms.MouseButtons.None) {
                    bool flag = false;
                    for (int i = 0; i < this.propertyDataGridView.RowCount; i++) {
                        if (!this.propertyDataGridView.IsGroupBar(i)) {
                            if (this.propertyDataGridView.Rows[i].Selected) {
                                flag = true;
                                this.propertyDataGridView.Rows[i].Cells[0].Value = true;
                            } else {
                                this.propertyDataGridView.Rows[i].Cells[0].Value = false;
                            }
                        }
                    }
                    if (this.initialized) {
                        this.propertyDataGridView.Invalidate();
                        this.selected = flag;
                        return;
                    }
                }
                return;
            }
        }
        /// <summary>
        /// Hovering selects the row under the pointer and makes its name cell current. A row that
        /// is already selected is skipped, so SelectionChanged does not refill the list on every
        /// move.
        /// </summary>
        private void PropertyDataGridView_CellMouseMove(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            if (e.RowIndex >= 0 && e.RowIndex < this.propertyDataGridView.RowCount) {
                if (this.propertyDataGridView.Rows[e.RowIndex].Selected) {
                    return;
                }
                this.propertyDataGridView.ClearSelection();
                this.propertyDataGridView.Rows[e.RowIndex].Selected = true;
                this.propertyDataGridView.CurrentCell = this.propertyDataGridView.Rows[e.RowIndex].Cells[1];
                return;
            }
            return;
        }
        /// <summary>
        /// Releasing the left button closes the form only after a pick was recorded, and OnClosed
        /// then reports that pick.
        /// </summary>
        private void PropertyDataGridView_CellMouseUp(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            if ((e.Button & System.Windows.Forms.MouseButtons.Left) != System.Windows.Forms.MouseButtons.None && this.initialized && this.selected) {
                this.Close();
            }
        }
        /// <summary>
        /// Clicking outside the popup dismisses it, and OnClosed decides whether anything is
        /// reported.
        /// </summary>
        private void DropDownFormParameterList_Deactivate(object sender, System.EventArgs e) {
            this.Close();
        }
        /// <summary>
        /// Scales each column's designer width by the form's horizontal AutoScaleFactor and rounds
        /// it; a 20-pixel column at factor 1.25 becomes 25.
        /// </summary>
        private void DropDownFormPropertyList_Load(object sender, System.EventArgs e) {
            foreach (System.Windows.Forms.DataGridViewColumn dataGridViewColumn in this.propertyDataGridView.Columns) {
                System.Drawing.SizeF defaultAutoScaleFactor = this.AutoScaleFactor;
                float num = (float)dataGridViewColumn.Width;
                num = (float)DotCAD.Math.Calc.Round((double)(defaultAutoScaleFactor.Width * (double)num), 0);
                dataGridViewColumn.Width = (int)num;
            }
        }
    }
}
