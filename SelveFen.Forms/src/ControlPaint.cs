/*
 * Static drawing and layout helpers for owner-drawn cells and popups: solid fills and outlines,
 * small line-drawn glyphs, single-line text that is vertically centred, combo and push buttons,
 * and screen-clamped bounds for drop-down or drop-up windows. The button and combo methods use the
 * visual-style renderers when ComboBoxRenderer.IsSupported is true, and otherwise fall back to the
 * classic System.Windows.Forms.ControlPaint drawing. The plus and minus box glyphs scale with
 * FormAttribute.DefaultAutoScaleFactor, so they only change size after
 * FormAttribute.SetDefaultAutoScaleFactor has run. Each pen and brush is created for a single call
 * and disposed by its using block, and no state is kept between calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DotCAD.Math;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms
{
    /// <summary>
    /// Inside this namespace, the name ControlPaint resolves to this class, which is why the
    /// WinForms painter is always called by its full name below.
    /// </summary>
    public class ControlPaint : Form
    {
        public static void FillRectangle(Graphics graphics, Rectangle bounds, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, bounds);
            }
        }

        /// <summary>
        /// With a one-pixel pen, the outline covers Width+1 by Height+1 pixels, so it reaches one
        /// pixel past bounds on the right and bottom edges.
        /// </summary>
        public static void DrawRectangle(Graphics graphics, Rectangle bounds, Color color)
        {
            using (Pen pen = new Pen(color))
            {
                graphics.DrawRectangle(pen, bounds);
            }
        }

        public static void DrawRectangleInner(Graphics graphics, Rectangle bounds, Color color)
        {
            using (Pen pen = new Pen(color))
            {
                // bounds is a copy of the caller's struct, so shrinking it leaves the caller's
                // rectangle unchanged. The outline then ends at Right-1 and Bottom-1, inside the
                // given area.
                bounds.Width -= 1;
                bounds.Height -= 1;
                graphics.DrawRectangle(pen, bounds);
            }
        }

        /// <summary>
        /// Draws a downward triangle relative to (x,y): rows y+3 to y+6 narrow from 9 to 7, 5 and 3
        /// pixels wide, and the last stroke at column x+5 adds the tip.
        /// </summary>
        public static void DrawDropDownIcon(Graphics graphics, Color color, int x, int y)
        {
            using (Pen pen = new Pen(color))
            {
                graphics.DrawLine(pen, x + 1, y + 3, x + 9, y + 3);
                graphics.DrawLine(pen, x + 2, y + 4, x + 8, y + 4);
                graphics.DrawLine(pen, x + 3, y + 5, x + 7, y + 5);
                graphics.DrawLine(pen, x + 4, y + 6, x + 6, y + 6);
                graphics.DrawLine(pen, x + 5, y + 7, x + 5, y + 6);
            }
        }

        /// <summary>
        /// The box side is ten times the smaller autoscale axis. The frame starts one pixel in from
        /// (x,y), and both arms run from factor*3 to factor*7 through factor*5. At factor 1.5,
        /// those raw values are 15, 4.5, 10.5 and 7.5 before Calc.Round.
        /// </summary>
        public static void DrawPlusBoxIcon(Graphics graphics, Color color, Color boxColor, int x, int y)
        {
            using (Pen pen = new Pen(color))
            using (SolidBrush brush = new SolidBrush(boxColor))
            {
                // Taking the smaller axis keeps the glyph square when horizontal and vertical
                // scaling differ. The value is 1 until both axes have been set to nonzero values.
                float factor = Math.Min(FormAttribute.DefaultAutoScaleFactor.Width, FormAttribute.DefaultAutoScaleFactor.Height);
                double boxSize = factor * 10;
                int width = (int)Calc.Round(boxSize, 0) - 2;
                int height = (int)Calc.Round(boxSize, 0) - 2;
                graphics.DrawRectangle(pen, x + 1, y + 1, width, height);
                // The outline spans width+1 pixels from x+1, so a fill from x+2 that is one pixel
                // narrower covers exactly the interior inside the frame.
                graphics.FillRectangle(brush, x + 2, y + 2, width - 1, height - 1);
                int armStart = (int)Calc.Round(factor * 3, 0);
                int center = (int)Calc.Round(factor * 5, 0);
                int armEnd = (int)Calc.Round(factor * 7, 0);
                graphics.DrawLine(pen, armStart + x, center + y, armEnd + x, center + y);
                graphics.DrawLine(pen, center + x, armStart + y, center + x, armEnd + y);
            }
        }

        /// <summary>
        /// Uses the same frame and fill as DrawPlusBoxIcon but draws only the horizontal arm, so
        /// switching between the two glyphs repaints the same area.
        /// </summary>
        public static void DrawMinusBoxIcon(Graphics graphics, Color color, Color boxColor, int x, int y)
        {
            using (Pen pen = new Pen(color))
            using (SolidBrush brush = new SolidBrush(boxColor))
            {
                float factor = Math.Min(FormAttribute.DefaultAutoScaleFactor.Width, FormAttribute.DefaultAutoScaleFactor.Height);
                double boxSize = factor * 10;
                int width = (int)Calc.Round(boxSize, 0) - 2;
                int height = (int)Calc.Round(boxSize, 0) - 2;
                graphics.DrawRectangle(pen, x + 1, y + 1, width, height);
                graphics.FillRectangle(brush, x + 2, y + 2, width - 1, height - 1);
                int armStart = (int)Calc.Round(factor * 3, 0);
                int armEnd = (int)Calc.Round(factor * 7, 0);
                int center = (int)Calc.Round(factor * 5, 0);
                graphics.DrawLine(pen, armStart + x, center + y, armEnd + x, center + y);
            }
        }

        /// <summary>
        /// Paints the whole of bounds first, because the text overload that follows shrinks its own
        /// copy to a single line of font height.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font, Rectangle bounds, Color foreColor, Color backColor, StringAlignment alignment)
        {
            FillRectangle(graphics, bounds, backColor);
            DrawTextItem(graphics, text, font, bounds, foreColor, alignment);
        }

        public static void DrawTextItem(Graphics graphics, string text, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            FillRectangle(graphics, bounds, backColor);
            DrawTextItem(graphics, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Moves a copy of bounds to a font-high strip centred vertically, then picks horizontal
        /// flags from alignment. Near gives left, Center gives centred and Far gives right-aligned
        /// text.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font, Rectangle bounds, Color foreColor, StringAlignment alignment)
        {
            TextFormatFlags format;
            // Integer division truncates. With height 20 and font height 13, the offset is 4. With
            // height 10 and font height 13, it is -1, so a text line taller than the cell is moved
            // upward.
            int offset = (bounds.Height + 1 - font.Height) / 2;
            bounds.Y += offset;
            bounds.Height = font.Height;
            // Keeps the text to one line cut with an ellipsis, shows '&' literally, and keeps any
            // clip and translation already set on graphics.
            format = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;
            if (alignment != StringAlignment.Near)
            {
                if (alignment == StringAlignment.Center)
                {
                    format = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;
                }
                else
                {
                    // Any alignment other than Near, Center or Far keeps the left-aligned flags
                    // set above.
                    format = alignment == StringAlignment.Far ? (TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform) : format;
                }
            }
            TextRenderer.DrawText(graphics, text, font, bounds, foreColor, format);
        }

        public static void DrawTextItem(Graphics graphics, string text, Font font, Rectangle bounds, Color foreColor)
        {
            DrawTextItem(graphics, text, font, bounds, foreColor, StringAlignment.Near);
        }

        /// <summary>
        /// Returns the natural one-line size of the text in the font, using TextRenderer like the
        /// drawing methods above.
        /// </summary>
        public static Size MeasureTextItem(string text, Font font)
        {
            // An int.MaxValue proposed size leaves no width limit, so no ellipsis shortens the
            // result.
            Size infinitySize = new Size(int.MaxValue, int.MaxValue);
            return TextRenderer.MeasureText(text, font, infinitySize, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Maps the state to a themed combo state or a classic button state, depending on whether
        /// visual styles can draw combo boxes.
        /// </summary>
        public static void DrawComboButton(Graphics graphics, Rectangle bounds, ButtonState state)
        {
            if (ComboBoxRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.ComboBoxState comboBoxState;
                switch (state)
                {
                    case ButtonState.Normal:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                        break;
                    case ButtonState.Hovered:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
                        break;
                    case ButtonState.Pressed:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
                        break;
                    case ButtonState.Selected:
                        // Selected is drawn with the Disabled look in the themed path and with
                        // Inactive in the classic path.
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
                        break;
                    default:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                        break;
                }
                ComboBoxRenderer.DrawDropDownButton(graphics, bounds, comboBoxState);
            }
            else
            {
                System.Windows.Forms.ButtonState buttonState;
                switch (state)
                {
                    case ButtonState.Normal:
                        buttonState = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Hovered:
                        // The classic button has no hot look, so Hovered draws like Normal.
                        buttonState = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Pressed:
                        buttonState = System.Windows.Forms.ButtonState.Pushed;
                        break;
                    case ButtonState.Selected:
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
        /// Paints backColor under the button first, so any corners the themed button leaves
        /// see-through show that colour.
        /// </summary>
        public static void DrawButton(Graphics graphics, Rectangle bounds, string text, Color backColor, ButtonState state)
        {
            System.Windows.Forms.VisualStyles.PushButtonState pushButtonState;
            switch (state)
            {
                case ButtonState.Normal:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
                    break;
                case ButtonState.Hovered:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
                    break;
                case ButtonState.Pressed:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
                    break;
                case ButtonState.Selected:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Disabled;
                    break;
                default:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
                    break;
            }
            FillRectangle(graphics, bounds, backColor);
            // The false argument draws no focus rectangle, and the text always uses
            // SystemFonts.DefaultFont.
            ButtonRenderer.DrawButton(graphics, bounds, text, SystemFonts.DefaultFont, false, pushButtonState);
        }

        public static Rectangle GetDropDownBounds(Rectangle cellBounds, Size dropDownSize)
        {
            return GetDropDownBounds(cellBounds, dropDownSize, false);
        }

        /// <summary>
        /// Places the popup directly under the cell, then keeps it on the cell's screen. cellBounds
        /// must be in screen coordinates because Screen.GetWorkingArea compares it with monitor
        /// areas.
        /// </summary>
        public static Rectangle GetDropDownBounds(Rectangle cellBounds, Size dropDownSize, bool alignRight)
        {
            Rectangle result = new Rectangle();
            // The left edges line up only when alignRight is false and the popup is at least as
            // wide as the cell; otherwise the right edges line up. With a cell at (100,500,80,20)
            // and a popup of 200x150, X is 100 and Y is 520.
            if (!alignRight && dropDownSize.Width >= cellBounds.Width)
            {
                result.X = cellBounds.Left;
            }
            else
            {
                result.X = cellBounds.Right - dropDownSize.Width;
            }
            result.Y = cellBounds.Bottom;
            result.Width = dropDownSize.Width;
            result.Height = dropDownSize.Height;
            Rectangle workingArea = Screen.GetWorkingArea(cellBounds);
            // If the popup would pass the bottom of the working area, it flips above the cell.
            // With cell Top 950, Y becomes 950-150=800.
            if (workingArea.Bottom < result.Bottom)
            {
                result.Y = cellBounds.Top - result.Height;
            }
            // The checks run in order: the top check runs after the flip and pins the popup to the
            // top of the area, and the left check runs last, so a popup wider than the area starts
            // at its left edge.
            if (workingArea.Top > result.Top)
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
        /// The mirror of GetDropDownBounds: the popup opens above the cell, is right-aligned when
        /// it is narrower than the cell, and has no option for aligning left.
        /// </summary>
        public static Rectangle GetDropUpBounds(Rectangle cellBounds, Size dropDownSize)
        {
            Rectangle result = new Rectangle();
            if (dropDownSize.Width < cellBounds.Width)
            {
                result.X = cellBounds.Right - dropDownSize.Width;
            }
            else
            {
                result.X = cellBounds.Left;
            }
            result.Y = cellBounds.Top - dropDownSize.Height;
            result.Width = dropDownSize.Width;
            result.Height = dropDownSize.Height;
            Rectangle workingArea = Screen.GetWorkingArea(cellBounds);
            // If there is no room above the cell, the popup moves below it. If it then overflows
            // the bottom, Y is pinned to the top of the working area.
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
        /// Draws the whole combo frame and its drop button, then returns the inner area where the
        /// caller draws the value text.
        /// </summary>
        public static Rectangle DrawComboBox(Graphics graphics, Rectangle bounds, ButtonState state)
        {
            Rectangle buttonBounds = GetComboBoxButtonBounds(bounds);
            // For example, with bounds (0,0,120,21), Border3DSize 2x2 and a 17-pixel scroll bar,
            // the value area is (2,2,99,17).
            int width = SystemInformation.Border3DSize.Width * 2;
            int innerWidth = bounds.Width - width;
            Rectangle valueBounds = new Rectangle
            {
                X = SystemInformation.Border3DSize.Width + bounds.Left,
                Y = SystemInformation.Border3DSize.Height + bounds.Top,
                Width = innerWidth - buttonBounds.Width,
                Height = bounds.Height - SystemInformation.Border3DSize.Height * 2
            };
            if (ComboBoxRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.ComboBoxState comboBoxState;
                switch (state)
                {
                    case ButtonState.Normal:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                        break;
                    case ButtonState.Hovered:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
                        break;
                    case ButtonState.Pressed:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
                        break;
                    case ButtonState.Selected:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
                        break;
                    default:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                        break;
                }
                ComboBoxRenderer.DrawDropDownButton(graphics, buttonBounds, comboBoxState);
                // Excluding the button from the clip keeps the text box drawn next from covering
                // it. The exclusion stays on graphics after the method returns.
                graphics.ExcludeClip(buttonBounds);
                ComboBoxRenderer.DrawTextBox(graphics, bounds, comboBoxState);
            }
            else
            {
                System.Windows.Forms.ButtonState buttonState;
                switch (state)
                {
                    case ButtonState.Normal:
                        buttonState = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Hovered:
                        buttonState = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Pressed:
                        // When pressed, the classic button also gets the Flat style, unlike
                        // DrawComboButton, which uses Pushed alone.
                        buttonState = System.Windows.Forms.ButtonState.Flat | System.Windows.Forms.ButtonState.Pushed;
                        break;
                    case ButtonState.Selected:
                        buttonState = System.Windows.Forms.ButtonState.Inactive;
                        break;
                    default:
                        buttonState = System.Windows.Forms.ButtonState.Normal;
                        break;
                }
                System.Windows.Forms.ControlPaint.DrawComboButton(graphics, buttonBounds, buttonState);
                graphics.ExcludeClip(buttonBounds);
                System.Windows.Forms.ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.Sunken);
            }
            return valueBounds;
        }

        /// <summary>
        /// The button is one vertical scroll bar wide and sits against the right edge, inside a
        /// one-pixel border under visual styles or inside the 3D border otherwise.
        /// </summary>
        public static Rectangle GetComboBoxButtonBounds(Rectangle bounds)
        {
            Rectangle result = new Rectangle();
            if (ComboBoxRenderer.IsSupported)
            {
                result.X = bounds.Right - SystemInformation.VerticalScrollBarWidth - SystemInformation.BorderSize.Width;
                result.Y = SystemInformation.BorderSize.Height + bounds.Top;
                result.Width = SystemInformation.VerticalScrollBarWidth;
                result.Height = bounds.Height - SystemInformation.BorderSize.Height * 2;
            }
            else
            {
                result.X = bounds.Right - SystemInformation.VerticalScrollBarWidth - SystemInformation.Border3DSize.Width;
                result.Y = SystemInformation.Border3DSize.Height + bounds.Top;
                result.Width = SystemInformation.VerticalScrollBarWidth;
                result.Height = bounds.Height - SystemInformation.Border3DSize.Height * 2;
            }
            return result;
        }

        public ControlPaint()
        {
        }
    }
}
