// Stand-in for the DotCAD.Math library (no registry serves it): members SelveFen calls, written from their callers.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace DotCAD.Math
{
    /// <summary>List of 2D points, mostly a closed polygon (last point not repeated).</summary>
    public partial class Point2DArray : List<Point2D>
    {
        public Point2DArray() { }
        internal Point2DArray(IEnumerable<Point2D> points) : base(points) { }

        public void Add(Point2DArray points) { AddRange(points); }

        public Point2D Maximum()
        {
            Point2D r = this[0];
            foreach (Point2D p in this) r.Maximize(p);
            return r;
        }

        public Point2D Minimum()
        {
            Point2D r = this[0];
            foreach (Point2D p in this) r.Minimize(p);
            return r;
        }

        public bool IsClockwise() => Polygon2D.SignedArea(this) < 0.0;

        public bool IsNear(Point2DArray points)
        {
            if (points == null || points.Count != Count) return false;
            for (int i = 0; i < Count; i++)
                if (!this[i].IsNear(points[i])) return false;
            return true;
        }

        public SpatialResult Spatial(Point2D point) => Polygon2D.Spatial(this, point, Calc.PointTolerance);

        /// <summary>
        /// The polygon offset by distance (outwards when positive, inwards when negative), every
        /// edge moved parallel to itself; the vertices keep their order and orientation.
        /// </summary>
        public Point2DArray Expend(double distance)
        {
            Point2DArray r = new Point2DArray();
            int n = Count;
            if (n < 3) { r.AddRange(this); return r; }
            // The outward normal of edge (dx, dy) is (dy, -dx) on a counter-clockwise polygon.
            double side = IsClockwise() ? -1.0 : 1.0;
            for (int i = 0; i < n; i++)
            {
                Point2D prev = this[(i + n - 1) % n], cur = this[i], next = this[(i + 1) % n];
                Point2D d0 = Polygon2D.Unit(cur - prev), d1 = Polygon2D.Unit(next - cur);
                Point2D n0 = new Point2D(d0.Y, -d0.X) * side, n1 = new Point2D(d1.Y, -d1.X) * side;
                double cross = d0.X * d1.Y - d0.Y * d1.X;
                if (System.Math.Abs(cross) < 1e-9)
                {
                    r.Add(cur + n0 * distance);
                    continue;
                }
                // Crossing of the two offset edge lines.
                Point2D a = cur + n0 * distance, b = cur + n1 * distance;
                double t = ((b.X - a.X) * d1.Y - (b.Y - a.Y) * d1.X) / cross;
                r.Add(a + d0 * t);
            }
            return r;
        }

        /// <summary>
        /// Removes points that lie on the straight run between their neighbours: the turn there is
        /// within tolerance (1 - cos of the turn angle), or, when distance is given, the point is
        /// not farther than distance from the line through its neighbours.
        /// </summary>
        public void RemoveOnLinePoint(bool isClosed, double tolerance, double distance = 0.0)
        {
            bool removed = true;
            while (removed && Count > 2)
            {
                removed = false;
                int start = isClosed ? 0 : 1, end = isClosed ? Count : Count - 1;
                for (int i = start; i < end && Count > 2; i++)
                {
                    int n = Count;
                    Point2D a = this[(i + n - 1) % n], b = this[i % n], c = this[(i + 1) % n];
                    Point2D u = Polygon2D.Unit(b - a), v = Polygon2D.Unit(c - b);
                    double dot = u.X * v.X + u.Y * v.Y;
                    bool onLine = (u.X != 0 || u.Y != 0) && (v.X != 0 || v.Y != 0) && 1.0 - dot <= tolerance;
                    if (!onLine && distance > 0.0 && Polygon2D.Dot(b - a, c - a) > 0 && Polygon2D.Dot(b - c, a - c) > 0)
                        onLine = Polygon2D.DistanceToLine(b, a, c) <= distance;
                    if (onLine || b.IsNear(a))
                    {
                        RemoveAt(i % n);
                        removed = true;
                        i--;
                    }
                }
            }
        }

        /// <summary>Removes spikes: points where the outline turns straight back on itself, and repeated points.</summary>
        public void RemovePricklePoint(bool isClosed)
        {
            bool removed = true;
            while (removed && Count > 2)
            {
                removed = false;
                int n = Count;
                int start = isClosed ? 0 : 1, end = isClosed ? n : n - 1;
                for (int i = start; i < end; i++)
                {
                    Point2D a = this[(i + n - 1) % n], b = this[i], c = this[(i + 1) % n];
                    if (b.IsNear(a))
                    {
                        RemoveAt(i);
                        removed = true;
                        break;
                    }
                    Point2D u = Polygon2D.Unit(b - a), v = Polygon2D.Unit(c - b);
                    if (u.X * v.X + u.Y * v.Y < -1.0 + 1e-9)
                    {
                        RemoveAt(i);
                        removed = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether the polygon is a rectangle (collinear points aside). The rectangle lies in
        /// the XY plane (Normal = Z); Vector is the side direction nearest +X, Width runs along it.
        /// </summary>
        public bool TryGetRectangle(ref Rectangle rectangle)
        {
            Point2DArray p = new Point2DArray(this);
            p.RemoveOnLinePoint(true, 1e-9);
            if (p.Count != 4) return false;
            for (int i = 0; i < 4; i++)
            {
                Point2D d0 = p[(i + 1) % 4] - p[i], d1 = p[(i + 2) % 4] - p[(i + 1) % 4];
                if (!Calc.IsNearZero(Polygon2D.Dot(Polygon2D.Unit(d0), Polygon2D.Unit(d1)))) return false;
            }
            Point2D s0 = p[1] - p[0], s1 = p[2] - p[1];
            Point2D u = Polygon2D.Unit(s0), v = Polygon2D.Unit(s1);
            double w = Polygon2D.Length(s0), h = Polygon2D.Length(s1);
            // Canonical direction: of the four side directions, the one closest to +X.
            Point2D[] candidates = { u, u * -1.0, v, v * -1.0 };
            Point2D best = candidates[0];
            foreach (Point2D c in candidates)
                if (c.X > best.X + 1e-12 || (System.Math.Abs(c.X - best.X) <= 1e-12 && c.Y > best.Y)) best = c;
            bool alongU = System.Math.Abs(Polygon2D.Dot(best, u)) > 0.5;
            Point2D center = (p[0] + p[2]) * 0.5;
            rectangle.Center = new Point(center.X, center.Y, 0);
            rectangle.Normal = Point.ZVector;
            rectangle.Vector = new Point(best.X, best.Y, 0);
            rectangle.Width = alongU ? w : h;
            rectangle.Height = alongU ? h : w;
            return true;
        }

        /// <summary>Smallest rectangle with sides along xVector and yVector that holds every point.</summary>
        public Rectangle GetRectangleIncludeVector(Point2D xVector, Point2D yVector)
        {
            Point2D ux = Polygon2D.Unit(xVector), uy = Polygon2D.Unit(yVector);
            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            foreach (Point2D p in this)
            {
                double x = Polygon2D.Dot(p, ux), y = Polygon2D.Dot(p, uy);
                minX = System.Math.Min(minX, x); maxX = System.Math.Max(maxX, x);
                minY = System.Math.Min(minY, y); maxY = System.Math.Max(maxY, y);
            }
            Point2D c = ux * ((minX + maxX) * 0.5) + uy * ((minY + maxY) * 0.5);
            Rectangle r = new Rectangle();
            r.Center = new Point(c.X, c.Y, 0);
            r.Normal = Point.ZVector;
            r.Vector = new Point(ux.X, ux.Y, 0);
            r.Width = maxX - minX;
            r.Height = maxY - minY;
            return r;
        }

        /// <summary>
        /// Splits an outline that touches or crosses itself into simple outer loops; holes that
        /// the outline encloses go to interiors under the index of their outer loop. Outer loops
        /// run clockwise when clockwise is true, else counter-clockwise; holes run the other way.
        /// </summary>
        public Point2DArrayArray DivideTwist(bool clockwise, Dictionary<int, Point2DArrayArray> interiors)
        {
            Point2DArrayArray result = new Point2DArrayArray();
            PolyTreeD tree = new PolyTreeD();
            Clipper.BooleanOp(ClipType.Union, new PathsD { Polygon2D.ToPath(this) }, null, tree, FillRule.NonZero, Polygon2D.Precision);
            Polygon2D.CollectOuters(tree, clockwise, result, interiors);
            return result;
        }
    }

    /// <summary>List of 2D polygons.</summary>
    public partial class Point2DArrayArray : List<Point2DArray>
    {
        public Point2DArrayArray() { }
    }

    /// <summary>2D polygon helpers shared by the point lists and Polyface.</summary>
    internal static class Polygon2D
    {
        internal const int Precision = 6;

        internal static double Dot(Point2D a, Point2D b) => a.X * b.X + a.Y * b.Y;
        internal static double Length(Point2D a) => System.Math.Sqrt(a.X * a.X + a.Y * a.Y);
        internal static Point2D Unit(Point2D a)
        {
            double l = Length(a);
            return l < Calc.ZeroTolerance ? new Point2D() : new Point2D(a.X / l, a.Y / l);
        }

        internal static double DistanceToLine(Point2D p, Point2D a, Point2D b)
        {
            Point2D d = b - a;
            double l = Length(d);
            if (l < Calc.ZeroTolerance) return Length(p - a);
            return System.Math.Abs(d.X * (p.Y - a.Y) - d.Y * (p.X - a.X)) / l;
        }

        internal static double DistanceToSegment(Point2D p, Point2D a, Point2D b)
        {
            Point2D d = b - a;
            double l2 = Dot(d, d);
            if (l2 < 1e-24) return Length(p - a);
            double t = System.Math.Max(0.0, System.Math.Min(1.0, Dot(p - a, d) / l2));
            return Length(p - (a + d * t));
        }

        /// <summary>Signed area (shoelace): positive for counter-clockwise.</summary>
        internal static double SignedArea(IList<Point2D> p)
        {
            double s = 0.0;
            for (int i = 0; i < p.Count; i++)
            {
                Point2D a = p[i], b = p[(i + 1) % p.Count];
                s += a.X * b.Y - b.X * a.Y;
            }
            return s * 0.5;
        }

        internal static SpatialResult Spatial(IList<Point2D> polygon, Point2D point, double tolerance)
        {
            int n = polygon.Count;
            for (int i = 0; i < n; i++)
                if (Length(polygon[i] - point) <= tolerance) return SpatialResult.OnLine | SpatialResult.Vertex;
            for (int i = 0; i < n; i++)
                if (DistanceToSegment(point, polygon[i], polygon[(i + 1) % n]) <= tolerance) return SpatialResult.OnLine | SpatialResult.Edge;
            // Even-odd ray casting towards +X.
            bool inside = false;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Point2D a = polygon[i], b = polygon[j];
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside ? SpatialResult.Inside : SpatialResult.Outside;
        }

        /// <summary>True when two non-adjacent edges of the closed polygon cross each other.</summary>
        internal static bool IsSelfCrossing(IList<Point2D> p)
        {
            int n = p.Count;
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (j == i + 1 || (i == 0 && j == n - 1)) continue;
                    if (SegmentsCross(p[i], p[(i + 1) % n], p[j], p[(j + 1) % n])) return true;
                }
            return false;
        }

        private static bool SegmentsCross(Point2D a, Point2D b, Point2D c, Point2D d)
        {
            double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            return ((d1 > 1e-9 && d2 < -1e-9) || (d1 < -1e-9 && d2 > 1e-9)) && ((d3 > 1e-9 && d4 < -1e-9) || (d3 < -1e-9 && d4 > 1e-9));
        }

        private static double Cross(Point2D o, Point2D a, Point2D b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);

        internal static PathD ToPath(IList<Point2D> points)
        {
            PathD path = new PathD(points.Count);
            foreach (Point2D p in points) path.Add(new PointD(p.X, p.Y));
            return path;
        }

        internal static Point2DArray FromPath(PathD path, bool clockwise)
        {
            Point2DArray r = new Point2DArray();
            foreach (PointD p in path) r.Add(new Point2D(p.x, p.y));
            if (r.IsClockwise() != clockwise) r.Reverse();
            return r;
        }

        /// <summary>Outer loops of a clipping result (at every depth), each with its holes.</summary>
        internal static void CollectOuters(PolyPathD node, bool clockwise, Point2DArrayArray outers, Dictionary<int, Point2DArrayArray> holes)
        {
            for (int i = 0; i < node.Count; i++)
            {
                PolyPathD outer = node[i];
                int index = outers.Count;
                outers.Add(FromPath(outer.Polygon, clockwise));
                for (int j = 0; j < outer.Count; j++)
                {
                    PolyPathD hole = outer[j];
                    if (holes != null)
                    {
                        if (!holes.TryGetValue(index, out Point2DArrayArray list)) holes[index] = list = new Point2DArrayArray();
                        list.Add(FromPath(hole.Polygon, !clockwise));
                    }
                    CollectOuters(hole, clockwise, outers, holes);
                }
            }
        }
    }
}
