// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A connector of an MEP element: where it is, its profile and what it connects to.</summary>
    public partial class Connector : IConnector
    {
        internal readonly Element owner;
        internal readonly int id;
        internal Domain domain;
        internal ConnectorType connectorType;
        internal XYZ origin = XYZ.Zero, direction = XYZ.BasisZ, xDirection = XYZ.BasisX;
        internal ConnectorProfileType shape = ConnectorProfileType.Round;
        internal double radius, width, height, flow, angle;
        internal FlowDirectionType flow_direction = FlowDirectionType.Bidirectional;
        internal readonly List<Connector> refs = new List<Connector>();
        internal ElementId systemId = ElementId.InvalidElementId;
        internal string description = string.Empty;

        internal Connector(Element owner, int id, Domain domain, ConnectorType type) { this.owner = owner; this.id = id; this.domain = domain; this.connectorType = type; }

        public int Id { get { return this.id; } }
        public Element Owner { get { return this.owner; } }
        public Domain Domain { get { return this.domain; } }
        public ConnectorType ConnectorType { get { return this.connectorType; } }
        public XYZ Origin { get { return this.origin; } }
        public Transform CoordinateSystem
        {
            get
            {
                var z = this.direction.Normalize();
                var x = Math.Abs(this.xDirection.DotProduct(z)) < 1e-6 ? this.xDirection.Normalize() : Plane.PerpendicularOf(z);
                return new Transform(this.origin, x, z.CrossProduct(x), z);
            }
        }
        public ConnectorProfileType Shape { get { return this.shape; } }
        public double Radius { get { if (this.shape != ConnectorProfileType.Round) throw new Exceptions.InvalidOperationException("The connector is not round."); return this.radius; } }
        public double Width { get { if (this.shape == ConnectorProfileType.Round) throw new Exceptions.InvalidOperationException("The connector is round."); return this.width; } }
        public double Height { get { if (this.shape == ConnectorProfileType.Round) throw new Exceptions.InvalidOperationException("The connector is round."); return this.height; } }
        public double Flow { get { return this.flow; } }
        public FlowDirectionType Direction { get { return this.flow_direction; } }
        public bool IsConnected { get { return this.refs.Any(r => r.connectorType != ConnectorType.Logical); } }
        public ConnectorSet AllRefs { get { var s = new ConnectorSet(); foreach (var r in this.refs) s.Insert(r); return s; } }
        public MEPSystem MEPSystem { get { return this.owner.Document?.GetElement(this.systemId) as MEPSystem ?? (this.owner as MEPCurve)?.MEPSystem; } }
        public Mechanical.DuctSystemType DuctSystemType { get { if (this.domain != Domain.DomainHvac) throw new Exceptions.InvalidOperationException("The connector is no duct connector."); return (Mechanical.DuctSystemType)this.Classification(); } }
        public Plumbing.PipeSystemType PipeSystemType { get { if (this.domain != Domain.DomainPiping) throw new Exceptions.InvalidOperationException("The connector is no pipe connector."); return (Plumbing.PipeSystemType)this.Classification(); } }
        public Electrical.ElectricalSystemType ElectricalSystemType { get { if (this.domain != Domain.DomainElectrical) throw new Exceptions.InvalidOperationException("The connector is no electrical connector."); return (Electrical.ElectricalSystemType)this.Classification(); } }
        internal int Classification()
        {
            var system = this.MEPSystem;
            var type = system?.Document?.GetElement(system.GetTypeId()) as MEPSystemType;
            return (int)(type?.SystemClassification ?? MEPSystemClassification.UndefinedSystemClassification);
        }

        public bool IsConnectedTo(Connector other) { return this.refs.Contains(other); }

        public void ConnectTo(Connector other)
        {
            if (other == null || other == this) throw new Exceptions.ArgumentException("The connector cannot connect to itself.");
            if (other.owner == this.owner) throw new Exceptions.ArgumentException("The connectors belong to one element.");
            if (this.refs.Contains(other)) throw new Exceptions.InvalidOperationException("The connectors are already connected.");
            this.refs.Add(other); other.refs.Add(this);
            this.owner.Document?.RecordUndo(() => { this.refs.Remove(other); other.refs.Remove(this); });
        }


        internal void Place(XYZ origin, XYZ direction, XYZ xDirection) { this.origin = origin; this.direction = direction.Normalize(); this.xDirection = xDirection.Normalize(); }
        public override string ToString() { return "Connector " + this.id + " of " + this.owner.Id + " at " + this.origin; }
    }

    internal interface IConnector { }

    public partial class ConnectorSet : APIObject, System.Collections.IEnumerable
    {
        private readonly List<Connector> items = new List<Connector>();
        internal ConnectorSet() { }
        internal bool Insert(Connector item) { if (this.items.Contains(item)) return false; this.items.Add(item); return true; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }


    /// <summary>The connectors of an element.</summary>
    public partial class ConnectorManager : APIObject
    {
        internal readonly List<Connector> connectors = new List<Connector>();
        internal ConnectorManager() { }
        public ConnectorSet Connectors { get { var s = new ConnectorSet(); foreach (var c in this.connectors) s.Insert(c); return s; } }
        internal Connector Lookup(int index) { return this.connectors.FirstOrDefault(c => c.id == index); }
        internal Connector Add(Connector c) { this.connectors.Add(c); return c; }
    }

    /// <summary>The MEP side of a family instance.</summary>
    public partial class MEPModel : APIObject
    {
        private readonly FamilyInstance owner;
        internal MEPModel(FamilyInstance owner) { this.owner = owner; }
        public ConnectorManager ConnectorManager { get { return this.owner.connectorManager; } }
    }


    public partial class Element
    {
        internal void DropConnections()
        {
            if (this.connectorManager == null) return;
            foreach (var c in this.connectorManager.connectors)
                foreach (var other in c.refs.ToList())
                {
                    c.refs.Remove(other); other.refs.Remove(c);
                    var a = c; var b = other;
                    this.document?.RecordUndo(() => { a.refs.Add(b); b.refs.Add(a); });
                }
        }
    }

    public partial class HostObject : Element
    {
        internal HostObject() { }
        /// <summary>Inserts (doors, windows, openings and other hosted instances) of this host.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            // The includeShadows, includeEmbeddedWalls and includeSharedEmbeddedInserts arguments
            // are ignored, unlike Revit, which filters the inserts by them.
            var ids = new List<ElementId>();
            foreach (var e in this.document.AllElements())
            {
                if (e is FamilyInstance fi && fi.hostId == this.id) ids.Add(e.Id);
                else if (e is Opening o && o.hostId == this.id && addRectOpenings) ids.Add(e.Id);
            }
            return ids;
        }
    }

    /// <summary>A duct, pipe, cable tray, conduit, flex or wire run along its location curve.</summary>
    public partial class MEPCurve : HostObject
    {
        internal ElementId systemId = ElementId.InvalidElementId;
        internal MEPCurve() { }

        public MEPSystem MEPSystem { get { return this.document?.GetElement(this.systemId) as MEPSystem; } }
        public ConnectorManager ConnectorManager { get { if (this.connectorManager == null) this.BuildConnectors(); return this.connectorManager; } }
        internal Level ReferenceLevel { get { return this.document?.GetElement(this.levelId) as Level; } }
        internal virtual Domain ConnectorDomain { get { return Domain.DomainHvac; } }
        internal virtual BuiltInParameter DiameterParameter { get { return BuiltInParameter.RBS_CURVE_DIAMETER_PARAM; } }
        internal virtual BuiltInParameter WidthParameter { get { return BuiltInParameter.RBS_CURVE_WIDTH_PARAM; } }
        internal virtual BuiltInParameter HeightParameter { get { return BuiltInParameter.RBS_CURVE_HEIGHT_PARAM; } }
        internal virtual BuiltInParameter OuterDiameterParameter { get { return this.DiameterParameter; } }
        internal virtual ConnectorProfileType Shape
        {
            get
            {
                var type = this.document?.GetElement(this.typeId) as MEPCurveType;
                if (type != null) return type.shape;
                return this.get_Parameter(this.DiameterParameter) != null ? ConnectorProfileType.Round : ConnectorProfileType.Rectangular;
            }
        }

        /// <summary>The path of the run (flex curves and wires have more points).</summary>
        internal virtual List<XYZ> Path()
        {
            var c = (this.location as LocationCurve)?.Curve;
            return c == null ? new List<XYZ>() : c.Tessellate().ToList();
        }

        /// <summary>End connectors at the run's two ends, pointing outwards (connections kept).</summary>
        internal void BuildConnectors()
        {
            var path = this.Path();
            if (path.Count < 2) return;
            if (this.connectorManager == null) this.connectorManager = new ConnectorManager();
            var dirStart = (path[0] - path[1]).Normalize();
            var dirEnd = (path[path.Count - 1] - path[path.Count - 2]).Normalize();
            var up = XYZ.BasisZ;
            for (int i = 0; i < 2; i++)
            {
                var c = this.connectorManager.Lookup(i) ?? this.connectorManager.Add(new Connector(this, i, this.ConnectorDomain, ConnectorType.End));
                var dir = i == 0 ? dirStart : dirEnd;
                var x = Math.Abs(dir.Z) > 0.999 ? XYZ.BasisX : up.CrossProduct(dir).Normalize();
                c.Place(i == 0 ? path[0] : path[path.Count - 1], dir, x);
                c.shape = this.Shape;
                c.radius = this.GetDouble(this.DiameterParameter) / 2;
                c.width = this.GetDouble(this.WidthParameter);
                c.height = this.GetDouble(this.HeightParameter);
                c.systemId = this.systemId;
            }
        }

        internal override void OnLocationChanged() { this.BuildConnectors(); }
        internal override void OnParameterChanged(Parameter parameter) { if (this.connectorManager != null) this.BuildConnectors(); }
        internal override void OnDeleting() { this.DropConnections(); }

        /// <summary>Geometry from the run and its size: a prism (16 sides when round) along each path segment.</summary>
        internal override GeometryElement BuildGeometry(Options options)
        {
            if (this.shapes.Count > 0) return base.BuildGeometry(options);
            var g = new GeometryElement();
            var path = this.Path();
            var shape = this.Shape;
            double w, h;
            if (shape == ConnectorProfileType.Round) { w = h = this.GetDouble(this.OuterDiameterParameter, this.GetDouble(this.DiameterParameter)); }
            else { w = this.GetDouble(this.WidthParameter); h = this.GetDouble(this.HeightParameter); }
            if (w <= 0 || h <= 0 || path.Count < 2) { if (path.Count >= 2) g.Add(PolyLine.Create(path)); return g; }
            for (int i = 0; i < path.Count - 1; i++)
            {
                var a = path[i]; var b = path[i + 1]; var dir = (b - a).Normalize();
                if (a.DistanceTo(b) < 1e-9) continue;
                var x = Math.Abs(dir.Z) > 0.999 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(dir).Normalize();
                var y = dir.CrossProduct(x).Normalize();
                var profile = new List<XYZ>();
                if (shape == ConnectorProfileType.Round)
                    for (int k = 0; k < 16; k++) { var t = 2 * Math.PI * k / 16; profile.Add(a + x * (w / 2 * Math.Cos(t)) + y * (w / 2 * Math.Sin(t))); }
                else
                {
                    profile.Add(a - x * (w / 2) - y * (h / 2)); profile.Add(a + x * (w / 2) - y * (h / 2));
                    profile.Add(a + x * (w / 2) + y * (h / 2)); profile.Add(a - x * (w / 2) + y * (h / 2));
                }
                g.Add(Solid.Extrusion(new List<List<XYZ>> { profile }, b - a, ElementId.InvalidElementId));
            }
            return g;
        }

        /// <summary>Creates a run between two points (Duct.Create, Pipe.Create ...).</summary>
        internal static T CreateRun<T>(Document document, ElementId systemTypeId, ElementId typeId, ElementId levelId, IList<XYZ> points, BuiltInCategory category) where T : MEPCurve, new()
        {
            if (document.GetElement(typeId) == null) throw new Exceptions.ArgumentException("The type id is not valid.");
            if (levelId != null && levelId != ElementId.InvalidElementId && !(document.GetElement(levelId) is Level)) throw new Exceptions.ArgumentException("The level id is not valid.");
            if (points.Count < 2 || points[0].DistanceTo(points[points.Count - 1]) < 1e-6 && points.Count == 2) throw new Exceptions.ArgumentException("The points are too close together.");
            var run = new T();
            run.category = document.Settings.Categories.get_Item(category);
            run.typeId = typeId;
            run.levelId = levelId ?? ElementId.InvalidElementId;
            run.name = document.GetElement(typeId).Name;
            run.location = new LocationCurve(Line.CreateBound(points[0], points[points.Count - 1])) { owner = run };
            if (run is Mechanical.FlexDuct fd) fd.points = points.ToList();
            if (run is Plumbing.FlexPipe fp) fp.points = points.ToList();
            document.AddNew(run);
            // sizes and system come from the type's defaults
            var type = document.GetElement(typeId) as MEPCurveType;
            foreach (var p in type?.defaultSizes ?? new List<Tuple<BuiltInParameter, double>>()) run.AddParameter(null, p.Item1, StorageType.Double, p.Item2, SpecTypeId.Length, BuiltInParameterGroup.PG_MECHANICAL);
            if (run.get_Parameter(run.DiameterParameter) == null && run.get_Parameter(run.WidthParameter) == null)
            {
                if ((type?.shape ?? ConnectorProfileType.Round) == ConnectorProfileType.Round) run.AddParameter(null, run.DiameterParameter, StorageType.Double, 0.5, SpecTypeId.Length, BuiltInParameterGroup.PG_MECHANICAL);
                else { run.AddParameter(null, run.WidthParameter, StorageType.Double, 1.0, SpecTypeId.Length, BuiltInParameterGroup.PG_MECHANICAL); run.AddParameter(null, run.HeightParameter, StorageType.Double, 0.5, SpecTypeId.Length, BuiltInParameterGroup.PG_MECHANICAL); }
            }
            if (systemTypeId != null && systemTypeId != ElementId.InvalidElementId)
            {
                run.AddParameter(null, category == BuiltInCategory.OST_DuctCurves || category == BuiltInCategory.OST_FlexDuctCurves ? BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM : BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, StorageType.ElementId, systemTypeId);
                run.systemId = MEPSystem.SystemFor(document, systemTypeId, run).Id;
            }
            if (run.levelId != ElementId.InvalidElementId) run.AddParameter(null, BuiltInParameter.RBS_START_LEVEL_PARAM, StorageType.ElementId, run.levelId);
            run.AddParameter(null, BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, run.Path().Zip(run.Path().Skip(1), (a, b) => a.DistanceTo(b)).Sum(), SpecTypeId.Length, BuiltInParameterGroup.PG_GEOMETRY, true);
            run.BuildConnectors();
            return run;
        }
    }

    /// <summary>A type of MEP run: profile shape, fittings and routing preferences.</summary>
    public partial class MEPCurveType : HostObjAttributes
    {
        internal ConnectorProfileType shape = ConnectorProfileType.Round;
        internal readonly Dictionary<string, ElementId> fittings = new Dictionary<string, ElementId>();
        internal List<Tuple<BuiltInParameter, double>> defaultSizes = new List<Tuple<BuiltInParameter, double>>();
        internal RoutingPreferenceManager routing;
        internal MEPCurveType() { }

        public RoutingPreferenceManager RoutingPreferenceManager { get { return this.routing ?? (this.routing = new RoutingPreferenceManager(this)); } }
        public FamilySymbol Elbow { get { return this.Fitting("Elbow"); } set { this.SetFitting("Elbow", value); } }
        public FamilySymbol Tee { get { return this.Fitting("Tee"); } set { this.SetFitting("Tee", value); } }
        public FamilySymbol Cross { get { return this.Fitting("Cross"); } set { this.SetFitting("Cross", value); } }
        public FamilySymbol Tap { get { return this.Fitting("Tap"); } set { this.SetFitting("Tap", value); } }
        public FamilySymbol Transition { get { return this.Fitting("Transition"); } set { this.SetFitting("Transition", value); } }
        public FamilySymbol Union { get { return this.Fitting("Union"); } set { this.SetFitting("Union", value); } }
        internal FamilySymbol Fitting(string kind) { return this.fittings.TryGetValue(kind, out var id) ? this.document?.GetElement(id) as FamilySymbol : null; }
        private void SetFitting(string kind, FamilySymbol symbol)
        {
            this.fittings.TryGetValue(kind, out var old);
            this.document?.RecordUndo(() => { if (old == null) this.fittings.Remove(kind); else this.fittings[kind] = old; });
            if (symbol == null) this.fittings.Remove(kind); else this.fittings[kind] = symbol.Id;
        }
    }

    /// <summary>Routing preference rules of an MEP run type.</summary>
    public partial class RoutingPreferenceManager : APIObject
    {
        private readonly MEPCurveType owner;
        internal readonly Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>> rules = new Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>>();
        internal RoutingPreferenceManager(MEPCurveType owner) { this.owner = owner; }
        internal List<RoutingPreferenceRule> Group(RoutingPreferenceRuleGroupType g) { if (!this.rules.TryGetValue(g, out var l)) this.rules[g] = l = new List<RoutingPreferenceRule>(); return l; }
        public int GetNumberOfRules(RoutingPreferenceRuleGroupType groupType) { return this.Group(groupType).Count; }
        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule, int index)
        {
            var list = this.Group(groupType);
            if (index < 0 || index > list.Count) index = list.Count;
            list.Insert(index, rule);
            this.owner.Document?.RecordUndo(() => list.Remove(rule));
        }
        public void RemoveRule(RoutingPreferenceRuleGroupType groupType, int index)
        {
            var list = this.Group(groupType);
            var rule = list[index];
            list.RemoveAt(index);
            this.owner.Document?.RecordUndo(() => list.Insert(index, rule));
        }
        /// <summary>The first rule's part for a group (what fitting creation uses).</summary>
        internal ElementId FirstPart(RoutingPreferenceRuleGroupType g) { return this.Group(g).FirstOrDefault()?.MEPPartId; }
    }

    public partial class RoutingPreferenceRule : APIObject
    {
        public RoutingPreferenceRule(ElementId MEPPartId, string description) { this.MEPPartId = MEPPartId; this.Description = description; }
        internal ElementId MEPPartId { get; set; }
        internal string Description { get; }
    }

    /// <summary>A type of MEP system (classification, e.g. supply air).</summary>
    public partial class MEPSystemType : ElementType
    {
        internal MEPSystemClassification classification;
        internal MEPSystemType() { }
        public MEPSystemClassification SystemClassification { get { return this.classification; } }
    }

    /// <summary>A system joining MEP elements.</summary>
    public partial class MEPSystem : Element
    {
        internal MEPSystem() { }
        public ElementSet Elements
        {
            get
            {
                var s = new ElementSet();
                foreach (var e in this.document.AllElements())
                    if (e != this && (e is MEPCurve c && c.systemId == this.id || e.connectorManager != null && e.connectorManager.connectors.Any(x => x.systemId == this.id))) s.Insert(e);
                return s;
            }
        }

        /// <summary>The system of that type that the run joins (made when there is none).</summary>
        internal static MEPSystem SystemFor(Document document, ElementId systemTypeId, Element member)
        {
            var existing = document.AllElements().OfType<MEPSystem>().FirstOrDefault(s => s.typeId == systemTypeId);
            if (existing != null) return existing;
            var type = document.GetElement(systemTypeId) as MEPSystemType;
            MEPSystem system = type is Mechanical.MechanicalSystemType ? new Mechanical.MechanicalSystem() : type is Plumbing.PipingSystemType ? (MEPSystem)new Plumbing.PipingSystem() : new MEPSystem();
            system.typeId = systemTypeId;
            system.category = document.Settings.Categories.get_Item(system is Mechanical.MechanicalSystem ? BuiltInCategory.OST_DuctSystem : BuiltInCategory.OST_PipingSystem);
            system.name = (type?.Name ?? "System") + " 1";
            return document.AddNew(system);
        }
    }

    public partial class ElementSet : APIObject, System.Collections.IEnumerable
    {
        private readonly List<Element> items = new List<Element>();
        internal bool Insert(Element item) { if (this.items.Contains(item)) return false; this.items.Add(item); return true; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }


    public partial class ElementArray : APIObject, System.Collections.IEnumerable
    {
        private readonly List<Element> items = new List<Element>();
        public ElementArray() { }
        public void Append(Element item) { this.items.Add(item); }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    public partial class CategorySet : APIObject, System.Collections.IEnumerable
    {
        private readonly List<Category> items = new List<Category>();
        public CategorySet() { }
        public bool Insert(Category item) { if (this.items.Contains(item)) return false; this.items.Add(item); return true; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    public partial class CombinableElementArray : APIObject, System.Collections.IEnumerable
    {
        private readonly List<CombinableElement> items = new List<CombinableElement>();
        public CombinableElementArray() { }
        public int Size { get { return this.items.Count; } }
        public void Append(CombinableElement item) { this.items.Add(item); }
        internal CombinableElement get_Item(int index) { return this.items[index]; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    public partial class ModelCurveArray : APIObject, System.Collections.IEnumerable
    {
        private readonly List<ModelCurve> items = new List<ModelCurve>();
        internal ModelCurveArray() { }
        internal void Append(ModelCurve item) { this.items.Add(item); }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    /// <summary>A connector placed in a family document.</summary>
    public partial class ConnectorElement : Element
    {
        internal ConnectorDefinition definition = new ConnectorDefinition();
        internal bool isPrimary;
        internal ConnectorElement() { }

        public Transform CoordinateSystem
        {
            get
            {
                var z = this.definition.Direction.Normalize(); var x = this.definition.XDirection.Normalize();
                return new Transform(this.definition.Origin, x, z.CrossProduct(x), z);
            }
        }
        public void AssignAsPrimary()
        {
            foreach (var c in this.document.AllElements().OfType<ConnectorElement>().Where(c => c.definition.Domain == this.definition.Domain)) c.isPrimary = false;
            this.isPrimary = true;
        }
        internal override void OnParameterChanged(Parameter parameter)
        {
            var bip = (parameter.Definition as InternalDefinition)?.BuiltInParameter;
            if (bip == BuiltInParameter.CONNECTOR_RADIUS) this.definition.Radius = parameter.AsDouble();
            if (bip == BuiltInParameter.CONNECTOR_DIAMETER) this.definition.Radius = parameter.AsDouble() / 2;
            if (bip == BuiltInParameter.CONNECTOR_WIDTH) this.definition.Width = parameter.AsDouble();
            if (bip == BuiltInParameter.CONNECTOR_HEIGHT) this.definition.Height = parameter.AsDouble();
        }

        public static ConnectorElement CreateDuctConnector(Document document, Mechanical.DuctSystemType ductSystemType, ConnectorProfileType profileShape, Reference planarFace)
        {
            return Create(document, Domain.DomainHvac, profileShape, planarFace, (MEPSystemClassification)ductSystemType);
        }
        public static ConnectorElement CreatePipeConnector(Document document, Plumbing.PipeSystemType pipeSystemType, Reference planarFace)
        {
            return Create(document, Domain.DomainPiping, ConnectorProfileType.Round, planarFace, (MEPSystemClassification)pipeSystemType);
        }
        public static ConnectorElement CreateCableTrayConnector(Document document, Reference planarFace)
        {
            return Create(document, Domain.DomainCableTrayConduit, ConnectorProfileType.Rectangular, planarFace, MEPSystemClassification.CableTrayConduit);
        }
        public static ConnectorElement CreateConduitConnector(Document document, Reference planarFace)
        {
            return Create(document, Domain.DomainCableTrayConduit, ConnectorProfileType.Round, planarFace, MEPSystemClassification.CableTrayConduit);
        }

        /// <summary>A connector at the centre of the referenced planar face (or sketch plane), facing out of it.</summary>
        private static ConnectorElement Create(Document document, Domain domain, ConnectorProfileType shape, Reference reference, MEPSystemClassification classification)
        {
            if (!document.IsFamilyDocument) throw new Exceptions.InvalidOperationException("Connectors are placed in family documents.");
            var c = new ConnectorElement();
            c.category = document.Settings.Categories.get_Item(BuiltInCategory.OST_ConnectorElem);
            c.name = "Connector";
            var frame = ReferenceFrame(document, reference);
            c.definition = new ConnectorDefinition { Origin = frame.Origin, Direction = frame.BasisZ, XDirection = frame.BasisX, Domain = domain, Shape = shape, Classification = classification };
            document.AddNew(c);
            c.AddParameter(null, BuiltInParameter.CONNECTOR_RADIUS, StorageType.Double, 0.0, SpecTypeId.Length, BuiltInParameterGroup.PG_GEOMETRY);
            c.AddParameter(null, BuiltInParameter.CONNECTOR_WIDTH, StorageType.Double, 0.0, SpecTypeId.Length, BuiltInParameterGroup.PG_GEOMETRY);
            c.AddParameter(null, BuiltInParameter.CONNECTOR_HEIGHT, StorageType.Double, 0.0, SpecTypeId.Length, BuiltInParameterGroup.PG_GEOMETRY);
            return c;
        }

        internal static Transform ReferenceFrame(Document document, Reference reference)
        {
            var element = document.GetElement(reference?.ElementId);
            if (element is SketchPlane sp) { var p = sp.GetPlane(); return new Transform(p.Origin, p.XVec, p.YVec, p.Normal); }
            if (element is ReferencePlane rp) { var p = rp.GetPlane(); return new Transform(p.Origin, p.XVec, p.YVec, p.Normal); }
            if (element != null && reference.stableRepresentation != null && reference.stableRepresentation.StartsWith("face:"))
            {
                int index = int.Parse(reference.stableRepresentation.Substring(5));
                foreach (var solid in element.get_Geometry(new Options()).AllSolids(Transform.Identity))
                    foreach (var f in solid.faces)
                        if (f.Id == index)
                        {
                            var pts = f.loops[0];
                            var centre = pts.Aggregate(XYZ.Zero, (s, q) => s + q) / pts.Count;
                            return new Transform(centre, f.XAxis, f.YAxis, f.NormalVector);
                        }
            }
            // A reference that is neither a sketch plane, a reference plane nor a known face
            // yields the identity frame here, unlike Revit, which rejects a reference that is not
            // a planar face.
            return Transform.Identity;
        }
    }
}
