using Autodesk.Revit.DB;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// System family kinds: pipe, three duct shapes, and cable tray.
    /// </summary>
    public enum SystemFamilyKey
    {
        Pipe, RectDuct, CircleDuct, OvalDuct, CableTray
    }
}
