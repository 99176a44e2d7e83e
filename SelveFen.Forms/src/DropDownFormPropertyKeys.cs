/*
 * Shows drawing-part parameters in a grouped grid where each row has a check box, a name and a
 * value cell that opens a nested list form. The constructor fills the rows and then runs the
 * visibility filter: rows whose key does not start with "Parts" show only while the shared check
 * box is on. While the nested list is open, skipClose keeps Deactivate from closing this form; the
 * flag is cleared when that list closes. On close, every checked row goes into a dictionary keyed
 * "group.name", which is passed to SelectedEventHandler. SetProperties does the reverse and
 * pre-checks rows from such a dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DotCAD.Math;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms
{
	/// <summary>
	/// 図面部品パラメータ一覧用ドロップダウンフォーム
	/// </summary>
	public class DropDownFormPropertyKeys : Form
	{
		private GroupingDataGridView dataGridView;
		private System.Windows.Forms.CheckBox sharedCheckBox;
		private System.Windows.Forms.DataGridViewCheckBoxColumn checkColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
		private DataGridViewCustomComboBoxColumn valueColumn;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Receives the checked properties from OnClosed; when null, closing reports nothing.
		/// </summary>
		private DropDownFormPropertyKeysSelectedEventHandler eventHandler;
		/// <summary>
		/// True while a nested value list is open, so that losing focus to that list does not close
		/// this form.
		/// </summary>
		private bool skipClose;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="parameterValues">図面部品パラメータ項目</param>
		public DropDownFormPropertyKeys(Dictionary<string, ParameterValuesItem> parameterValues)
		{
			this.InitializeComponent();

			LanguageText.SetupDefaultFont(this);

			foreach (String key in parameterValues.Keys)
			{
				ParameterValuesItem paramItem = parameterValues[key];
				// The item is stored through the grid indexer so that later loops can tell item
				// rows from other rows by casting to ParameterValuesItem.
				int rowIndex = this.dataGridView.RowAdd(paramItem.ParameterGroup);
				this.dataGridView[rowIndex] = paramItem;
				// Each item row must hold a bool here, because OnClosed casts this cell straight
				// to bool.
				this.dataGridView.Rows[rowIndex].Cells[0].Value = false;

				string name = paramItem.ParameterName;
				this.dataGridView.Rows[rowIndex].Cells[1].Value = name;

				DataGridViewCustomComboBoxCell cell = this.dataGridView.Rows[rowIndex].Cells[2] as DataGridViewCustomComboBoxCell;
				if (cell != null)
				{
					cell.DrawItem += new DataGridViewCellPaintingEventHandler(this.ComboBoxCell_DrawItem);
					cell.DropDown += new EventHandler(this.ComboBoxCell_DropDown);

					// The copied choices go into the cell's Tag, where ComboBoxCell_DropDown reads
					// them. The first choice becomes the default value, or "" when there are none.
					List<String>	items = new List<String>();
					foreach (String item in paramItem.ParameterValues)
					{
						items.Add(item);
					}
					if (items.Count > 0)
					{
						cell.Value = items[0];
					}else{
						cell.Value = "";
					}
					cell.Tag = items;
				}
			}

			// Applies the filter for the starting state, because CheckedChanged does not fire
			// during construction.
			this.SharedCheckBox_CheckedChanged(this, null);
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップする
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormPropertyKeys));
			System.Windows.Forms.DataGridViewCellStyle valueCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.dataGridView = new GroupingDataGridView();
			this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.valueColumn = new DataGridViewCustomComboBoxColumn();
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
			valueCellStyle.BackColor = System.Drawing.SystemColors.Window;
			valueCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			valueCellStyle.SelectionBackColor = System.Drawing.SystemColors.Window;
			valueCellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			this.valueColumn.DefaultCellStyle = valueCellStyle;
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
			this.sharedCheckBox.CheckedChanged += new System.EventHandler(this.SharedCheckBox_CheckedChanged);
			// 
			// DropDownFormPropertyKeys
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.sharedCheckBox);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DropDownFormPropertyKeys";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Deactivate += new System.EventHandler(this.DropDownFormParameterList_Deactivate);
			this.Load += new System.EventHandler(this.DropDownFormPropertyKeys_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 選択通知デリゲート
		/// </summary>
		public DropDownFormPropertyKeysSelectedEventHandler SelectedEventHandler
		{
			get
			{
				return this.eventHandler;
			}
			set
			{
				this.eventHandler = value;
			}
		}

		/// <summary>
		/// 全プロパティ表示
		/// </summary>
		public bool IsShowAllProperties
		{
			get
			{
				return this.sharedCheckBox.Checked;
			}
			set
			{
				this.sharedCheckBox.Checked = value;
			}
		}

		private void SharedCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			bool isChecked = this.sharedCheckBox.Checked;

			// First pass: only the key text before the first '.' is compared. For example,
			// "Parts.Width" stays visible, while "Layer.Color" shows only when the box is checked.
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				ParameterValuesItem paramItem = this.dataGridView[i] as ParameterValuesItem;
				if (paramItem != null)
				{
					string parameterKey = paramItem.ParameterKey;
					int	 offset = parameterKey.IndexOf('.');
					if (offset >= 0)
					{
						parameterKey = parameterKey.Substring(0, offset);
					}
					if (parameterKey == "Parts")
					{
						this.dataGridView.Rows[i].Visible = true;
					}else{
						this.dataGridView.Rows[i].Visible = isChecked;
					}
				}
			}
			// Second pass: a row without an item stays visible only if an item row after it is
			// visible, searching up to the next row without an item. Rows that lead no visible
			// items are hidden.
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				if (this.dataGridView[i] as ParameterValuesItem == null)
				{
					bool anyRowVisible = false;
					for (int j = i + 1; j < this.dataGridView.Rows.Count; j++)
					{
						if (this.dataGridView[j] as ParameterValuesItem == null)
						{
							break;
						}
						if (this.dataGridView.Rows[j].Visible == true)
						{
							anyRowVisible = true;
							break;
						}
					}
					this.dataGridView.Rows[i].Visible	= anyRowVisible;
				}
			}
			// Puts focus back on the grid after toggling the check box.
			this.dataGridView.Select();
		}

		/// <summary>
		/// ドロップダウンフォームの位置を計算する
		/// </summary>
		/// <param name="cellBounds">表示先セルの位置情報</param>
		public void CalcBounds(Rectangle cellBounds, bool dropup)
		{
			Size border = SystemInformation.BorderSize;
			Size formSize = new Size();

			// The limits scale with the auto-scale factor; at a factor of 1.5 they become a
			// maximum width of 1500, a minimum width of 600 and a height of 450.
			int maxWidth = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * 1000, 0);
			int minWidth = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * 400, 0);
			int maxHeight = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Height * 300, 0);

			// The width starts as two borders plus a scroll bar and is then widened to the cell
			// width and clamped to the min/max range. For example, a 250-pixel cell at factor 1
			// gives 400. The height is always maxHeight.
			int borderwidth = border.Width * 2;
			formSize.Width = formSize.Width + borderwidth;
			formSize.Height = maxHeight;
			formSize.Width = formSize.Width + SystemInformation.VerticalScrollBarWidth;

			if (formSize.Width < cellBounds.Width)
			{
				formSize.Width = cellBounds.Width;
			}
			if (formSize.Width < minWidth)
			{
				formSize.Width = minWidth;
			}
			if (formSize.Width > maxWidth)
			{
				formSize.Width = maxWidth;
			}
			if (dropup)
			{
				this.Bounds = ControlPaint.GetDropUpBounds(cellBounds, formSize);
			}
			else
			{
				this.Bounds = ControlPaint.GetDropDownBounds(cellBounds, formSize);
			}
		}

		/// <summary>
		/// ドロップダウンフォームの位置を計算する
		/// </summary>
		/// <param name="cellBounds">表示先セルの位置情報</param>
		public void CalcBounds(Rectangle cellBounds)
		{
			this.CalcBounds(cellBounds, false);
		}

		/// <summary>
		/// プロパティを設定する
		/// </summary>
		/// <param name="properties">設定するプロパティ</param>
		public void SetProperties(Dictionary<string, string> properties)
		{
			if (properties != null)
			{
				for (int i = 0; i < this.dataGridView.RowCount; i++)
				{
					ParameterValuesItem paramItem = this.dataGridView[i] as ParameterValuesItem;
					if (paramItem != null)
					{
						DataGridViewRow row = this.dataGridView.Rows[i];

						{
							string	group = paramItem.ParameterGroup;
							string	name = paramItem.ParameterName;
							// Uses the same "group.name" key that OnClosed builds, so a dictionary
							// that was reported earlier can be fed back. Matching rows are checked
							// and given the value; other rows stay unchanged.
							string	key = group + "." + name;

							string	value = null;
							if (properties.TryGetValue(key, out value) == true)
							{
								row.Cells[0].Value = true;
								row.Cells[2].Value = value;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// ウィンドウの閉じる
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape only closes the form, and OnClosed still reports the checked rows, so Escape
			// commits rather than discards.
			if (keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// フォームを閉じた時
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// When two rows share a group and name, the later row overwrites the earlier one in
			// the dictionary.
			if (this.eventHandler != null)
			{
				Dictionary<string, string>	properties = new Dictionary<string, string>();

				for (int i = 0; i < this.dataGridView.RowCount; i++)
				{
					ParameterValuesItem paramItem = this.dataGridView[i] as ParameterValuesItem;
					if (paramItem != null)
					{
						DataGridViewRow row = this.dataGridView.Rows[i];
						bool isCheck = (bool)row.Cells[0].Value;
						if (isCheck == true)
						{
							string	group = paramItem.ParameterGroup;
							string	name = paramItem.ParameterName;
							string	key = group + "." + name;
							string	value = row.Cells[2].Value as string;
							if (String.IsNullOrEmpty(key) == false)
							{
								properties[key] = value;
							}
						}
					}
				}
				this.eventHandler(this, properties);
			}
		}

		/// <summary>
		/// コンボボックスセルの項目を描画する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			Color foreColor;
			Color backColor;
			// valueColumn sets the selection colours equal to its normal colours, so by default
			// selected value cells draw like unselected ones.
			if ((e.State & DataGridViewElementStates.Selected) > 0)
			{
				foreColor = e.CellStyle.SelectionForeColor;
				backColor = e.CellStyle.SelectionBackColor;
			}else{
				foreColor = e.CellStyle.ForeColor;
				backColor = e.CellStyle.BackColor;
			}
			String value = (String)e.Value;
			Rectangle rect = e.CellBounds;
			ControlPaint.DrawTextItem(e.Graphics, value, e.CellStyle.Font, rect, foreColor, backColor);
		}

		/// <summary>
		/// コンボボックスセルのドロップダウンを行う
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxCell_DropDown(object sender, EventArgs e)
		{
			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell != null)
			{
				// Turns the cell rectangle into screen coordinates by adding the grid's screen
				// origin. It then moves the rectangle up one pixel and narrows it by one.
				Rectangle rect = this.dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
				Point pos = this.dataGridView.PointToScreen(new Point(0, 0));
				Point p = rect.Location;
				p.Offset(pos);
				rect.Location = p;
				rect.Y--;
				rect.Width--;

				// Cells without a choice list in Tag open nothing.
				List<String>	items = cell.Tag as List<String>;
				if (items == null)
				{
					return;
				}
				// Set before Show, because showing the child deactivates this form and would
				// otherwise close it.
				this.skipClose = true;
				DropDownFormParameterList dropdown = new DropDownFormParameterList();
				dropdown.SetDropDownItems(items);
				dropdown.CalcBounds(rect);
				// The Tag carries the cell so that DropDownFormPropertyKeys_ParameterSelected
				// knows which cell to update.
				dropdown.Tag					= cell;
				dropdown.SelectedObject			= cell.Value;
				dropdown.Selected				= new DropDownFormParameterListSelectedEventHandler(this.DropDownFormPropertyKeys_ParameterSelected);
				dropdown.Closed					+= new EventHandler(this.DropDownFormPropertyKeys_ParameterClosed);

				dropdown.Show(this);
			}
		}

		/// <summary>
		/// 他のウィンドウがアクティブになったら閉じる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DropDownFormParameterList_Deactivate(object sender, EventArgs e)
		{
			if (this.skipClose == false)
			{
				this.Close();
			}
		}

		private void DropDownFormPropertyKeys_ParameterSelected(Form dropDownForm, object value)
		{
			DataGridViewCell cell = dropDownForm.Tag as DataGridViewCell;
			if (cell == null)
			{
				return;
			}
			// The chosen value is written without checking the row's box; only checked rows are
			// reported on close.
			cell.Value = value;
		}

		private void DropDownFormPropertyKeys_ParameterClosed(object sender, EventArgs e)
		{
			// Cleared first so that a later loss of focus closes this form as usual.
			this.skipClose = false;
			// BeginInvoke delays Activate until the child's close has been processed, so focus
			// returns to this form.
			this.BeginInvoke(new InvokeDelegate(this.Activate));
		}

		/// <summary>
		/// スケーリング対応
		/// </summary>
		private void DropDownFormPropertyKeys_Load(object sender, System.EventArgs e)
		{
			// Each column width is multiplied by the scale factor; for example, 100 at 1.25
			// becomes 125.
			foreach (DataGridViewColumn column in this.dataGridView.Columns)
			{
				column.Width = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * column.Width, 0);
			}
		}
	}
}
