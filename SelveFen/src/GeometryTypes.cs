/*
 * Geometry kinds stored as a byte; only None and Meshes exist.
 */
namespace SelveFen
{
    public enum GeometryTypes : byte
    {
        None    = 0,
        Meshes  = 1,
    }
}
