/*
 * Shows a list of strings or objects in a borderless tool-window drop-down and reports the item
 * the user confirms. Items are appended with SetDropDownItems, and CalcBounds sizes and places the
 * form against a cell. Hovering with no button pressed selects the item under the cursor. A click
 * or Enter marks the choice as confirmed and closes, Escape or losing activation closes without
 * it, and OnClosed then calls the Selected handler once with SelectedObject when a choice was
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DotCAD.Math;

namespace SelveFen.UI.Forms
{
    /// <summary>
    /// ドロップダウンフォーム:パラメータのリストボックス
    /// </summary>
    public partial class DropDownFormParameterList : Form
    {
        /// <summary>
        /// Ensures the Selected handler runs at most once across OnClosed calls.
        /// </summary>
        private bool closed; // closing event done once
        /// <summary>
        /// True only after a click or Enter; an item that is merely highlighted is not reported.
        /// </summary>
        private bool selected;
        private DropDownFormParameterListSelectedEventHandler eventHandler;

        public DropDownFormParameterList()
        {
            // On failure the half-built form is disposed before the exception is rethrown.
            try
            {
                InitializeComponent();
                LanguageText.SetupDefaultFont(this);
                // The item height follows the scale factor, for example 14 at factor 1 and 21 at
                // factor 1.5, and CalcBounds uses it for the list height.
                this.listBox.ItemHeight = (int)Calc.Round(Application.DefaultAutoScaleFactor.Height * 14, 0 );
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 選択イベント
        /// </summary>
        public DropDownFormParameterListSelectedEventHandler Selected
        {
            get { return eventHandler; }
            set { eventHandler = value; }
        }

        /// <summary>
        /// 選択されているオブジェクト
        /// </summary>
        public object SelectedObject
        {
            get {
                // Null when nothing is selected.
                if(this.listBox.SelectedIndex >= 0
                    && this.listBox.SelectedIndex < this.listBox.Items.Count)
                {
                    return this.listBox.Items[this.listBox.SelectedIndex];
                }
                return null;
            }
            set {
                // Selects the first item equal to value; when nothing matches, including for null,
                // the current selection stays.
                for (int bi = 0; bi < this.listBox.Items.Count; bi++)
                {
                    if (this.listBox.Items[bi].Equals(value))
                    {
                        this.listBox.SelectedIndex = bi;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// ドロップダウンの項目を設定する
        /// </summary>
        public void SetDropDownItems(List<string> items )
        {
            // Items are appended to any already present rather than replacing them.
            foreach (string str in items)
            {
                this.listBox.Items.Add(str);
            }
        }

        /// <summary>
        /// ドロップダウンの項目を設定する
        /// </summary>
        public void SetDropDownItems(List<object> items)
        {
            foreach (object obj in items)
            {
                this.listBox.Items.Add(obj);
            }
        }

        /// <summary>
        /// ドロップダウンの表示位置の計算
        /// </summary>
        /// <param name="cellBounds">表示するセルの境界</param>
        /// <param name="dropup">上方向表示有無</param>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            Size szBounds = new System.Drawing.Size();

            // The width starts as the widest ToString text of the items, measured in the list
            // font.
            for(int bi=0; bi<this.listBox.Items.Count; bi++)
            {
                Size itemSize = ControlPaint.MeasureTextItem(this.listBox.Items[bi].ToString(),
                    this.listBox.Font);
                if (szBounds.Width < itemSize.Width)
                    szBounds.Width = itemSize.Width;
            }

            // 最大サイズ調整
            int maxWidth = (int)Calc.Round(Application.DefaultAutoScaleFactor.Width * 1000, 0);
            int maxHeight = (int)Calc.Round(Application.DefaultAutoScaleFactor.Height * 300, 0);
            int borderSize = SystemInformation.BorderSize.Width * 2;
            szBounds.Width += borderSize;
            szBounds.Height = maxHeight;

            // スクロールバーの幅追加
            szBounds.Width += SystemInformation.VerticalScrollBarWidth;

            // もしスクロールが必要なら、高さをリスト高に補正し、幅にスクロールバー幅を追加
            szBounds.Height = this.listBox.Items.Count * this.listBox.ItemHeight;

            //ボーダー幅を加算
            int borderSizeH = SystemInformation.BorderSize.Height * 2;
            // The height taken from maxHeight above is replaced by the full list height plus top
            // and bottom borders.
            szBounds.Height += borderSizeH;
            // A list taller than maxHeight is cut to whole rows and gains a second scrollbar
            // width. Example with item height 14, maxHeight 300 and 1-pixel borders: 30 items give
            // 420+2=422, over the cap, so 300/14=21 rows make 294+2=296 high, while 5 items stay
            // at 70+2=72.
            if (szBounds.Height > maxHeight)
            {
                int itemNum = maxHeight / this.listBox.ItemHeight;
                szBounds.Height = this.listBox.ItemHeight * itemNum;
                int borderSizeA = SystemInformation.BorderSize.Height * 2;
                szBounds.Height += borderSizeA;

                szBounds.Width += SystemInformation.VerticalScrollBarWidth;
            }

            // (2)もし幅がセルを含んでいるよりも小さいなら、大きくする
            if (szBounds.Width < cellBounds.Width)
                szBounds.Width = cellBounds.Width;
            // 幅の最大幅制限
            if (szBounds.Width > maxWidth)
                szBounds.Width = maxWidth;

            // Calculate drop-down/up bounds
            if (dropup)
            {
                // The width is raised to the cell width and then capped at maxWidth, which wins if
                // both apply. dropup opens the form above the cell, otherwise below, and the
                // rectangle becomes the form's bounds.
                Rectangle bounds = ControlPaint.GetDropUpBounds(cellBounds, szBounds);
                this.Bounds = bounds;
            }
            else
            {
                Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, szBounds);
                this.Bounds = bounds;
            }
        }

        /// <summary>
        /// ドロップダウンの表示位置の計算
        /// </summary>
        /// <param name="cellBounds">表示するセルの境界</param>
        public void CalcBounds(Rectangle cellBounds)
        {
            // Defaults to opening below the cell.
            CalcBounds(cellBounds, false);
        }

        #region OverrideMethod
        /// <summary>
        /// ダイアログキーの処理
        /// </summary>
        /// <param name="keyData">キー情報</param>
        /// <returns>動作可否</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                // 返車はOK
                this.selected = true;
                this.Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                // ESCキーでキャンセル
                this.Close();
                // selected stays false here, so closing reports nothing.
                return true;
            }

            // Other keys keep the standard dialog handling.
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// ダイアログクローズイベント
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnClosed(EventArgs e)
        {
            // base.OnClosed runs first here, so Closed subscribers run before the Selected handler
            // is called.
            base.OnClosed(e);
            if (!this.closed)
            {
                this.closed = true;
                // 選択されている場合はイベントを送信する
                if (this.selected && this.eventHandler != null)
                {
                    eventHandler(this, this.SelectedObject);
                }
            }
        }
        #endregion


        #region eventMethod
        private void DropDownFormParameterList_Deactivate(object sender, EventArgs e)
        {
            // Closes without setting selected, so nothing is reported.
            Close();
        }
        private void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // If no button is pressed, select item under cursor
            if (e.Button == MouseButtons.None)
            {
                // NoMatches comes back when the cursor is past the last item, and the selection
                // then stays; while a button is pressed the selection does not follow the cursor.
                int index = this.listBox.IndexFromPoint(e.Location);
                if (index != ListBox.NoMatches)
                    this.listBox.SelectedIndex = index;
            }
        }

        private void ListBox_Click(object sender, EventArgs e)
        {
            // A click confirms whichever item is selected, which hovering has normally set to the
            // item under the cursor.
            this.selected = true;
            Close();
        }
        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Draws the item's display text in the colors the list supplies for its state; an
            // index outside the items, such as -1 on an empty list, gets only the background.
            if (e.Index >= 0 && e.Index < this.listBox.Items.Count)
            {
                Color backColor = e.BackColor;
                Color foreColor = e.ForeColor;
                Rectangle itemBounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics,
                    this.listBox.GetItemText(this.listBox.Items[e.Index]), e.Font, itemBounds, foreColor, backColor);
            }
            else
            {
                e.DrawBackground();
            }
        }

        #endregion
    }
}
