using System;

using Autodesk.Revit.DB;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// MEPCurveインスタンスの作成クラス
	/// </summary>
	public abstract class ImportElementMEPRouteInstance : ImportElement
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportElementMEPRouteInstance()
		{
		}

		/// <summary>
		/// MEPCurve要素
		/// </summary>
		protected RevitMEPRouteInstance revitMEPRouteInstance => this.revitElement as RevitMEPRouteInstance;
		/// <summary>
		/// MEP配管タイプのID
		/// </summary>
		public int MEPTypeID => this.revitMEPRouteInstance.MEPTypeID;
		/// <summary>
		/// MEP配管システムID
		/// </summary>
		public int MEPSystemID => this.revitMEPRouteInstance.MEPSystemID;

		/// <summary>
		/// Revit配管タイプのタイプ名
		/// </summary>
		/// <returns>タイプ名</returns>
		public virtual Type GetRevitCurveTypeClass() => typeof(MEPCurveType);

		/// <summary>
		/// Revitシステムタイプのタイプ名
		/// </summary>
		/// <returns>タイプ名</returns>
		public virtual Type GetRevitSystemTypeClass() => typeof(MEPSystemType);
	}
}
