/*
 * Turns a Label into a painted push button. The mouse overrides track hover and left-button press,
 * and OnPaint maps Enabled, Checked, hover and press to a ButtonState. GetBounds splits the client
 * rectangle into image, text and drop-down arrow areas, and the Draw methods paint the border,
 * arrow, image or color swatch, and text in that order. Images come from the Label Image property,
 * or from an embedded resource named by ButtonImageKey and rescaled with the factor kept by
 * ScaleControl. A click or mnemonic goes through OnButtonClick, which can toggle Checked (raising
 * CheckedChange) before raising ButtonClick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using DotCAD.Math;

namespace SelveFen.UI.Forms;

/// <summary>
/// ボタン クラスです。
/// </summary>
[Designer(typeof(FlatButtonDesigner))]
public class FlatButton : Label
{
    /// <summary>
    /// ボタン状態の列挙型です。
    /// </summary>
    public enum ButtonState
    {
        /// <summary>
        /// 通常
        /// </summary>
        Normal,

        /// <summary>
        /// マウス カーソルが乗っている状態
        /// </summary>
        Hot,

        /// <summary>
        /// 押された
        /// </summary>
        Pressed,

        /// <summary>
        /// 無効
        /// </summary>
        Disabled
    }

    /// <summary>
    /// ボタンのテキスト位置を列挙型です。
    /// </summary>
    public enum TextAlignment
    {
        /// <summary>
        /// 自動設定
        /// </summary>
        Auto = 0,

        /// <summary>
        /// 座標の始点に合わせる
        /// </summary>
        Near = 1,

        /// <summary>
        /// 中央に合わせる
        /// </summary>
        Center = 2,

        /// <summary>
        /// 座標の終点に合わせる
        /// </summary>
        Far = 3
    }
    #region メンバ

    /// <summary>スケールファクタ</summary>
    private SizeF scaleFactor = new SizeF(1.0f, 1.0f);

    /// <summary>ボタン状態</summary>
    private PushButtonState buttonState = PushButtonState.Normal;

    /// <summary>ヘルプトピック</summary>
    private string helpTopic = "";

    /// <summary>テキスト</summary>
    private string buttonText = "";

    /// <summary>イメージキー</summary>
    private string buttonImageKey = "";

    /// <summary>フラットスタイル</summary>
    private bool flatStyle = true;

    /// <summary>ドロップダウンのフラットスタイル</summary>
    private bool dropDownButtonFlatStyle = true;

    /// <summary>テキスト表示可能</summary>
    private bool showText = true;

    /// <summary>イメージ表示可能</summary>
    private bool showImage = false;

    /// <summary>イメージサイズ指定</summary>
    private bool largeImage = false;

    /// <summary>縦配置</summary>
    private bool vertical = false;

    /// <summary>ドロップダウンボタン</summary>
    private bool dropDownButton = false;

    /// <summary>ドロップダウン矢印位置</summary>
    private bool dropDownMarkAlignmentBottom = false;

    /// <summary>テキスト水平位置</summary>
    private TextAlignment textHorizontalAlignment = TextAlignment.Auto;

    /// <summary>テキスト垂直位置</summary>
    private TextAlignment textVerticalAlignment = TextAlignment.Auto;

    /// <summary>チェック</summary>
    private bool @checked = false;

    /// <summary>チェックボックス</summary>
    private bool checkOnClick = false;

    /// <summary>
    /// When true, DrawBorder draws a disabled button that is also checked with the pressed border,
    /// so its checked state stays visible.
    /// </summary>
    private bool showDisableChecked = false;
    /// <summary>
    /// GetBounds reserves the image area for the swatch when this is on, but OnPaint draws the
    /// swatch only when ShowImage is false. DrawText also switches on TextBoxControl formatting
    /// whenever this is set.
    /// </summary>
    private bool showColorIcon = false;
    /// <summary>
    /// Color.Empty makes DrawColorIcon return without drawing, even when ShowColorIcon is true.
    /// </summary>
    private Color iconColor = Color.Empty;

    /// <summary>マウスが乗っている</summary>
    private bool hot = false;

    /// <summary>マウスが押されている</summary>
    private bool mouseDown = false;

    /// <summary>イメージキャッシュ</summary>
    private Image imageCache = null;

    #endregion

    #region イベント設定

    /// <summary>
    /// ボタンがクリックされた
    /// </summary>
    [Category("FlatButton")]
    [Description("ボタンクリック")]
    public event System.EventHandler ButtonClick;

    /// <summary>
    /// チェックが切り替わった
    /// </summary>
    [Category("FlatButton")]
    [Description("チェックの切り替え")]
    public event System.EventHandler CheckedChange;
    #endregion

    #region プロパティ

    /// <summary>
    /// ヘルプトピック
    /// </summary>
    /// <value>ヘルプトピック</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("ヘルプのトピック")]
    public string HelpTopic
    {
        // The value is only stored here and read back by GetHelpTopic. Nothing in this class acts
        // on it.
        get { return this.helpTopic; }
        set { this.helpTopic = value; }
    }


    /// <summary>
    /// ボタンのテキスト
    /// </summary>
    /// <value>ボタンのテキスト</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue("")]
    [Localizable(true)]
    [Description("ボタンのテキスト")]
    public string ButtonText
    {
        // This is separate from Label.Text. DrawText, GetTextOverLength and ProcessMnemonic all
        // read the caption through the virtual GetButtonText, which returns this field unless a
        // subclass overrides it.
        get { return this.buttonText; }
        set
        {
            this.buttonText = value;

            // Invalidate only queues a repaint. It does not repaint synchronously the way Refresh
            // in the mouse handlers does.
            Invalidate();
        }
    }

    /// <summary>
    /// ボタンのイメージキー
    /// </summary>
    /// <value>ボタンのキー</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("ボタンのイメージキー")]
    public string ButtonImageKey
    {
        get { return this.buttonImageKey; }
        set
        {
            this.buttonImageKey = value;

            // The image cache is cleared so the image is looked up again with the new key.
            this.imageCache = null;
            Invalidate();
        }
    }

    /// <summary>
    /// フラットスタイル
    /// </summary>
    /// <value>フラットスタイルの場合は true</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("フラットスタイル")]
    public bool FlatStyle
    {
        // When true, DrawBorder draws no border in the Normal state or in a plain Disabled state,
        // so only the background shows. Hot and Pressed borders are drawn regardless.
        get { return this.flatStyle; }
        set
        {
            this.flatStyle = value;

            Invalidate();
        }
    }

    /// <summary>
    /// フラットスタイル
    /// </summary>
    /// <value>フラットスタイルの場合は true</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("ドロップダウンボタンフラットスタイル")]
    public bool DropDownButtonFlatStyle
    {
        // This only matters when FlatStyle is true. Setting it false lets DrawDropDown frame the
        // arrow area in the Normal and Disabled states.
        get { return this.dropDownButtonFlatStyle; }
        set
        {
            this.dropDownButtonFlatStyle = value;

            Invalidate();
        }
    }

    /// <summary>
    /// テキストの表示許可
    /// </summary>
    /// <value>テキストの表示許可を返します。</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("テキストの表示非表示")]
    public bool ShowText
    {
        // Besides hiding the caption, this also changes layout. When it is false, GetBounds does
        // not move the text area aside for the image, and the image keeps the whole padded area.
        get { return this.showText; }
        set
        {
            this.showText = value;

            Invalidate();
        }
    }

    /// <summary>
    /// イメージの表示許可
    /// </summary>
    /// <value>イメージの表示許可を返します。</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("イメージの表示非表示")]
    public bool ShowImage
    {
        // When this is false, GetButtonImage returns null even if the Image property is set. As a
        // result, GetBounds falls back to the nominal 16 or 32 pixel size for a color swatch.
        get { return this.showImage; }
        set
        {
            this.showImage = value;

            Invalidate();
        }
    }

    /// <summary>
    /// イメージの表示サイズ
    /// </summary>
    /// <value>16x16 の場合は false、32X32 の場合は true</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("32X32・16X16")]
    public bool LargeImage
    {
        // This property chooses the "_L" resource key in GetButtonImage. It also sets the 32
        // versus 16 pixel fallback size in GetBounds and the 30 versus 14 pixel swatch width in
        // DrawColorIcon.
        get { return this.largeImage; }
        set
        {
            this.largeImage = value;

            // The image cache is cleared so the image is looked up again in the new size.
            this.imageCache = null;
            Invalidate();
        }
    }


    /// <summary>
    /// テキストとイメージの配置の方向
    /// </summary>
    /// <value>縦の場合は true、水平の場合は false</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("縦型・横型")]
    public bool Vertical
    {
        // True stacks the image above the text instead of to its left. With Auto horizontal
        // alignment, it also centers the text.
        get { return this.vertical; }
        set
        {
            this.vertical = value;

            Invalidate();
        }
    }

    /// <summary>
    /// ドロップダウンボタン
    /// </summary>
    /// <value>ドロップダウンボタンの場合は true</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("ドロップダウンボタン")]
    public bool DropDownButton
    {
        // This property makes GetBounds carve out an arrow area and makes OnPaint draw the
        // drop-down arrow. Click handling is unchanged.
        get { return this.dropDownButton; }
        set
        {
            this.dropDownButton = value;

            Invalidate();
        }
    }

    /// <summary>
    /// ドロップダウン矢印位置
    /// </summary>
    /// <value>ボタン下部に配置の場合は true</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("ドロップダウンマークを下に配置")]
    public bool DropDownMarkAlignmentBottom
    {
        // When true, the arrow occupies a strip along the bottom edge instead of a column at the
        // right edge, and the text area loses height instead of width.
        get { return this.dropDownMarkAlignmentBottom; }
        set
        {
            this.dropDownMarkAlignmentBottom = value;

            Invalidate();
        }
    }

    /// <summary>
    /// テキストの水平方向の位置
    /// </summary>
    /// <value>BottomLeft の場合は Near、MiddleCenter の場合は Center、BottomRight の場合は Far</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(TextAlignment.Auto)]
    [Description("テキストの水平位置")]
    public TextAlignment TextHorizontalAlignment
    {
        // DrawText maps Near and any unhandled value to left alignment, Center to centered, and
        // Far to right. Auto means centered when Vertical is set and left otherwise.
        get { return this.textHorizontalAlignment; }
        set
        {
            this.textHorizontalAlignment = value;

            Invalidate();
        }
    }

    /// <summary>
    /// テキストの垂直位置
    /// </summary>
    /// <value>TopRight の場合は Near、MiddleCenter の場合は Center、BottomRight の場合は Far</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(TextAlignment.Auto)]
    [Description("テキストの垂直位置")]
    public TextAlignment TextVerticalAlignment
    {
        // DrawText maps Auto and Center to vertical centering and Far to bottom. Near adds no
        // flag, which leaves the text at the top.
        get { return this.textVerticalAlignment; }
        set
        {
            this.textVerticalAlignment = value;

            Invalidate();
        }
    }

    /// <summary>
    /// チェック
    /// </summary>
    /// <value>チェックされている場合は true</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("チェック")]
    public bool Checked
    {
        get { return this.@checked; }
        set
        {
            // The equality check makes a repeated assignment of the same value a no-op, so
            // CheckedChange fires only on a real change.
            if (this.@checked != value)
            {
                this.@checked = value;

                // The repaint is queued before the event, so CheckedChange handlers already read
                // the new value. The event fires for programmatic assignments too, not only for
                // clicks.
                Invalidate();

                OnCheckedChange(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// チェック時の動作
    /// </summary>
    /// <value>クリック時にチェックさせる場合は true</value>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("クリックされたときに、自動的に押された状態および押されていない状態で表示するかどうかを示す値を取得または設定します。")]
    public bool CheckOnClick
    {
        // There is no Invalidate here, because the flag only changes how OnButtonClick and
        // OnMouseUp behave, not what is painted.
        get { return this.checkOnClick; }
        set { this.checkOnClick = value; }
    }

    /// <summary>
    /// 無効かつチェック時にチェック表示
    /// </summary>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("無効かつチェック時にチェックで表示するかどうかを示す値を取得または設定します。")]
    public bool ShowDisableChecked
    {
        // Setting this repaints immediately, since it changes only the DrawBorder branch taken for
        // a disabled, checked button.
        get { return this.showDisableChecked; }
        set
        {
            this.showDisableChecked = value;

            Invalidate();
        }
    }

    /// <summary>
    /// 色アイコンの表示
    /// </summary>
    [Category("FlatButton")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("色アイコンを表示するかを取得または設定します。イメージとは排他利用となります。")]
    public bool ShowColorIcon
    {
        // Changing this also changes layout, because GetBounds tests showImage || showColorIcon
        // when reserving the image area.
        get { return this.showColorIcon; }
        set
        {
            this.showColorIcon = value;

            Invalidate();
        }
    }
    /// <summary>
    /// Color.Empty hides the swatch. Any other color fills the swatch, and ForeColor outlines it.
    /// </summary>
    public Color IconColor
    {
        get { return this.iconColor; }
        set
        {
            this.iconColor = value;

            Invalidate();
        }
    }


    /// <summary>
    /// サイズの自動変更の許可
    /// </summary>
    /// <value>常に false を返します。</value>
    public override bool AutoSize
    {
        // The getter always reports false, and the setter discards the value. The button therefore
        // keeps the size it was given instead of resizing to fit its text the way a Label can.
        get { return false; }
        set { }
    }

    /// <summary>
    /// マウスが乗っている
    /// </summary>
    /// <value>マウスが乗っている場合は true</value>
    protected bool IsHot
    {
        // This is exposed read-only for subclasses. It is set by OnMouseMove and cleared by
        // OnMouseLeave and OnMouseUp.
        get { return this.hot; }
    }

    /// <summary>
    /// マウスが押されている
    /// </summary>
    /// <value>マウスボタンが押されている場合は true</value>
    protected bool IsMouseDown
    {
        // This is true only between a left-button press made while hovering and the matching
        // release or mouse leave.
        get { return this.mouseDown; }
    }

    /// <summary>
    /// クライアント領域の規定サイズ
    /// </summary>
    protected override Size DefaultSize
    {
        // With the default padding of 4, an 80x22 control leaves a text area of 72x14 pixels.
        get { return new Size(80, 22); }
    }

    /// <summary>
    /// マージンの規定値
    /// </summary>
    protected override Padding DefaultMargin
    {
        // A zero margin lets adjacent buttons sit flush against each other in a layout container.
        get { return new Padding(0); }
    }

    /// <summary>
    /// パディングの規定値
    /// </summary>
    /// <value>左右、上下に 4 を設定します。</value>
    protected override Padding DefaultPadding
    {
        // 左右、上下に 4 ドットのパディングを追加
        get { return new Padding(4); }
    }

    #endregion

    /// <summary>
    /// ボタンクラスのインスタンスを生成します。
    /// </summary>
    public FlatButton()
    {
        // These assignments repeat the field initializers. The IconColor assignment goes through
        // the property setter, so it also calls Invalidate.
        this.showText = true;
        this.IconColor = Color.Empty;
    }

    #region メソッド
    /// <summary>
    /// ヘルプトピックを取得する
    /// </summary>
    /// <returns>ヘルプトピック</returns>
    public virtual string GetHelpTopic()
    {
        // This is virtual, so a subclass can supply a topic other than the stored HelpTopic.
        return this.helpTopic;
    }

    /// <summary>
    /// テキストを取得する
    /// </summary>
    /// <returns>テキスト</returns>
    public virtual string GetButtonText()
    {
        // This is virtual and is the single source of the caption for painting, overflow
        // measurement and mnemonic matching. Overriding it changes all three.
        return this.buttonText;
    }

    /// <summary>
    /// イメージを取得する
    /// </summary>
    /// <returns>イメージ</returns>
    public virtual Image GetButtonImage()
    {
        // Returning null here also covers the color-swatch case in GetBounds, because ShowImage is
        // false there.
        if (!this.showImage)
        {
            return null;
        }

        // A non-null Image property always wins, and the resource lookup and scaling below are
        // skipped.
        Image image = this.Image;
        if (image is null)
        {
            // The cache is filled only while it is null. ButtonImageKey and LargeImage clear it,
            // but a later change of the scale factor does not rebuild it. An Image property that
            // is set always takes precedence over the cache.
            if (this.imageCache is null && !string.IsNullOrEmpty(this.buttonImageKey))
            {
                // ボタンのイメージキー
                string imageKey = this.buttonImageKey;

                // ボタンのイメージサイズ
                if (this.LargeImage)
                {
                    // For example, key "Open" with LargeImage set looks up "Open_L" in the
                    // resource set.
                    imageKey += "_L";
                }

                // Any exception from the lookup is swallowed and leaves the cache null. Because
                // the cache stays null, every later call creates a new ResourceManager and tries
                // again.
                try
                {
                    // リソースマネージャ
                    System.Resources.ResourceManager resManager = new System.Resources.ResourceManager("SelveFen.UI.Forms.Resource", this.GetType().Assembly);

                    // イメージキャッシュ
                    this.imageCache = resManager.GetObject(imageKey) as Image;
                }
                catch (System.Exception)
                {
                }

                // リソースにイメージが無い場合
                if (this.imageCache is null)
                {
                    // With no image found, GetBounds uses the nominal 16 or 32 pixel size and
                    // DrawImage draws nothing.
                    return null;
                }

                // リソースビットマップの拡大率
                float imageScale = Math.Min(this.scaleFactor.Width, this.scaleFactor.Height);

                // リソースビットマップの幅
                int imageWidth = (int)Calc.Round(this.imageCache.Width * imageScale, 0);

                // リソースビットマップの高さ
                int imageHeight = (int)Calc.Round(this.imageCache.Height * imageScale, 0);

                // ビットマップ
                Bitmap bitmap = new Bitmap(imageWidth, imageHeight);

                // グラフィックス
                Graphics graphics = Graphics.FromImage(bitmap);

                // After the resource is drawn at the scaled size, the cache is replaced by the
                // scaled bitmap, so later calls return the scaled copy without scaling again.
                if (graphics is not null)
                {
                    // ビットマップの ファクタ補正サイズコピー
                    graphics.InterpolationMode = InterpolationMode.Default;

                    graphics.DrawImage(this.imageCache, 0, 0, imageWidth, imageHeight);

                    this.imageCache = bitmap;
                }
            }

            // When the lookup is skipped because the key is empty, this returns the cache, which
            // may still be null.
            image = this.imageCache;
        }

        return image;
    }

    /// <summary>
    /// テキストの矩形を取得する
    /// </summary>
    /// <returns>テキストの矩形</returns>
    public Rectangle GetTextBounds()
    {
        // クライアント矩形
        Rectangle clientRectangle = ClientRectangle;

        // テキスト以外の矩形
        Rectangle rectangle1, rectangle2;

        // テキストの矩形
        Rectangle rectangle3;

        // The out parameters come in the order image, text, arrow, so rectangle3 is the text area.
        // This call may load the resource image, because GetBounds asks GetButtonImage for its
        // size.
        GetBounds(clientRectangle, out rectangle1, out rectangle3, out rectangle2);

        return rectangle3;
    }

    /// <summary>
    /// テキストがボタンの枠をオーバーしている場合は、その長さを取得する
    /// </summary>
    /// <returns>テキストがボタンの枠をオーバーしている場合は、その長さを返します。</returns>
    public int GetTextOverLength()
    {
        // テキストの矩形を取得
        Rectangle textRectangle = GetTextBounds();

        // TextRenderer.MeasureText のフラグ
        TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

        // Without mnemonics, an ampersand counts as a literal character, which matches how
        // DrawText renders it.
        if (UseMnemonic == false)
        {
            flags |= TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
        }

        // TextRenderer.MeasureText の制限サイズ
        Size proposedSize = new Size(int.MaxValue, int.MaxValue);

        // テキストのサイズ
        Size size = TextRenderer.MeasureText(GetButtonText(), Font, proposedSize, flags);

        // テキストの幅
        int textWidth = size.Width;

        // テキストの矩形の幅
        int textRectangleSize = textRectangle.Width;

        // テキストの矩形がテキストの矩形の幅以下なら
        if (textWidth <= textRectangleSize)
        {
            // Text that fits, including an exact fit, reports zero overflow.
            return 0;
        }

        // はみ出している幅
        int diffSize = textWidth - textRectangleSize;

        // For example, text measuring 120 pixels in a 100-pixel text area returns 20.
        return diffSize;
    }
    #endregion

    #region イベントを発生させる
    /// <summary>
    /// ボタンクリック時に発生するイベント
    /// </summary>
    /// <param name="e">イベント データ</param>
    protected virtual void OnButtonClick(System.EventArgs e)
    {
        #region ボタンのチェック動作にする場合
        // The toggle happens before ButtonClick is raised, so ButtonClick handlers see the new
        // Checked value and CheckedChange has already fired.
        if (this.checkOnClick)
        {
            // チェック状態
            bool check = this.Checked == false;

            this.Checked = check;

            // Refresh repaints synchronously so the toggled pressed look shows at once. OnMouseUp
            // skips its own Refresh in this mode for the same reason.
            Refresh();
        }
        #endregion

        // ButtonClick is raised both by a mouse release over the button and by a matched mnemonic
        // key.
        ButtonClick?.Invoke(this, e);
    }

    /// <summary>
    /// ボタンのチェックが変更された時に発生するイベント
    /// </summary>
    /// <param name="e">イベント データ</param>
    protected virtual void OnCheckedChange(EventArgs e)
    {
        // This is raised only from the Checked setter, and only when the value actually changes.
        CheckedChange?.Invoke(this, e);
    }

    /// <summary>
    /// OnPaint イベントを発生させます。
    /// </summary>
    /// <param name="e">イベント データ</param>
    protected override void OnPaint(PaintEventArgs e)
    {
        Rectangle clientRectangle = ClientRectangle;
        Color backColor = BackColor;

        // バックグラウンドを塗りつぶす
        ControlPaint.FillRectangle(e.Graphics, clientRectangle, backColor);

        // The branch order sets a priority: Disabled beats checked, checked beats hover, and a
        // press counts only while hovering. A checked button therefore always looks Pressed, and a
        // held button with the pointer outside looks Normal.
        ButtonState state = ButtonState.Normal;

        // 無効
        if (!Enabled)
        {
            state = ButtonState.Disabled;
        }
        // チェック時
        else if (this.@checked)
        {
            state = ButtonState.Pressed;
        }
        // マウスホバー時
        else if (this.hot)
        {
            // The mouseDown flag alone is not enough to show the pressed look; it also needs hot,
            // which OnMouseMove clears when the pointer moves off the control.
            state = this.mouseDown ? ButtonState.Pressed : ButtonState.Hot;
        }

        // テキストの矩形
        Rectangle textRectangle;

        // テキスト以外の矩形
        Rectangle rectangle1, rectangle2;

        // The layout is recomputed on every paint from the current properties, padding and scale
        // factor. Nothing is stored between paints.
        GetBounds(clientRectangle, out rectangle1, out textRectangle, out rectangle2);

        // 外枠の描画
        DrawBorder(e.Graphics, clientRectangle, state);

        // ドロップダウンボタンの描画
        if (this.dropDownButton)
        {
            // The arrow uses the same state as the border, so it is greyed out only when the whole
            // button is disabled.
            DrawDropDown(e.Graphics, rectangle2, state);
        }

        // 表示されている場合
        if (this.showImage)
        {
            // イメージの描画
            DrawImage(e.Graphics, rectangle1, state);
        }
        // 色アイコンの描画
        else if (this.showColorIcon)
        {
            // The swatch is drawn only when no image is shown, which makes the two mutually
            // exclusive in the image area.
            DrawColorIcon(e.Graphics, rectangle1, state);
        }

        // テキストの描画
        if (this.showText)
        {
            // The caption is painted last, into the text area left over after the image and arrow
            // areas are taken.
            DrawText(e.Graphics, textRectangle, state);
        }
    }

    /// <summary>
    /// OnMouseMove イベントを発生させます。
    /// </summary>
    /// <param name="e">イベント データ</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        // The base call runs first so MouseMove subscribers are notified before the hover state
        // changes.
        base.OnMouseMove(e);

        // マウスカーソルがボタンの真上にあるかどうか
        bool over = this.ClientRectangle.Contains(e.Location);

        // Repainting only when hover actually flips avoids a repaint on every mouse move. If the
        // pointer leaves while the button is held, hot turns false here, so the later release
        // raises no click.
        if (this.hot != over)
        {
            // マウスが乗っている状態を更新
            this.hot = over;

            Refresh();
        }
    }

    /// <summary>
    /// OnMouseLeave イベントを発生させます。
    /// </summary>
    /// <param name="e">イベント データ</param>
    protected override void OnMouseLeave(EventArgs e)
    {
        // The base call runs first so MouseLeave subscribers are notified before the flags are
        // cleared.
        base.OnMouseLeave(e);

        // マウスが乗っているか、ボタンが押されているかどうか
        if (this.hot || this.mouseDown)
        {
            // Both flags are cleared, so a press that leaves the control is abandoned rather than
            // resumed on return.
            this.mouseDown = false;
            this.hot = false;

            Refresh();
        }
    }

    /// <summary>
    /// OnMouseDown イベントを発生させます。
    /// </summary>
    /// <param name="e">イベント データ</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        // Only a left press counts, and only when hot is already set. Since only OnMouseMove sets
        // hot, the pointer must have moved over the button first.
        if (e.Button == MouseButtons.Left && this.hot)
        {
            // ボタンが押されていてマウスが乗っているかどうか
            this.mouseDown = true;

            Refresh();
        }
    }

    /// <summary>
    /// OnMouseUp イベントを発生させます。
    /// </summary>
    /// <param name="e">イベント データ</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);

        // The release is acted on only if this control recorded the matching left press. Other
        // buttons and stray releases do nothing.
        if (e.Button == MouseButtons.Left && this.mouseDown)
        {
            // マウスが乗っているかどうか
            bool hotState = this.hot;

            // The hover flag is cleared as well, so after a click the button paints as Normal
            // until the next mouse move sets hot again.
            this.mouseDown = false;
            this.hot = false;

            // A click needs the pointer still over the button at release and the control still
            // enabled. Otherwise the press is simply cancelled and repainted.
            if (hotState && Enabled)
            {
                // 無効でない場合は クリック処理を後でやるのでクライアント矩形の描画を遅らせる

                if (this.checkOnClick == false)
                {
                    // With CheckOnClick, OnButtonClick calls Refresh after toggling. Skipping the
                    // repaint here avoids one frame drawn with the old check state.
                    Refresh();
                }

                // ボタンがクリックされた
                OnButtonClick(EventArgs.Empty);
            }
            else
            {
                // クライアント矩形を描画します
                Refresh();
            }
        }
    }
    #endregion

    #region 他のコントロールから呼び出される
    /// <summary>
    /// ニーモニック キー (アクセス キー) を処理します
    /// </summary>
    /// <param name="charCode">ニーモニック キーです</param>
    /// <returns>処理した場合は true; それ以外の場合は false</returns>
    protected override bool ProcessMnemonic(char charCode)
    {
        // ショートカットキーが機能している場合
        if (UseMnemonic && Enabled && TopLevelControl is not null)
        {
            // ファンクション キーを処理します
            if (IsMnemonic(charCode, GetButtonText()))
            {
                // ボタンがクリックされた
                OnButtonClick(EventArgs.Empty);

                // Returning true tells the form that this control consumed the key.
                return true;
            }
        }

        // When mnemonics are off, the control is disabled, it has no top-level control, or the key
        // does not match, the key is left for other controls.
        return false;
    }
    #endregion

    #region コントロールのスケーリング
    /// <summary>
    /// ControlScale メソッドを実行します。
    /// </summary>
    /// <param name="factor">コンテナに適用するファクタ</param>
    /// <param name="specified">境界を指定します</param>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        // The base call scales the bounds first. Only then is the factor kept for layout and image
        // sizing.
        base.ScaleControl(factor, specified);

        // The stored factor replaces the previous one rather than being multiplied into it.
        // GetBounds reads it on every paint, while GetButtonImage uses it only when it rebuilds
        // the cache.
        this.scaleFactor = factor;
    }
    #endregion

    #region パーツの領域
    /// <summary>
    /// イメージ、テキスト、矢印の領域を取得する
    /// </summary>
    /// <param name="bounds">クライアント矩形</param>
    /// <param name="imageBounds">イメージの矩形</param>
    /// <param name="textBounds">テキストの矩形</param>
    /// <param name="arrowBounds">矢印の矩形</param>
    private void GetBounds(Rectangle bounds, out Rectangle imageBounds, out Rectangle textBounds, out Rectangle arrowBounds)
    {
        // テキストの矩形
        textBounds = bounds;

        // テキストの矩形にパディング開始位置を分を反映
        textBounds.X += Padding.Left;
        // The text area starts as the client rectangle inset by Padding. With the default padding
        // of 4 and an 80x22 control, it is (4, 4, 72, 14).
        textBounds.Y += Padding.Top;

        // テキストの矩形にパディングサイズ分を反映
        textBounds.Width -= Padding.Horizontal;
        textBounds.Height -= Padding.Vertical;

        // イメージの矩形
        imageBounds = textBounds;

        // 矢印の矩形
        arrowBounds = bounds;

        // テキストの表示が有効な場合
        if (this.showText)
        {
            // イメージ表示有効か色アイコン表示有効かどうか
            if (this.showImage || this.showColorIcon)
            {
                // イメージ
                Image image = GetButtonImage();

                // イメージの幅
                int imageWidth;

                // イメージの高さ
                int imageHeight;

                // イメージが存在する場合
                if (image is not null)
                {
                    // 画像の幅
                    imageWidth = image.Width;

                    // 画像の高さ
                    imageHeight = image.Height;
                }
                else
                {
                    // 16x16 か 32x32 でイメージを表示
                    imageWidth = this.largeImage ? 32 : 16;

                    // スケールした計算用ビットマップを元の倍率で拡大縮小し整数丸めして取得
                    float dpiScale = Math.Min(this.scaleFactor.Width, this.scaleFactor.Height);

                    // 画像の幅
                    imageWidth = (int)Calc.Round(((float)imageWidth) * dpiScale, 0);

                    // 画像の高さ
                    imageHeight = imageWidth;
                }

                // 配置が縦の場合
                if (this.vertical)
                {
                    // In vertical layout, the image takes the top rows and the text starts one
                    // pixel below it.
                    imageBounds.Height = imageHeight;

                    textBounds.Y += imageHeight + 1;
                    textBounds.Height -= imageHeight + 1;
                }
                else
                {
                    // For example, with an 80x22 control, padding 4 and a 16-pixel image, the
                    // image area is X 4, width 16, and the text area becomes X 21, width 55.
                    imageBounds.Width = imageWidth;

                    textBounds.X += imageWidth + 1;
                    textBounds.Width -= imageWidth + 1;
                }
            }
        }

        // ドロップダウンボタンの場合
        if (this.dropDownButton)
        {
            // ３つの配置
            if (this.showText)
            {
                if (this.showImage || this.showColorIcon)
                {
                    // 配置が縦の場合
                    if (this.vertical)
                    {
                        // ドロップダウン矢印位置が下部の場合
                        if (this.dropDownMarkAlignmentBottom)
                        {
                            // 17=矢印高さ、14=テキストボックスとドロップダウンボタンの高さ
                            int height = (int)Calc.Round(this.scaleFactor.Height * 14.0f);

                            // 矢印高さ
                            int arrowHeight = (int)Calc.Round(this.scaleFactor.Height * 17.0f);

                            // This makes a full-width strip of arrowHeight pixels along the bottom
                            // edge. The text height is rebuilt as Padding.Bottom plus the old
                            // height minus the scaled 14.
                            arrowBounds.Y = bounds.Bottom - arrowHeight;
                            arrowBounds.Height = arrowHeight;

                            textBounds.Height = Padding.Bottom + (textBounds.Height - height);
                        }
                        else
                        {
                            // 17=矢印幅、14=テキストボックスとドロップダウンボタンの幅
                            int width = (int)Calc.Round(this.scaleFactor.Width * 14.0f);

                            // 矢印幅
                            int arrowWidth = (int)Calc.Round(this.scaleFactor.Width * 17.0f);

                            // In vertical layout, the arrow column at the right edge is limited to
                            // the text rows, so it sits beside the text below the image.
                            arrowBounds.X = bounds.Right - arrowWidth;
                            arrowBounds.Y = textBounds.Y;
                            arrowBounds.Width = arrowWidth;
                            arrowBounds.Height = textBounds.Height;

                            // The text width is rebuilt as Padding.Right plus the old width minus
                            // the scaled 14. For example, 4 + (55 − 14) = 45 at a scale of 1.
                            textBounds.Width = Padding.Right + (textBounds.Width - width);
                        }
                    }
                    else
                    {
                        // ドロップダウン矢印位置が下部の場合
                        if (this.dropDownMarkAlignmentBottom)
                        {
                            // 17=矢印高さ、14=テキストボックスとドロップダウンボタンの高さ
                            int height = (int)Calc.Round(this.scaleFactor.Height * 14.0f);

                            // 矢印高さ
                            int arrowHeight = (int)Calc.Round(this.scaleFactor.Height * 17.0f);

                            // In horizontal layout with the mark at the bottom, the arrow strip
                            // spans only the text columns, leaving the image column untouched.
                            arrowBounds.X = textBounds.X;  // イメージを含まない座標開始位置
                            arrowBounds.Y = bounds.Bottom - arrowHeight;
                            arrowBounds.Width = textBounds.Width;
                            arrowBounds.Height = arrowHeight;

                            textBounds.Height = Padding.Bottom + (textBounds.Height - height);
                        }
                        else
                        {
                            // 17=矢印幅、14=テキストボックスとドロップダウンボタンの幅
                            int width = (int)Calc.Round(this.scaleFactor.Width * 14.0f);

                            // 矢印幅
                            int arrowWidth = (int)Calc.Round(this.scaleFactor.Width * 17.0f);

                            // The arrow column keeps the full client height, because only its X
                            // and Width change. At a scale of 1, an 80-pixel-wide control gets an
                            // arrow area from X 63 to 80.
                            arrowBounds.X = bounds.Right - arrowWidth;
                            arrowBounds.Width = arrowWidth;

                            textBounds.Width = Padding.Right + (textBounds.Width - width);
                        }
                    }
                }
                else
                {
                    // ドロップダウン矢印位置が下部の場合
                    if (this.dropDownMarkAlignmentBottom)
                    {
                        // 17=矢印高さ、14=テキストボックスとドロップダウンボタンの高さ
                        int height = (int)Calc.Round(this.scaleFactor.Height * 14.0f);

                        // 矢印高さ
                        int arrowHeight = (int)Calc.Round(this.scaleFactor.Height * 17.0f);

                        // With text and no image, the image area still equals the text area, so
                        // both are shortened by the same amount below.
                        arrowBounds.Y = bounds.Bottom - arrowHeight;
                        arrowBounds.Height = arrowHeight;

                        textBounds.Height = Padding.Bottom + (textBounds.Height - height);

                        imageBounds.Height = Padding.Bottom + (imageBounds.Height - height);
                    }
                    else
                    {
                        // 17=矢印幅、14=テキストボックスとドロップダウンボタンの幅
                        int width = (int)Calc.Round(this.scaleFactor.Width * 14.0f);

                        // 矢印幅
                        int arrowWidth = (int)Calc.Round(this.scaleFactor.Width * 17.0f);

                        // Here both areas are narrowed identically. At a scale of 1 with default
                        // padding, 72 becomes 4 + (72 − 14) = 62.
                        arrowBounds.X = bounds.Right - arrowWidth;
                        arrowBounds.Width = arrowWidth;

                        textBounds.Width = Padding.Right + (textBounds.Width - width);

                        imageBounds.Width = Padding.Right + (imageBounds.Width - width);
                    }
                }
            }
            else
            {
                // With the text hidden, only an image or swatch shrinks its area for the arrow.
                // With neither shown, the arrow area stays the whole client rectangle, so the
                // arrow is centered in the control.
                if (this.showImage || this.showColorIcon)
                {
                    // ドロップダウン矢印位置が下部の場合
                    if (this.dropDownMarkAlignmentBottom)
                    {
                        // 17=矢印高さ、14=テキストボックスとドロップダウンボタンの高さ
                        int height = (int)Calc.Round(this.scaleFactor.Height * 14.0f);

                        // 矢印高さ
                        int arrowHeight = (int)Calc.Round(this.scaleFactor.Height * 17.0f);

                        arrowBounds.Y = bounds.Bottom - arrowHeight;
                        arrowBounds.Height = arrowHeight;

                        textBounds.Height = Padding.Bottom + (textBounds.Height - height);

                        imageBounds.Height = Padding.Bottom + (imageBounds.Height - height);
                    }
                    else
                    {
                        // 17=矢印幅、14=テキストボックスとドロップダウンボタンの幅
                        int width = (int)Calc.Round(this.scaleFactor.Width * 14.0f);

                        // 矢印幅
                        int arrowWidth = (int)Calc.Round(this.scaleFactor.Width * 17.0f);

                        arrowBounds.X = bounds.Right - arrowWidth;
                        arrowBounds.Width = arrowWidth;

                        textBounds.Width = Padding.Right + (textBounds.Width - width);

                        imageBounds.Width = Padding.Right + (imageBounds.Width - width);
                    }
                }
            }
        }
    }
    #endregion

    #region 外枠の描画
    /// <summary>
    /// 外枠を描画する
    /// </summary>
    /// <param name="graphics">グラフィックス</param>
    /// <param name="bounds">クライアント矩形</param>
    /// <param name="state">ボタン状態</param>
    private void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state)
    {
        // マウスカーソルが外枠に乗っている場合
        if (state == ButtonState.Hot)
        {
            // 外枠がマウスカーソルが乗っている状態で描画される
            ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Hot);
        }
        // ボタンが押されている場合
        else if (state == ButtonState.Pressed)
        {
            // 外枠が押されている状態で描画される
            ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Pressed);
        }
        // 無効かつチェック時で表示する許可をしている場合
        else if (state == ButtonState.Disabled && this.showDisableChecked && this.@checked)
        {
            // This branch is reached only when ShowDisableChecked is set. Otherwise a disabled,
            // checked button falls through to the flat or non-flat handling below.
            ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Pressed);
        }
        // 平面スタイルになっていない場合
        else if (this.flatStyle == false)
        {
            // 無効ボタンの場合
            if (state == ButtonState.Disabled)
            {
                // 外枠が無効な状態で描画される
                ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Disabled);
            }
            else
            {
                // 外枠が押されていない状態で描画される
                ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Normal);
            }
        }
    }
    #endregion

    #region イメージの描画
    /// <summary>
    /// イメージを描画する
    /// </summary>
    /// <param name="graphics">グラフィックス</param>
    /// <param name="bounds">イメージの矩形</param>
    /// <param name="state">ボタン状態</param>
    private void DrawImage(Graphics graphics, Rectangle bounds, ButtonState state)
    {
        // スケール補正済みのイメージ
        Image image = GetButtonImage();

        // Nothing is drawn when no image is available, so the reserved area is left blank.
        if (image is not null)
        {
            // x の描画開始位置
            int x;

            // y の描画開始位置
            int y;

            // X の余白
            int imageX = (bounds.Width - image.Width) / 2;

            // Y の余白
            int imageY = (bounds.Height - image.Height) / 2;

            x = bounds.X + imageX;
            y = bounds.Y + imageY;

            // イメージが無効な場合
            if (state == ButtonState.Disabled)
            {
                // バックグラウンド色
                Color backColor = this.BackColor;

                // 無効なイメージを描画する
                System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, image, x, y, backColor);
            }
            else
            {
                // イメージを描画する
                graphics.DrawImage(image, x, y, image.Width, image.Height);
            }
        }
    }
    #endregion

    #region 色アイコンの描画

    /// <summary>
    /// Draws a filled, outlined swatch of IconColor centered in the image area. Unlike images, its
    /// size does not follow the scale factor.
    /// </summary>
    private void DrawColorIcon(Graphics graphics, Rectangle bounds, ButtonState state)
    {
        // 色表示が無い場合
        if (this.IconColor.IsEmpty)
        {
            // An empty color means no swatch, which is also the default.
            return;
        }

        // 塗りつぶす矩形
        Rectangle rectangle = new Rectangle();

        // 大きいサイズの場合
        if (this.largeImage)
        {
            // The swatch widths of 30 and 14 are fixed pixel sizes and are not multiplied by
            // scaleFactor.
            rectangle.Width = 30;
        }
        // 小さいサイズの場合
        else
        {
            rectangle.Width = 14;
        }

        // 縁取り込みサイズで高さをセット
        rectangle.Height = (int)(rectangle.Width * 0.80);

        // X の余白
        int imageX = (bounds.Width - rectangle.Width) / 2;

        // Y の余白
        int imageY = (bounds.Height - rectangle.Height) / 2;

        // The swatch is centered the same way as an image: half of the leftover space on each
        // axis, rounded toward zero.
        rectangle.X = bounds.X + imageX;
        rectangle.Y = bounds.Y + imageY;

        // 塗りつぶし
        Color color = this.IconColor;
        ControlPaint.FillRectangle(graphics, rectangle, color);

        // 縁取り
        Color borderColor = ForeColor;
        // The outline uses ForeColor regardless of the button state, so it is not greyed when
        // disabled.
        ControlPaint.DrawRectangle(graphics, rectangle, borderColor);
    }
    #endregion

    #region テキストの描画
    /// <summary>
    /// テキストを描画する
    /// </summary>
    /// <param name="graphics">グラフィックス</param>
    /// <param name="bounds">テキストの矩形</param>
    /// <param name="state">ボタン状態</param>
    private void DrawText(Graphics graphics, Rectangle bounds, ButtonState state)
    {
        // テキスト色
        Color textColor;

        // 無効の場合
        if (state == ButtonState.Disabled)
        {
            // 無効色を代入
            textColor = SystemColors.GrayText;
        }
        else
        {
            // フォアグラウンド色を代入
            textColor = ForeColor;
        }

        // TextRenderer.DrawText のフラグ
        TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;

        // テキストの水平位置
        switch (this.textHorizontalAlignment)
        {
            // 自動で設定する場合
            case TextAlignment.Auto:
                {
                    // 配置が縦の場合
                    if (this.vertical)
                    {
                        // 文字を中央に設定する
                        flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
                    }
                    else
                    {
                        // 文字を左揃えに設定するので変更しない
                    }

                    // In horizontal Auto mode, the base flags are kept unchanged, which keeps the
                    // text left-aligned.
                    break;
                }

            // 文字を中央に設定する場合
            case TextAlignment.Center:
                {
                    // Center and Far replace the flags entirely, so the base set has to be
                    // repeated with the alignment flag added.
                    flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;

                    break;
                }

            // 文字を右揃えに設定する場合
            case TextAlignment.Far:
                {
                    // Far selects right alignment.
                    flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.Right | TextFormatFlags.WordBreak;

                    break;
                }

            // 文字を左揃えに設定する場合
            default:
                {
                    // 文字を左揃えに設定するので変更しない
                    break;
                }
        }

        // テキストの垂直位置
        switch (this.textVerticalAlignment)
        {
            // 自動で設定する場合
            case TextAlignment.Auto:
                {
                    // Auto vertical alignment means centered, the same as Center. Near falls
                    // through with no flag and stays at the top.
                    flags |= TextFormatFlags.VerticalCenter;

                    break;
                }

            // 文字を中央に設定する場合
            case TextAlignment.Center:
                {
                    flags |= TextFormatFlags.VerticalCenter;

                    break;
                }

            // 文字を下揃えに設定する場合
            case TextAlignment.Far:
                {
                    // Far selects the bottom edge.
                    flags |= TextFormatFlags.Bottom;

                    break;
                }
        }

        if (UseMnemonic == false)
        {
            // NoPrefix draws an ampersand literally instead of underlining the next letter. This
            // matches the measurement in GetTextOverLength.
            flags |= TextFormatFlags.NoPrefix;
        }

        // アイコン付きの場合
        if (this.showColorIcon)
        {
            // TextBoxControl is added whenever ShowColorIcon is set, even when ShowImage hides the
            // swatch.
            flags |= TextFormatFlags.TextBoxControl;
        }

        // テキストを描画する
        TextRenderer.DrawText(graphics, GetButtonText(), Font, bounds, textColor, flags);
    }
    #endregion

    #region ドロップダウンの描画
    /// <summary>
    /// ドロップダウンボタンを描画する
    /// </summary>
    /// <param name="graphics">グラフィックス</param>
    /// <param name="bounds">ドロップダウン矢印の矩形</param>
    /// <param name="state">ボタン状態</param>
    private void DrawDropDown(Graphics graphics, Rectangle bounds, ButtonState state)
    {
        // テキスト色
        Color textColor;

        // 無効の場合
        if (state == ButtonState.Disabled)
        {
            // 無効色を代入
            textColor = SystemColors.GrayText;
        }
        else
        {
            // フォアグラウンド色を代入
            textColor = ForeColor;
        }

        // 平面スタイルで、ドロップダウンボタンの平面スタイルを使用していないかどうか
        if (this.flatStyle && this.dropDownButtonFlatStyle == false)
        {
            // 無効ボタンの場合
            if (state == ButtonState.Disabled)
            {
                // 外枠が無効な状態で描画される
                ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Disabled);
            }
            // ボタンが押されていない場合
            else if (state == ButtonState.Normal)
            {
                // 外枠が押されていない状態で描画される
                ButtonRenderer.DrawButton(graphics, bounds, PushButtonState.Normal);
            }
        }

        // 描画位置の X
        int x;

        // 描画位置の Y
        int y;

        // X の余白
        int arrowX = (bounds.Width - 11) / 2;

        // Y の余白
        int arrowY = (bounds.Height - 11) / 2;

        x = bounds.X + arrowX;
        y = bounds.Y + arrowY;

        // ドロップダウンボタンを描画する
        ControlPaint.DrawDropDownIcon(graphics, textColor, x, y);
    }
    #endregion
}
