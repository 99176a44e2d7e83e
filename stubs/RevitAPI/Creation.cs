// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    /// <summary>Factory of plain objects.</summary>
    public partial class Application : APIObject
    {
        internal Application() { }
        public Options NewGeometryOptions() { return new Options(); }
        public CurveLoopsProfile NewCurveLoopsProfile(CurveArrArray curves) { return new CurveLoopsProfile(curves); }
        public CategorySet NewCategorySet() { return new CategorySet(); }
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) { return new InstanceBinding(categorySet); }
        public TypeBinding NewTypeBinding(CategorySet categorySet) { return new TypeBinding(categorySet); }
    }

    /// <summary>Creation calls shared by projects and families.</summary>
    public partial class ItemFactoryBase : APIObject
    {
        internal readonly DB.Document document;
        internal ItemFactoryBase(DB.Document document) { this.document = document; }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            var plane = sketchPlane.GetPlane();
            foreach (var p in geometryCurve.Tessellate())
                if (Math.Abs((p - plane.Origin).DotProduct(plane.Normal)) > 1e-6) throw new Exceptions.ArgumentException("The curve is not in the sketch plane.");
            ModelCurve mc = geometryCurve is Line ? new ModelLine() : geometryCurve is Arc ? (ModelCurve)new ModelArc() : new ModelCurve();
            mc.category = this.document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            mc.name = "Model Lines";
            mc.sketchPlaneId = sketchPlane.Id;
            mc.location = new LocationCurve(geometryCurve) { owner = mc };
            return this.document.AddNew(mc);
        }

        public ModelCurveArray NewModelCurveArray(CurveArray geometryCurveArray, SketchPlane sketchPlane)
        {
            var array = new ModelCurveArray();
            foreach (Curve c in geometryCurveArray) array.Append(this.NewModelCurve(c, sketchPlane));
            return array;
        }

        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
        {
            var rp = new ReferencePlane { bubbleEnd = bubbleEnd, freeEnd = freeEnd, cutVector = cutVec, name = "Reference Plane" };
            rp.ownerViewId = ElementId.InvalidElementId;
            return this.document.AddNew(rp);
        }


        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return this.Place(symbol, location, XYZ.BasisX, null, level, structuralType);
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            return this.Place(symbol, location, XYZ.BasisX, host, level, structuralType);
        }
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            var host = this.document.GetElement(reference);
            var frame = ConnectorElement.ReferenceFrame(this.document, reference);
            var instance = this.Place(symbol, location, referenceDirection, host is ReferencePlane ? null : host, null, StructuralType.NonStructural);
            // work-plane based: the instance's up is the plane normal
            instance.upOrientation = frame.BasisZ;
            instance.handOrientation = referenceDirection.Normalize();
            instance.facingOrientation = frame.BasisZ.CrossProduct(instance.handOrientation).Normalize();
            instance.BuildConnectors();
            return instance;
        }

        /// <summary>A new instance of the symbol at the point, hand along the direction.</summary>
        internal FamilyInstance Place(FamilySymbol symbol, XYZ location, XYZ handDirection, Element host, Level level, StructuralType structuralType)
        {
            if (symbol == null || symbol.Document != this.document) throw new Exceptions.ArgumentException("The symbol is not in this document.");
            if (!symbol.IsActive) throw new Exceptions.ArgumentException("The symbol is not active.");
            var instance = new FamilyInstance
            {
                typeId = symbol.Id,
                category = symbol.Category,
                name = symbol.Name,
                hostId = host?.Id ?? ElementId.InvalidElementId,
                levelId = level?.Id ?? host?.LevelId ?? ElementId.InvalidElementId,
                structuralType = structuralType,
            };
            var hand = new XYZ(handDirection.X, handDirection.Y, 0);
            instance.handOrientation = hand.IsZeroLength() ? XYZ.BasisX : hand.Normalize();
            instance.facingOrientation = XYZ.BasisZ.CrossProduct(instance.handOrientation).Normalize();
            instance.location = new LocationPoint(location, Math.Atan2(instance.handOrientation.Y, instance.handOrientation.X)) { owner = instance };
            this.document.AddNew(instance);
            instance.AddInstanceParameters(symbol);
            if (level != null)
            {
                instance.AddParameter(null, BuiltInParameter.FAMILY_LEVEL_PARAM, StorageType.ElementId, level.Id, null, BuiltInParameterGroup.PG_CONSTRAINTS);
                instance.AddParameter(null, BuiltInParameter.INSTANCE_ELEVATION_PARAM, StorageType.Double, location.Z - level.Elevation, SpecTypeId.Length, BuiltInParameterGroup.PG_CONSTRAINTS);
            }
            instance.PlaceSubComponents();
            instance.BuildConnectors();
            return instance;
        }
    }

    /// <summary>Creation calls of a project document.</summary>
    public partial class Document : ItemFactoryBase
    {
        internal Document(DB.Document document) : base(document) { }

        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) { return this.Fitting("Elbow", RoutingPreferenceRuleGroupType.Elbows, PartType.Elbow, connector1, connector2); }
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) { return this.Fitting("Tee", RoutingPreferenceRuleGroupType.Junctions, PartType.Tee, connector1, connector2, connector3); }
        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4) { return this.Fitting("Cross", RoutingPreferenceRuleGroupType.Crosses, PartType.Cross, connector1, connector2, connector3, connector4); }
        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2) { return this.Fitting("Transition", RoutingPreferenceRuleGroupType.Transitions, PartType.Transition, connector1, connector2); }
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) { return this.Fitting("Union", RoutingPreferenceRuleGroupType.Unions, PartType.Union, connector1, connector2); }
        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve)
        {
            var type = this.document.GetElement(curve.GetTypeId()) as MEPCurveType;
            var symbol = type?.Fitting("Tap") ?? this.SymbolFor(curve, RoutingPreferenceRuleGroupType.Junctions, "Tap");
            if (symbol == null) throw new Exceptions.InvalidOperationException("The run type has no tap fitting.");
            var fitting = this.Place(symbol, connector.Origin, connector.CoordinateSystem.BasisX, null, curve.ReferenceLevel, StructuralType.NonStructural);
            var fc = this.FittingConnector(fitting, 1, connector);
            fc.ConnectTo(connector);
            return fitting;
        }

        /// <summary>A fitting of the run type's symbol at the connectors' meeting point, connected to them.</summary>
        private FamilyInstance Fitting(string kind, RoutingPreferenceRuleGroupType group, PartType partType, params Connector[] connectors)
        {
            if (connectors.Any(c => c == null)) throw new Exceptions.ArgumentNullException("connector");
            if (connectors.Any(c => c.IsConnected && c.AllRefs.Cast<Connector>().Any(r => connectors.Contains(r)))) throw new Exceptions.InvalidOperationException("The connectors are already connected.");
            var curve = connectors.Select(c => c.Owner).OfType<MEPCurve>().FirstOrDefault();
            if (curve == null) throw new Exceptions.ArgumentException("None of the connectors belongs to a run.");
            var type = this.document.GetElement(curve.GetTypeId()) as MEPCurveType;
            var symbol = type?.Fitting(kind) ?? this.SymbolFor(curve, group, kind);
            if (symbol == null) throw new Exceptions.InvalidOperationException("The run type has no " + kind.ToLowerInvariant() + " fitting.");
            if (!symbol.IsActive) symbol.Activate();
            // the meeting point: where the first two connectors' lines come closest (their mean when parallel)
            var origin = Meeting(connectors[0], connectors[1]);
            var fitting = this.Place(symbol, origin, -connectors[0].CoordinateSystem.BasisZ, null, curve.ReferenceLevel, StructuralType.NonStructural);
            fitting.AddParameter(null, BuiltInParameter.FAMILY_CONTENT_PART_TYPE, StorageType.Integer, (int)partType, SpecTypeId.Int, BuiltInParameterGroup.PG_GENERAL, true);
            for (int i = 0; i < connectors.Length; i++)
            {
                var fc = this.FittingConnector(fitting, i + 1, connectors[i]);
                // the run ends where the fitting starts
                if (connectors[i].Owner is MEPCurve run && run.Location is LocationCurve lc && lc.Curve is Line)
                {
                    var a = lc.Curve.GetEndPoint(0); var b = lc.Curve.GetEndPoint(1);
                    if (connectors[i].Id == 0) a = fc.Origin; else b = fc.Origin;
                    if (a.DistanceTo(b) > 1e-6) lc.Curve = Line.CreateBound(a, b);
                }
                fc.ConnectTo(connectors[i]);
            }
            return fitting;
        }

        /// <summary>The fitting's connector facing the given run connector (the symbol's own, else one made there).</summary>
        private Connector FittingConnector(FamilyInstance fitting, int index, Connector target)
        {
            if (fitting.connectorManager == null) fitting.connectorManager = new ConnectorManager();
            var own = fitting.connectorManager.connectors.Where(c => !c.IsConnected).OrderBy(c => c.Origin.DistanceTo(target.Origin)).FirstOrDefault();
            if (own != null && own.Origin.DistanceTo(target.Origin) < 1e-3) return own;
            var c = fitting.connectorManager.Lookup(index) ?? fitting.connectorManager.Add(new Connector(fitting, index, target.Domain, ConnectorType.End));
            c.Place(target.Origin, -target.CoordinateSystem.BasisZ, target.CoordinateSystem.BasisX);
            c.shape = target.Shape; c.radius = target.radius; c.width = target.width; c.height = target.height;
            c.systemId = target.systemId;
            return c;
        }

        private static XYZ Meeting(Connector a, Connector b)
        {
            var p = a.Origin; var d1 = a.CoordinateSystem.BasisZ; var q = b.Origin; var d2 = b.CoordinateSystem.BasisZ;
            var w = p - q; double aa = d1.DotProduct(d1), bb = d1.DotProduct(d2), cc = d2.DotProduct(d2), dd = d1.DotProduct(w), ee = d2.DotProduct(w);
            double den = aa * cc - bb * bb;
            if (Math.Abs(den) < 1e-9) return (p + q) / 2;
            double s = (bb * ee - cc * dd) / den, t = (aa * ee - bb * dd) / den;
            return ((p + d1 * s) + (q + d2 * t)) / 2;
        }

        private FamilySymbol SymbolFor(MEPCurve curve, RoutingPreferenceRuleGroupType group, string kind)
        {
            var type = this.document.GetElement(curve.GetTypeId()) as MEPCurveType;
            var id = type?.RoutingPreferenceManager.FirstPart(group);
            return id == null ? null : this.document.GetElement(id) as FamilySymbol;
        }

        public ModelCurveArray NewRoomBoundaryLines(SketchPlane sketchPlane, CurveArray curves, View view)
        {
            var array = this.NewModelCurveArray(curves, sketchPlane);
            foreach (ModelCurve mc in array) { mc.category = this.document.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms); mc.name = "Room Separation"; mc.ownerViewId = ElementId.InvalidElementId; }
            return array;
        }

        /// <summary>A space at the point of the level: its boundary is the closed loop of room separation lines around it, if any.</summary>
        public DB.Mechanical.Space NewSpace(Level level, UV point)
        {
            var space = new DB.Mechanical.Space { levelId = level.Id, category = this.document.Settings.Categories.get_Item(BuiltInCategory.OST_MEPSpaces), name = "Space" };
            space.location = new LocationPoint(new XYZ(point.U, point.V, level.Elevation), 0) { owner = space };
            space.boundary = ModelFile.EnclosingLoop(this.document, level, new XYZ(point.U, point.V, level.Elevation));
            this.document.AddNew(space);
            space.AddParameter(null, BuiltInParameter.ROOM_NAME, StorageType.String, "Space", SpecTypeId.String.Text, BuiltInParameterGroup.PG_IDENTITY_DATA);
            space.AddParameter(null, BuiltInParameter.ROOM_NUMBER, StorageType.String, (this.document.AllElements().OfType<DB.Mechanical.Space>().Count()).ToString(), SpecTypeId.String.Text, BuiltInParameterGroup.PG_IDENTITY_DATA);
            space.AddParameter(null, BuiltInParameter.ROOM_UPPER_LEVEL, StorageType.ElementId, level.Id);
            space.AddParameter(null, BuiltInParameter.ROOM_UPPER_OFFSET, StorageType.Double, 10.0, SpecTypeId.Length, BuiltInParameterGroup.PG_CONSTRAINTS);
            space.AddParameter(null, BuiltInParameter.ROOM_LOWER_OFFSET, StorageType.Double, 0.0, SpecTypeId.Length, BuiltInParameterGroup.PG_CONSTRAINTS);
            return space;
        }
    }

    /// <summary>Creation calls of a family document.</summary>
    public partial class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(DB.Document document) : base(document) { }

        public Extrusion NewExtrusion(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, double end)
        {
            var plane = sketchPlane.GetPlane();
            var e = new Extrusion { isSolid = isSolid, normal = plane.Normal, endOffset = end, name = "Extrusion" };
            e.profile = profile.items.Select(ca => Loop(ca)).ToList();
            this.Form(e);
            e.Rebuild();
            return e;
        }

        public Blend NewBlend(bool isSolid, CurveArray topProfile, CurveArray baseProfile, SketchPlane sketchPlane)
        {
            var b = new Blend { isSolid = isSolid, name = "Blend" };
            var lower = Loop(baseProfile); var upper = Loop(topProfile);
            GeometryCreationUtilities.EqualCounts(ref lower, ref upper);
            b.shapes = new List<GeometryObject> { Solid.Loft(lower, upper, ElementId.InvalidElementId) };
            return this.Form(b);
        }

        public Revolution NewRevolution(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, Line axis, double startAngle, double endAngle)
        {
            var r = new Revolution { isSolid = isSolid, name = "Revolution" };
            var loops = profile.items.Select(ca => CurveLoop.Create(ca.items)).ToList();
            var frame = new Frame(axis.Origin, Plane.PerpendicularOf(axis.Direction), axis.Direction.CrossProduct(Plane.PerpendicularOf(axis.Direction)), axis.Direction);
            r.shapes = new List<GeometryObject> { GeometryCreationUtilities.CreateRevolvedGeometry(frame, loops, startAngle, endAngle) };
            return this.Form(r);
        }

        public Sweep NewSweep(bool isSolid, CurveArray path, SketchPlane pathPlane, SweepProfile profile, int profileLocationCurveIndex, ProfilePlaneLocation profilePlaneLocation)
        {
            var s = new Sweep { isSolid = isSolid, name = "Sweep" };
            var pathPoints = PathPoints(path.items);
            // Only the first loop of the profile is used, and it always stands at the start of the
            // path, since profileLocationCurveIndex and profilePlaneLocation are ignored; Revit
            // sets the profile plane on the chosen path curve at its start, middle or end and
            // sweeps every loop of the profile.
            var profileLoop = Loop(((CurveLoopsProfile)profile).Profile.get_Item(0));
            s.shapes = new List<GeometryObject> { GeometryCreationUtilities.Sweep(pathPoints, ProfileAtStart(profileLoop, pathPoints), ProfileAtStart(profileLoop, pathPoints), ElementId.InvalidElementId) };
            return this.Form(s);
        }

        public SweptBlend NewSweptBlend(bool isSolid, Curve path, SketchPlane pathPlane, SweepProfile bottomProfile, SweepProfile topProfile)
        {
            var s = new SweptBlend { isSolid = isSolid, name = "Swept Blend" };
            var pathPoints = PathPoints(new List<Curve> { path });
            var bottom = ProfileAtStart(Loop(((CurveLoopsProfile)bottomProfile).Profile.get_Item(0)), pathPoints);
            var top = ProfileAtStart(Loop(((CurveLoopsProfile)topProfile).Profile.get_Item(0)), pathPoints);
            s.shapes = new List<GeometryObject> { GeometryCreationUtilities.Sweep(pathPoints, bottom, top, ElementId.InvalidElementId) };
            return this.Form(s);
        }

        public ModelText NewModelText(string text, ModelTextType modelTextType, SketchPlane sketchPlane, XYZ position, HorizontalAlign horizontalAlign, double depth)
        {
            // horizontalAlign and sketchPlane are ignored here, so the text sits at the position
            // with no rotation; Revit aligns the text as asked and lays it in the sketch plane.
            var t = new ModelText { text = text, typeId = modelTextType?.Id ?? ElementId.InvalidElementId, name = text, Depth = depth };
            t.location = new LocationPoint(position, 0) { owner = t };
            return this.Form(t);
        }

        private T Form<T>(T form) where T : GenericForm
        {
            form.category = this.document.OwnerFamily?.FamilyCategory ?? this.document.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
            return this.document.AddNew(form);
        }

        private static List<XYZ> Loop(CurveArray curves)
        {
            var points = new List<XYZ>();
            foreach (Curve c in curves) { var t = c.Tessellate(); for (int i = 0; i < t.Count - 1; i++) points.Add(t[i]); }
            return points;
        }

        private static List<XYZ> PathPoints(IEnumerable<Curve> curves)
        {
            var points = new List<XYZ>();
            foreach (var c in curves) foreach (var p in c.Tessellate()) if (points.Count == 0 || !points[points.Count - 1].IsAlmostEqualTo(p, 1e-9)) points.Add(p);
            return points;
        }

        /// <summary>A profile drawn in XY is stood up at the path start, normal to the path.</summary>
        private static List<XYZ> ProfileAtStart(List<XYZ> profile, List<XYZ> path)
        {
            var n = PolygonMath.Normal(profile);
            var dir = (path[1] - path[0]).Normalize();
            if (Math.Abs(Math.Abs(n.DotProduct(dir)) - 1) < 1e-6 && profile.All(p => Math.Abs((p - path[0]).DotProduct(dir)) < 1e-6)) return profile;
            var rot = GeometryCreationUtilities.RotationBetween(n, dir);
            return profile.Select(p => path[0] + rot.OfVector(p)).ToList();
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Parameter
    {
        /// <summary>Type parameters that instances take over (instance parameters a symbol lists for its instances).</summary>
        internal bool instanceDefault;
    }
}
