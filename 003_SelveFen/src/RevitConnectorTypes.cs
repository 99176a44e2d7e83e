namespace SelveFen
{
    /// <summary>
    /// Stored as one byte in the exchange file.
    /// </summary>
    public enum RevitConnectorTypes : byte
    {
        Pipe        = 0,
        RectDuct    = 1,
        CircleDuct  = 2,
        OvalDuct    = 3,
        Wire        = 4,
        CableTray   = 5,
        Conduit     = 6,
    }
}
