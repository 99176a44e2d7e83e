/*
 * Carries the drawing context and cell data for painting one cell's content, fixed at construction
 * and exposed read-only. Because it derives from HandledEventArgs, a handler can set Handled to
 * report that it drew the content itself; every other value is only what the constructor received.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelveFen.Forms;

public class DataGridViewCellContentPaintingEventArgs : HandledEventArgs
{
	private Graphics graphics;

	private int columnIndex;

	private int rowIndex;

	private Rectangle bounds;

	private DataGridViewCellStyle style;

	private DataGridViewElementStates state;

	private object value;

	private object formattedValue;

	private string errorText;

	public Graphics Graphics => graphics;

	public int ColumnIndex => columnIndex;

	public int RowIndex => rowIndex;

	public Rectangle Bounds => bounds;

	public DataGridViewCellStyle Style => style;

	public DataGridViewElementStates State => state;

	public object Value => value;

	public object FormattedValue => formattedValue;

	public string ErrorText => errorText;

	/// <summary>
	/// Stores each argument as given, without checks, so a null style, value or error text passes
	/// straight through to handlers.
	/// </summary>
	public DataGridViewCellContentPaintingEventArgs(Graphics graphics, int columnIndex, int rowIndex, Rectangle bounds, DataGridViewCellStyle style, DataGridViewElementStates state, object value, object formattedValue, string errorText)
	{
		this.graphics = graphics;
		this.columnIndex = columnIndex;
		this.rowIndex = rowIndex;
		this.bounds = bounds;
		this.style = style;
		this.state = state;
		this.value = value;
		this.formattedValue = formattedValue;
		this.errorText = errorText;
	}
}
