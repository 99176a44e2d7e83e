/*
 * Implements an owner-drawn combo box that draws only its frame and drop-down button and raises
 * events for everything else. The host handles DrawItem to paint the current value, DropDown to
 * show a list, and NextItem and PrevItem to change the selection. OnPaint picks a button state
 * from the enabled flag, the mouse flag and the cursor position. It draws the frame through
 * ControlPaint.DrawComboBox, fills the text area and then raises DrawItem clipped to that area.
 * The mouse, focus and layout overrides only update the flag and invalidate, so the next paint
 * shows the new state.
 */
namespace SelveFen
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Overrides the post-filter step with an empty body, so no properties are removed from the
    /// designer's property grid.
    /// </summary>
    public class CustomComboBoxDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(System.Collections.IDictionary Properties)
        {
        }
    }

	/// <summary>
	/// 描画するためのコンボBOXのクラスです。
	/// </summary>
	[System.ComponentModel.Designer(typeof(CustomComboBoxDesigner))]
	public class CustomComboBox : UserControl
	{
        /// <summary>
        /// Set by a press of any mouse button and cleared only on a left-button release or when the
        /// mouse leaves; while set, OnPaint draws the Pressed state.
        /// </summary>
        private bool mouseDowned;

		/// <summary>
		/// クリックされた時に発生します。
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("クリックされた時に発生します。")]
		[System.ComponentModel.Category("CustomComboBox")]
		public event System.EventHandler DropDown;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_DropDown(object value0, System.EventArgs value1)
        {
            System.EventHandler eh = this.DropDown;
            if (eh != null)
            {
                eh.Invoke(value0, value1);
            }
        }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("CustomComboBox")]
		[System.ComponentModel.Description("次のアイテムに変更する操作が行われた時に発生します。")]
		public event System.EventHandler NextItem;

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_NextItem(object value0, System.EventArgs value1)
        {
            System.EventHandler eh = this.NextItem;
            if (eh != null)
            {
                eh.Invoke(value0, value1);
            }
        }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("CustomComboBox")]
		[System.ComponentModel.Description("前のアイテムに変更する操作が行われた時に発生します。")]
		public event System.EventHandler PrevItem;

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_PrevItem(object value0, System.EventArgs value1)
        {
            System.EventHandler eh = this.PrevItem;
            if (eh != null)
            {
                eh.Invoke(value0, value1);
            }
        }

        /// <summary>
        /// アイテムに描画が必要な時に発生します。
        /// </summary>
		[System.ComponentModel.Description("アイテムに描画が必要な時に発生します。")]
		[System.ComponentModel.Category("CustomComboBox")]
		[System.ComponentModel.Browsable(true)]
		public event DrawItemEventHandler DrawItem;

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_DrawItem(object value0, DrawItemEventArgs value1)
        {
            DrawItemEventHandler eh = this.DrawItem;
            if (eh != null)
            {
                eh.Invoke(value0, value1);
            }
        }


        /// <summary>
        /// State priority is Disabled, then Pressed, then Hot (cursor inside the client area), then
        /// Normal. When focused, the area is filled with the window colour while the highlight
        /// colours are only passed in the event arguments, so the DrawItem handler draws the
        /// highlight itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle innerRect = this.ClientRectangle;
			ButtonState state;
			if (this.Enabled == false)
			{
				state = ButtonState.Disabled;
			}
			else
			{
				if (mouseDowned)
				{
					state = ButtonState.Pressed;
				}
				else
				{
                    Point p = Control.MousePosition;
					p = this.PointToClient(p);
					if (innerRect.Contains(p))
					{
						state = ButtonState.Hot;
					}
					else
					{
						state = ButtonState.Normal;
					}
				}
			}

			innerRect = ControlPaint.DrawComboBox(e.Graphics, innerRect, state);
            Color foreColor = new Color();
            Color backColor = new Color();
            DrawItemState dis;
			if (!this.Enabled)
			{
				dis = DrawItemState.Disabled;
				foreColor = SystemColors.GrayText;
				backColor = SystemColors.Control;
				ControlPaint.FillRectangle(e.Graphics, innerRect, SystemColors.Control);
			}
			else if (this.Focused)
			{
				dis = DrawItemState.Focus;
				foreColor = SystemColors.HighlightText;
				backColor = SystemColors.Highlight;
				ControlPaint.FillRectangle(e.Graphics, innerRect, SystemColors.Window);
			}
			else
			{
				dis = DrawItemState.None;
				foreColor = SystemColors.WindowText;
				backColor = SystemColors.Window;
				ControlPaint.FillRectangle(e.Graphics, innerRect, SystemColors.Window);
			}
			// Shrinks the area by one pixel on each side, for example 80x14 becomes 78x12 offset
			// by (1,1); DrawItem is skipped if nothing is left.
			innerRect.X+=1;
			innerRect.Y+=1;
			innerRect.Width-=2;
			innerRect.Height-=2;
			if (innerRect.Width>0 && innerRect.Height>0)
			{
				e.Graphics.IntersectClip(innerRect);
				// Index -1 is passed because the control has no item list of its own.
				this.OnDrawItem(new DrawItemEventArgs(e.Graphics, this.Font, innerRect, -1, dis, foreColor, backColor));
			}
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
		{
			mouseDowned = true;
			// Refresh repaints synchronously, so the pressed look is drawn before the DropDown
			// handlers run.
			this.Refresh();
			base.OnMouseDown(e);
			if(e.Button == MouseButtons.Left)
			{
				this.Invalidate();
				this.OnDropDown(EventArgs.Empty);
			}
		}

        protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if(e.Button == MouseButtons.Left)
			{
				mouseDowned = false;
				this.Invalidate();
			}
		}

        /// <summary>
        /// Hot depends on the cursor position read in OnPaint, so every move triggers a repaint.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			this.Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Clears the pressed flag even if the button is still held, so a release outside the
			// control does not leave it drawn as pressed.
			mouseDowned = false;
			this.Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel (e);
			// A negative delta (wheel turned toward the user) selects the next item and a positive
			// one the previous; a zero delta raises nothing.
			if(e.Delta<0)
			{
				this.OnNextItem(EventArgs.Empty);
			}
			else if(e.Delta>0)
			{
				this.OnPrevItem(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The fill and text colours depend on Focused, so entering or leaving focus needs a
		/// repaint.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter (e);
			this.Invalidate();
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave (e);
			this.Invalidate();
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout (e);
			this.Invalidate();
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Only bare arrow keys match here; with a modifier such as Shift the key data differs
			// and goes to the base. Returning true consumes the key so it does not move focus.
			switch(keyData)
			{
				case Keys.Down:
				case Keys.Right:
					this.OnNextItem(EventArgs.Empty);
					return true;
				case Keys.Up:
				case Keys.Left:
					this.OnPrevItem(EventArgs.Empty);
					return true;
			}
			return base.ProcessDialogKey (keyData);
		}

		protected virtual void OnDropDown(EventArgs e)
		{
			raise_DropDown(this, e);
		}

		protected virtual void OnNextItem(EventArgs e)
		{
			raise_NextItem(this, e);
		}

		protected virtual void OnPrevItem(EventArgs e)
		{
			raise_PrevItem(this, e);
		}

		protected virtual void OnDrawItem(DrawItemEventArgs e)
		{
			raise_DrawItem(this, e);
		}

		public CustomComboBox()
		{
			Size = new System.Drawing.Size(120, 20);
            // Double buffering avoids flicker from the frequent invalidations on mouse moves.
            DoubleBuffered=true;
            mouseDowned = false;
        }
	}
}
