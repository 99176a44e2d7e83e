// Stand-in for the DotCAD.Math library (no registry serves it): members SelveFen calls, written from their callers.
using System;
using System.Collections.Generic;

namespace DotCAD.Math
{
    /// <summary>Result of a point-in-polygon test (flags).</summary>
    [Flags]
    public enum SpatialResult
    {
        Outside = 0,
        /// <summary>Strictly inside the polygon.</summary>
        Inside = 1,
        /// <summary>On the outline (always set together with Edge or Vertex).</summary>
        OnLine = 2,
        /// <summary>On the outline, alias of OnLine.</summary>
        OnEdge = OnLine,
        /// <summary>On the inner part of an edge.</summary>
        Edge = 4,
        /// <summary>On a vertex.</summary>
        Vertex = 8,
    }

    /// <summary>List of 3D points: a polyline, or a closed polygon (last point not repeated).</summary>
    public partial class PointArray : List<Point>
    {
        public PointArray() { }
        internal PointArray(IEnumerable<Point> points) : base(points) { }

        public void Add(PointArray points) { AddRange(points); }

        public PointArray Clone() => new PointArray(this);

        public static PointArray operator +(PointArray a, Point v)
        {
            PointArray r = a.Clone();
            r.Move(v);
            return r;
        }

        public static PointArray operator *(PointArray a, Matrix m)
        {
            PointArray r = a.Clone();
            r.Rotate(m);
            return r;
        }

        public void Move(Point vector)
        {
            for (int i = 0; i < Count; i++) this[i] = this[i] + vector;
        }

        public void Rotate(Matrix matrix)
        {
            for (int i = 0; i < Count; i++) this[i] = this[i] * matrix;
        }

        /// <summary>Sorts the points by their position along the direction vector.</summary>
        public void Sort(Point vector)
        {
            Sort((a, b) => Point.Dot(a, vector).CompareTo(Point.Dot(b, vector)));
        }

        /// <summary>Average of the points.</summary>
        public Point CenterPoint
        {
            get
            {
                Point sum = Point.Empty;
                foreach (Point p in this) sum += p;
                return Count == 0 ? sum : sum / Count;
            }
        }

        /// <summary>Same count and each point near the point at the same index.</summary>
        public bool IsNear(PointArray points)
        {
            if (points == null || points.Count != Count) return false;
            for (int i = 0; i < Count; i++)
                if (!this[i].IsNear(points[i])) return false;
            return true;
        }

        /// <summary>Removes every point near an earlier one, wherever it stands.</summary>
        public void RemoveSamePoint()
        {
            for (int i = Count - 1; i > 0; i--)
                for (int j = 0; j < i; j++)
                    if (this[i].IsNear(this[j])) { RemoveAt(i); break; }
        }

        private List<Point2D> ToXY()
        {
            List<Point2D> r = new List<Point2D>(Count);
            foreach (Point p in this) r.Add(new Point2D(p.X, p.Y));
            return r;
        }

        /// <summary>Area of the closed polygon projected on XY (always positive).</summary>
        public double AreaXY() => System.Math.Abs(Polygon2D.SignedArea(ToXY()));

        /// <summary>Where the point lies, in XY, relative to this closed polygon.</summary>
        public SpatialResult SpatialXY(Point point) => Polygon2D.Spatial(ToXY(), new Point2D(point.X, point.Y), Calc.PointTolerance);

        /// <summary>True when two edges of the closed polygon cross each other in XY.</summary>
        public bool IsCrossAreaXY() => Polygon2D.IsSelfCrossing(ToXY());

        /// <summary>
        /// Crossing points, in XY, of the polyline (closed when isClosed) with the line through p1
        /// and p2 (only the segment p1-p2 when isSegment), sorted from p1 towards p2; crossings
        /// closer than tolerance to one found before are left out. Z comes from the polygon edge.
        /// </summary>
        public PointArray GetCrossPointXY(bool isClosed, Point p1, Point p2, double tolerance, bool isSegment)
        {
            List<KeyValuePair<double, Point>> found = new List<KeyValuePair<double, Point>>();
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
            int n = isClosed ? Count : Count - 1;
            for (int i = 0; i < n; i++)
            {
                Point a = this[i], b = this[(i + 1) % Count];
                double ex = b.X - a.X, ey = b.Y - a.Y;
                double den = dx * ey - dy * ex;
                if (System.Math.Abs(den) < 1e-12) continue;
                double t = ((a.X - p1.X) * ey - (a.Y - p1.Y) * ex) / den;
                double s = ((a.X - p1.X) * dy - (a.Y - p1.Y) * dx) / den;
                if (s < -1e-9 || s > 1.0 + 1e-9) continue;
                if (isSegment && (t < -1e-9 || t > 1.0 + 1e-9)) continue;
                Point c = a + (b - a) * s;
                bool near = false;
                foreach (KeyValuePair<double, Point> f in found)
                    if (f.Value.DistanceXY(c) <= tolerance) { near = true; break; }
                if (!near) found.Add(new KeyValuePair<double, Point>(t, c));
            }
            found.Sort((x, y) => x.Key.CompareTo(y.Key));
            PointArray result = new PointArray();
            foreach (KeyValuePair<double, Point> f in found) result.Add(f.Value);
            return result;
        }
    }
}
