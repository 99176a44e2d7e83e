/*
 * Supplies the loop for a RevitEllipse by passing its Shape to GeometryUtils.CreateCurveArray.
 * ImportGeometryLoop then turns the array into model curves or into loose geometry curves.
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
    public class ImportGeometryEllipse : ImportGeometryLoop
    {
        public RevitEllipse revitEllipse
        {
            get
            {
                return this.revitGeometry as RevitEllipse;
            }
        }
        public override CurveArray CreateCurveArray(bool toInchScale)
        {
            return GeometryUtils.CreateCurveArray(this.revitEllipse.Shape, toInchScale);
        }
    }
}
