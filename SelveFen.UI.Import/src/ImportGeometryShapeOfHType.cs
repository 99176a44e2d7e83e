/*
 * Supplies the loop for a RevitShapeOfHType by passing its Shape to
 * GeometryUtils.CreateCurveArray. ImportGeometryLoop then turns that array into model curves on
 * one sketch plane or into loose curves.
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
    public class ImportGeometryShapeOfHType : ImportGeometryLoop
    {
        public RevitShapeOfHType revitShapeOfHType
        {
            get
            {
                return this.revitGeometry as RevitShapeOfHType;
            }
        }
        public override CurveArray CreateCurveArray(bool toInchScale)
        {
            return GeometryUtils.CreateCurveArray(this.revitShapeOfHType.Shape, toInchScale);
        }
    }
}
