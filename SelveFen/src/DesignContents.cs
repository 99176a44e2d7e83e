namespace SelveFen
{
    /// <summary>
    /// 設計データの単位に関する定数
    /// The SyrarioLink file holds lengths in millimetres, Revit holds them in feet.
    /// </summary>
    public static class DesignContents
    {
        /// <summary>
        /// 1フィートのミリ数（Revitの内部単位からミリへの倍率）
        /// Millimetres per foot: a Revit length times this value is the file's length.
        /// </summary>
        public const double UnitInMillimeter = 304.8;
    }
}
