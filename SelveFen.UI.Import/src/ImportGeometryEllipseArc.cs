/*
 * Turns a RevitEllipseArc into a Revit curve through GeometryUtils. When a family document is
 * given, it also places that curve as a model curve on a sketch plane that holds it.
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
    public class ImportGeometryEllipseArc : ImportGeometryCurve
    {
        public RevitEllipseArc revitEllipseArc
        {
            get
            {
                return this.revitGeometry as RevitEllipseArc;
            }
        }
        public override Curve CreateCurve(bool toInchScale)
        {
            return GeometryUtils.CreateCurve(this.revitEllipseArc.Shape, toInchScale);
        }
        public override Element CreateGeometryElement(Document document, bool isSolid)
        {
            // The plane is built from the elliptical arc's normal and center so that the arc lies
            // in it, as NewModelCurve requires.
            Plane plane = GeometryUtils.CreatePlane(this.revitEllipseArc.Shape.Normal, this.revitEllipseArc.Shape.Center, true);
            SketchPlane sketchPlane = SketchPlane.Create(document, plane);
            ModelCurve modelCurve = document.FamilyCreate.NewModelCurve(this.CreateCurve(true), sketchPlane);
            return modelCurve;
        }
    }
}
