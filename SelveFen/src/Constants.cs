namespace SelveFen
{
    /// <summary>
    /// 単位変換の定数
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// ミリからフィートへの倍率
        /// Feet per millimetre: a file length in millimetres times this value is a Revit length.
        /// </summary>
        public const double MmToFeet = 1.0 / DesignContents.UnitInMillimeter;
    }
}
