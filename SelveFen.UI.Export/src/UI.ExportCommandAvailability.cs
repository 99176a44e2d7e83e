/*
 * Enables the export command in Revit only while the active document is a project, not a family.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace SelveFen.UI.Export;

public class ExportCommandAvailability
    : IExternalCommandAvailability
{
    public bool IsCommandAvailable(
        UIApplication a
        , CategorySet b)
    {
        // Null checks come first so IsFamilyDocument is never read on a missing document.
        if (null == a.ActiveUIDocument)
            return false;
        else if (null == a.ActiveUIDocument.Document)
            return false;
        else
            return false == a.ActiveUIDocument.Document
                .IsFamilyDocument;
    }
}
