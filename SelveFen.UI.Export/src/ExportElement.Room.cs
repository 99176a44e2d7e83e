/*
 * Converts a Revit Room into a RevitRoom export element. Setup creates the empty RevitRoom, and it
 * must run before Initialize, because Initialize writes into that object. Initialize measures the
 * bounding box of the room's solids and meshes and stores the box center as the room point and the
 * box depth as the height; a room with an empty box is rejected. It also records the document's
 * boundary location rule for rooms as a localized parameter in the geometry group.
 * GetSpatialElementType names the spatial kind whose settings are read.
 */
#pragma warning disable CA1416

using System.Collections.Generic;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.UI.Export.Properties;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// RevitRoomのエクスポート処理を実装するクラスです。
    /// </summary>
    public class ExportElementRoom : ExportElementSpatial
    {
        #region コンストラクタ

        public ExportElementRoom() : base()
        {
        }

        #endregion コンストラクタ

        #region プロパティ

        /// <summary>
        /// ExportElements派生クラスにオーバーライドし、空間の種類を返します。
        /// </summary>
        protected override Autodesk.Revit.DB.SpatialElementType GetSpatialElementType()
        {
            // Initialize passes this value to GetSpatialElementBoundaryLocation, so the boundary
            // rule it reads is the one stored for rooms.
            return Autodesk.Revit.DB.SpatialElementType.Room;
        }

        /// <summary>
        /// Typed view of revitElement; it is null unless Setup has stored a RevitRoom. Inside
        /// Initialize a local variable with the same name hides it, so the writes there go through
        /// this.revitRoom.
        /// </summary>
        protected RevitRoom revitRoom { get => revitElement as RevitRoom; }

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// ExportElementSpatial派生クラスにオーバーライドし、出力要素のインスタンスを生成します。
        /// </summary>
        public override void Setup()
        {
            revitElement = new RevitRoom();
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

            // Revit API の Architecture.Room クラスにキャストします。
            var revitRoom = sourceElement as Autodesk.Revit.DB.Architecture.Room;
            // An element that passes the base check but is not a Room ends the export with false.
            if (revitRoom == null)
                return false;

            // 形状のバウンディングボックスを取得します。
            var solids = new List<Autodesk.Revit.DB.Solid>();
            var meshes = new List<Autodesk.Revit.DB.Mesh>();
            // Fills solids and meshes with the room's geometry while computing their combined box.
            // An empty box means there is no usable geometry, so the room is rejected.
            var box = GetBoundingBoxOfGeometry(revitRoom, solids, meshes);
            if (box.IsEmpty())
                return false;

            // デバッグ時だけ、形状データを追加設定
            if (ExportSettings.DebugMustExportSolids)
            {
                foreach (var solid in solids)
                {
                    // Debug export only: the raw solids and meshes are attached too, each flagged
                    // Replaced, as the sleeve export flags geometry added beside a built
                    // structure.
                    var ms = ExportGeometryPolygonMesh.Create(revitRoom.Document, solid);
                    ms.Replaced = true;
                    this.revitElement.Geometries.Add(ms);
                }
                foreach (var mesh in meshes)
                {
                    var ms = ExportGeometryPolygonMesh.Create(revitRoom.Document, mesh);
                    ms.Replaced = true;
                    this.revitElement.Geometries.Add(ms);
                }
            }

            // Outside debug export the room is kept only as the box center and the box depth as
            // its height; the raw geometry is not attached.
            this.revitRoom.Point = box.Center;
            this.revitRoom.Height = box.Depth;

            // 境界線条件を取得して、対象要素のプロパティに格納
            if (sourceElement.Document != null)
            {
                // The settings belong to a document, so a room with no document gets no boundary
                // parameter but is still exported.
                var areaVolumeSettings = Autodesk.Revit.DB.AreaVolumeSettings.GetAreaVolumeSettings(sourceElement.Document);
                if (areaVolumeSettings != null)
                {
                    var boundaryLocationValue = "";
                    var location = areaVolumeSettings.GetSpatialElementBoundaryLocation(GetSpatialElementType());
                    // Center, CoreBoundary and CoreCenter each get their own text; every other
                    // value, Finish included, falls to the finish text.
                    switch (location)
                    {
                        case Autodesk.Revit.DB.SpatialElementBoundaryLocation.Center:
                            boundaryLocationValue = Properties.LanguageText.ResourceManager.GetString("ExportElementRoom.BoundaryLocationCenter");
                            break;
                        case Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreBoundary:
                            boundaryLocationValue = boundaryLocationValue = Properties.LanguageText.ResourceManager.GetString("ExportElementRoom.BoundaryLocationCoreBoundary");
                            break;
                        case Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreCenter:
                            boundaryLocationValue = Properties.LanguageText.ResourceManager.GetString("ExportElementRoom.BoundaryLocationCoreCenter");
                            break;
                        default:
                            boundaryLocationValue = Properties.LanguageText.ResourceManager.GetString("ExportElementRoom.BoundaryLocationFinish");
                            break;
                    }
                    // The parameter is filed under the built-in geometry group, both as the enum
                    // found by RevitEnumUtils and as Revit's display label for that group.
                    var groupTypeId = Autodesk.Revit.DB.GroupTypeId.Geometry;
                    var parameter = new RevitParameter();
                    parameter.ParameterKey = "Parameter.SpatialElementBoundaryLocation";
                    parameter.BuiltInParameterGroup = RevitEnumUtils.FindBuiltInParameterGroup(groupTypeId);
                    parameter.Group = Autodesk.Revit.DB.LabelUtils.GetLabelForGroup(groupTypeId);
                    parameter.Name = Properties.LanguageText.ResourceManager.GetString("ExportElementRoom.BoundaryLocationName");
                    parameter.Value = boundaryLocationValue;
                    this.revitRoom.Parameters.Add(parameter);
                }
            }

            // 形状の構築に成功したらtrueを返します。
            return true;
        }

        #endregion メソッド
    }
}
