// Stand-in for the DotCAD.Math library (no registry serves it): members SelveFen calls, written from their callers.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace DotCAD.Math
{
    /// <summary>
    /// Planar polygon: Vertexs are 2D coordinates in the frame at Point with X = Vector,
    /// Y = Normal x Vector.
    /// </summary>
    public partial class Polyface
    {
        public Point Point;
        public Point Normal;
        public Point Vector;
        private readonly Point2DArray vertexs = new Point2DArray();

        public Point2DArray Vertexs => vertexs;

        private Point YVector => Point.Cross(Normal, Vector).UnitVector();

        public void Copy(Polyface source)
        {
            Point = source.Point;
            Normal = source.Normal;
            Vector = source.Vector;
            vertexs.Clear();
            vertexs.AddRange(source.vertexs);
        }

        private Polyface CreateSameFrame(Point2DArray points)
        {
            Polyface r = new Polyface { Point = Point, Normal = Normal, Vector = Vector };
            r.vertexs.AddRange(points);
            return r;
        }

        private Point ToWorld(Point2D p) => Point + Vector.UnitVector() * p.X + YVector * p.Y;

        /// <summary>The vertices in model coordinates.</summary>
        public PointArray GetPoints()
        {
            PointArray r = new PointArray();
            foreach (Point2D p in vertexs) r.Add(ToWorld(p));
            return r;
        }

        /// <summary>Replaces the vertices by the points projected into this polyface's frame.</summary>
        public void SetPoints(PointArray points)
        {
            vertexs.Clear();
            vertexs.AddRange(CreateOpeningPoints(points, Point, Normal, Vector));
        }

        /// <summary>The points projected into the frame at center with X = vector, Y = normal x vector.</summary>
        public static Point2DArray CreateOpeningPoints(PointArray points, Point center, Point normal, Point vector)
        {
            Point x = vector.UnitVector(), y = Point.Cross(normal, vector).UnitVector();
            Point2DArray r = new Point2DArray();
            foreach (Point p in points) r.Add(new Point2D(Point.Dot(p - center, x), Point.Dot(p - center, y)));
            return r;
        }

        public void Move(Point vector) { Point += vector; }
        public void Rotate(Matrix matrix) { Point *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }

        /// <summary>Recognises a rectangle; the result is in model coordinates.</summary>
        public bool TryGetRectangle(out Rectangle rectangle)
        {
            rectangle = new Rectangle();
            Rectangle local = new Rectangle();
            if (!vertexs.TryGetRectangle(ref local)) return false;
            rectangle.Center = ToWorld(new Point2D(local.Center.X, local.Center.Y));
            rectangle.Normal = Normal;
            rectangle.Vector = Vector.UnitVector() * local.Vector.X + YVector * local.Vector.Y;
            rectangle.Width = local.Width;
            rectangle.Height = local.Height;
            return true;
        }

        /// <summary>Recognises a polygon whose vertices (at least twelve) all lie on one circle.</summary>
        public bool TryGetCircle(out Circle circle)
        {
            circle = new Circle();
            Point2DArray p = new Point2DArray(vertexs);
            p.RemovePricklePoint(true);
            if (p.Count < 12) return false;
            Point2D c = new Point2D();
            foreach (Point2D v in p) c += v;
            c = c * (1.0 / p.Count);
            double radius = 0.0;
            foreach (Point2D v in p) radius += Polygon2D.Length(v - c);
            radius /= p.Count;
            if (radius < Calc.PointTolerance) return false;
            foreach (Point2D v in p)
                if (System.Math.Abs(Polygon2D.Length(v - c) - radius) > System.Math.Max(Calc.PointTolerance, radius * 1e-3)) return false;
            circle.Center = ToWorld(c);
            circle.Normal = Normal;
            circle.Vector = Vector;
            circle.Radius = radius;
            return true;
        }

        /// <summary>Recognises an H section (12 corners, flanges across the Height direction).</summary>
        public bool TryGetShapeOfHType(out ShapeOfHType shape)
        {
            shape = new ShapeOfHType();
            Point2DArray p = new Point2DArray(vertexs);
            p.RemoveOnLinePoint(true, 1e-9);
            if (p.Count != 12) return false;
            Point2D u = Polygon2D.Unit(p[1] - p[0]);
            Point2D v = new Point2D(-u.Y, u.X);
            // Candidate directions for Vector, the one nearest +X first.
            List<Point2D> candidates = new List<Point2D> { u, v, u * -1.0, v * -1.0 };
            candidates.Sort((a, b) => b.X.CompareTo(a.X));
            foreach (Point2D x in candidates)
            {
                Point2D y = new Point2D(-x.Y, x.X);
                List<double> xs = new List<double>(), ys = new List<double>();
                foreach (Point2D q in p)
                {
                    AddDistinct(xs, Polygon2D.Dot(q, x));
                    AddDistinct(ys, Polygon2D.Dot(q, y));
                }
                if (xs.Count != 4 || ys.Count != 4) continue;
                xs.Sort(); ys.Sort();
                double width = xs[3] - xs[0], height = ys[3] - ys[0];
                double web = xs[2] - xs[1], flange = ys[1] - ys[0];
                if (!Calc.IsNearValue(ys[3] - ys[2], flange) || !Calc.IsNearValue(xs[1] - xs[0], xs[3] - xs[2])) continue;
                Point2D center = x * ((xs[0] + xs[3]) * 0.5) + y * ((ys[0] + ys[3]) * 0.5);
                ShapeOfHType candidate = new ShapeOfHType
                {
                    BasePoint = new Point(center.X, center.Y, 0),
                    Normal = Point.ZVector,
                    Vector = new Point(x.X, x.Y, 0),
                    Width = width,
                    Height = height,
                    FlangeWidth = web,
                    FlangeHeight = flange,
                };
                PointArray outline = candidate.Edges;
                bool all = true;
                foreach (Point2D q in p)
                {
                    bool found = false;
                    foreach (Point e in outline)
                        if (e.IsNear(new Point(q.X, q.Y, 0))) { found = true; break; }
                    if (!found) { all = false; break; }
                }
                if (!all) continue;
                shape.BasePoint = ToWorld(center);
                shape.Normal = Normal;
                shape.Vector = Vector.UnitVector() * x.X + YVector * x.Y;
                shape.Width = width;
                shape.Height = height;
                shape.FlangeWidth = web;
                shape.FlangeHeight = flange;
                return true;
            }
            return false;
        }

        private static void AddDistinct(List<double> values, double value)
        {
            foreach (double d in values)
                if (System.Math.Abs(d - value) <= Calc.PointTolerance) return;
            values.Add(value);
        }

        /// <summary>
        /// Cuts the openings out of this polygon. Each remaining piece is one polyface in this frame,
        /// turning the same way as this one. Holes left wholly inside a piece go to interiors under
        /// the piece's index; without interiors they are joined to the piece's outline by a cut.
        /// </summary>
        public List<Polyface> Opening(List<Point2DArray> openings, Dictionary<int, Point2DArrayArray> interiors)
        {
            PathsD clip = new PathsD();
            foreach (Point2DArray o in openings) clip.Add(Positive(o));
            return Clip(ClipType.Difference, clip, interiors);
        }

        /// <summary>
        /// Joins the other polygons to this one. Each joined outline is one polyface in this frame;
        /// holes enclosed by an outline go to interiors under its index (joined to the outline by a
        /// cut when interiors is null).
        /// </summary>
        public List<Polyface> Combine(List<Point2DArray> others, Dictionary<int, Point2DArrayArray> interiors)
        {
            PathsD clip = new PathsD();
            foreach (Point2DArray o in others) clip.Add(Positive(o));
            return Clip(ClipType.Union, clip, interiors);
        }

        private static PathD Positive(Point2DArray points)
        {
            PathD path = Polygon2D.ToPath(points);
            return Clipper.IsPositive(path) ? path : Clipper.ReversePath(path);
        }

        private List<Polyface> Clip(ClipType type, PathsD clip, Dictionary<int, Point2DArrayArray> interiors)
        {
            bool clockwise = vertexs.IsClockwise();
            PolyTreeD tree = new PolyTreeD();
            Clipper.BooleanOp(type, new PathsD { Positive(vertexs) }, clip, tree, FillRule.NonZero, Polygon2D.Precision);
            Point2DArrayArray outers = new Point2DArrayArray();
            Dictionary<int, Point2DArrayArray> holes = new Dictionary<int, Point2DArrayArray>();
            Polygon2D.CollectOuters(tree, clockwise, outers, holes);
            List<Polyface> result = new List<Polyface>();
            for (int i = 0; i < outers.Count; i++)
            {
                Point2DArray outline = outers[i];
                if (holes.TryGetValue(i, out Point2DArrayArray h))
                {
                    if (interiors != null) interiors[i] = h;
                    else foreach (Point2DArray hole in h) outline = Bridge(outline, hole);
                }
                result.Add(CreateSameFrame(outline));
            }
            return result;
        }

        /// <summary>Joins a hole (turning the other way) to an outline by a cut between their nearest visible vertices.</summary>
        private static Point2DArray Bridge(Point2DArray outline, Point2DArray hole)
        {
            int bestO = -1, bestH = -1;
            double best = double.MaxValue;
            for (int i = 0; i < outline.Count; i++)
                for (int j = 0; j < hole.Count; j++)
                {
                    double d = Polygon2D.Length(outline[i] - hole[j]);
                    if (d >= best || CrossesAny(outline, outline[i], hole[j]) || CrossesAny(hole, outline[i], hole[j])) continue;
                    best = d; bestO = i; bestH = j;
                }
            if (bestO < 0) { bestO = 0; bestH = 0; }
            Point2DArray r = new Point2DArray();
            for (int i = 0; i <= bestO; i++) r.Add(outline[i]);
            for (int j = 0; j <= hole.Count; j++) r.Add(hole[(bestH + j) % hole.Count]);
            for (int i = bestO; i < outline.Count; i++) r.Add(outline[i]);
            return r;
        }

        private static bool CrossesAny(Point2DArray loop, Point2D a, Point2D b)
        {
            for (int i = 0; i < loop.Count; i++)
            {
                Point2D c = loop[i], d = loop[(i + 1) % loop.Count];
                if (c.IsNear(a) || c.IsNear(b) || d.IsNear(a) || d.IsNear(b)) continue;
                double d1 = Side(c, d, a), d2 = Side(c, d, b), d3 = Side(a, b, c), d4 = Side(a, b, d);
                if (d1 * d2 < 0 && d3 * d4 < 0) return true;
            }
            return false;
        }

        private static double Side(Point2D o, Point2D a, Point2D b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
    }
}
