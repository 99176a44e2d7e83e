/*
 * Creates a Revit pipe between the imported route's start and end connector points with mapped
 * pipe and piping system types inside one transaction. It sets the diameter, then rotates the pipe
 * about its start direction so its first connector's normal matches the imported start normal.
 * Returns null when a mapping is missing or the commit fails; an exception rolls the transaction
 * back and propagates.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// パイプインスタンスの作成クラス
	/// </summary>
	public class ImportElementMEPPipe : ImportElementMEPRouteInstance
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportElementMEPPipe()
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
			// パイプタイプ
			var type = contents.FindMappingMEPCurveType(document, this) as PipeType;
			if (type == null) return null;

			// システム
			var system = contents.FindMappingMEPSystemType(document, this) as PipingSystemType;
			// Both the pipe type and the piping system type must map, or null is returned before
			// any transaction starts.
			if (system == null) return null;

			// 始終点
			var ps = this.revitMEPRouteInstance.ConnectorS.Point;
			var pe = this.revitMEPRouteInstance.ConnectorE.Point;

			// パイプ
			Pipe? pipe = null;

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

				// パイプを作成
				pipe = Pipe.Create(document, system.Id, type.Id, contents.GetLevel(this.revitElement.LevelID).Id,
					GeometryUtils.CreateXYZ(ps, true), GeometryUtils.CreateXYZ(pe, true));

				// 直径
				var pd = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
				if (pd != null)
				{
					// The diameter is set from the source's inside size, converted from
					// millimetres to feet.
					pd.Set(this.revitMEPRouteInstance.ConnectorS.Size.Inside * Constants.MmToFeet);
				}

				// Connectors are read after the diameter change, and the first one supplies the
				// normal compared with the imported start normal.
				var cs = ImportElement.GetConnectors(pipe);

				// 向き
				var normal = ImportDocumentConnector.GetNormal(cs[0]);
				var n = this.revitMEPRouteInstance.ConnectorS.Normal;

				// 計算用に回転
				var p = this.revitMEPRouteInstance.ConnectorS.Vector;

				// Both normals are transformed by the matrix built from the start direction and
				// start normal, so their angle can be measured in XY.
				var plane = Matrix.ToPlane(p, n);
				n = n * plane;
				normal = normal * plane;

				// 角度の計算
				var angle = n.AngleXY(normal);
				// The side test runs only when the angle is not near zero; when the pipe normal
				// lies to the right of the imported one, the angle is negated.
				if (!Calc.IsNearZero(angle))
				{
					// 右回りなら左に回転
					if (normal.IsRightVectorXY(n)) angle = -angle;
				}
				// Any nonzero angle rotates the pipe about the start connector direction through
				// the start point.
				if (angle != 0.0)
				{
					ImportElement.RotateElement(pipe, this.revitMEPRouteInstance.ConnectorS.Point,
						Matrix.RotationV(this.revitMEPRouteInstance.ConnectorS.Vector, angle));
				}


				// トランザクション完了
				var status = tr.Commit();
				// Any status other than Committed drops the created pipe and returns null.
				if (status != TransactionStatus.Committed)
				{
					// 失敗したら用無し
					pipe = null;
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

			// パイプ
			return pipe;
		}

		/// <summary>
		/// Revit配管タイプのタイプ名
		/// </summary>
		/// <returns>タイプ名</returns>
		public override Type GetRevitCurveTypeClass() => typeof(PipeType);

		/// <summary>
		/// Revitシステムタイプのタイプ名
		/// </summary>
		/// <returns>タイプ名</returns>
		public override Type GetRevitSystemTypeClass() => typeof(PipingSystemType);
	}
}
