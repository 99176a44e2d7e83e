/*
 * Implements a grid text cell that draws a combo-style or browse button at its right edge and
 * raises DropDown when that button is clicked, plus a designer whose property post-filtering does
 * nothing. Paint draws the cell background without its value, lets DrawItem handlers render
 * content, draws the button only when this cell is selected, not read-only and the only selected
 * cell (or the only selected row in full-row mode), and paints the border last. The mouse handlers
 * share buttonState and buttonClicking: a press sets Pushed and clicking, a move switches between
 * Hot, Pushed and Normal, a release raises DropDown and clears clicking, and leaving resets both.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DotCAD.Math;

namespace SelveFen.UI.Forms;

public class DataGridViewCustomComboBoxCellDesigner : ControlDesigner
{
    /// <summary>
    /// The base implementation is not called, so this step removes nothing from the designer's
    /// property list.
    /// </summary>
    protected override void PostFilterProperties(IDictionary Properties)
    {
    }
}

[Designer(typeof(DataGridViewCustomComboBoxCellDesigner))]
public class DataGridViewCustomComboBoxCell : DataGridViewTextBoxCell
{
    /// <summary>
    /// Paint draws Browse as a push button labelled ".." and Default as a combo arrow button.
    /// </summary>
    public enum ButtonStyles
    {
        Default,
        Browse,
    }

    private ButtonStyles buttonStyle;
    /// <summary>
    /// Visual state handed to ControlPaint by Paint; only the mouse handlers change it, and each
    /// change is followed by an invalidate so the button repaints.
    /// </summary>
    private ButtonState buttonState;
    /// <summary>
    /// True from a qualifying left press until mouse up or mouse leave; OnMouseUp raises DropDown
    /// only while it is set, and OnMouseMove uses it to choose Pushed over Hot.
    /// </summary>
    private bool buttonClicking;
    /// <summary>
    /// When true, a press counts only inside the right-hand button strip, and a selected editable
    /// cell paints with its normal colors instead of the selection colors.
    /// </summary>
    private bool enabledTextEdit;

    public DataGridViewCustomComboBoxCell()
    {
        // If setting the style throws, the half-built cell is disposed before the exception
        // propagates.
        try
        {
            Color windowText = SystemColors.WindowText;
            Style.ForeColor = windowText;
            Color window = SystemColors.Window;
            Style.BackColor = window;
            GC.KeepAlive(this);
        }
        catch
        {
            Dispose(disposing: true);
            throw;
        }
    }

    /// <summary>
    /// Raised from OnMouseUp after a press that began on the button.
    /// </summary>
    [Category("DataGridViewCustomComboBoxCell")]
    [Browsable(true)]
    [Description("クリックされた時に発生します。")]
    public event EventHandler? DropDown;

    /// <summary>
    /// Raised on every paint with a non-empty cell area; a handler that sets Handled stops the
    /// button from being drawn.
    /// </summary>
    [Category("DataGridViewCustomComboBoxCell")]
    [Browsable(true)]
    [Description("アイテムに描画が必要な時に発生します。")]
    public event DataGridViewCellPaintingEventHandler? DrawItem;

    internal bool ButtonClicking
    {
        get { return buttonClicking; }
    }

    public int DropDownButtonWidth
    {
        get
        {
            // Requires the cell to belong to a grid; inside a DataGridViewCustomComboBoxColumn the
            // column's cached width is used, otherwise the same formula is recomputed on each
            // call, e.g. a scale width of 1.5 gives 1.5 × 18 = 27.
            if (DataGridView.Columns[ColumnIndex] is DataGridViewCustomComboBoxColumn dataGridViewCustomComboBoxColumn)
            {
                int num = dataGridViewCustomComboBoxColumn.DropDownButtonWidth;
                GC.KeepAlive(this);
                return num;
            }
            SizeF defaultAutoScaleFactor = Application.DefaultAutoScaleFactor;
            int num2 = (int)Calc.Round(defaultAutoScaleFactor.Width * 18.0, 0);
            GC.KeepAlive(this);
            return num2;
        }
    }

    public ButtonStyles ButtonStyle
    {
        get
        {
            return buttonStyle;
        }
        set
        {
            buttonStyle = value;
        }
    }

    public bool EnabledTextEdit
    {
        get
        {
            return enabledTextEdit;
        }
        set
        {
            enabledTextEdit = value;
        }
    }

    public ButtonState ButtonState
    {
        get { return buttonState; }
    }

    public override object Clone()
    {
        // Only ButtonStyle and EnabledTextEdit are copied to the clone. The button state and event
        // handlers are not carried over.
        DataGridViewCustomComboBoxCell? dataGridViewCustomComboBoxCell = base.Clone() as DataGridViewCustomComboBoxCell;
        if (dataGridViewCustomComboBoxCell != null)
        {
            dataGridViewCustomComboBoxCell.ButtonStyle = ButtonStyle;
            dataGridViewCustomComboBoxCell.EnabledTextEdit = EnabledTextEdit;
        }
        GC.KeepAlive(this);
        return dataGridViewCustomComboBoxCell!;
    }

    protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
    {
        // First pass paints everything except the border, with null value and formatted value, so
        // the base cell draws no text and DrawItem handlers render the content.
        base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, null, null, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.Border);
        // Bit 5 is DataGridViewElementStates.Selected (value 32).
        bool selected = (((uint)cellState >> 5) & 1) == 1;
        Color foreColor = default;
        Color backColor = default;
        // backColor is the face color of the Browse button; a disabled grid uses the control
        // color.
        if (!DataGridView.Enabled)
        {
            Color grayText = SystemColors.GrayText;
            backColor = SystemColors.Control;
        }
        else if (selected)
        {
            if (EnabledTextEdit && !ReadOnly)
            {
                foreColor = cellStyle.ForeColor;
                backColor = cellStyle.BackColor;
            }
            else
            {
                foreColor = cellStyle.SelectionForeColor;
                backColor = cellStyle.SelectionBackColor;
            }
        }
        else
        {
            foreColor = cellStyle.ForeColor;
            backColor = cellStyle.BackColor;
        }
        DataGridViewCellPaintingEventArgs dataGridViewCellPaintingEventArgs = new(DataGridView, graphics, clipBounds, cellBounds, rowIndex, ColumnIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        if (cellBounds.Width > 0 && cellBounds.Height > 0)
        {
            OnDrawItem(dataGridViewCellPaintingEventArgs);
        }
        // The button shows only for a single selected cell, or a single selected row in full-row
        // mode, so multi-cell selections show no buttons.
        if ((DataGridView.SelectedCells.Count == 1
            || DataGridView.SelectionMode == DataGridViewSelectionMode.FullRowSelect && DataGridView.SelectedRows.Count == 1) 
            && selected && !ReadOnly && !dataGridViewCellPaintingEventArgs.Handled )
        {
            int dropDownButtonWidth = DropDownButtonWidth;
            Rectangle rectangle = cellBounds;
            // The button hugs the right edge one pixel inside it: a cell at X 100 with width 80
            // and button width 18 gives a button from X 161 to 178.
            rectangle.X = rectangle.Right - dropDownButtonWidth - 1;
            rectangle.Width = dropDownButtonWidth;
            rectangle.Height = --rectangle.Height;
            if (ButtonStyle == ButtonStyles.Browse)
            {
                ControlPaint.DrawButton(graphics, rectangle, "..", backColor, buttonState);
            }
            else
            {
                ControlPaint.DrawComboButton(graphics, rectangle, buttonState);
            }
        }
        // The border is painted last so it is drawn over the button's edges.
        base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, null, null, errorText, cellStyle, advancedBorderStyle, paintParts & DataGridViewPaintParts.Border);
    }

    protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
    {
        if (e.RowIndex >= 0 && e.Button == MouseButtons.Left)
        {
            if ((DataGridView.SelectedCells.Count == 1 
                || DataGridView.SelectionMode == DataGridViewSelectionMode.FullRowSelect && DataGridView.SelectedRows.Count == 1)
                && Selected && !ReadOnly)
            {
                // e.Location is relative to the cell, so the test compares it with the display
                // rectangle's width, not its position.
                Rectangle cellDisplayRectangle = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                bool flag = true;
                if (EnabledTextEdit)
                {
                    Point location = e.Location;
                    int num = cellDisplayRectangle.Width - DropDownButtonWidth;
                    // With width 80 and button width 18, X from 63 to 79 counts as a button press;
                    // when text editing is off, a press anywhere in the cell counts.
                    flag = location.X > num && e.Location.X < cellDisplayRectangle.Width;
                }
                if (flag)
                {
                    buttonState = ButtonState.Pushed;
                    buttonClicking = true;
                    // Makes this the current cell so the grid's selection follows the pressed
                    // button.
                    DataGridView.CurrentCell = this;
                    DataGridView.InvalidateCell(this);
                }
            }
        }
        else
        {
            GC.KeepAlive(this);
        }
    }

    protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
    {
        if (!ReadOnly && buttonClicking)
        {
            buttonState = ButtonState.Normal;
            DataGridView.InvalidateCell(this);
            // The display rectangle is moved into screen coordinates and shrunk by one pixel, but
            // nothing after this reads it.
            Rectangle cellDisplayRectangle = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            Point point = new(0, 0);
            Point point2 = DataGridView.PointToScreen(point);
            Point location = cellDisplayRectangle.Location;
            location.Offset(point2);
            cellDisplayRectangle.Location = location;
            cellDisplayRectangle.Y--;
            cellDisplayRectangle.Width--;
            _ = DataGridView;
            // DropDown is raised after the state is reset to Normal; the cell is invalidated again
            // afterwards so changes made by handlers are repainted.
            OnDropDown(EventArgs.Empty);
            _ = DataGridView;
            DataGridView.InvalidateCell(this);
            buttonClicking = false;
        }
    }

    /// <summary>
    /// Leaving the cell cancels a press, so releasing outside it raises no DropDown.
    /// </summary>
    protected override void OnMouseLeave(int rowIndex)
    {
        if (!ReadOnly && rowIndex >= 0 && Selected)
        {
            buttonState = ButtonState.Normal;
            buttonClicking = false;
            DataGridView.InvalidateCell(this);
        }
    }

    protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
    {
        if (ReadOnly)
        {
            return;
        }
        if (e.RowIndex < 0)
        {
            GC.KeepAlive(this);
        }
        else if (Selected)
        {
            int num = 0;
            // Outside a DataGridViewCustomComboBoxColumn the width stays 0, no X can fall in the
            // strip, and the state always becomes Normal.
            if (OwningColumn is DataGridViewCustomComboBoxColumn dataGridViewCustomComboBoxColumn)
            {
                num = dataGridViewCustomComboBoxColumn.DropDownButtonWidth;
            }
            Rectangle cellDisplayRectangle = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            ButtonState buttonState = this.buttonState;
            if (e.Location.X > cellDisplayRectangle.Width - num && e.Location.X < cellDisplayRectangle.Width)
            {
                if (buttonClicking)
                {
                    this.buttonState = ButtonState.Pushed;
                }
                else
                {
                    this.buttonState = ButtonState.Hot;
                }
            }
            else
            {
                this.buttonState = ButtonState.Normal;
            }
            // Invalidates only when the state actually changed, so ordinary mouse movement causes
            // no repaint.
            if (buttonState != this.buttonState)
            {
                DataGridView.InvalidateCell(this);
            }
        }
    }

    protected virtual void OnDropDown(EventArgs e)
    {
        DropDown?.Invoke(this, e);
    }

    protected virtual void OnDrawItem(DataGridViewCellPaintingEventArgs e)
    {
        DrawItem?.Invoke(this, e);
    }
}
