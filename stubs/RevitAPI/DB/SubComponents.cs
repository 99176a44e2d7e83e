// Stand-in for Autodesk Revit's API (cannot run here): shared nested families. Loaded with their parent,
// they become families of their own in the target, and placing the parent places them as its sub-components.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Family
    {
        /// <summary>Shared: nested in another family, its instances stay elements of their own (sub-components).</summary>
        internal bool isShared;
    }

    public partial class FamilyInstance
    {
        /// <summary>
        /// Places in a project, as this instance's sub-components, the instances of shared families that its
        /// family's model nests, where the model puts them (and theirs in turn).
        /// </summary>
        internal void PlaceSubComponents()
        {
            var family = this.Symbol?.Family;
            if (family?.familyXml == null || this.document.IsFamilyDocument) return;
            var familyDocument = ModelFile.FromXml(this.document.Application, XElement.Parse(family.familyXml));
            foreach (var nested in familyDocument.AllElements().OfType<FamilyInstance>())
            {
                var nestedSymbol = nested.Symbol;
                if (nestedSymbol?.Family == null || !nestedSymbol.Family.isShared) continue;
                var symbol = this.document.AllElements().OfType<FamilySymbol>().FirstOrDefault(s => s.FamilyName == nestedSymbol.FamilyName && s.Name == nestedSymbol.Name);
                if (symbol == null) continue;
                var t = this.GetTransform() * nested.GetTransform();
                var component = new FamilyInstance
                {
                    typeId = symbol.Id,
                    category = symbol.Category,
                    name = symbol.Name,
                    levelId = this.levelId,
                    superComponentId = this.id,
                    handOrientation = t.BasisX,
                    facingOrientation = t.BasisY,
                    upOrientation = t.BasisZ,
                };
                component.location = new LocationPoint(t.Origin, Math.Atan2(t.BasisX.Y, t.BasisX.X)) { owner = component };
                this.document.AddNew(component);
                component.PlaceSubComponents();
                component.BuildConnectors();
            }
            familyDocument.Close(false);
        }
    }

    internal static partial class ModelFile
    {
        /// <summary>
        /// A nested instance of a shared family: its family is loaded into the target as one of its own, and its
        /// geometry stays out of the parent's (false for other nested instances, whose geometry the parent takes).
        /// </summary>
        private static bool LoadsAsSubComponent(FamilyInstance nested, Document target, IFamilyLoadOptions options)
        {
            var family = nested.Symbol?.Family;
            if (family == null || !family.isShared) return false;
            var familyDocument = FamilyDocumentFromProject(nested.Document, family);
            LoadFamilyInto(familyDocument, target, options).isShared = true;
            familyDocument.Close(false);
            return true;
        }
    }
}
