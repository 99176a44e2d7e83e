// Stand-in for Autodesk Revit's API (cannot run here), for the import (009): a parameter bound to a
// category is on the elements made after the binding too.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class BindingMap
    {
        /// <summary>Gives the element the parameters bound to its category that it does not have yet.</summary>
        internal void ApplyTo(Element element)
        {
            if (element.Category == null) return;
            foreach (var entry in this.bindings)
            {
                bool instance = entry.Item2 is InstanceBinding;
                if ((element is ElementType) == instance || element.LookupParameter(entry.Item1.Name) != null) continue;
                if (!entry.Item2.Categories.Cast<Category>().Any(c => c.Id == element.Category.Id)) continue;
                var spec = entry.Item1.GetDataType();
                var storage = spec == SpecTypeId.String.Text || spec == SpecTypeId.String.Url ? StorageType.String : spec == SpecTypeId.Boolean.YesNo || spec == SpecTypeId.Int ? StorageType.Integer : StorageType.Double;
                element.AddParameter(entry.Item1.Name, BuiltInParameter.INVALID, storage, null, spec, GroupTypeId.ToGroup(entry.Item3), false, (entry.Item1 as ExternalDefinition)?.GUID ?? System.Guid.Empty);
            }
        }
    }
}
