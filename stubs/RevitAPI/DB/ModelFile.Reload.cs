// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
// Reloading a family: the instances already placed get the instance parameters the family now
// has, with the family's values; the parameters they had keep their values.
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal static partial class ModelFile
    {
        private static void AddInstanceParameters(Document target, FamilySymbol symbol)
        {
            foreach (var instance in target.AllElements().OfType<FamilyInstance>().Where(i => i.typeId == symbol.Id).ToList())
                foreach (var p in symbol.parameters.Where(q => q.instanceDefault && instance.LookupParameter(q.Definition.Name) == null).ToList())
                    instance.AddParameter(p.Definition.Name, BuiltInParameter.INVALID, p.StorageType, p.value, p.Definition.GetDataType(), p.Definition.ParameterGroup, false, p.guid);
        }
    }
}
