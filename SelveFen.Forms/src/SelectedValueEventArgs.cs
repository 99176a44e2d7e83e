/*
 * Event arguments carrying a single string value fixed at construction.
 */
using System;

namespace SelveFen.Forms;

public class SelectedValueEventArgs : EventArgs
{
	private string value;

	public string Value => value;

	public SelectedValueEventArgs(string value)
	{
		this.value = value;
	}
}
