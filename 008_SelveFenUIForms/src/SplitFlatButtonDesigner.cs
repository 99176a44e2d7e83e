namespace SelveFen.UI.Forms
{
	// Token: 0x020000AD RID: 173
	public class SplitFlatButtonDesigner : global::System.Windows.Forms.Design.ControlDesigner
	{
		// Token: 0x06000D9E RID: 3486 RVA: 0x0000666A File Offset: 0x0000486A
		protected override void PostFilterProperties(global::System.Collections.IDictionary Properties)
		{
			// Removes, from the property grid at design time, the properties that do not apply to
			// this button, so they are not shown or serialized for it.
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
