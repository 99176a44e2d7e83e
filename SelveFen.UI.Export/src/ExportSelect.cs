/*
 * Export command that behaves like the base Export but sets isExportSelect to true.
 */
using Autodesk.Revit.Attributes;

namespace SelveFen.UI.Export
{
    [TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class ExportSelect :Export
    {
        public ExportSelect() : base() 
        {
            isExportSelect = true;
        }
    }
}
