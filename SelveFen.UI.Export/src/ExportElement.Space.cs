/*
 * Converts a Revit Mechanical Space into a RevitSpace export element and reduces it to the center
 * and depth of the bounding box of its geometry. Setup must run before Initialize, which rejects
 * elements that are not spaces or whose geometry box is empty. In debug export Initialize also
 * attaches the raw solids and meshes, flagged Replaced.
 */
#pragma warning disable CA1416

using System.Collections.Generic;
using Autodesk.Revit.DB.Mechanical;
using DotCAD.Math;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// RevitSpaceのエクスポート処理を実装するクラスです。
    /// </summary>
    public class ExportElementSpace : ExportElementSpatial
    {
        #region コンストラクタ

        public ExportElementSpace() : base()
        {
        }
        #endregion コンストラクタ

        #region プロパティ
        /// <summary>
        /// Typed view of revitElement; a local variable with the same name hides it inside
        /// Initialize, so the writes there go through this.revitSpace.
        /// </summary>
        protected RevitSpace revitSpace { get => revitElement as RevitSpace; }

        /// <summary>
        /// ExportElements派生クラスにオーバーライドし、空間の種類を返します。
        /// </summary>
        protected override Autodesk.Revit.DB.SpatialElementType GetSpatialElementType()
        {
            return Autodesk.Revit.DB.SpatialElementType.Space;
        }

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// ExportElementSpatial派生クラスにオーバーライドし、出力要素のインスタンスを生成します。
        /// </summary>
        public override void Setup()
        {
            revitElement = new RevitSpace();
        }

        /// <summary>
        /// ExportElements派生クラスにオーバーライドし、指定した要素を初期化します。
        /// </summary>
        /// <param name="sourceElement">Revit API の Element クラスまたはその派生クラスのインスタンスです。</param>
        public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
        {
            // 元要素の型をチェックします。
            if (!base.Initialize(sourceElement))
                return false;

            // Revit API の Mechanical.Space クラスにキャストします。
            var revitSpace = sourceElement as Autodesk.Revit.DB.Mechanical.Space;
            // An element that passes the base check but is not a Space returns false.
            if (revitSpace == null)
                return false;

            // 形状のバウンディングボックスを取得します。
            var solids = new List<Autodesk.Revit.DB.Solid>();
            var meshes = new List<Autodesk.Revit.DB.Mesh>();
            // The box covers all collected solids and meshes; an empty box rejects the space.
            var box = GetBoundingBoxOfGeometry(revitSpace, solids, meshes);
            if (box.IsEmpty())
                return false;

            // デバッグ時だけ、形状データを追加設定
            if (ExportSettings.DebugMustExportSolids)
            {
                foreach (var solid in solids)
                {
                    var ms = ExportGeometryPolygonMesh.Create(revitSpace.Document, solid);
                    ms.Replaced = true;
                    this.revitElement.Geometries.Add(ms);
                }
                foreach (var mesh in meshes)
                {
                    var ms = ExportGeometryPolygonMesh.Create(revitSpace.Document, mesh);
                    ms.Replaced = true;
                    this.revitElement.Geometries.Add(ms);
                }
            }

            // Only the box center and depth are kept; unlike the room export, no boundary location
            // parameter is added.
            this.revitSpace.Point = box.Center;
            this.revitSpace.Height = box.Depth;

            // 形状の構築に成功したらtrueを返します。
            return true;
        }

        #endregion メソッド
    }
}
