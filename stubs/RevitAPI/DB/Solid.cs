// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Polygon helpers: normals, planes, areas, triangulation (ear clipping with hole bridges).</summary>
    internal static class PolygonMath
    {
        public static XYZ Normal(IList<XYZ> loop)
        {
            // Newell's method
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < loop.Count; i++)
            {
                var a = loop[i]; var b = loop[(i + 1) % loop.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new XYZ(x, y, z).Normalize();
        }

        public static double Area(IList<XYZ> loop)
        {
            var n = Normal(loop); var sum = XYZ.Zero;
            for (int i = 0; i < loop.Count; i++) sum = sum + loop[i].CrossProduct(loop[(i + 1) % loop.Count]);
            return Math.Abs(sum.DotProduct(n)) / 2;
        }

        internal static Plane PlaneOf(IList<XYZ> points)
        {
            if (points.Count < 3) return null;
            var n = Normal(points);
            if (n.IsZeroLength()) return null;
            if (points.Any(p => Math.Abs((p - points[0]).DotProduct(n)) > 1e-6)) return null;
            var x = (points[1] - points[0]).Normalize();
            return new Plane(x, n.CrossProduct(x), points[0]);
        }

        /// <summary>Triangles (as index triples into the returned vertex list) of a planar face with holes.</summary>
        public static void Triangulate(List<XYZ> outer, List<List<XYZ>> holes, XYZ normal, out List<XYZ> vertices, out List<int[]> triangles)
        {
            var n = normal.Normalize();
            var ax = Plane.PerpendicularOf(n); var ay = n.CrossProduct(ax);
            Func<XYZ, UV> to2d = p => new UV(p.DotProduct(ax), p.DotProduct(ay));
            var ring = outer.ToList();
            if (SignedArea(ring.Select(to2d).ToList()) < 0) ring.Reverse();
            foreach (var hole0 in holes.OrderByDescending(h => h.Max(p => p.DotProduct(ax))))
            {
                var hole = hole0.ToList();
                if (SignedArea(hole.Select(to2d).ToList()) > 0) hole.Reverse();
                // bridge: hole's rightmost vertex to the nearest ring vertex
                int hi = 0; for (int i = 1; i < hole.Count; i++) if (hole[i].DotProduct(ax) > hole[hi].DotProduct(ax)) hi = i;
                int ri = 0; double best = double.MaxValue;
                for (int i = 0; i < ring.Count; i++) { var d = ring[i].DistanceTo(hole[hi]); if (d < best) { best = d; ri = i; } }
                var merged = new List<XYZ>();
                merged.AddRange(ring.Take(ri + 1));
                for (int k = 0; k <= hole.Count; k++) merged.Add(hole[(hi + k) % hole.Count]);
                merged.Add(ring[ri]);
                merged.AddRange(ring.Skip(ri + 1));
                ring = merged;
            }
            vertices = ring;
            triangles = new List<int[]>();
            var pts = ring.Select(to2d).ToList();
            var idx = Enumerable.Range(0, ring.Count).ToList();
            int guard = 0;
            while (idx.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int i = 0; i < idx.Count; i++)
                {
                    int a = idx[(i + idx.Count - 1) % idx.Count], b = idx[i], c = idx[(i + 1) % idx.Count];
                    if (Cross(pts[a], pts[b], pts[c]) <= 1e-12) continue;
                    bool inside = false;
                    foreach (var j in idx)
                    {
                        if (j == a || j == b || j == c) continue;
                        if (pts[j].IsAlmostEqualTo(pts[a]) || pts[j].IsAlmostEqualTo(pts[b]) || pts[j].IsAlmostEqualTo(pts[c])) continue;
                        if (InTriangle(pts[j], pts[a], pts[b], pts[c])) { inside = true; break; }
                    }
                    if (inside) continue;
                    triangles.Add(new[] { a, b, c });
                    idx.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped) { triangles.Add(new[] { idx[0], idx[1], idx[2] }); idx.RemoveAt(1); }
            }
            if (idx.Count == 3) triangles.Add(new[] { idx[0], idx[1], idx[2] });
        }

        private static double SignedArea(List<UV> p) { double s = 0; for (int i = 0; i < p.Count; i++) { var a = p[i]; var b = p[(i + 1) % p.Count]; s += a.U * b.V - b.U * a.V; } return s / 2; }
        private static double Cross(UV a, UV b, UV c) { return (b.U - a.U) * (c.V - a.V) - (b.V - a.V) * (c.U - a.U); }
        private static bool InTriangle(UV p, UV a, UV b, UV c) { return Cross(a, b, p) >= -1e-12 && Cross(b, c, p) >= -1e-12 && Cross(c, a, p) >= -1e-12; }
    }

    /// <summary>A face of a solid: planar, bounded by edge loops (the first is the outer one).</summary>
    public abstract partial class Face : GeometryObject
    {
        internal List<List<XYZ>> loops = new List<List<XYZ>>();
        internal ElementId materialId = ElementId.InvalidElementId;
        private static int nextFaceId;
        internal Face() { this.Id = ++nextFaceId; }

        public ElementId MaterialElementId { get { return this.materialId; } }
        public double Area { get { return PolygonMath.Area(this.loops[0]) - this.loops.Skip(1).Sum(l => PolygonMath.Area(l)); } }
        /// <summary>The element whose geometry handed the face out.</summary>
        internal ElementId ownerId = ElementId.InvalidElementId;
        /// <summary>
        /// In this stub the reference is built on every read, whatever Options.ComputeReferences
        /// was set to, and each read makes a new Reference object. In Revit, Face.Reference is null
        /// unless the geometry was read with ComputeReferences set to true.
        /// </summary>
        public Reference Reference { get { return new Reference(this.ownerId) { stableRepresentation = "face:" + this.Id }; } }

        internal XYZ NormalVector { get { return PolygonMath.Normal(this.loops[0]); } }
        internal XYZ XAxis { get { return (this.loops[0][1] - this.loops[0][0]).Normalize(); } }
        internal XYZ YAxis { get { return this.NormalVector.CrossProduct(this.XAxis).Normalize(); } }
        internal XYZ PlaneOrigin { get { return this.loops[0][0]; } }

        public EdgeArrayArray EdgeLoops
        {
            get
            {
                var result = new EdgeArrayArray();
                foreach (var loop in this.loops)
                {
                    var array = new EdgeArray();
                    // Each call builds new edges that list only this face. In Revit, an edge of a
                    // closed solid is shared by the two faces it separates, and the same edge
                    // objects are returned.
                    for (int i = 0; i < loop.Count; i++) array.Append(new Edge(Line.CreateBound(loop[i], loop[(i + 1) % loop.Count])) { faces = new[] { this } });
                    result.Append(array);
                }
                return result;
            }
        }

        public Mesh Triangulate() { return this.Triangulate(1.0); }
        /// <summary>
        /// This stub ignores levelOfDetail, so the mesh is always the ear-clipped polygon. In Revit
        /// the value, from 0 to 1, sets how finely curved faces are tessellated.
        /// </summary>
        public Mesh Triangulate(double levelOfDetail)
        {
            PolygonMath.Triangulate(this.loops[0], this.loops.Skip(1).ToList(), this.NormalVector, out var vertices, out var triangles);
            return new Mesh(vertices, triangles) { materialId = this.materialId };
        }

        public XYZ ComputeNormal(UV point) { return this.NormalVector; }
        public BoundingBoxUV GetBoundingBox()
        {
            var uvs = this.loops[0].Select(p => this.ToUV(p)).ToList();
            return new BoundingBoxUV(uvs.Min(u => u.U), uvs.Min(u => u.V), uvs.Max(u => u.U), uvs.Max(u => u.V));
        }
        internal UV ToUV(XYZ p) { var d = p - this.PlaneOrigin; return new UV(d.DotProduct(this.XAxis), d.DotProduct(this.YAxis)); }

        /// <summary>Whether a point of the face's plane lies inside the face (even-odd over all loops).</summary>
        internal bool Contains(XYZ point)
        {
            bool inside = false;
            var uv = this.ToUV(point);
            foreach (var loop in this.loops)
            {
                var p = loop.Select(this.ToUV).ToList();
                for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
                    if ((p[i].V > uv.V) != (p[j].V > uv.V) && uv.U < (p[j].U - p[i].U) * (uv.V - p[i].V) / (p[j].V - p[i].V) + p[i].U) inside = !inside;
            }
            return inside;
        }

        internal override void CollectPoints(List<XYZ> points, Transform transform) { foreach (var l in this.loops) points.AddRange(l.Select(transform.OfPoint)); }
        internal Face TransformedFace(Transform t)
        {
            var face = (Face)this.MemberwiseClone();
            face.loops = this.loops.Select(l => l.Select(t.OfPoint).ToList()).ToList();
            if (t.HasReflection) foreach (var l in face.loops) l.Reverse();
            return face;
        }
        internal override GeometryObject Transformed(Transform t) { return this.TransformedFace(t); }
    }

    public partial class PlanarFace : Face
    {
        internal PlanarFace(List<List<XYZ>> loops, ElementId materialId) { this.loops = loops; this.materialId = materialId ?? ElementId.InvalidElementId; }
        public XYZ FaceNormal { get { return this.NormalVector; } }
        public XYZ Origin { get { return this.PlaneOrigin; } }
    }

    /// <summary>A cylindrical face (the stand-in's solids are faceted, so none is made; the type is kept for callers).</summary>
    public partial class CylindricalFace : Face
    {
        internal XYZ axis = XYZ.BasisZ, origin = XYZ.Zero, radiusX = XYZ.BasisX, radiusY = XYZ.BasisY;
        internal CylindricalFace() { }
        public XYZ Axis { get { return this.axis; } }
        public XYZ Origin { get { return this.origin; } }
        public XYZ get_Radius(int index) { return index == 0 ? this.radiusX : this.radiusY; }
    }


    /// <summary>An edge between faces.</summary>
    public partial class Edge : GeometryObject
    {
        private readonly Curve curve;
        internal Face[] faces = new Face[0];
        internal Edge(Curve curve) { this.curve = curve; }
        public Curve AsCurve() { return this.curve; }
        public IList<XYZ> Tessellate() { return this.curve.Tessellate(); }
        internal override GeometryObject Transformed(Transform t) { return new Edge(this.curve.CreateTransformed(t)); }
        internal override void CollectPoints(List<XYZ> points, Transform transform) { this.curve.CollectPoints(points, transform); }
    }

    public partial class EdgeArray : APIObject, System.Collections.IEnumerable
    {
        internal readonly List<Edge> items = new List<Edge>();
        internal EdgeArray() { }
        internal void Append(Edge item) { this.items.Add(item); }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    public partial class EdgeArrayArray : APIObject, System.Collections.IEnumerable
    {
        internal readonly List<EdgeArray> items = new List<EdgeArray>();
        internal EdgeArrayArray() { }
        public int Size { get { return this.items.Count; } }
        internal void Append(EdgeArray item) { this.items.Add(item); }
        public EdgeArray get_Item(int index) { return this.items[index]; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    public partial class FaceArray : APIObject, System.Collections.IEnumerable
    {
        internal readonly List<Face> items = new List<Face>();
        internal FaceArray() { }
        public int Size { get { return this.items.Count; } }
        internal void Append(Face item) { this.items.Add(item); }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    /// <summary>A closed solid bounded by planar faces.</summary>
    public partial class Solid : GeometryObject
    {
        internal readonly List<Face> faces = new List<Face>();
        internal Solid(IEnumerable<Face> faces) { this.faces.AddRange(faces); }

        public FaceArray Faces { get { var a = new FaceArray(); foreach (var f in this.faces) a.Append(f); return a; } }
        internal EdgeArray Edges
        {
            get
            {
                // each geometric edge once, with the faces that share it
                var a = new EdgeArray();
                var seen = new List<Tuple<XYZ, XYZ, Edge>>();
                foreach (var f in this.faces)
                    foreach (var loop in f.loops)
                        for (int i = 0; i < loop.Count; i++)
                        {
                            var p = loop[i]; var q = loop[(i + 1) % loop.Count];
                            var twin = seen.FirstOrDefault(s => s.Item1.IsAlmostEqualTo(q, 1e-6) && s.Item2.IsAlmostEqualTo(p, 1e-6) || s.Item1.IsAlmostEqualTo(p, 1e-6) && s.Item2.IsAlmostEqualTo(q, 1e-6));
                            if (twin != null) { twin.Item3.faces = new[] { twin.Item3.faces[0], f }; continue; }
                            if (p.DistanceTo(q) < 1e-6) continue;
                            var e = new Edge(Line.CreateBound(p, q)) { faces = new[] { f } };
                            seen.Add(Tuple.Create(p, q, e));
                            a.Append(e);
                        }
                return a;
            }
        }
        public double Volume
        {
            get
            {
                double v = 0;
                foreach (var f in this.faces)
                {
                    var mesh = f.Triangulate();
                    for (int i = 0; i < mesh.NumTriangles; i++) { var t = mesh.get_Triangle(i); v += t.get_Vertex(0).DotProduct(t.get_Vertex(1).CrossProduct(t.get_Vertex(2))) / 6; }
                }
                return Math.Abs(v);
            }
        }
        public XYZ ComputeCentroid()
        {
            double v = 0; var c = XYZ.Zero;
            foreach (var f in this.faces)
            {
                var mesh = f.Triangulate();
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var t = mesh.get_Triangle(i);
                    var a = t.get_Vertex(0); var b = t.get_Vertex(1); var d = t.get_Vertex(2);
                    var tv = a.DotProduct(b.CrossProduct(d)) / 6;
                    v += tv; c = c + (a + b + d) * (tv / 4);
                }
            }
            return Math.Abs(v) < 1e-12 ? XYZ.Zero : c / v;
        }


        internal override GeometryObject Transformed(Transform t) { return new Solid(this.faces.Select(f => f.TransformedFace(t))) { graphicsStyleId = this.graphicsStyleId }; }
        internal override void CollectPoints(List<XYZ> points, Transform transform) { foreach (var f in this.faces) f.CollectPoints(points, transform); }

        /// <summary>A prism: the profile loops (first outer) moved along the vector.</summary>
        internal static Solid Extrusion(List<List<XYZ>> profile, XYZ vector, ElementId materialId)
        {
            var faces = new List<Face>();
            var outerNormal = PolygonMath.Normal(profile[0]);
            bool alongNormal = outerNormal.DotProduct(vector) > 0;
            // bottom faces opposite to the vector, top along it
            var bottom = profile.Select(l => { var c = l.ToList(); if (alongNormal) c.Reverse(); return c; }).ToList();
            var top = profile.Select(l => { var c = l.Select(p => p + vector).ToList(); if (!alongNormal) c.Reverse(); return c; }).ToList();
            faces.Add(new PlanarFace(bottom, materialId));
            faces.Add(new PlanarFace(top, materialId));
            foreach (var loop in bottom)
                for (int i = 0; i < loop.Count; i++)
                {
                    var a = loop[i]; var b = loop[(i + 1) % loop.Count];
                    if (a.DistanceTo(b) < 1e-9) continue;
                    faces.Add(new PlanarFace(new List<List<XYZ>> { new List<XYZ> { b, a, a + vector, b + vector } }, materialId));
                }
            return new Solid(faces);
        }

        /// <summary>A loft between two loops of the same point count.</summary>
        internal static Solid Loft(List<XYZ> lower, List<XYZ> upper, ElementId materialId)
        {
            var faces = new List<Face>();
            var n = PolygonMath.Normal(lower);
            var up = (upper.Aggregate(XYZ.Zero, (s, p) => s + p) / upper.Count) - (lower.Aggregate(XYZ.Zero, (s, p) => s + p) / lower.Count);
            bool alongNormal = n.DotProduct(up) > 0;
            var b = lower.ToList(); var t = upper.ToList();
            if (alongNormal) b.Reverse(); else t.Reverse();
            faces.Add(new PlanarFace(new List<List<XYZ>> { b }, materialId));
            faces.Add(new PlanarFace(new List<List<XYZ>> { t }, materialId));
            var lo = alongNormal ? lower : lower.AsEnumerable().Reverse().ToList();
            var hi = alongNormal ? upper : upper.AsEnumerable().Reverse().ToList();
            for (int i = 0; i < lo.Count; i++)
            {
                int j = (i + 1) % lo.Count;
                var quad = new List<XYZ> { lo[i], lo[j], hi[j], hi[i] };
                if (PolygonMath.PlaneOf(quad) != null) faces.Add(new PlanarFace(new List<List<XYZ>> { quad }, materialId));
                else
                {
                    faces.Add(new PlanarFace(new List<List<XYZ>> { new List<XYZ> { lo[i], lo[j], hi[j] } }, materialId));
                    faces.Add(new PlanarFace(new List<List<XYZ>> { new List<XYZ> { lo[i], hi[j], hi[i] } }, materialId));
                }
            }
            return new Solid(faces);
        }

        /// <summary>A chain of lofts through the given sections (sweeps and revolutions).</summary>
        internal static Solid Sections(List<List<XYZ>> sections, bool closed, ElementId materialId)
        {
            var faces = new List<Face>();
            int count = sections[0].Count;
            int last = closed ? sections.Count : sections.Count - 1;
            for (int s = 0; s < last; s++)
            {
                var lo = sections[s]; var hi = sections[(s + 1) % sections.Count];
                for (int i = 0; i < count; i++)
                {
                    int j = (i + 1) % count;
                    var tri1 = new List<XYZ> { lo[i], lo[j], hi[j] }; var tri2 = new List<XYZ> { lo[i], hi[j], hi[i] };
                    if (PolygonMath.Area(tri1) > 1e-12) faces.Add(new PlanarFace(new List<List<XYZ>> { tri1 }, materialId));
                    if (PolygonMath.Area(tri2) > 1e-12) faces.Add(new PlanarFace(new List<List<XYZ>> { tri2 }, materialId));
                }
            }
            if (!closed)
            {
                var first = sections[0].ToList(); first.Reverse();
                faces.Add(new PlanarFace(new List<List<XYZ>> { first }, materialId));
                faces.Add(new PlanarFace(new List<List<XYZ>> { sections[sections.Count - 1].ToList() }, materialId));
            }
            var solid = new Solid(faces);
            // orient outwards: if the signed volume is negative, flip every face
            double v = 0;
            foreach (var f in faces) { var m = f.Triangulate(); for (int i = 0; i < m.NumTriangles; i++) { var t = m.get_Triangle(i); v += t.get_Vertex(0).DotProduct(t.get_Vertex(1).CrossProduct(t.get_Vertex(2))); } }
            if (v < 0) foreach (var f in faces) foreach (var l in f.loops) l.Reverse();
            return solid;
        }
    }



    /// <summary>A triangle mesh.</summary>
    public partial class Mesh : GeometryObject
    {
        internal readonly List<XYZ> vertices;
        internal readonly List<int[]> triangles;
        internal ElementId materialId = ElementId.InvalidElementId;
        internal Mesh(List<XYZ> vertices, List<int[]> triangles) { this.vertices = vertices; this.triangles = triangles; }
        public IList<XYZ> Vertices { get { return this.vertices.ToList(); } }
        public int NumTriangles { get { return this.triangles.Count; } }
        public ElementId MaterialElementId { get { return this.materialId; } }
        public MeshTriangle get_Triangle(int index) { return new MeshTriangle(this, this.triangles[index]); }
        internal override GeometryObject Transformed(Transform t)
        {
            var tris = this.triangles.Select(x => t.HasReflection ? new[] { x[0], x[2], x[1] } : x.ToArray()).ToList();
            return new Mesh(this.vertices.Select(t.OfPoint).ToList(), tris) { materialId = this.materialId, graphicsStyleId = this.graphicsStyleId };
        }
        internal override void CollectPoints(List<XYZ> points, Transform transform) { points.AddRange(this.vertices.Select(transform.OfPoint)); }
    }

    public partial class MeshTriangle : APIObject
    {
        private readonly Mesh mesh; private readonly int[] index;
        internal MeshTriangle(Mesh mesh, int[] index) { this.mesh = mesh; this.index = index; }
        public uint get_Index(int idx) { return (uint)this.index[idx]; }
        public XYZ get_Vertex(int idx) { return this.mesh.vertices[this.index[idx]]; }
    }

    /// <summary>Geometry of an element: a list of geometry objects.</summary>
    public partial class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> objects = new List<GeometryObject>();
        internal GeometryElement() { }
        internal void Add(GeometryObject o) { this.objects.Add(o); }
        public IEnumerator<GeometryObject> GetEnumerator() { return this.objects.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.objects.GetEnumerator(); }
        internal GeometryElement GetTransformed(Transform transform) { return (GeometryElement)this.Transformed(transform); }
        internal override GeometryObject Transformed(Transform t) { var g = new GeometryElement(); foreach (var o in this.objects) g.Add(o.Transformed(t)); return g; }
        internal override void CollectPoints(List<XYZ> points, Transform transform) { foreach (var o in this.objects) o.CollectPoints(points, transform); }

        /// <summary>Every solid, instances expanded.</summary>
        internal IEnumerable<Solid> AllSolids(Transform transform)
        {
            foreach (var o in this.objects)
            {
                if (o is Solid s) yield return transform.IsIdentity ? s : (Solid)s.Transformed(transform);
                else if (o is GeometryInstance gi) foreach (var x in gi.symbolGeometry.AllSolids(transform * gi.transform)) yield return x;
                else if (o is GeometryElement ge) foreach (var x in ge.AllSolids(transform)) yield return x;
            }
        }
    }

    /// <summary>An instance of a symbol's geometry placed by a transform.</summary>
    public partial class GeometryInstance : GeometryObject
    {
        internal readonly GeometryElement symbolGeometry;
        internal readonly Transform transform;
        internal GeometryInstance(GeometryElement symbolGeometry, Transform transform) { this.symbolGeometry = symbolGeometry; this.transform = transform; }
        public GeometryElement GetInstanceGeometry() { return this.symbolGeometry.GetTransformed(this.transform); }
        internal override GeometryObject Transformed(Transform t) { return new GeometryInstance(this.symbolGeometry, t * this.transform); }
        internal override void CollectPoints(List<XYZ> points, Transform transform) { this.symbolGeometry.CollectPoints(points, transform * this.transform); }
    }

    /// <summary>Options for reading geometry.</summary>
    public partial class Options : APIObject
    {
        internal Options() { }
        /// <summary>
        /// In this stub all four settings are stored behind private getters and nothing reads them,
        /// so they have no effect on the geometry handed out. In Revit, DetailLevel, View and
        /// IncludeNonVisibleObjects change which geometry get_Geometry returns, and
        /// ComputeReferences decides whether faces and edges carry references.
        /// </summary>
        public ViewDetailLevel DetailLevel { private get; set; } = ViewDetailLevel.Medium;
        public View View { private get; set; }
        public bool ComputeReferences { private get; set; }
        public bool IncludeNonVisibleObjects { private get; set; }
    }

    public partial class Reference : APIObject
    {
        internal string stableRepresentation;
        internal Reference(Element element) { this.ElementId = element.Id; }
        internal Reference(ElementId id) { this.ElementId = id; }
        internal ElementId ElementId { get; }
    }

    public static partial class SolidUtils
    {
        /// <summary>The solid split into its connected parts (faces sharing vertices).</summary>
        public static IList<Solid> SplitVolumes(Solid solid)
        {
            var parts = new List<List<Face>>();
            var remaining = solid.faces.ToList();
            while (remaining.Count > 0)
            {
                var part = new List<Face> { remaining[0] }; remaining.RemoveAt(0);
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    foreach (var f in remaining.ToList())
                        if (part.Any(p => SharesVertex(p, f))) { part.Add(f); remaining.Remove(f); grown = true; }
                }
                parts.Add(part);
            }
            return parts.Select(p => new Solid(p)).ToList();
        }
        private static bool SharesVertex(Face a, Face b) { return a.loops.SelectMany(l => l).Any(p => b.loops.SelectMany(l => l).Any(q => q.IsAlmostEqualTo(p, 1e-6))); }
    }
}
