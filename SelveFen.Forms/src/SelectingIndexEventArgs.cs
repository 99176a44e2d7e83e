/*
 * Event arguments giving an index and string value, fixed at construction, plus a public Cancel
 * field, false by default, that handlers can set.
 */
using System;

namespace SelveFen.Forms;

public class SelectingIndexEventArgs : EventArgs
{
	private int index;

	private string value;

	public bool Cancel;

	public int Index => index;

	public string Value => value;

	public SelectingIndexEventArgs(int index, string value)
	{
		this.index = index;
		this.value = value;
	}
}
