/*
 * Creates a Revit cable tray between the imported route's start and end connector points inside
 * one transaction. It then turns the tray about its own axis so a connector normal lines up with
 * the imported one, and sets width and height from the start connector size, converted from
 * millimetres to feet. Returns null when no mapped cable tray type exists or the commit does not
 * succeed; an exception rolls the transaction back and is rethrown.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

using Point = DotCAD.Math.Point;
using Line = Autodesk.Revit.DB.Line;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// CableTrayインスタンスの作成クラス
	/// </summary>
	public class ImportElementMEPCableTray : ImportElementMEPRouteInstance
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportElementMEPCableTray()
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
			// ケーブルトレイタイプ
			var type = contents.FindMappingMEPCurveType(document, this) as CableTrayType;
			// Without a mapped CableTrayType nothing is created and no transaction is opened.
			if (type == null) return null;

			// 始終点
			var ps = revitMEPRouteInstance.ConnectorS.Point;
			var pe = revitMEPRouteInstance.ConnectorE.Point;

			// ケーブルトレイ
			CableTray? cableTray = null;

			// トランザクション
			var tr = new Transaction(document);
			try
			{
				// トランザクション開始
				tr.Start("Create");

				// 画面を制御
				var failureHandlingOptions = tr.GetFailureHandlingOptions();
				// Failures raised inside the transaction go to the preprocessor built from
				// this.Get(), and failure messages are cleared if the transaction rolls back.
				failureHandlingOptions.SetClearAfterRollback(true);
				failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(this.Get()));
				tr.SetFailureHandlingOptions(failureHandlingOptions);

				// ケーブルトレイを作成
				cableTray = CableTray.Create(document, type.Id, GeometryUtils.CreateXYZ(ps, true), GeometryUtils.CreateXYZ(pe, true), contents.GetLevel(this.revitElement.LevelID).Id);

				// Only the first imported connector is examined, because the unconditional break
				// at the end of the body leaves the loop after one pass.
				foreach (var connector in this.revitMEPRouteInstance.Connectors)
				{
					var p = connector.Vector;
					var n = connector.Normal;

					var cs = ImportElement.GetConnectors(cableTray);

					// Searches for the first tray connector whose direction is parallel or
					// antiparallel to the imported one, meaning the absolute dot product is near
					// 1.
					foreach (var c in cs)
					{
						// ベクトルと法線
						var vc = ImportDocumentConnector.GetVector(c);

						// 平行でなければ対象ではない
						if (!Calc.IsNearValue(Math.Abs(Point.Dot(p, vc)), 1.0)) continue;

						// 同じ向きならダクトの場合は回転しない
						var nc = ImportDocumentConnector.GetNormal(c);
						// A tray connector whose normal is vertical is skipped, and the search
						// moves on to the next connector.
						if (Calc.IsNearValue(Math.Abs(Point.Dot(nc, Point.ZVector)), 1.0))
						{
							continue;
						}

						var angle = Point.Angle(n, nc);
						// Angles within 0.1 are left alone. The angle is in degrees, since it goes
						// through Angle.ToRadian, and its sign follows the side the projected tray
						// normal lies on.
						if (!Calc.IsNearZero(angle, 0.1))
						{
							var plane = Matrix.ToPlane(p, n);
							var rv = (nc * plane).IsRightVectorXY(n * plane);
							if (rv) angle = -angle;

							var origin = c.Origin;
							// The rotation axis runs through the matched tray connector's origin
							// along the imported connector direction.
							var axis = Line.CreateBound(origin, origin + GeometryUtils.CreateXYZ(p));
							cableTray.Location.Rotate(axis, Angle.ToRadian(angle));
						}
						break;
					}
					break;
				}

				// 幅
                var pw = cableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);// 幅
				// Width and height are both taken from the start connector only, and a parameter
				// the tray lacks is skipped.
				if (pw != null)
				{
                    pw.Set(this.revitMEPRouteInstance.ConnectorS.Size.W * Constants.MmToFeet);
				}

				// 高さ
                var ph = cableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);// 高さ
				if (ph != null)
				{
                    ph.Set(this.revitMEPRouteInstance.ConnectorS.Size.H * Constants.MmToFeet);
				}

				// トランザクション完了
				var status = tr.Commit();
				// Any status other than Committed discards the created tray, so the caller gets
				// null.
				if (status != TransactionStatus.Committed)
				{
					// 失敗したら用無し
					cableTray = null;
				}
				// Clearing tr marks the transaction as finished, so the finally block rolls back
				// only when an exception left it open.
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

			// ケーブルトレイ
			return cableTray;
		}

		/// <summary>
		/// Revit配管タイプのタイプ名
		/// </summary>
		/// <returns>タイプ名</returns>
		public override Type GetRevitCurveTypeClass() => typeof(CableTrayType);
	}
}
