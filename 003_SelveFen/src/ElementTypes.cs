namespace SelveFen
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
        Wall                = 3,
        Column              = 4,
        Beam                = 5,
        Footing             = 6,
        Floor               = 7,
        Ceiling             = 8,
        Roof                = 9,
        Door                = 10,
        Window              = 11,

        MEPPartsInstance    = 16,
        MEPPipe             = 17,
        MEPFlexPipe         = 18,
        MEPDuct             = 19,
        MEPFlexDuct         = 20,
        MEPCableTray        = 21,
        MEPConduit          = 22,
        MEPWire             = 23,
    }
}
