/*
 * Base for imports that yield a closed profile. Subclasses build a CurveArray, and this class
 * turns it either into a list of loose geometry curves or into model curves in a family document.
 */
using System.Collections.Generic;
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
    public abstract class ImportGeometryLoop : ImportGeometry
    {
        public RevitLoop revitLoop
        {
            get
            {
                return this.revitGeometry as RevitLoop;
            }
        }
        /// <summary>
        /// Each curve of the array becomes its own GeometryObject in the list, in array order.
        /// </summary>
        public override List<GeometryObject> CreateGeometryObjects()
        {
            List<GeometryObject> list = new List<GeometryObject>();
            CurveArray curveArray = this.CreateCurveArray(true);
            foreach (Curve item in curveArray)
            {
                list.Add(item);
            }
            return list;
        }
        public abstract CurveArray CreateCurveArray(bool toInchScale);
        public override List<Element> CreateGeometryElements(Document document, bool isSolid)
        {
            // One sketch plane, built from the loop's Normal and CenterPoint, holds every curve.
            // NewModelCurveArray needs all of the curves to lie in that plane.
            Plane plane = GeometryUtils.CreatePlane(this.revitLoop.Normal, this.revitLoop.CenterPoint, true);
            SketchPlane sketchPlane = SketchPlane.Create(document, plane);
            ModelCurveArray modelCurveArray = document.FamilyCreate.NewModelCurveArray(this.CreateCurveArray(true), sketchPlane);
            List<Element> list = new List<Element>();
            foreach (Element item in modelCurveArray)
            {
                list.Add(item);
            }
            return list;
        }
    }
}
