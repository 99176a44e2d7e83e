/*
 * Draws a Label-derived control as a split button: a main part and a smaller drop-down part,
 * placed side by side or, when SplitVertical is set, one above the other. Mouse handlers record
 * which part is under the pointer (hotIndex) and which got the left press (mouseDownIndex), using
 * 0 for none, 1 for the main part and 2 for the drop-down part. OnPaint turns these, with Enabled,
 * ButtonEnabled and Checked, into a ButtonState for each part. DrawBorder then draws the frames
 * and works out the image, text and arrow rectangles that the other Draw methods use. A release
 * over the part that was pressed raises ButtonClick or DropDownButtonClick.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SelveFen.UI.Forms
{
   /// <summary>
   /// ボタン
   /// </summary>
   [Designer(typeof(SplitFlatButtonDesigner))]
   public class SplitFlatButton : Label
   {
      /// <summary>
      /// ボタンの押下状態
      /// </summary>
      public enum ButtonState
      {
         /// <summary>
         /// 通常
         /// </summary>
         Normal,
         /// <summary>
         /// ホット
         /// </summary>
         Hot,
         /// <summary>
         /// 下部ホット
         /// </summary>
         LowHot,
         /// <summary>
         /// 押下
         /// </summary>
         Pressed,
         /// <summary>
         /// 無効
         /// </summary>
         Disabled
      }

      /// <summary>
      /// テキスト配置
      /// </summary>
      public enum TextAlignment
      {
         /// <summary>
         /// 自動
         /// </summary>
         Auto,

         /// <summary>
         /// ニア
         /// </summary>
         Near,

         /// <summary>
         /// センター
         /// </summary>
         Center,

         /// <summary>
         /// ファー
         /// </summary>
         Far,
      }

      /// <summary>
      /// Latest factor passed to ScaleControl, starting at (1, 1). GetClipBounds multiplies the
      /// unscaled split sizes by it.
      /// </summary>
      private SizeF scaleFactor;
      private PushButtonState buttonState;

      private string helpTopic;

      private string buttonText;
      private string buttonImageKey;

      private bool flatStyle;

      private bool showText;
      private bool showImage;
      private bool largeImage;

      private bool vertical;
      private bool splitVertical;

      private bool textInDropDown;

      private TextAlignment textHorizontalAlignment;
      private TextAlignment textVerticalAlignment;

      private bool overlapText;

      /// <summary>
      /// When true, OnPaint shows the main part as Pressed whatever the mouse is doing.
      /// OnButtonClick flips it when checkOnClick is set.
      /// </summary>
      private bool @checked;
      private bool checkOnClick;

      /// <summary>
      /// Disables only the main part. The drop-down part's state and its click depend on Enabled
      /// alone.
      /// </summary>
      private bool buttonEnabled;

      /// <summary>
      /// Part under the mouse: 0 for neither, 1 for the main part, 2 for the drop-down part.
      /// SetHotIndex sets it; mouse leave and mouse up reset it to 0.
      /// </summary>
      private int hotIndex;
      /// <summary>
      /// Part that took the left-button press, or 0. OnMouseUp compares it with hotIndex to decide
      /// whether a click happened.
      /// </summary>
      private int mouseDownIndex;

      /// <summary>
      /// Split sizes are the drop-down part's thickness in pixels at scale 1. The height is used
      /// when SplitVertical is set, otherwise the width.
      /// </summary>
      private int verticalSplitSize;
      private int horizontalSplitSize;

      /// <summary>
      /// コンストラクタ
      /// </summary>
      public SplitFlatButton()        
      {
         // These defaults agree with the DefaultValue attributes below. The remaining bool fields
         // start false and both alignments start at Auto.
         buttonState = PushButtonState.Normal;
         scaleFactor = new SizeF(1, 1);

         verticalSplitSize = 15;
         horizontalSplitSize = 15;


         buttonText = "";
         buttonImageKey = "";
         flatStyle = true;

         showText = true;

         buttonEnabled = true;
      }

      /// <summary>
      /// ボタンクリック
      /// </summary>
      [Category("SplitFlatButton")]
      [Description("ボタンクリック")]
      public event EventHandler ButtonClick;

      /// <summary>
      /// ボタンクリック
      /// </summary>
      /// <param name="e"></param>
      protected virtual void OnButtonClick(EventArgs e)
      {
         // Checked is toggled before the event is raised, so handlers already read the new value.
         // Refresh repaints at once instead of waiting for the queued paint.
         if (checkOnClick)
         {
            @checked = !@checked;
            Refresh();
         }

         // With no subscriber the click only toggles Checked (if enabled) and does nothing else.
         if (ButtonClick != null)
            ButtonClick(this, e);
      }

      /// <summary>
      /// ドロップダウンボタンクリック
      /// </summary>
      [Category("SplitFlatButton")]
      [Description("ドロップダウンボタンクリック")]
      public event EventHandler DropDownButtonClick;

      /// <summary>
      /// ドロップダウンボタンクリック
      /// </summary>
      /// <param name="e"></param>
      protected virtual void OnDropDownButtonClick(EventArgs e)
      {
         if (DropDownButtonClick != null)
            DropDownButtonClick(this, e);
      }



      /// <summary>
      /// ヘルプのトピック
      /// </summary>
      [Category("SplitFlatButton")]
      [DefaultValue("")]
      [Browsable(true)]
      [Description("ヘルプのトピック")]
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

      /// <summary>
      /// ボタンのテキスト
      /// </summary>
      [Category("SplitFlatButton")]
      [Localizable(true)]
      [Browsable(true)]
      [Description("ボタンのテキスト")]
      [DefaultValue("")]
      [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
      public string ButtonText
      {
         get
         {
            return buttonText;
         }
         set
         {
            buttonText = value;
            // Every setter that changes the look calls Invalidate so the control repaints with the
            // new value.
            Invalidate();
         }
      }

      /// <summary>
      /// ボタンのイメージキー
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [Description("ボタンのイメージキー")]
      [DefaultValue("")]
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

      /// <summary>
      /// フラットスタイル
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(true)]
      [Description("フラットスタイル")]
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

      /// <summary>
      /// イメージの表示非表示
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(true)]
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

      /// <summary>
      /// イメージの表示非表示
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(false)]
      [Description("イメージの表示非表示")]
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

      /// <summary>
      /// 32X32・16X16
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(false)]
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

      /// <summary>
      /// 縦型時の分割サイズ
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(15)]
      [Description("縦型時の分割サイズ")]
      public int VerticalSplitSize
      {
         get
         {
            // The getter and the setter both use the unscaled value. The factor is applied when
            // the parts are laid out.
            return verticalSplitSize;
         }
         set
         {
            verticalSplitSize = value;
            Invalidate();
         }
      }

      /// <summary>
      /// 横型時の分割サイズ
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(15)]
      [Description("横型時の分割サイズ")]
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

      /// <summary>
      /// 縦型・横型
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(false)]
      [Description("縦型・横型")]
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

      /// <summary>
      /// テキストをイメージと重ねる
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(false)]
      [Description("テキストをイメージと重ねる")]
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

      /// <summary>
      /// テキストとイメージの位置
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(false)]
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

      /// <summary>
      /// テキストをドロップボタン
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(false)]
      [Description("テキストをドロップボタン")]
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


      /// <summary>
      /// テキストの水平位置
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(TextAlignment.Auto)]
      [Description("テキストの水平位置")]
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

      /// <summary>
      /// テキストの垂直位置
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(TextAlignment.Auto)]
      [Description("テキストの垂直位置")]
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


      /// <summary>
      /// チェック
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(false)]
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

      /// <summary>
      /// クリックされたときに、自動的に押された状態および押されていない状態で表示するかどうかを示す値を取得または設定します。
      /// </summary>
      [Category("FlatButton")]
      [Browsable(true)]
      [DefaultValue(false)]
      [Description("クリックされたときに、自動的に押された状態および押されていない状態で表示するかどうかを示す値を取得または設定します。")]
      public bool CheckOnClick
      {
         get
         {
            return checkOnClick;
         }
         set
         {
            // No repaint is needed here because the flag only changes what OnButtonClick does on
            // later clicks.
            checkOnClick = value;
         }
      }

      /// <summary>
      /// ボタンのみ有効・無効
      /// </summary>
      [Category("SplitFlatButton")]
      [Browsable(true)]
      [DefaultValue(true)]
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
            // The drop-down part stays clickable while this is false. OnMouseUp checks
            // buttonEnabled only for part 1.
            Invalidate();
         }
      }


      /// <summary>
      /// オートサイズ
      /// </summary>
      public override bool AutoSize
      {
         get
         {
            // The getter always reports false and the setter drops the value, so the size comes
            // only from Size or DefaultSize. The layout is computed from ClientRectangle.
            return false;
         }
         set
         {

         }
      }

      /// <summary>
      /// デフォルトサイズ
      /// </summary>
      protected override Size DefaultSize
      {
         get
         {
            return new Size(80, 22);
         }
      }

      /// <summary>
      /// デフォルトマージン
      /// </summary>
      protected override Padding DefaultMargin
      {
         get
         {
            return new Padding(0);
         }
      }

      /// <summary>
      /// デフォルトパディング
      /// </summary>
      protected override Padding DefaultPadding
      {
         get
         {
            // Padding is subtracted from the text area in DrawBorder. With the defaults (80x22
            // control, split 15), the main part is 65 wide and is drawn 66 wide, so the text gets
            // 66-8=58 by 22-8=14 pixels starting at (4, 4).
            return new Padding(4);
         }
      }


      /// <summary>
      /// ヘルプトピックを取得
      /// </summary>
      /// <returns>ヘルプトピック</returns>
      public virtual string GetHelpTopic()
      {
         return helpTopic;
      }


      /// <summary>
      /// ボタンテキストを取得
      /// </summary>
      /// <returns>ボタンテキスト</returns>
      public virtual string GetButtonText()
      {
         return buttonText;
      }

      /// <summary>
      /// ボタンイメージを取得
      /// </summary>
      /// <returns>ボタンイメージ</returns>
      public virtual Image GetButtonImage()
      {
         // The inherited Image property wins. The resource lookup runs only when Image is null and
         // a key is set.
         Image image = Image;

         if (image == null)
         {
            if (!string.IsNullOrEmpty(buttonImageKey))
            {
               string key = buttonImageKey;
               // With LargeImage the key gets the suffix "_L", so the large and small images are
               // stored under separate keys.
               if (LargeImage)
                  key += "_L";

               // Any exception from the lookup is swallowed and leaves image null. A resource that
               // is missing or isn't an Image also yields null, through GetObject and the "as"
               // cast. A new ResourceManager is built on every call, and DrawImage makes this call
               // on each paint.
               try
               {
                  System.Resources.ResourceManager manager = new System.Resources.ResourceManager("SelveFen.UI.Forms.Resource", this.GetType().Assembly);
                  image = manager.GetObject(key) as Image;
               }
               catch (Exception)
               {

               }

            }
         }

         return image;
      }


      /// <summary>
      /// Onペイントイベント
      /// </summary>
      /// <param name="e">イベント引数</param>
      protected override void OnPaint(PaintEventArgs e)
      {
         // The whole client area is painted with BackColor first. In flat style a Normal part
         // draws no frame, so this background is all that shows there.
         Rectangle bounds = ClientRectangle;
         ControlPaint.FillRectangle(e.Graphics, bounds, BackColor);

         // Main part: Disabled if the control or the main part is off, Pressed if Checked.
         // Otherwise the state comes from the mouse: hovering part 1 gives Pressed if part 1 was
         // pressed, LowHot if part 2 was pressed, or else Hot. Hovering part 2 gives LowHot, and
         // hovering neither gives Normal.
         ButtonState state1;  //左側のボタン
         if (Enabled && buttonEnabled)
         {
            if (@checked)
            {
               state1 = ButtonState.Pressed;
            }
            else
            {
               switch (hotIndex)
               {
                  case 1:
                     switch (mouseDownIndex)
                     {
                        case 1:
                           state1 = ButtonState.Pressed;
                           break;
                        case 2:
                           state1 = ButtonState.LowHot;
                           break;
                        default:
                           state1 = ButtonState.Hot;
                           break;
                     }
                     break;
                  case 2:
                     state1 = ButtonState.LowHot;
                     break;
                  default:
                     state1 = ButtonState.Normal;
                     break;
               }
            }
         }
         else
         {
            state1 = ButtonState.Disabled;
         }

         // The drop-down part follows the mirror rule with the indexes swapped. It ignores
         // buttonEnabled and Checked, so it stays active while only the main part is disabled.
         ButtonState state2;  //右側のボタン
         if (Enabled)
         {
            switch (hotIndex)
            {
               case 2:
                  switch (mouseDownIndex)
                  {
                     case 2:
                        state2 = ButtonState.Pressed;
                        break;
                     case 1:
                        state2 = ButtonState.LowHot;
                        break;
                     default:
                        state2 = ButtonState.Hot;
                        break;
                  }
                  break;
               case 1:
                  state2 = ButtonState.LowHot;
                  break;
               default:
                  state2 = ButtonState.Normal;
                  break;
            }
         }
         else
         {
            state2 = ButtonState.Disabled;
         }

         // DrawBorder fills these through ref. The frames are drawn first, then the arrow, image
         // and text on top of them.
         Rectangle imageBounds = new Rectangle();
         Rectangle textBouns = new Rectangle();
         Rectangle arrowBouns = new Rectangle();

          DrawBorder(e.Graphics,  bounds, state1, state2, ref imageBounds, ref textBouns, ref arrowBouns);

         DrawDropDown(e.Graphics,  arrowBouns, state2);

         if (showImage)
         {
            DrawImage(e.Graphics, imageBounds,  state1);
         }

         if (showText)
         {
            DrawText(e.Graphics, textBouns, state1);
         }
      }

      /// <summary>
      /// クリップ範囲を取得する
      /// </summary>
      /// <param name="bounds">境界域</param>
      /// <param name="clipBounds1">クリップ境界１</param>
      /// <param name="clipBounds2">クリップ境界２</param>
      private void GetClipBounds(Rectangle bounds, out Rectangle clipBounds1, out Rectangle clipBounds2)
      {
         // Both rectangles start as the full bounds. The drop-down part gets the scaled split size
         // along one axis, and the main part gets what is left. For example, a control 80 wide
         // with factor 1.25 gives 15*1.25=18.75, rounded to 19, so part 1 spans X 0..61 and part 2
         // starts at X 61 with width 19.
         clipBounds1 = bounds;
         clipBounds2 = bounds;

         if (splitVertical)
         {
            int verticalSplitSize = (int)DotCAD.Math.Calc.Round(this.verticalSplitSize * (double)scaleFactor.Height);
            clipBounds1.Height = clipBounds1.Height - verticalSplitSize;
            clipBounds2.Height = (int)DotCAD.Math.Calc.Round(this.verticalSplitSize * (double)scaleFactor.Height);
            clipBounds2.Y = clipBounds1.Bottom;
         }
         else
         {
            int horizontalSplitSize = (int)DotCAD.Math.Calc.Round(this.horizontalSplitSize * (double)scaleFactor.Width);
            clipBounds1.Width = clipBounds1.Width - horizontalSplitSize;
            clipBounds2.Width = (int)DotCAD.Math.Calc.Round(this.horizontalSplitSize * (double)scaleFactor.Width);
            clipBounds2.X = clipBounds1.Right;
         }
      }

      /// <summary>
      /// ホットインデックスを設定する
      /// </summary>
      /// <param name="location">位置</param>
      private void SetHotIndex(Point location)
      {
         // A point inside neither part gives index 0, the same as no hover.
         int index = 0;

         Rectangle bounds = ClientRectangle;

         Rectangle clipBounds1;
         Rectangle clipBounds2;
         GetClipBounds(bounds, out clipBounds1, out clipBounds2);

         if (clipBounds1.Contains(location))
         {
            index = 1;
         }
         else if (clipBounds2.Contains(location))
         {
            index = 2;
         }

         // The control repaints only when the hovered part changes, not on every mouse move.
         if (hotIndex != index)
         {
            hotIndex = index;
            Refresh();
         }
      }

      /// <summary>
      /// OnMouseMoveイベント
      /// </summary>
      /// <param name="e">イベント引数</param>
      protected override void OnMouseMove(MouseEventArgs e)
      {
         base.OnMouseMove(e);

         Point location = e.Location;
         SetHotIndex(location);
      }

      /// <summary>
      /// OnMouseLeaveイベント
      /// </summary>
      /// <param name="e">イベント引数</param>
      protected override void OnMouseLeave(EventArgs e)
      {
         base.OnMouseLeave(e);

         // Clearing mouseDownIndex on leave means a press dragged out of the control produces no
         // click, because OnMouseUp then finds 0.
         if (hotIndex != 0 || mouseDownIndex != 0)
         {
            mouseDownIndex = 0;

            hotIndex = 0;
            Refresh();
         }
      }

      /// <summary>
      /// OnMouseDownイベント
      /// </summary>
      /// <param name="e">イベント引数</param>
      protected override void OnMouseDown(MouseEventArgs e)
      {
         base.OnMouseDown(e);

         // A press is recorded only for the left button and only over a part. A press while
         // hotIndex is 0 leaves mouseDownIndex at 0.
         if (e.Button == MouseButtons.Left)
         {
            int index = hotIndex;
            if (index != 0)
            {
               mouseDownIndex = index;
               Refresh();
            }
         }
      }

      /// <summary>
      /// OnMouseUpイベント
      /// </summary>
      /// <param name="e">イベント引数</param>
      protected override void OnMouseUp(MouseEventArgs e)
      {
         base.OnMouseUp(e);
         if (e.Button == MouseButtons.Left)
         {
            // Both indexes are cleared and the control repainted before any event is raised, so
            // handlers run with the button already drawn idle. A click needs the release over the
            // part that was pressed. Pressing part 1, dragging onto part 2 and releasing gives
            // upIndex 2 against downIndex 1, so no event fires.
            int downIndex = mouseDownIndex;
            if (downIndex != 0)
            {
               int upIndex = hotIndex;

               mouseDownIndex = 0;

               hotIndex = 0;
               Refresh();

               if (upIndex == downIndex && Enabled)
               {
                  if (upIndex == 1)
                  {
                     if (buttonEnabled)
                     {
                        OnButtonClick(EventArgs.Empty);
                     }
                  }
                  else if (upIndex == 2)
                  {
                     OnDropDownButtonClick(EventArgs.Empty);
                  }
               }
            }
         }
      }

      /// <summary>
      /// ProcessMnemonicイベント
      /// </summary>
      /// <param name="charCode">キーコード</param>
      /// <returns>ボタンの有効無効</returns>
      protected override bool ProcessMnemonic(char charCode)
      {
         // The mnemonic character is matched against the inherited Text property. A match raises
         // the main-part click and returns true to mark the key as handled.
         if (UseMnemonic && Enabled && TopLevelControl != null && IsMnemonic(charCode, Text))
         {
            OnButtonClick(EventArgs.Empty);
            return true;
         }
         return false;
      }

      /// <summary>
      /// Scaleイベント
      /// </summary>
      /// <param name="factor">比</param>
      /// <param name="specified">指定境界</param>
      protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
      {
         base.ScaleControl(factor, specified);

         // Only the latest factor is kept. It replaces the stored one and is not multiplied with
         // earlier factors.
         scaleFactor = factor;
      }

      /// <summary>
      /// ボーダーを描画する
      /// </summary>
      /// <param name="graphics">グラフィクスインスタンス</param>
      /// <param name="bounds">境界域</param>
      /// <param name="state1">ボタン状態１</param>
      /// <param name="state2">ボタン状態２</param>
      /// <param name="imageBounds">イメージ境界域</param>
      /// <param name="textBounds">テキスト境界域</param>
      /// <param name="arrowBounds">アロー境界域</param>
      private void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state1, ButtonState state2, ref Rectangle imageBounds, ref Rectangle textBounds, ref Rectangle arrowBounds)
      {
         Rectangle clipBounds1;
         Rectangle clipBounds2;
         GetClipBounds(bounds, out clipBounds1, out clipBounds2);

         // The draw rectangles reach past the clip rectangles at the split so that the frame edges
         // facing the split fall outside the clip. Part 1 grows by 1 pixel and part 2 grows by 2
         // pixels backward. With the default 80-wide control and split 15, the clip for part 1 is
         // 0..65 and it is drawn 66 wide; part 2 is clipped from 65 but drawn from 63 with width
         // 17.
         Rectangle drawBounds1 = clipBounds1;
         Rectangle drawBounds2 = clipBounds2;
         if (splitVertical)
         {
            drawBounds1.Height = drawBounds1.Height + 1;

            drawBounds2.Height = drawBounds2.Height + 2;
            drawBounds2.Y = drawBounds2.Y - 2;
         }
         else
         {
            drawBounds1.Width = drawBounds1.Width + 1;

            drawBounds2.Width = drawBounds2.Width + 2;
            drawBounds2.X = drawBounds2.X - 2;
         }


         #region ボタン１
         // Saving and restoring the graphics state keeps part 1's clip from narrowing part 2's
         // drawing or anything drawn after DrawBorder.
         GraphicsState g1 = graphics.Save();
         graphics.IntersectClip(clipBounds1);

         // LowHot is drawn as a Normal push button, so the part not under the mouse still shows a
         // frame beside the active one. In flat style a Normal part draws nothing. A disabled main
         // part gets a disabled frame only while part 2 is LowHot, Hot or Pressed.
         if (state1 == ButtonState.LowHot)
         {
            ButtonRenderer.DrawButton(graphics, drawBounds1, PushButtonState.Normal);
         }
         else if (state1 == ButtonState.Hot)
         {
            ButtonRenderer.DrawButton(graphics, drawBounds1, PushButtonState.Hot);
         }
         else if (state1 == ButtonState.Pressed)
         {
            ButtonRenderer.DrawButton(graphics, drawBounds1, PushButtonState.Pressed);
         }
         else if (!flatStyle)
         {
            if (state1 == ButtonState.Disabled)
            {
               ButtonRenderer.DrawButton(graphics, drawBounds1, PushButtonState.Disabled);
            }
            else
            {
               ButtonRenderer.DrawButton(graphics, drawBounds1, PushButtonState.Normal);
            }
         }
         else if (state1 == ButtonState.Disabled)
         {
            switch (state2)
            {
               case ButtonState.LowHot:
               case ButtonState.Hot:
               case ButtonState.Pressed:
                  ButtonRenderer.DrawButton(graphics, drawBounds1, PushButtonState.Disabled);
                  break;
            }
         }

         graphics.Restore(g1);
         #endregion

         #region ボタン２
         GraphicsState g2 = graphics.Save();
         graphics.IntersectClip(clipBounds2);

         // Part 2 uses the same mapping, but in flat style a Disabled part 2 draws no frame at
         // all.
         if (state2 == ButtonState.LowHot)
         {
            ButtonRenderer.DrawButton(graphics, drawBounds2, PushButtonState.Normal);
         }
         else if (state2 == ButtonState.Hot)
         {
            ButtonRenderer.DrawButton(graphics, drawBounds2, PushButtonState.Hot);
         }
         else if (state2 == ButtonState.Pressed)
         {
            ButtonRenderer.DrawButton(graphics, drawBounds2, PushButtonState.Pressed);
         }
         else if (!flatStyle)
         {
            if (state2 == ButtonState.Disabled)
            {
               ButtonRenderer.DrawButton(graphics, drawBounds2, PushButtonState.Disabled);
            }
            else
            {
               ButtonRenderer.DrawButton(graphics, drawBounds2, PushButtonState.Normal);
            }
         }

         graphics.Restore(g2);
         #endregion

         // A ButtonShadow divider is drawn inside part 1 along its edge at the split, one pixel in
         // from each end. It is drawn whenever any frame is visible: always in non-flat style,
         // otherwise only while either part is active.
         if (!flatStyle ||
            state1 == ButtonState.LowHot || state1 == ButtonState.Hot || state1 == ButtonState.Pressed ||
            state2 == ButtonState.LowHot || state2 == ButtonState.Hot || state2 == ButtonState.Pressed)
         {
            if (splitVertical)
            {
               graphics.DrawLine(SystemPens.ButtonShadow, clipBounds1.Left + 1, clipBounds1.Bottom - 1, clipBounds1.Right - 2, clipBounds1.Bottom - 1);
            }
            else
            {
               graphics.DrawLine(SystemPens.ButtonShadow, clipBounds1.Right - 1, clipBounds1.Top + 1, clipBounds1.Right - 1, clipBounds1.Bottom - 2);
            }
         }


         #region 各位置
         // With text in the drop-down part, the image is centered in part 1. The text fills part 2
         // minus Padding, and the 11x11 arrow sits 15 pixels in from part 2's far edge:
         // bottom-centered when Vertical is set, otherwise right side and vertically centered.
         // These arrow offsets are not scaled.
         if (textInDropDown)
         {
            if (largeImage) imageBounds.Width = 32;
            else imageBounds.Width = 16;
            imageBounds.Height = imageBounds.Width;

            int dx = (drawBounds1.Width - imageBounds.Width) / 2;
            imageBounds.X = drawBounds1.X + dx;
            int dy = (drawBounds1.Height - imageBounds.Height) / 2;
            imageBounds.Y = drawBounds1.Y + dy;


            arrowBounds.Width = 11;
            arrowBounds.Height = 11;
            if (vertical)
            {
               int dx2 = (drawBounds2.Width - 11) / 2;
               arrowBounds.X = drawBounds2.X + dx2;
               arrowBounds.Y = drawBounds2.Bottom - 15;
            }
            else
            {

               arrowBounds.X = drawBounds2.Right - 15;
               int dy2 = (drawBounds2.Height - 11) / 2;
               arrowBounds.Y = drawBounds2.Y + dy2;
            }


            textBounds = drawBounds2;


            textBounds.X = textBounds.X + this.Padding.Left;
            textBounds.Y = textBounds.Y + this.Padding.Top;
            textBounds.Width = textBounds.Width - this.Padding.Horizontal;
            textBounds.Height = textBounds.Height - this.Padding.Vertical;

            // Unless the text may overlap, it is cut off where the arrow begins. For a 100x22
            // control with split 60, part 2 is drawn from X 38 to 100, the arrow is at X 85 and
            // the text starts at 42, so the text width becomes 85-42=43.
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
            // Otherwise the text area is part 1 minus Padding, and the arrow is centered in part
            // 2.
            textBounds = drawBounds1;

            textBounds.X = textBounds.X + this.Padding.Left;
            textBounds.Y = textBounds.Y + this.Padding.Top;
            textBounds.Width = textBounds.Width - this.Padding.Horizontal;
            textBounds.Height = textBounds.Height - this.Padding.Vertical;

            if (largeImage) imageBounds.Width = 32;
            else imageBounds.Width = 16;
            imageBounds.Height = imageBounds.Width;

            // With text shown, the image goes at the top center when Vertical is set, otherwise at
            // the left edge, vertically centered. When the image is shown and overlap is off, the
            // text moves past it with a 1-pixel gap. In the default 58-wide area a 16-pixel image
            // moves the text from X 4 to 21 and cuts its width to 41.
            if (showText)
            {
               if (vertical)
               {
                  int dx1 = (textBounds.Width - imageBounds.Width) / 2;
                  imageBounds.X = textBounds.X + dx1;
                  imageBounds.Y = textBounds.Y;

                  if (!overlapText && showImage)
                  {
                     textBounds.Y = imageBounds.Height + textBounds.Y + 1;
                     int textHeight = -(1 + imageBounds.Height);
                     textBounds.Height = textBounds.Height + textHeight;
                  }
               }
               else
               {
                  imageBounds.X = textBounds.X;

                  int dy1 = (textBounds.Height - imageBounds.Height) / 2;
                  imageBounds.Y = textBounds.Y + dy1;

                  if (!overlapText && showImage)
                  {
                     textBounds.X = imageBounds.Width + textBounds.X + 1;
                     int textWidth = -(1 + imageBounds.Width);
                     textBounds.Width = textBounds.Width + textWidth;
                  }
               }
            }
            else
            {
               // With no text, the image is centered both ways in the padded area.
               int dx1 = (textBounds.Width - imageBounds.Width) / 2;
               imageBounds.X = textBounds.X + dx1;
               int dy1 = (textBounds.Height - imageBounds.Height) / 2;
               imageBounds.Y = textBounds.Y + dy1;

            }


            // With the defaults, part 2 is drawn at X 63, 17 wide and 22 high, so the arrow lands
            // at X 63+(17-11)/2=66 and Y (22-11)/2=5.
            arrowBounds.Width = 11;
            arrowBounds.Height = 11;

            int dx2 = (drawBounds2.Width - 11) / 2;
            arrowBounds.X = drawBounds2.X + dx2;

            int dy2 = (drawBounds2.Height - 11) / 2;
            arrowBounds.Y = drawBounds2.Y + dy2;

         }
         #endregion
      }



      /// <summary>
      /// イメージを描画する
      /// </summary>
      /// <param name="graphics">グラフィクスインスタンス</param>
      /// <param name="bounds">境界域</param>
      /// <param name="state">ボタン状態</param>
      private void DrawImage(Graphics graphics, Rectangle bounds, ButtonState state)
      {
         // The image state follows the main part. The image is drawn at its own size from the
         // rectangle's top-left corner, and the rectangle's size does not scale it. Nothing is
         // drawn when GetButtonImage returns null.
         Image image = GetButtonImage();

         if (image != null)
         {
            if (state == ButtonState.Disabled)
            {
               System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, image, bounds.X, bounds.Y, BackColor);
            }
            else
            {
               graphics.DrawImage(image, bounds.X, bounds.Y, image.Width, image.Height);
            }

         }
      }

      /// <summary>
      /// テキストを描画する
      /// </summary>
      /// <param name="graphics">グラフィクスインスタンス</param>
      /// <param name="bounds">境界域</param>
      /// <param name="state">ボタン状態</param>
      private void DrawText(Graphics graphics, Rectangle bounds, ButtonState state)
      {
         // The text is grey whenever the main part is disabled, including when only ButtonEnabled
         // is false.
         Color color;
         if (state == ButtonState.Disabled)
         {
            color = SystemColors.GrayText;
         }
         else
         {
            color = ForeColor;
         }

         // With no horizontal or vertical flag the text is aligned left and top. Words wrap
         // without splitting full-width characters, and overflow ends in an ellipsis. Auto centers
         // the text horizontally only when Vertical stacks the image above it, and Near keeps the
         // left default.
         TextFormatFlags formatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
         switch (textHorizontalAlignment)
         {
            case TextAlignment.Auto:
               if (vertical)
                  formatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
               break;
            case TextAlignment.Center:
               formatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
               break;
            case TextAlignment.Far:
               formatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.Right | TextFormatFlags.WordBreak;
               break;
         }

         // Vertically, Auto and Center both center the text, Far puts it at the bottom, and Near
         // leaves it at the top.
         switch (textVerticalAlignment)
         {
            case TextAlignment.Auto:
               formatFlags |= TextFormatFlags.VerticalCenter;
               break;
            case TextAlignment.Center:
               formatFlags |= TextFormatFlags.VerticalCenter;
               break;
            case TextAlignment.Far:
               formatFlags |= TextFormatFlags.Bottom;
               break;
         }

         // Without UseMnemonic an ampersand is drawn as a literal character instead of marking an
         // underlined access key.
         if (!UseMnemonic)
            formatFlags |= TextFormatFlags.NoPrefix;

         // The text comes through the virtual GetButtonText, so a subclass can supply it without
         // changing ButtonText.
         TextRenderer.DrawText(graphics, GetButtonText(), Font, bounds, color, formatFlags);
      }

      /// <summary>
      /// ドロップダウンを描画する
      /// </summary>
      /// <param name="graphics">グラフィクスインスタンス</param>
      /// <param name="bounds">境界域</param>
      /// <param name="state">ボタン状態</param>
      private void DrawDropDown(Graphics graphics, Rectangle bounds, ButtonState state)
      {
         // The arrow uses part 2's state, so it turns grey only when the whole control is
         // disabled.
         Color color;
         if (state == ButtonState.Disabled)
         {
            color = SystemColors.GrayText;
         }
         else
         {
            color = ForeColor;
         }

         // Only the top-left corner of the arrow rectangle is passed on. The 11x11 size set in
         // DrawBorder matters only for where that corner is placed.
         ControlPaint.DrawDropDownIcon(graphics, color, bounds.X, bounds.Y);
      }

   }
}
