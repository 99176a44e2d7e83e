// Stand-in for Autodesk Revit's API (cannot run here): a family's subcategories carried into the
// document it is loaded into, with the graphics styles its geometry names there.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal static partial class ModelFile
    {
        /// <summary>
        /// A form's fine geometry for the target document: when the form has a subcategory, its objects
        /// name the target's graphics style of that subcategory (subcategory and style made when missing).
        /// </summary>
        private static IEnumerable<GeometryObject> StyledGeometry(GenericForm form, Document target)
        {
            var geometry = form.get_Geometry(new Options { DetailLevel = ViewDetailLevel.Fine });
            var subcategory = form.Subcategory;
            var parent = subcategory?.Parent == null ? null : target.Settings.Categories.Find(subcategory.Parent.Id);
            if (parent == null) return geometry;
            var targetSubcategory = parent.SubCategories.get_Item(subcategory.Name) ?? target.Settings.Categories.NewSubcategory(parent, subcategory.Name);
            var style = target.AllElements().OfType<GraphicsStyle>().FirstOrDefault(s => s.styleCategoryId == targetSubcategory.Id)
                ?? target.AddNew(new GraphicsStyle { styleCategoryId = targetSubcategory.Id, name = subcategory.Name });
            var styled = new List<GeometryObject>();
            foreach (GeometryObject o in geometry)
            {
                var copy = o.Transformed(Transform.Identity);
                copy.graphicsStyleId = style.Id;
                styled.Add(copy);
            }
            return styled;
        }
    }
}
