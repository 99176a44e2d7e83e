/*
 * Removes the AutoSize, image, text, alignment and RightToLeft entries from the designed control's
 * property list after the base filtering, so the Windows Forms designer does not offer them.
 */
namespace SelveFen.UI.Forms
{
	public class SplitFlatButtonDesigner : global::System.Windows.Forms.Design.ControlDesigner
	{
		protected override void PostFilterProperties(global::System.Collections.IDictionary Properties)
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
			global::System.GC.KeepAlive(this);
		}
	}
}
