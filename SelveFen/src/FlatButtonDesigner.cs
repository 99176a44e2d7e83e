/*
 * Hides from the designer's property grid the inherited properties that the flat button does not
 * use, such as its text, image, alignment and size settings.
 */
namespace SelveFen
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public class FlatButtonDesigner : ControlDesigner
    {
        /// <summary>
        /// Removes by name after the base filtering; a key that is absent from the dictionary is
        /// ignored.
        /// </summary>
        protected override void PostFilterProperties(System.Collections.IDictionary Properties)
        {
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
        }
    }
}
