using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// Spaceインスタンスの作成クラス
	/// </summary>
	public class ImportElementSpatial : ImportElement
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportElementSpatial()
		{
		}
	}
}
