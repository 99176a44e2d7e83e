/*
 * A text-box column whose cell template must be a DataGridViewCustomComboBoxCell and which
 * supplies the drop-down button width those cells use.
 */
using System.Drawing;
using System.Windows.Forms;
using DotCAD.Math;

namespace SelveFen.Forms;

public class DataGridViewCustomComboBoxColumn : DataGridViewTextBoxColumn
{
	private int dropDownButtonWidth;

	public int DropDownButtonWidth
	{
		get
		{
			// Zero means not yet computed; the scaled width is calculated on first read and
			// cached.
			if (dropDownButtonWidth == 0)
			{
				SizeF defaultAutoScaleFactor = FormAttribute.DefaultAutoScaleFactor;
				dropDownButtonWidth = (int)Calc.Round(defaultAutoScaleFactor.Width * 18.0, 0);
			}
			return dropDownButtonWidth;
		}
	}

	public override DataGridViewCell CellTemplate
	{
		get => base.CellTemplate;
		set
		{
			// Templates of any other type are silently ignored, keeping the previous template.
			if (typeof(DataGridViewCustomComboBoxCell).IsInstanceOfType(value))
			{
				base.CellTemplate = value;
			}
		}
	}

	public DataGridViewCustomComboBoxColumn()
	{
		try
		{
			CellTemplate = new DataGridViewCustomComboBoxCell();
		}
		catch
		{
			Dispose(disposing: true);
			throw;
		}
	}
}
