/*
 * A text-box column holding button and format settings plus four events. Each setter stores a new
 * value only when it differs and then, if the column is attached to a grid, invalidates the column
 * so it is repainted. The On... methods are protected internal so other types in the assembly can
 * raise the events; each forwards to a raise_ method that copies the delegate to a local before
 * invoking it, so an unsubscribe in between cannot cause a null call.
 */
using System;
using System.Windows.Forms;

namespace SelveFen.Forms;

public class DataGridViewCustomTextColumn : DataGridViewTextBoxColumn
{
	private bool showDropDownButton;

	private bool showTextButton;

	private string buttonText;

	private int buttonWidth;

	private string formatString;

	public event DataGridViewCellEventHandler DropDownButtonClicked;

	protected void raise_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
	{
		var dropDownButtonClicked = DropDownButtonClicked;
		dropDownButtonClicked?.Invoke(sender, e);
	}

	public event DataGridViewCellEventHandler ImageButtonClicked;

	protected void raise_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
	{
		var imageButtonClicked = ImageButtonClicked;
		imageButtonClicked?.Invoke(sender, e);
	}

	public event DataGridViewCellEventHandler TextButtonClicked;

	protected void raise_TextButtonClicked(object sender, DataGridViewCellEventArgs e)
	{
		var textButtonClicked = TextButtonClicked;
		textButtonClicked?.Invoke(sender, e);
	}

	public event SelectingIndexEventHandler ValueListSelecting;

	protected void raise_ValueListSelecting(object sender, SelectingIndexEventArgs e)
	{
		var valueListSelecting = ValueListSelecting;
		valueListSelecting?.Invoke(sender, e);
	}

	public override DataGridViewCell CellTemplate
	{
		get => base.CellTemplate;
		set => base.CellTemplate = value;
	}

	public bool ShowDropDownButton
	{
		get => showDropDownButton;
		set
		{
			if (value != showDropDownButton)
			{
				showDropDownButton = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateColumn(Index);
				}
			}
		}
	}

	public bool ShowTextButton
	{
		get => showTextButton;
		set
		{
			if (value != showTextButton)
			{
				showTextButton = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateColumn(Index);
				}
			}
		}
	}

	public string ButtonText
	{
		get => buttonText;
		set
		{
			// Strings compare by content, so assigning an equal string does not trigger a repaint.
			if (!(value == buttonText))
			{
				buttonText = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateColumn(Index);
				}
			}
		}
	}

	public int ButtonWidth
	{
		get => buttonWidth;
		set
		{
			// Negative widths throw; zero is accepted.
			if (value < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (value != buttonWidth)
			{
				buttonWidth = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateColumn(Index);
				}
			}
		}
	}

	public string FormatString
	{
		get => formatString;
		set
		{
			if (!(value == formatString))
			{
				formatString = value;
				if (DataGridView != null)
				{
					DataGridView.InvalidateColumn(Index);
				}
			}
		}
	}

	protected internal virtual void OnDropDownButtonClicked(DataGridViewCellEventArgs e)
	{
		raise_DropDownButtonClicked(this, e);
	}

	protected internal virtual void OnImageButtonClicked(DataGridViewCellEventArgs e)
	{
		raise_ImageButtonClicked(this, e);
	}

	protected internal virtual void OnTextButtonClicked(DataGridViewCellEventArgs e)
	{
		raise_TextButtonClicked(this, e);
	}

	/// <summary>
	/// Passes the caller's sender through instead of the column, unlike the other three.
	/// </summary>
	protected internal virtual void OnValueListSelecting(object sender, SelectingIndexEventArgs e)
	{
		raise_ValueListSelecting(sender, e);
	}

	public override object Clone()
	{
		// Copies the five settings onto the base clone; if the base clone is not this type, null
		// is returned.
		if (base.Clone() is not DataGridViewCustomTextColumn dataGridViewCustomTextColumn)
		{
			return null;
		}
		dataGridViewCustomTextColumn.buttonWidth = buttonWidth;
		dataGridViewCustomTextColumn.showDropDownButton = showDropDownButton;
		dataGridViewCustomTextColumn.showTextButton = showTextButton;
		dataGridViewCustomTextColumn.buttonText = buttonText;
		dataGridViewCustomTextColumn.formatString = formatString;
		return dataGridViewCustomTextColumn;
	}

	public DataGridViewCustomTextColumn()
	{
		// Installs a DataGridViewCustomTextCell template; on failure the column is disposed and
		// the exception rethrown.
		try
		{
			CellTemplate = new DataGridViewCustomTextCell();
		}
		catch
		{
			Dispose(disposing: true);
			throw;
		}
	}
}
