/*
 * Builds the loop of a RevitPolyface from the points returned by Shape.GetPoints(), passed to the
 * GeometryUtils overload that takes points. ImportGeometryLoop turns the resulting array into
 * curves or model curves.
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
    public class ImportGeometryPolyface : ImportGeometryLoop
    {
        public RevitPolyface revitPolyface
        {
            get
            {
                return this.revitGeometry as RevitPolyface;
            }
        }
        public override CurveArray CreateCurveArray(bool toInchScale)
        {
            return GeometryUtils.CreateCurveArray(this.revitPolyface.Shape.GetPoints(), toInchScale);
        }
    }
}
