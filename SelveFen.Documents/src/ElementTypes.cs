namespace SelveFen.Documents
{
    /// <summary>
    /// Stored as one byte; values 12 to 15 are unused, separating building elements from MEP
    /// elements.
    /// </summary>
    public enum ElementTypes : byte
    {
        None                = 0,

        General             = 1,
        PartsInstance       = 2,
        GeneralInstance     = 2,
        Wall                = 3,
        Column              = 4,
        Beam                = 5,
        Footing             = 6,
        Foundation          = 6,
        Floor               = 7,
        Ceiling             = 8,
        Roof                = 9,
        Door                = 10,
        Window              = 11,

        // Names sharing a value are the same kind. ToString, which names the element classes
        // (Revit*, ExportElement*, ImportElement*), gives the name its binary search over the
        // values lands on, so members stay in value order and each class name keeps its place.
        MEPParts            = 16,
        MEPPartsInstance    = 16,
        Pipe                = 17,
        PipeCurve           = 17,
        MEPPipe             = 17,
        PipeFlex            = 18,
        FlexPipe            = 18,
        MEPFlexPipe         = 18,
        DuctCurve           = 19,
        MEPDuct             = 19,
        DuctFlex            = 20,
        FlexDuct            = 20,
        MEPFlexDuct         = 20,
        MEPCableTray        = 21,
        CableTray           = 21,
        MEPConduit          = 22,
        Conduit             = 22,
        Wire                = 23,
        MEPWire             = 23,

        Room                = 24,
        Area                = 25,
        Space               = 26,
        Zone                = 27,
        Opninng             = 28,
        Sleeve              = 28,

        // Kinds of the family mapping only; no element class has them.
        Equipment           = 32,
        Fitting             = 33,
        MassingModel        = 34,
        Geometry            = 35,
        ExcludedFromPart    = 36,
    }
}
