/*
 * Static drawing and layout helpers for owner-drawn controls such as combo boxes, buttons, text
 * items and pop-up lists. The combo-box and button helpers draw through the visual-style renderers
 * when ComboBoxRenderer.IsSupported is true, and otherwise fall back to the classic
 * System.Windows.Forms.ControlPaint. They map the caller's ButtonState value to ComboBoxState,
 * PushButtonState or the WinForms ButtonState. DrawComboBox uses GetComboBoxButtonBounds to place
 * the button and returns the text area that is left for the caller to fill. GetDropDownBounds and
 * GetDropUpBounds place a pop-up beside a cell and keep it inside the screen's working area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DotCAD.Math;

namespace SelveFen.UI.Forms
{
	public class ControlPaint : Form
	{
		/// <summary>
		/// Creates and disposes its own brush on each call, so callers pass only a colour.
		/// </summary>
		public static void FillRectangle(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, System.Drawing.Color color)
		{
			System.Drawing.SolidBrush solidBrushColor = new System.Drawing.SolidBrush(color);
			graphics.FillRectangle(solidBrushColor, bounds);
			solidBrushColor.Dispose();
		}
		public static void DrawRectangle(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, System.Drawing.Color color)
		{
			System.Drawing.Pen penColor = new System.Drawing.Pen(color);
			graphics.DrawRectangle(penColor, bounds);
			penColor.Dispose();
		}
		/// <summary>
		/// GDI+ DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the
		/// outline inside bounds; for example, bounds of 10x10 draw exactly 10x10 pixels.
		/// </summary>
		public static void DrawRectangleInner(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, System.Drawing.Color color)
		{
			System.Drawing.Pen penColor = new System.Drawing.Pen(color);
			--bounds.Width;
			--bounds.Height;
			graphics.DrawRectangle(penColor, bounds);
			penColor.Dispose();
		}
		/// <summary>
		/// Draws four shrinking horizontal lines from y+3 to y+6, spanning x+1..x+9 down to
		/// x+4..x+6, and then a short vertical line at x+5, making a downward-pointing arrow.
		/// </summary>
		public static void DrawDropDownIcon(System.Drawing.Graphics graphics, System.Drawing.Color color, int x, int y)
		{
			System.Drawing.Pen penColor = new System.Drawing.Pen(color);
			int num = y + 3;
			graphics.DrawLine(penColor, x + 1, num, x + 9, num);
			int num2 = y + 4;
			graphics.DrawLine(penColor, x + 2, num2, x + 8, num2);
			int num3 = y + 5;
			graphics.DrawLine(penColor, x + 3, num3, x + 7, num3);
			graphics.DrawLine(penColor, x + 4, y + 6, x + 6, y + 6);
			int num4 = x + 5;
			graphics.DrawLine(penColor, num4, y + 7, num4, y + 6);
			penColor.Dispose();
		}
		/// <summary>
		/// Sizes are multiples of the smaller axis of Application.DefaultAutoScaleFactor. The box
		/// side is ten times that factor minus 2, drawn from x+1,y+1 and filled one pixel inside
		/// the outline. The two bars run from 3 to 7 times the factor and cross at 5 times the
		/// factor.
		/// </summary>
		public static void DrawPlusBoxIcon(System.Drawing.Graphics graphics, System.Drawing.Color color, System.Drawing.Color boxColor, int x, int y)
		{
			System.Drawing.Pen penColor = new System.Drawing.Pen(color);
			System.Drawing.SolidBrush solidBrushColor = new System.Drawing.SolidBrush(boxColor);
			float defaultDotsPerInch = System.Math.Min(Application.DefaultAutoScaleFactor.Width, Application.DefaultAutoScaleFactor.Height);
			int width = (int)Calc.Round(defaultDotsPerInch * 10d, 0) - 2;
			int height = (int)Calc.Round(defaultDotsPerInch * 10d, 0) - 2;
			graphics.DrawRectangle(penColor, x + 1, y + 1, width, height);
			graphics.FillRectangle(solidBrushColor, x + 2, y + 2, width - 1, height - 1);
			int num = (int)Calc.Round(defaultDotsPerInch * 3d, 0);
			int num2 = (int)Calc.Round(defaultDotsPerInch * 5d, 0);
			int point = (int)Calc.Round(defaultDotsPerInch * 7d, 0);
			int num4 = (int)Calc.Round(defaultDotsPerInch * 3d, 0);
			int num3 = (int)Calc.Round(defaultDotsPerInch * 5d, 0);
			int point2 = (int)Calc.Round(defaultDotsPerInch * 7d, 0);
			graphics.DrawLine(penColor, num + x, num3 + y, point + x, num3 + y);
			graphics.DrawLine(penColor, num2 + x, num4 + y, num2 + x, point2 + y);
			solidBrushColor.Dispose();
			penColor.Dispose();
		}
		/// <summary>
		/// Same box as DrawPlusBoxIcon but with only the horizontal bar at 5 times the factor.
		/// </summary>
		public static void DrawMinusBoxIcon(System.Drawing.Graphics graphics, System.Drawing.Color color, System.Drawing.Color boxColor, int x, int y)
		{
			System.Drawing.Pen penColor = new System.Drawing.Pen(color);
			System.Drawing.SolidBrush solidBrushColor = new System.Drawing.SolidBrush(boxColor);
			float defaultDotsPerInch = System.Math.Min(Application.DefaultAutoScaleFactor.Width, Application.DefaultAutoScaleFactor.Height);
			int width = (int)Calc.Round(defaultDotsPerInch * 10.0, 0) - 2;
			int height = (int)Calc.Round(defaultDotsPerInch * 10.0, 0) - 2;
			graphics.DrawRectangle(penColor, x + 1, y + 1, width, height);
			graphics.FillRectangle(solidBrushColor, x + 2, y + 2, width - 1, height - 1);
			int num = (int)Calc.Round(defaultDotsPerInch * 3d, 0);
			double d = defaultDotsPerInch * 5.0;
			int point = (int)Calc.Round(defaultDotsPerInch * 7.0, 0);
			int num3 = (int)Calc.Round(d, 0);
			graphics.DrawLine(penColor, num + x, num3 + y, point + x, num3 + y);
			solidBrushColor.Dispose();
			penColor.Dispose();
		}
		/// <summary>
		/// The overloads that take backColor fill the whole bounds first, then draw the text
		/// through the foreground-only overloads.
		/// </summary>
		public static void DrawTextItem(System.Drawing.Graphics graphics, string text, System.Drawing.Font font, System.Drawing.Rectangle bounds, System.Drawing.Color foreColor, System.Drawing.Color backColor, System.Drawing.StringAlignment alignment)
		{
			FillRectangle(graphics, bounds, backColor);
			DrawTextItem(graphics, text, font, bounds, foreColor, alignment);
		}
		public static void DrawTextItem(System.Drawing.Graphics graphics, string text, System.Drawing.Font font, System.Drawing.Rectangle bounds, System.Drawing.Color foreColor, System.Drawing.Color backColor)
		{
			FillRectangle(graphics, bounds, backColor);
			DrawTextItem(graphics, text, font, bounds, foreColor);
		}
		public static void DrawTextItem(System.Drawing.Graphics graphics, string text, System.Drawing.Font font, System.Drawing.Rectangle bounds, System.Drawing.Color foreColor, System.Drawing.StringAlignment alignment)
		{
			// Moves the text band to the vertical middle. For example, a height of 20 and a font
			// height of 13 give (20+1-13)/2 = 4, so Y moves down 4 and the height becomes 13. A
			// font taller than bounds gives a negative offset and moves the band up.
			int num = 1 - font.Height;
			int num2 = (bounds.Height + num) / 2;
			bounds.Y += num2;
			bounds.Height = font.Height;
			// Draws a single line with an ellipsis when it is cut and no '&' mnemonic processing,
			// and keeps the caller's clip and translation. Near alignment leaves the default left
			// alignment.
			TextFormatFlags textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;
			TextFormatFlags flags = textFormatFlags;
			if (alignment == System.Drawing.StringAlignment.Center)
			{
				flags = textFormatFlags | TextFormatFlags.HorizontalCenter;
			}
			else if (alignment == System.Drawing.StringAlignment.Far)
			{
				flags = textFormatFlags | TextFormatFlags.Right;
			}
			TextRenderer.DrawText(graphics, text, font, bounds, foreColor, flags);
		}
		public static void DrawTextItem(System.Drawing.Graphics graphics, string text, System.Drawing.Font font, System.Drawing.Rectangle bounds, System.Drawing.Color foreColor)
		{
			DrawTextItem(graphics, text, font, bounds, foreColor, System.Drawing.StringAlignment.Near);
		}
		public static System.Drawing.Size MeasureTextItem(string text, System.Drawing.Font font)
		{
			// Both proposed dimensions are int.MaxValue, so the measured size is not limited by
			// any width.
			System.Drawing.Size proposedSize = new System.Drawing.Size(2147483647, 2147483647);
			return TextRenderer.MeasureText(text, font, proposedSize, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
		}
		public static void DrawComboButton(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, ButtonState state)
		{
			if (ComboBoxRenderer.IsSupported)
			{
				ComboBoxState state2;
				switch (state)
				{
					case ButtonState.Normal:
						state2 = ComboBoxState.Normal;
						break;
					case ButtonState.Hot:
						state2 = ComboBoxState.Hot;
						break;
					case ButtonState.Pressed:
						state2 = ComboBoxState.Pressed;
						break;
					default:
						// Any state other than the three listed maps to Normal unless it is
						// Disabled; the classic path below has no Hot case, so Hot draws as Normal
						// there.
						state2 = ((state != ButtonState.Disabled) ? ComboBoxState.Normal : ComboBoxState.Disabled);
						break;
				}
				ComboBoxRenderer.DrawDropDownButton(graphics, bounds, state2);
			}
			else
			{
				System.Windows.Forms.ButtonState buttonState;
				switch (state)
				{
					case ButtonState.Pressed:
						buttonState = System.Windows.Forms.ButtonState.Pushed;
						break;
					case ButtonState.Disabled:
						buttonState = System.Windows.Forms.ButtonState.Inactive;
						break;
					default:
						buttonState = System.Windows.Forms.ButtonState.Normal;
						break;
				}
				System.Windows.Forms.ControlPaint.DrawComboButton(graphics, bounds, buttonState);
			}
		}
		/// <summary>
		/// Fills the bounds with backColor before drawing, then draws the button with the default
		/// system font, with no focus cue.
		/// </summary>
		public static void DrawButton(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, string text, System.Drawing.Color backColor, ButtonState state)
		{
			PushButtonState pushState;
			switch (state)
			{
				case ButtonState.Normal:
					pushState = PushButtonState.Normal;
					break;
				case ButtonState.Hot:
					pushState = PushButtonState.Hot;
					break;
				case ButtonState.Pressed:
					pushState = PushButtonState.Pressed;
					break;
				default:
					pushState = ((state != ButtonState.Disabled) ? PushButtonState.Normal : PushButtonState.Disabled);
					break;
			}
			FillRectangle(graphics, bounds, backColor);
			ButtonRenderer.DrawButton(graphics, bounds, text, System.Drawing.SystemFonts.DefaultFont, false, pushState);
		}
		public static System.Drawing.Rectangle GetDropDownBounds(System.Drawing.Rectangle cellBounds, System.Drawing.Size dropDownSize)
		{
			return GetDropDownBounds(cellBounds, dropDownSize, alignRight: false);
		}
		public static System.Drawing.Rectangle GetDropDownBounds(System.Drawing.Rectangle cellBounds, System.Drawing.Size dropDownSize, bool alignRight)
		{
			System.Drawing.Rectangle result = default(System.Drawing.Rectangle);
			// Right-aligns under the cell when asked or when the pop-up is narrower than the cell,
			// and otherwise starts at the cell's left. For example, a cell at (100,50) sized
			// 200x20 and a 150x100 pop-up give X = 300-150 = 150 and Y = 70.
			result.X = ((alignRight || dropDownSize.Width < cellBounds.Width) ? (cellBounds.Right - dropDownSize.Width) : cellBounds.Left);
			result.Y = cellBounds.Bottom;
			result.Width = dropDownSize.Width;
			result.Height = dropDownSize.Height;
			System.Drawing.Rectangle workingArea = Screen.GetWorkingArea(cellBounds);
			// If the pop-up would pass the working area's bottom, it flips above the cell; in the
			// example that is Y = 50-100 = -50. If that now passes the top, the next check pins it
			// to the top.
			if (workingArea.Bottom < result.Bottom)
			{
				result.Y = cellBounds.Top - result.Height;
			}
			if (workingArea.Top > result.Top)
			{
				result.Y = workingArea.Y;
			}
			// The right-edge shift runs before the left-edge check, so a pop-up wider than the
			// working area ends up aligned to its left edge.
			if (workingArea.Right < result.Right)
			{
				result.X = workingArea.Right - result.Width;
			}
			if (workingArea.Left > result.Left)
			{
				result.X = workingArea.X;
			}
			return result;
		}
		/// <summary>
		/// Mirror of GetDropDownBounds: the pop-up opens above the cell, flips below it if that
		/// passes the top, and is pinned to the top if it then passes the bottom. There is no
		/// alignRight option.
		/// </summary>
		public static System.Drawing.Rectangle GetDropUpBounds(System.Drawing.Rectangle cellBounds, System.Drawing.Size dropDownSize)
		{
			System.Drawing.Rectangle result = default(System.Drawing.Rectangle);
			result.X = ((dropDownSize.Width < cellBounds.Width) ? (cellBounds.Right - dropDownSize.Width) : cellBounds.Left);
			result.Y = cellBounds.Top - dropDownSize.Height;
			result.Width = dropDownSize.Width;
			result.Height = dropDownSize.Height;
			System.Drawing.Rectangle workingArea = Screen.GetWorkingArea(cellBounds);
			if (workingArea.Top > result.Top)
			{
				result.Y = cellBounds.Bottom;
			}
			if (workingArea.Bottom < result.Bottom)
			{
				result.Y = workingArea.Y;
			}
			if (workingArea.Right < result.Right)
			{
				result.X = workingArea.Right - result.Width;
			}
			if (workingArea.Left > result.Left)
			{
				result.X = workingArea.X;
			}
			return result;
		}
		/// <summary>
		/// Draws the button and the field frame, and returns the text area: bounds inset by
		/// Border3DSize on each side and narrowed by the button width. For example, a 120x20 box
		/// with a 2x2 border and a 17-pixel button returns (2,2,99,16).
		/// </summary>
		public static System.Drawing.Rectangle DrawComboBox(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, ButtonState state)
		{
			System.Drawing.Rectangle comboBoxButtonBounds = GetComboBoxButtonBounds(bounds);
			System.Drawing.Rectangle result = default(System.Drawing.Rectangle);
			result.X = SystemInformation.Border3DSize.Width + bounds.Left;
			result.Y = SystemInformation.Border3DSize.Height + bounds.Top;
			int num = SystemInformation.Border3DSize.Width * 2;
			int width = bounds.Width - num;
			result.Width = width - comboBoxButtonBounds.Width;
			int num2 = SystemInformation.Border3DSize.Height * 2;
			result.Height = bounds.Height - num2;
			if (ComboBoxRenderer.IsSupported)
			{
				ComboBoxState state2;
				switch (state)
				{
					case ButtonState.Normal:
						state2 = ComboBoxState.Normal;
						break;
					case ButtonState.Hot:
						state2 = ComboBoxState.Hot;
						break;
					case ButtonState.Pressed:
						state2 = ComboBoxState.Pressed;
						break;
					default:
						state2 = ((state != ButtonState.Disabled) ? ComboBoxState.Normal : ComboBoxState.Disabled);
						break;
				}
				ComboBoxRenderer.DrawDropDownButton(graphics, comboBoxButtonBounds, state2);
				// Excluding the button keeps the frame drawn next from painting over it. The
				// exclusion stays on the Graphics after the method returns.
				graphics.ExcludeClip(comboBoxButtonBounds);
				ComboBoxRenderer.DrawTextBox(graphics, bounds, state2);
			}
			else
			{
				System.Windows.Forms.ButtonState buttonState;
				switch (state)
				{
					case ButtonState.Pressed:
						// The classic pressed button is drawn flat as well as pushed here, unlike
						// in DrawComboButton.
						buttonState = System.Windows.Forms.ButtonState.Flat | System.Windows.Forms.ButtonState.Pushed;
						break;
					case ButtonState.Disabled:
						buttonState = System.Windows.Forms.ButtonState.Inactive;
						break;
					default:
						buttonState = System.Windows.Forms.ButtonState.Normal;
						break;
				}
				System.Windows.Forms.ControlPaint.DrawComboButton(graphics, comboBoxButtonBounds, buttonState);
				graphics.ExcludeClip(comboBoxButtonBounds);
				System.Windows.Forms.ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.Sunken);
			}
			return result;
		}
		/// <summary>
		/// The button is one vertical-scroll-bar width wide and hugs the right edge inside the
		/// border. It uses BorderSize with visual styles and Border3DSize without them. For
		/// example, bounds (0,0,120,20) with a 17-pixel width and a 1x1 border give (102,1,17,18).
		/// </summary>
		public static System.Drawing.Rectangle GetComboBoxButtonBounds(System.Drawing.Rectangle bounds)
		{
			System.Drawing.Rectangle result = default(System.Drawing.Rectangle);
			if (ComboBoxRenderer.IsSupported)
			{
				int right = bounds.Right;
				System.Drawing.Size borderSize = SystemInformation.BorderSize;
				int verticalScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
				int num = right - verticalScrollBarWidth;
				result.X = num - borderSize.Width;
				result.Y = SystemInformation.BorderSize.Height + bounds.Top;
				result.Width = SystemInformation.VerticalScrollBarWidth;
				int num2 = SystemInformation.BorderSize.Height * 2;
				result.Height = bounds.Height - num2;
			}
			else
			{
				int right2 = bounds.Right;
				System.Drawing.Size border3DSize = SystemInformation.Border3DSize;
				int verticalScrollBarWidth2 = SystemInformation.VerticalScrollBarWidth;
				int num3 = right2 - verticalScrollBarWidth2;
				result.X = num3 - border3DSize.Width;
				result.Y = SystemInformation.Border3DSize.Height + bounds.Top;
				result.Width = SystemInformation.VerticalScrollBarWidth;
				int num4 = SystemInformation.Border3DSize.Height * 2;
				result.Height = bounds.Height - num4;
			}
			return result;
		}
	}
}
