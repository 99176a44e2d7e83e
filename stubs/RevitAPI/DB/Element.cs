// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>An element of a document: id, category, name, type, level, location, parameters and geometry.</summary>
    public partial class Element : IDisposable
    {
        internal ElementId id = ElementId.InvalidElementId;
        internal Document document;
        internal Category category;
        internal string name = string.Empty;
        internal ElementId typeId = ElementId.InvalidElementId;
        internal ElementId levelId = ElementId.InvalidElementId;
        internal ElementId ownerViewId = ElementId.InvalidElementId;
        internal ElementId createdPhaseId = ElementId.InvalidElementId;
        internal string uniqueId;
        internal Location location;
        internal readonly List<Parameter> parameters = new List<Parameter>();
        /// <summary>The geometry the model gives the element (model coordinates; for types, symbol coordinates).</summary>
        internal List<GeometryObject> shapes = new List<GeometryObject>();
        internal ConnectorManager connectorManager;
        internal readonly Dictionary<Guid, ExtensibleStorage.Entity> entities = new Dictionary<Guid, ExtensibleStorage.Entity>();

        internal Element() { }

        public ElementId Id { get { return this.id; } }
        public Document Document { get { return this.document; } }
        public virtual Category Category { get { return this.category; } }
        public virtual string Name
        {
            get { return this.name; }
            set { var old = this.name; this.document?.RecordUndo(() => this.name = old); this.name = value ?? string.Empty; }
        }
        /// <summary>
        /// In this stub the UniqueId is built from a new random GUID the first time it is read, so
        /// it differs for each object and session; in Revit it is stored with the element and stays
        /// the same when the model is reopened.
        /// </summary>
        public string UniqueId { get { return this.uniqueId ?? (this.uniqueId = Guid.NewGuid().ToString() + "-" + this.id.Value.ToString("x8")); } }
        public ElementId LevelId { get { return this.levelId; } }
        public ElementId OwnerViewId { get { return this.ownerViewId; } }
        public ElementId CreatedPhaseId { get { return this.createdPhaseId; } }
        public virtual Location Location { get { return this.location; } }

        public ElementId GetTypeId() { return this.typeId; }

        public ParameterSet Parameters { get { var set = new ParameterSet(); foreach (var p in this.parameters) set.Insert(p); return set; } }
        public IList<Parameter> GetOrderedParameters() { return this.parameters.ToList(); }
        public IList<Parameter> GetParameters(string name) { return this.parameters.Where(p => p.Definition.Name == name).ToList(); }
        public Parameter get_Parameter(BuiltInParameter parameterId) { return this.parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId && parameterId != BuiltInParameter.INVALID); }
        public Parameter get_Parameter(Guid guid) { return this.parameters.FirstOrDefault(p => p.guid == guid); }
        public Parameter get_Parameter(Definition definition) { return definition == null ? null : this.parameters.FirstOrDefault(p => p.Definition == definition || p.Definition.Name == definition.Name); }
        public Parameter LookupParameter(string name) { return this.parameters.FirstOrDefault(p => p.Definition.Name == name); }

        /// <summary>Adds (or finds) a parameter on this element; used by the model reader and the creation calls.</summary>
        internal Parameter AddParameter(string name, BuiltInParameter builtIn, StorageType storageType, object value, ForgeTypeId spec = null, BuiltInParameterGroup group = BuiltInParameterGroup.INVALID, bool readOnly = false, Guid guid = default(Guid))
        {
            var parameter = builtIn != BuiltInParameter.INVALID ? this.get_Parameter(builtIn) : this.LookupParameter(name);
            if (parameter == null)
            {
                var definition = new InternalDefinition(name ?? LabelUtils.GetLabelFor(builtIn), builtIn, spec ?? Parameter.SpecFor(storageType, builtIn), group);
                parameter = new Parameter(this, definition, storageType) { readOnly = readOnly, guid = guid };
                this.parameters.Add(parameter);
                if (builtIn == BuiltInParameter.INVALID) this.document?.ParameterIdFor(definition.Name);
                var doc = this.document;
                doc?.RecordUndo(() => this.parameters.Remove(parameter));
            }
            parameter.SetValue(value);
            return parameter;
        }

        internal double GetDouble(BuiltInParameter builtIn, double defaultValue = 0)
        {
            var p = this.get_Parameter(builtIn);
            return p != null && p.StorageType == StorageType.Double ? p.AsDouble() : defaultValue;
        }

        public GeometryElement get_Geometry(Options options)
        {
            var geometry = this.BuildGeometry(options ?? new Options());
            Stamp(geometry, this.id);
            return geometry;
        }

        /// <summary>Marks the faces handed out as this element's (their references name it).</summary>
        private static void Stamp(GeometryElement geometry, ElementId owner)
        {
            foreach (var o in geometry)
            {
                if (o is Solid s) foreach (var f in s.faces) f.ownerId = owner;
                else if (o is GeometryInstance gi) Stamp(gi.symbolGeometry, owner);
                else if (o is GeometryElement ge) Stamp(ge, owner);
            }
        }
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            var geometry = this.get_Geometry(new Options { View = view });
            var points = new List<XYZ>();
            geometry.CollectPoints(points, Transform.Identity);
            if (this.Location is LocationPoint lp && points.Count == 0) points.Add(lp.Point);
            if (this.Location is LocationCurve lc && points.Count == 0) { points.Add(lc.Curve.GetEndPoint(0)); points.Add(lc.Curve.GetEndPoint(1)); }
            if (points.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)),
            };
        }

        /// <summary>The element's geometry: what the model gives it, else what its location and sizes give.</summary>
        internal virtual GeometryElement BuildGeometry(Options options)
        {
            var result = new GeometryElement();
            foreach (var shape in this.shapes) result.Add(shape.CloneWithView(options));
            return result;
        }

        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            var ids = new List<ElementId>();
            // Asking for paint materials always gives an empty list in this stub; in Revit it
            // gives the materials painted onto the element's faces.
            if (returnPaintMaterials) return ids;
            var geometry = this.get_Geometry(new Options());
            foreach (var solid in geometry.AllSolids(Transform.Identity))
                foreach (Face face in solid.Faces)
                    if (face.MaterialElementId != ElementId.InvalidElementId && !ids.Contains(face.MaterialElementId)) ids.Add(face.MaterialElementId);
            return ids;
        }

        public double GetMaterialArea(ElementId materialId, bool usePaintMaterial)
        {
            // Asking for the painted area always gives zero in this stub; in Revit it gives the
            // area of the faces painted with that material.
            if (usePaintMaterial) return 0;
            double area = 0;
            foreach (var solid in this.get_Geometry(new Options()).AllSolids(Transform.Identity))
                foreach (Face face in solid.Faces)
                    if (face.MaterialElementId == materialId) area += face.Area;
            return area;
        }


        public ExternalFileReference GetExternalFileReference() { return (this as RevitLinkType)?.externalReference; }

        public Structure.AnalyticalModel GetAnalyticalModel()
        {
            if (this.category == null || !(this is FamilyInstance)) return null;
            var bic = (BuiltInCategory)this.category.Id.IntegerValue;
            if (bic != BuiltInCategory.OST_StructuralColumns && bic != BuiltInCategory.OST_StructuralFraming && bic != BuiltInCategory.OST_StructuralFoundation) return null;
            return new Structure.AnalyticalModel(this);
        }

        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema)
        {
            return schema != null && this.entities.TryGetValue(schema.GUID, out var entity) ? entity.Copy() : new ExtensibleStorage.Entity();
        }

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            var guid = entity.Schema.GUID;
            this.entities.TryGetValue(guid, out var old);
            this.document?.RecordUndo(() => { if (old == null) this.entities.Remove(guid); else this.entities[guid] = old; });
            this.entities[guid] = entity.Copy();
        }



        public virtual IList<ElementId> GetDependentElements(ElementFilter filter)
        {
            var ids = new List<ElementId> { this.id };
            if (this.document == null) return ids;
            foreach (var e in this.document.AllElements())
                if (e != this && e.DependsOn(this.id) && (filter == null || filter.PassesFilter(e))) ids.Add(e.id);
            return ids;
        }

        /// <summary>Whether this element cannot exist without the given one (host, type or owner).</summary>
        internal virtual bool DependsOn(ElementId other) { return !(this is ElementType) && this.typeId == other; }

        /// <summary>
        /// Dispose does nothing in this stub; in Revit it releases the native object behind the
        /// element.
        /// </summary>
        public void Dispose() { }

        public override string ToString() { return this.GetType().Name + " " + this.id + " " + this.name; }
    }

    public partial class ElementType : Element
    {
        internal string familyName = string.Empty;
        internal ElementType() { }
        public virtual string FamilyName { get { return this.familyName; } }
        public virtual ElementType Duplicate(string name)
        {
            // The stub copies the type without checking the new name; Revit throws an
            // ArgumentException when the name is already used by another type.
            var copy = (ElementType)this.document.CopyElement(this);
            copy.name = name;
            return copy;
        }
    }

    public partial class InsertableObject : ElementType { internal InsertableObject() { } }
    public partial class HostObjAttributes : ElementType
    {
        internal CompoundStructure compoundStructure;
        internal HostObjAttributes() { }
        public CompoundStructure GetCompoundStructure() { return this.compoundStructure; }
    }

    /// <summary>Parameters of an element.</summary>
    public partial class ParameterSet : APIObject, System.Collections.IEnumerable
    {
        private readonly List<Parameter> items = new List<Parameter>();
        internal ParameterSet() { }
        public int Size { get { return this.items.Count; } }
        internal bool Insert(Parameter item) { if (this.items.Contains(item)) return false; this.items.Add(item); return true; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }


    /// <summary>A parameter value of an element.</summary>
    public partial class Parameter : APIObject
    {
        private readonly Element element;
        private readonly Definition definition;
        private readonly StorageType storageType;
        internal object value;
        internal bool readOnly;
        internal Guid guid;

        internal Parameter(Element element, Definition definition, StorageType storageType)
        {
            this.element = element; this.definition = definition; this.storageType = storageType;
            this.value = storageType == StorageType.Double ? 0.0 : storageType == StorageType.Integer ? 0 : storageType == StorageType.String ? (object)null : storageType == StorageType.ElementId ? ElementId.InvalidElementId : null;
        }

        public Definition Definition { get { return this.definition; } }
        internal Element Element { get { return this.element; } }
        public StorageType StorageType { get { return this.storageType; } }
        public override bool IsReadOnly { get { return this.readOnly; } }
        public bool HasValue { get { return this.value != null; } }
        public ElementId Id
        {
            get
            {
                if (this.definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID) return new ElementId(d.BuiltInParameter);
                var doc = this.element?.Document;
                if (doc == null) return ElementId.InvalidElementId;
                if (this.guid != Guid.Empty) { var shared = SharedParameterElement.Lookup(doc, this.guid); if (shared != null) return shared.Id; }
                return doc.ParameterIdFor(this.definition.Name);
            }
        }

        public double AsDouble() { return this.value is double d ? d : this.value is int i ? i : 0.0; }
        public int AsInteger() { return this.value is int i ? i : 0; }
        public string AsString() { return this.storageType == StorageType.String ? this.value as string : null; }
        public ElementId AsElementId() { return this.value as ElementId ?? ElementId.InvalidElementId; }

        public string AsValueString()
        {
            // The stub formats values in fixed metric units with the invariant culture, for
            // example 1 foot of length as "304.8 mm". Revit formats them by the document's unit
            // settings instead.
            switch (this.storageType)
            {
                case StorageType.Double:
                    var spec = this.definition.GetDataType();
                    double v = this.AsDouble();
                    if (spec == SpecTypeId.Length) return Math.Round(v * 304.8, 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + " mm";
                    if (spec == SpecTypeId.Angle) return Math.Round(v * 180.0 / Math.PI, 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + "°";
                    if (spec == SpecTypeId.Area) return Math.Round(v * 0.09290304, 3).ToString(System.Globalization.CultureInfo.InvariantCulture) + " m²";
                    if (spec == SpecTypeId.Volume) return Math.Round(v * 0.028316846592, 3).ToString(System.Globalization.CultureInfo.InvariantCulture) + " m³";
                    return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    if (this.definition.GetDataType() == SpecTypeId.Boolean.YesNo) return this.AsInteger() != 0 ? "Yes" : "No";
                    return this.AsInteger().ToString();
                case StorageType.String:
                    return this.AsString();
                case StorageType.ElementId:
                    var id = this.AsElementId();
                    if (id == ElementId.InvalidElementId) return null;
                    var target = this.element?.Document?.GetElement(id);
                    return target != null ? target.Name : id.ToString();
            }
            return null;
        }

        public bool Set(double value) { return this.storageType == StorageType.Double && this.Assign(value); }
        public bool Set(int value) { return (this.storageType == StorageType.Integer || this.storageType == StorageType.Double) && this.Assign(this.storageType == StorageType.Double ? (object)(double)value : value); }
        public bool Set(string value) { return this.storageType == StorageType.String && this.Assign(value); }
        public bool Set(ElementId value) { return this.storageType == StorageType.ElementId && this.Assign(value); }

        private bool Assign(object value)
        {
            if (this.readOnly) throw new Exceptions.InvalidOperationException("The parameter is read-only.");
            var old = this.value;
            this.element?.Document?.RecordUndo(() => this.value = old);
            this.value = value;
            this.element?.OnParameterChanged(this);
            return true;
        }

        /// <summary>Sets the stored value without undo or read-only checks (model reader, creation calls).</summary>
        internal void SetValue(object value)
        {
            if (value == null) { this.value = this.storageType == StorageType.ElementId ? ElementId.InvalidElementId : null; return; }
            switch (this.storageType)
            {
                case StorageType.Double: this.value = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture); break;
                case StorageType.Integer: this.value = value is bool b ? (b ? 1 : 0) : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture); break;
                case StorageType.String: this.value = value.ToString(); break;
                case StorageType.ElementId: this.value = value as ElementId ?? new ElementId(Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                default: this.value = value; break;
            }
        }

        /// <summary>How a value of this spec is stored: text as strings, yes/no and integers as integers, the rest as doubles.</summary>
        internal static StorageType StorageFor(ForgeTypeId specTypeId)
        {
            return specTypeId == SpecTypeId.String.Text || specTypeId == SpecTypeId.String.Url ? StorageType.String : specTypeId == SpecTypeId.Boolean.YesNo || specTypeId == SpecTypeId.Int ? StorageType.Integer : StorageType.Double;
        }

        internal static ForgeTypeId SpecFor(StorageType storageType, BuiltInParameter builtIn)
        {
            switch (storageType)
            {
                case StorageType.Double: return SpecTypeId.Length;
                case StorageType.Integer: return SpecTypeId.Int;
                case StorageType.String: return SpecTypeId.String.Text;
                default: return new ForgeTypeId();
            }
        }
    }

    public partial class Element
    {
        /// <summary>Hook for elements whose state follows a parameter (sizes of MEP curves).</summary>
        internal virtual void OnParameterChanged(Parameter parameter) { }
    }

    public abstract partial class Definition : APIObject
    {
        internal Definition() { }
        internal string name;
        internal ForgeTypeId spec;
        internal BuiltInParameterGroup group;
        public string Name { get { return this.name; } }
        public BuiltInParameterGroup ParameterGroup { get { return this.group; } }
        public ForgeTypeId GetDataType() { return this.spec ?? new ForgeTypeId(); }
        public ForgeTypeId GetGroupTypeId() { return GroupTypeId.Of(this.group); }
    }

    public partial class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, BuiltInParameter builtIn, ForgeTypeId spec, BuiltInParameterGroup group)
        {
            this.name = name; this.BuiltInParameter = builtIn; this.spec = spec; this.group = group;
        }
        public BuiltInParameter BuiltInParameter { get; }
    }

    internal partial class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ForgeTypeId spec, Guid guid) { this.name = name; this.spec = spec; this.GUID = guid; }
        public Guid GUID { get; }
    }

    /// <summary>A category of elements.</summary>
    public partial class Category : APIObject
    {
        internal Category(ElementId id, string name, CategoryType type, Category parent)
        {
            this.Id = id; this.Name = name; this.CategoryType = type; this.Parent = parent;
        }

        public ElementId Id { get; }
        public string Name { get; }
        public Category Parent { get; }
        public CategoryType CategoryType { get; }
        /// <summary>
        /// Material is always null in this stub and cannot be set; in Revit it returns the
        /// category's assigned material and can be changed.
        /// </summary>
        public Material Material { get; }
        public bool HasMaterialQuantities { get { return this.CategoryType == CategoryType.Model; } }
        public bool AllowsBoundParameters { get { return this.CategoryType == CategoryType.Model; } }
        internal readonly CategoryNameMap subCategories = new CategoryNameMap();
        public CategoryNameMap SubCategories { get { return this.subCategories; } }

        /// <summary>Internal categories have no visibility of their own in a view.</summary>
        public bool get_AllowsVisibilityControl(View view) { return this.CategoryType != CategoryType.Internal; }
        public bool get_Visible(View view) { return view == null || !view.GetCategoryHidden(this.Id); }

        public static bool IsBuiltInCategory(ForgeTypeId categoryTypeId) { return categoryTypeId != null && categoryTypeId.TypeId.StartsWith("autodesk.revit.category.family:"); }
        public static Category GetCategory(Document document, BuiltInCategory categoryId) { return document.Settings.Categories.get_Item(categoryId); }
        public override string ToString() { return this.Name; }
    }

    /// <summary>Categories by name.</summary>
    public partial class CategoryNameMap : APIObject, System.Collections.IEnumerable
    {
        internal readonly List<Category> items = new List<Category>();
        internal CategoryNameMap() { }
        internal bool Contains(string name) { return this.items.Any(c => c.Name == name); }
        [System.Runtime.CompilerServices.IndexerName("Items")]
        internal Category this[string name] { get { return this.items.FirstOrDefault(c => c.Name == name); } }
        internal Category get_Item(string name) { return this[name]; }
        internal bool Insert(string name, Category category) { if (this.Contains(name)) return false; this.items.Add(category); return true; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }


    /// <summary>The categories of a document (top level; subcategories hang below).</summary>
    public partial class Categories : CategoryNameMap
    {
        internal Categories() { }
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public Category this[BuiltInCategory category] { get { return this.get_Item(category); } }
        public Category get_Item(BuiltInCategory category) { return this.Find(new ElementId(category)); }

        internal Category Find(ElementId id)
        {
            foreach (var c in this.items)
            {
                if (c.Id == id) return c;
                foreach (Category s in c.SubCategories) if (s.Id == id) return s;
            }
            return null;
        }

        internal Category NewSubcategory(Category parentCategory, string name)
        {
            var sub = new Category(new ElementId(this.nextSubId--), name, parentCategory.CategoryType, parentCategory);
            parentCategory.subCategories.Insert(name, sub);
            return sub;
        }
        internal long nextSubId = -3000000;
    }

    /// <summary>Document settings.</summary>
    public partial class Settings : APIObject
    {
        internal Settings() { }
        internal readonly Categories categories = new Categories();
        public Categories Categories { get { return this.categories; } }
    }
}
