// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
// A family instance has its type's instance parameters, with the type's values: when it is placed,
// and when the family is reloaded (the parameters it had keep their values).
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyInstance
    {
        internal void AddInstanceParameters(FamilySymbol symbol)
        {
            foreach (var p in symbol.parameters.Where(q => q.instanceDefault && this.LookupParameter(q.Definition.Name) == null).ToList())
                this.AddParameter(p.Definition.Name, (p.Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID, p.StorageType, p.value, p.Definition.GetDataType(), p.Definition.ParameterGroup, false, p.guid);
        }
    }

    internal static partial class ModelFile
    {
        private static void AddInstanceParameters(Document target, FamilySymbol symbol)
        {
            foreach (var instance in target.AllElements().OfType<FamilyInstance>().Where(i => i.typeId == symbol.Id).ToList())
                instance.AddInstanceParameters(symbol);
        }
    }
}
