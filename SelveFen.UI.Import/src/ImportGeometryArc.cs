/*
 * Turns a RevitArc into a Revit arc curve in two forms: a bare geometry curve built by
 * GeometryUtils, or a model curve placed in a family document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;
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
    public class ImportGeometryArc : ImportGeometryCurve
    {
        public RevitArc revitArc
        {
            get
            {
                return this.revitGeometry as RevitArc;
            }
        }
        public override Curve CreateCurve(bool toInchScale)
        {
            return GeometryUtils.CreateCurve(this.revitArc.Shape, toInchScale);
        }
        public override Element CreateGeometryElement(Document document, bool isSolid)
        {
            // The sketch plane takes the arc's own normal and center, so the arc lies in it, which
            // NewModelCurve requires of the curve it places.
            Plane plane = GeometryUtils.CreatePlane(this.revitArc.Shape.Normal, this.revitArc.Shape.Center, true);
            SketchPlane sketchPlane = SketchPlane.Create(document, plane);
            ModelCurve modelCurve = document.FamilyCreate.NewModelCurve(this.CreateCurve(true), sketchPlane);
            return modelCurve;
        }
    }
}
