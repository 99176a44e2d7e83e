/*
 * Creates a Revit space from an imported profile, placement point and height in one transaction. A
 * temporary floor plan on the space's level receives room boundary lines drawn from the profile.
 * The placement point is moved inside the profile when needed, the space is created there with its
 * name and top and bottom offsets relative to the level, and the temporary plan is then deleted.
 * Returns null when no floor plan view type exists or the commit fails; an exception rolls
 * everything back and is rethrown.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// スペースインスタンスの作成クラス
	/// </summary>
	public class ImportElementSpace : ImportElementSpatial
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportElementSpace()
		{
		}

		/// <summary>
		/// スペース要素
		/// </summary>
		public RevitSpace revitSpace => this.revitElement as RevitSpace;

		/// <summary>
		/// Revit要素を作成する
		/// </summary>
		/// <param name="contents">読み込み対象のコンテンツ</param>
		/// <param name="document">追加先のドキュメント</param>
		/// <returns>Revit要素</returns>
		public override Autodesk.Revit.DB.Element? CreateRevitElement(ImportDocumentContents contents, Document document)
		{
			// トランザクション
			var tr = new Transaction(document);

			// スペース
			Autodesk.Revit.DB.Mechanical.Space? space = null;
			// An early return inside this block leaves tr set, so the finally block rolls back
			// everything created so far.
			try
			{
				// トランザクション開始
				tr.Start("Create");

				// 画面を制御
				var failureHandlingOptions = tr.GetFailureHandlingOptions();
				failureHandlingOptions.SetClearAfterRollback(true);
				failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(this.Get()));
				tr.SetFailureHandlingOptions(failureHandlingOptions);

				// レベル
				var level = contents.GetLevel(this.revitSpace.LevelID);

				// 平面図のビュータイプを検索
				var collector = new FilteredElementCollector(document);
				collector.OfClass(typeof(ViewFamilyType));
				ViewFamilyType? viewFamilyType = null;
				// The first floor plan view family type found is used; if there is none, null is
				// returned.
				foreach (var element in collector)
				{
					viewFamilyType = element as ViewFamilyType;
					if (viewFamilyType != null && viewFamilyType.ViewFamily == ViewFamily.FloorPlan)
					{
						break;
					}
				}
				if (viewFamilyType == null) return null;

				// 境界線作成用の平面図
				var viewPlan = ViewPlan.Create(document, viewFamilyType.Id, level.Id);

				// 境界線
				var ps = new DotCAD.Math.PointArray();
				var curves = new CurveArray();
				// Each profile curve becomes a straight line from its start point to its end
				// point, and its start point is added to the polygon used for the inside test
				// below.
				foreach (var c in this.revitSpace.Profile.Curves)
				{
					ps.Add(c.PointS);
					var curve = GeometryUtils.CreateCurve(new DotCAD.Math.Line(c.PointS, c.PointE), true);
					if (curve != null) curves.Append(curve);
				}
				document.Create.NewRoomBoundaryLines(viewPlan.SketchPlane, curves, viewPlan);

				// 配置点
				var point = this.revitSpace.Point;
				// The low bit of SpatialXY's result is read as inside; when the stored point is
				// not inside, a replacement is searched for.
				if (((int)ps.SpatialXY(point) & 1) != 1)
				{
					// 内側にないなら縦横の交点の中点から内側の点を探す
					var vectors = new DotCAD.Math.Point[] { DotCAD.Math.Point.XVector, DotCAD.Math.Point.YVector };
					// The Y pass still runs after the X pass has found a point, and it may replace
					// that point.
					foreach (var v in vectors)
					{
						// The line through the point along the axis is cut against the polygon and
						// the hits are sorted along it. Each neighbouring pair at least 1.0 apart
						// has its midpoint tested, and the first inside midpoint is taken with the
						// original Z.
						var crosses = ps.GetCrossPointXY(true, point, point + v, 0.001, false);
						if (crosses == null || crosses.Count < 2) continue;
						crosses.Sort(v);

						for (var i = 0; i < crosses.Count - 1; i++)
						{
							if (crosses[i].DistanceXY(crosses[i + 1]) < 1.0) continue;

							var center = (crosses[i] + crosses[i + 1]) * 0.5;
							if (((int)ps.SpatialXY(center) & 1) == 1)
							{
								point = center;
								point.Z = this.revitSpace.Point.Z;
								break;
							}
						}
					}
				}

				// スペースを作成
				var uv = new UV(point.X * Constants.MmToFeet, point.Y * Constants.MmToFeet);
				space = document.Create.NewSpace(level, uv);

				// 上端のオフセット
				var limitOffset = this.revitSpace.Height + point.Z - level.Elevation * DesignContents.UnitInMillimeter;
				if (Calc.IsNearZero(limitOffset, 0.1)) limitOffset = 0.0;

				// 下端のオフセット
				var baseOffset = point.Z - level.Elevation * DesignContents.UnitInMillimeter;
				if (Calc.IsNearZero(baseOffset, 0.1)) baseOffset = 0.0;

				space.Name = this.revitSpace.Name;
				space.LimitOffset = limitOffset * Constants.MmToFeet;
				space.BaseOffset = baseOffset * Constants.MmToFeet;

				// 平面図は不要
				document.Delete(viewPlan.Id);

				// トランザクション完了
				var options = tr.GetFailureHandlingOptions();
				// The temporary plan is deleted before the commit, and mini warnings are delayed
				// on commit; a status other than Committed returns null.
				if (tr.Commit(options.SetDelayedMiniWarnings(true)) != TransactionStatus.Committed)
				{
					// 失敗したら用無し
					space = null;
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

			// スペース
			return space;
		}
	}
}
