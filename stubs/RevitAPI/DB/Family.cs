// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A family loaded into a project (or the own family of a family document).</summary>
    public partial class Family : Element
    {
        internal bool isOwnerFamily;
        internal bool isInPlace;
        internal FamilyPlacementType placementType = FamilyPlacementType.OneLevelBased;
        /// <summary>The family document's model text, kept for EditFamily.</summary>
        internal string familyXml;
        internal Family() { }

        public ElementId FamilyCategoryId { get { return this.category?.Id ?? ElementId.InvalidElementId; } }
        public Category FamilyCategory
        {
            get { return this.category; }
            set { var old = this.category; this.document?.RecordUndo(() => this.category = old); this.category = value; }
        }
        public override Category Category { get { return this.isOwnerFamily ? this.category : null; } }
        public FamilyPlacementType FamilyPlacementType { get { return this.placementType; } }
        public bool IsEditable { get { return !this.isInPlace || this.familyXml != null; } }
        public bool IsInPlace { get { return this.isInPlace; } }
        public ISet<ElementId> GetFamilySymbolIds()
        {
            return new HashSet<ElementId>(this.document.AllElements().OfType<FamilySymbol>().Where(s => s.familyId == this.id).Select(s => s.Id));
        }
        /// <summary>Values a family-type parameter can take: the symbols of the family's own category.</summary>
        public ISet<ElementId> GetFamilyTypeParameterValues(ElementId parameterId)
        {
            return new HashSet<ElementId>(this.document.AllElements().OfType<FamilySymbol>().Where(s => s.Category != null && this.category != null && s.Category.Id == this.category.Id).Select(s => s.Id));
        }
        internal override bool DependsOn(ElementId other) { return false; }
    }

    /// <summary>A type of a family.</summary>
    public partial class FamilySymbol : InsertableObject
    {
        internal ElementId familyId = ElementId.InvalidElementId;
        internal bool isActive = true;
        /// <summary>Connectors the symbol's family defines (family coordinates).</summary>
        internal List<ConnectorDefinition> connectorDefinitions = new List<ConnectorDefinition>();
        internal FamilySymbol() { }

        public Family Family { get { return this.document?.GetElement(this.familyId) as Family; } }
        public override string FamilyName { get { return this.Family?.Name ?? this.familyName; } }
        public bool IsActive { get { return this.isActive; } }
        public void Activate() { var old = this.isActive; this.document?.RecordUndo(() => this.isActive = old); this.isActive = true; }
        internal override bool DependsOn(ElementId other) { return other == this.familyId; }
        public override ElementType Duplicate(string name)
        {
            if (this.document.AllElements().OfType<FamilySymbol>().Any(s => s.familyId == this.familyId && s.Name == name)) throw new Exceptions.ArgumentException("The name is already in use.");
            return base.Duplicate(name);
        }
    }

    /// <summary>A connector of a family as its symbol carries it.</summary>
    internal sealed class ConnectorDefinition
    {
        public XYZ Origin = XYZ.Zero;
        public XYZ Direction = XYZ.BasisZ;
        public XYZ XDirection = XYZ.BasisX;
        public Domain Domain = Domain.DomainHvac;
        public ConnectorProfileType Shape = ConnectorProfileType.Round;
        public double Radius, Width, Height;
        public FlowDirectionType Flow = FlowDirectionType.Bidirectional;
        public MEPSystemClassification Classification = MEPSystemClassification.UndefinedSystemClassification;
        public ConnectorDefinition Copy() { return (ConnectorDefinition)this.MemberwiseClone(); }
    }

    /// <summary>Placed elements with a transform.</summary>
    public partial class Instance : Element
    {
        internal Instance() { }
        /// <summary>
        /// The base class always returns the identity here, whereas Revit's Instance.GetTransform
        /// gives each instance's actual placement transform.
        /// </summary>
        public virtual Transform GetTransform() { return Transform.Identity; }
        /// <summary>
        /// Here this is always the same as GetTransform. Revit's total transform can also include
        /// further transformation, such as that of linked or imported geometry.
        /// </summary>
        public Transform GetTotalTransform() { return this.GetTransform(); }
    }

    /// <summary>A placed family symbol.</summary>
    public partial class FamilyInstance : Instance
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        internal ElementId superComponentId = ElementId.InvalidElementId;
        internal ElementId roomId = ElementId.InvalidElementId;
        internal XYZ handOrientation = XYZ.BasisX;
        internal XYZ facingOrientation = XYZ.BasisY;
        internal XYZ upOrientation = XYZ.BasisZ;
        internal bool mirrored, handFlipped, facingFlipped, isSlantedColumn;
        internal Structure.StructuralType structuralType = Structure.StructuralType.NonStructural;
        internal FamilyInstance() { }

        public FamilySymbol Symbol
        {
            get { return this.document?.GetElement(this.typeId) as FamilySymbol; }
        }
        public Element Host { get { return this.document?.GetElement(this.hostId); } }
        public Element SuperComponent { get { return this.document?.GetElement(this.superComponentId); } }
        public ICollection<ElementId> GetSubComponentIds()
        {
            return this.document.AllElements().OfType<FamilyInstance>().Where(f => f.superComponentId == this.id).Select(f => f.Id).ToList();
        }
        public MEPModel MEPModel { get { return new MEPModel(this); } }
        public bool Mirrored { get { return this.mirrored ^ this.handFlipped ^ this.facingFlipped; } }
        public bool HandFlipped { get { return this.handFlipped; } }
        public bool FacingFlipped { get { return this.facingFlipped; } }
        public bool IsSlantedColumn { get { return this.isSlantedColumn; } }

        internal void RotateBasis(Transform rotation)
        {
            var h = this.handOrientation; var f = this.facingOrientation; var u = this.upOrientation;
            this.document?.RecordUndo(() => { this.handOrientation = h; this.facingOrientation = f; this.upOrientation = u; });
            this.handOrientation = rotation.OfVector(h); this.facingOrientation = rotation.OfVector(f); this.upOrientation = rotation.OfVector(u);
            this.BuildConnectors();
        }

        /// <summary>Symbol coordinates to model coordinates (hand, facing and up as the basis).</summary>
        public override Transform GetTransform()
        {
            if (this.location is LocationCurve lc && lc.Curve.IsBound)
            {
                var o = lc.Curve.GetEndPoint(0);
                var x = (lc.Curve.GetEndPoint(1) - o).Normalize();
                var y = Math.Abs(x.Z) > 0.999 ? XYZ.BasisY : XYZ.BasisZ.CrossProduct(x).Normalize();
                return new Transform(o, x, y, x.CrossProduct(y).Normalize());
            }
            var origin = this.location is LocationPoint lp ? lp.Point : XYZ.Zero;
            return new Transform(origin, this.handOrientation, this.facingOrientation, this.upOrientation);
        }

        public GeometryElement GetOriginalGeometry(Options options)
        {
            var symbol = this.Symbol;
            var result = new GeometryElement();
            if (symbol == null) return result;
            foreach (var s in symbol.shapes) result.Add(s.CloneWithView(options));
            return result;
        }

        internal override GeometryElement BuildGeometry(Options options)
        {
            if (this.shapes.Count > 0) return base.BuildGeometry(options);
            var result = new GeometryElement();
            var symbol = this.Symbol;
            if (symbol == null || symbol.shapes.Count == 0) return result;
            var symbolGeometry = new GeometryElement();
            foreach (var s in symbol.shapes) symbolGeometry.Add(s.CloneWithView(options));
            result.Add(new GeometryInstance(symbolGeometry, this.GetTransform()));
            return result;
        }

        internal override bool DependsOn(ElementId other) { return other == this.typeId || other == this.hostId || other == this.superComponentId; }
        internal override void OnLocationChanged() { this.BuildConnectors(); }

        /// <summary>Places the symbol's connectors by the instance transform (keeps the connections of unchanged connectors).</summary>
        internal void BuildConnectors()
        {
            var symbol = this.Symbol;
            if (symbol == null || symbol.connectorDefinitions.Count == 0) return;
            if (this.connectorManager == null) this.connectorManager = new ConnectorManager();
            var t = this.GetTransform();
            for (int i = 0; i < symbol.connectorDefinitions.Count; i++)
            {
                var d = symbol.connectorDefinitions[i];
                var c = this.connectorManager.Lookup(i + 1) ?? this.connectorManager.Add(new Connector(this, i + 1, d.Domain, ConnectorType.End));
                c.Place(t.OfPoint(d.Origin), t.OfVector(d.Direction), t.OfVector(d.XDirection));
                c.shape = d.Shape; c.radius = d.Radius; c.width = d.Width; c.height = d.Height; c.flow_direction = d.Flow;
            }
        }
    }

    public partial class AnnotationSymbol : FamilyInstance { internal AnnotationSymbol() { } }

    /// <summary>Per-view visibility of family geometry.</summary>
    public partial class FamilyElementVisibility : APIObject
    {
        internal FamilyElementVisibility() { }
        /// <summary>
        /// In this stub the getters of the six visibility flags are internal, so callers outside
        /// this assembly can set them but not read them. Revit's FamilyElementVisibility properties
        /// can be both read and set publicly.
        /// </summary>
        public bool IsShownInCoarse { internal get; set; } = true;
        public bool IsShownInMedium { internal get; set; } = true;
        public bool IsShownInFine { internal get; set; } = true;
        public bool IsShownInFrontBack { internal get; set; } = true;
        public bool IsShownInLeftRight { internal get; set; } = true;
        public bool IsShownInPlanRCPCut { internal get; set; } = true;
        internal FamilyElementVisibility Copy() { return (FamilyElementVisibility)this.MemberwiseClone(); }
    }

    /// <summary>Elements that can be combined (family forms).</summary>
    public partial class CombinableElement : Element
    {
        internal CombinableElement() { }
    }

    public partial class GeomCombination : CombinableElement
    {
        internal readonly List<ElementId> members = new List<ElementId>();
        internal GeomCombination() { }
        internal override GeometryElement BuildGeometry(Options options)
        {
            var g = new GeometryElement();
            foreach (var id in this.members) foreach (var o in this.document.GetElement(id).get_Geometry(options)) g.Add(o);
            return g;
        }
    }

    /// <summary>A family form (extrusion, blend, revolution, sweep, swept blend).</summary>
    public partial class GenericForm : CombinableElement
    {
        internal bool isSolid = true;
        internal FamilyElementVisibility visibility = new FamilyElementVisibility();
        internal ElementId subcategoryId = ElementId.InvalidElementId;
        internal GenericForm() { }
        public FamilyElementVisibility GetVisibility() { return this.visibility.Copy(); }
        public void SetVisibility(FamilyElementVisibility visibility)
        {
            var old = this.visibility; this.document?.RecordUndo(() => this.visibility = old);
            this.visibility = visibility.Copy();
        }
        internal Category Subcategory
        {
            get { return this.document?.Settings.Categories.Find(this.subcategoryId); }
        }
    }

    public partial class Extrusion : GenericForm
    {
        internal double startOffset, endOffset;
        internal List<List<XYZ>> profile = new List<List<XYZ>>();
        internal XYZ normal = XYZ.BasisZ;
        internal Extrusion() { }
        /// <summary>
        /// Only setters exist here for StartOffset and EndOffset. Revit's Extrusion also lets
        /// callers read both offsets.
        /// </summary>
        public double StartOffset { set { var o = this.startOffset; this.document?.RecordUndo(() => { this.startOffset = o; this.Rebuild(); }); this.startOffset = value; this.Rebuild(); } }
        public double EndOffset { set { var o = this.endOffset; this.document?.RecordUndo(() => { this.endOffset = o; this.Rebuild(); }); this.endOffset = value; this.Rebuild(); } }
        /// <summary>The solid between the two offsets along the sketch plane normal.</summary>
        internal void Rebuild()
        {
            if (this.profile.Count == 0 || Math.Abs(this.endOffset - this.startOffset) < 1e-9) return;
            var n = this.normal.Normalize();
            var lo = Math.Min(this.startOffset, this.endOffset);
            var moved = this.profile.Select(l => l.Select(p => p + n * lo).ToList()).ToList();
            this.shapes = new List<GeometryObject> { Solid.Extrusion(moved, n * Math.Abs(this.endOffset - this.startOffset), ElementId.InvalidElementId) };
        }
    }
    public partial class Blend : GenericForm { internal Blend() { } }
    public partial class Revolution : GenericForm { internal Revolution() { } }
    public partial class Sweep : GenericForm { internal Sweep() { } }
    public partial class SweptBlend : GenericForm { internal SweptBlend() { } }

    /// <summary>A sweep profile given by curve loops.</summary>
    public partial class SweepProfile : APIObject { internal SweepProfile() { } }
    public partial class CurveLoopsProfile : SweepProfile
    {
        internal CurveLoopsProfile(CurveArrArray profile) { this.Profile = profile; }
        internal CurveArrArray Profile { get; }
    }

    /// <summary>Curve elements (model lines, symbolic lines).</summary>
    public partial class CurveElement : Element
    {
        internal ElementId sketchPlaneId = ElementId.InvalidElementId;
        internal CurveElement() { }
        internal Curve GeometryCurve
        {
            get { return (this.location as LocationCurve)?.Curve; }
        }
        internal override GeometryElement BuildGeometry(Options options)
        {
            var g = new GeometryElement();
            if (this.GeometryCurve != null) g.Add(this.GeometryCurve);
            return g;
        }
    }

    public partial class ModelCurve : CurveElement
    {
        internal FamilyElementVisibility visibility = new FamilyElementVisibility();
        internal ModelCurve() { }
        public FamilyElementVisibility GetVisibility() { return this.visibility.Copy(); }
        public void SetVisibility(FamilyElementVisibility visibility) { var old = this.visibility; this.document?.RecordUndo(() => this.visibility = old); this.visibility = visibility.Copy(); }
    }
    internal partial class ModelLine : ModelCurve { internal ModelLine() { } }
    internal partial class ModelArc : ModelCurve { internal ModelArc() { } }

    public partial class ModelText : GenericForm
    {
        internal string text = string.Empty;
        internal ModelText() { }
        internal double Depth { get; set; }
    }
    public partial class ModelTextType : ElementType { internal ModelTextType() { } }

    public partial class TextElement : Element
    {
        internal string text = string.Empty;
        internal TextElement() { }
    }

    internal partial class NestedFamilyTypeReference : Element
    {
        internal ElementId categoryId = ElementId.InvalidElementId;
        internal NestedFamilyTypeReference() { }
        public string FamilyName { get; internal set; } = string.Empty;
    }

    /// <summary>The parameters and types of a family document.</summary>
    public partial class FamilyManager : APIObject
    {
        private readonly Document document;
        internal readonly List<FamilyParameter> parameters = new List<FamilyParameter>();
        internal readonly List<FamilyType> types = new List<FamilyType>();
        internal FamilyType currentType;
        internal FamilyManager(Document document) { this.document = document; }

        public FamilyTypeSet Types { get { var s = new FamilyTypeSet(); foreach (var t in this.types) s.Insert(t); return s; } }
        /// <summary>
        /// CurrentType has only a setter here. Revit's FamilyManager.CurrentType can also be read,
        /// which gives the type currently in effect.
        /// </summary>
        public FamilyType CurrentType
        {
            set { var old = this.currentType; this.document.RecordUndo(() => this.currentType = old); this.currentType = value; }
        }
        public FamilyParameter get_Parameter(string name) { return this.parameters.FirstOrDefault(p => p.Definition.Name == name); }

        public FamilyParameter AddParameter(string parameterName, ForgeTypeId groupTypeId, ForgeTypeId specTypeId, bool isInstance)
        {
            if (this.parameters.Any(p => p.Definition.Name == parameterName)) throw new Exceptions.ArgumentException("A parameter named " + parameterName + " already exists.");
            var storage = Parameter.StorageFor(specTypeId);
            var parameter = new FamilyParameter(new InternalDefinition(parameterName, BuiltInParameter.INVALID, specTypeId, GroupTypeId.ToGroup(groupTypeId)), storage, isInstance);
            this.parameters.Add(parameter);
            this.document.RecordUndo(() => this.parameters.Remove(parameter));
            return parameter;
        }

        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            if (familyParameter == null) { foreach (var fp in this.parameters) fp.associated.Remove(elementParameter); return; }
            if (!familyParameter.associated.Contains(elementParameter)) familyParameter.associated.Add(elementParameter);
            this.document.RecordUndo(() => familyParameter.associated.Remove(elementParameter));
            if (this.currentType != null && this.currentType.values.TryGetValue(familyParameter, out var v)) elementParameter.SetValue(v);
        }

    }

    public partial class FamilyParameter : APIObject
    {
        internal readonly List<Parameter> associated = new List<Parameter>();
        internal Guid guid;
        internal string formula;
        internal FamilyParameter(Definition definition, StorageType storageType, bool isInstance) { this.Definition = definition; this.StorageType = storageType; this.IsInstance = isInstance; }
        /// <summary>
        /// Definition, StorageType and IsInstance are internal in this stub. In Revit they are
        /// public read-only properties of FamilyParameter.
        /// </summary>
        internal Definition Definition { get; }
        internal StorageType StorageType { get; }
        internal bool IsInstance { get; }
    }

    public partial class FamilyType : APIObject
    {
        internal readonly Dictionary<FamilyParameter, object> values = new Dictionary<FamilyParameter, object>();
        internal FamilyType(string name) { this.Name = name; }
        public string Name { get; internal set; }
    }

    public partial class FamilyTypeSet : APIObject, System.Collections.IEnumerable
    {
        private readonly List<FamilyType> items = new List<FamilyType>();
        internal FamilyTypeSet() { }
        internal bool Insert(FamilyType item) { this.items.Add(item); return true; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }
}
