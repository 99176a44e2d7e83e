/*
 * Revit external command that reuses the inherited Export behaviour, differing only by setting
 * isExportSelect on construction.
 */
using System.IO.Compression;
using Microsoft.Win32.SafeHandles;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace SelveFen
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class ExportSelect : Export
    {
        public ExportSelect()
        {
            isExportSelect = true;
        }
    }
}
