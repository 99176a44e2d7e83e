/*
 * Loop subclass for RevitShapeOfOType. Its CreateCurveArray, which ImportGeometryLoop's object and
 * element builders both start from, returns null instead of building curves from the shape.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;
using DotCAD.Math;
using SelveFen.Forms;
using SelveFen;
using SelveFen.UI.Forms;
using SelveFen.Documents;
using SelveFen.Geometries;
using SelveFen.Elements;
namespace SelveFen.UI.Import
{
    public class ImportGeometryShapeOfOType : ImportGeometryLoop
    {
        public RevitShapeOfOType revitShapeOfOType
        {
            get
            {
                return this.revitGeometry as RevitShapeOfOType;
            }
        }
        public override CurveArray CreateCurveArray(bool toInchScale)
        {
            return null;
        }
    }
}
