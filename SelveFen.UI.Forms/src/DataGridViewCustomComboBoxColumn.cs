/*
 * Column for DataGridViewCustomComboBoxCell cells: it rejects any other template and supplies the
 * scaled button width its cells read when painting and hit-testing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DotCAD.Math;

namespace SelveFen.UI.Forms;

public class DataGridViewCustomComboBoxColumn : DataGridViewTextBoxColumn
{
    private int dropDownButtonWidth;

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

    public int DropDownButtonWidth
    {
        get
        {
            // 0 marks "not yet computed", so the width is calculated once from the scale factor
            // and then cached; a factor of 1.5 gives 27.
            if (dropDownButtonWidth == 0)
            {
                SizeF defaultAutoScaleFactor = Application.DefaultAutoScaleFactor;
                dropDownButtonWidth = (int)Calc.Round(defaultAutoScaleFactor.Width * 18.0, 0);
            }
            return dropDownButtonWidth;
        }
    }

    public override DataGridViewCell? CellTemplate
    {
        get
        {
            return base.CellTemplate;
        }
        set
        {
            // IsInstanceOfType returns false for null, so a null template is rejected with
            // InvalidCastException as well.
            if (!typeof(DataGridViewCustomComboBoxCell).IsInstanceOfType(value))
            {
                throw new InvalidCastException("DataGridViewCustomComboBoxCellオブジェクトを指定してください。)");
            }
            base.CellTemplate = value;
        }
    }
}
