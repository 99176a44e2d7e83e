/*
 * Turns a swept blend read from the geometry model into Revit geometry, either as a free solid
 * through GeometryCreationUtilities or as a swept blend element in a family document. Both paths
 * go through GetGeometryParameters, which converts the lower and upper profile loops and the sweep
 * path into Revit curve arrays and a curve. The element path asks it to move the profiles to the
 * blend's base point and rotate them into a plane frame first, while the solid path keeps them
 * where the blend holds them. The accessor casts the held geometry, so it yields null when that
 * geometry is not a RevitSweptBlend.
 */
using System;
using Autodesk.Revit.DB;
using Point = DotCAD.Math.Point;
using Matrix = DotCAD.Math.Matrix;
using SelveFen.Geometries;
using System.Collections.Generic;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// スイープブレンドクラス
    /// </summary>
    public class ImportGeometrySweptBlend : ImportGeometrySolid
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImportGeometrySweptBlend() : base()
        {
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// スイープブレンドを取得します。
        /// </summary>
        public RevitSweptBlend revitSweptBlend
        {
            get { return revitGeometry as RevitSweptBlend; }
        }
        #endregion

        #region 操作
        /// <summary>
        /// ジオメトリパラメータの取得
        /// </summary>
        /// <param name="revitBottomProfile">下側プロファイル</param>
        /// <param name="revitTopProfile">上側プロファイル</param>
        /// <param name="revitSweepPath">スイープパス</param>
        /// <param name="isProfileToPlane">プロファイルを平面座標へ変換するか</param>
        /// <returns>取得結果</returns>
        private bool GetGeometryParameters(ref CurveArray revitBottomProfile, ref CurveArray revitTopProfile, ref Curve revitSweepPath, bool isProfileToPlane)
        {
            // Fills the three out values from the swept blend. Any that cannot be converted keep
            // their incoming value; the result is false when either profile is still null.
            RevitLoop revitProfileOfLower = revitSweptBlend.ProfileOfLower;
            // Only the element path asks for this: the profile is moved so the blend's BasePoint
            // becomes the origin, then rotated by the ToPlane matrix built from the blend's Normal
            // and Vector.
            if (isProfileToPlane)
            {
                Matrix tmMatrix = Matrix.ToPlane(revitSweptBlend.Normal, revitSweptBlend.Vector);
                revitProfileOfLower = revitProfileOfLower.Clone() as RevitLoop;
                revitProfileOfLower.Move(-revitSweptBlend.BasePoint);
                revitProfileOfLower.Rotate(tmMatrix);
            }

            // Both callers pass null in, so if the loop does not convert to an ImportGeometryLoop
            // the bottom profile stays null and the method returns false.
            ImportGeometryLoop importProfileOfLower = ImportGeometry.CreateRevitGeometry(revitProfileOfLower) as ImportGeometryLoop;
            if (importProfileOfLower is not null)
            {
                revitBottomProfile = importProfileOfLower.CreateCurveArray(true);
            }

            RevitLoop revitProfileOfUpper = revitSweptBlend.ProfileOfUpper;
            if (isProfileToPlane)
            {
                Matrix tmMatrix = Matrix.ToPlane(revitSweptBlend.Normal, revitSweptBlend.Vector);
                revitProfileOfUpper = revitProfileOfUpper.Clone() as RevitLoop;
                revitProfileOfUpper.Move(-revitSweptBlend.BasePoint);
                revitProfileOfUpper.Rotate(tmMatrix);

                // プロファイル平面の原点を移動
                var normalDiff = revitProfileOfLower.Normal * Point.Dot(revitProfileOfLower.CenterPoint - revitProfileOfUpper.CenterPoint, revitProfileOfLower.Normal);
                // The offset d = lower.CenterPoint minus upper.CenterPoint is split into its parts
                // along the lower profile's Normal, YVector and Vector; the YVector part is the
                // one named xVectorDiff.
                var xVectorDiff = revitProfileOfLower.YVector * Point.Dot(revitProfileOfLower.CenterPoint - revitProfileOfUpper.CenterPoint, revitProfileOfLower.YVector);
                var yVectorDiff = revitProfileOfLower.Vector * Point.Dot(revitProfileOfLower.CenterPoint - revitProfileOfUpper.CenterPoint, revitProfileOfLower.Vector);
                // The Normal and Vector parts are applied once and the YVector part twice, so with
                // orthogonal unit vectors the upper centre lines up with the lower one on two axes
                // and is mirrored on the third: an upper centre 3 units behind the lower one along
                // YVector ends 3 units ahead of it.
                revitProfileOfUpper.Move(normalDiff + yVectorDiff + xVectorDiff * 2.0);

                // 回転
                Matrix tmMatrix1 = Matrix.ToPlane(revitProfileOfUpper.Normal, revitProfileOfUpper.Vector);
                // The upper loop is rotated first by the ToPlane matrix of its own Normal and
                // Vector, then by the FromPlane matrix of the lower loop's Normal and Vector, as
                // two separate rotations.
                Matrix tmMatrix2 = Matrix.FromPlane(revitProfileOfLower.Normal, revitProfileOfLower.Vector);
                revitProfileOfUpper.Rotate(tmMatrix1);
                revitProfileOfUpper.Rotate(tmMatrix2);
            }

            ImportGeometryLoop importProfileOfUpper = ImportGeometry.CreateRevitGeometry(revitProfileOfUpper) as ImportGeometryLoop;
            if (importProfileOfUpper is not null)
            {
                revitTopProfile = importProfileOfUpper.CreateCurveArray(true);
            }

            // The sweep path is converted unchanged in both modes; if it does not convert,
            // revitSweepPath stays null.
            ImportGeometryCurve importSweepPath = ImportGeometry.CreateRevitGeometry(revitSweptBlend.SweepPath) as ImportGeometryCurve;
            if (importSweepPath is not null)
            {
                revitSweepPath = importSweepPath.CreateCurve(true);
            }

            // Success depends only on the two profiles, not on the sweep path.
            return revitBottomProfile != null && revitTopProfile != null;
        }
        /// <summary>
        /// ジオメトリオブジェクトの生成
        /// </summary>
        /// <returns>ジオメトリオブジェクト</returns>
        public override GeometryObject CreateGeometryObject()
        {
            Curve revitSweepPath = null;
            CurveArray revitBottomProfile = null;
            CurveArray revitTopProfile = null;
            // Passes false, so the profiles are not moved or rotated into a plane frame before the
            // solid is built.
            if (GetGeometryParameters(ref revitBottomProfile, ref revitTopProfile, ref revitSweepPath, false))
            {
                // プロファイルからカーブループを作成
                List<CurveLoop> listProfiles = new List<CurveLoop>();

                // Each profile's curves are appended to one CurveLoop in array order;
                // CurveLoop.Append requires each curve to start where the previous one ends, so
                // the order produced by CreateCurveArray matters.
                var loop = new CurveLoop();
                foreach (Curve curve in revitBottomProfile)
                {
                    loop.Append(curve);
                }
                listProfiles.Add(loop);

                loop = new CurveLoop();
                foreach (Curve curve in revitTopProfile)
                {
                    loop.Append(curve);
                }
                // The bottom loop comes first and the top second, matching the start and end path
                // parameters listed next, so the bottom profile sits at the start of the path.
                listProfiles.Add(loop);

                // パラメータ
                List<double> listParams = new List<double>
                    {
                        revitSweepPath.GetEndParameter(0),
                        revitSweepPath.GetEndParameter(1)
                        };

                // ジオメトリオブジェクトを生成
                return GeometryCreationUtilities.CreateSweptBlendGeometry(revitSweepPath, listParams, listProfiles, null);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// ジオメトリエレメントの生成
        /// </summary>
        /// <param name="document">ドキュメント</param>
        /// <param name="isSolid">ソリッド</param>
        /// <returns>ジオメトリエレメント</returns>
        public override Element CreateGeometryElement(Autodesk.Revit.DB.Document document, bool isSolid)
        {
            Curve revitSweepPath = null;
            CurveArray revitBottomProfile = null;
            CurveArray revitTopProfile = null;
            // Passes true, so both profiles are moved to the base point and rotated, with the
            // upper one also aligned to the lower one, before they become family profiles.
            if (GetGeometryParameters(ref revitBottomProfile, ref revitTopProfile, ref revitSweepPath, true))
            {
                // The vector given to CreatePlane defaults to Vector cross Normal; for an arc path
                // the arc's own plane normal is used instead.
                Point tmXVector = Point.Cross(revitSweptBlend.Vector, revitSweptBlend.Normal);
                RevitArc revitArc = revitSweptBlend.SweepPath as RevitArc;
                if (revitArc is not null)
                {
                    tmXVector = revitArc.Shape.Normal;
                }

                // NewCurveLoopsProfile takes an array of curve arrays, so each profile is wrapped
                // in its own CurveArrArray, and a fresh one is made for the top profile so that
                // each profile holds exactly one loop.
                CurveArrArray planarFace = new CurveArrArray();
                planarFace.Append(revitBottomProfile);
                CurveLoopsProfile profile0 = document.Application.Create.NewCurveLoopsProfile(planarFace);

                planarFace = new CurveArrArray();
                planarFace.Append(revitTopProfile);
                CurveLoopsProfile profile1 = document.Application.Create.NewCurveLoopsProfile(planarFace);

                // SketchPlaneこしらえた
                Plane plane = GeometryUtils.CreatePlane(tmXVector, revitSweptBlend.BasePoint, true);
                // The sketch plane passes through BasePoint, the same point the profiles were
                // moved relative to.
                SketchPlane sketchPlane = SketchPlane.Create(document, plane);

                // 作図
                var sweptBlend = document.FamilyCreate.NewSweptBlend(isSolid, revitSweepPath, sketchPlane, profile0, profile1);

                return sweptBlend;
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
