/*
 * Base for single-curve imports. Its geometry object is just the curve that each subclass builds
 * in CreateCurve, requested here with toInchScale set to true.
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
    public abstract class ImportGeometryCurve : ImportGeometry
    {
        public override GeometryObject CreateGeometryObject()
        {
            return this.CreateCurve(true);
        }
        public abstract Curve CreateCurve(bool toInchScale);
    }
}
