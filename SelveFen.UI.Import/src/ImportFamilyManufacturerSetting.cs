using Autodesk.Revit.DB;


using DotCAD.Math;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// 作図者と製造者の設定
    /// </summary>
    public class ImportFamilyManufacturerSetting
    {
		/// <summary>
        /// 作図者
        /// </summary>
        public string Composer;

        /// <summary>
        /// 製造者
        /// </summary>
        public string Manufacturer;

        /// <summary>
        /// カテゴリー名
        /// </summary>
        public BuiltInCategory Category;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImportFamilyManufacturerSetting()
        {
			// Missing values default to "Unknown" and an INVALID category, so a lookup that misses
			// never returns null fields.
			this.Composer = "Unknown";
			this.Manufacturer = "Unknown";
            this.Category = BuiltInCategory.INVALID;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
		/// <param name="composer">作図者</param>
		/// <param name="manufacturer">製造者</param>
		/// <param name="category">カテゴリ</param>
		public ImportFamilyManufacturerSetting(string composer, string manufacturer, BuiltInCategory category)
        {
			// Empty or null strings are replaced with "Unknown", so a saved file never holds an
			// empty attribute for these values.
			if (!string.IsNullOrEmpty(composer)) this.Composer = composer;
			else this.Composer = "Unknown";
			
			if (!string.IsNullOrEmpty(manufacturer)) this.Manufacturer = manufacturer;
			else this.Manufacturer = "Unknown";

			this.Category = category;
        }
    }
}
