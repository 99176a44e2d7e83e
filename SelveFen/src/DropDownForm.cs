/*
 * Callback signatures for a drop-down choosing a Revit Family or an untyped value.
 */
using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;

namespace SelveFen
{
    public delegate void DropDownFormFamilyListSelectedEventHandler(Family family);
    public delegate void DropDownFormParameterListSelectedEventHandler(Object value);
}
