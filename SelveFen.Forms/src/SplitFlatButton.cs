/*
 * A Label-derived control that paints itself as a split button with a main part and a drop-down
 * part, placed side by side or stacked. Mouse handlers record which part is under the cursor
 * (hotIndex) and which part took the left press (mouseDownIndex). OnPaint turns those two values
 * into one state per part. DrawBorder then splits the client area, draws the frames and returns
 * the image, text and arrow rectangles that the later draw calls use. A release raises ButtonClick
 * or DropDownButtonClick only when it lands on the part that was pressed.
 */
using DotCAD.Math;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms
{
	[Designer(typeof(SplitFlatButtonDesigner))]
	public class SplitFlatButton : Label
	{
		/// <summary>
		/// Paint state of one part. LowHot means the other part is hot or pressed, and this part is
		/// then drawn as a Normal push button so the whole control shows a frame.
		/// </summary>
		public enum ButtonState
		{
			Normal,
			Hot,
			LowHot,
			Pressed,
			Disabled
		}

		/// <summary>
		/// Converted to TextFormatFlags in getTextFormatFlag. Near adds no alignment flag, so it
		/// means left or top. Auto centers vertically always, and horizontally only when Vertical
		/// is true.
		/// </summary>
		public enum TextAlignment
		{
			Auto,
			Near,
			Center,
			Far
		}

		/// <summary>
		/// Latest factor passed to ScaleControl, starting at 1,1. GetClipBounds multiplies the
		/// split sizes by it, so a 15-pixel split becomes 30 at factor 2.
		/// </summary>
		private SizeF scaleFactor;

		private PushButtonState buttonState = PushButtonState.Normal;

		private string helpTopic;

		private string buttonText = "";

		private string buttonImageKey = "";

		private bool flatStyle = true;

		private bool showText = true;

		private bool showImage;

		private bool largeImage;

		private bool vertical;

		private bool splitVertical;

		private bool textInDropDown;

		private TextAlignment textHorizontalAlignment;

		private TextAlignment textVerticalAlignment;

		private bool overlapText;

		private bool @checked;

		private bool checkOnClick;

		private bool buttonEnabled = true;

		/// <summary>
		/// 0 when the cursor is over neither part, 1 over the main part, 2 over the drop-down part;
		/// set only by SetHotIndex and reset on leave or release.
		/// </summary>
		private int hotIndex;

		/// <summary>
		/// Part that took the left-button press, using the same 0/1/2 values as hotIndex; 0 while
		/// no press is active.
		/// </summary>
		private int mouseDownIndex;

		/// <summary>
		/// Unscaled pixel height of the drop-down part, used when SplitVertical is true;
		/// HorizontalSplitSize gives its width otherwise.
		/// </summary>
		private int verticalSplitSize = 15;

		private int horizontalSplitSize = 15;

		[Description("ボタンクリック")]
		[Category("SplitFlatButton")]
		public event EventHandler ButtonClick;

		[Category("SplitFlatButton")]
		[Description("ドロップダウンボタンクリック")]
		public event EventHandler DropDownButtonClick;

		[DefaultValue("")]
		[Description("ヘルプのトピック")]
		[Category("SplitFlatButton")]
		[Browsable(true)]
		public string HelpTopic
		{
			get
			{
				return helpTopic;
			}
			set
			{
				helpTopic = value;
			}
		}

		[Browsable(true)]
		[Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Localizable(true)]
		[Description("ボタンのテキスト")]
		[DefaultValue("")]
		[Category("SplitFlatButton")]
		public string ButtonText
		{
			get
			{
				return buttonText;
			}
			set
			{
				buttonText = value;
				Invalidate();
			}
		}

		[DefaultValue("")]
		[Description("ボタンのイメージキー")]
		[Category("SplitFlatButton")]
		[Browsable(true)]
		public string ButtonImageKey
		{
			get
			{
				return buttonImageKey;
			}
			set
			{
				buttonImageKey = value;
				Invalidate();
			}
		}

		[DefaultValue(true)]
		[Description("フラットスタイル")]
		[Browsable(true)]
		[Category("SplitFlatButton")]
		public bool FlatStyle
		{
			get
			{
				return flatStyle;
			}
			set
			{
				flatStyle = value;
				Invalidate();
			}
		}

		[DefaultValue(true)]
		[Browsable(true)]
		[Category("SplitFlatButton")]
		[Description("イメージの表示非表示")]
		public bool ShowText
		{
			get
			{
				return showText;
			}
			set
			{
				showText = value;
				Invalidate();
			}
		}

		[Category("SplitFlatButton")]
		[Browsable(true)]
		[Description("イメージの表示非表示")]
		[DefaultValue(false)]
		public bool ShowImage
		{
			get
			{
				return showImage;
			}
			set
			{
				showImage = value;
				Invalidate();
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("SplitFlatButton")]
		[Description("32X32・16X16")]
		public bool LargeImage
		{
			get
			{
				return largeImage;
			}
			set
			{
				largeImage = value;
				Invalidate();
			}
		}

		[Browsable(true)]
		[DefaultValue(15)]
		[Category("SplitFlatButton")]
		[Description("縦型時の分割サイズ")]
		public int VerticalSplitSize
		{
			get
			{
				return verticalSplitSize;
			}
			set
			{
				verticalSplitSize = value;
				Invalidate();
			}
		}

		[DefaultValue(15)]
		[Description("横型時の分割サイズ")]
		[Browsable(true)]
		[Category("SplitFlatButton")]
		public int HorizontalSplitSize
		{
			get
			{
				return horizontalSplitSize;
			}
			set
			{
				horizontalSplitSize = value;
				Invalidate();
			}
		}

		[DefaultValue(false)]
		[Description("縦型・横型")]
		[Category("SplitFlatButton")]
		[Browsable(true)]
		public bool SplitVertical
		{
			get
			{
				return splitVertical;
			}
			set
			{
				splitVertical = value;
				Invalidate();
			}
		}

		[DefaultValue(false)]
		[Description("テキストをイメージと重ねる")]
		[Browsable(true)]
		[Category("SplitFlatButton")]
		public bool OverlapText
		{
			get
			{
				return overlapText;
			}
			set
			{
				overlapText = value;
				Invalidate();
			}
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Category("SplitFlatButton")]
		[Description("テキストとイメージの位置")]
		public bool Vertical
		{
			get
			{
				return vertical;
			}
			set
			{
				vertical = value;
				Invalidate();
			}
		}

		[Description("テキストをドロップボタン")]
		[DefaultValue(false)]
		[Category("SplitFlatButton")]
		[Browsable(true)]
		public bool TextInDropDown
		{
			get
			{
				return textInDropDown;
			}
			set
			{
				textInDropDown = value;
				Invalidate();
			}
		}

		[Description("テキストの水平位置")]
		[Category("SplitFlatButton")]
		[Browsable(true)]
		[DefaultValue(TextAlignment.Auto)]
		public TextAlignment TextHorizontalAlignment
		{
			get
			{
				return textHorizontalAlignment;
			}
			set
			{
				textHorizontalAlignment = value;
				Invalidate();
			}
		}

		[Category("SplitFlatButton")]
		[Browsable(true)]
		[Description("テキストの垂直位置")]
		[DefaultValue(TextAlignment.Auto)]
		public TextAlignment TextVerticalAlignment
		{
			get
			{
				return textVerticalAlignment;
			}
			set
			{
				textVerticalAlignment = value;
				Invalidate();
			}
		}

		[DefaultValue(false)]
		[Category("SplitFlatButton")]
		[Browsable(true)]
		[Description("チェック")]
		public bool Checked
		{
			get
			{
				return @checked;
			}
			set
			{
				@checked = value;
				Invalidate();
			}
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Category("FlatButton")]
		[Description("クリックされたときに、自動的に押された状態および押されていない状態で表示するかどうかを示す値を取得または設定します。")]
		public bool CheckOnClick
		{
			get
			{
				return checkOnClick;
			}
			// No Invalidate here, because this flag changes nothing visible until the next click
			// toggles Checked.
			set
			{
				checkOnClick = value;
			}
		}

		/// <summary>
		/// Disables only the main part. The drop-down part still paints normally and still raises
		/// DropDownButtonClick while the control is Enabled.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("SplitFlatButton")]
		[Description("ボタンのみ有効・無効")]
		public bool ButtonEnabled
		{
			get
			{
				return buttonEnabled;
			}
			set
			{
				buttonEnabled = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Always reports false and ignores assignments, so the control keeps its set size.
		/// </summary>
		public override bool AutoSize
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// 80x22 by default; the 4-pixel padding is subtracted from the text bounds in DrawBorder.
		/// </summary>
		protected override Size DefaultSize => new Size(80, 22);

		protected override Padding DefaultMargin => new Padding(0);

		protected override Padding DefaultPadding => new Padding(4);

		public SplitFlatButton()
		{
			buttonState = PushButtonState.Normal;
			scaleFactor = new SizeF(1f, 1f);
		}

		public virtual string GetHelpTopic()
		{
			return helpTopic;
		}

		public virtual string GetButtonText()
		{
			return buttonText;
		}

		/// <summary>
		/// The inherited Image property wins. Otherwise the key is looked up in the
		/// "SelveFen.Forms.Resource" resources of the runtime type's assembly, with "_L" appended
		/// when LargeImage is set, so "Open" becomes "Open_L". Any exception or non-Image result
		/// yields null, and DrawImage then draws nothing.
		/// </summary>
		public virtual Image GetButtonImage()
		{
			Image image = base.Image;
			if (image == null && !string.IsNullOrEmpty(buttonImageKey))
			{
				string imageKey = buttonImageKey;
				if (LargeImage)
				{
					imageKey += "_L";
				}
				try
				{
					image = (new ResourceManager("SelveFen.Forms.Resource", GetType().Assembly).GetObject(imageKey) as Image);
				}
				catch (Exception)
				{
				}
			}
			return image;
		}

		/// <summary>
		/// With CheckOnClick, the field is toggled directly, bypassing the Checked setter, and
		/// repainted at once before the event is raised. Handlers therefore already see the new
		/// Checked value.
		/// </summary>
		protected virtual void OnButtonClick(EventArgs e)
		{
			if (checkOnClick)
			{
				@checked = !@checked;
				Refresh();
			}
			this.ButtonClick?.Invoke(this, e);
		}

		protected virtual void OnDropDownButtonClick(EventArgs e)
		{
			this.DropDownButtonClick?.Invoke(this, e);
		}

		/// <summary>
		/// Main-part state. Checked forces Pressed. Otherwise: hot 1 with press 1 is Pressed, hot 1
		/// with press 2 is LowHot, hot 1 with no press is Hot, hot 2 is LowHot, and no hot part is
		/// Normal. Disabled is used when either Enabled or ButtonEnabled is false.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			ButtonState state;
			if (base.Enabled && buttonEnabled)
			{
				if (@checked)
				{
					state = ButtonState.Pressed;
				}
				else
				{
					switch (hotIndex)
					{
					case 1:
						switch (mouseDownIndex)
						{
						case 1:
							state = ButtonState.Pressed;
							break;
						default:
							state = (mouseDownIndex != 2) ? ButtonState.Hot : ButtonState.LowHot;
							break;
						}
						break;
					default:
						state = (hotIndex == 2) ? ButtonState.LowHot : ButtonState.Normal;
						break;
					}
				}
			}
			else
			{
				state = ButtonState.Disabled;
			}
			// The drop-down state mirrors the main-part logic with 1 and 2 swapped. It ignores
			// Checked and ButtonEnabled and is Disabled only when the control is disabled.
			ButtonState state2;
			if (!base.Enabled)
			{
				state2 = ButtonState.Disabled;
			}
			else
			{
				switch (hotIndex)
				{
				case 2:
					switch (mouseDownIndex)
					{
					case 2:
						state2 = ButtonState.Pressed;
						break;
					default:
						state2 = (mouseDownIndex != 1) ? ButtonState.Hot : ButtonState.LowHot;
						break;
					}
					break;
				default:
					state2 = (hotIndex == 1) ? ButtonState.LowHot : ButtonState.Normal;
					break;
				}
			}
			Graphics graphics = e.Graphics;
			Rectangle clientRectangle = ClientRectangle;
			Color backColor = BackColor;
			ControlPaint.FillRectangle(graphics, clientRectangle, backColor);
			Rectangle imageBounds = default(Rectangle);
			Rectangle textBounds = default(Rectangle);
			Rectangle arrowBounds = default(Rectangle);
			// DrawBorder fills the three rectangles through ref parameters, so it must run before
			// the arrow, image and text are drawn.
			DrawBorder(e.Graphics, clientRectangle, state, state2, ref imageBounds, ref textBounds, ref arrowBounds);
			DrawDropDown(e.Graphics, arrowBounds, state2);
			if (showImage)
			{
				DrawImage(e.Graphics, imageBounds, state);
			}
			if (showText)
			{
				DrawText(e.Graphics, textBounds, state);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Point location = e.Location;
			SetHotIndex(location);
		}

		/// <summary>
		/// Clearing both indexes here means a press followed by leaving the control cannot later
		/// count as a click.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (hotIndex != 0 || mouseDownIndex != 0)
			{
				mouseDownIndex = 0;
				hotIndex = 0;
				Refresh();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Only a left press over one of the parts starts a press; a right press or a press
			// outside both parts changes nothing.
			if (e.Button == MouseButtons.Left && hotIndex != 0)
			{
				mouseDownIndex = hotIndex;
				Refresh();
			}
		}

		/// <summary>
		/// Both indexes are cleared and repainted before any event is raised, so handlers run with
		/// the button already drawn released. The hot state returns on the next mouse move.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left && mouseDownIndex != 0)
			{
				int downIndex = mouseDownIndex;
				int upIndex = hotIndex;
				mouseDownIndex = 0;
				hotIndex = 0;
				Refresh();
				// A release over a different part, or outside both parts, raises nothing. The
				// drop-down event does not depend on ButtonEnabled.
				if (upIndex == downIndex && Enabled)
				{
					switch (upIndex)
					{
					case 1:
						if (buttonEnabled)
						{
							OnButtonClick(EventArgs.Empty);
						}
						break;
					case 2:
						OnDropDownButtonClick(EventArgs.Empty);
						break;
					}
				}
			}
		}

		/// <summary>
		/// The mnemonic is matched against the inherited Text property, not ButtonText. A match
		/// raises the main-part click without consulting ButtonEnabled.
		/// </summary>
		protected override bool ProcessMnemonic(char charCode)
		{
			if (UseMnemonic && Enabled && TopLevelControl != null && Control.IsMnemonic(charCode, Text))
			{
				OnButtonClick(EventArgs.Empty);
				return true;
			}
			return false;
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			// Keeps the latest factor, replacing any earlier one, so later layout uses the scaled
			// split size.
			base.ScaleControl(factor, specified);
			scaleFactor = factor;
		}

		/// <summary>
		/// Cuts the scaled split size off the far end of bounds: part 1 is what remains and part 2
		/// follows it. For 80x22 horizontal at factor 1, part 1 is X 0, width 65 and part 2 is X
		/// 65, width 15. If the split exceeds the size, part 1 gets a negative extent and contains
		/// no point.
		/// </summary>
		private void GetClipBounds(Rectangle bounds, ref Rectangle clipBounds1, ref Rectangle clipBounds2)
		{
			clipBounds1 = bounds;
			clipBounds2 = bounds;
			if (splitVertical)
			{
				int splitHeight = (int)Calc.Round(verticalSplitSize * (double)scaleFactor.Height);
				clipBounds1.Height -= splitHeight;
				clipBounds2.Height = (int)Calc.Round(verticalSplitSize * (double)scaleFactor.Height);
				clipBounds2.Y = clipBounds1.Bottom;
			}
			else
			{
				int splitWidth = (int)Calc.Round(horizontalSplitSize * (double)scaleFactor.Width);
				clipBounds1.Width -= splitWidth;
				clipBounds2.Width = (int)Calc.Round(horizontalSplitSize * (double)scaleFactor.Width);
				clipBounds2.X = clipBounds1.Right;
			}
		}

		private void SetHotIndex(Point location)
		{
			int newHotIndex = 0;
			Rectangle clipBounds = default(Rectangle);
			Rectangle clipBounds2 = default(Rectangle);
			GetClipBounds(ClientRectangle, ref clipBounds, ref clipBounds2);
			// The main part is tested first; a point in neither part leaves 0.
			if (clipBounds.Contains(location))
			{
				newHotIndex = 1;
			}
			else if (clipBounds2.Contains(location))
			{
				newHotIndex = 2;
			}
			// Repaints only on a change, so moving within one part does not repaint on every mouse
			// event.
			if (hotIndex != newHotIndex)
			{
				hotIndex = newHotIndex;
				Refresh();
			}
		}

		private void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state1, ButtonState state2, ref Rectangle imageBounds, ref Rectangle textBounds, ref Rectangle arrowBounds)
		{
			Rectangle clipBounds = default(Rectangle);
			Rectangle clipBounds2 = default(Rectangle);
			GetClipBounds(bounds, ref clipBounds, ref clipBounds2);
			// The drawn rectangles extend past their clips at the seam: part 1 by one pixel and
			// part 2 by two pixels toward part 1. Each frame's edge on the seam side is therefore
			// clipped away and the halves meet without a visible border.
			Rectangle rectangle = clipBounds;
			Rectangle rectangle2 = clipBounds2;
			if (splitVertical)
			{
				rectangle.Height++;
				rectangle2.Height += 2;
				rectangle2.Y -= 2;
			}
			else
			{
				rectangle.Width++;
				rectangle2.Width += 2;
				rectangle2.X -= 2;
			}
			// Each DrawButton call runs inside a saved clip limited to its own part, restored
			// afterwards so the next part and the separator are not clipped.
			GraphicsState gstate = graphics.Save();
			graphics.IntersectClip(clipBounds);
			if (state1 == ButtonState.LowHot)
			{
				ButtonRenderer.DrawButton(graphics, rectangle, PushButtonState.Normal);
			}
			else if (state1 == ButtonState.Hot)
			{
				ButtonRenderer.DrawButton(graphics, rectangle, PushButtonState.Hot);
			}
			else if (state1 == ButtonState.Pressed)
			{
				ButtonRenderer.DrawButton(graphics, rectangle, PushButtonState.Pressed);
			}
			else if (!flatStyle)
			{
				if (state1 == ButtonState.Disabled)
				{
					ButtonRenderer.DrawButton(graphics, rectangle, PushButtonState.Disabled);
				}
				else
				{
					ButtonRenderer.DrawButton(graphics, rectangle, PushButtonState.Normal);
				}
			}
			else if (state1 == ButtonState.Disabled)
			{
				switch (state2)
				{
				case ButtonState.LowHot:
				case ButtonState.Hot:
				case ButtonState.Pressed:
					ButtonRenderer.DrawButton(graphics, rectangle, PushButtonState.Disabled);
					break;
				}
			}
			graphics.Restore(gstate);
			gstate = graphics.Save();
			graphics.IntersectClip(clipBounds2);
			if (state2 == ButtonState.LowHot)
			{
				ButtonRenderer.DrawButton(graphics, rectangle2, PushButtonState.Normal);
			}
			else if (state2 == ButtonState.Hot)
			{
				ButtonRenderer.DrawButton(graphics, rectangle2, PushButtonState.Hot);
			}
			else if (state2 == ButtonState.Pressed)
			{
				ButtonRenderer.DrawButton(graphics, rectangle2, PushButtonState.Pressed);
			}
			else if (!flatStyle)
			{
				if (state2 == ButtonState.Disabled)
				{
					ButtonRenderer.DrawButton(graphics, rectangle2, PushButtonState.Disabled);
				}
				else
				{
					ButtonRenderer.DrawButton(graphics, rectangle2, PushButtonState.Normal);
				}
			}
			graphics.Restore(gstate);
			// The separator is drawn whenever any frame is visible. For a horizontal split it is a
			// vertical line at part 1's Right-1, from Top+1 to Bottom-2.
			if (!flatStyle || state1 == ButtonState.LowHot || state1 == ButtonState.Hot || state1 == ButtonState.Pressed || state2 == ButtonState.LowHot || state2 == ButtonState.Hot || state2 == ButtonState.Pressed)
			{
				if (splitVertical)
				{
					int left = clipBounds.Left + 1;
					int bottom = clipBounds.Bottom - 1;
					int right = clipBounds.Right - 2;
					int bottom2 = clipBounds.Bottom - 1;
					graphics.DrawLine(SystemPens.ButtonShadow, left, bottom, right, bottom2);
				}
				else
				{
					int right2 = clipBounds.Right - 1;
					int top = clipBounds.Top + 1;
					int right3 = clipBounds.Right - 1;
					int bottom3 = clipBounds.Bottom - 2;
					graphics.DrawLine(SystemPens.ButtonShadow, right2, top, right3, bottom3);
				}
			}
			// In this mode the image is centered in the main part, while the text goes into the
			// drop-down part with the arrow at its right end, or at its bottom when Vertical is
			// set. For a drop-down rectangle ending at 80, the arrow X is 65.
			if (textInDropDown)
			{
				if (largeImage)
				{
					imageBounds.Width = 32;
				}
				else
				{
					imageBounds.Width = 16;
				}
				imageBounds.Height = imageBounds.Width;
				imageBounds.X = rectangle.X + (rectangle.Width - imageBounds.Width) / 2;
				imageBounds.Y = rectangle.Y + (rectangle.Height - imageBounds.Height) / 2;
				arrowBounds.Width = 11;
				arrowBounds.Height = 11;
				if (vertical)
				{
					arrowBounds.X = rectangle2.X + (rectangle2.Width - 11) / 2;
					arrowBounds.Y = rectangle2.Bottom - 15;
				}
				else
				{
					arrowBounds.X = rectangle2.Right - 15;
					arrowBounds.Y = rectangle2.Y + (rectangle2.Height - 11) / 2;
				}
				textBounds = rectangle2;
				textBounds.X += Padding.Left;
				textBounds.Y += Padding.Top;
				textBounds.Width -= Padding.Horizontal;
				textBounds.Height -= Padding.Vertical;
				// Without overlap, the text area stops where the arrow begins so the two do not
				// collide.
				if (!overlapText)
				{
					if (vertical)
					{
						textBounds.Height = arrowBounds.Y - textBounds.Y;
					}
					else
					{
						textBounds.Width = arrowBounds.X - textBounds.X;
					}
				}
			}
			else
			{
				// Text starts from the widened main rectangle minus padding. For 80x22 with
				// padding 4, this gives X 4, Y 4, W 58, H 14.
				textBounds = rectangle;
				textBounds.X += Padding.Left;
				textBounds.Y += Padding.Top;
				textBounds.Width -= Padding.Horizontal;
				textBounds.Height -= Padding.Vertical;
				if (largeImage)
				{
					imageBounds.Width = 32;
				}
				else
				{
					imageBounds.Width = 16;
				}
				imageBounds.Height = imageBounds.Width;
				if (showText)
				{
					if (vertical)
					{
						imageBounds.X = textBounds.X + (textBounds.Width - imageBounds.Width) / 2;
						imageBounds.Y = textBounds.Y;
						// With text shown and no overlap, the text moves past the image plus one
						// pixel. A 16-pixel image at X 4 moves the text to X 21 and width 41. Y
						// becomes 4 + (14-16)/2 = 3.
						if (!overlapText && showImage)
						{
							textBounds.Y = imageBounds.Height + textBounds.Y + 1;
							textBounds.Height += -1 - imageBounds.Height;
						}
					}
					else
					{
						imageBounds.X = textBounds.X;
						imageBounds.Y = textBounds.Y + (textBounds.Height - imageBounds.Height) / 2;
						if (!overlapText && showImage)
						{
							textBounds.X = imageBounds.Width + textBounds.X + 1;
							textBounds.Width += -1 - imageBounds.Width;
						}
					}
				}
				else
				{
					// With no text, the image is centered in the padded area.
					imageBounds.X = textBounds.X + (textBounds.Width - imageBounds.Width) / 2;
					imageBounds.Y = textBounds.Y + (textBounds.Height - imageBounds.Height) / 2;
				}
				// The 11x11 arrow is centered in the widened drop-down rectangle. With X 63, width
				// 17 and height 22, it sits at 66,5.
				arrowBounds.Width = 11;
				arrowBounds.Height = 11;
				arrowBounds.X = rectangle2.X + (rectangle2.Width - 11) / 2;
				arrowBounds.Y = rectangle2.Y + (rectangle2.Height - 11) / 2;
			}
		}

		/// <summary>
		/// Only the position of bounds is used; the image is drawn at its own width and height, not
		/// scaled to the 16 or 32 pixel layout size.
		/// </summary>
		private void DrawImage(Graphics graphics, Rectangle bounds, ButtonState state)
		{
			Image buttonImage = GetButtonImage();
			if (buttonImage != null)
			{
				if (state == ButtonState.Disabled)
				{
					Color backColor = BackColor;
					System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, buttonImage, bounds.X, bounds.Y, backColor);
				}
				else
				{
					graphics.DrawImage(buttonImage, bounds.X, bounds.Y, buttonImage.Width, buttonImage.Height);
				}
			}
		}

		/// <summary>
		/// Uses the main-part state, so a false ButtonEnabled greys the text even when
		/// TextInDropDown places it in the drop-down part.
		/// </summary>
		private void DrawText(Graphics graphics, Rectangle bounds, ButtonState state)
		{
			Color textColor = default(Color);
			if (state == ButtonState.Disabled)
			{
				textColor = SystemColors.GrayText;
			}
			else
			{
				textColor = ForeColor;
			}
			TextRenderer.DrawText(graphics, GetButtonText(), Font, bounds, textColor, getTextFormatFlag());
		}

		private void DrawDropDown(Graphics graphics, Rectangle bounds, ButtonState state)
		{
			Color foreColor;
			if (state == ButtonState.Disabled)
			{
				foreColor = SystemColors.GrayText;
			}
			else
			{
				foreColor = ForeColor;
			}
			// Only the top-left corner of bounds is passed; the arrow's size comes from
			// DrawDropDownIcon itself.
			ControlPaint.DrawDropDownIcon(graphics, foreColor, bounds.X, bounds.Y);
		}

		TextFormatFlags getTextFormatFlag()
		{
			// Every result keeps end ellipsis and word breaking. With Auto/Auto and Vertical
			// false, the result adds only VerticalCenter, so the text is left aligned.
			TextFormatFlags textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
			switch (textHorizontalAlignment)
			{
			case TextAlignment.Auto:
				if (vertical)
				{
					textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
				}
				break;
			case TextAlignment.Center:
				textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
				break;
			default:
				if (textHorizontalAlignment == TextAlignment.Far)
				{
					textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.Right | TextFormatFlags.WordBreak;
				}
				break;
			}
			switch (textVerticalAlignment)
			{
			case TextAlignment.Auto:
				textFormatFlags |= TextFormatFlags.VerticalCenter;
				break;
			case TextAlignment.Center:
				textFormatFlags |= TextFormatFlags.VerticalCenter;
				break;
			default:
				if (textVerticalAlignment == TextAlignment.Far)
				{
					textFormatFlags |= TextFormatFlags.Bottom;
				}
				break;
			}
			// When UseMnemonic is false, NoPrefix makes '&' draw literally instead of underlining
			// the next character.
			if (!UseMnemonic)
			{
				textFormatFlags |= TextFormatFlags.NoPrefix;
			}
			return textFormatFlags;
		}
	}
}
