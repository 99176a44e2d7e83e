using System;
using System.Collections.Generic;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    /// <summary>
    /// Polygon meshes in millimetres. Each mesh has its vertices, a colour and faces; a face is an
    /// outer contour of vertex indices with any number of inner contours (holes).
    /// Stream layout after the type byte: base data, Replaced flag, Int32 mesh count, then each
    /// mesh.
    /// </summary>
    public class RevitPolygonMesh : RevitGeometry
    {
        /// <summary>
        /// One mesh: vertices, colour and faces.
        /// </summary>
        public class Mesh
        {
            /// <summary>
            /// A face: the outer contour and its holes, as indexes into the mesh's vertices.
            /// </summary>
            public class Face
            {
                private Mesh mesh;
                private List<int> indexes = new List<int>();
                private List<List<int>> insides = new List<List<int>>();

                public Face(Mesh mesh)
                {
                    this.mesh = mesh;
                }

                /// <summary>
                /// Number of vertices of the outer contour.
                /// </summary>
                public int Count
                {
                    get { return indexes.Count; }
                }

                /// <summary>
                /// Number of inner contours.
                /// </summary>
                public int CountOfInside
                {
                    get { return insides.Count; }
                }

                public int GetIndex(int index)
                {
                    return indexes[index];
                }

                public void Add(int index)
                {
                    indexes.Add(index);
                }

                public List<int> GetIndexesOfInside(int index)
                {
                    return insides[index];
                }

                public void AddInside(List<int> inside)
                {
                    insides.Add(inside);
                }

                /// <summary>
                /// Outer contour (count, indexes), then the inner contours (count, then each as count
                /// and indexes).
                /// </summary>
                public void Read(BinaryReader reader, uint version)
                {
                    indexes = ReadIndexes(reader);
                    insides.Clear();
                    for (int count = reader.ReadInt32(); 0 < count; --count)
                    {
                        insides.Add(ReadIndexes(reader));
                    }
                }

                public void Write(BinaryWriter writer, uint version)
                {
                    WriteIndexes(writer, indexes);
                    writer.Write(insides.Count);
                    foreach (List<int> inside in insides)
                    {
                        WriteIndexes(writer, inside);
                    }
                }

                /// <summary>
                /// Copies the indexes of a face of another mesh; this face stays on its own mesh.
                /// </summary>
                public void Copy(Face source)
                {
                    indexes = new List<int>(source.indexes);
                    insides = source.insides.ConvertAll(inside => new List<int>(inside));
                }

                private static List<int> ReadIndexes(BinaryReader reader)
                {
                    List<int> result = new List<int>();
                    for (int count = reader.ReadInt32(); 0 < count; --count)
                    {
                        result.Add(reader.ReadInt32());
                    }
                    return result;
                }

                private static void WriteIndexes(BinaryWriter writer, List<int> list)
                {
                    writer.Write(list.Count);
                    foreach (int index in list)
                    {
                        writer.Write(index);
                    }
                }
            }

            private PointArray vertexs = new PointArray();
            private List<Face> faces = new List<Face>();

            public uint MaterialColor;

            public PointArray Vertexs
            {
                get { return vertexs; }
            }

            public List<Face> Faces
            {
                get { return faces; }
            }

            /// <summary>
            /// Layout: UInt32 colour, Int32 vertex count, points, Int32 face count, faces. Existing
            /// data is cleared first.
            /// </summary>
            public void Read(BinaryReader reader, uint version)
            {
                vertexs.Clear();
                faces.Clear();
                MaterialColor = reader.ReadUInt32();
                for (int count = reader.ReadInt32(); 0 < count; --count)
                {
                    vertexs.Add(Calc.ReadPoint(reader));
                }
                for (int count = reader.ReadInt32(); 0 < count; --count)
                {
                    Face face = new Face(this);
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
                    Calc.WritePoint(writer, vertex);
                }
                writer.Write(faces.Count);
                foreach (Face face in faces)
                {
                    face.Write(writer, version);
                }
            }

            public Mesh Clone()
            {
                Mesh mesh = new Mesh();
                mesh.MaterialColor = MaterialColor;
                mesh.vertexs = vertexs.Clone();
                foreach (Face face in faces)
                {
                    Face newFace = new Face(mesh);
                    newFace.Copy(face);
                    mesh.faces.Add(newFace);
                }
                return mesh;
            }

            /// <summary>
            /// Counts and colour must match exactly, and the vertices pairwise in order after
            /// shifting the other mesh by offset.
            /// </summary>
            public bool IsNear(Mesh mesh, Point offset)
            {
                if (vertexs.Count != mesh.vertexs.Count || faces.Count != mesh.faces.Count || MaterialColor != mesh.MaterialColor)
                {
                    return false;
                }
                for (int i = 0; i < vertexs.Count; ++i)
                {
                    if (!vertexs[i].IsNear(mesh.vertexs[i] + offset))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private List<Mesh> meshes = new List<Mesh>();

        /// <summary>
        /// Set when the mesh stands in for geometry that was meant to be exported otherwise.
        /// </summary>
        public bool Replaced;

        public List<Mesh> Meshes
        {
            get { return meshes; }
        }

        public override GeometryTypes GeometryType
        {
            get { return GeometryTypes.PolygonMesh; }
        }

        /// <summary>
        /// The first non-zero colour of the meshes, or 0.
        /// </summary>
        public override uint MaterialColor
        {
            get
            {
                foreach (Mesh mesh in meshes)
                {
                    if (mesh.MaterialColor != 0)
                    {
                        return mesh.MaterialColor;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Axis-aligned box (Normal Z, Vector X) around the vertices of all meshes; Center is the
        /// middle of its bottom face. An empty box when there are no vertices.
        /// </summary>
        public Box GetBoundingBox()
        {
            Box box = new Box();
            bool first = true;
            Point min = Point.Empty, max = Point.Empty;
            foreach (Mesh mesh in meshes)
            {
                foreach (Point vertex in mesh.Vertexs)
                {
                    min = first ? vertex : new Point(Math.Min(min.X, vertex.X), Math.Min(min.Y, vertex.Y), Math.Min(min.Z, vertex.Z));
                    max = first ? vertex : new Point(Math.Max(max.X, vertex.X), Math.Max(max.Y, vertex.Y), Math.Max(max.Z, vertex.Z));
                    first = false;
                }
            }
            if (first)
            {
                return box;
            }
            box.Center = new Point((min.X + max.X) * 0.5, (min.Y + max.Y) * 0.5, min.Z);
            box.Normal = Point.ZVector;
            box.Vector = Point.XVector;
            box.Width = max.X - min.X;
            box.Height = max.Y - min.Y;
            box.Depth = max.Z - min.Z;
            return box;
        }

        /// <summary>
        /// Appends to the existing list without clearing it.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            Replaced = reader.ReadBoolean();
            for (int count = reader.ReadInt32(); 0 < count; --count)
            {
                Mesh mesh = new Mesh();
                mesh.Read(reader, version);
                meshes.Add(mesh);
            }
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            // The type byte comes first so a reader can create the class through CreateGeometry.
            writer.Write((byte)GeometryType);
            base.Write(writer, version);
            writer.Write(Replaced);
            writer.Write(meshes.Count);
            foreach (Mesh mesh in meshes)
            {
                mesh.Write(writer, version);
            }
        }

        public override void Move(Point vector)
        {
            foreach (Mesh mesh in meshes)
            {
                mesh.Vertexs.Move(vector);
            }
        }

        public override void Rotate(Matrix matrix)
        {
            foreach (Mesh mesh in meshes)
            {
                mesh.Vertexs.Rotate(matrix);
            }
        }

        /// <summary>
        /// Meshes are compared pairwise in order. Without position check the other geometry is
        /// first shifted so that the first vertices meet.
        /// </summary>
        public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(geometry, isCheckPosition))
            {
                return false;
            }
            RevitPolygonMesh polygonMesh = (RevitPolygonMesh)geometry;
            if (meshes.Count != polygonMesh.meshes.Count)
            {
                return false;
            }
            Point offset = Point.Empty;
            if (!isCheckPosition && 0 < meshes.Count && 0 < meshes[0].Vertexs.Count && 0 < polygonMesh.meshes[0].Vertexs.Count)
            {
                offset = meshes[0].Vertexs[0] - polygonMesh.meshes[0].Vertexs[0];
            }
            for (int i = 0; i < meshes.Count; ++i)
            {
                if (!meshes[i].IsNear(polygonMesh.meshes[i], offset))
                {
                    return false;
                }
            }
            return true;
        }

        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            RevitPolygonMesh polygonMesh = source as RevitPolygonMesh;
            if (polygonMesh != null)
            {
                Replaced = polygonMesh.Replaced;
                meshes = polygonMesh.meshes.ConvertAll(mesh => mesh.Clone());
            }
        }

        public override RevitGeometry Clone()
        {
            RevitPolygonMesh geometry = new RevitPolygonMesh();
            geometry.Copy(this);
            return geometry;
        }
    }
}
