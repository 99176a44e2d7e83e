/*
 * Draws a Label as a push button by hand and turns mouse or mnemonic input into click and check
 * events. OnPaint first picks a visual state from Enabled, the checked flag and the hot and
 * mouseDown flags. GetBounds then splits the client area into image, text and arrow rectangles,
 * and the Draw helpers paint into them in a fixed order. The mouse handlers keep hot and mouseDown
 * in step: a left press and release inside the control calls OnButtonClick, which may toggle
 * Checked and then raises ButtonClick. The button image is loaded from resources by key, scaled by
 * the factor recorded in ScaleControl, and cached until ButtonImageKey or LargeImage changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DotCAD.Math;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms
{
  /// <summary>
  /// The designer attribute only affects design-time editing; runtime drawing is done entirely by
  /// this class, and the Label base is used for Font, ForeColor, BackColor, Image and UseMnemonic.
  /// </summary>
  [Designer(typeof(FlatButtonDesigner))]
  public class FlatButton : Label
  {
    /// <summary>
    /// The state used for painting. DrawBorder maps it onto PushButtonState, and DrawImage,
    /// DrawText and DrawDropDown use it to grey out the Disabled case.
    /// </summary>
    public enum ButtonState
    {
      Normal = 0,
      Hot = 1,
      Pressed = 2,
      Disabled = 3,
    }

    /// <summary>
    /// Auto behaves differently per axis: horizontally it is left-aligned unless Vertical is set,
    /// in which case it is centred; vertically it is always centred.
    /// </summary>
    public enum TextAlignment
    {
      Auto = 0,
      Near = 1,
      Center = 2,
      Far = 3,
    }

    /// <summary>
    /// Sets the same defaults that the DefaultValue attributes declare, so the designer treats a
    /// fresh button as unchanged; IconColor starts as Empty, which makes DrawColorIcon draw
    /// nothing.
    /// </summary>
    public FlatButton()
    {
      try
      {
        scaleFactor = new SizeF(1F, 1F);
        buttonState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
        helpTopic = "";
        buttonText = "";
        buttonImageKey = "";
        flatStyle = true;
        dropDownButtonFlatStyle = true;
        showText = true;
        IconColor = Color.Empty;
      }
      catch
      {
        // Disposes the partly built control before rethrowing, so its window handle and resources
        // are not left behind.
        Dispose(true);

        throw;
      }
    }

    /// <summary>
    /// Raised from OnButtonClick after any CheckOnClick toggle, so handlers already see the new
    /// Checked value.
    /// </summary>
    [Category("FlatButton")]
    [Description("ボタンクリック")]
    public event EventHandler ButtonClick;

    /// <summary>
    /// Raised only when Checked really changes value, whether it is set by code or toggled by a
    /// click.
    /// </summary>
    [Description("チェックの切り替え")]
    [Category("FlatButton")]
    public event EventHandler CheckedChange;

    /// <summary>
    /// Only stored and returned by GetHelpTopic; it does not affect drawing, so its setter does not
    /// invalidate.
    /// </summary>
    [Category("FlatButton")]
    [DefaultValue("")]
    [Browsable(true)]
    [Description("ヘルプのトピック")]
    public string HelpTopic
    {
      get
      {
        return this.helpTopic;
      }
      set
      {
        helpTopic = value;
      }
    }

    [Description("ボタンのテキスト")]
    [DefaultValue("")]
    [Category("FlatButton")]
    [Localizable(true)]
    [Browsable(true)]
    public string ButtonText
    {
      get
      {
        return this.buttonText;
      }
      set
      {
        this.buttonText = value;
        this.Invalidate();
      }
    }

    [Category("FlatButton")]
    [Description("ボタンのイメージキー")]
    [DefaultValue("")]
    [Browsable(true)]
    public string ButtonImageKey
    {
      get
      {
        return this.buttonImageKey;
      }
      set
      {
        // Clearing the cache makes the next GetButtonImage load and scale the image for the new
        // key.
        this.buttonImageKey = value;
        this.imageCache = null;
        this.Invalidate();
      }
    }

    [Category("FlatButton")]
    [DefaultValue(true)]
    [Browsable(true)]
    [Description("フラットスタイル")]
    public bool FlatStyle
    {
      get
      {
        return this.flatStyle;
      }
      set
      {
        this.flatStyle = value;
        this.Invalidate();
      }
    }

    [DefaultValue(true)]
    [Browsable(true)]
    [Category("FlatButton")]
    [Description("ドロップダウンボタンフラットスタイル")]
    public bool DropDownButtonFlatStyle
    {
      get
      {
        return this.dropDownButtonFlatStyle;
      }
      set
      {
        this.dropDownButtonFlatStyle = value;
        this.Invalidate();
      }
    }

    [DefaultValue(true)]
    [Browsable(true)]
    [Category("FlatButton")]
    [Description("テキストの表示非表示")]
    public bool ShowText
    {
      get
      {
        return this.showText;
      }
      set
      {
        this.showText = value;
        this.Invalidate();
      }
    }

    [Description("イメージの表示非表示")]
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("FlatButton")]
    public bool ShowImage
    {
      get
      {
        return this.showImage;
      }
      set
      {
        this.showImage = value;
        this.Invalidate();
      }
    }

    [Description("32X32・16X16")]
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("FlatButton")]
    public bool LargeImage
    {
      get
      {
        return this.largeImage;
      }
      set
      {
        // LargeImage changes the resource name (an "_L" suffix) and the placeholder size in
        // GetBounds, so the cached image must be dropped.
        this.largeImage = value;
        this.imageCache = null;
        this.Invalidate();
      }
    }

    [Browsable(true)]
    [Category("FlatButton")]
    [Description("縦型・横型")]
    [DefaultValue(false)]
    public bool Vertical
    {
      get
      {
        return this.vertical;
      }
      set
      {
        this.vertical = value;
        this.Invalidate();
      }
    }

    [DefaultValue(false)]
    [Browsable(true)]
    [Description("ドロップダウンボタン")]
    [Category("FlatButton")]
    public bool DropDownButton
    {
      get
      {
        return this.dropDownButton;
      }
      set
      {
        this.dropDownButton = value;
        this.Invalidate();
      }
    }

    [Category("FlatButton")]
    [DefaultValue(false)]
    [Browsable(true)]
    [Description("ドロップダウンマークを下に配置")]
    public bool DropDownMarkAlignmentBottom
    {
      get
      {
        return this.dropDownMarkAlignmentBottom;
      }
      set
      {
        this.dropDownMarkAlignmentBottom = value;
        this.Invalidate();
      }
    }

    [Browsable(true)]
    [Category("FlatButton")]
    [Description("テキストの水平位置")]
    [DefaultValue(FlatButton.TextAlignment.Auto)]
    public TextAlignment TextHorizontalAlignment
    {
      get
      {
        return this.textHorizontalAlignment;
      }
      set
      {
        this.textHorizontalAlignment = value;
        this.Invalidate();
      }
    }

    [Description("テキストの垂直位置")]
    [DefaultValue(FlatButton.TextAlignment.Auto)]
    [Browsable(true)]
    [Category("FlatButton")]
    public TextAlignment TextVerticalAlignment
    {
      get
      {
        return this.textVerticalAlignment;
      }
      set
      {
        this.textVerticalAlignment = value;
        this.Invalidate();
      }
    }

    [Category("FlatButton")]
    [Browsable(true)]
    [Description("チェック")]
    [DefaultValue(false)]
    public bool Checked
    {
      get
      {
        return this.@checked;
      }
      set
      {
        // Guarding on equality keeps repeated sets from repainting and from raising CheckedChange.
        if (this.@checked != value)
        {
          this.@checked = value;
          this.Invalidate();
          this.OnCheckedChange(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// No redraw is needed here because the value only matters when the next click is handled.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(false)]
    [Category("FlatButton")]
    [Description("クリックされたときに、自動的に押された状態および押されていない状態で表示するかどうかを示す値を取得または設定します。")]
    public bool CheckOnClick
    {
      get
      {
        return this.checkOnClick;
      }
      set
      {
        this.checkOnClick = value;
      }
    }

    [Description("無効かつチェック時にチェックで表示するかどうかを示す値を取得または設定します。")]
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool ShowDisableChecked
    {
      get
      {
        return this.showDisableChecked;
      }
      set
      {
        this.showDisableChecked = value;
        this.Invalidate();
      }
    }

    [DefaultValue(false)]
    [Category("FlatButton")]
    [Description("色アイコンを表示するかを取得または設定します。イメージとは排他利用となります。")]
    [Browsable(true)]
    public bool ShowColorIcon
    {
      get
      {
        return this.showColorIcon;
      }
      set
      {
        this.showColorIcon = value;
        this.Invalidate();
      }
    }

    public Color IconColor
    {
      get
      {
        return this.iconColor;
      }
      set
      {
        this.iconColor = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// Always reports false and ignores the setter, so the label never resizes to its text and the
    /// size comes from DefaultSize or layout.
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

    protected bool IsHot
    {
      get
      {
        return hot;
      }
    }

    protected bool IsMouseDown
    {
      get
      {
        return mouseDown;
      }
    }

    protected override Size DefaultSize
    {
      get
      {
        return new Size(80, 22);
      }
    }

    protected override Padding DefaultMargin
    {
      get
      {
        return new Padding(0);
      }
    }

    /// <summary>
    /// Four pixels on each side, which GetBounds removes before it places the image and text.
    /// </summary>
    protected override Padding DefaultPadding
    {
      get
      {
        return new Padding(4);
      }
    }

    public virtual string GetHelpTopic()
    {
      return helpTopic;
    }

    public virtual string GetButtonText()
    {
      return this.buttonText;
    }

    /// <summary>
    /// Resolution order: when ShowImage is off the result is null; otherwise a Label.Image that is
    /// set wins, and only then is the cached resource image used.
    /// </summary>
    public virtual Image GetButtonImage()
    {
      if (!this.showImage)
        return null;
      Image image = this.Image;
      if (image == null)
      {
        if (this.imageCache == null)
        {
          if (!string.IsNullOrEmpty(this.buttonImageKey))
          {
            string name = this.buttonImageKey;
            if (this.LargeImage)
              name = name + "_L";
            try
            {
              // Loads from the "SelveFen.Forms.Resource" resources of the assembly that defines
              // the runtime type, so a subclass in another assembly looks in its own resources. A
              // missing name yields null, and any exception is swallowed, so the button draws
              // without an image instead of failing.
              this.imageCache = new System.Resources.ResourceManager("SelveFen.Forms.Resource", this.GetType().Assembly).GetObject(name) as Image;
            }
            catch (Exception)
            {
            }
            if (this.imageCache != null)
            {
              // Uses the smaller of the two axis factors so the aspect ratio is kept. For example,
              // a 16x16 image at factor (1.5, 1.25) uses 1.25 and becomes 20x20.
              float scale = System.Math.Min(this.scaleFactor.Width, this.scaleFactor.Height);
              int width = (int) DotCAD.Math.Calc.Round(this.imageCache.Width * (double) scale, 0);
              int height = (int) DotCAD.Math.Calc.Round(this.imageCache.Height * (double) scale, 0);
              // The scaled bitmap replaces the loaded image in the cache, so the resource is read
              // and scaled once per load rather than on each paint.
              Bitmap bitmap = new Bitmap(width, height);
              Graphics g = Graphics.FromImage(bitmap);
              if (g != null)
              {
                g.InterpolationMode = InterpolationMode.Default;
                g.DrawImage(this.imageCache, 0, 0, width, height);
                this.imageCache = bitmap;
              }
            }
          }
        }
        image = this.imageCache;
      }
      return image;
    }

    /// <summary>
    /// Runs the same layout as painting over ClientRectangle and keeps only the text rectangle.
    /// </summary>
    public Rectangle GetTextBounds()
    {
      Rectangle bounds = this.ClientRectangle;
      Rectangle imageBounds;
      Rectangle textBounds;
      Rectangle arrowBounds;
      this.GetBounds(bounds, out imageBounds, out textBounds, out arrowBounds);
      return textBounds;
    }

    /// <summary>
    /// Returns how many pixels the text, measured as one line with no width limit, extends past the
    /// text rectangle, or 0 if it fits. For example, text 120 wide in a 72-wide rectangle gives 48.
    /// </summary>
    public int GetTextOverLength()
    {
      Rectangle bounds = this.GetTextBounds();
      TextFormatFlags textFormatFlags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
      // Without mnemonics an ampersand is measured as a literal character, matching what DrawText
      // shows.
      if(!this.UseMnemonic)
      {
        textFormatFlags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
      }
      Size proposedSize = new Size(int.MaxValue, int.MaxValue);
      Size size = TextRenderer.MeasureText(GetButtonText(), this.Font, proposedSize, textFormatFlags);
      int width = size.Width;
      if (width <= bounds.Width)
        return 0;
      return width - bounds.Width;
    }

    /// <summary>
    /// Refresh paints the toggled state at once, before ButtonClick handlers run and possibly block
    /// the UI thread.
    /// </summary>
    protected virtual void OnButtonClick(EventArgs e)
    {
      if (checkOnClick)
      {
        this.Checked = !this.Checked;
        this.Refresh();
      }
      this.ButtonClick?.Invoke(this, e);
    }

    protected virtual void OnCheckedChange(EventArgs e)
    {
      this.CheckedChange?.Invoke(this, e);
    }

    /// <summary>
    /// Label's own painting is never called, so Label.Text is not drawn. The state precedence is
    /// Disabled, then checked (drawn as Pressed), then hot (Pressed while the mouse is held down),
    /// then Normal.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      Rectangle bounds = this.ClientRectangle;
      ControlPaint.FillRectangle(e.Graphics, bounds, this.BackColor);
      ButtonState state;
      if (!this.Enabled)
      {
        state = ButtonState.Disabled;
      }
      else if (this.@checked)
      {
        state = ButtonState.Pressed;
      }
      else if (this.hot)
      {
        state = !this.mouseDown ? ButtonState.Hot : ButtonState.Pressed;
      }
      else
      {
        state = ButtonState.Normal;
      }
      Rectangle imageBounds;
      Rectangle textBounds;
      Rectangle arrowBounds;
      // Paint order matters: the border goes first, then the arrow, then the image or colour icon
      // (the image wins when both flags are set), and the text goes last so it is drawn on top.
      this.GetBounds(bounds, out imageBounds, out textBounds, out arrowBounds);
      this.DrawBorder(e.Graphics, bounds, state);
      if (this.dropDownButton)
        this.DrawDropDown(e.Graphics, arrowBounds, state);
      if (this.showImage)
      {
        this.DrawImage(e.Graphics, imageBounds, state);
      }
      else if (this.showColorIcon)
      {
        this.DrawColorIcon(e.Graphics, imageBounds, state);
      }
      if (!this.showText)
        return;
      this.DrawText(e.Graphics, textBounds, state);
    }

    /// <summary>
    /// hot tracks whether the pointer is over the client area; Refresh runs only when that changes,
    /// not on every move.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      bool inside = this.ClientRectangle.Contains(e.Location);
      if (this.hot == inside)
        return;
      this.hot = inside;
      this.Refresh();
    }

    /// <summary>
    /// Clearing mouseDown here means a press that leaves the control raises no click on release.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      if (!hot && !mouseDown)
        return;
      this.mouseDown = false;
      this.hot = false;
      this.Refresh();
    }

    /// <summary>
    /// A press only counts while hot, so the button needs a mouse move inside it before a left
    /// press is accepted.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (e.Button != MouseButtons.Left || !this.hot)
        return;
      this.mouseDown = true;
      this.Refresh();
    }

    /// <summary>
    /// A click needs a recorded left press and the pointer still inside at release. hot is cleared
    /// here, so the hover look returns only after the next mouse move.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (e.Button != MouseButtons.Left || !this.mouseDown)
        return;
      bool wasHot = this.hot;
      this.mouseDown = false;
      this.hot = false;
      if (wasHot && this.Enabled)
      {
        // When CheckOnClick is set, this Refresh is skipped because OnButtonClick refreshes after
        // toggling.
        if (!this.checkOnClick)
          this.Refresh();
        this.OnButtonClick(EventArgs.Empty);
      }
      else
        this.Refresh();
    }

    protected override bool ProcessMnemonic(char charCode)
    {
      // A mnemonic fires a click without the mouse. It matches against the drawn ButtonText, and
      // needs a parent form.
      if (!this.UseMnemonic || !this.Enabled || (this.TopLevelControl == null || !Control.IsMnemonic(charCode, this.GetButtonText())))
        return false;
      // Mnemonic clicks go through the same path as mouse clicks, so CheckOnClick toggling applies
      // to them as well.
      this.OnButtonClick(EventArgs.Empty);
      return true;
    }

    /// <summary>
    /// Stores the latest factor as given, not multiplied with earlier ones; image scaling and the
    /// drop-down arrow sizes in GetBounds read it.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
      base.ScaleControl(factor, specified);
      this.scaleFactor = factor;
    }

    /// <summary>
    /// The text and image rectangles both start as the padded client area. If text is shown with an
    /// image or icon, the image takes a strip at the left (or at the top when Vertical) and the
    /// text gets the rest minus a 1-pixel gap. For example, with width 80, padding 4 and a 16-pixel
    /// image, the text gets X 21 and width 55.
    /// </summary>
    private void GetBounds(Rectangle bounds, out Rectangle imageBounds, out Rectangle textBounds, out Rectangle arrowBounds)
    {
      textBounds = bounds;
      textBounds.X += this.Padding.Left;
      textBounds.Y += this.Padding.Top;
      textBounds.Width -= this.Padding.Horizontal;
      textBounds.Height -= this.Padding.Vertical;
      imageBounds = textBounds;
      arrowBounds = bounds;
      if (this.showText)
      {
        if (this.showImage || this.showColorIcon)
        {
          int width;
          int height;
          Image image = this.GetButtonImage();
          if(image != null)
          {
            width = image.Width;
            height = image.Height;
          }
          else
          {
            // With no image loaded (a colour icon, or an image that failed to load), a 16 or 32
            // square is reserved and scaled, so 32 at scale 1.5 reserves 48.
            width = this.LargeImage ? 32 : 16;
            float scale = System.Math.Min(this.scaleFactor.Width, this.scaleFactor.Height);
            width = (int) DotCAD.Math.Calc.Round(width * (double) scale, 0);
            height = width;
          }
          if(this.vertical)
          {
            imageBounds.Height = height;
            textBounds.Y = textBounds.Y + height + 1;
            textBounds.Height = textBounds.Height - height - 1;
          }
          else
          {
            imageBounds.Width = width;
            textBounds.X = textBounds.X + width + 1;
            textBounds.Width = textBounds.Width - width - 1;
          }
        }
      }
      // arrowBounds starts as the whole client rectangle, so with no text, image or icon shown the
      // arrow is centred in the full button.
      if (this.dropDownButton)
      {
        if (this.showText && (this.showImage || this.showColorIcon))
        {
          if (this.vertical)
          {
            if (this.dropDownMarkAlignmentBottom)
            {
              // The arrow strip is 17 pixels at scale 1 and the text loses 14, with the bottom
              // padding added back. For example, text height 14 becomes 4 + (14 - 14) = 4.
              int textTrimSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Height * 14.0);
              int arrowAreaSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Height * 17.0);
              arrowBounds.Y = bounds.Bottom - arrowAreaSize;
              arrowBounds.Height = arrowAreaSize;
              textBounds.Height = this.Padding.Bottom + (textBounds.Height - textTrimSize);
            }
            else
            {
              // Vertical layout with the arrow at the side: the arrow takes the right-hand 17
              // scaled pixels and spans only the text's vertical range below the image.
              int textTrimSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Width * 14.0);
              int arrowAreaSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Width * 17.0);
              arrowBounds.X = bounds.Right - arrowAreaSize;
              arrowBounds.Y = textBounds.Y;
              arrowBounds.Width = arrowAreaSize;
              arrowBounds.Height = textBounds.Height;
              textBounds.Width = this.Padding.Right + (textBounds.Width - textTrimSize);
            }
          }
          else if (this.dropDownMarkAlignmentBottom)
          {
            int textTrimSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Height * 14.0);
            int arrowAreaSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Height * 17.0);
            // Horizontal layout with the arrow at the bottom: the arrow strip spans the text's
            // width and sits at the bottom edge of the client area.
            arrowBounds.X = textBounds.X;
            arrowBounds.Y = bounds.Bottom - arrowAreaSize;
            arrowBounds.Width = textBounds.Width;
            arrowBounds.Height = arrowAreaSize;
            textBounds.Height = this.Padding.Bottom + (textBounds.Height - textTrimSize);
          }
          else
          {
            // Horizontal layout with the arrow at the side: the arrow spans the full client
            // height. With scale 1 and text width 55, the text width becomes 4 + (55 - 14) = 45
            // and the arrow starts at X 63.
            int textTrimSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Width * 14.0);
            int arrowAreaSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Width * 17.0);
            arrowBounds.X = bounds.Right - arrowAreaSize;
            arrowBounds.Width = arrowAreaSize;
            textBounds.Width = this.Padding.Right + (textBounds.Width - textTrimSize);
          }
        }
        else if(this.showText || this.showImage || this.showColorIcon)
        {
          if (this.dropDownMarkAlignmentBottom)
          {
            int textTrimSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Height * 14.0);
            int arrowAreaSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Height * 17.0);
            arrowBounds.Y = bounds.Bottom - arrowAreaSize;
            arrowBounds.Height = arrowAreaSize;
            textBounds.Height = this.Padding.Bottom + (textBounds.Height - textTrimSize);
            imageBounds.Height = this.Padding.Bottom + (imageBounds.Height - textTrimSize);
          }
          else
          {
            int textTrimSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Width * 14.0);
            int arrowAreaSize = (int) DotCAD.Math.Calc.Round(this.scaleFactor.Width * 17.0);
            arrowBounds.X = bounds.Right - arrowAreaSize;
            arrowBounds.Width = arrowAreaSize;
            textBounds.Width = this.Padding.Right + (textBounds.Width - textTrimSize);
            imageBounds.Width = this.Padding.Right + (imageBounds.Width - textTrimSize);
          }
        }
      }
    }

    /// <summary>
    /// Hot and Pressed always get a themed button face, even in flat style. A disabled button that
    /// is checked, with ShowDisableChecked set, is drawn pressed. Otherwise flat style draws no
    /// border at all and leaves just the background fill.
    /// </summary>
    private void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      if (state == ButtonState.Hot)
      {
        ButtonRenderer.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
      }
      else if (state == ButtonState.Pressed)
      {
        ButtonRenderer.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Pressed);
      }
      else if (state == ButtonState.Disabled && this.showDisableChecked && this.@checked)
      {
        ButtonRenderer.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Pressed);
      }
      else 
      {
        if(this.flatStyle)
          return;
        if(state == ButtonState.Disabled)
          ButtonRenderer.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
        else
          ButtonRenderer.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
      }
    }

    /// <summary>
    /// Centres the image at its own pixel size inside the rectangle, without scaling it; the
    /// disabled look comes from ControlPaint using BackColor.
    /// </summary>
    private void DrawImage(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      Image image = this.GetButtonImage();
      if (image == null)
        return;
      int x = bounds.X + (bounds.Width - image.Width) / 2;
      int y = bounds.Y + (bounds.Height - image.Height) / 2;
      if (state == ButtonState.Disabled)
        System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, image, x, y, this.BackColor);
      else
        graphics.DrawImage(image, x, y, image.Width, image.Height);
    }

    /// <summary>
    /// The swatch is 14 or 30 pixels wide with a height of 80 percent truncated (11 or 24), and is
    /// not scaled by scaleFactor. It is filled with IconColor and outlined in ForeColor.
    /// </summary>
    private void DrawColorIcon(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      if (this.IconColor.IsEmpty)
        return;
      Rectangle rectangle = new Rectangle();
      rectangle.Width = this.largeImage ? 30 : 14;
      rectangle.Height = (int) (rectangle.Width * 0.8);
      rectangle.X = (bounds.Width - rectangle.Width) / 2 + bounds.X;
      rectangle.Y = (bounds.Height - rectangle.Height) / 2 + bounds.Y;
      ControlPaint.FillRectangle(graphics, rectangle, this.IconColor);
      ControlPaint.DrawRectangle(graphics, rectangle, this.ForeColor);
    }

    private void DrawText(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      Color color;
      if (state == ButtonState.Disabled)
      {
        color = SystemColors.GrayText;
      }
      else
      {
        color = this.ForeColor;
      }
      // WordBreak and EndEllipsis are always set, so long text wraps and is cut with an ellipsis.
      // Near, and Auto when not vertical, keep the default left alignment.
      TextFormatFlags textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
      switch (textHorizontalAlignment)
      {
        case TextAlignment.Auto:
          if (this.vertical)
          {
            textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
          }

          break;
        case TextAlignment.Near:

          break;
        case TextAlignment.Center:
          textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;

          break;
        case TextAlignment.Far:
          textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.Right | TextFormatFlags.WordBreak;

          break;
      }
      switch (textVerticalAlignment)
      {
        case TextAlignment.Auto:
          textFormatFlags |= TextFormatFlags.VerticalCenter;
          break;
        case TextAlignment.Near:
          break;
        case TextAlignment.Center:
          textFormatFlags |= TextFormatFlags.VerticalCenter;

          break;
        case TextAlignment.Far:
          textFormatFlags |= TextFormatFlags.Bottom;

          break;
      }
      // Without mnemonics, an ampersand is drawn literally instead of underlining the next
      // character.
      if (!base.UseMnemonic)
      {
        textFormatFlags |= TextFormatFlags.NoPrefix;
      }
      if (this.showColorIcon)
      {
        textFormatFlags |= TextFormatFlags.TextBoxControl;
      }
      TextRenderer.DrawText(graphics, this.GetButtonText(), Font, bounds, color, textFormatFlags);
    }

    /// <summary>
    /// When the body is flat but the arrow is not, the arrow area gets its own Normal or Disabled
    /// face. In Hot and Pressed, DrawBorder has already drawn the whole face, so nothing extra is
    /// added.
    /// </summary>
    private void DrawDropDown(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      Color color;
      if (state == ButtonState.Disabled)
      {
        color = SystemColors.GrayText;
      }
      else
      {
        color = this.ForeColor;
      }
      if (this.flatStyle && !this.dropDownButtonFlatStyle)
      {
        if (state == ButtonState.Disabled)
          ButtonRenderer.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
        else if(state == ButtonState.Normal)
          ButtonRenderer.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
      }
      // The glyph is centred on the assumption that it occupies 11x11 pixels.
      int x = bounds.X + (bounds.Width - 11) / 2;
      int y = bounds.Y + (bounds.Height - 11) / 2;
      ControlPaint.DrawDropDownIcon(graphics, color, x, y);
    }

    /// <summary>
    /// Starts at (1, 1) and is replaced by each ScaleControl call.
    /// </summary>
    private SizeF scaleFactor;
    private System.Windows.Forms.VisualStyles.PushButtonState buttonState;
    private string helpTopic;
    private string buttonText;
    private string buttonImageKey;
    private bool flatStyle;
    private bool dropDownButtonFlatStyle;
    private bool showText;
    private bool showImage;
    private bool largeImage;
    private bool vertical;
    private bool dropDownButton;
    private bool dropDownMarkAlignmentBottom;
    private TextAlignment textHorizontalAlignment;
    private TextAlignment textVerticalAlignment;
    private bool @checked;
    private bool checkOnClick;
    private bool showDisableChecked;
    private bool showColorIcon;
    private Color iconColor;
    /// <summary>
    /// hot means the pointer is over the control; mouseDown means a left press began while hot.
    /// Both are set and cleared only by the mouse handlers.
    /// </summary>
    private bool hot;
    private bool mouseDown;
    /// <summary>
    /// null means not loaded yet. A failed load leaves it null, so the load is tried again on every
    /// GetButtonImage call.
    /// </summary>
    private Image imageCache;
  }
}
