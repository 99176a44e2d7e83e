// Stand-in for Autodesk Revit's API (cannot run here): a new project document as Revit's default template starts it.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>A new project with what the default template gives: the 3D and floor plan view types and Level 1.</summary>
        private Document NewDefaultProjectDocument()
        {
            var document = new Document(this, false);
            document.AddNew(new ViewFamilyType { viewFamily = ViewFamily.ThreeDimensional, name = "3D View" });
            document.AddNew(new ViewFamilyType { viewFamily = ViewFamily.FloorPlan, name = "Floor Plan" });
            Level.Create(document, 0);
            return document;
        }
    }
}
