/*
 * Draws a text grid cell that can show a text button and a drop-down button at its right edge, and
 * turns left clicks on them into events. Each setting lives in a nullable field on the cell and
 * falls back to the owning DataGridViewCustomTextColumn when unset. Paint and HitTest compute the
 * same layout, so the drawn buttons and the clickable areas line up, and PositionEditingPanel
 * narrows the editor by the same widths. The mouse handlers share a press flag and three button
 * states: a press marks a button pressed, a move switches it between hot and pressed, and a
 * release resets the states and raises the matching Clicked event, which is then forwarded to the
 * column.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelveFen.Forms
{
	public class DataGridViewCustomTextCell : DataGridViewTextBoxCell
	{
		#region Field

		/// <summary>
		/// Per-cell overrides; null means the getter reads the owning column's value instead, and
		/// Clone copies them.
		/// </summary>
		private bool? showDropDownButton;
		private bool? showTextButton;
		private string buttonText;
		private int? buttonWidth;
		private string formatString;

		/// <summary>
		/// True from a left press on a button until the left release or the mouse leaving the cell;
		/// OnMouseMove uses it to choose Pressed over Hot.
		/// </summary>
		private bool mouseDowning;
		/// <summary>
		/// Visual states passed to ControlPaint; the mouse handlers change them and invalidate the
		/// cell so that Paint redraws with the new look.
		/// </summary>
		private ButtonState dropDownButtonState;
		private ButtonState imageButtonState;
		private ButtonState textButtonState;

		#endregion

		#region Property

		public bool ShowDropDownButton
		{
			get
			{
				// Lookup order is the cell's own value, then the owning column if it is a
				// DataGridViewCustomTextColumn, else false.
				if (showDropDownButton != null)
				{
					return (bool)showDropDownButton;
				}
				else if (OwningColumn is DataGridViewCustomTextColumn)
				{
					return ((DataGridViewCustomTextColumn)OwningColumn).ShowDropDownButton;
				}
				return false;
			}
			set
			{
				// An unset override is always stored, even if it equals the column's value, so
				// from then on the cell stops following the column.
				if (showDropDownButton != null && value == (bool)showDropDownButton)
				{
					return;
				}
				showDropDownButton = value;
				if (DataGridView != null)
				{
					// Repaint only this cell; this is skipped while the cell is not yet in a grid.
					DataGridView.InvalidateCell(this);
				}
			}
		}

		public bool ShowTextButton
		{
			get
			{
				if (showTextButton != null)
				{
					return (bool)showTextButton;
				}
				else if (OwningColumn is DataGridViewCustomTextColumn)
				{
					return ((DataGridViewCustomTextColumn)OwningColumn).ShowTextButton;
				}
				return false;
			}
			set
			{
				if (showTextButton != null && value == (bool)showTextButton)
				{
					return;
				}
				showTextButton = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateCell(this);
				}
			}
		}

		public string ButtonText
		{
			get
			{
				if (buttonText != null)
				{
					return buttonText;
				}
				else if (OwningColumn is DataGridViewCustomTextColumn)
				{
					return ((DataGridViewCustomTextColumn)OwningColumn).ButtonText;
				}
				return null;
			}
			set
			{
				// Assigning null clears the override so the getter falls back to the column again;
				// the bool and int properties have no such way back.
				if (value == buttonText)
				{
					return;
				}
				buttonText = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateCell(this);
				}
			}
		}

		public int ButtonWidth
		{
			get
			{
				if (buttonWidth != null)
				{
					return (int)buttonWidth;
				}
				else if (OwningColumn is DataGridViewCustomTextColumn)
				{
					return ((DataGridViewCustomTextColumn)OwningColumn).ButtonWidth;
				}
				// 0 acts as a sentinel: the painting, hit-test and editing-panel code treat it as
				// the cell height minus one, which gives square buttons.
				return 0;
			}
			set
			{
				if (buttonWidth != null && value == (int)buttonWidth)
				{
					return;
				}
				buttonWidth = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateCell(this);
				}
			}
		}

		public string FormatString
		{
			get
			{
				if (formatString != null)
				{
					return formatString;
				}
				else if (OwningColumn is DataGridViewCustomTextColumn)
				{
					return ((DataGridViewCustomTextColumn)OwningColumn).FormatString;
				}
				return null;
			}
			set
			{
				if (value == formatString)
				{
					return;
				}
				formatString = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateCell(this);
				}
			}
		}

		#endregion

		#region Event

		public event DataGridViewCellEventHandler DropDownButtonClicked;

		public event DataGridViewCellEventHandler ImageButtonClicked;

		public event DataGridViewCellEventHandler TextButtonClicked;

		public event EventHandler<DataGridViewCellContentPaintingEventArgs> CellContentPainting;

		public event EventHandler<DataGridViewCellIndividualAttributeEventArgs> CellIndividualAttribute;

		#endregion

		#region Enum

		private enum HitTestResult
		{
			None,
			Text,
			DropDownButton,
			ImageButton,
			TextButton
		}
		#endregion

		#region base

		public override object Clone()
		{
			// Only the override fields are copied here; press and hover state start fresh in the
			// clone, and unset values come from whatever column owns it.
			var cell = base.Clone() as DataGridViewCustomTextCell;
			// A null result from the base is passed through as null.
			if (cell == null)
			{
				return null;
			}

			cell.showDropDownButton = showDropDownButton;
			cell.showTextButton = showTextButton;
			cell.buttonText = buttonText;
			cell.buttonWidth = buttonWidth;
			cell.formatString = formatString;

			return cell;
		}

		public override Rectangle PositionEditingPanel(Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
		{
			var bounds = cellBounds;
			// Example: for a 22-pixel-high cell with ButtonWidth 0 and both buttons shown, the
			// editor loses 2 × 21 = 42 pixels of width.
			var buttonWidth = ButtonWidth;
			if (buttonWidth == 0)
			{
				buttonWidth = cellBounds.Height - 1;
			}
			if (ShowDropDownButton)
			{
				bounds.Width -= buttonWidth;
			}
			if (ShowTextButton)
			{
				bounds.Width -= buttonWidth;
			}
			// The reduced bounds go in as both the bounds and the clip, so the editing control
			// stops at the buttons. A ButtonWidth of 0 falls back to the row height minus one, as
			// in painting.
			return base.PositionEditingPanel(bounds, bounds, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// A non-empty FormatString replaces the grid's own formatting, e.g. "[{0}]" with value
			// 7 paints "[7]".
			if (!string.IsNullOrEmpty(FormatString))
			{
				formattedValue = string.Format(FormatString, value);
			}
			// This first pass paints everything except the border and the text, so the buttons can
			// be drawn over the background and the border can go on last.
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~(DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentForeground));

			if (paintParts.HasFlag(DataGridViewPaintParts.ContentForeground))
			{
				var contentBounds = cellBounds;

				// Buttons appear only where IsButtonShow allows, and a CellIndividualAttribute
				// handler can hide them by setting both Handled and ReadOnly; HitTest applies the
				// same test, so hidden buttons are not clickable.
				var isButtonShow = IsButtonShow(ColumnIndex, rowIndex);
				var attributeArgs = new DataGridViewCellIndividualAttributeEventArgs(ReadOnly);
				CellIndividualAttribute?.Invoke(this, attributeArgs);
				if (isButtonShow && (!attributeArgs.Handled || !attributeArgs.ReadOnly))
				{
					var buttonWidth = ButtonWidth;
					var buttonSize = cellBounds.Height - 1;
					if (buttonWidth == 0)
					{
						buttonWidth = buttonSize;
					}

					var buttonAreaSize = 0;
					if (ShowTextButton)
					{
						buttonAreaSize++;

						// The text button sits flush right: for Right 200 and height 21, both the
						// size and the width are 20, so it covers x 179 to 198.
						var buttonLeft = cellBounds.Right - buttonWidth - 1;
						var buttonBounds = new Rectangle(buttonLeft, cellBounds.Top, buttonWidth, buttonSize);
						var buttonForeColor = cellStyle.SelectionBackColor;
						var buttonState = textButtonState;

						ControlPaint.DrawButton(graphics, buttonBounds, ButtonText, buttonForeColor, buttonState);
					}

					if (ShowDropDownButton)
					{
						buttonAreaSize++;

						// buttonAreaSize counts the buttons placed so far, so the drop-down moves
						// one width further left when the text button is shown (left 159 in the
						// example above) and sits flush right otherwise.
						var buttonLeft = cellBounds.Right - buttonAreaSize * buttonWidth - 1;
						var buttonBounds = new Rectangle(buttonLeft, cellBounds.Top, buttonWidth, buttonSize);

						ControlPaint.DrawComboButton(graphics, buttonBounds, dropDownButtonState);
					}

					// The text keeps the width left over, e.g. a 120-wide cell with two 20-pixel
					// buttons leaves 80.
					var contentWidth = cellBounds.Width - buttonAreaSize * buttonWidth;
					contentBounds = new Rectangle(cellBounds.Left, cellBounds.Top, contentWidth, cellBounds.Height);
				}

				// A handler can take over content painting; setting Handled skips the default text
				// drawing, and contentBounds already excludes the buttons.
				var e = new DataGridViewCellContentPaintingEventArgs(graphics, ColumnIndex, rowIndex, contentBounds, cellStyle, cellState, value, formattedValue, errorText);
				OnCellContentPainting(e);
				if (e.Handled == false)
				{
					base.Paint(graphics, clipBounds, contentBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.ContentForeground);
				}
			}

			if (paintParts.HasFlag(DataGridViewPaintParts.Border))
			{
				// The border is drawn last so that it stays on top of the buttons.
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Border);
			}
		}

		protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Only left presses start a button press; other mouse buttons leave all state
			// unchanged.
			if (e.Button != MouseButtons.Left)
			{
				return;
			}

			var p = e.Location;
			// Presses on the text area or outside the cell return early, so no press state is
			// recorded and nothing is repainted.
			switch (HitTest(e.ColumnIndex, e.RowIndex, p))
			{
				case HitTestResult.Text:
					return;
				case HitTestResult.DropDownButton:
					mouseDowning = true;
					dropDownButtonState = ButtonState.Pressed;
					break;
				case HitTestResult.ImageButton:
					mouseDowning = true;
					imageButtonState = ButtonState.Pressed;
					break;
				case HitTestResult.TextButton:
					mouseDowning = true;
					textButtonState = ButtonState.Pressed;
					break;
				case HitTestResult.None:
					return;
				default:
					return;
			}

			DataGridView.InvalidateCell(this);
		}

		protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
		{
			// While a button press is in progress, the base click handling is skipped, so the
			// grid's normal cell click handling does not run for button presses.
			if (mouseDowning)
			{
				return;
			}
			base.OnMouseClick(e);
		}

		protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
		{
			base.OnMouseUp(e);

			// A release with another mouse button, or without a recorded press on a button, does
			// nothing beyond the base handling.
			if (e.Button != MouseButtons.Left || mouseDowning == false)
			{
				return;
			}
			// All states are reset first; the release point then decides which button turns hot
			// and which Clicked event fires.
			mouseDowning = false;
			dropDownButtonState = ButtonState.Normal;
			imageButtonState = ButtonState.Normal;
			textButtonState = ButtonState.Normal;

			var p = e.Location;
			switch (HitTest(e.ColumnIndex, e.RowIndex, p))
			{
				case HitTestResult.Text:
					return;
				case HitTestResult.DropDownButton:
					dropDownButtonState = ButtonState.Hot;
					break;
				case HitTestResult.ImageButton:
					imageButtonState = ButtonState.Hot;
					break;
				case HitTestResult.TextButton:
					textButtonState = ButtonState.Hot;
					break;
				case HitTestResult.None:
					return;
				default:
					return;
			}

			DataGridView.InvalidateCell(this);
			// At most one state can be Hot here, so at most one event is raised, after the repaint
			// is queued.
			if (dropDownButtonState == ButtonState.Hot)
			{
				var eventArgs = new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex);
				OnDropDownButtonClicked(eventArgs);
			}
			else if (imageButtonState == ButtonState.Hot)
			{
				var eventArgs = new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex);
				OnImageButtonClicked(eventArgs);
			}
			else if (textButtonState == ButtonState.Hot)
			{
				var eventArgs = new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex);
				OnTextButtonClicked(eventArgs);
			}
		}

		protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
		{
			base.OnMouseMove(e);

			// The old states are kept so the cell is invalidated only when the hover or press look
			// actually changes, not on every mouse move.
			var oldDropDownButtonState = dropDownButtonState;
			var oldImageButtonState = imageButtonState;
			var oldTextButtonState = textButtonState;

			dropDownButtonState = ButtonState.Normal;
			imageButtonState = ButtonState.Normal;
			textButtonState = ButtonState.Normal;

			var p = e.Location;
			switch (HitTest(e.ColumnIndex, e.RowIndex, p))
			{
				case HitTestResult.Text:
					break;
				case HitTestResult.DropDownButton:
					// Dragging back onto a button during a press shows it pressed again; without a
					// press the button shows hot.
					dropDownButtonState = mouseDowning ? ButtonState.Pressed : ButtonState.Hot;
					break;
				case HitTestResult.ImageButton:
					imageButtonState = mouseDowning ? ButtonState.Pressed : ButtonState.Hot;
					break;
				case HitTestResult.TextButton:
					textButtonState = mouseDowning ? ButtonState.Pressed : ButtonState.Hot;
					break;
				case HitTestResult.None:
					break;
				default:
					break;
			}

			if (dropDownButtonState != oldDropDownButtonState)
			{
				DataGridView.InvalidateCell(this);
			}
			else if (imageButtonState != oldImageButtonState)
			{
				DataGridView.InvalidateCell(this);
			}
			else if (textButtonState != oldTextButtonState)
			{
				DataGridView.InvalidateCell(this);
			}
		}

		protected override void OnMouseLeave(int rowIndex)
		{
			base.OnMouseLeave(rowIndex);

			// Leaving the cell cancels any press, so a later release raises no click.
			mouseDowning = false;
			dropDownButtonState = ButtonState.Normal;
			imageButtonState = ButtonState.Normal;
			textButtonState = ButtonState.Normal;
			DataGridView.InvalidateCell(this);
		}
		#endregion

		protected virtual void OnDropDownButtonClicked(DataGridViewCellEventArgs e)
		{
			// Cell subscribers are notified first, then the owning column, so handlers at either
			// level see every click.
			DropDownButtonClicked?.Invoke(this, e);

			if (OwningColumn is DataGridViewCustomTextColumn)
			{
				((DataGridViewCustomTextColumn)OwningColumn).OnDropDownButtonClicked(e);
			}
		}

		protected virtual void OnImageButtonClicked(DataGridViewCellEventArgs e)
		{
			ImageButtonClicked?.Invoke(this, e);
			if (OwningColumn is DataGridViewCustomTextColumn)
			{
				((DataGridViewCustomTextColumn)OwningColumn).OnImageButtonClicked(e);
			}
		}

		protected virtual void OnTextButtonClicked(DataGridViewCellEventArgs e)
		{
			TextButtonClicked?.Invoke(this, e);
			if (OwningColumn is DataGridViewCustomTextColumn)
			{
				((DataGridViewCustomTextColumn)OwningColumn).OnTextButtonClicked(e);
			}
		}

		protected virtual void OnCellContentPainting(DataGridViewCellContentPaintingEventArgs e)
		{
			CellContentPainting?.Invoke(this, e);
		}

		private bool IsButtonShow(int columnIndex, int rowIndex)
		{
			// In FullRowSelect, every cell of a selected row shows its buttons; in CellSelect,
			// only the current cell does; the header modes accept either test.
			switch (DataGridView.SelectionMode)
			{
				case DataGridViewSelectionMode.CellSelect:
					return DataGridView.CurrentCellAddress.X == columnIndex && DataGridView.CurrentCellAddress.Y == rowIndex;
				case DataGridViewSelectionMode.FullRowSelect:
					return DataGridView.Rows.GetRowState(rowIndex).HasFlag(DataGridViewElementStates.Selected);
				case DataGridViewSelectionMode.FullColumnSelect:
					return DataGridView.Columns[columnIndex].Selected;
				case DataGridViewSelectionMode.RowHeaderSelect:
					return DataGridView.Rows.GetRowState(rowIndex).HasFlag(DataGridViewElementStates.Selected) || DataGridView.CurrentCellAddress.X == columnIndex && DataGridView.CurrentCellAddress.Y == rowIndex;
				case DataGridViewSelectionMode.ColumnHeaderSelect:
					return DataGridView.Columns[columnIndex].Selected || DataGridView.CurrentCellAddress.X == columnIndex && DataGridView.CurrentCellAddress.Y == rowIndex;
				default:
					return false;
			}
		}

		private HitTestResult HitTest(int columnIndex, int rowIndex, Point p)
		{
			// The point is compared against the cell's displayed size placed at the origin, that
			// is, in coordinates relative to the cell.
			var cellDisplayRect = DataGridView.GetCellDisplayRectangle(columnIndex, rowIndex, true);
			var bounds = new Rectangle(Point.Empty, cellDisplayRect.Size);

			if (!bounds.Contains(p))
			{
				return HitTestResult.None;
			}
			if (!IsButtonShow(columnIndex, rowIndex))
			{
				return HitTestResult.Text;
			}

			var attributeArgs = new DataGridViewCellIndividualAttributeEventArgs(ReadOnly);
			CellIndividualAttribute?.Invoke(this, attributeArgs);
			if (attributeArgs.Handled && attributeArgs.ReadOnly)
			{
				return HitTestResult.Text;
			}

			var buttonWidth = ButtonWidth;
			// The layout mirrors Paint so that the clickable rectangles match the drawn ones; the
			// text button is tested first because it is the rightmost.
			var buttonSize = bounds.Height - 1;
			if (buttonWidth == 0)
			{
				buttonWidth = buttonSize;
			}

			var buttonAreaSize = 0;
			if (ShowTextButton)
			{
				buttonAreaSize++;

				var buttonLeft = bounds.Right - buttonWidth - 1;
				var buttonBounds = new Rectangle(buttonLeft, bounds.Top, buttonWidth, buttonSize);

				if (buttonBounds.Contains(p))
				{
					return HitTestResult.TextButton;
				}
			}
			if (ShowDropDownButton)
			{
				if (ReadOnly)
				{
					return HitTestResult.DropDownButton;
				}

				buttonAreaSize++;

				var buttonLeft = bounds.Right - buttonAreaSize * buttonWidth - 1;
				var buttonBounds = new Rectangle(buttonLeft, bounds.Top, buttonWidth, buttonSize);

				if (buttonBounds.Contains(p))
				{
					return HitTestResult.DropDownButton;
				}
			}

			// Points inside the cell but outside every shown button count as text.
			return HitTestResult.Text;
		}
	}
}
