/*
 * Makes an extrusion from a RevitExtrusion's profile loops, either as a solid from
 * GeometryCreationUtilities or as an Extrusion form in a family document. GetGeometryParameters
 * converts every profile through the ImportGeometry factory into a CurveArrArray. Both builders
 * then read Normal and Length from the same RevitExtrusion.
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
    public class ImportGeometryExtrusion : ImportGeometrySolid
    {
        public ImportGeometryExtrusion()
        {
        }
        public RevitExtrusion revitExtrusion
        {
            get
            {
                return this.revitGeometry as RevitExtrusion;
            }
        }
        /// <summary>
        /// Returns false only when Profiles is empty. Profiles that do not map to an
        /// ImportGeometryLoop are skipped, so true can come back with fewer loops than profiles, or
        /// with none.
        /// </summary>
        private bool GetGeometryParameters(out CurveArrArray revitProfileLoops)
        {
            revitProfileLoops = new CurveArrArray();
            if (this.revitExtrusion.Profiles.Count == 0)
            {
                return false;
            }
            foreach (RevitLoop revitGeometry in this.revitExtrusion.Profiles)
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
                // Each CurveArray is copied, curve by curve and in order, into its own CurveLoop,
                // because CreateExtrusionGeometry takes CurveLoops rather than CurveArrays.
                foreach (CurveArray curveArray in curveArrArray)
                {
                    CurveLoop curveLoop = new CurveLoop();
                    foreach (Curve curve in curveArray)
                    {
                        curveLoop.Append(curve);
                    }
                    list.Add(curveLoop);
                }
                // The solid runs along Normal for Length times Constants.MmToFeet; Revit measures
                // lengths in feet internally.
                result = GeometryCreationUtilities.CreateExtrusionGeometry(list, GeometryUtils.CreateVectorXYZ(this.revitExtrusion.Normal), this.revitExtrusion.Length * Constants.MmToFeet);
            }
            return result;
        }
        public override Element CreateGeometryElement(Document document, bool isSolid)
        {
            Autodesk.Revit.DB.Extrusion extrusion = null;
            CurveArrArray curveArrArray;
            if (this.GetGeometryParameters(out curveArrArray))
            {
                // NewExtrusion lays the profile on a sketch plane through BasePoint whose normal
                // is Normal. It then extrudes the form from that plane by the scaled Length.
                Plane plane = GeometryUtils.CreatePlane(this.revitExtrusion.Normal, this.revitExtrusion.BasePoint, true);
                SketchPlane sketchPlane = SketchPlane.Create(document, plane);
                extrusion = document.FamilyCreate.NewExtrusion(isSolid, curveArrArray, sketchPlane, this.revitExtrusion.Length * Constants.MmToFeet);
            }
            return extrusion;
        }
    }
}
