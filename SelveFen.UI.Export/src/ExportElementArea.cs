/*
 * Exports a Revit area as a RevitArea. Setup must run first to create that target object.
 * Initialize then lets the spatial base class fill in the boundary, name and point, and only
 * afterwards checks that the source is really an Area. Overriding GetSpatialElementType to return
 * Area makes the base class read the area boundary location from the document settings instead of
 * the room one. When the debug solid setting is on, the area's fine-detail geometry is also
 * converted to polygon meshes and added to the element's geometries.
 */
using SelveFen.Elements;
using SelveFen.Geometries;
using System.Collections.Generic;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// 部屋の配置情報
    /// </summary>
    public class ExportElementArea : ExportElementSpatial
    {
        public ExportElementArea()
        {
        }

        /// <summary>
        /// 部屋情報
        /// </summary>
        protected RevitArea revitArea
        {
            // Null until Setup has run, or when revitElement holds some other type.
            get { return revitElement as RevitArea; }
        }

        #region ExportElementSpatialの拡張

        /// <summary>
        /// 空間の種類を取得する
        /// </summary>
        /// <returns></returns>
        protected override Autodesk.Revit.DB.SpatialElementType GetSpatialElementType()
        {
            return Autodesk.Revit.DB.SpatialElementType.Area;
        }

        #endregion

        #region ExportElementの拡張

        /// <summary>
        /// xml出力を生成する場合、
        /// 生成前の初期化が必要です。
        /// </summary>
        public override void Setup()
        {
            this.revitElement
              = new RevitArea();
        }

        public override bool Initialize(
          Autodesk.Revit.DB.Element sourceElement)
        {
            if (false == base.Initialize(sourceElement))
                return false;

            var area = sourceElement
              as Autodesk.Revit.DB.Area;

            if (null == area)
                return false;

            // Solids and meshes are collected separately, and each one becomes a polygon mesh
            // marked Replaced. When the setting is off, only the boundary, name and point from the
            // base class are exported.
            if (ExportSettings.DebugMustExportSolids)
            {
                // 投影
                var geometryOptions = sourceElement
                    .Document.Application.Create.NewGeometryOptions();

                geometryOptions.DetailLevel
                = Autodesk.Revit.DB.ViewDetailLevel.Fine;

                var geometryElement
                  = area.get_Geometry(geometryOptions);

                if (null != geometryElement)
                {
                    var solids = new List<Autodesk.Revit.DB.Solid>();
                    var meshes = new List<Autodesk.Revit.DB.Mesh>();

                    GetSolidAndMeshList(area, geometryElement, solids, meshes);

                    foreach (var solid in solids)
                    {
                        var structure = ExportGeometryPolygonMesh.Create(
                            area.Document, solid);
                        structure.Replaced = true;
                        this.revitElement.Geometries.Add(structure);
                    }
                    foreach (var mesh in meshes)
                    {
                        var structure = ExportGeometryPolygonMesh.Create(
                            area.Document, mesh);
                        structure.Replaced = true;
                        this.revitElement.Geometries.Add(structure);
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
