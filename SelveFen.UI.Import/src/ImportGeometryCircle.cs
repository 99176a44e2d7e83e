/*
 * Supplies the loop for a RevitCircle by passing its Shape to GeometryUtils.CreateCurveArray.
 * ImportGeometryLoop then turns that array into model curves on a sketch plane or into loose
 * geometry curves.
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
    public class ImportGeometryCircle : ImportGeometryLoop
    {
        public RevitCircle revitCircle
        {
            get
            {
                return this.revitGeometry as RevitCircle;
            }
        }
        public override CurveArray CreateCurveArray(bool toInchScale)
        {
            return GeometryUtils.CreateCurveArray(this.revitCircle.Shape, toInchScale);
        }
    }
}
