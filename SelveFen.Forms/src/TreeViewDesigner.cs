/*
 * Hides the design-time property named "DropTreeNode" by removing its entry from the property
 * table after the base designer has filtered it.
 */
namespace SelveFen.Forms
{
    using System;
    using System.Windows.Forms.Design;
    using System.Collections;
    
    public class TreeViewDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);
            properties.Remove("DropTreeNode");
            GC.KeepAlive(this);
        }
    }
}
