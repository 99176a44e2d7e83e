/*
 * Event arguments carrying a single index fixed at construction.
 */
using System;

namespace SelveFen.Forms;

public class SelectedIndexEventArgs : EventArgs
{
	private int index;

	public int Index => index;

	public SelectedIndexEventArgs(int index)
	{
		this.index = index;
	}
}
