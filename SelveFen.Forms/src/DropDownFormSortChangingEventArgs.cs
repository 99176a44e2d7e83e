/*
 * Carries string-keyed sort directions to a sort-changing handler, which can set Cancel to veto
 * the change.
 */
using System;
using System.Collections.Generic;

namespace SelveFen.Forms
{
  public class DropDownFormSortChangingEventArgs : EventArgs
  {
    private Dictionary<string, string> sortDirections;
    public bool Cancel;

    public DropDownFormSortChangingEventArgs(Dictionary<string, string> sortDirections)
    {
      this.sortDirections = sortDirections;
    }

    public Dictionary<string, string> SortDirections => this.sortDirections;
  }
}
