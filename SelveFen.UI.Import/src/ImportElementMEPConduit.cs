/*
 * Creates a Revit conduit from the imported route's start and end connector points inside one
 * transaction and sizes it from the start connector. Returns null when no mapped conduit type
 * exists or the commit fails; an exception rolls the transaction back and propagates. No system
 * type is looked up and no rotation is applied, unlike the duct and pipe importers.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// Conduitインスタンスの作成クラス
	/// </summary>
	public class ImportElementMEPConduit : ImportElementMEPRouteInstance
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportElementMEPConduit()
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
			// 電線管タイプ
			var type = contents.FindMappingMEPCurveType(document, this) as ConduitType;
			// Without a mapped ConduitType no transaction is started.
			if (type == null) return null;

			// 始終点
			var ps = revitMEPRouteInstance.ConnectorS.Point;
			var pe = revitMEPRouteInstance.ConnectorE.Point;

			// 電線管
			Conduit? conduit = null;

			// トランザクション
			var tr = new Transaction(document);
			try
			{
				// トランザクション開始
				tr.Start("Create");

				// 画面を制御
				var failureHandlingOptions = tr.GetFailureHandlingOptions();
				failureHandlingOptions.SetClearAfterRollback(true);
				// Failures raised in the transaction go to the preprocessor built from this.Get(),
				// and messages are cleared after a rollback.
				failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(this.Get()));
				tr.SetFailureHandlingOptions(failureHandlingOptions);

				// 電線管を作成
				conduit = Conduit.Create(document, type.Id, GeometryUtils.CreateXYZ(ps, true), GeometryUtils.CreateXYZ(pe, true), contents.GetLevel(this.revitElement.LevelID).Id);

				// 外径
				var pd = conduit.get_Parameter(BuiltInParameter.RBS_CONDUIT_OUTSIDEDIAMETER_PARAM);// 外径
				// Outside diameter and diameter both receive Size1 of the start connector,
				// converted from millimetres to feet; a missing parameter is skipped.
				if (pd != null)
				{
					pd.Set(this.revitMEPRouteInstance.ConnectorS.Size.Size1 * Constants.MmToFeet);
				}

				// 直径
				var pr = conduit.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);
				if (pr != null)
				{
					pr.Set(this.revitMEPRouteInstance.ConnectorS.Size.Size1 * Constants.MmToFeet);
				}

				// トランザクション完了
				var status = tr.Commit();
				// Any status other than Committed drops the created conduit and returns null.
				if (status != TransactionStatus.Committed)
				{
					// 失敗したら用無し
					conduit = null;
				}
				// Nulling tr tells the finally block the transaction is already finished, so it
				// rolls back only after an exception.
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

			// 電線管
			return conduit;
		}

		/// <summary>
		/// Revit配管タイプのタイプ名
		/// </summary>
		/// <returns>タイプ名</returns>
		public override Type GetRevitCurveTypeClass() => typeof(ConduitType);
	}
}
