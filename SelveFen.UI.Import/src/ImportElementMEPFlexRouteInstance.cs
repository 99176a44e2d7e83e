using Autodesk.Revit.DB;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// FLexMeshインスタンスの作成クラス
	/// </summary>
	public abstract class ImportElementMEPFlexRouteInstance : ImportElementMEPRouteInstance
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportElementMEPFlexRouteInstance()
		{
		}

		/// <summary>
		/// フレックスメッシュ要素
		/// </summary>
		protected RevitMEPFlexRouteInstance revitMEPFlexRouteInstance => this.revitMEPRouteInstance as RevitMEPFlexRouteInstance;
	}
}
