/*
 * Hides the auto-size, image, text, text-alignment and right-to-left properties from the Windows
 * Forms designer's property grid for controls using this designer.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace SelveFen.Forms
{
	public class SplitFlatButtonDesigner : ControlDesigner
	{
		protected override void PostFilterProperties( IDictionary Properties )
		{
			Properties.Remove( "AutoSize" );
			Properties.Remove( "Image" );
			Properties.Remove( "ImageKey" );
			Properties.Remove( "ImageIndex" );
			Properties.Remove( "ImageList" );
			Properties.Remove( "ImageAlign" );

			Properties.Remove( "Text" );
			Properties.Remove( "TextAlign" );

			Properties.Remove( "RightToLeft" );
		}
	}
}
