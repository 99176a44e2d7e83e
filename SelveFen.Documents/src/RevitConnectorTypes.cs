/*
 * Connector shapes and kinds stored in a byte; alias names share a value, so Pipe, Round and
 * RoundPipe are one kind.
 */
namespace SelveFen.Documents
{
    public enum RevitConnectorTypes : byte
    {
        Pipe        = 0,
        Round       = 0,
        RoundPipe   = 0,
        RectDuct    = 1,
        Rectangle   = 1,
        CircleDuct  = 2,
        RoundDuct   = 2,
        OvalDuct    = 3,
        Oval        = 3,
        Wire        = 4,
        Electricity = 4,
        CableTray   = 5,
        Conduit     = 6,
        RoundConduit = 6,
    }
}
