/*
 * Designer whose PostFilterProperties override is empty, so the base post-filtering step does not
 * run.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace SelveFen.Forms;

public class DataGridViewCustomComboBoxCellDesigner : ControlDesigner
{
	protected override void PostFilterProperties(IDictionary Properties)
	{
	}
}
