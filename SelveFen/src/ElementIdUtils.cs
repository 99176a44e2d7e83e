using Autodesk.Revit.DB;


namespace SelveFen
{
    /// <summary>
    /// ElementIdのユーティリティクラス
    /// </summary>
    public abstract class ElementIdUtils
    {
        /// <summary>
        /// Intにキャストする
        /// </summary>
        /// <param name="elementId">element id</param>
        /// <returns>id(整数)</returns>
        public static int ToIntValue(ElementId elementId)
        {
            // ElementId.Value is a 64-bit long; this cast keeps only the low 32 bits without a
            // range check.
            return (int)elementId.Value;
        }
    }
}
