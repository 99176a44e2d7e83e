/*
 * A Windows Forms control designer whose PostFilterProperties override leaves the base step
 * uncalled.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace SelveFen.Forms
{
    public class CustomComboBoxDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(IDictionary Properties)
        {
        }

        public CustomComboBoxDesigner()
        {
        }
    }
}
