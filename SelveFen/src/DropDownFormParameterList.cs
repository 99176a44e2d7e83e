/*
 * Shows a borderless pop-up list of strings under or above a cell and reports the chosen string
 * back through a callback delegate. Callers fill it with SetDropDownItems, then size and place it
 * with CalcBounds before showing it. Hovering moves the selection, and a click or Enter marks the
 * choice as made and closes the form. Escape or losing focus closes it without a choice. OnClosed
 * then calls the Selected handler once, only when a choice was made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DotCAD.Math;

namespace SelveFen
{
    public class DropDownFormParameterList : Form
    {
        private ListBox listBox;
        private Container components;
        private bool closed;
        private bool selected;
        private DropDownFormParameterListSelectedEventHandler eventHandler;

        public DropDownFormParameterList()
        {
            // Tracks whether construction finished, so that a failure inside the try block
            // disposes the half-built form before the exception propagates.
            bool flag = false;
            try
            {
                InitializeComponent();
                LanguageText.SetupDefaultFont(this);
                SizeF autoScaleFactor = ExportSettings.DefaultAutoScaleFactor;
                ListBox listBox = this.listBox;
                // Scales the designer's 14-pixel row height by the height of the export auto-scale
                // factor, so rows keep pace with display scaling.
                double num = (double)autoScaleFactor.Height * 14.0;
                int num2 = 0;
                listBox.ItemHeight = (int)Calc.Round(num, num2);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.listBox = new ListBox();
            this.SuspendLayout();
            this.listBox.BorderStyle = BorderStyle.None;
            this.listBox.Dock = DockStyle.Fill;
            this.listBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBox.FormattingEnabled = true;
            this.listBox.IntegralHeight = false;
            this.listBox.ItemHeight = 14;
            Point new2 = new Point(0, 0);
            this.listBox.Location = new2;
            this.listBox.Name = "listBox";
            Size new3 = new Size(302, 279);
            this.listBox.Size = new3;
            this.listBox.TabIndex = 0;
            this.listBox.Click += new EventHandler(this.ListBox_Click);
            this.listBox.DrawItem += new DrawItemEventHandler(this.ListBox_DrawItem);
            this.listBox.MouseMove += new MouseEventHandler(this.ListBox_MouseMove);
            SizeF new4 = new SizeF(6f, 12f);
            this.AutoScaleDimensions = new4;
            this.AutoScaleMode = AutoScaleMode.Font;
            Size new5 = new Size(302, 279);
            this.ClientSize = new5;
            this.ControlBox = false;
            this.Controls.Add(this.listBox);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "DropDownFormParameterList";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Deactivate += new EventHandler(this.DropDownFormParameterList_Deactivate);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Callback invoked from OnClosed with the chosen item; it may be left null, in which case
        /// no notification is made.
        /// </summary>
        public DropDownFormParameterListSelectedEventHandler Selected
        {
            set
            {
                eventHandler = value;
            }
            get
            {
                return this.eventHandler;
            }
        }

        public Object SelectedObject
        {
            get
            {
                // Returns null when nothing is selected (SelectedIndex is -1) or the index is out
                // of range, so the Selected handler can receive null.
                if (listBox.SelectedIndex >= 0 && listBox.SelectedIndex < listBox.Items.Count)
                {
                    return listBox.Items[listBox.SelectedIndex];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Selects the first item equal to the value; if no item matches, including a null
                // value, the current selection stays as it was.
                for (int i = 0; i < listBox.Items.Count; ++i)
                {
                    if (listBox.Items[i].Equals(value))
                    {
                        listBox.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends the strings in order without clearing items that were already added.
        /// </summary>
        public void SetDropDownItems(List<string> items)
        {
            string item;
            List<string>.Enumerator enumerator = items.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    item = enumerator.Current;
                    listBox.Items.Add(item);
                }
                while (enumerator.MoveNext());
            }
        }

        /// <summary>
        /// Sizes the pop-up to fit its widest item and its rows, then positions it against
        /// cellBounds, opening above the cell when dropup is true.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, [MarshalAs(UnmanagedType.U1)] bool dropup)
        {
            Size size = SystemInformation.BorderSize;
            Size empty = new Size(0, 0);
            Size size1 = new Size(0, 0);
            int num = 0;
            if (0 < listBox.Items.Count)
            {
                do
                {
                    size1 = ControlPaint.MeasureTextItem(listBox.Items[num].ToString(), listBox.Font);
                    if (empty.Width < size1.Width)
                    {
                        empty.Width = size1.Width;
                    }
                    ++num;
                }
                while (num < listBox.Items.Count);
            }
            // Width is the widest measured text plus the left and right borders plus room for a
            // vertical scroll bar.
            int num1 = size.Width * 2;
            empty.Width = empty.Width + num1;
            empty.Height = 300;
            empty.Width = empty.Width + SystemInformation.VerticalScrollBarWidth;
            empty.Height = listBox.Items.Count * listBox.ItemHeight;
            int height = size.Height * 2;
            empty.Height = empty.Height + height;
            // When all rows would be taller than 300 pixels, the height is cut to the whole rows
            // that fit. Example: 30 rows of 14 pixels give 420, which is over 300, so 300/14 = 21
            // rows and 294 pixels plus borders. Another scroll bar width is then added to the
            // width.
            if (empty.Height > 300)
            {
                int num2 = (300 / listBox.ItemHeight);
                empty.Height = listBox.ItemHeight * num2;
                int height1 = size.Height * 2;
                empty.Height = empty.Height + height1;
                empty.Width = empty.Width + SystemInformation.VerticalScrollBarWidth;
            }
            // Never narrower than the cell and never wider than 1000 pixels.
            if (empty.Width < cellBounds.Width)
            {
                empty.Width = cellBounds.Width;
            }
            if (empty.Width > 1000)
            {
                empty.Width = 1000;
            }
            if (dropup)
            {
                Rectangle dropUpBounds = ControlPaint.GetDropUpBounds(cellBounds, empty);
                this.Bounds = dropUpBounds;
            }
            else
            {
                Rectangle rectangle = ControlPaint.GetDropDownBounds(cellBounds, empty);
                this.Bounds = rectangle;
            }
       }

        public void CalcBounds(Rectangle cellBounds)
        {
            CalcBounds(cellBounds, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter commits the highlighted item. Escape closes without setting selected, so
            // OnClosed skips the callback.
            if (keyData == Keys.Return)
            {
                this.selected = true;
                Close();
                return true;
            }
            else
            {
                if (keyData != Keys.Escape)
                {
                    return base.ProcessDialogKey(keyData);
                }
                Close();
                return true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Close can be reached from a key press, a click and Deactivate in turn; the closed
            // flag limits the callback to one call.
            if (!this.closed)
            {
                this.closed = true;
                if (this.selected && this.eventHandler != null)
                {
                    this.eventHandler(SelectedObject);
                }
            }
        }

        private void DropDownFormParameterList_Deactivate(Object sender, EventArgs e)
        {
            Close();
        }

        private void ListBox_MouseMove(Object sender, MouseEventArgs e)
        {
            // Hover tracking with no button held makes the item under the pointer the selection,
            // so a later click or Enter commits that item.
            if (e.Button == MouseButtons.None)
            {
                Point location = e.Location;
                int num = listBox.IndexFromPoint(location);
                if (num != -1)
                {
                    listBox.SelectedIndex = num;
                }
            }
        }

        private void ListBox_Click(Object sender, EventArgs e)
        {
            // Clicking commits whatever the hover has already selected.
            this.selected = true;
            Close();
        }

        private void ListBox_DrawItem(Object sender, DrawItemEventArgs e)
        {
            // The event's colours already reflect the item's selected state. An invalid index,
            // such as -1 for an empty list, only paints the background.
            if (e.Index >= 0 && e.Index < listBox.Items.Count)
            {
                Rectangle bounds = e.Bounds;
                Font font = e.Font;
                Color foreColor = e.ForeColor;
                Color backColor = e.BackColor;
                bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, listBox.GetItemText(listBox.Items[e.Index]), font, bounds, foreColor, backColor);
            }
            else
            {
                e.DrawBackground();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // On explicit disposal, owned components are released first, and the finally block
            // makes sure the base form is disposed even if that throws.
            if (A_0)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
