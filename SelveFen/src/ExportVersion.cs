/*
 * Runs a Revit external command that shows the file version of the assembly containing this
 * command in a modal dialog, and always reports success.
 */
using System;
using System.Diagnostics;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;


namespace SelveFen
{
    /// <summary>
    /// Command Revit Plug-in
    /// </summary>
    /// <remarks>
    /// Revit Add-In Manager Entry
    /// </remarks>
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class ExportVersion : IExternalCommand
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ExportVersion()
        {
        }

        /// <summary>
        ///  Main Process
        /// </summary>
        public virtual Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location);
            string version = "Unknown Version";

            if(null != info)
            {
                int major = info.FileMajorPart;
                int minor = info.FileMinorPart;
                version = major.ToString() + "." + minor.ToString();
            }

            VersionDialog dialog = new VersionDialog();
            dialog.SetVersion(version);

            dialog.ShowDialog();

            return Result.Succeeded;
        }

    }
}
