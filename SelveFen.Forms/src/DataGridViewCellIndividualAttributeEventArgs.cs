/*
 * Event arguments with a read-only flag that handlers may change, plus the Handled flag inherited
 * from HandledEventArgs.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SelveFen.Forms;

public class DataGridViewCellIndividualAttributeEventArgs : HandledEventArgs
{
	private bool readOnly;

	public bool ReadOnly
	{
		get => readOnly;
		set => readOnly = value;
	}

	public DataGridViewCellIndividualAttributeEventArgs([MarshalAs(UnmanagedType.U1)] bool readOnly)
	{
		this.readOnly = readOnly;
	}
}
