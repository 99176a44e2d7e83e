/*
 * Sweeps a RevitSweep's profile loops along its path, either as a solid through
 * GeometryCreationUtilities or as a Sweep form in a family document. Both builders go through
 * GetGeometryParameters, which converts the profiles and the path curves. The form builder also
 * moves the profiles into a plane frame first and picks its sketch plane from the path.
 */
using System.Collections.Generic;
using System.Linq;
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
    public class ImportGeometrySweep : ImportGeometrySolid
    {
        public ImportGeometrySweep()
        {
        }
        public RevitSweep revitSweep
        {
            get
            {
                return this.revitGeometry as RevitSweep;
            }
        }
        /// <summary>
        /// Returns false, leaving both refs as passed, when Profiles or SweepPaths is empty.
        /// Otherwise it rebuilds both, skipping entries that do not map to a loop or curve import.
        /// </summary>
        private bool GetGeometryParameters(ref CurveArray revitSweepPath, ref CurveArrArray revitProfileLoops, bool isProfileToPlane)
        {
            if (this.revitSweep.Profiles.Count == 0)
            {
                return false;
            }
            if (this.revitSweep.SweepPaths.Count == 0)
            {
                return false;
            }
            Matrix matrix = Matrix.ToPlane(this.revitSweep.Normal, this.revitSweep.Vector);
            revitProfileLoops = new CurveArrArray();
            foreach (RevitLoop item in this.revitSweep.Profiles)
            {
                RevitLoop revitLoop = item;
                // With isProfileToPlane set, each profile is cloned, shifted by -BasePoint so that
                // BasePoint lands at the origin, and rotated by the matrix that Matrix.ToPlane
                // builds from Normal and Vector. For example, a point at BasePoint plus (0,0,5)
                // sits at (0,0,5) before the rotation.
                if (isProfileToPlane)
                {
                    revitLoop = (revitLoop.Clone() as RevitLoop);
                    revitLoop.Move(-this.revitSweep.BasePoint);
                    revitLoop.Rotate(matrix);
                }
                ImportGeometryLoop importGeometryLoop = ImportGeometry.CreateRevitGeometry(revitLoop) as ImportGeometryLoop;
                if (importGeometryLoop != null)
                {
                    revitProfileLoops.Append(importGeometryLoop.CreateCurveArray(true));
                }
            }
            revitSweepPath = new CurveArray();
            // Path curves are appended in SweepPaths order.
            foreach (RevitCurve revitGeometry in this.revitSweep.SweepPaths)
            {
                ImportGeometryCurve importGeometryCurve = ImportGeometry.CreateRevitGeometry(revitGeometry) as ImportGeometryCurve;
                if (importGeometryCurve != null)
                {
                    revitSweepPath.Append(importGeometryCurve.CreateCurve(true));
                }
            }
            return true;
        }
        public override GeometryObject CreateGeometryObject()
        {
            Solid result = null;
            CurveArray curveArray = null;
            CurveArrArray curveArrArray = null;
            // Profiles keep their model position here (false). The path curves are copied into one
            // CurveLoop, so they must join end to end.
            if (this.GetGeometryParameters(ref curveArray, ref curveArrArray, false))
            {
                CurveLoop curveLoop = new CurveLoop();
                foreach (Curve curve in curveArray)
                {
                    curveLoop.Append(curve);
                }
                List<CurveLoop> list = new List<CurveLoop>();
                foreach (CurveArray curveArray2 in curveArrArray)
                {
                    CurveLoop curveLoop2 = new CurveLoop();
                    foreach (Curve curve2 in curveArray2)
                    {
                        curveLoop2.Append(curve2);
                    }
                    list.Add(curveLoop2);
                }
                // The profiles attach to the path at curve index 0, parameter 0.0.
                result = GeometryCreationUtilities.CreateSweptGeometry(curveLoop, 0, 0.0, list);
            }
            return result;
        }
        public override Element CreateGeometryElement(Document document, bool isSolid)
        {
            Autodesk.Revit.DB.Sweep sweep = null;
            CurveArray curveArray = null;
            CurveArrArray curves = null;
            if (this.GetGeometryParameters(ref curveArray, ref curves, true))
            {
                // The sketch plane normal defaults to Normal, but the normal of any arc in the
                // path replaces it; with several arcs, the last one wins.
                DotCAD.Math.Point point = this.revitSweep.Normal;
                foreach (RevitCurve revitCurve in this.revitSweep.SweepPaths)
                {
                    RevitArc revitArc = revitCurve as RevitArc;
                    if (revitArc != null)
                    {
                        point = revitArc.Shape.Normal;
                    }
                }
                CurveLoopsProfile profile = document.Application.Create.NewCurveLoopsProfile(curves);
                Plane plane = GeometryUtils.CreatePlane(point, this.revitSweep.BasePoint, true);
                SketchPlane sketchPlane = SketchPlane.Create(document, plane);
                // The profile sits at the start of path curve 0 (index 0,
                // ProfilePlaneLocation.Start).
                sweep = document.FamilyCreate.NewSweep(isSolid, curveArray, sketchPlane, profile, 0, ProfilePlaneLocation.Start);
            }
            return sweep;
        }
    }
}
