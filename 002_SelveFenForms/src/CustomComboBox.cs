using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelveFen.Forms
{
    public class CustomComboBoxDesigner
                : ControlDesigner
    {
        /// <summary>
        /// Leaving this override empty passes every property through unchanged.
        /// </summary>
        protected override void PostFilterProperties(
            System.Collections.IDictionary Properties)
        {
        }
    }
    [Designer(typeof(CustomComboBoxDesigner))]
    public class CustomComboBox
                : UserControl
    {
        /// <summary>
        /// If any setup step throws, the partly built control is disposed before the exception
        /// propagates.
        /// </summary>
        public CustomComboBox()
        {
            bool flag1 = false;
            try
            {
                this.Size = new Size(120, 20);
                // Double buffering avoids flicker, since every mouse move triggers a full repaint.
                this.DoubleBuffered = true;
                this.mouseDowned = false;
                flag1 = true;
            }
            finally
            {
                if (!flag1)
                {
                    Dispose(true);
                }
            }
        }

        [Description("クリックされた時に発生します。")]
        [Browsable(true)]
        [Category("CustomComboBox")]
        public event EventHandler DropDown
        {
            // Synchronized accessors serialize handler add and remove on this instance.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.__DropDown = (EventHandler)Delegate.Combine(this.__DropDown, value);
                GC.KeepAlive(this);
                return;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.__DropDown = (EventHandler)Delegate.Remove(this.__DropDown, value);
                GC.KeepAlive(this);
                return;
            }
        }

        protected void raise_DropDown(object sender, EventArgs e)
        {
            // The delegate is copied to a local so a concurrent unsubscribe cannot null it between
            // the check and the call.
            EventHandler __DropDown = this.__DropDown;
            if (__DropDown != null)
            {
                __DropDown(sender, e);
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
                this.__NextItem = (EventHandler)Delegate.Combine(this.__NextItem, value);
                GC.KeepAlive(this);
                return;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.__NextItem = (EventHandler)Delegate.Remove(this.__NextItem, value);
                GC.KeepAlive(this);
                return;
            }
        }

        protected void raise_NextItem(object sender, EventArgs e)
        {
            EventHandler __NextItem = this.__NextItem;
            if (__NextItem != null)
            {
                __NextItem(sender, e);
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
                this.__PrevItem = (EventHandler)Delegate.Combine(this.__PrevItem, value);
                GC.KeepAlive(this);
                return;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.__PrevItem = (EventHandler)Delegate.Remove(this.__PrevItem, value);
                GC.KeepAlive(this);
                return;
            }
        }

        protected void raise_PrevItem(object sender, EventArgs e)
        {
            EventHandler __PrevItem = this.__PrevItem;
            if (__PrevItem != null)
            {
                __PrevItem(sender, e);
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
                    this.__DrawItem = (DrawItemEventHandler)Delegate.Combine(this.__DrawItem, value);
                    GC.KeepAlive(this);
                    return;
                }
                
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.__DrawItem = (DrawItemEventHandler)Delegate.Remove(this.__DrawItem, value);
                    GC.KeepAlive(this);
                    return;
                }
        }

        protected void raise_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemEventHandler __DrawItem = this.__DrawItem;
            if (__DrawItem != null)
            {
                __DrawItem(sender, e);
            }
            return;
        }
        
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Rectangle rectangle1 = this.ClientRectangle;
            ButtonState state1;
            if (this.Enabled == false) {
                state1 = ButtonState.Disabled;
            }
            else
            {
                // The pressed look takes priority over hover. Hover is read from the live cursor
                // position, since OnPaint has no mouse arguments.
                if (this.mouseDowned != false) {
                    state1 = ButtonState.Pressed;
                }
                else 
                {
                    Point point1;
                    Point point2 = Control.MousePosition;
                    point1 = this.PointToClient(point2);
                    
                    ButtonState state2;
                    if (rectangle1.Contains(point1) == false)
                    {
                        state2 = ButtonState.Normal;
                    }
                    else
                    {
                        state2 = ButtonState.Hot;
                    }
                    state1 = state2;
                }
            }
            rectangle1 = ControlPaint.DrawComboBox(e.Graphics, rectangle1, state1);
            Color color1;
            Color color2;
            DrawItemState state3;
            if (this.Enabled == false)
            {
                state3 = DrawItemState.Disabled;
                color1 = SystemColors.GrayText;
                color2 = SystemColors.Control;
                Color color3 = SystemColors.Control;
                ControlPaint.FillRectangle(e.Graphics, rectangle1, color3);
            }
            else
            {
                if (this.Focused == true)
                {
                    state3 = DrawItemState.Focus;
                    color1 = SystemColors.HighlightText;
                    color2 = SystemColors.Highlight;
                    Color color4 = SystemColors.Window;
                    ControlPaint.FillRectangle(e.Graphics, rectangle1, color4);
                }
                else
                {
                    state3 = DrawItemState.None;
                    color1 = SystemColors.WindowText;
                    color2 = SystemColors.Window;
                    Color color5 = SystemColors.Window;
                    ControlPaint.FillRectangle(e.Graphics, rectangle1, color5);
                }
            }
            // The item area shrinks by 1 pixel on each side. The DrawItem event is skipped when
            // nothing is left, for example when the control is 2 pixels tall or less.
            ++rectangle1.X;
            ++rectangle1.Y;
            rectangle1.Width -= 2;
            rectangle1.Height -= 2;
            if (0 < rectangle1.Width)
            {
                if (0 < rectangle1.Height)
                {
                    e.Graphics.IntersectClip(rectangle1);
                    // The index is -1 because the control holds no item list. Handlers must draw
                    // the current item themselves, clipped to this rectangle.
                    this.OnDrawItem(new System.Windows.Forms.DrawItemEventArgs(e.Graphics, this.Font, rectangle1, -1, state3, color1, color2));
                }
            }
            base.OnPaint(e);
            return ;
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.mouseDowned = true;
            // Refresh paints synchronously, so the pressed state shows before the DropDown
            // handlers run, which may open a modal pop-up.
            this.Refresh();
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                this.Invalidate();
                this.OnDropDown(EventArgs.Empty);
            }
            return;
        }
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
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.Invalidate();
            return;
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // mouseDowned is cleared here so a press that leaves the control does not stay drawn
            // as pressed.
            this.mouseDowned = false;
            this.Invalidate();
            return;
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Scrolling up (positive delta) raises PrevItem and scrolling down raises NextItem. A
            // zero delta raises nothing.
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
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            this.Invalidate();
            return;
        }
        /// <summary>
        /// The arrow keys are taken here, and true is returned so dialog focus navigation does not
        /// consume them.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
            case Keys.Down:
            case Keys.Right:
                {
                    this.OnNextItem(EventArgs.Empty);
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
        private bool mouseDowned;
        private EventHandler __DropDown;
        private EventHandler __NextItem;
        private EventHandler __PrevItem;
        private DrawItemEventHandler __DrawItem;
    }
}
