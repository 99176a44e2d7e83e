/*
 * Builds a blend between a lower and an upper profile taken from a RevitBlend. Both builders share
 * GetGeometryParameters, which turns each profile into a curve array through the ImportGeometry
 * factory. CreateGeometryObject copies those arrays into CurveLoops to make a free-standing blend
 * solid. CreateGeometryElement hands the arrays to the family document as a Blend form, and swaps
 * and reverses them first when the blend's normal points downward.
 */
using System.Linq;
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
    public class ImportGeometryBlend : ImportGeometrySolid
    {
        public ImportGeometryBlend()
        {
        }
        public RevitBlend revitBlend
        {
            get
            {
                return this.revitGeometry as RevitBlend;
            }
        }
        /// <summary>
        /// Returns false when either profile is missing or either resulting array is null. If a
        /// profile does not convert to a loop, its array keeps the value passed in.
        /// </summary>
        private bool GetGeometryParameters(ref CurveArray revitBaseProfile, ref CurveArray revitTopProfile)
        {
            if (this.revitBlend.ProfileOfLower == null || this.revitBlend.ProfileOfUpper == null)
            {
                return false;
            }
            ImportGeometryLoop importGeometryLoop = ImportGeometry.CreateRevitGeometry(this.revitBlend.ProfileOfLower) as ImportGeometryLoop;
            if (importGeometryLoop != null)
            {
                revitBaseProfile = importGeometryLoop.CreateCurveArray(true);
            }
            ImportGeometryLoop importGeometryLoop2 = ImportGeometry.CreateRevitGeometry(this.revitBlend.ProfileOfUpper) as ImportGeometryLoop;
            if (importGeometryLoop2 != null)
            {
                revitTopProfile = importGeometryLoop2.CreateCurveArray(true);
            }
            return revitBaseProfile != null && revitTopProfile != null;
        }
        public override GeometryObject CreateGeometryObject()
        {
            Solid result = null;
            CurveArray curveArray = null;
            CurveArray curveArray2 = null;
            // Both arrays start null, so when GetGeometryParameters fails they stay null and the
            // method returns null.
            if (this.GetGeometryParameters(ref curveArray, ref curveArray2))
            {
                CurveLoop curveLoop = new CurveLoop();
                // CurveLoop.Append expects each curve to start where the previous one ended, so
                // the array must already be in loop order.
                foreach (Curve curve in curveArray)
                {
                    curveLoop.Append(curve);
                }
                CurveLoop curveLoop2 = new CurveLoop();
                foreach (Curve curve2 in curveArray2)
                {
                    curveLoop2.Append(curve2);
                }
                // No vertex pairs are given, so Revit matches the vertices of the two loops
                // itself.
                result = GeometryCreationUtilities.CreateBlendGeometry(curveLoop, curveLoop2, null);
            }
            return result;
        }
        public override Element CreateGeometryElement(Document document, bool isSolid)
        {
            Blend blend = null;
            CurveArray curveArray = null;
            CurveArray curveArray2 = null;
            if (this.GetGeometryParameters(ref curveArray, ref curveArray2))
            {
                // With Z below zero the two profiles swap roles. The upper profile, walked
                // backwards with every curve reversed, becomes the base, and the lower profile,
                // treated the same way, becomes the top. Upper curves a then b come out as b
                // reversed, then a reversed: the loop stays closed but runs the other way.
                if (this.revitBlend.Normal.Z < 0.0)
                {
                    CurveArray curveArray3 = new CurveArray();
                    CurveArrayIterator curveArrayIterator = curveArray2.ReverseIterator();
                    while (curveArrayIterator.MoveNext())
                    {
                        curveArray3.Append((curveArrayIterator.Current as Curve).CreateReversed());
                    }
                    CurveArray curveArray4 = new CurveArray();
                    CurveArrayIterator curveArrayIterator2 = curveArray.ReverseIterator();
                    while (curveArrayIterator2.MoveNext())
                    {
                        curveArray4.Append((curveArrayIterator2.Current as Curve).CreateReversed());
                    }
                    curveArray = curveArray3;
                    curveArray2 = curveArray4;
                }
                // NewBlend takes the top profile before the base, so curveArray2 (the upper
                // profile, or the reversed lower one) is the top. No sketch plane is passed.
                blend = document.FamilyCreate.NewBlend(isSolid, curveArray2, curveArray, default(SketchPlane));
            }
            return blend;
        }
    }
}
