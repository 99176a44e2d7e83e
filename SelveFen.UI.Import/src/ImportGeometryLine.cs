/*
 * Turns a RevitLine into a Revit line, and into a model curve placed on a sketch plane that
 * contains the line.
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
    public class ImportGeometryLine : ImportGeometryCurve
    {
        public RevitLine revitLine
        {
            get
            {
                return this.revitGeometry as RevitLine;
            }
        }
        public override Curve CreateCurve(bool toInchScale)
        {
            return GeometryUtils.CreateCurve(this.revitLine.Shape, toInchScale);
        }
        public override Element CreateGeometryElement(Document document, bool isSolid)
        {
            // Vector.Vertical() serves as the plane normal and Middle as the plane's origin. The
            // line lies in that plane only when the normal is perpendicular to the line's
            // direction, and NewModelCurve needs the line to lie in the plane.
            Plane plane = GeometryUtils.CreatePlane(this.revitLine.Shape.Vector.Vertical(), this.revitLine.Shape.Middle, true);
            SketchPlane sketchPlane = SketchPlane.Create(document, plane);
            ModelCurve modelCurve = document.FamilyCreate.NewModelCurve(this.CreateCurve(true), sketchPlane);
            return modelCurve;
        }
    }
}
