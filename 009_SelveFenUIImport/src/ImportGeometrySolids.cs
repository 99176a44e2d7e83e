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
    /// <summary>
    /// Imports a group of solids together with voids that are cut from them.
    /// </summary>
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
        /// <summary>
        /// Voids are not included here, only the solid parts. A part whose conversion gives null
        /// still adds a null entry to the array.
        /// </summary>
        public GeometryObject[] CreateObjects()
        {
            List<GeometryObject> list = new List<GeometryObject>();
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
            List<Element> list = new List<Element>();
            List<Element> list2 = new List<Element>();
            foreach (RevitSolid revitGeometry in this.revitSolids.Solids)
            {
                ImportGeometrySolid importGeometrySolid = ImportGeometry.CreateRevitGeometry(revitGeometry) as ImportGeometrySolid;
                if (importGeometrySolid != null)
                {
                    list.AddRange(importGeometrySolid.CreateGeometryElements(document, isSolid));
                }
            }
            foreach (RevitSolid revitGeometry2 in this.revitSolids.Voids)
            {
                ImportGeometrySolid importGeometrySolid2 = ImportGeometry.CreateRevitGeometry(revitGeometry2) as ImportGeometrySolid;
                if (importGeometrySolid2 != null)
                {
                    // Voids are always created with isSolid false, whatever flag the caller
                    // passed.
                    list2.AddRange(importGeometrySolid2.CreateGeometryElements(document, false));
                }
            }
            // Each solid is combined with all the voids on its own. Combining needs at least two
            // elements, so a solid with no voids is left as it is.
            foreach (Element element in list)
            {
                CombinableElementArray combinableElementArray = new CombinableElementArray();
                CombinableElement combinableElement = element as CombinableElement;
                if (combinableElement == null)
                {
                    continue;
                }
                combinableElementArray.Append(combinableElement);
                foreach (Element element2 in list2)
                {
                    CombinableElement combinableElement2 = element2 as CombinableElement;
                    if (combinableElement2 != null)
                    {
                        combinableElementArray.Append(combinableElement2);
                    }
                }
                if (combinableElementArray.Size >= 2)
                {
                    document.CombineElements(combinableElementArray);
                }
            }
            // The solids are returned first and the voids after them.
            List<Element> list3 = new List<Element>();
            list3.AddRange(list);
            list3.AddRange(list2);
            return list3;
        }
    }
}
