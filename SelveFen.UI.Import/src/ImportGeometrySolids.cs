/*
 * Builds a group of solids with voids cut from them. Each member of Solids and Voids becomes its
 * own import object through the ImportGeometry factory. CreateObjects collects loose geometry
 * objects from the solids. CreateGeometryElements creates elements for both lists, joins every
 * solid with all the voids, and returns the solids followed by the voids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;
using System.Drawing;
using DotCAD.Math;
using SelveFen.Forms;
using SelveFen;
using SelveFen.UI.Forms;
using SelveFen.Documents;
using SelveFen.Geometries;
using SelveFen.Elements;
namespace SelveFen.UI.Import
{
    public class ImportGeometrySolids : ImportGeometrySolid
    {
        public ImportGeometrySolids()
        {
        }
        public RevitSolids revitSolids
        {
            get
            {
                return this.revitGeometry as RevitSolids;
            }
        }
        public GeometryObject[] CreateObjects()
        {
            List<GeometryObject> list = new List<GeometryObject>();
            // Members that do not map to an ImportGeometrySolid are skipped, and the order follows
            // Solids.
            foreach (RevitSolid revitGeometry in this.revitSolids.Solids)
            {
                ImportGeometrySolid importGeometrySolid = ImportGeometry.CreateRevitGeometry(revitGeometry) as ImportGeometrySolid;
                if (importGeometrySolid != null)
                {
                    list.Add(importGeometrySolid.CreateGeometryObject());
                }
            }
            return list.ToArray();
        }
        public override List<Element> CreateGeometryElements(Document document, bool isSolid)
        {
            List<Element> solidElements = new List<Element>();
            List<Element> voidElements = new List<Element>();
            foreach (RevitSolid revitGeometry in this.revitSolids.Solids)
            {
                ImportGeometrySolid importGeometrySolid = ImportGeometry.CreateRevitGeometry(revitGeometry) as ImportGeometrySolid;
                if (importGeometrySolid != null)
                {
                    solidElements.AddRange(importGeometrySolid.CreateGeometryElements(document, isSolid));
                }
            }
            foreach (RevitSolid revitVoid in this.revitSolids.Voids)
            {
                ImportGeometrySolid importVoid = ImportGeometry.CreateRevitGeometry(revitVoid) as ImportGeometrySolid;
                if (importVoid != null)
                {
                    // Voids are created with isSolid false, whatever the caller passed, so they
                    // come out as void forms.
                    voidElements.AddRange(importVoid.CreateGeometryElements(document, false));
                }
            }
            // All voids must exist before this loop, because each solid is combined with the full
            // void list. For example, with 2 solids and 1 void, CombineElements runs twice, once
            // for each solid paired with that void.
            foreach (Element element in solidElements)
            {
                CombinableElementArray combinableElementArray = new CombinableElementArray();
                CombinableElement combinableElement = element as CombinableElement;
                if (combinableElement == null)
                {
                    continue;
                }
                combinableElementArray.Append(combinableElement);
                foreach (Element voidElement in voidElements)
                {
                    CombinableElement combinableVoid = voidElement as CombinableElement;
                    if (combinableVoid != null)
                    {
                        combinableElementArray.Append(combinableVoid);
                    }
                }
                // A size of two means the solid plus at least one combinable void; a solid with no
                // void is left uncombined.
                if (combinableElementArray.Size >= 2)
                {
                    document.CombineElements(combinableElementArray);
                }
            }
            List<Element> elements = new List<Element>();
            elements.AddRange(solidElements);
            elements.AddRange(voidElements);
            return elements;
        }
    }
}
