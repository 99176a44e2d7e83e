/*
 * Structure kinds stored as a byte, with None as zero.
 */
namespace SelveFen.Documents
{
    public enum StructureTypes : byte
    {
        None    = 0,
        Swept   = 1,
        Haunch  = 2,
    }
}
