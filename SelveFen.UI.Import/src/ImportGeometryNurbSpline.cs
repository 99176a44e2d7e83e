using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;
using System.Drawing;
using DotCAD.Math;
using Plane = Autodesk.Revit.DB.Plane;
using SelveFen.Forms;
using SelveFen;
using SelveFen.UI.Forms;
using SelveFen.Documents;
using SelveFen.Geometries;
using SelveFen.Elements;
namespace SelveFen.UI.Import
{
    /// <summary>
    /// Imports a NURBS spline built from control points and weights.
    /// </summary>
    public class ImportGeometryNurbSpline : ImportGeometryCurve
    {
        public RevitNurbSpline revitNurbSpline
        {
            get
            {
                return this.revitGeometry as RevitNurbSpline;
            }
        }
        public override Curve CreateCurve(bool toInchScale)
        {
            return GeometryUtils.CreateNurbSpline(this.revitNurbSpline.Points, this.revitNurbSpline.Weights, toInchScale);
        }
        /// <summary>
        /// The plane contains the chord from PointS to PointE and a vector perpendicular to it, and
        /// its normal is their cross product. A closed spline, whose PointS and PointE are the
        /// same point, takes the start direction instead of the chord.
        /// </summary>
        public override Element CreateGeometryElement(Document document, bool isSolid)
        {
            DotCAD.Math.Point point = (this.revitNurbSpline.PointE - this.revitNurbSpline.PointS).UnitVector();
            if (point.IsEmpty()) point = this.revitNurbSpline.VectorS;
            DotCAD.Math.Point normal = DotCAD.Math.Point.Cross(point, point.Vertical());
            Plane plane = GeometryUtils.CreatePlane(normal, this.revitNurbSpline.PointS, true);
            SketchPlane sketchPlane = SketchPlane.Create(document, plane);
            ModelCurve modelCurve = document.FamilyCreate.NewModelCurve(this.CreateCurve(true), sketchPlane);
            return modelCurve;
        }
    }
}
