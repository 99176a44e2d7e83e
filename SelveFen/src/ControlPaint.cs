namespace SelveFen
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    public class ControlPaint : Form
    {
        /// <summary>
        /// Fills a Rectangle on an image.
        /// </summary>
        public static void FillRectangle(Graphics graphics, Rectangle bounds, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, bounds);
            }
        }

        /// <summary>
        /// Draws a Rectangle on an image.
        /// </summary>
        public static void DrawRectangle(Graphics graphics, Rectangle bounds, Color color)
        {
            using (Pen pen = new Pen(color))
            {
                graphics.DrawRectangle(pen, bounds);
            }
        }

        /// <summary>
        /// Draws a Rectangle on an image.
        /// </summary>
        public static void DrawRectangleInner(Graphics graphics, Rectangle bounds, Color color)
        {
            using (Pen pen = new Pen(color))
            {
                // Pen strokes extend one pixel right and below the rectangle, so shrinking by one
                // keeps the outline inside the original bounds; a 10x10 bounds gives an outline
                // covering exactly 10x10 pixels.
                bounds.Width--;
                bounds.Height--;
                graphics.DrawRectangle(pen, bounds);
            }
        }

        /// <summary>
        /// Draws a drop-down arrow icon on an image.
        /// </summary>
        public static void DrawDropDownIcon(Graphics graphics, Color color, int x, int y)
        {
            using (Pen pen = new Pen(color))
            {
                // Each row is one pixel shorter at both ends than the row above, forming a
                // downward triangle nine pixels wide whose tip sits five pixels in from x.
                graphics.DrawLine(pen, x + 1, y + 3, x + 9, y + 3);
                graphics.DrawLine(pen, x + 2, y + 4, x + 8, y + 4);
                graphics.DrawLine(pen, x + 3, y + 5, x + 7, y + 5);
                graphics.DrawLine(pen, x + 4, y + 6, x + 6, y + 6);
                // Closes the tip with a single point; a zero-length line may draw nothing, so the
                // start point is taken one pixel further down.
                graphics.DrawLine(pen, x + 5, y + 7, x + 5, y + 6);
            }
        }

        /// <summary>
        /// Draws a plus box icon on an image.
        /// </summary>
        public static void DrawPlusBoxIcon(Graphics graphics, Color color, Color boxColor, int x, int y)
        {
            using (Pen pen = new Pen(color))
            using (SolidBrush brush = new SolidBrush(boxColor))
            {
                // The outline covers x to x+10, so the fill starts one pixel in and stays inside
                // the border.
                graphics.DrawRectangle(pen, x, y, 10, 10);
                graphics.FillRectangle(brush, x + 1, y + 1, 9, 9);
                // Horizontal bar through the centre at x+5, y+5; the vertical bar below crosses it
                // there to form the plus.
                graphics.DrawLine(pen, x + 3, y + 5, x + 7, y + 5);
                graphics.DrawLine(pen, x + 5, y + 3, x + 5, y + 7);
            }
        }

        /// <summary>
        /// Draws a minus box icon on an image.
        /// </summary>
        public static void DrawMinusBoxIcon(Graphics graphics, Color color, Color boxColor, int x, int y)
        {
            using (Pen pen = new Pen(color))
            using (SolidBrush brush = new SolidBrush(boxColor))
            {
                graphics.DrawRectangle(pen, x, y, 10, 10);
                graphics.FillRectangle(brush, x + 1, y + 1, 9, 9);
                // Same box as the plus icon but with only the horizontal bar.
                graphics.DrawLine(pen, x + 3, y + 5, x + 7, y + 5);
            }
        }
        
        /// <summary>
        /// Draws an string onto an image within certain dimensions.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            // The background must be filled first so the text is drawn on top of it.
            FillRectangle(graphics, bounds, backColor);
            DrawTextItem(graphics, text, font, bounds, foreColor);
        }
        
        /// <summary>
        /// Draws an string onto an image within certain dimensions.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font, Rectangle bounds, Color foreColor)
        {
            // Centres a strip one font height tall inside the bounds; for example, bounds height
            // 20 and font height 13 give offset -12 and v 4, so the strip covers rows 4 to 16.
            int offset = 1 - font.Height;
            int v = (bounds.Height + offset) / 2;
            bounds.Y += v;
            bounds.Height = font.Height;
            // The clipping and translate flags make the text honour the clip and origin already
            // set on the Graphics, such as the clip applied before the combo box's DrawItem event.
            TextRenderer.DrawText(graphics,
                text,
                font,
                bounds,
                foreColor,
                TextFormatFlags.EndEllipsis |
                TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform);
        }
        
        /// <summary>
        /// Measures the width and height, in pixels, of the specified string when drawn with the specified font.
        /// </summary>
        /// <returns>The System.Drawing.Size structure that represents the size, in pixels, of the text</returns>
        public static Size MeasureTextItem(string text, Font font)
        {
            // An unlimited proposed size measures the full single-line width, so the ellipsis
            // never shortens the measured text.
            Size proposedSize = new Size(int.MaxValue, int.MaxValue);
            return TextRenderer.MeasureText(text, font, proposedSize, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Draws the drop-down button of a ComboBox given a graphics object, and the rectangular bounds of the button.
        /// </summary>
        public static void DrawComboButton(Graphics graphics, Rectangle bounds, ButtonState state)
        {
            // Visual styles may be off or unavailable; in that case this falls back to the classic
            // 3D combo button.
            if (ComboBoxRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.ComboBoxState cbState = ComboBoxState.Normal;
                switch (state)
                {
                    case ButtonState.Normal:
                        cbState = ComboBoxState.Normal;
                        break;
                    case ButtonState.Hot:
                        cbState = ComboBoxState.Hot;
                        break;
                    case ButtonState.Pressed:
                        cbState = ComboBoxState.Pressed;
                        break;
                    case ButtonState.Disabled:
                        cbState = ComboBoxState.Disabled;
                        break;
                    default:
                        break;
                }
                ComboBoxRenderer.DrawDropDownButton(graphics, bounds, cbState);
            }
            else
            {
                System.Windows.Forms.ButtonState btnState = System.Windows.Forms.ButtonState.Normal;
                switch (state)
                {
                    case ButtonState.Normal:
                        btnState = System.Windows.Forms.ButtonState.Normal;
                        break;
                    // The classic button has no hover look, so Hot is drawn as Normal.
                    case ButtonState.Hot:
                        btnState = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Pressed:
                        btnState = System.Windows.Forms.ButtonState.Pushed;
                        break;
                    case ButtonState.Disabled:
                        btnState = System.Windows.Forms.ButtonState.Inactive;
                        break;
                    default:
                        break;
                }
                System.Windows.Forms.ControlPaint.DrawComboButton(graphics, bounds, btnState);
            }
        }

        /// <summary>
        /// Draws a push button with the given text and state onto a filled background.
        /// </summary>
        public static void DrawButton(Graphics graphics, Rectangle bounds, string text, Color backColor, ButtonState state)
        {
            PushButtonState buttonState = PushButtonState.Normal;
            switch (state)
            {
                case ButtonState.Normal:
                    buttonState = PushButtonState.Normal;
                    break;
                case ButtonState.Hot:
                    buttonState = PushButtonState.Hot;
                    break;
                case ButtonState.Pressed:
                    buttonState = PushButtonState.Pressed;
                    break;
                case ButtonState.Disabled:
                    buttonState = PushButtonState.Disabled;
                    break;
                default:
                    break;
            }
            // The background is filled first so any area the themed button leaves uncovered shows
            // the given colour rather than old pixels.
            FillRectangle(graphics, bounds, backColor);
            ButtonRenderer.DrawButton(graphics, bounds, text, SystemFonts.DefaultFont, false, buttonState);
        }

        /// <summary>
        /// Retrieves the bounding Rectangle for a drop-down control. Drop-down controls are
        /// usually provided by ComboBox, DataGridView and other controls that provide drop-down
        /// options that appear when the control is clicked (the drop-down control thus, "drops down").
        /// </summary>
        /// <returns>
        /// A Rectangle structure that represents the bounds of the drop down control.
        /// </returns>
        public static Rectangle GetDropDownBounds(Rectangle cellBounds, Size dropDownSize)
        {
            return GetDropDownBounds(cellBounds, dropDownSize, false);
        }
        /// <summary>
        /// Retrieves the bounding Rectangle for a drop-down control. Drop-down controls are
        /// usually provided by ComboBox, DataGridView and other controls that provide drop-down
        /// options that appear when the control is clicked (the drop-down control thus, "drops down").
        /// </summary>
        /// <returns>
        /// A Rectangle structure that represents the bounds of the drop down control.
        /// </returns>
        public static Rectangle GetDropDownBounds(Rectangle cellBounds, Size dropDownSize, [MarshalAs(UnmanagedType.U1)] bool alignRight)
        {
            Rectangle dropDownRect = new Rectangle();
            // Left-aligns only when not forced to the right and the list is at least as wide as
            // the cell; otherwise its right edge lines up with the cell's right edge.
            if (!alignRight && dropDownSize.Width >= cellBounds.Width)
                dropDownRect.X = cellBounds.Left;
            else
                dropDownRect.X = cellBounds.Right - dropDownSize.Width;
            dropDownRect.Y = cellBounds.Bottom;
            dropDownRect.Width = dropDownSize.Width;
            dropDownRect.Height = dropDownSize.Height;
            // The checks run in order: flip above the cell if the list runs off the bottom, then
            // pin to the top if that still overflows, then clamp horizontally. A list taller than
            // the working area ends up pinned at the top and still overflows the bottom.
            Rectangle workingArea = Screen.GetWorkingArea(cellBounds);
            if (workingArea.Bottom < dropDownRect.Bottom) 
                dropDownRect.Y = cellBounds.Top - dropDownRect.Height;
            if (workingArea.Top > dropDownRect.Top)
                dropDownRect.Y = workingArea.Y;
            // The left edge is checked last, so on a list wider than the screen the left edge wins
            // over the right.
            if (workingArea.Right < dropDownRect.Right)
                dropDownRect.X = workingArea.Right - dropDownRect.Width;
            if (workingArea.Left > dropDownRect.Left)
                dropDownRect.X = workingArea.X;
            return dropDownRect;
        }
        /// <summary>
        /// Retrieves the bounding Rectangle for a drop-up control. Drop-down controls are
        /// usually provided by ComboBox, DataGridView and other controls that provide drop-down
        /// options that appear when the control is clicked (the drop-down control thus, "drops down").
        /// </summary>
        /// <returns>
        /// A Rectangle structure that represents the bounds of the drop up control.
        /// </returns>
        public static Rectangle GetDropUpBounds(Rectangle cellBounds, Size dropDownSize)
        {
            Rectangle dropDownRect = new Rectangle();
            // Unlike GetDropDownBounds, there is no alignment option here.
            if (dropDownSize.Width < cellBounds.Width)
                dropDownRect.X = cellBounds.Right - dropDownSize.Width;
            else
                dropDownRect.X = cellBounds.Left;
            // Opens above the cell first; it moves below the cell only if that would cross the top
            // of the working area.
            dropDownRect.Y = cellBounds.Top - dropDownSize.Height;
            dropDownRect.Width = dropDownSize.Width;
            dropDownRect.Height = dropDownSize.Height;
            Rectangle workingArea = Screen.GetWorkingArea(cellBounds);
            if (workingArea.Top > dropDownRect.Top)
                dropDownRect.Y = cellBounds.Bottom;
            // If the list still does not fit below, it is pinned to the top of the working area.
            if (workingArea.Bottom < dropDownRect.Bottom) 
                dropDownRect.Y = workingArea.Y;
            if (workingArea.Right < dropDownRect.Right)
                dropDownRect.X = workingArea.Right - dropDownRect.Width;
            if (workingArea.Left > dropDownRect.Left)
                dropDownRect.X = workingArea.X;
            return dropDownRect;
        }

        /// <summary>
        /// Draws the ComboBox control and its elements if visual styles are being used in the application.
        /// </summary>
        public static Rectangle DrawComboBox(Graphics graphics, Rectangle bounds, ButtonState state)
        {
            // The returned inner rectangle leaves out the button and the 3D border on every side,
            // so the caller can draw the selected item without painting over either.
            Rectangle buttonBounds = GetComboBoxButtonBounds(bounds);

            Rectangle innerRect = new Rectangle();

            innerRect.X = SystemInformation.Border3DSize.Width + bounds.Left;
            innerRect.Y = SystemInformation.Border3DSize.Height + bounds.Top;
            // For example, bounds 120 wide, a 2-pixel 3D border and a 17-pixel button leave 120 -
            // 4 - 17 = 99 pixels for the item.
            innerRect.Width = bounds.Width - (SystemInformation.Border3DSize.Width * 2) - buttonBounds.Width;
            innerRect.Height = bounds.Height - (SystemInformation.Border3DSize.Height * 2);

            if (ComboBoxRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.ComboBoxState cbState = ComboBoxState.Normal;
                switch (state)
                {
                    case ButtonState.Normal:
                        cbState = ComboBoxState.Normal;
                        break;
                    case ButtonState.Hot:
                        cbState = ComboBoxState.Hot;
                        break;
                    case ButtonState.Pressed:
                        cbState = ComboBoxState.Pressed;
                        break;
                    case ButtonState.Disabled:
                        cbState = ComboBoxState.Disabled;
                        break;
                    default:
                        break;
                }
                ComboBoxRenderer.DrawDropDownButton(graphics, buttonBounds, cbState);
                // The clip excludes the button so the text box drawn next cannot paint over it.
                // The exclusion stays on the Graphics after this method returns.
                graphics.ExcludeClip(buttonBounds);
                ComboBoxRenderer.DrawTextBox(graphics, bounds, cbState);
            }
            else
            {
                System.Windows.Forms.ButtonState btnState = System.Windows.Forms.ButtonState.Normal;
                switch (state)
                {
                    case ButtonState.Normal:
                        btnState = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Hot:
                        btnState = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Pressed:
                        // Flat together with Pushed gives the classic button a pressed look
                        // without a raised 3D edge.
                        btnState = System.Windows.Forms.ButtonState.Flat | System.Windows.Forms.ButtonState.Pushed;
                        break;
                    case ButtonState.Disabled:
                        btnState = System.Windows.Forms.ButtonState.Inactive;
                        break;
                    default:
                        break;
                }
                System.Windows.Forms.ControlPaint.DrawComboButton(graphics, buttonBounds, btnState);
                graphics.ExcludeClip(buttonBounds);
                System.Windows.Forms.ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.Sunken);
            }
            return innerRect;
        }

        /// <summary>
        /// Given the rectangular bounds of a ComboBox, this method retrieves the bounds of its drop-down button.
        /// </summary>
        /// <returns>The bounds of the drop-down button</returns>
        public static Rectangle GetComboBoxButtonBounds(Rectangle bounds)
        {
            Rectangle foldedBounds = new Rectangle();
            if (ComboBoxRenderer.IsSupported)
            {
                // The themed button uses the thin single border width, while the classic one uses
                // the thicker 3D border, to match the frame each style draws.
                foldedBounds.X = bounds.Right - SystemInformation.VerticalScrollBarWidth - SystemInformation.BorderSize.Width;
                foldedBounds.Y = SystemInformation.BorderSize.Height + bounds.Top;
                // The button width follows the system scroll bar width, so it tracks the user's
                // metrics.
                foldedBounds.Width = SystemInformation.VerticalScrollBarWidth;
                foldedBounds.Height = bounds.Height - (SystemInformation.BorderSize.Height * 2);
            }
            else
            {
                foldedBounds.X = bounds.Right - SystemInformation.VerticalScrollBarWidth - SystemInformation.Border3DSize.Width;
                foldedBounds.Y = SystemInformation.Border3DSize.Height + bounds.Top;
                foldedBounds.Width = SystemInformation.VerticalScrollBarWidth;
                foldedBounds.Height = bounds.Height - (SystemInformation.Border3DSize.Height * 2);

            }
            return foldedBounds;
        }


        public ControlPaint()
        {
        }
    }
}
