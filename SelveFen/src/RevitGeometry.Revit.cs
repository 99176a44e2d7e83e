/*
 * Turns Revit solids and meshes into triangle meshes that the program stores, transforms and
 * compares. Create for a solid triangulates each face, coarsening dense ones, and hands each
 * result to AddMesh. AddMesh calls Mesh.Create, which copies the vertices scaled by
 * ToMillimeterScale, the triangle index triples and a material colour. RevitMeshes forwards Move,
 * Rotate, Mirror, Read and Write to each of its meshes in list order, so its binary form is the
 * Replaced flag, a mesh count and then each mesh in turn. IsNear compares two such lists mesh by
 * mesh within a small tolerance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DotCAD.Math;

namespace SelveFen
{
    public abstract partial class RevitGeometry
    {
        public abstract void Mirror();

        #region Enabled check methods

        /// <summary>
        /// A solid is usable only when it has at least one face, and a null face collection counts
        /// as empty.
        /// </summary>
        public static bool IsEnabledSolid(Autodesk.Revit.DB.Solid solid)
        {
            if (solid.Faces == null || solid.Faces.Size == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A mesh with no triangles is not usable; Mesh.Create returns null in the same case.
        /// </summary>
        public static bool IsEnabledMesh(Autodesk.Revit.DB.Mesh mesh)
        {
            return mesh.NumTriangles != 0;

        }

        #endregion

    }


    public class RevitMeshes : RevitGeometry
    {
        /// <summary>
        /// Meshes are kept in the order they were added or read, and IsNear and
        /// GetFirstMaterialColor both depend on that order.
        /// </summary>
        private List<Mesh> meshes;

        /// <summary>
        /// Read and Write carry this flag as the first value of the binary form.
        /// </summary>
        public bool Replaced;

        public RevitMeshes()
        {
            meshes = new List<Mesh>();
        }

        public override GeometryTypes GeometryType
        {
            get { return GeometryTypes.Meshes; }
        }

        public List<Mesh> Meshes
        {
            get { return meshes; }
        }

        /// <summary>
        /// Sums the triangle counts of all meshes, giving 0 for an empty list.
        /// </summary>
        public int GetTotalFaceCount()
        {
            int cnt = 0;
            foreach (var mesh in meshes)
            {
                cnt += mesh.Faces.Count;
            }
            return cnt;
        }

        /// <summary>
        /// A colour of 0 means no material colour, so the first non-zero colour in list order wins.
        /// It returns 0 when every mesh has 0 or the list is empty.
        /// </summary>
        public uint GetFirstMaterialColor()
        {
            foreach (var mesh in meshes)
            {
                if (mesh.MaterialColor != 0)
                {
                    return mesh.MaterialColor;
                }
            }

            return 0;
        }

        /// <summary>
        /// Appends to any meshes already held rather than replacing them, and a count of 0 or less
        /// reads no meshes.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            Replaced = reader.ReadBoolean();

            Int32 meshCnt = reader.ReadInt32();
            for (; 0 < meshCnt; --meshCnt)
            {
                var mesh = new Mesh();
                mesh.Read(reader, version);
                meshes.Add(mesh);
            }
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            writer.Write(Replaced);

            writer.Write(meshes.Count);
            foreach(var mesh in meshes)
            {
                mesh.Write(writer, version);
            }
        }

        public override void Move(Point vector)
        {
            foreach (var mesh in meshes)
            {
                mesh.Move(vector);
            }
        }

        public override void Rotate(Matrix matrix)
        {
            foreach (var mesh in meshes)
            {
                mesh.Rotate(matrix);
            }
        }

        public override void Mirror()
        {
            foreach (var mesh in meshes)
            {
                mesh.Mirror();
            }
        }

        /// <summary>
        /// The counts must be equal, and meshes are matched by position, so equal meshes in a
        /// different order are not near.
        /// </summary>
        public override bool IsNear(RevitGeometry geometry)
        {
            var revitMeshes = geometry as RevitMeshes;
            if (meshes.Count != revitMeshes.meshes.Count)
            {
                return false;
            }

            for (int i = 0; i < meshes.Count; ++i)
            {
                if (!meshes[i].IsNear(revitMeshes.meshes[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A mesh with no triangles makes Mesh.Create return null and is dropped. materialColor is
        /// used only when the Revit mesh's own material gives colour 0.
        /// </summary>
        public void AddMesh(
                Autodesk.Revit.DB.Document document,
                Autodesk.Revit.DB.Mesh mesh,
                uint materialColor
            )
        {
            var newMesh = Mesh.Create(document, mesh, materialColor);
            if (newMesh != null)
            {
                meshes.Add(newMesh);
            }
        }

        /// <summary>
        /// Passes 0 as the fallback colour, so only the mesh's own material colour applies. It
        /// returns null instead of an empty object when the mesh has no triangles.
        /// </summary>
        public static RevitMeshes Create(
                Autodesk.Revit.DB.Document document,
                Autodesk.Revit.DB.Mesh mesh
            )
        {
            var meshes = new RevitMeshes();

            var newMesh = Mesh.Create(document, mesh, 0);
            if (newMesh != null)
            {
                meshes.meshes.Add(newMesh);
            }
            if (meshes.meshes.Count == 0)
            {
                return null;
            }

            return meshes;
        }

        public static RevitMeshes Create(
                Autodesk.Revit.DB.Document document,
                Autodesk.Revit.DB.Solid solid
            )
        {
            var meshes = new RevitMeshes();

            if (solid.Faces != null)
            {
                foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                {
                        // The face's material colour is the fallback for the triangulated mesh,
                        // whose own material colour takes precedence when it is non-zero.
                        uint materialColor = RevitContents.GetMaterialColor(document, face.MaterialElementId);
                        var mesh = face.Triangulate();
                        if (mesh != null)
                        {
                            // Reduce default lod.
                            double level = 0.5;
                            // Each pass lowers the level by 0.05 and triangulates again. It stops
                            // once the mesh has at most 1000 triangles or the level is no longer
                            // above 0.4, and a new result replaces the current mesh only when it
                            // has fewer triangles.
                            while (mesh.NumTriangles > 1000 && level > 0.4 )
                            {
                                level -= 0.05;
                                var newMesh = face.Triangulate(level);
                                if (newMesh != null && newMesh.NumTriangles < mesh.NumTriangles)
                                {
                                    mesh = newMesh;
                                }
                            }
                            meshes.AddMesh(document, mesh, materialColor);
                        }
                }
            }

            // A solid whose faces gave no triangles returns null, as the mesh overload does.
            if (meshes.meshes.Count == 0)
            {
                return null;
            }

            return meshes;
        }

    }

    public partial class RevitGeometries
    {
        /// <summary>
        /// Forwards to every geometry in the collection, and each subclass mirrors its own data.
        /// </summary>
        public void Mirror()
        {
            foreach (var geometry in geometries)
            {
                geometry.Mirror();
            }
        }
    }

    public class Mesh
    {
        /// <summary>
        /// One triangle, held as three indices into the owning mesh's vertex list.
        /// </summary>
        public class Face
        {
            public Int32 Index0;
            public Int32 Index1;
            public Int32 Index2;

            /// <summary>
            /// IndexerName names the indexer property Index instead of the default Item, which is
            /// what reflection sees. Indices 0 to 2 map to the three fields.
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("Index")]
            public int this[int index]
            {
                get
                {
                    switch (index)
                    {
                          case 0:
                            return Index0;
                        case 1:
                            return Index1;
                        case 2:
                            return Index2;
                    }
                    // Any index outside 0 to 2 reads as -1, and the setter ignores such an index.
                    return -1;
                }

                set
                {
                    switch (index)
                    {
                        case 0:
                            Index0 = value;
                            break;
                        case 1:
                            Index1 = value;
                            break;
                        case 2:
                            Index2 = value;
                            break;
                    }
                }
            }

            public void Read(BinaryReader reader, uint version)
            {
                Index0 = reader.ReadInt32();
                Index1 = reader.ReadInt32();
                Index2 = reader.ReadInt32();
            }

            public void Write(BinaryWriter writer, uint version)
            {
                writer.Write(Index0);
                writer.Write(Index1);
                writer.Write(Index2);
            }

            /// <summary>
            /// The three indices must match in the same positions, so the same triangle with
            /// rotated indices does not count as equal.
            /// </summary>
            public bool IsEquals(Face face)
            {
                return Index0 == face.Index0 && Index1 == face.Index1 && Index2 == face.Index2;
            }

            /// <summary>
            /// Swapping the first and last index reverses the triangle's winding order while
            /// keeping its three corners.
            /// </summary>
            public void Reverse()
            {
                var tmp = Index0;
                Index0 = Index2;
                Index2 = tmp;
            }
        }

        private PointArray vertexs;
        private List<Face> faces;

        /// <summary>
        /// Per-vertex tolerance for IsNear, in the vertex units, which are millimetre-scaled for
        /// meshes built by Mesh.Create.
        /// </summary>
        private const double nearEpsilon = 0.01;

        public UInt32 MaterialColor;

        public Mesh()
        {
            vertexs = new PointArray();
            faces = new List<Face>();
        }

        public PointArray Vertexs
        {
            get { return vertexs; }
        }

        public List<Face> Faces
        {
            get { return faces; }
        }

        public Mesh Clone()
        {
            var mesh = new Mesh();
            mesh.Copy(this);
            return mesh;
        }

        /// <summary>
        /// Faces are copied into new Face objects, so later edits to the source's faces do not
        /// reach this mesh. They are appended to this mesh's face list, which Clone starts empty.
        /// </summary>
        public void Copy(Mesh source)
        {
            vertexs.Copy(source.vertexs);
            MaterialColor = source.MaterialColor;
            foreach (var face in source.faces)
            {
                var newFace = new Face();
                newFace.Index0 = face.Index0;
                newFace.Index1 = face.Index1;
                newFace.Index2 = face.Index2;
                faces.Add(newFace);
            }
        }

        public void Move(Point vector)
        {
            vertexs.Move(vector);
        }

        public void Rotate(Matrix matrix)
        {
            vertexs.Rotate(matrix);
        }

        /// <summary>
        /// After the vertex array's Reverse call, the winding of every triangle is also flipped by
        /// Face.Reverse.
        /// </summary>
        public void Mirror()
        {
            vertexs.Reverse(false, true, false);
            foreach (var face in faces)
            {
                face.Reverse();
            }
        }

        /// <summary>
        /// Vertex count, face count and colour must match exactly, and then vertices are compared
        /// in index order within nearEpsilon. The face indices themselves are not compared.
        /// </summary>
        public bool IsNear(Mesh mesh)
        {
            if (vertexs.Count != mesh.vertexs.Count || faces.Count != mesh.faces.Count || MaterialColor != mesh.MaterialColor)
            {
                return false;
            }

            if (vertexs.Count == 0)
            {
                return true;
            }

            for (int i = 0; i < vertexs.Count; ++i)
            {
                var point = mesh.vertexs[i];
                var point2 = vertexs[i];

                if (!point2.IsNear(point, nearEpsilon))
                {
                    return false;
                }
            }


            return true;
        }


        /// <summary>
        /// Clears first, so reading into a used mesh replaces its content. The order colour, vertex
        /// count, points, face count, faces matches Write.
        /// </summary>
        public void Read(BinaryReader reader, uint version)
        {
            vertexs.Clear();
            faces.Clear();

            MaterialColor = reader.ReadUInt32();

            Int32 vertexCnt = reader.ReadInt32();
            for (; 0 < vertexCnt; --vertexCnt)
            {
                var vertex = RevitPrimitive.ReadPoint(reader);
                vertexs.Add(vertex);
            }

            Int32 faceCnt = reader.ReadInt32();
            for (; 0 < faceCnt; --faceCnt)
            {
                var face = new Face();
                face.Read(reader, version);
                faces.Add(face);
            }
        }

        public void Write(BinaryWriter writer, uint version)
        {
            writer.Write(MaterialColor);

            writer.Write(vertexs.Count);
            foreach (Point vertex in vertexs)
            {
                RevitPrimitive.WritePoint(writer, vertex);
            }

            writer.Write(faces.Count);
            foreach (var face in faces)
            {
                face.Write(writer, version);

            }
        }

        public static Mesh Create(
                Autodesk.Revit.DB.Document document,
                Autodesk.Revit.DB.Mesh mesh,
                uint materialColor
            )
        {
            // No triangles means null, which both RevitMeshes paths treat as no mesh.
            if (mesh.NumTriangles == 0)
            {
                return null;
            }

            var newMesh = new Mesh();

            // The Revit mesh's own material colour wins, and 0 stands for none: a mesh with colour
            // 0 and fallback colour X ends with X.
            uint meshMaterialColor = RevitContents.GetMaterialColor(document, mesh.MaterialElementId);
            newMesh.MaterialColor = meshMaterialColor;

            if (meshMaterialColor == 0)
            {
                newMesh.MaterialColor = materialColor;
            }

            // Vertexs.
            foreach ( var vertex in mesh.Vertices)
            {
                // Vertices keep their Revit order, so the triangle indices copied below still
                // point at the right points after scaling to millimetres.
                var point = RevitPrimitive.CreatePoint(vertex) * RevitGeometry.ToMillimeterScale;
                newMesh.vertexs.Add(point);
            }

            // Faces.
            for (int i = 0; i < mesh.NumTriangles; ++i)
            {
                var triangle = mesh.get_Triangle(i);
                var face = new Face();
                for (int j = 0; j < 3; ++j)
                {
                    // Revit's triangle indices are unsigned and are cast to int for the Face
                    // fields.
                    face[j] = (int)(triangle.get_Index(j));
                }
                newMesh.faces.Add(face);
            }

            return newMesh;
        }
    }
}
