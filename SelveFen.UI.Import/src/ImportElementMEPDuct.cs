/*
 * Creates a Revit duct between the imported route's start and end connector points using mapped
 * duct and mechanical system types, all inside one transaction. After creation it sizes the duct
 * by the profile of its first connector. It then compares that connector's normal with the
 * imported start normal in a plane built from the start direction, and rotates the duct about the
 * start direction through the start point to close the gap. Returns null when either mapping is
 * missing or the commit fails; exceptions roll back and are rethrown.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
    #region ダクトインスタンスの作成クラス

    /// <summary>
    /// ダクトインスタンスの作成クラス
    /// </summary>
    public class ImportElementMEPDuct : ImportElementMEPRouteInstance
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImportElementMEPDuct()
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
            var type = contents.FindMappingMEPCurveType(document, this) as DuctType;
            if (type == null) return null;

            // ダクトシステム
            var system = contents.FindMappingMEPSystemType(document, this) as MechanicalSystemType;
            // Both the duct type and the system type must map; if either is missing, null is
            // returned before any transaction starts.
            if (system == null) return null;

            // 始終点
            var ps = this.revitMEPRouteInstance.ConnectorS.Point;
            var pe = this.revitMEPRouteInstance.ConnectorE.Point;

            // ダクト
            Duct? duct = null;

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
                // and failure messages are cleared after a rollback.
                failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(this.Get()));
                tr.SetFailureHandlingOptions(failureHandlingOptions);

                // ダクトを作成
                duct = Duct.Create(document, system.Id, type.Id, contents.GetLevel(this.revitElement.LevelID).Id,
                    GeometryUtils.CreateXYZ(ps, true), GeometryUtils.CreateXYZ(pe, true));

                var cs = ImportElement.GetConnectors(duct);
                // A round first connector takes the diameter from Size1. Any other profile, or a
                // duct with no connectors, takes width from W and height from H, each in
                // millimetres converted to feet.
                if (cs.Count > 0 && cs[0].Shape == ConnectorProfileType.Round)
                {
                    // 直径
                    var pd = duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    if (pd != null)
                    {
                        pd.Set(this.revitMEPRouteInstance.ConnectorS.Size.Size1 * Constants.MmToFeet);
                    }
                }
                else
                {
                    // 幅
                    var pw = duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    if (pw != null)
                    {
                        pw.Set(this.revitMEPRouteInstance.ConnectorS.Size.W * Constants.MmToFeet);
                    }

                    // 高さ
                    var ph = duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    if (ph != null)
                    {
                        ph.Set(this.revitMEPRouteInstance.ConnectorS.Size.H * Constants.MmToFeet);
                    }
                }

                // コネクタを取得
                var cs2 = ImportElement.GetConnectors(duct);

                // 向き
                var normal = ImportDocumentConnector.GetNormal(cs2[0]);
                // Connectors are read again after resizing, and the first one's normal is compared
                // with the imported start connector's normal.
                var n = this.revitMEPRouteInstance.ConnectorS.Normal;

                // 計算用に回転
                var p = this.revitMEPRouteInstance.ConnectorS.Vector;

                // Both normals are transformed by the matrix built from the start direction and
                // start normal, so the angle between them can be measured in XY.
                var plane = Matrix.ToPlane(p, n);
                n = n * plane;
                normal = normal * plane;

                // 角度の計算
                var angle = n.AngleXY(normal);
                // The side test runs only when the angle is not near zero; when the duct normal
                // lies to the right of the imported one, the angle is negated.
                if (!Calc.IsNearZero(angle))
                {
                    // 右回りなら左に回転
                    if (normal.IsRightVectorXY(n)) angle = -angle;
                }
                // Any nonzero angle rotates the duct about the start connector direction through
                // the start point; an exact zero skips the rotation.
                if (angle != 0.0)
                {
                    ImportElement.RotateElement(duct, this.revitMEPRouteInstance.ConnectorS.Point,
                        Matrix.RotationV(this.revitMEPRouteInstance.ConnectorS.Vector, angle));
                }

                // トランザクション完了
                var status = tr.Commit();
                // Any status other than Committed drops the created duct and returns null.
                if (status != TransactionStatus.Committed)
                {
                    // 失敗したら用無し
                    duct = null;
                }
                // Nulling tr keeps the finally block from rolling back a transaction that already
                // ended.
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
        public override Type GetRevitCurveTypeClass() => typeof(DuctType);

        /// <summary>
        /// Revitシステムタイプのタイプ名
        /// </summary>
        /// <returns>タイプ名</returns>
        public override Type GetRevitSystemTypeClass() => typeof(MechanicalSystemType);
    }

    #endregion
}
