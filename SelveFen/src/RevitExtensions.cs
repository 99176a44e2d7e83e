using Autodesk.Revit.DB;

namespace SelveFen
{
    /// <summary>
    /// Revitのクラスの拡張メソッド
    /// </summary>
    public static class RevitExtensions
    {
        /// <summary>
        /// Intにキャストする
        /// </summary>
        /// <param name="elementId">element id</param>
        /// <returns>id(整数)</returns>
        public static int ToIntValue(this ElementId elementId)
        {
            return ElementIdUtils.ToIntValue(elementId);
        }

        /// <summary>
        /// 構造接続のカテゴリかどうか
        /// True for the structural connection and bolt categories (compared as raw integer ids,
        /// since not every Revit version names them). An element without a category is not one.
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>構造接続のカテゴリならtrue</returns>
        public static bool IsStructConnectionCategory(this Element element)
        {
            if (element == null || element.Category == null)
            {
                return false;
            }
            switch (ElementIdUtils.ToIntValue(element.Category.Id))
            {
                case -2009046: // OST_PFConnectionCarbonAndComposite
                case -2009045: // OST_PFConnectionPrecastConcrete
                case -2009047: // OST_PFConnectionSteelAndOtherFerrous
                case -2009044: // OST_PFConnectionReinforcedConcrete
                case -2009041: // OST_PFBoltOnCarbonAndComposite
                case -2009039: // OST_PFBoltOnSteelAndOtherFerrous
                case -2009038: // OST_PFBoltOnReinforcedConcrete
                    return true;
            }
            return false;
        }
    }
}
