// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Lists only a subset of the members of Revit's BuiltInCategory enum, so a category that
    /// exists in Revit but is absent here does not compile against this stub.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Furniture = -2000080,
        OST_Columns = -2000100,
        OST_Stairs = -2000120,
        OST_StairsRailing = -2000126,
        OST_Ramps = -2000180,
        OST_GenericModel = -2000151,
        OST_Rooms = -2000160,
        OST_Grids = -2000220,
        OST_Levels = -2000240,
        OST_GenericAnnotation = -2000150,
        OST_Lines = -2000051,
        OST_Views = -2000279,
        OST_Materials = -2000700,
        OST_CurtainWallPanels = -2000170,
        OST_CurtainWallMullions = -2000171,
        OST_Cornices = -2000996,
        OST_SWallRectOpening = -2000999,
        OST_ShaftOpening = -2000997,
        OST_Areas = -2003200,
        OST_RvtLinks = -2001352,
        OST_StructuralFoundation = -2001300,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_StructConnections = -2009030,
        OST_Rebar = -2009000,
        OST_MechanicalEquipment = -2001140,
        OST_ElectricalEquipment = -2001040,
        OST_ElectricalFixtures = -2001060,
        OST_LightingFixtures = -2001120,
        OST_LightingDevices = -2008087,
        OST_PlumbingFixtures = -2001160,
        OST_SpecialityEquipment = -2001350,
        OST_CommunicationDevices = -2008081,
        OST_DataDevices = -2008083,
        OST_FireAlarmDevices = -2008085,
        OST_NurseCallDevices = -2008077,
        OST_SecurityDevices = -2008079,
        OST_TelephoneDevices = -2008075,
        OST_Sprinklers = -2008099,
        OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010,
        OST_DuctTerminal = -2008013,
        OST_DuctSystem = -2008015,
        OST_DuctAccessory = -2008016,
        OST_FlexDuctCurves = -2008020,
        OST_Wire = -2008039,
        OST_PipingSystem = -2008043,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_FlexPipeCurves = -2008050,
        OST_PipeAccessory = -2008055,
        OST_CableTrayFitting = -2008126,
        OST_ConduitFitting = -2008128,
        OST_CableTray = -2008130,
        OST_Conduit = -2008132,
        OST_ElectricalCircuit = -2008037,
        OST_MEPSpaces = -2003600,
        OST_HVAC_Zones = -2008107,
        OST_PFboltOnReinforcedCoconcrete = -2009101,
        OST_PFConnectionSteelAndOtherFerro = -2009102,
        OST_PFConnectionReinforcedConcrete = -2009103,
        OST_PFConnectionPrecastCpncrete = -2009104,
        OST_PFConnectionCarbonAndComposit = -2009105,
        OST_PFBoltOnSteelAndOtherFerrous = -2009106,
        OST_PFBoltOnCarbonAndComposite = -2009107,
        OST_ConnectorElem = -2000173,
        OST_SketchLines = -2000045,
        OST_CLines = -2000047,
        OST_IOSModelGroups = -2000095,
        OST_Parts = -2002000,
        OST_ProjectInformation = -2003101,
        OST_Site = -2001260,
        OST_Topography = -2001340,
        OST_Mass = -2003400
    }

    /// <summary>
    /// Like BuiltInCategory, this declares only a subset of Revit's built-in parameters, and a
    /// parameter missing here will not compile even though the real enum has it.
    /// </summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        CONNECTOR_HEIGHT = -1001000,
        CONNECTOR_RADIUS = -1001001,
        CONNECTOR_WIDTH = -1001002,
        CONNECTOR_DIAMETER = -1001003,
        FAMILY_BASE_LEVEL_OFFSET_PARAM = -1001004,
        FAMILY_BASE_LEVEL_PARAM = -1001005,
        FAMILY_CONTENT_PART_TYPE = -1001006,
        FAMILY_LEVEL_OFFSET_PARAM = -1001007,
        FAMILY_LEVEL_PARAM = -1001008,
        FAMILY_TOP_LEVEL_OFFSET_PARAM = -1001009,
        FAMILY_TOP_LEVEL_PARAM = -1001010,
        GEOM_VISIBILITY_PARAM = -1001011,
        GRAPHIC_DISPLAY_OPTIONS_IN_REVERSE = -1001012,
        GRID_END1_IS_SYMBOLIC = -1001013,
        GRID_END2_IS_SYMBOLIC = -1001014,
        INSTANCE_FOOT_JOIN_PARAM = -1001015,
        INSTANCE_HEAD_JOIN_PARAM = -1001016,
        INSTANCE_REFERENCE_LEVEL_PARAM = -1001017,
        IS_VISIBLE_PARAM = -1001018,
        RBS_CABLETRAY_HEIGHT_PARAM = -1001019,
        RBS_CABLETRAY_WIDTH_PARAM = -1001020,
        RBS_CONDUIT_DIAMETER_PARAM = -1001021,
        RBS_CONDUIT_OUTSIDEDIAMETER_PARAM = -1001022,
        RBS_CURVE_DIAMETER_PARAM = -1001023,
        RBS_CURVE_HEIGHT_PARAM = -1001024,
        RBS_CURVE_WIDTH_PARAM = -1001025,
        RBS_PIPE_OUTER_DIAMETER = -1001026,
        RBS_PIPE_DIAMETER_PARAM = -1001027,
        ROOM_NAME = -1001028,
        ROOM_NUMBER = -1001029,
        SLANTED_COLUMN_BASE_CUT_STYLE = -1001030,
        SLANTED_COLUMN_TOP_CUT_STYLE = -1001031,
        STRUCTURAL_ELEVATION_AT_BOTTOM = -1001032,
        STRUCTURAL_ELEVATION_AT_TOP = -1001033,
        STRUCTURAL_FOUNDATION_HIGHEST_LEVEL_PARAM = -1001034,
        STRUCTURAL_REFERENCE_LEVEL_PARAM = -1001035,
        TEXT_FONT = -1001036,
        TEXT_SIZE = -1001037,
        VIEW_UNDERLAY_ORIENTATION = -1001038,
        WALL_BASE_CONSTRAINT = -1001039,
        WALL_HEIGHT_TYPE = -1001040,
        WALL_BASE_OFFSET = -1001041,
        WALL_USER_HEIGHT_PARAM = -1001042,
        WALL_ATTR_WIDTH_PARAM = -1001043,
        FLOOR_ATTR_THICKNESS_PARAM = -1001044,
        LEVEL_PARAM = -1001045,
        Y_JUSTIFICATION = -1001046,
        Y_OFFSET_VALUE = -1001047,
        Z_JUSTIFICATION = -1001048,
        Z_OFFSET_VALUE = -1001049,
        ALL_MODEL_MARK = -1001050,
        ALL_MODEL_TYPE_NAME = -1001051,
        ALL_MODEL_FAMILY_NAME = -1001052,
        ELEM_FAMILY_PARAM = -1001053,
        ELEM_TYPE_PARAM = -1001054,
        ELEM_FAMILY_AND_TYPE_PARAM = -1001055,
        SYMBOL_NAME_PARAM = -1001056,
        ELEM_CATEGORY_PARAM = -1001057,
        RBS_START_LEVEL_PARAM = -1001058,
        RBS_OFFSET_PARAM = -1001059,
        RBS_SYSTEM_CLASSIFICATION_PARAM = -1001060,
        RBS_SYSTEM_NAME_PARAM = -1001061,
        RBS_PIPING_SYSTEM_TYPE_PARAM = -1001062,
        RBS_DUCT_SYSTEM_TYPE_PARAM = -1001063,
        CURVE_ELEM_LENGTH = -1001064,
        HOST_AREA_COMPUTED = -1001065,
        HOST_VOLUME_COMPUTED = -1001066,
        ROOM_AREA = -1001067,
        ROOM_VOLUME = -1001068,
        ROOM_LEVEL_ID = -1001069,
        ROOM_UPPER_LEVEL = -1001070,
        ROOM_UPPER_OFFSET = -1001071,
        ROOM_LOWER_OFFSET = -1001072,
        ROOM_HEIGHT = -1001073,
        SCHEDULE_LEVEL_PARAM = -1001074,
        INSTANCE_ELEVATION_PARAM = -1001075,
        INSTANCE_SILL_HEIGHT_PARAM = -1001076,
        INSTANCE_HEAD_HEIGHT_PARAM = -1001077,
        FAMILY_WIDTH_PARAM = -1001078,
        FAMILY_HEIGHT_PARAM = -1001079,
        DOOR_WIDTH = -1001080,
        DOOR_HEIGHT = -1001081,
        WINDOW_WIDTH = -1001082,
        WINDOW_HEIGHT = -1001083,
        STRUCTURAL_MATERIAL_PARAM = -1001084,
        MATERIAL_ID_PARAM = -1001085,
        DATUM_TEXT = -1001086
    }

    /// <summary>
    /// Only a subset of Revit's parameter groups is declared, so code naming any other group
    /// compiles against Revit but not against this stub.
    /// </summary>
    public enum BuiltInParameterGroup
    {
        INVALID = -1, PG_GEOMETRY = -5000101, PG_DATA = -5000102, PG_IFC = -5000103, PG_IDENTITY_DATA = -5000104, PG_VISIBILITY = -5000105, PG_ADSK_MODEL_PROPERTIES = -5000106, PG_CONSTRAINTS = -5000107, PG_MECHANICAL = -5000108, PG_TEXT = -5000109, PG_GENERAL = -5000110, PG_MATERIALS = -5000111, PG_PLUMBING = -5000112, PG_ELECTRICAL = -5000113, PG_MECHANICAL_AIRFLOW = -5000114, PG_CONSTRUCTION = -5000115, PG_GRAPHICS = -5000116, PG_PHASING = -5000117, PG_STRUCTURAL = -5000118, PG_ENERGY_ANALYSIS = -5000119, PG_ELECTRICAL_LIGHTING = -5000120, PG_FIRE_PROTECTION = -5000121, PG_AREA = -5000122, PG_TITLE = -5000123, PG_ANALYSIS_RESULTS = -5000124, PG_GREEN_BUILDING = -5000125, PG_ELECTRICAL_LOADS = -5000126, PG_STRUCTURAL_ANALYSIS = -5000127, PG_SEGMENTS_FITTINGS = -5000128, PG_MECHANICAL_LOADS = -5000129, PG_FLEXIBLE = -5000130, PG_DISPLAY = -5000131, PG_REBAR_ARRAY = -5000132, PG_ELECTRICAL_CIRCUITING = -5000133, PG_ELECTRICAL_ENGINEERING = -5000134
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 3, Reference = 4, Logical = 8, MasterSurface = 16, Family = 32, NodeReference = 64, BlankEnd = 128, EndSurface = 17, Aux = 256, AnyEnd = 129, AllModes = 16777215 }

    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }

    public enum Domain { DomainUndefined = 0, DomainHvac = 1, DomainElectrical = 2, DomainPiping = 3, DomainCableTrayConduit = 4, DomainStructuralAnalytical = 5 }

    public enum FlowDirectionType { Bidirectional = 0, In = 1, Out = 2 }

    public enum PartType { Undefined = 0, Normal = 1, DuctMounted = 2, JunctionBox = 3, AttachesTo = 4, BreaksInto = 5, Elbow = 6, Tee = 7, Transition = 8, Cross = 9, Cap = 10, TapPerpendicular = 11, TapAdjustable = 12, Offset = 13, Union = 14, SpudPerpendicular = 15, SpudAdjustable = 16, Damper = 17, InlineSensor = 18, SwitchBoard = 19, PanelBoard = 20, Transformer = 21, OtherPanel = 22, EquipmentSwitch = 23, Switch = 24, ValveNormal = 25, ValveBreaksInto = 26, PipeFlange = 27, PipeMechanicalCoupling = 28, Wye = 29, LateralTee = 30, LateralCross = 31, Pants = 32, MultiPort = 33, SpudOrthogonal = 34, EndCap = 35, ChannelCableTray = 36, LadderCableTray = 37, Sleeve = 38, Hanger = 39 }

    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }

    public enum ViewFamily { Invalid = 0, ThreeDimensional = 102, Walkthrough = 103, ImageView = 104, Schedule = 106, CostReport = 107, Legend = 110, FloorPlan = 109, CeilingPlan = 111, AreaPlan = 112, StructuralPlan = 113, Section = 114, Detail = 115, Elevation = 116, Drafting = 117, Sheet = 118 }

    /// <summary>
    /// Declared internal here, while Revit's ViewType is public, so code outside this assembly
    /// cannot name it when built against the stub.
    /// </summary>
    internal enum ViewType { Undefined = 0, FloorPlan = 1, CeilingPlan = 2, Elevation = 3, ThreeD = 4, Schedule = 5, DrawingSheet = 6, ProjectBrowser = 7, Report = 8, DraftingView = 10, Legend = 11, EngineeringPlan = 115, AreaPlan = 116, Section = 117, Detail = 118, CostReport = 119, LoadsReport = 120, PresureLossReport = 121, ColumnSchedule = 122, PanelSchedule = 123, Walkthrough = 124, Rendering = 125, SystemBrowser = 126, Internal = 214 }

    public enum FamilyPlacementType { OneLevelBased = 0, OneLevelBasedHosted = 1, TwoLevelsBased = 2, ViewBased = 3, WorkPlaneBased = 4, CurveBased = 5, CurveBasedDetail = 6, CurveDrivenStructural = 7, Adaptive = 8, Invalid = 9 }

    public enum CategoryType { Invalid = 0, Model = 1, Annotation = 2, Internal = 3, AnalyticalModel = 4 }

    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Pending = 4, Error = 5, Proceed = 6 }

    public enum FailureProcessingResult { Continue = 0, ProceedWithRollBack = 1, ProceedWithCommit = 2, WaitForUserInput = 3 }

    public enum FailureResolutionType { Invalid = 0, Default = 1, MoveElements = 2, DeleteElements = 3, DeleteAndMoveElements = 4, FixElements = 5, UnlockConstraints = 6, DetachElements = 7, QuitEditMode = 8, CreateElements = 9, SetValue = 10, SaveDocument = 11, ShowElements = 12, Others = 13 }

    /// <summary>
    /// Internal in this stub, unlike Revit's public FailureSeverity, so other assemblies cannot
    /// reference it here.
    /// </summary>
    internal enum FailureSeverity { None = 0, Warning = 1, Error = 2, DocumentCorruption = 3 }

    public enum PlanViewPlane { TopClipPlane = 0, CutPlane = 1, BottomClipPlane = 2, UnderlayBottom = 3, ViewDepthPlane = 4 }

    public enum LinkedFileStatus { Invalid = 0, Loaded = 1, Unloaded = 2, NotFound = 3, NotLoaded = 4, InClosedWorkset = 5, LocallyUnloaded = 6 }

    public enum SpatialElementType { Room = 0, Area = 1, Space = 2 }

    public enum SpatialElementBoundaryLocation { Finish = 0, Center = 1, CoreBoundary = 2, CoreCenter = 3 }

    public enum MEPSystemClassification { UndefinedSystemClassification = 0, SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3, SupplyHydronic = 4, ReturnHydronic = 5, SanitaryWaste = 6, Vent = 7, Storm = 8, DomesticHotWater = 9, DomesticColdWater = 10, Recirculation = 11, OtherAir = 12, FireProtectWet = 13, FireProtectDry = 14, FireProtectPreaction = 15, FireProtectOther = 16, Fitting = 17, Global = 18, PowerCircuit = 19, PowerBalanced = 20, PowerUnBalanced = 21, DataCircuit = 22, Communication = 23, Security = 24, FireAlarm = 25, NurseCall = 26, Telephone = 27, Controls = 28, OtherPipe = 29, CableTrayConduit = 30 }

    public enum DisplayStyle { Undefined = 0, Wireframe = 1, HLR = 2, Shading = 3, ShadingWithEdges = 4, Rendering = 5, Realistic = 6, FlatColors = 7, RealisticWithEdges = 8, Raytrace = 9 }

    public enum ACADVersion { Default = 0, R2000 = 1, R2004 = 2, R2007 = 3, R2010 = 4, R2013 = 5, R2018 = 6 }

    public enum DetachFromCentralOption { DoNotDetach = 0, DetachAndPreserveWorksets = 1, DetachAndDiscardWorksets = 2, ClearTransmittedSaveAsNewCentral = 3 }


    public enum UnitSystem { Imperial = 0, Metric = 1 }

    public enum TessellatedShapeBuilderTarget { AnyGeometry = 0, Solid = 1, Mesh = 2 }

    public enum TessellatedShapeBuilderFallback { Abort = 0, Mesh = 1, Salvage = 2 }

    public enum ProfilePlaneLocation { Start = 0, Middle = 1, End = 2 }

    public enum HorizontalAlign { Left = 1, Center = 2, Right = 4 }

    public enum RoutingPreferenceRuleGroupType { Undefined = -1, Segments = 0, Elbows = 1, Junctions = 2, Crosses = 3, Transitions = 4, Unions = 5, MechanicalJoints = 6, TransitionsRectangularToRound = 7, TransitionsRectangularToOval = 8, TransitionsOvalToRound = 9, Caps = 10 }



}
