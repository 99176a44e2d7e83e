/*
 * Lists six directions, plus Unknown, as named enum values.
 */
namespace SelveFen.UI.RfaExport
{
    public enum RfaPartsDirection
    {
        /// <summary>
        /// Value zero, so it is the default when unset.
        /// </summary>
        Unknown,
        Front,
        Back,
        Left,
        Right,
        Lower,
        Upper
    }
}
