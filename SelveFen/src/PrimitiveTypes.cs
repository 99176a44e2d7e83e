/*
 * Primitive shape kinds as bytes: curves and polyfaces take 1 to 3, closed profile shapes 4 to 7.
 */
namespace SelveFen
{
    public enum PrimitiveTypes : byte
    {
        None            = 0,
        Line            = 1,
        Arc             = 2,
        Polyface        = 3,

        Rectangle       = 4,
        Circle          = 5,
        ShapeOfHType    = 6,
        ShapeOfOType    = 7,
    }
}
