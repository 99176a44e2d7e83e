/*
 * Revolves a RevitRevolution's profile loops about an axis, either as a solid through
 * GeometryCreationUtilities or as a Revolution form in a family document. GetGeometryParameters
 * converts every profile into a CurveArrArray for both builders. The axis comes from RotatePoint
 * and RotateAxis, and both builders sweep from StartAngle to StartAngle plus SweepAngle.
 */
using System.Collections.Generic;
using System.Linq;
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
    public class ImportGeometryRevolution : ImportGeometrySolid
    {
        public ImportGeometryRevolution()
        {
        }
        public RevitRevolution revitRevolution
        {
            get
            {
                return this.revitGeometry as RevitRevolution;
            }
        }
        /// <summary>
        /// Returns false only when Profiles is empty. Profiles that do not map to an
        /// ImportGeometryLoop are dropped, so the array can be shorter than Profiles.
        /// </summary>
        private bool GetGeometryParameters(out CurveArrArray revitProfileLoops)
        {
            revitProfileLoops = new CurveArrArray();
            if (this.revitRevolution.Profiles.Count == 0)
            {
                return false;
            }
            foreach (RevitLoop revitGeometry in this.revitRevolution.Profiles)
            {
                ImportGeometryLoop importGeometryLoop = ImportGeometry.CreateRevitGeometry(revitGeometry) as ImportGeometryLoop;
                if (importGeometryLoop != null)
                {
                    revitProfileLoops.Append(importGeometryLoop.CreateCurveArray(true));
                }
            }
            return true;
        }
        public override GeometryObject CreateGeometryObject()
        {
            Solid result = null;
            CurveArrArray curveArrArray;
            if (this.GetGeometryParameters(out curveArrArray))
            {
                List<CurveLoop> list = new List<CurveLoop>();
                foreach (CurveArray curveArray in curveArrArray)
                {
                    CurveLoop curveLoop = new CurveLoop();
                    foreach (Curve curve in curveArray)
                    {
                        curveLoop.Append(curve);
                    }
                    list.Add(curveLoop);
                }
                // The frame puts its origin at RotatePoint and uses Vector, the negated Normal and
                // RotateAxis as its X, Y and Z axes. CreateRevolvedGeometry revolves about the
                // frame's Z axis, so RotateAxis becomes the axis of revolution.
                Autodesk.Revit.DB.Frame frame = new Autodesk.Revit.DB.Frame(GeometryUtils.CreateXYZ(this.revitRevolution.RotatePoint, true), GeometryUtils.CreateVectorXYZ(this.revitRevolution.Vector), GeometryUtils.CreateVectorXYZ(-this.revitRevolution.Normal), GeometryUtils.CreateVectorXYZ(this.revitRevolution.RotateAxis));
                // Neither a material nor a graphics style is assigned to the solid.
                SolidOptions solidOptions = new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);
                // The end angle is the start angle plus the sweep. For example, StartAngle 30 and
                // SweepAngle 90 revolve from 30 to 120, and Angle.ToRadian converts both values.
                result = GeometryCreationUtilities.CreateRevolvedGeometry(frame, list, Angle.ToRadian(this.revitRevolution.StartAngle), Angle.ToRadian(this.revitRevolution.StartAngle + this.revitRevolution.SweepAngle), solidOptions);
            }
            return result;
        }
        public override Autodesk.Revit.DB.Element CreateGeometryElement(Document document, bool isSolid)
        {
            Autodesk.Revit.DB.Revolution revolution = null;
            CurveArrArray curveArrArray;
            if (this.GetGeometryParameters(out curveArrArray))
            {
                Plane plane = GeometryUtils.CreatePlane(this.revitRevolution.Normal, this.revitRevolution.BasePoint, true);
                SketchPlane sketchPlane = SketchPlane.Create(document, plane);
                // The axis line runs from RotatePoint to RotatePoint plus RotateAxis.
                // Line.CreateBound rejects two points closer than Revit's tolerance, so RotateAxis
                // must not be close to zero length.
                XYZ xyz = GeometryUtils.CreateXYZ(this.revitRevolution.RotatePoint, true);
                XYZ xyz2 = GeometryUtils.CreateVectorXYZ(this.revitRevolution.RotateAxis);
                revolution = document.FamilyCreate.NewRevolution(isSolid, curveArrArray, sketchPlane, Autodesk.Revit.DB.Line.CreateBound(xyz, xyz + xyz2), Angle.ToRadian(this.revitRevolution.StartAngle), Angle.ToRadian(this.revitRevolution.StartAngle + this.revitRevolution.SweepAngle));
            }
            return revolution;
        }
    }
}
