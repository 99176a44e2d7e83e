/*
 * Builds a curve array from a RevitCurveLoop by sending each child curve through the
 * ImportGeometry factory and appending the curve that results.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;
using DotCAD.Math;
using SelveFen.Forms;
using SelveFen.UI.Forms;
using SelveFen.Documents;
using SelveFen.Geometries;
using SelveFen.Elements;
using System.Xml.Serialization;
namespace SelveFen.UI.Import
{
    public class ImportGeometryCurveLoop : ImportGeometryLoop
    {
        public RevitCurveLoop revitCurveLoop
        {
            get
            {
                return this.revitGeometry as RevitCurveLoop;
            }
        }
        public override CurveArray CreateCurveArray(bool toInchScale)
        {
            CurveArray curveArray = new CurveArray();
            // The order follows Curves. A child is skipped if it does not map to an
            // ImportGeometryCurve or if its CreateCurve returns null, and an empty Curves list
            // yields an empty array.
            foreach (RevitCurve revitGeometry in this.revitCurveLoop.Curves)
            {
                ImportGeometryCurve importGeometryCurve = ImportGeometry.CreateRevitGeometry(revitGeometry) as ImportGeometryCurve;
                if (importGeometryCurve != null)
                {
                    Curve curve = importGeometryCurve.CreateCurve(true);
                    if (curve != null)
                    {
                        curveArray.Append(curve);
                    }
                }
            }
            return curveArray;
        }
    }
}
