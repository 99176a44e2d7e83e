/*
 * Shows a drop-down form in which each property row has a check box, a name and a value cell,
 * grouped under heading rows. The constructor fills the grid from the dictionary. The shared check
 * box filters which rows are visible and hides headings that have nothing left under them.
 * Clicking a value cell opens a child value list. While that list is open, skipClose stops this
 * form from closing when it loses focus. When this form closes, the checked rows are collected as
 * "group.name" to value pairs and passed to SelectedEventHandler, and SetProperties can pre-check
 * the same pairs after construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DotCAD.Math;

namespace SelveFen.UI.Forms
{
    // ========================================================================
    /// <summary>
    /// プロパティキー選択用のフォームクラスです。
    /// </summary>
    public class DropDownFormPropertyKeys : Form
    {
        /// <summary>
        /// Holds heading rows and property rows; the indexer returns the object attached to a row,
        /// and only property rows carry a ParameterValuesItem, which is how every loop below tells
        /// them apart.
        /// </summary>
        private GroupingDataGridView dataGridView;
        private CheckBox sharedCheckBox;
        private DataGridViewCheckBoxColumn checkColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewCustomComboBoxColumn valueColumn;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Called once in OnClosed with the checked properties; while it is null, closing reports
        /// nothing.
        /// </summary>
        private DropDownFormPropertyKeysSelectedEventHandler eventHandler = null;
        /// <summary>
        /// True while a child value list is open, so that the Deactivate caused by the child taking
        /// focus does not close this form; ParameterClosed resets it.
        /// </summary>
        private bool skipClose = false;
        // ========================================================================
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="parameterValues">プロパティキーの情報</param>
        public DropDownFormPropertyKeys(Dictionary<string, ParameterValuesItem> parameterValues)
        {
            try
            {
                InitializeComponent();
                LanguageText.SetupDefaultFont(this);

                // とりあえず列挙しておく
                DataGridViewCustomComboBoxCell cell;
                List<string> items;
                int index;
                ParameterValuesItem item;
                foreach (string key in parameterValues.Keys)
                {
                    // 一覧に追加する
                    item = parameterValues[key];
                    // RowAdd places the row under its group and returns its index, and attaching
                    // the item marks it as a property row for the visibility and result loops.
                    index = dataGridView.RowAdd(item.ParameterGroup);
                    dataGridView[index] = item;
                    // Starts unchecked with a real bool, because OnClosed casts this cell's value
                    // to bool and a null would fail there.
                    dataGridView.Rows[index].Cells[0].Value = false;
                    dataGridView.Rows[index].Cells[1].Value = item.ParameterName;
                    // If the column does not yield a custom combo cell, the row gets no value list
                    // and can never open a drop-down.
                    cell = dataGridView.Rows[index].Cells[2] as DataGridViewCustomComboBoxCell;
                    if (cell != null)
                    {
                        // コンボボックスセルに不十分だったので機能を追加する
                        cell.DrawItem += ComboBoxCell_DrawItem;
                        cell.DropDown += ComboBoxCell_DropDown;
                        items = new List<string>();
                        foreach (string value in item.ParameterValues)
                        {
                            items.Add(value);
                        }
                        // The first value becomes the default and an empty list shows an empty
                        // string; for example, values {"A","B"} show "A" while both stay
                        // available.
                        if (items.Count > 0)
                        {
                            cell.Value = items[0];
                        }
                        else
                        {
                            cell.Value = "";
                        }
                        // The copied list is read back from Tag by ComboBoxCell_DropDown; cells
                        // without it cannot open a list.
                        cell.Tag = items;
                    }
                }

                // 行の表示状態を反映する
                SharedCheckBox_CheckedChanged(this, null);
            }
            catch
            {
                // Disposes the partly built form before rethrowing, so its controls are released
                // even though the caller never receives the instance.
                Dispose();
                throw;
            }
        }
        // ========================================================================
        /// <summary>
        /// インスタンスの破棄処理をします。
        /// </summary>
        /// <param name="disposing">リソースを破棄するかどうかを示す値</param>
        protected override void Dispose(bool disposing)
        {
            // Disposableパターンの基本
            if (disposing)
            {
                // base.Dispose sits in finally so the form's own resources are released even if
                // disposing components throws.
                try
                {
                    // 管理対象リソースが記述されているなら解放	
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    // 親クラスリソースの解放
                    base.Dispose(disposing);
                }
            }
            else
            {
                // リソースが未設定による例外を防止する
                base.Dispose(disposing);
            }
        }
        // ========================================================================
        /// <summary>
        /// フォームの設定をします。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormPropertyKeys));
            this.dataGridView = new SelveFen.UI.Forms.GroupingDataGridView();
            this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new SelveFen.UI.Forms.DataGridViewCustomComboBoxColumn();
            this.sharedCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.checkColumn,
            this.nameColumn,
            this.valueColumn});
            this.dataGridView.GroupKeyOrder = null;
            this.dataGridView.GroupNamesOfKey = null;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 20;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // checkColumn
            // 
            resources.ApplyResources(this.checkColumn, "checkColumn");
            this.checkColumn.Name = "checkColumn";
            this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // nameColumn
            // 
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameColumn.FillWeight = 146.4539F;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // valueColumn
            //
            System.Windows.Forms.DataGridViewCellStyle cellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            cellStyle.BackColor = System.Drawing.SystemColors.Window;
            cellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            cellStyle.SelectionBackColor = System.Drawing.SystemColors.Window;
            cellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.valueColumn.DefaultCellStyle = cellStyle;
            this.valueColumn.FillWeight = 4.30748F;
            resources.ApplyResources(this.valueColumn, "valueColumn");
            this.valueColumn.Name = "valueColumn";
            this.valueColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.valueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // sharedCheckBox
            // 
            resources.ApplyResources(this.sharedCheckBox, "sharedCheckBox");
            this.sharedCheckBox.Name = "sharedCheckBox";
            this.sharedCheckBox.UseVisualStyleBackColor = true;
            this.sharedCheckBox.CheckedChanged += SharedCheckBox_CheckedChanged;
            // 
            // DropDownFormPropertyKeys
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.sharedCheckBox);
            this.Controls.Add(this.dataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DropDownFormPropertyKeys";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Deactivate += DropDownFormParameterList_Deactivate;
            this.Load += DropDownFormPropertyKeys_Load;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        // ========================================================================
        /// <summary>
        /// プロパティキーの語句選択が完了したときのイベントハンドラを取得または設定します。
        /// </summary>
        /// <value>選択後のイベントハンドラのデリゲート</value>
        public DropDownFormPropertyKeysSelectedEventHandler SelectedEventHandler
        {
            get { return eventHandler; }
            set { eventHandler = value; }
        }
        // ========================================================================
        /// <summary>
        /// 有識者プロパティを含む全てのプロパティを表示するかどうかで取得または設定します。
        /// </summary>
        public bool IsShowAllProperties
        {
            // Setting a different value raises CheckedChanged, which filters the rows again at
            // once.
            get { return sharedCheckBox.Checked; }
            set { sharedCheckBox.Checked = value; }
        }
        // ========================================================================
        /// <summary>
        /// 有識者プロパティチェックボックスの内容が変更されたときのイベントハンドラです。
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータを格納している変数</param>
        private void SharedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // 有識者プロパティを含めるかどうか処理をする
            bool isShared = sharedCheckBox.Checked;
            // First pass: only the part of ParameterKey before the first '.' decides visibility;
            // for example, "Parts.Width" is always shown, "Shared.Color" follows the check box,
            // and a key with no dot is compared whole.
            for (int i = 0; i < dataGridView.Rows.Count; ++i)
            {
                ParameterValuesItem item = dataGridView[i] as ParameterValuesItem;
                if (item != null)
                {
                    string key = item.ParameterKey;
                    int pos = key.IndexOf('.');
                    if (pos >= 0)
                    {
                        key = key.Substring(0, pos);
                    }
                    if (key == "Parts")
                    {
                        dataGridView.Rows[i].Visible = true; // パーツプロパティは常に表示対象
                    }
                    else
                    {
                        dataGridView.Rows[i].Visible = isShared;
                    }
                }
            }

            // グループの見出し処理をする
            for (int i = 0; i < dataGridView.Rows.Count; ++i)
            {
                // Second pass, which must run after the first because it reads Visible: a heading
                // stays visible only if some property row between it and the next heading is
                // visible. For example, heading, A hidden, B visible, next heading keeps the first
                // heading.
                if (!(dataGridView[i] is ParameterValuesItem))
                {
                    // プロパティではないならグループの見出し
                    bool something = false;
                    for (int j = i + 1; j < dataGridView.Rows.Count; ++j)
                    {
                        if (dataGridView[j] is ParameterValuesItem)
                        {
                            // プロパティであるか
                            if (dataGridView.Rows[j].Visible)
                            {
                                // 見えているならこの見出しを残す
                                something = true;
                                break;
                            }
                        }
                        else
                        {
                            // プロパティではない場合は下のグループにすすむ
                            break;
                        }
                    }
                    dataGridView.Rows[i].Visible = something;
                }
            }

            // 表示したのでグリッドにフォーカスを与える
            dataGridView.Select();
        }
        // ========================================================================
        /// <summary>
        /// ダイアログの表示位置を計算します。
        /// </summary>
        /// <param name="cellBounds">セルの表示領域</param>
        /// <param name="dropup">上に表示するかどうか</param>
        public void CalcBounds(System.Drawing.Rectangle cellBounds, bool dropup)
        {
            // 理想値は既定の拡大率で補正して使う
            const int maxWidth = 1000;
            // Width starts at both borders plus the scroll bar, is raised to the cell width, then
            // to the scaled minimum, and is finally capped at the scaled maximum, so the cap wins.
            // At scale factor 1.0, cell widths 250, 600 and 1200 give 400, 600 and 1000.
            const int minWidth = 400;
            const int maxHeight = 300;
            int width, height;
            Size size = new Size();

            // 枠線の分だけ大きい
            Size borderSize = SystemInformation.BorderSize;
            int dx = borderSize.Width * 2;
            size.Width += dx;

            // Height is always the scaled maximum whatever the row count; for example, a factor of
            // 1.5 gives 450.
            height = (int)Calc.Round((double)Application.DefaultAutoScaleFactor.Height * maxHeight, 0);
            size.Height = height;

            // スクロールバーの分だけ大きい
            size.Width += SystemInformation.VerticalScrollBarWidth;

            // セルより小さくはしない
            if (size.Width < cellBounds.Width)
            {
                size.Width = cellBounds.Width;
            }

            // さらに理想値より小さくはしない
            width = (int)Calc.Round((double)Application.DefaultAutoScaleFactor.Width * minWidth, 0);
            if (size.Width < width)
            {
                size.Width = width;
            }

            // 最大値より大きくはしない
            width = (int)Calc.Round((double)Application.DefaultAutoScaleFactor.Width * maxWidth, 0);
            if (size.Width > width)
            {
                size.Width = width;
            }

            // The flag only chooses which helper places the same size against cellBounds; the
            // result is assigned to Bounds, which moves and resizes this form.
            if (dropup)
            {
                // 上に表示する場合の表示領域を計算する
                Rectangle rect = ControlPaint.GetDropUpBounds(cellBounds, size);
                Bounds = rect;
            }
            else
            {
                // 下に表示する場合の表示領域を計算する
                Rectangle rect = ControlPaint.GetDropDownBounds(cellBounds, size);
                Bounds = rect;
            }
        }
        // ========================================================================
        /// <summary>
        /// ダイアログの表示位置を計算します。
        /// </summary>
        /// <param name="cellBounds">セルの表示領域</param>
        public void CalcBounds(System.Drawing.Rectangle cellBounds)
        {
            // Defaults to placing the form below the cell.
            CalcBounds(cellBounds, false);
        }
        // ========================================================================
        /// <summary>
        /// プロパティキーの表示の初期値を設定します。
        /// </summary>
        /// <param name="properties">プロパティキーとその値</param>
        public void SetProperties(Dictionary<string, string> properties)
        {
            // A null dictionary changes nothing, and rows without a matching key keep their
            // current check state, so this only adds checks. Keys use the same "group.name" form
            // that OnClosed reports, so a previous result can be passed back in.
            if (properties != null)
            {
                string value = null;
                for (int i = 0; i < dataGridView.RowCount; ++i)
                {
                    if (dataGridView[i] is ParameterValuesItem item)
                    {
                        DataGridViewRow row = dataGridView.Rows[i];
                        // プロパティがあるならチェックボックスを選択状態にしてプロパティの値も設定する
                        string key = item.ParameterGroup + "." + item.ParameterName;
                        // Reset for each row so a failed lookup leaves no value from the row
                        // before.
                        value = null;
                        if (properties.TryGetValue(key, out value))
                        {
                            row.Cells[0].Value = true;
                            row.Cells[2].Value = value;
                        }
                    }
                }
            }
        }
        // ========================================================================
        /// <summary>
        /// エスケープキーが押されたら閉じる
        /// </summary>
        /// <param name="keyData">押されたキーを示す値</param>
        /// <returns>呼び出し元にキーを渡すかどうかを示す値</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the form, and OnClosed still reports the current checks, so Escape
            // does not discard the selection.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        // ========================================================================
        /// <summary>
        /// 閉じるときのイベントの発生処理をします。
        /// </summary>
        /// <param name="e">イベントデータを格納している変数</param>
        protected override void OnClosed(EventArgs e)
        {
            // Base handlers run first, then checked rows are gathered; rows yielding the same key
            // overwrite earlier ones, and a value cell holding a non-string is reported as null.
            base.OnClosed(e);
            if (eventHandler != null)
            {
                Dictionary<string, string> propertys = new Dictionary<string, string>();
                for (int i = 0; i < dataGridView.RowCount; ++i)
                {
                    if (dataGridView[i] is ParameterValuesItem item)
                    {
                        DataGridViewRow row = dataGridView.Rows[i];
                        // Depends on the constructor having stored a bool in every property row's
                        // check cell.
                        bool check = (bool)row.Cells[0].Value;
                        if (check == true)
                        {
                            // チェックボックスが有効ならプロパティを一覧にいれる
                            string key = item.ParameterGroup + "." + item.ParameterName;
                            string value = row.Cells[2].Value as string;
                            if (!string.IsNullOrEmpty(key))
                            {
                                propertys[key] = value;
                            }
                        }
                    }
                }
                // The handler receives this form and the dictionary, which is empty if nothing is
                // checked.
                eventHandler(this, propertys);
            }
        }
        // ========================================================================
        /// <summary>
        /// ボタンセルの描画のときのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータを格納している変数</param>
        private void ComboBoxCell_DrawItem(object sender,
            DataGridViewCellPaintingEventArgs e)
        {
            Color color;
            Color foreColor;
            Rectangle rect;
            // The column's default style sets the selection colors equal to the normal ones, so a
            // selected row paints this cell the same as an unselected one.
            bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
            if (selected)
            {
                foreColor = e.CellStyle.SelectionForeColor;
                color = e.CellStyle.SelectionBackColor;
            }
            else
            {
                foreColor = e.CellStyle.ForeColor;
                color = e.CellStyle.BackColor;
            }

            // The cast assumes the cell value is a string; the constructor and the child list both
            // store strings here.
            string value = (string)e.Value;
            rect = e.CellBounds;
            ControlPaint.DrawTextItem(e.Graphics, value, e.CellStyle.Font, rect, foreColor, color);
        }
        // ========================================================================
        /// <summary>
        /// ボタンセルのドロップダウンするときのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータを格納している変数</param>
        private void ComboBoxCell_DropDown(object sender, EventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                // 確認待ちのダイアログを表示する
                DropDownFormParameterList form;
                System.Drawing.Point point;
                // The display rectangle is in grid client coordinates and is shifted by the grid's
                // screen origin for the child's CalcBounds. For example, a cell at (100,40) in a
                // grid whose origin is (500,300) becomes (600,339) after the one-pixel upward
                // shift, and it is also one pixel narrower.
                Rectangle rect = dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);

                // スクリーン座標にする
                Point origin = new Point();
                origin = dataGridView.PointToScreen(origin);
                point = rect.Location;
                point.Offset(origin);
                rect.Location = point;
                rect.Y -= 1;
                rect.Width -= 1;

                List<string> items = cell.Tag as List<string>;
                if (items != null)
                {
                    // Must be set before Show, because showing the child deactivates this form,
                    // and Deactivate would otherwise close it and report early.
                    skipClose = true;
                    form = new DropDownFormParameterList();
                    form.SetDropDownItems(items);
                    form.CalcBounds(rect);
                    // Tag lets ParameterSelected find the cell to update, and SelectedObject
                    // preselects the cell's current value in the list.
                    form.Tag = cell;
                    form.SelectedObject = cell.Value;
                    form.Selected = DropDownFormPropertyKeys_ParameterSelected;
                    form.Closed += DropDownFormPropertyKeys_ParameterClosed;
                    form.Show(this);
                }
            }
        }
        // ========================================================================
        /// <summary>
        /// このダイアログがアクティブでなくなったときの処理をします。
        /// </summary>
        /// <param name="sender">イベントの発生元のオブジェクト</param>
        /// <param name="e">イベントデータを格納しているオブジェクト</param>
        private void DropDownFormParameterList_Deactivate(object sender, EventArgs e)
        {
            // Losing focus to anything other than a child list closes this form, like a drop-down,
            // and that close reports the checked rows.
            if (!skipClose)
            {
                Close();
            }
        }
        // ========================================================================
        /// <summary>
        /// 小フォームが選択されたときのイベントハンドラです。
        /// </summary>
        /// <param name="dropDownForm">語句の一覧表示のためのフォーム</param>
        /// <param name="value">選択された値</param>
        private void DropDownFormPropertyKeys_ParameterSelected(Form dropDownForm, object value)
        {
            // Writes the chosen value into the cell directly without checking it against the
            // cell's list.
            DataGridViewCell cell = dropDownForm.Tag as DataGridViewCell;
            if (cell != null)
            {
                // 選択された値を割り当てる
                cell.Value = value;
            }
        }
        // ========================================================================
        /// <summary>
        /// 小さなダイアログが閉じたときのイベントハンドラです。
        /// </summary>
        private void DropDownFormPropertyKeys_ParameterClosed(object sender, EventArgs e)
        {
            // Reactivation is queued with BeginInvoke so that it runs after the child's close has
            // finished being processed, returning focus to this form.
            skipClose = false;
            BeginInvoke(new InvokeDelegate(Activate));
        }
        // ========================================================================
        /// <summary>
        /// フォームをロードするときのイベントを処理します。
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータを格納している変数</param>
        private void DropDownFormPropertyKeys_Load(object sender, EventArgs e)
        {
            // 見た目の調整をする
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Scales each column's designed width by the default scale factor; for example,
                // width 100 at factor 1.25 becomes 125.
                column.Width = (int)Calc.Round(Application.DefaultAutoScaleFactor.Width * (double)column.Width, 0);
            }
        }
    }
}
