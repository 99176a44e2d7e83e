/*
 * Creates a Revit flexible duct through the imported route's point list with mapped flex duct and
 * mechanical system types, in one transaction, and sets its diameter from the start connector.
 * Returns null when either mapping is missing, fewer than two points exist or the commit fails. An
 * exception rolls the transaction back and propagates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// FlexDuctインスタンスの作成クラス
	/// </summary>
	public class ImportElementMEPFlexDuct : ImportElementMEPFlexRouteInstance
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportElementMEPFlexDuct()
		{
		}

		/// <summary>
		/// Revit要素を作成する
		/// </summary>
		/// <param name="contents">読み込み対象のコンテンツ</param>
		/// <param name="document">追加先のドキュメント</param>
		/// <returns>Revit要素</returns>
		public override Autodesk.Revit.DB.Element? CreateRevitElement(ImportDocumentContents contents, Document document)
		{
			// ダクトタイプ
			var type = contents.FindMappingMEPCurveType(document, this) as FlexDuctType;
			if (type == null) return null;

			// ダクトシステム
			var system = contents.FindMappingMEPSystemType(document, this) as MechanicalSystemType;
			// Both the flex duct type and the mechanical system type must map, or null is returned
			// before any transaction.
			if (system == null) return null;
			
			// 点配列
			var ps = this.revitMEPFlexRouteInstance.Points;
			// A flexible duct needs at least two points; with fewer, null is returned before
			// anything is created.
			if (ps.Count < 2) return null;

			// 始点終点の方向
			var ns = -this.revitMEPRouteInstance.ConnectorS.Vector;
			// The start tangent is the start connector's vector reversed, while the end tangent
			// uses the end connector's vector unchanged.
			var ne = this.revitMEPRouteInstance.ConnectorE.Vector;

			// 変換用の列
			var positions = new List<XYZ>();
			// Points are converted to XYZ in their stored order before the transaction opens, so
			// the created path follows the imported order.
			foreach (var p in ps)
			{
				positions.Add(GeometryUtils.CreateXYZ(p, true));
			}

			// ダクト
			FlexDuct? duct = null;

			// トランザクション
			var tr = new Transaction(document);
			try
			{
				// トランザクション開始
				tr.Start("Create");

				// 画面を制御
				var failureHandlingOptions = tr.GetFailureHandlingOptions();
				failureHandlingOptions.SetClearAfterRollback(true);
				// Failures go to the preprocessor built from this.Get(), and failure messages are
				// cleared after a rollback.
				failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(this.Get()));
				tr.SetFailureHandlingOptions(failureHandlingOptions);

				// フレキシブルダクトを作成
				duct = FlexDuct.Create(document, system.Id, type.Id, contents.GetLevel(this.revitElement.LevelID).Id, GeometryUtils.CreateVectorXYZ(ns), GeometryUtils.CreateVectorXYZ(ne), positions);

				// 直径
				var pr = duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
				// Only the diameter is set, from Size1 in millimetres converted to feet; a missing
				// parameter is skipped.
				if (pr != null)
				{
					pr.Set(this.revitMEPRouteInstance.ConnectorS.Size.Size1 * Constants.MmToFeet);
				}

				// トランザクション完了
				var status = tr.Commit();
				// Any status other than Committed drops the created duct and returns null.
				if (status != TransactionStatus.Committed)
				{
					// 失敗したら用無し
					duct = null;
				}
				// Nulling tr keeps the finally block from rolling back a finished transaction.
				tr = null;
			}
			catch (Exception t)
			{
				throw t;
			}
			finally
			{
				// トランザクションが残っていたら
				if (tr != null) tr.RollBack();
			}

			// ダクト
			return duct;
		}

		/// <summary>
		/// Revit配管タイプのタイプ名
		/// </summary>
		/// <returns>タイプ名</returns>
		public override Type GetRevitCurveTypeClass() => typeof(FlexDuctType);

		/// <summary>
		/// Revitシステムタイプのタイプ名
		/// </summary>
		/// <returns>タイプ名</returns>
		public override Type GetRevitSystemTypeClass() => typeof(MechanicalSystemType);
	}
}
