/*
 * A user control that paints itself as a combo box but holds no items of its own; the owner
 * supplies the behaviour through its four events. DropDown fires on a left mouse press, NextItem
 * and PrevItem fire on arrow keys and the mouse wheel, and DrawItem fires during every paint with
 * the text area inside the box. The private mouseDowned flag is set and cleared by the mouse
 * handlers and read by OnPaint. Every input, focus or layout handler invalidates the control, so
 * OnPaint works out the look again from Enabled, mouseDowned, the cursor position and Focused.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelveFen.Forms
{
    /// <summary>
    /// Designer attached to CustomComboBox through its Designer attribute.
    /// </summary>
    public class CustomComboBoxDesigner
                : ControlDesigner
    {
        /// <summary>
        /// Overrides the property post-filter step with an empty body and does not call the base
        /// implementation, so this step leaves the property list as it is.
        /// </summary>
        protected override void PostFilterProperties(
            System.Collections.IDictionary Properties)
        {
        }
    }
    /// <summary>
    /// OnPaint draws the frame and button, and the DrawItem handler draws the content; Index is
    /// always -1 because the control has no item list.
    /// </summary>
    [Designer(typeof(CustomComboBoxDesigner))]
    public class CustomComboBox
                : UserControl
    {
        public CustomComboBox()
        {
            bool constructed = false;
            // If any setup step throws, constructed stays false and the finally block disposes the
            // partly built control before the exception leaves the constructor.
            try
            {
                this.Size = new Size(120, 20);
                this.DoubleBuffered = true;
                this.mouseDowned = false;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// The add and remove accessors are Synchronized, so they lock on the instance while they
        /// combine or remove a handler from the backing delegate field; the other three events
        /// follow the same pattern.
        /// </summary>
        [Description("クリックされた時に発生します。")]
        [Browsable(true)]
        [Category("CustomComboBox")]
        public event EventHandler DropDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.dropDown = (EventHandler)Delegate.Combine(this.dropDown, value);
                GC.KeepAlive(this);
                return;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.dropDown = (EventHandler)Delegate.Remove(this.dropDown, value);
                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// Protected raiser called by OnDropDown; the sender is passed through as given.
        /// </summary>
        protected void raise_DropDown(object sender, EventArgs e)
        {
            // Copies the field to a local first, so a remove on another thread between the null
            // check and the call cannot leave a null delegate to invoke.
            EventHandler handler = this.dropDown;
            if (handler != null)
            {
                handler(sender, e);
            }
            return;
        }

        [Description("次のアイテムに変更する操作が行われた時に発生します。")]
        [Browsable(true)]
        [Category("CustomComboBox")]
        public event EventHandler NextItem
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.nextItem = (EventHandler)Delegate.Combine(this.nextItem, value);
                GC.KeepAlive(this);
                return;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.nextItem = (EventHandler)Delegate.Remove(this.nextItem, value);
                GC.KeepAlive(this);
                return;
            }
        }

        protected void raise_NextItem(object sender, EventArgs e)
        {
            EventHandler handler = this.nextItem;
            if (handler != null)
            {
                handler(sender, e);
            }
            return;
        }

        [Description("前のアイテムに変更する操作が行われた時に発生します。")]
        [Browsable(true)]
        [Category("CustomComboBox")]
        public event EventHandler PrevItem
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.prevItem = (EventHandler)Delegate.Combine(this.prevItem, value);
                GC.KeepAlive(this);
                return;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.prevItem = (EventHandler)Delegate.Remove(this.prevItem, value);
                GC.KeepAlive(this);
                return;
            }
        }

        protected void raise_PrevItem(object sender, EventArgs e)
        {
            EventHandler handler = this.prevItem;
            if (handler != null)
            {
                handler(sender, e);
            }
            return;
        }

        [Description("アイテムに描画が必要な時に発生します。")]
        [Browsable(true)]
        [Category("CustomComboBox")]
        public event DrawItemEventHandler DrawItem
        {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.drawItem = (DrawItemEventHandler)Delegate.Combine(this.drawItem, value);
                    GC.KeepAlive(this);
                    return;
                }
                
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.drawItem = (DrawItemEventHandler)Delegate.Remove(this.drawItem, value);
                    GC.KeepAlive(this);
                    return;
                }
        }

        protected void raise_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemEventHandler handler = this.drawItem;
            if (handler != null)
            {
                handler(sender, e);
            }
            return;
        }
        
        /// <summary>
        /// Chooses a button state and an item state, draws the box, then hands the remaining inner
        /// area to OnDrawItem.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Rectangle bounds = this.ClientRectangle;
            ButtonState buttonState;
            if (this.Enabled == false) {
                buttonState = ButtonState.Disabled;
            }
            else
            {
                if (this.mouseDowned != false) {
                    buttonState = ButtonState.Pressed;
                }
                else 
                {
                    // Control.MousePosition is in screen coordinates; PointToClient converts it so
                    // it can be compared with ClientRectangle for the Hot look.
                    Point mousePosition = this.PointToClient(Control.MousePosition);
                    
                    if (bounds.Contains(mousePosition) == false)
                    {
                        buttonState = ButtonState.Normal;
                    }
                    else
                    {
                        buttonState = ButtonState.Hot;
                    }
                }
            }
            // The returned rectangle replaces bounds, so everything below works on the text area
            // beside the button rather than the whole client area.
            bounds = ControlPaint.DrawComboBox(e.Graphics, bounds, buttonState);
            Color foreColor;
            Color backColor;
            DrawItemState itemState;
            if (this.Enabled == false)
            {
                itemState = DrawItemState.Disabled;
                foreColor = SystemColors.GrayText;
                backColor = SystemColors.Control;
                ControlPaint.FillRectangle(e.Graphics, bounds, SystemColors.Control);
            }
            else
            {
                // When focused, the background is filled with Window but Highlight colours go to
                // the handler, so the selection highlight is painted only if the DrawItem handler
                // fills with e.BackColor.
                if (this.Focused == true)
                {
                    itemState = DrawItemState.Focus;
                    foreColor = SystemColors.HighlightText;
                    backColor = SystemColors.Highlight;
                    ControlPaint.FillRectangle(e.Graphics, bounds, SystemColors.Window);
                }
                else
                {
                    itemState = DrawItemState.None;
                    foreColor = SystemColors.WindowText;
                    backColor = SystemColors.Window;
                    ControlPaint.FillRectangle(e.Graphics, bounds, SystemColors.Window);
                }
            }
            // Insets the area by one pixel on each side. For example, a 99x16 area at (2,2)
            // becomes 97x14 at (3,3).
            ++bounds.X;
            ++bounds.Y;
            bounds.Width -= 2;
            bounds.Height -= 2;
            // A control too small to leave a positive area after the inset skips DrawItem
            // entirely.
            if (0 < bounds.Width)
            {
                if (0 < bounds.Height)
                {
                    // Clipping to the inset area keeps the handler from painting over the frame or
                    // button; the clip is still in force when base.OnPaint raises Paint below.
                    e.Graphics.IntersectClip(bounds);
                    this.OnDrawItem(new System.Windows.Forms.DrawItemEventArgs(e.Graphics, this.Font, bounds, -1, itemState, foreColor, backColor));
                }
            }
            base.OnPaint(e);
            return ;
        }
        /// <summary>
        /// mouseDowned is set for any button, but only the left button raises DropDown.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.mouseDowned = true;
            // Refresh repaints at once, so the pressed look is on screen before the DropDown
            // handlers run.
            this.Refresh();
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                this.Invalidate();
                this.OnDropDown(EventArgs.Empty);
            }
            return;
        }
        /// <summary>
        /// Only a left release clears mouseDowned; a press of another button stays pressed until a
        /// left release or OnMouseLeave.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                this.mouseDowned = false;
                this.Invalidate();
            }
            return;
        }
        /// <summary>
        /// Repaints on every move so the Hot and Normal looks follow the cursor.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.Invalidate();
            return;
        }
        /// <summary>
        /// Leaving the control always clears the pressed state, whatever button was held.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.mouseDowned = false;
            this.Invalidate();
            return;
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Positive delta, wheel away from the user, raises PrevItem; negative raises NextItem;
            // a delta of zero raises nothing.
            if (0 <= e.Delta)
            {
                if (0 < e.Delta)
                {
                    this.OnPrevItem(EventArgs.Empty);
                }
            }
            else
            {
                this.OnNextItem(EventArgs.Empty);
            }
            return;
        }
        /// <summary>
        /// Focus changes the item state and colours used in OnPaint, so entering and leaving both
        /// repaint.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            this.Invalidate();
            return;
        }
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            this.Invalidate();
            return;
        }
        /// <summary>
        /// Repaints after layout, such as a resize, so the box is drawn to the new ClientRectangle.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            this.Invalidate();
            return;
        }
        /// <summary>
        /// keyData includes modifier flags, so only plain arrow keys match these cases; for example
        /// Shift+Down goes to the base method.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
            case Keys.Down:
            case Keys.Right:
                {
                    this.OnNextItem(EventArgs.Empty);
                    // Returning true marks the key as handled, so the arrow does not also move
                    // focus to another control.
                    return true;
                }
            case Keys.Up:
            case Keys.Left:
                {
                    this.OnPrevItem(EventArgs.Empty);
                    return true;
                }
            default:
                {
                    return base.ProcessDialogKey(keyData);
                }
            }
        }
        /// <summary>
        /// Subclasses can override these On methods to react first or to stop the event; the base
        /// versions raise the event with this control as sender.
        /// </summary>
        protected virtual void OnDropDown(EventArgs e)
        {
            raise_DropDown(this, e);
        }
        protected virtual void OnNextItem(EventArgs e)
        {
            this.raise_NextItem(this, e);
            return;
        }
        
        protected virtual void OnPrevItem(EventArgs e)
        {
            this.raise_PrevItem(this, e);
            return;
        }
        protected virtual void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            this.raise_DrawItem(this, e);
            return;
        }
        /// <summary>
        /// True between a mouse press and a left release or mouse leave; read only by OnPaint.
        /// </summary>
        private bool mouseDowned;
        private EventHandler dropDown;
        private EventHandler nextItem;
        private EventHandler prevItem;
        private DrawItemEventHandler drawItem;
    }
}
