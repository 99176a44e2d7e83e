/*
 * Turns a Revit wall into an export record: Setup makes a RevitWall the target, and Initialize,
 * only after the base board initialization succeeds, reads the wall's geometry at fine detail and
 * converts every collected solid and mesh into a polygon mesh geometry on that target. It then
 * sets the board type id. Initialize writes into revitElement, so Setup must already have assigned
 * it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SelveFen.Elements;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// 壁の出力（ElementTypes.Wall の出力クラス）
    /// Wall export: the board with its type, its geometry as polygon meshes (solids and meshes at
    /// fine detail).
    /// </summary>
    public class ExportElementWall : ExportElementBoard
    {
        public ExportElementWall()
            : base()
        {
        }

        public override void Setup()
        {
            revitElement = new RevitWall();
        }

        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement)) return false;

            Options options = sourceElement.Document.Application.Create.NewGeometryOptions();
            options.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geoElement = sourceElement.get_Geometry(options);
            // When Revit returns no geometry, the wall is still exported with an empty geometry
            // list and its type id, and Initialize returns true.
            if (geoElement != null)
            {
                List<Solid> solids = new List<Solid>();
                List<Mesh> meshes = new List<Mesh>();
                GetSolidAndMeshList(sourceElement, geoElement, solids, meshes);
                // Solids are converted before meshes, so in Geometries every solid-derived entry
                // comes before every mesh-derived one.
                foreach (var solid in solids)
                {
                    revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, solid));
                }
                foreach (var mesh in meshes)
                {
                    revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, mesh));
                }
            }
            SetBoardTypeId(sourceElement);
            return true;
        }
    }
}
