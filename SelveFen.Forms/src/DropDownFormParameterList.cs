/*
 * Shows an owner-drawn list in a tool window placed against a cell rectangle and reports the
 * chosen item through a delegate. A caller fills the list with SetDropDownItems, positions the
 * form with CalcBounds and shows it. Hovering moves the highlight; a click or Enter marks the
 * choice and closes, while Escape or losing activation closes without marking. OnClosed then
 * invokes Selected with the highlighted item at most once per instance, and only when a choice was
 * marked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using DotCAD.Math;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.Forms
{
	public class DropDownFormParameterList : Form
	{
		private bool closed;

		/// <summary>
		/// True only after a click or Enter, so closing by Escape or deactivation reports nothing.
		/// </summary>
		private bool selected;

		private DropDownFormParameterListSelectedEventHandler eventHandler;

		private ListBox listBox;

		private Container components;

		public DropDownFormParameterListSelectedEventHandler Selected
		{
			get
			{
				return eventHandler;
			}
			set
			{
				eventHandler = value;
			}
		}

		public object SelectedObject
		{
			get
			{
				if (listBox.SelectedIndex >= 0 && listBox.SelectedIndex < listBox.Items.Count)
				{
					object result = listBox.Items[listBox.SelectedIndex];
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return null;
			}
			set
			{
				// Matches with Equals and stops at the first hit; when nothing matches, including
				// a null value, the current selection is left unchanged.
				for (int index = 0; index < listBox.Items.Count; index++)
				{
					if (listBox.Items[index].Equals(value))
					{
						listBox.SelectedIndex = index;
						break;
					}
				}
				GC.KeepAlive(this);
			}
		}

		public DropDownFormParameterList()
		{
			bool constructed = false;
			try
			{
				InitializeComponent();
				LanguageText.SetupDefaultFont(this);
				// Scales the designer row height of 14 by the scale factor, so a factor of 1.5
				// gives 21 pixels; CalcBounds sizes the window from this.
				listBox.ItemHeight = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Height * 14.0, 0);
				GC.KeepAlive(this);
				constructed = true;
			}
			finally
			{
				// When setup throws, the partly built form is disposed before the exception
				// propagates.
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		public void SetDropDownItems(List<string> items)
		{
			foreach (string item in items)
			{
				listBox.Items.Add(item);
			}
			GC.KeepAlive(this);
		}

		public void SetDropDownItems(List<object> items)
		{
			foreach (object item in items)
			{
				listBox.Items.Add(item);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Width is the widest measured item text plus two borders and a scrollbar, raised to the
		/// cell width and capped at 1000 scaled pixels; height fits every row unless that passes
		/// 300 scaled pixels, and then it holds only whole rows and one more scrollbar width is
		/// added.
		/// </summary>
		public void CalcBounds(Rectangle cellBounds, [MarshalAs(UnmanagedType.U1)] bool dropup)
		{
			Size borderSize = SystemInformation.BorderSize;
			Size size = new Size(0, 0);
			for (int i = 0; i < listBox.Items.Count; i++)
			{
				Size itemSize = ControlPaint.MeasureTextItem(listBox.Items[i].ToString(), listBox.Font);
				if (size.Width < itemSize.Width)
				{
					size.Width = itemSize.Width;
				}
			}
			int maxWidth = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Width * 1000.0, 0);
			int maxHeight = (int)Calc.Round(FormAttribute.DefaultAutoScaleFactor.Height * 300.0, 0);
			size.Width += borderSize.Width * 2;
			size.Width += SystemInformation.VerticalScrollBarWidth;
			size.Height = listBox.Items.Count * listBox.ItemHeight;
			size.Height += borderSize.Height * 2;
			if (size.Height > maxHeight)
			{
				// Example at scale 1 with 14-pixel rows and 1-pixel borders: 30 items need 422
				// pixels, over 300, so 300 / 14 = 21 rows give a 296-pixel window.
				int visibleCount = maxHeight / listBox.ItemHeight;
				size.Height = listBox.ItemHeight * visibleCount;
				size.Height += borderSize.Height * 2;
				size.Width += SystemInformation.VerticalScrollBarWidth;
			}
			if (size.Width < cellBounds.Width)
			{
				size.Width = cellBounds.Width;
			}
			// The cap is applied last, so a cell wider than the cap still yields the capped width.
			if (size.Width > maxWidth)
			{
				size.Width = maxWidth;
			}
			if (dropup)
			{
				Bounds = ControlPaint.GetDropUpBounds(cellBounds, size);
			}
			else
			{
				Bounds = ControlPaint.GetDropDownBounds(cellBounds, size);
			}
			GC.KeepAlive(this);
		}

		public void CalcBounds(Rectangle cellBounds)
		{
			CalcBounds(cellBounds, dropup: false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				selected = true;
				Close();
				return true;
			}
			if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// The flag keeps a second pass through OnClosed from invoking Selected again.
			if (!closed)
			{
				closed = true;
				if (selected && eventHandler != null)
				{
					eventHandler(this, SelectedObject);
				}
			}
		}

		private void DropDownFormParameterList_Deactivate(object sender, EventArgs e)
		{
			Close();
		}

		private void ListBox_MouseMove(object sender, MouseEventArgs e)
		{
			// Only hover without a pressed button moves the highlight, so a later click commits
			// the row under the pointer.
			if (e.Button == MouseButtons.None)
			{
				int index = listBox.IndexFromPoint(e.Location);
				if (index != -1)
				{
					listBox.SelectedIndex = index;
				}
			}
			GC.KeepAlive(this);
		}

		private void ListBox_Click(object sender, EventArgs e)
		{
			selected = true;
			Close();
		}

		private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// DrawItem can arrive with index -1, for example on an empty list, so only the
			// background is painted then.
			if (e.Index >= 0 && e.Index < listBox.Items.Count)
			{
				Color backColor = e.BackColor;
				Color foreColor = e.ForeColor;
				Rectangle bounds = e.Bounds;
				object item = listBox.Items[e.Index];
				ControlPaint.DrawTextItem(e.Graphics, listBox.GetItemText(item), e.Font, bounds, foreColor, backColor);
			}
			else
			{
				e.DrawBackground();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			listBox = new System.Windows.Forms.ListBox();
			SuspendLayout();
			listBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			listBox.Dock = System.Windows.Forms.DockStyle.Fill;
			listBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			listBox.FormattingEnabled = true;
			listBox.IntegralHeight = false;
			listBox.ItemHeight = 14;
			listBox.Location = new System.Drawing.Point(0, 0);
			listBox.Name = "listBox";
			listBox.Size = new System.Drawing.Size(302, 279);
			listBox.TabIndex = 0;
			listBox.Click += new System.EventHandler(ListBox_Click);
			listBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(ListBox_DrawItem);
			listBox.MouseMove += new System.Windows.Forms.MouseEventHandler(ListBox_MouseMove);
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.ClientSize = new System.Drawing.Size(302, 279);
			ControlBox = false;
			base.Controls.Add(listBox);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			base.MinimumSize = new System.Drawing.Size(100, 100);
			base.Name = "DropDownFormParameterList";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			base.Deactivate += new System.EventHandler(DropDownFormParameterList_Deactivate);
			ResumeLayout(performLayout: false);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					components?.Dispose();
					GC.KeepAlive(this);
				}
				finally
				{
					base.Dispose(disposing);
				}
				return;
			}
			base.Dispose(disposing);
		}
	}
}
