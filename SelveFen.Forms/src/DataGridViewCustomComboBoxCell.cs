/*
 * A text-box cell that draws a combo-style or browse ("..") button at its right edge and raises
 * DropDown when that button is clicked. Paint draws the background, lets DrawItem handlers draw
 * the content, then adds the button and finally the border. The mouse handlers share buttonState
 * and buttonClicking: an accepted left press marks the button pressed, moving and leaving update
 * or cancel that state, and the matching release raises DropDown, each change invalidating the
 * cell so Paint redraws it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DotCAD.Math;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms;

[Designer(typeof(DataGridViewCustomComboBoxCellDesigner))]
public class DataGridViewCustomComboBoxCell : DataGridViewTextBoxCell
{
	public enum ButtonStyles
	{
		Default,
		Browse
	}

	private ButtonStyles buttonStyle;

	private ButtonState buttonState;

	/// <summary>
	/// True from an accepted press until release or leave; OnMouseUp raises DropDown only while it
	/// is set.
	/// </summary>
	private bool buttonClicking;

	/// <summary>
	/// When true, a press counts only inside the button strip, and a selected cell keeps its normal
	/// back color.
	/// </summary>
	private bool enabledTextEdit;

	[Category("DataGridViewCustomComboBoxCell")]
	[Browsable(true)]
	[Description("クリックされた時に発生します。")]
	public event EventHandler DropDown;

	protected void raise_DropDown(object sender, EventArgs e)
	{
		var dropDown = DropDown;
		dropDown?.Invoke(sender, e);
	}

	[Browsable(true)]
	[Description("アイテムに描画が必要な時に発生します。")]
	[Category("DataGridViewCustomComboBoxCell")]
	public event DataGridViewCellPaintingEventHandler DrawItem;

	protected void raise_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
	{
		var drawItem = DrawItem;
		drawItem?.Invoke(sender, e);
	}

	internal bool ButtonClicking => buttonClicking;

	public int DropDownButtonWidth
	{
		get
		{
			if (DataGridView.Columns[ColumnIndex] is DataGridViewCustomComboBoxColumn column)
			{
				return column.DropDownButtonWidth;
			}
			// Fallback when the column is not the custom column type: 18 scaled by the default
			// auto-scale width factor and rounded to whole pixels, so a factor of 1.5 gives 27.
			return (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * 18.0, 0);
		}
	}

	public ButtonStyles ButtonStyle
	{
		get => buttonStyle;
		set => buttonStyle = value;
	}

	public bool EnabledTextEdit
	{
		get => enabledTextEdit;
		set => enabledTextEdit = value;
	}

	public ButtonState ButtonState => buttonState;

	public DataGridViewCustomComboBoxCell()
	{
		try
		{
			Style.ForeColor = SystemColors.WindowText;
			Style.BackColor = SystemColors.Window;
		}
		catch
		{
			Dispose(disposing: true);
			throw;
		}
	}

	/// <summary>
	/// ButtonStyle and EnabledTextEdit are copied; the button state starts at its default in the
	/// clone.
	/// </summary>
	public override object Clone()
	{
		DataGridViewCustomComboBoxCell result = base.Clone() as DataGridViewCustomComboBoxCell;
		if (result != null)
		{
			result.ButtonStyle = ButtonStyle;
			result.EnabledTextEdit = EnabledTextEdit;
		}
		return result;
	}

	protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
	{
		Color backcolor;
		// First pass paints everything but the border, with value and formatted value nulled so
		// the base cell draws no text; content is left to DrawItem handlers.
		base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, null, null, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.Border);
		bool selected = (cellState & DataGridViewElementStates.Selected) != 0;
		// backcolor is used only as the Browse button's face: Control when the grid is disabled,
		// the selection color when selected and not text-editable, else the cell's back color.
		if (!DataGridView.Enabled)
		{
			backcolor = SystemColors.Control;
		}
		else if (selected)
		{
			if (EnabledTextEdit && !base.ReadOnly)
			{
				backcolor = cellStyle.BackColor;
			}
			else
			{
				backcolor = cellStyle.SelectionBackColor;
			}
		}
		else
		{
			backcolor = cellStyle.BackColor;
		}
		DataGridViewCellPaintingEventArgs dataGridViewCellPaintingEventArgs = new DataGridViewCellPaintingEventArgs(DataGridView, graphics, clipBounds, cellBounds, rowIndex, base.ColumnIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
		// Handlers are skipped for zero-size cells; setting Handled on the args suppresses the
		// button below.
		if (cellBounds.Width > 0 && cellBounds.Height > 0)
		{
			OnDrawItem(dataGridViewCellPaintingEventArgs);
		}
		// Single selection means exactly one selected cell, or full-row select with exactly one
		// selected row.
		bool singleSelection = DataGridView.SelectedCells.Count == 1 || (DataGridView.SelectionMode == DataGridViewSelectionMode.FullRowSelect && DataGridView.SelectedRows.Count == 1);
		if (selected && !base.ReadOnly && singleSelection && !dataGridViewCellPaintingEventArgs.Handled)
		{
			int dropDownButtonWidth = DropDownButtonWidth;
			Rectangle buttonBounds = cellBounds;
			// The button hugs the right edge: for a cell at X 100, width 80 and button width 18, X
			// becomes 180 - 18 - 1 = 161; the height shrinks by one.
			buttonBounds.X = buttonBounds.Right - dropDownButtonWidth - 1;
			buttonBounds.Width = dropDownButtonWidth;
			buttonBounds.Height -= 1;
			if (ButtonStyle != ButtonStyles.Browse)
			{
				ControlPaint.DrawComboButton(graphics, buttonBounds, buttonState);
			}
			else
			{
				ControlPaint.DrawButton(graphics, buttonBounds, "..", backcolor, buttonState);
			}
		}
		// The border is painted last so it is drawn over the button.
		base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, null, null, errorText, cellStyle, advancedBorderStyle, paintParts & DataGridViewPaintParts.Border);
	}

	protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
	{
		if (e.RowIndex < 0 || e.Button != MouseButtons.Left)
		{
			return;
		}
		bool singleSelection = DataGridView.SelectedCells.Count == 1 || (DataGridView.SelectionMode == DataGridViewSelectionMode.FullRowSelect && DataGridView.SelectedRows.Count == 1);
		if (!base.Selected || base.ReadOnly || !singleSelection)
		{
			return;
		}
		Rectangle cellDisplayRectangle = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, cutOverflow: false);
		// With text editing, only presses strictly between width minus button width and width
		// count, so for width 80 and button 18 that is X 63 to 79; without it, a press anywhere in
		// the cell presses the button.
		if (EnabledTextEdit && !(e.Location.X > cellDisplayRectangle.Width - DropDownButtonWidth && e.Location.X < cellDisplayRectangle.Width))
		{
			return;
		}
		buttonState = ButtonState.Pressed;
		buttonClicking = true;
		DataGridView.CurrentCell = this;
		DataGridView.InvalidateCell(this);
	}

	protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
	{
		if (base.ReadOnly || !buttonClicking)
		{
			return;
		}
		buttonState = ButtonState.Normal;
		DataGridView.InvalidateCell(this);
		// Repaints before DropDown so the button shows released, and again afterwards to reflect
		// anything handlers changed; ButtonClicking stays true while handlers run.
		OnDropDown(EventArgs.Empty);
		DataGridView.InvalidateCell(this);
		buttonClicking = false;
	}

	protected override void OnMouseLeave(int rowIndex)
	{
		// Leaving the cell cancels a pending press, so a later release raises no DropDown.
		if (!base.ReadOnly && rowIndex >= 0 && base.Selected)
		{
			buttonState = ButtonState.Normal;
			buttonClicking = false;
			DataGridView.InvalidateCell(this);
		}
	}

	protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
	{
		if (!base.ReadOnly && e.RowIndex >= 0 && base.Selected)
		{
			ButtonState previousButtonState = this.buttonState;
			Rectangle cellDisplayRectangle = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, cutOverflow: false);
			int buttonWidth = 0;
			// Uses only the owning column's width; for any other column type the width stays 0,
			// the strip is empty and the state becomes Normal.
			if (OwningColumn is DataGridViewCustomComboBoxColumn dataGridViewCustomComboBoxColumn)
			{
				buttonWidth = dataGridViewCustomComboBoxColumn.DropDownButtonWidth;
			}
			if (e.Location.X > cellDisplayRectangle.Width - buttonWidth && e.Location.X < cellDisplayRectangle.Width)
			{
				this.buttonState = (buttonClicking ? ButtonState.Pressed : ButtonState.Hot);
			}
			else
			{
				this.buttonState = ButtonState.Normal;
			}
			// Invalidates only on a change, avoiding a repaint on every mouse move.
			if (previousButtonState != this.buttonState)
			{
				DataGridView.InvalidateCell(this);
			}
		}
	}

	protected virtual void OnDropDown(EventArgs e)
	{
		raise_DropDown(this, e);
	}

	protected virtual void OnDrawItem(DataGridViewCellPaintingEventArgs e)
	{
		raise_DrawItem(this, e);
	}
}
