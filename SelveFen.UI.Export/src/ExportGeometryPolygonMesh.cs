/*
 * Converts Revit geometry into a RevitPolygonMesh of triangle meshes in millimeters. The Solid
 * overload triangulates each face, retries at lower detail when a face has over 1000 triangles,
 * and passes each result to AddMesh; the Mesh overload passes its mesh straight to AddMesh.
 * AddMesh builds the triangle data through MeshCreate and skips meshes with no triangles, and both
 * public overloads return null when nothing was added.
 */
using Autodesk.Revit.DB;
using SelveFen;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
/// <summary>
/// 作図要素のポリゴンメッシュを出力します。
/// </summary>
public class ExportGeometryPolygonMesh
{
    /// <summary>
    /// Revitの面からポリゴンメッシュを作成します。
    /// </summary>
    /// <param name="document">ドキュメント</param>
    /// <param name="mesh">Revitの面</param>
    /// <param name="materialColor">マテリアルカラー</param>
    /// <returns>ポリゴンメッシュ</returns>
    private static RevitPolygonMesh.Mesh? MeshCreate(Document document, Autodesk.Revit.DB.Mesh mesh, uint materialColor)
    {
        if (mesh.NumTriangles == 0) return null;
        RevitPolygonMesh.Mesh createMesh = new RevitPolygonMesh.Mesh();
        // The mesh's own material color wins; 0 falls back to the caller's color, which is the
        // face material color from the Solid overload or 0 from the Mesh overload.
        createMesh.MaterialColor = ExportDocumentContents.GetMaterialColor(document, mesh.MaterialElementId);
        if (createMesh.MaterialColor == 0) createMesh.MaterialColor = materialColor;
        // Vertices are appended in mesh order so the triangle indices read below address the same
        // positions in Vertexs.
        foreach (XYZ xyz in mesh.Vertices)
        {
            createMesh.Vertexs.Add(GeometryUtils.CreatePoint(xyz) * SelveFen.DesignContents.UnitInMillimeter);
        }
        for (int index = 0; index < mesh.NumTriangles; index++)
        {
            MeshTriangle meshTriangle = mesh.get_Triangle(index);
            // Each Revit triangle becomes one three-index face bound to createMesh.
            RevitPolygonMesh.Mesh.Face face = new RevitPolygonMesh.Mesh.Face(createMesh);
            for (int vertex = 0; vertex < 3; ++vertex)
            {
                face.Add((int)meshTriangle.get_Index(vertex));
            }
            createMesh.Faces.Add(face);
        }
        return createMesh;
    }
    /// <summary>
    /// Revitの面からポリゴンメッシュを作成し、ポリゴンメッシュ内に追加します。
    /// </summary>
    /// <param name="polygonMesh">ポリゴンメッシュ</param>
    /// <param name="document">ドキュメント</param>
    /// <param name="mesh">Revitの面</param>
    /// <param name="materialColor">マテリアルカラー</param>
    private static void AddMesh(RevitPolygonMesh polygonMesh, Document document, Autodesk.Revit.DB.Mesh mesh, uint materialColor)
    {
        RevitPolygonMesh.Mesh? createMesh = MeshCreate(document, mesh, materialColor);
        if (createMesh == null) return;
        polygonMesh.Meshes.Add(createMesh);
    }

    /// <summary>
    /// 作図要素のポリゴンメッシュを作成します。
    /// </summary>
    /// <param name="document">ドキュメント</param>
    /// <param name="solid">Revitの立体</param>
    /// <returns>ポリゴンメッシュ</returns>
    public static RevitPolygonMesh? Create(Document document, Solid solid)
    {
        RevitPolygonMesh revitPolygonMesh = new RevitPolygonMesh();
        FaceArray facelist = solid.Faces;
        if (facelist != null)
        {
            foreach (Face face in facelist)
            {
                uint materialColor = ExportDocumentContents.GetMaterialColor(document, face.MaterialElementId);
                Autodesk.Revit.DB.Mesh mesh = face.Triangulate();
                if (mesh != null)
                {
                    // Detail steps down by 0.05 from 0.5 while the mesh has over 1000 triangles
                    // and the level is still above 0.4; a coarser result replaces the mesh only
                    // when it has fewer triangles, e.g. 1500 at 0.5 then 1200 at 0.45 keeps the
                    // 1200-triangle mesh.
                    double triangulate = 0.5;
                    while (mesh.NumTriangles > 1000 && triangulate > 0.4)
                    {
                        triangulate -= 0.05;
                        Autodesk.Revit.DB.Mesh triangulateMesh = face.Triangulate(triangulate);
                        if (triangulateMesh != null && triangulateMesh.NumTriangles < mesh.NumTriangles) mesh = triangulateMesh;
                    }
                    AddMesh(revitPolygonMesh, document, mesh, materialColor);
                }
            }
        }
        // Null when no face produced any triangles, including a solid with no faces.
        if (revitPolygonMesh.Meshes.Count == 0) return null;
        return revitPolygonMesh;
    }

    /// <summary>
    /// 作図要素のポリゴンメッシュを作成します。
    /// </summary>
    /// <param name="document">ドキュメント</param>
    /// <param name="mesh">Revitのメッシュ</param>
    /// <returns>ポリゴンメッシュ</returns>
    public static RevitPolygonMesh? Create(Document document, Autodesk.Revit.DB.Mesh mesh)
    {
        RevitPolygonMesh revitPolygonMesh = new RevitPolygonMesh();
        AddMesh(revitPolygonMesh, document, mesh, 0);
        if (revitPolygonMesh.Meshes.Count == 0) return null;
        return revitPolygonMesh;
    }
}
}
