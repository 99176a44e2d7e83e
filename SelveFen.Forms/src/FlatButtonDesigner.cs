/*
 * Windows Forms designer that hides a fixed set of properties from the property grid for its
 * control, including the text, image, alignment, AutoSize, RightToLeft and IconColor entries.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelveFen.Forms
{
    public class FlatButtonDesigner
                : ControlDesigner
    {
        protected override void PostFilterProperties(
            System.Collections.IDictionary Properties)
        {
            // Removing a key that is not in the dictionary leaves it unchanged without an
            // exception, so a control that lacks any of these names still works with this
            // designer.
            Properties.Remove("AutoSize");
            Properties.Remove("Image");
            Properties.Remove("ImageKey");
            Properties.Remove("ImageIndex");
            Properties.Remove("ImageList");
            Properties.Remove("ImageAlign");
            Properties.Remove("Text");
            Properties.Remove("TextAlign");
            Properties.Remove("RightToLeft");
            Properties.Remove("IconColor");
            GC.KeepAlive(this);
        }
    }
}
