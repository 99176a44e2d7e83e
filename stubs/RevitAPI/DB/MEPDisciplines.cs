// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType { UndefinedSystemType = 0, SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3, OtherAir = 12, Fitting = 17, Global = 18 }

    public partial class Duct : MEPCurve
    {
        /// <summary>
        /// Public here, whereas Revit's Duct has no public constructor and ducts come only from
        /// Create. The same holds for the other public element constructors in this file.
        /// </summary>
        public Duct() { }
        public DuctType DuctType { get { return this.document?.GetElement(this.typeId) as DuctType; } }
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            return CreateRun<Duct>(document, systemTypeId, ductTypeId, levelId, new List<XYZ> { startPoint, endPoint }, BuiltInCategory.OST_DuctCurves);
        }
    }

    public partial class FlexDuct : MEPCurve
    {
        internal List<XYZ> points = new List<XYZ>();
        public FlexDuct() { }
        public FlexDuctType FlexDuctType { get { return this.document?.GetElement(this.typeId) as FlexDuctType; } }
        public IList<XYZ> Points { get { return this.points.ToList(); } }
        internal override List<XYZ> Path() { return this.points.Count >= 2 ? this.points.ToList() : base.Path(); }
        public static FlexDuct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, IList<XYZ> points)
        {
            return CreateRun<FlexDuct>(document, systemTypeId, ductTypeId, levelId, points, BuiltInCategory.OST_FlexDuctCurves);
        }
        /// <summary>
        /// In this stub the start and end tangents are ignored, so this gives the same run as the
        /// shorter overload. Revit uses them as the flex duct's tangents at its two ends.
        /// </summary>
        public static FlexDuct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startTangent, XYZ endTangent, IList<XYZ> points)
        {
            return Create(document, systemTypeId, ductTypeId, levelId, points);
        }
    }

    public partial class DuctType : MEPCurveType { internal DuctType() { } }
    public partial class FlexDuctType : MEPCurveType { internal FlexDuctType() { } }
    public partial class MechanicalSystemType : MEPSystemType { internal MechanicalSystemType() { } }
    public partial class MechanicalSystem : MEPSystem
    {
        internal MechanicalSystem() { }
    }

    /// <summary>An MEP space.</summary>
    public partial class Space : SpatialElement
    {
        internal Space() { }
        /// <summary>
        /// In this stub BaseOffset and LimitOffset can only be set. In Revit both can also be read.
        /// </summary>
        public double BaseOffset { set { this.AddOrSet(BuiltInParameter.ROOM_LOWER_OFFSET, value); } }
        public double LimitOffset { set { this.AddOrSet(BuiltInParameter.ROOM_UPPER_OFFSET, value); } }
    }

    public partial class Zone : Element { internal Zone() { } }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType { UndefinedSystemType = 0, SupplyHydronic = 4, ReturnHydronic = 5, Sanitary = 6, Vent = 7, Storm = 8, DomesticHotWater = 9, DomesticColdWater = 10, Recirculation = 11, FireProtectWet = 13, FireProtectDry = 14, FireProtectPreaction = 15, FireProtectOther = 16, Fitting = 17, Global = 18, OtherPipe = 29 }

    public partial class Pipe : MEPCurve
    {
        public Pipe() { }
        public PipeType PipeType { get { return this.document?.GetElement(this.typeId) as PipeType; } }
        internal override Domain ConnectorDomain { get { return Domain.DomainPiping; } }
        internal override BuiltInParameter DiameterParameter { get { return BuiltInParameter.RBS_PIPE_DIAMETER_PARAM; } }
        internal override BuiltInParameter OuterDiameterParameter { get { return BuiltInParameter.RBS_PIPE_OUTER_DIAMETER; } }
        internal override ConnectorProfileType Shape { get { return ConnectorProfileType.Round; } }
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            return CreateRun<Pipe>(document, systemTypeId, pipeTypeId, levelId, new List<XYZ> { startPoint, endPoint }, BuiltInCategory.OST_PipeCurves);
        }
    }

    public partial class FlexPipe : MEPCurve
    {
        internal List<XYZ> points = new List<XYZ>();
        internal FlexPipe() { }
        public FlexPipeType FlexPipeType { get { return this.document?.GetElement(this.typeId) as FlexPipeType; } }
        public IList<XYZ> Points { get { return this.points.ToList(); } }
        internal override Domain ConnectorDomain { get { return Domain.DomainPiping; } }
        internal override BuiltInParameter DiameterParameter { get { return BuiltInParameter.RBS_PIPE_DIAMETER_PARAM; } }
        internal override BuiltInParameter OuterDiameterParameter { get { return BuiltInParameter.RBS_PIPE_OUTER_DIAMETER; } }
        internal override ConnectorProfileType Shape { get { return ConnectorProfileType.Round; } }
        internal override List<XYZ> Path() { return this.points.Count >= 2 ? this.points.ToList() : base.Path(); }
    }

    public partial class PipeType : MEPCurveType { internal PipeType() { } }
    public partial class FlexPipeType : MEPCurveType { internal FlexPipeType() { } }
    public partial class PipingSystemType : MEPSystemType { internal PipingSystemType() { } }
    public partial class PipingSystem : MEPSystem
    {
        internal PipingSystem() { }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalSystemType { UndefinedSystemType = 0, Data = 22, PowerCircuit = 19, PowerBalanced = 20, PowerUnBalanced = 21, Communication = 23, Security = 24, FireAlarm = 25, NurseCall = 26, Telephone = 27, Controls = 28 }
    public enum WiringType { Arc = 0, Chamfer = 1 }

    public partial class CableTrayConduitBase : MEPCurve
    {
        internal CableTrayConduitBase() { }
        internal override Domain ConnectorDomain { get { return Domain.DomainCableTrayConduit; } }
    }

    public partial class CableTray : CableTrayConduitBase
    {
        public CableTray() { }
        internal override BuiltInParameter WidthParameter { get { return BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM; } }
        internal override BuiltInParameter HeightParameter { get { return BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM; } }
        internal override ConnectorProfileType Shape { get { return ConnectorProfileType.Rectangular; } }
        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            return CreateRun<CableTray>(document, ElementId.InvalidElementId, cableTrayType, levelId, new List<XYZ> { startPoint, endPoint }, BuiltInCategory.OST_CableTray);
        }
    }

    public partial class Conduit : CableTrayConduitBase
    {
        public Conduit() { }
        internal override BuiltInParameter DiameterParameter { get { return BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM; } }
        internal override BuiltInParameter OuterDiameterParameter { get { return BuiltInParameter.RBS_CONDUIT_OUTSIDEDIAMETER_PARAM; } }
        internal override ConnectorProfileType Shape { get { return ConnectorProfileType.Round; } }
        public static Conduit Create(Document document, ElementId conduitType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            return CreateRun<Conduit>(document, ElementId.InvalidElementId, conduitType, levelId, new List<XYZ> { startPoint, endPoint }, BuiltInCategory.OST_Conduit);
        }
    }

    public partial class CableTrayType : MEPCurveType
    {
        internal bool withFitting = true;
        internal CableTrayType() { }
        public bool IsWithFitting { get { return this.withFitting; } }
    }

    public partial class ConduitType : MEPCurveType
    {
        internal bool withFitting = true;
        internal ConduitType() { }
        public bool IsWithFitting { get { return this.withFitting; } }
    }

    /// <summary>A wire through its vertices.</summary>
    public partial class Wire : MEPCurve
    {
        internal List<XYZ> vertices = new List<XYZ>();
        internal WiringType wiringType = WiringType.Arc;
        internal Wire() { }
        internal override Domain ConnectorDomain { get { return Domain.DomainElectrical; } }
        public int NumberOfVertices { get { return this.vertices.Count; } }
        public XYZ GetVertex(int index) { return this.vertices[index]; }
        public WiringType WiringType { get { return this.wiringType; } }
        internal override List<XYZ> Path() { return this.vertices.Count >= 2 ? this.vertices.ToList() : base.Path(); }
        internal override GeometryElement BuildGeometry(Options options)
        {
            var g = new GeometryElement();
            if (this.vertices.Count >= 2) g.Add(PolyLine.Create(this.vertices));
            return g;
        }
    }

    public partial class WireType : ElementType { internal WireType() { } }

    public partial class ElectricalSystem : MEPSystem
    {
        internal ElectricalSystem() { }
        public ElectricalSystemType SystemType { get { return (ElectricalSystemType)(int)((this.document?.GetElement(this.typeId) as MEPSystemType)?.SystemClassification ?? 0); } }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }

    /// <summary>The analytical view of a structural member: its local frame.</summary>
    public partial class AnalyticalModel : Element
    {
        private readonly Element member;
        internal AnalyticalModel(Element member) { this.member = member; this.document = member.Document; this.id = member.Id; }
        public ElementId GetElementId() { return this.member.Id; }
    }

    public partial class Rebar : Element
    {
        internal Rebar() { }
        public GeometryElement GetFullGeometryForView(View view) { return this.get_Geometry(new Options { View = view }); }
    }

    public partial class StructuralConnectionHandler : Element { internal StructuralConnectionHandler() { } }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>A room: a spatial element with a height above its level.</summary>
    public partial class Room : SpatialElement
    {
        internal Room() { }
        /// <summary>
        /// In this stub this can only be read, whereas Revit's Room.BaseOffset can also be set.
        /// </summary>
        public double BaseOffset { get { return this.GetDouble(BuiltInParameter.ROOM_LOWER_OFFSET); } }
        public double UnboundedHeight { get { return this.Height(); } }
    }

    public partial class Railing : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        internal Railing() { }
        public ElementId HostId { get { return this.hostId; } }
        internal override bool DependsOn(ElementId other) { return base.DependsOn(other) || other == this.hostId; }
    }

    internal partial class Stairs : Element { internal Stairs() { } }
}
