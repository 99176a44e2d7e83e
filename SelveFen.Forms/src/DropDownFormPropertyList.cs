/*
 * Shows a drop-down tool window that lists parameters grouped under group bars. The user picks one
 * by hovering and clicking, and the choice is reported as "Group.Name" through the Selected
 * handler when the window closes. The constructor fills the grid, SetParameter pre-ticks a known
 * choice, and CalcBounds places the window against a cell. OnShown sets the initialized flag that
 * the selection and mouse handlers wait for. The shared check box switches between showing only
 * rows whose key starts with "Parts" and showing all rows.
 */
using SelveFen.Forms;
using DotCAD.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms
{
  public class DropDownFormPropertyList : Form
  {
    private CheckBox sharedCheckBox;
    private SplitContainer splitContainer1;
    private GroupingDataGridView propertyDataGridView;
    private Label label2;
    private Label label1;
    private ListBox valuesListBox;
    private DataGridViewCheckBoxColumn checkColumn;
    private DataGridViewTextBoxColumn nameColumn;
    private System.ComponentModel.Container components;
    private DropDownFormPropertyListSelectedEventHandler eventHandler;
    /// <summary>
    /// Set in OnShown; until then selection changes do not fill the values list and mouse-downs do
    /// not record a pick.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// True when the last left mouse-down left a real row selected; both OnClosed and CellMouseUp
    /// require it.
    /// </summary>
    private bool selected;
    /// <summary>
    /// Set after the first OnClosed so the Selected handler cannot be raised a second time.
    /// </summary>
    private bool closed;

    /// <summary>
    /// Each entry becomes one row under its group bar. Column 0 holds an unticked check, and column
    /// 1 is replaced by a custom combo cell whose Tag is the item, which SetParameter, OnClosed and
    /// the selection handler read back. The dictionary keys themselves are not used.
    /// </summary>
    public DropDownFormPropertyList(Dictionary<string, ParameterValuesItem> parameterValues)
    {
      try
      {
        this.InitializeComponent();
        LanguageText.SetupDefaultFont(this);
        foreach (string key in parameterValues.Keys)
        {
          ParameterValuesItem parameterValue = parameterValues[key];
          int index = this.propertyDataGridView.RowAdd(parameterValue.ParameterGroup);
          this.propertyDataGridView[index] = parameterValue;
          DataGridViewCustomComboBoxCell comboBoxCell = new DataGridViewCustomComboBoxCell();
          comboBoxCell.DrawItem += new DataGridViewCellPaintingEventHandler(this.NameCell_DrawItem);
          comboBoxCell.Value = parameterValue.ParameterName;
          comboBoxCell.Tag = parameterValue;
          this.propertyDataGridView.Rows[index].Cells[0].Value = false;
          this.propertyDataGridView.Rows[index].Cells[1] = comboBoxCell;
        }
        // Applies the initial "Parts"-only or show-all visibility to the rows just added.
        this.SharedCheckBox_CheckedChanged(this, null);
      }
      catch
      {
        // If building the grid fails, the half-built form is disposed before the exception
        // propagates.
        base.Dispose(true);
        throw;
      }
    }

    private void ReleaseComponents()
    {
      if (this.components != null)
        this.components.Dispose();
      GC.KeepAlive(this);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (DropDownFormPropertyList));
      this.splitContainer1 = new SplitContainer();
      label2 = new Label();
      propertyDataGridView = new GroupingDataGridView();
      this.checkColumn = new DataGridViewCheckBoxColumn();
      this.nameColumn = new DataGridViewTextBoxColumn();
      valuesListBox = new ListBox();
      label1 = new Label();
      this.sharedCheckBox = new CheckBox();
      ((System.ComponentModel.ISupportInitialize) this.splitContainer1).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize) this.propertyDataGridView).BeginInit();
      this.SuspendLayout();
      resources.ApplyResources((object) this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      SplitterPanel panel1 = this.splitContainer1.Panel1;
      Control control1 = (Control) label2;
      panel1.Controls.Add(control1);
      SplitterPanel panel2_1 = this.splitContainer1.Panel1;
      Control control2 = (Control) this.propertyDataGridView;
      panel2_1.Controls.Add(control2);
      SplitterPanel panel2_2 = this.splitContainer1.Panel2;
      Control control3 = (Control) valuesListBox;
      panel2_2.Controls.Add(control3);
      SplitterPanel panel2_3 = this.splitContainer1.Panel2;
      Control control4 = (Control) label1;
      panel2_3.Controls.Add(control4);
      resources.ApplyResources((object) label2, "label2");
      label2.Name = "label2";
      this.propertyDataGridView.AllowUserToAddRows = false;
      this.propertyDataGridView.AllowUserToDeleteRows = false;
      this.propertyDataGridView.AllowUserToResizeRows = false;
      resources.ApplyResources((object) this.propertyDataGridView, "propertyDataGridView");
      Color window = SystemColors.Window;
      this.propertyDataGridView.BackgroundColor = window;
      this.propertyDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
      this.propertyDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.propertyDataGridView.ColumnHeadersVisible = false;
      this.propertyDataGridView.Columns.AddRange((DataGridViewColumn) this.checkColumn, (DataGridViewColumn) this.nameColumn);
      this.propertyDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
      this.propertyDataGridView.GroupKeyOrder = (List<string>) null;
      this.propertyDataGridView.GroupNamesOfKey = (Dictionary<string, string>) null;
      this.propertyDataGridView.MultiSelect = false;
      this.propertyDataGridView.Name = "propertyDataGridView";
      this.propertyDataGridView.NotSelectColumns = (List<int>) null;
      this.propertyDataGridView.ReadOnly = true;
      this.propertyDataGridView.RowHeadersVisible = false;
      this.propertyDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.propertyDataGridView.RowsDownButton = (FlatButton) null;
      this.propertyDataGridView.RowsUpButton = (FlatButton) null;
      this.propertyDataGridView.RowTemplate.Height = 20;
      this.propertyDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.propertyDataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(this.PropertyDataGridView_CellMouseDown);
      this.propertyDataGridView.CellMouseMove += new DataGridViewCellMouseEventHandler(this.PropertyDataGridView_CellMouseMove);
      this.propertyDataGridView.CellMouseUp += new DataGridViewCellMouseEventHandler(this.PropertyDataGridView_CellMouseUp);
      this.propertyDataGridView.SelectionChanged += new EventHandler(this.PropertyDataGridView_SelectionChanged);
      resources.ApplyResources((object) this.checkColumn, "checkColumn");
      this.checkColumn.Name = "checkColumn";
      this.checkColumn.ReadOnly = true;
      this.checkColumn.Resizable = DataGridViewTriState.False;
      this.nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.nameColumn.FillWeight = 146.4539f;
      resources.ApplyResources((object) this.nameColumn, "nameColumn");
      this.nameColumn.Name = "nameColumn";
      this.nameColumn.ReadOnly = true;
      this.nameColumn.Resizable = DataGridViewTriState.False;
      this.nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      resources.ApplyResources((object) valuesListBox, "valuesListBox");
      valuesListBox.FormattingEnabled = true;
      valuesListBox.Name = "valuesListBox";
      valuesListBox.SelectionMode = SelectionMode.None;
      resources.ApplyResources((object) label1, "label1");
      label1.Name = "label1";
      resources.ApplyResources((object) this.sharedCheckBox, "sharedCheckBox");
      this.sharedCheckBox.Name = "sharedCheckBox";
      this.sharedCheckBox.UseVisualStyleBackColor = true;
      this.sharedCheckBox.CheckedChanged += new EventHandler(this.SharedCheckBox_CheckedChanged);
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.ControlBox = false;
      this.Controls.Add((Control) this.splitContainer1);
      this.Controls.Add((Control) this.sharedCheckBox);
      this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = nameof (DropDownFormPropertyList);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Deactivate += new EventHandler(this.DropDownFormParameterList_Deactivate);
      this.Load += new EventHandler(this.DropDownFormPropertyList_Load);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize) this.splitContainer1).EndInit();
      this.splitContainer1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize) this.propertyDataGridView).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    public DropDownFormPropertyListSelectedEventHandler Selected
    {
      set => this.eventHandler = value;
      get => this.eventHandler;
    }

    /// <summary>
    /// Setting this fires the check box's CheckedChanged, which reapplies row visibility.
    /// </summary>
    public bool IsShowAllProperties
    {
      set
      {
        this.sharedCheckBox.Checked = value;
        GC.KeepAlive(this);
      }
      get
      {
        bool isShowAllProperties = this.sharedCheckBox.Checked;
        GC.KeepAlive(this);
        return isShowAllProperties;
      }
    }

    /// <summary>
    /// Width starts as two borders plus a vertical scroll bar, is raised to the cell width, then
    /// clamped to 400..1000 scaled pixels; height is always 300 scaled pixels. Example at scale 1
    /// with 1-pixel borders, a 17-pixel scroll bar and a 250-wide cell: 19 becomes 250, then 400. A
    /// 1200-wide cell yields 1000 because the max check runs last.
    /// </summary>
    public void CalcBounds(Rectangle cellBounds, bool dropup)
    {
      Size formSize = Size.Empty;
      Size borderSize = SystemInformation.BorderSize;
      SizeF defaultAutoScaleFactor = FormAttribute.DefaultAutoScaleFactor;
      int maxWidth = (int) Calc.Round(defaultAutoScaleFactor.Width * 1000.0, 0);
      int minWidth = (int) Calc.Round(defaultAutoScaleFactor.Width * 400.0, 0);
      int maxHeight = (int) Calc.Round(defaultAutoScaleFactor.Height * 300.0, 0);
      formSize.Width += borderSize.Width * 2;
      formSize.Height = maxHeight;
      formSize.Width += SystemInformation.VerticalScrollBarWidth;
      if (formSize.Width < cellBounds.Width)
        formSize.Width = cellBounds.Width;
      if (formSize.Width < minWidth)
        formSize.Width = minWidth;
      if (formSize.Width > maxWidth)
        formSize.Width = maxWidth;
      if (dropup)
      {
        this.Bounds = ControlPaint.GetDropUpBounds(cellBounds, formSize);
      }
      else
      {
        this.Bounds = ControlPaint.GetDropDownBounds(cellBounds, formSize);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Opens the window below the cell.
    /// </summary>
    public void CalcBounds(Rectangle cellBounds) => this.CalcBounds(cellBounds, false);

    /// <summary>
    /// Expects "Group.Name", split at the first dot, so the name may contain further dots; an empty
    /// string or one without a dot changes nothing. Every matching row is ticked and selected, and
    /// all other item rows are unticked. The current cell moves only if the row is visible, since a
    /// hidden row cannot hold it.
    /// </summary>
    public void SetParameter(string parameter)
    {
      if (!string.IsNullOrEmpty(parameter))
      {
        int index = parameter.IndexOf('.');
        if (index != -1)
        {
          string selGroup = parameter.Substring(0, index);
          string selParam = parameter.Substring(index + 1);
          for (int rowIndex = 0; rowIndex < this.propertyDataGridView.RowCount; ++rowIndex)
          {
            if (!this.propertyDataGridView.IsGroupBar(rowIndex))
            {
              if (this.propertyDataGridView.Rows[rowIndex].Cells[1].Tag is ParameterValuesItem tag && tag.ParameterGroup == selGroup && tag.ParameterName == selParam)
              {
                this.propertyDataGridView.Rows[rowIndex].Cells[0].Value = true;
                this.propertyDataGridView.Rows[rowIndex].Selected = true;
                if (this.propertyDataGridView.Rows[rowIndex].Visible)
                  this.propertyDataGridView.CurrentCell = this.propertyDataGridView.Rows[rowIndex].Cells[1];
              }
              else
                this.propertyDataGridView.Rows[rowIndex].Cells[0].Value = false;
            }
          }
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Escape closes the window; OnClosed then reports only a pick already made with the mouse.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      if (keyData != Keys.Escape)
        return base.ProcessDialogKey(keyData);
      this.Close();
      return true;
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      this.initialized = true;
      // Fills the values list now, since selection changes before this point were ignored.
      this.PropertyDataGridView_SelectionChanged(this, null);
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // Reports only once, only with a handler attached, and only after a mouse pick; the first
      // ticked item row wins. A row tagged with group "Parts" and name "Width" sends
      // "Parts.Width".
      if (!this.closed && this.eventHandler != null && this.selected)
      {
        string parameter = "";
        for (int rowIndex = 0; rowIndex < this.propertyDataGridView.RowCount; ++rowIndex)
        {
          if (!this.propertyDataGridView.IsGroupBar(rowIndex) && (bool) this.propertyDataGridView.Rows[rowIndex].Cells[0].Value && this.propertyDataGridView.Rows[rowIndex].Cells[1].Tag is ParameterValuesItem tag)
          {
            parameter = tag.ParameterGroup + "." + tag.ParameterName;
            break;
          }
        }
        if (!string.IsNullOrEmpty(parameter))
          this.eventHandler(this, parameter);
      }
      // Set even when nothing was reported, so later Close calls from Deactivate or mouse-up stay
      // silent.
      this.closed = true;
    }

    /// <summary>
    /// Paints the name text with the selection colors when the row is selected, else with the
    /// normal cell colors.
    /// </summary>
    private void NameCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
    {
      Color foreColor;
      Color backColor;
      if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None)
      {
        foreColor = e.CellStyle.SelectionForeColor;
        backColor = e.CellStyle.SelectionBackColor;
      }
      else
      {
        foreColor = e.CellStyle.ForeColor;
        backColor = e.CellStyle.BackColor;
      }
      string text = (string) e.Value;
      Rectangle cellBounds = e.CellBounds;
      ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, cellBounds, foreColor, backColor);
      GC.KeepAlive(this);
    }

    private void PropertyDataGridView_SelectionChanged(object sender, EventArgs e)
    {
      if (!this.initialized)
        return;
      this.valuesListBox.Items.Clear();
      // MultiSelect is off, so this lists the values of at most one row; group bars add nothing.
      foreach (DataGridViewRow selectedRow in this.propertyDataGridView.SelectedRows)
      {
        if (!this.propertyDataGridView.IsGroupBar(selectedRow.Index) && selectedRow.Cells[1].Tag is ParameterValuesItem tag)
        {
          foreach (string parameterValue in tag.ParameterValues)
            this.valuesListBox.Items.Add(parameterValue);
        }
      }
      GC.KeepAlive(this);
    }

    private void SharedCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      bool isShowAllProperties = this.sharedCheckBox.Checked;
      // An item row is shown when the part of its key before the first dot is "Parts", or when all
      // rows are requested; a key without a dot is compared whole. Example: "Parts.Width" stays
      // visible, while "Shape.Radius" shows only when the box is checked.
      for (int index = 0; index < this.propertyDataGridView.Rows.Count; ++index)
      {
        if (this.propertyDataGridView[index] is ParameterValuesItem parameterValuesItem)
        {
          string parameterKey = parameterValuesItem.ParameterKey;
          int dotIndex = parameterKey.IndexOf('.');
          if (dotIndex >= 0)
            parameterKey = parameterKey.Substring(0, dotIndex);
          this.propertyDataGridView.Rows[index].Visible = parameterKey == "Parts" || isShowAllProperties;
        }
      }
      // A group bar, meaning any row not holding an item, is shown only if one of the item rows
      // after it, up to the next bar, is visible, so empty groups disappear.
      for (int index = 0; index < this.propertyDataGridView.Rows.Count; ++index)
      {
        if (!(this.propertyDataGridView[index] is ParameterValuesItem))
        {
          bool anyRowVisible = false;
          for (int index2 = index + 1; index2 < this.propertyDataGridView.Rows.Count && this.propertyDataGridView[index2] is ParameterValuesItem; ++index2)
          {
            if (this.propertyDataGridView.Rows[index2].Visible)
            {
              anyRowVisible = true;
              break;
            }
          }
          this.propertyDataGridView.Rows[index].Visible = anyRowVisible;
        }
      }
      // Moves focus back to the grid after the check box was clicked.
      this.propertyDataGridView.Select();
      GC.KeepAlive(this);
    }

    private void PropertyDataGridView_CellMouseDown(
      object sender,
      DataGridViewCellMouseEventArgs e)
    {
      // Clicks outside the row range or on a group bar change nothing.
      if (e.RowIndex >= 0 && e.RowIndex < this.propertyDataGridView.RowCount)
      {
        if (this.propertyDataGridView.IsGroupBar(e.RowIndex))
        {
          GC.KeepAlive(this);
        }
        else
        {
          if ((e.Button & MouseButtons.Left) == MouseButtons.None)
            return;
          // Ticks mirror the selection so exactly the highlighted row is ticked; anyRowSelected
          // records whether any real row was selected.
          bool anyRowSelected = false;
          for (int index = 0; index < this.propertyDataGridView.RowCount; ++index)
          {
            if (!this.propertyDataGridView.IsGroupBar(index))
            {
              if (this.propertyDataGridView.Rows[index].Selected)
              {
                anyRowSelected = true;
                this.propertyDataGridView.Rows[index].Cells[0].Value = true;
              }
              else
                this.propertyDataGridView.Rows[index].Cells[0].Value = false;
            }
          }
          // Before the window is shown, the ticks are updated but no pick is recorded.
          if (!this.initialized)
            return;
          this.propertyDataGridView.Invalidate();
          this.selected = anyRowSelected;
        }
      }
      else
        GC.KeepAlive(this);
    }

    private void PropertyDataGridView_CellMouseMove(
      object sender,
      DataGridViewCellMouseEventArgs e)
    {
      // Hovering moves the single selection to the row under the pointer, so a click lands on the
      // highlighted row; a row that is already selected is left alone.
      if (e.RowIndex >= 0 && e.RowIndex < this.propertyDataGridView.RowCount)
      {
        if (this.propertyDataGridView.Rows[e.RowIndex].Selected)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.propertyDataGridView.ClearSelection();
          this.propertyDataGridView.Rows[e.RowIndex].Selected = true;
          this.propertyDataGridView.CurrentCell = this.propertyDataGridView.Rows[e.RowIndex].Cells[1];
          GC.KeepAlive(this);
        }
      }
      else
        GC.KeepAlive(this);
    }

    private void PropertyDataGridView_CellMouseUp(
      object sender,
      DataGridViewCellMouseEventArgs e)
    {
      // Releasing the left button after a real pick closes the window, which raises Selected from
      // OnClosed.
      if ((e.Button & MouseButtons.Left) == MouseButtons.None || !this.initialized || !this.selected)
        return;
      this.Close();
    }

    /// <summary>
    /// Losing focus closes the drop-down, the same as any other way of dismissing it.
    /// </summary>
    private void DropDownFormParameterList_Deactivate(object sender, EventArgs e) => this.Close();

    private void DropDownFormPropertyList_Load(object sender, EventArgs e)
    {
      foreach (DataGridViewColumn column in this.propertyDataGridView.Columns)
      {
        // Scales the designer widths by the default factor; a 30-pixel column at 1.5 becomes 45.
        column.Width = (int) Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * (double) column.Width, 0);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Releases the owned components before the base form, and the base dispose still runs if that
    /// release throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          this.ReleaseComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
  }
}
