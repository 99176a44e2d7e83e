/*
 * Draws a toolbar-style push button by fully owner-painting a Label. The mouse handlers keep two
 * flags, hot and mouseDown, and OnPaint combines them with Enabled and Checked into one nested
 * ButtonState value. GetBounds then splits the client area into image, text and drop-down arrow
 * rectangles. The border, arrow, image or colour swatch, and text are drawn in that order. A left
 * click released over the enabled button, or a matching mnemonic, goes through OnButtonClick,
 * which can toggle Checked before raising ButtonClick. The factor recorded by ScaleControl sizes
 * the drop-down area.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DotCAD.Math;
using System.Runtime.InteropServices;
using System.Windows.Forms.VisualStyles;

namespace SelveFen
{
    /// <summary>
    /// ツールバーのボタンのコントロールです。
    /// </summary>
    [Designer(typeof(SelveFen.FlatButtonDesigner))]
    public class FlatButton : System.Windows.Forms.Label
    {
        #region フィールド

        /// <summary>
        /// スケールファクターです。
        /// </summary>
        SizeF scaleFactor;

        /// <summary>
        /// ボタンの状態です。
        /// </summary>
        PushButtonState buttonState;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public FlatButton() {
            // Stays 1 by 1 until ScaleControl reports a factor, so by default the drop-down area
            // uses the unscaled 14 and 17 pixel sizes in GetBounds.
            scaleFactor = new SizeF(1f, 1f);
            buttonState = PushButtonState.Normal;
            helpTopic = "";
            buttonText = "";
            buttonImageKey = "";
            flatStyle = true;
            dropDownButtonFlatStyle = true;
            showText = true;
            // Color.Empty makes DrawColorIcon draw nothing, even when ShowColorIcon is true, until
            // a real colour is assigned.
            IconColor = Color.Empty;
        }
        #endregion

        #region プロパティ

        string helpTopic;
        /// <summary>
        /// ヘルプのトピックを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("ヘルプのトピック")]
        [DefaultValue("")]
        [Browsable(true)]
        public string HelpTopic {
            get { return helpTopic; }
            // No Invalidate here, because the help topic is never drawn.
            set { helpTopic = value; }
        }

        string buttonText;
        /// <summary>
        /// ボタンのテキストを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [DefaultValue("")]
        [Browsable(true)]
        [Localizable(true)]
        [Description("ボタンのテキスト")]
        public string ButtonText {
            get { return buttonText; }
            set {
                // Every setter that affects layout or appearance calls Invalidate so the next
                // paint uses the new value; painting reads the text back through the overridable
                // GetButtonText.
                buttonText = value;
                this.Invalidate();
            }
        }
        string buttonImageKey;
        /// <summary>
        /// ボタンのイメージキーを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("ボタンのイメージキー")]
        [DefaultValue("")]
        [Browsable(true)]
        public string ButtonImageKey {
            get { return buttonImageKey; }
            set {
                buttonImageKey = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// フラットスタイルを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("フラットスタイル")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool FlatStyle {
            get { return flatStyle; }
            set {
                flatStyle = value;
                this.Invalidate();
            }
        }
        bool flatStyle;

        /// <summary>
        /// ドロップダウンボタンのフラットスタイルを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("ドロップダウンボタンフラットスタイル")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool DropDownButtonFlatStyle {
            get { return dropDownButtonFlatStyle; }
            set {
                dropDownButtonFlatStyle = value;
                this.Invalidate();
            }
        }
        bool dropDownButtonFlatStyle;

    /// <summary>
    /// テキストを表示するかを取得または設定します。
    /// </summary>
    [Category(nameof(FlatButton))]
        [Description("テキストの表示非表示")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool ShowText {
            get { return showText; }
            set {
                showText = value;
                this.Invalidate();
            }
        }
        bool showText;

        /// <summary>
        /// イメージを表示するかを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("イメージの表示非表示")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool ShowImage {
            get { return showImage; }
            set {
                showImage = value;
                this.Invalidate();
            }
        }
        bool showImage;

        /// <summary>
        /// 32X32、16X16を取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("32X32・16X16")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool LargeImage {
            // Only matters when no real image is available, where it picks the 32 or 16 pixel
            // placeholder area in GetBounds and the swatch size in DrawColorIcon.
            get { return largeImage; }
            set {
                largeImage = value;
                this.Invalidate();
            }
        }
        bool largeImage;

        /// <summary>
        /// 横型、縦型に配置するかを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("縦型・横型")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool Vertical {
            // Read by GetBounds to stack the image above the text instead of beside it, and by
            // DrawText to centre the text horizontally under TextAlignment.Auto.
            get { return vertical; }
            set {
                vertical = value;
                this.Invalidate();
            }
        }
        bool vertical;

        /// <summary>
        /// ドロップダウンボタンかを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("ドロップダウンボタン")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool DropDownButton {
            get { return dropDownButton; }
            set {
                dropDownButton = value;
                this.Invalidate();
            }
        }
        bool dropDownButton;

        /// <summary>
        /// ドロップダウンマークの位置を指定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("ドロップダウンマークを下に配置")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool DropDownMarkAlignmentBottom {
            // Switches every drop-down layout branch in GetBounds between a strip along the bottom
            // edge and a strip along the right edge.
            get { return dropDownMarkAlignmentBottom; }
            set {
                dropDownMarkAlignmentBottom = value;
                this.Invalidate();
            }
        }
        bool dropDownMarkAlignmentBottom;

        /// <summary>
        /// テキストの配置を指定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("テキストの水平位置")]
        [DefaultValue(TextAlignment.Auto)]
        [Browsable(true)]
        public TextAlignment TextHorizontalAlignment {
            get { return textHorizontalAlignment; }
            set {
                textHorizontalAlignment = value;
                this.Invalidate();
            }
        }
        TextAlignment textHorizontalAlignment;

        /// <summary>
        /// テキストの配置を指定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("テキストの垂直位置")]
        [DefaultValue(TextAlignment.Auto)]
        [Browsable(true)]
        public TextAlignment TextVerticalAlignment {
            get { return textVerticalAlignment; }
            set {
                textVerticalAlignment = value;
                this.Invalidate();
            }
        }
        TextAlignment textVerticalAlignment;

        /// <summary>
        /// チェックを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("チェック")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool Checked {
            get { return @checked; }
            set {
                // The equality check keeps CheckedChange from firing when the same value is
                // assigned again; the repaint is requested before handlers run.
                if(@checked != value) {
                    @checked = value;
                    this.Invalidate();
                    OnCheckedChange(EventArgs.Empty);
                }
            }
        }
        bool @checked;

        /// <summary>
        /// クリックされたときにチェック状態を切り替えるかを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("クリックされたときに、自動的に押された状態および押されていない状態で表示するかどうかを示す値を取得または設定します。")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool CheckOnClick {
            get { return checkOnClick; }
            set {
                // No Invalidate, because this flag only changes what OnButtonClick does, not what
                // is drawn.
                checkOnClick = value;
            }
        }
        bool checkOnClick;

        /// <summary>
        /// 無効かつチェック時にチェックするかを取得または設定します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("無効かつチェック時にチェックで表示するかどうかを示す値を取得または設定します。")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool ShowDisableChecked {
            get { return showDisableChecked; }
            set {
                // Read only by DrawBorder, where a disabled and checked button is then framed as
                // pressed instead of flat or disabled.
                showDisableChecked = value;
                this.Invalidate();
            }
        }
        bool showDisableChecked;
        /// <summary>
        /// 色アイコンを表示するかを取得または設定します。イメージとは排他利用となります。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("色アイコンを表示するかを取得または設定します。イメージとは排他利用となります。")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool ShowColorIcon {
            get { return showColorIcon; }
            set {
                // If ShowImage is also true, OnPaint draws the image and skips the swatch, though
                // GetBounds reserves the same image area for either one.
                showColorIcon = value;
                this.Invalidate();
            }
        }
        bool showColorIcon;
        /// <summary>
        /// 色アイコンの色を取得または設定します。
        /// </summary>
        public Color IconColor {
            get { return iconColor; }
            set {
                iconColor = value;
                this.Invalidate();
            }
        }
        Color iconColor;

        #region 使用できないプロパティ
        /// <summary>
        /// Always reports false and ignores assignments, so the Label base class never resizes the
        /// control to fit its text.
        /// </summary>
        public override bool AutoSize {
            get { return false; }
            set {

            }
        }
        /// <summary>
        /// マウスがコントロール移動しているか
        /// </summary>
        protected bool IsHot {
            // Read-only so derived classes can react to hover, for example when choosing a
            // state-dependent image in GetButtonImage.
            get { return hot; }
        }
        /// <summary>
        /// マウスが押されたか
        /// </summary>
        protected bool IsMouseDown {
            get { return mouseDown; }
        }
        bool hot;
        bool mouseDown;
        /// <summary>
        /// With the default 4 pixel padding, this 80 by 22 size leaves a 72 by 14 pixel text area,
        /// as traced in GetBounds.
        /// </summary>
        protected override Size DefaultSize {
            get { return new Size(80, 22); }
        }
        protected override Padding DefaultMargin {
            get { return new Padding(0); }
        }
        protected override Padding DefaultPadding {
            get { return new Padding(4); }
        }
        #endregion

        #endregion

        #region イベント
        /// <summary>
        /// ボタンクリック時に発生します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("ボタンクリック")]
        public event EventHandler ButtonClick;
        /// <summary>
        /// チェック状態変更時に発生します。
        /// </summary>
        [Category(nameof(FlatButton))]
        [Description("チェックの切り替え")]
        public event EventHandler CheckedChange;
        #endregion

        #region "public メソッド"

        /// <summary>
        /// ヘルプファイルに指定するトピックを取得します。。
        /// </summary>
        public virtual string GetHelpTopic() {
            return this.helpTopic;
        }

        /// <summary>
        /// ボタンの表面上に表示するテキストを取得します。
        /// </summary>
        public virtual string GetButtonText() {
            return this.buttonText;
        }

        /// <summary>
        /// ボタンの表面上に表示するイメージを取得します。継承先で置き換える場合は、ボタンの状態によってイメージを切り替えることになります。
        /// </summary>
        public virtual System.Drawing.Image GetButtonImage() {
            // With ShowImage off this returns null, so GetBounds falls back to the 16 or 32 pixel
            // placeholder size for a colour swatch.
            if(this.showImage == false) {
                return null;
            }

            return this.Image;
        }

        /// <summary>
        /// テキストが配置されるボタンの表面の範囲を取得します。
        /// </summary>
        public Rectangle GetTextBounds() {
            // Uses the same GetBounds call as OnPaint, so the result matches where DrawText
            // actually draws, including the space taken by an image or drop-down mark.
            var rect = this.ClientRectangle;   // ボタンの表面（境界線内）
            Rectangle[] bounds = { new Rectangle(), new Rectangle(), new Rectangle() };
            var imageBounds = bounds[0];
            var textBounds = bounds[1];

            // Only the text rectangle is kept; the image and arrow rectangles are discarded.
            this.GetBounds(rect, out bounds[0], out textBounds, out bounds[2]);

            return textBounds;
        }

        /// <summary>
        /// ボタンのテキストが長すぎてはみ出した部分の長さ。
        /// </summary>
        /// <returns>0＝はみ出し部分なし。1以上＝はみ出した大きさ。</returns>
        public int GetTextOverLength() {
            var textBounds = this.GetTextBounds();
            // Measured as a single line, so the result is the width the whole string needs without
            // wrapping, even though DrawText itself allows word breaks.
            var textFlags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;   // テキスト描画オプション
            if(this.UseMnemonic == false) {
                // Without NoPrefix an ampersand is treated as a mnemonic marker and not measured,
                // which matches how DrawText renders the same text.
                textFlags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter; ;
            }

            // An unbounded proposed size keeps MeasureText from limiting the measured width.
            Size proposedSize = new Size(Int32.MaxValue, Int32.MaxValue);
            Size size = TextRenderer.MeasureText(this.GetButtonText(), this.Font, proposedSize, textFlags);
            var w = size.Width;

            // Example: text measuring 120 pixels in a 72 pixel text area returns 48; text that
            // fits returns 0, never a negative number.
            if(w <= textBounds.Width) {
                return 0;
            } else {
                return w - textBounds.Width;
            }
        }

        #endregion

        #region "protected メソッド"

        /// <summary>
        /// ボタンクリック時の処理です。
        /// </summary>
        protected virtual void OnButtonClick(EventArgs e) {
            // Checked is toggled before ButtonClick is raised, so CheckedChange fires first and
            // ButtonClick handlers already see the new state; Refresh paints immediately instead
            // of waiting for the queued invalidation.
            if(checkOnClick) {
                ///クリック時にチェック
                this.Checked = !this.Checked;
                this.Refresh();
            }
            if(ButtonClick != null) { ButtonClick(this, e); }
        }
        /// <summary>
        /// チェック状態切り替え時の処理です。
        /// </summary>
        protected virtual void OnCheckedChange(EventArgs e) {
            if(CheckedChange != null) { CheckedChange(this, e); }
        }
        #endregion

        #region イベント オーバーライド
        /// <summary>
        /// 描画処理
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            // The whole client area is cleared first because in flat style the Normal and Disabled
            // states draw no frame over it.
            ControlPaint.FillRectangle(e.Graphics, this.ClientRectangle, this.BackColor);

            // Priority is Disabled, then Checked, then a hot press, then hot, then Normal; so a
            // checked button stays pressed-looking regardless of the mouse, and the initial value
            // is always overwritten.
            var state = ButtonState.Pressed;
            if(!this.Enabled) {
                state = ButtonState.Disabled;
            } else if(this.@checked) {
                state = ButtonState.Pressed;
            } else if(hot) {
                if(mouseDown) {
                    state = ButtonState.Pressed;
                } else {
                    state = ButtonState.Hot;
                }
            } else {
                state = ButtonState.Normal;
            }

            var rect = this.ClientRectangle;   // ボタンの表面（境界線内）
            Rectangle[] bounds = { new Rectangle(), new Rectangle(), new Rectangle() };
            var imageBounds = bounds[0];
            var textBounds = bounds[1];
            var arrowBounds = bounds[2];

            // Layout is recomputed on every paint, so resizes and property changes need no cached
            // rectangles.
            this.GetBounds(rect, out imageBounds, out textBounds, out arrowBounds);
            DrawBorder(e.Graphics, rect, state);

            // Order matters: the border is drawn first, then the arrow with its optional own
            // frame, then the image or swatch, and the text last so it sits on top.
            if(this.dropDownButton) {
                this.DrawDropDown(e.Graphics, arrowBounds, state);
            }
            // The image takes precedence over the colour swatch when both flags are set.
            if(this.showImage) {
                DrawImage(e.Graphics, imageBounds, state);
            } else if(this.showColorIcon) {
                DrawColorIcon(e.Graphics, imageBounds, state);
            }
            if(this.showText) {
                DrawText(e.Graphics, textBounds, state);
            }
        }

        /// <summary>
        /// マウス移動処理
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            var p = e.Location;
            var rect = this.ClientRectangle;
            // Refresh runs only when the hover state flips, not on every mouse move.
            var contains = rect.Contains(p);

            // Dragging out of the client rectangle while held clears hot, so the button is drawn
            // raised and OnMouseUp will not treat the release as a click.
            if(hot != contains) {
                hot = contains;
                this.Refresh();
            }
        }

        /// <summary>
        /// マウスがコントロールを抜けた時の処理
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);

            // Leaving also cancels a pending press, so a release after the pointer has left never
            // counts as a click.
            if(hot || mouseDown) {
                mouseDown = false;
                hot = false;
                this.Refresh();
            }
        }

        /// <summary>
        /// マウスボタンが押されたときの処理
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);

            // Only a left press that starts while hot arms a click; other mouse buttons are
            // ignored.
            if(e.Button == MouseButtons.Left && hot) {
                mouseDown = true;
                this.Refresh();
            }
        }
        /// <summary>
        /// マウスボタンが上がった時の処理
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);

            // Both flags are cleared before OnButtonClick, so the repaint that follows shows the
            // released look.
            if(e.Button == MouseButtons.Left && mouseDown) {
                var inClient = hot;
                mouseDown = false;
                hot = false;

                if(inClient && this.Enabled) {
                    // With CheckOnClick, OnButtonClick refreshes after toggling, so refreshing
                    // here as well would paint twice.
                    if(!this.checkOnClick) {
                        this.Refresh();
                    }
                    OnButtonClick(EventArgs.Empty);
                } else {
                    // A release outside the button or on a disabled button only repaints the
                    // released state; no event is raised.
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// ニーモニック比較の処理
        /// </summary>
        protected override bool ProcessMnemonic([MarshalAs(UnmanagedType.U2)]char charCode) {
            // The mnemonic is matched against the drawn button text. It fires the same click path as a
            // mouse click, including the CheckOnClick toggle.
            if(this.UseMnemonic && this.Enabled && this.TopLevelControl != null && Label.IsMnemonic(charCode, this.GetButtonText())) {
                this.OnButtonClick(EventArgs.Empty);
                // Returning true reports the key as handled, so it is not offered to other
                // controls.
                return true;
            }

            // False lets the form keep looking for another control with this mnemonic.
            return false;
        }

        /// <summary>
        /// スケーリング時にファクターを保持しておきます。
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
            base.ScaleControl(factor, specified);
            // The latest factor replaces the previous one instead of being multiplied in; for
            // example, a factor of 2 gives a 28 pixel mark and a 34 pixel arrow strip in
            // GetBounds.
            scaleFactor = factor;
        }
        #endregion

        #region "private メソッド"

        /// <summary>
        /// ボタンの各種配置範囲を決定します。
        /// </summary>
        /// <param name="bounds">ボタンの外限界</param>
        /// <param name="imageBounds">イメージの範囲</param>
        /// <param name="textBounds">テキストの範囲</param>
        /// <param name="arrowBounds">矢印部の範囲</param>
        void GetBounds(Rectangle bounds, out Rectangle imageBounds, out Rectangle textBounds, out Rectangle arrowBounds) {
            //テキスト用
            textBounds = bounds;
            // Padding is removed on all sides: an 80 by 22 client area with padding 4 gives a text
            // rectangle at (4, 4), 72 by 14.
            textBounds.X += this.Padding.Left;
            textBounds.Y += this.Padding.Top;
            textBounds.Width -= this.Padding.Horizontal;
            textBounds.Height -= this.Padding.Vertical;

            //イメージ用
            imageBounds = textBounds;

            //矢印部用
            arrowBounds = bounds;

            //余白調整
            if(this.showText) {
                // Image space is carved out only when text is also shown; with text hidden, the
                // image keeps the whole padded area and is centred in it.
                if(this.showImage || showColorIcon) {
                    var imge = this.GetButtonImage();
                    int iw, ih; //イメージのサイズ
                    // A real image gives its own size; otherwise, as with a colour swatch, a 32 or
                    // 16 pixel square is reserved.
                    if(imge != null) {
                        //イメージがセットされている場合はイメージのサイズ
                        iw = imge.Width;
                        ih = imge.Height;
                    } else {
                        if(this.largeImage) {
                            iw = 32;
                        } else {
                            iw = 16;
                        }
                        ih = iw;
                    }

                    // The text moves past the image plus a 1 pixel gap; for a horizontal button
                    // with a 16 pixel image, the image is 16 wide at X 4, and the text starts at X
                    // 21 and is 72 - 17 = 55 wide.
                    if(this.vertical) {
                        //縦イメージのサイズ、縦テキスト
                        imageBounds.Height = ih;
                        textBounds.Y += ih + 1;
                        textBounds.Height -= ih + 1;
                    } else {
                        //横イメージのサイズ、横テキスト
                        imageBounds.Width = iw;
                        textBounds.X += iw + 1;
                        textBounds.Width -= iw + 1;
                    }
                }
            }
            ///矢印部用
            if(this.dropDownButton) {
                // When both text and image are shown, only the text rectangle gives up room to the
                // arrow, because the image area was already fixed above.
                if(this.showText && (this.showImage || showColorIcon)) {
                    //テキスト、イメージが配置される
                    if(this.vertical) {

                        if(this.dropDownMarkAlignmentBottom) {
                            //縦型でドロップマークが下にある
                            var markSize = (int)Calc.Round(this.scaleFactor.Height * 14.0);
                            var bSize = (int)Calc.Round(this.scaleFactor.Height * 17.0);
                            arrowBounds.Y = bounds.Bottom - bSize;
                            arrowBounds.Height = bSize;


                            // The text keeps its height minus the 14 pixel mark, plus the bottom
                            // padding back again.
                            textBounds.Height = this.Padding.Bottom + (textBounds.Height - markSize);

                        } else {
                            //縦型でドロップマークが横にある
                            var markSize = (int)Calc.Round(this.scaleFactor.Width * 14.0);
                            var bSize = (int)Calc.Round(this.scaleFactor.Width * 17.0);
                            arrowBounds.X = bounds.Right - bSize;
                            // The side arrow spans only the text's vertical range, so it sits
                            // beside the text below the image.
                            arrowBounds.Y = textBounds.Y;
                            arrowBounds.Width = bSize;
                            arrowBounds.Height = textBounds.Height;

                            textBounds.Width = this.Padding.Right + (textBounds.Width - markSize);
                        }

                    } else {

                        if(this.dropDownMarkAlignmentBottom) {
                            ///横型でドロップマークが下にある
                            var markSize = (int)Calc.Round(this.scaleFactor.Height * 14.0);
                            var bSize = (int)Calc.Round(this.scaleFactor.Height * 17.0);
                            // A horizontal button with a bottom mark gets an arrow strip as wide
                            // as the text area, not the whole control.
                            arrowBounds.X = textBounds.X;
                            arrowBounds.Y = bounds.Bottom - bSize;
                            arrowBounds.Width = textBounds.Width;
                            arrowBounds.Height = bSize;

                            textBounds.Height = this.Padding.Bottom + (textBounds.Height - markSize);
                        } else {
                            ///横型でドロップマークが横にある
                            var markSize = (int)Calc.Round(this.scaleFactor.Width * 14.0);
                            var bSize = (int)Calc.Round(this.scaleFactor.Width * 17.0);
                            // At scale 1 in an 80 pixel control the arrow strip is X 63 to 80 at
                            // full height, and a 55 pixel text width becomes 4 + (55 - 14) = 45.
                            arrowBounds.X = bounds.Right - bSize;
                            arrowBounds.Width = bSize;

                            textBounds.Width = this.Padding.Right + (textBounds.Width - markSize);
                        }
                    }
                } else if(this.showText || this.showImage || showColorIcon) {
                    //テキストのみ、またはイメージのみが配置される

                    if(this.dropDownMarkAlignmentBottom) {
                        var markSize = (int)Calc.Round(this.scaleFactor.Height * 14.0);
                        var bSize = (int)Calc.Round(this.scaleFactor.Height * 17.0);
                        arrowBounds.Y = bounds.Bottom - bSize;
                        arrowBounds.Height = bSize;

                        textBounds.Height = this.Padding.Bottom + (textBounds.Height - markSize);
                        imageBounds.Height = this.Padding.Bottom + (imageBounds.Height - markSize);
                    } else {
                        var markSize = (int)Calc.Round(this.scaleFactor.Width * 14.0);
                        var bSize = (int)Calc.Round(this.scaleFactor.Width * 17.0);
                        arrowBounds.X = bounds.Right - bSize;
                        arrowBounds.Width = bSize;

                        textBounds.Width = this.Padding.Right + (textBounds.Width - markSize);
                        imageBounds.Width = this.Padding.Right + (imageBounds.Width - markSize);
                    }
                }
            }
        }

        /// <summary>
        /// 枠の描画です。
        /// </summary>
        void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state) {
            // Hot and Pressed always draw a themed frame; with FlatStyle on, Normal and Disabled
            // draw nothing, leaving only the flat background.
            if(state == ButtonState.Hot) {
                ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Hot);
            } else if(state == ButtonState.Pressed) {
                ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Pressed);
            } else if(state == ButtonState.Disabled && showDisableChecked && @checked) {
                ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Pressed);
            } else if(!flatStyle) {
                if(state == ButtonState.Disabled) {
                    ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Disabled);
                } else {
                    ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Normal);
                }
            }
        }

        /// <summary>
        /// イメージを描画します。
        /// </summary>
        void DrawImage(Graphics graphics, Rectangle bounds, ButtonState state) {
            //イメージを配置する場所を上下左右中央に設定する。
            Image image = this.GetButtonImage();
            if(image != null) {
                // top is an offset added to bounds.Y below, while left already includes bounds.X;
                // a 16 pixel image in a 14 pixel high area gives top -1, so it extends one pixel
                // past each edge.
                var top = (bounds.Height - image.Height) / 2;
                var left = bounds.X + ((bounds.Width - image.Width) / 2);
                var y = bounds.Y + top;

                if(state == ButtonState.Disabled) {
                    var transparent = this.BackColor;
                    // The disabled image is drawn greyed, with BackColor passed as the background
                    // colour.
                    System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, image, left, y, transparent);
                } else {
                    graphics.DrawImage(image, left, y, image.Width, image.Height);
                }
            }
        }

        /// <summary>
        /// 色アイコンを描画します。
        /// </summary>
        void DrawColorIcon(Graphics graphics, Rectangle bounds, ButtonState state) {
            // Color.Empty, the constructor default, draws no swatch.
            if(!this.IconColor.IsEmpty) {
                var iconBounds = new Rectangle();
                if(this.largeImage) {
                    iconBounds.Width = 30;
                } else {
                    iconBounds.Width = 14;
                }
                // The height is 80 percent of the width, truncated: 30 gives 24 and 14 gives 11.2,
                // stored as 11; these pixel sizes are not scaled by scaleFactor.
                iconBounds.Height = (int)(iconBounds.Width * 0.8);
                iconBounds.X = bounds.X + ((bounds.Width - iconBounds.Width) / 2);
                iconBounds.Y = bounds.Y + ((bounds.Height - iconBounds.Height) / 2);

                // The swatch is filled first and then outlined in ForeColor, so the outline stays
                // visible on top.
                ControlPaint.FillRectangle(graphics, iconBounds, this.IconColor);
                ControlPaint.DrawRectangle(graphics, iconBounds, this.ForeColor);
            }
        }

        /// <summary>
        /// Renders the text with TextRenderer using flags built from the two alignment properties;
        /// words wrap inside the bounds and an overflow ends in an ellipsis.
        /// </summary>
        void DrawText(Graphics graphics, Rectangle bounds, ButtonState state) {
            TextFormatFlags textFlags;
            Color foreColor = new Color();
            // Disabled text uses the system grey text colour instead of ForeColor.
            if(state == ButtonState.Disabled) {
                foreColor = SystemColors.GrayText;
            } else {
                foreColor = this.ForeColor;
            }
            ///描画オプションを決定する
            #region
            textFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;

            // Near keeps the left-aligned defaults; Auto centres horizontally only on vertical
            // buttons, where the text sits under the image.
            switch(textHorizontalAlignment) {
                case TextAlignment.Auto:
                if(this.vertical) {
                    textFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
                }
                break;
                case TextAlignment.Near:
                break;
                case TextAlignment.Center:
                textFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
                break;
                case TextAlignment.Far:
                textFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.Right | TextFormatFlags.WordBreak;
                break;
            }
            // Auto and Center both centre vertically, Far aligns to the bottom, and Near stays at
            // the top.
            switch(textVerticalAlignment) {
                case TextAlignment.Auto:
                textFlags = textFlags | TextFormatFlags.VerticalCenter;
                break;
                case TextAlignment.Near:
                break;
                case TextAlignment.Center:
                textFlags = textFlags | TextFormatFlags.VerticalCenter;
                break;
                case TextAlignment.Far:
                textFlags = textFlags | TextFormatFlags.Bottom;
                break;
            }

            // Without NoPrefix an ampersand would be hidden and the next character underlined,
            // even though ProcessMnemonic ignores it when UseMnemonic is off.
            if(this.UseMnemonic == false) {
                textFlags = textFlags | TextFormatFlags.NoPrefix;
            }

            if(showColorIcon) {
                // TextBoxControl is added only alongside a colour swatch, changing how the wrapped
                // text is laid out next to it.
                textFlags = textFlags | TextFormatFlags.TextBoxControl;
            }
            #endregion

            //文字列の描画
            TextRenderer.DrawText(graphics, this.GetButtonText(), this.Font, bounds, foreColor, textFlags);
        }

        /// <summary>
        /// ドロップダウン描画です。
        /// </summary>
        void DrawDropDown(Graphics graphics, Rectangle bounds, ButtonState state) {
            Color foreColor = new Color();
            if(state == ButtonState.Disabled) {
                foreColor = SystemColors.GrayText;
            } else {
                foreColor = this.ForeColor;
            }

            // A separate frame is drawn around just the arrow area only for a flat button whose
            // arrow is not flat, and only in the Disabled and Normal states; Hot and Pressed
            // already got a frame over the whole control from DrawBorder.
            if(this.flatStyle && !this.dropDownButtonFlatStyle) {
                if(state == ButtonState.Disabled) {
                    ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Disabled);
                } else if(state == ButtonState.Normal) {
                    ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Normal);
                }
            }

            //サイズは11
            int left = (bounds.Width - 11) / 2;
            // The icon is treated as 11 pixels square and centred; in a 17 by 22 strip this gives
            // a left offset of 3 and a top offset of 5.
            var x = bounds.X + left;
            int y = (bounds.Height - 11) / 2;
            int top = bounds.Y + y;
            ControlPaint.DrawDropDownIcon(graphics, foreColor, x, top);
        }

        #endregion

        #region enum

        /// <summary>
        /// ボタンの状態を表します。
        /// </summary>
        public enum ButtonState
        {
            /// <summary>
            /// Inside FlatButton this nested enum hides System.Windows.Forms.ButtonState, so every
            /// unqualified ButtonState in this class refers to this type.
            /// </summary>
            Normal,
            Hot,
            Pressed,
            Disabled,
        }
        public enum TextAlignment
        {
            /// <summary>
            /// Auto centres vertically, and centres horizontally only when Vertical is true;
            /// otherwise the text stays left-aligned as with Near.
            /// </summary>
            Auto,
            Near,
            Center,
            Far,
        }
        #endregion
    }

}
