// Stand-in for the DotCAD.Math library (no registry serves it): members SelveFen calls, written from their callers.
using System;
using System.Collections.Generic;

namespace DotCAD.Math
{
    /// <summary>Segment from S to E.</summary>
    public partial struct Line
    {
        public Point S;
        public Point E;

        public Line(Point s, Point e) { S = s; E = e; }

        /// <summary>Unit direction from S to E.</summary>
        public Point Vector => (E - S).UnitVector();
        public Point Middle => (S + E) * 0.5;
        public double Length() => (E - S).Length();
        public void Move(Point vector) { S += vector; E += vector; }
        public void Rotate(Matrix matrix) { S *= matrix; E *= matrix; }

        /// <summary>Foot of the perpendicular from point on the line through S and E.</summary>
        public Point Project(Point point)
        {
            Point v = Vector;
            return v.IsEmpty() ? S : S + v * Point.Dot(point - S, v);
        }

        /// <summary>Distance in XY from p to the segment a-b.</summary>
        public static double DistanceXY(Point a, Point b, Point p) => Polygon2D.DistanceToSegment(new Point2D(p.X, p.Y), new Point2D(a.X, a.Y), new Point2D(b.X, b.Y));
    }

    /// <summary>Circular arc: angles in degrees, measured from Vector towards YVector = Normal x Vector.</summary>
    public partial struct Arc
    {
        public Point Center;
        public Point Normal;
        public Point Vector;
        public double Radius;
        public double StartAngle;
        public double SweepAngle;

        public Point YVector => Point.Cross(Normal, Vector).UnitVector();
        private Point GetPoint(double angle)
        {
            double a = Angle.ToRadian(angle);
            return Center + Vector.UnitVector() * (Radius * System.Math.Cos(a)) + YVector * (Radius * System.Math.Sin(a));
        }
        public Point S => GetPoint(StartAngle);
        public Point E => GetPoint(StartAngle + SweepAngle);
        public double Length() => Radius * Angle.ToRadian(System.Math.Abs(SweepAngle));

        /// <summary>The arc split into count equal parts: count + 1 points from S to E.</summary>
        public PointArray Divide(int count)
        {
            PointArray r = new PointArray();
            if (count < 1) count = 1;
            for (int i = 0; i <= count; i++) r.Add(GetPoint(StartAngle + SweepAngle * i / count));
            return r;
        }

        /// <summary>Nearest point of the arc's circle to point.</summary>
        public Point Project(Point point)
        {
            Point n = Normal.UnitVector();
            Point d = point - Center;
            d -= n * Point.Dot(d, n);
            if (d.Length() < Calc.ZeroTolerance) return S;
            return Center + d.UnitVector() * Radius;
        }

        public void Move(Point vector) { Center += vector; }
        public void Rotate(Matrix matrix) { Center *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }
    }

    public partial struct Circle
    {
        public Point Center;
        public Point Normal;
        public Point Vector;
        public double Radius;

        public void Move(Point vector) { Center += vector; }
        public void Rotate(Matrix matrix) { Center *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }
    }

    /// <summary>Ellipse: XRadius along Vector, YRadius along Normal x Vector.</summary>
    public partial struct Ellipse
    {
        public Point Center;
        public Point Normal;
        public Point Vector;
        public double XRadius;
        public double YRadius;

        internal const int DivideCount = 36;

        internal static Point GetPoint(Point center, Point normal, Point vector, double xRadius, double yRadius, double angle)
        {
            double a = Angle.ToRadian(angle);
            Point y = Point.Cross(normal, vector).UnitVector();
            return center + vector.UnitVector() * (xRadius * System.Math.Cos(a)) + y * (yRadius * System.Math.Sin(a));
        }

        /// <summary>Points of the closed ellipse, every 10 degrees (the start point is not repeated).</summary>
        public PointArray Divide()
        {
            PointArray r = new PointArray();
            for (int i = 0; i < DivideCount; i++) r.Add(GetPoint(Center, Normal, Vector, XRadius, YRadius, 360.0 * i / DivideCount));
            return r;
        }

        public void Move(Point vector) { Center += vector; }
        public void Rotate(Matrix matrix) { Center *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }
    }

    /// <summary>Elliptic arc; the angles (degrees) are parametric angles from Vector.</summary>
    public partial struct EllipseArc
    {
        public Point Center;
        public Point Normal;
        public Point Vector;
        public double XRadius;
        public double YRadius;
        public double StartAngle;
        public double SweepAngle;

        public Point S => Ellipse.GetPoint(Center, Normal, Vector, XRadius, YRadius, StartAngle);
        public Point E => Ellipse.GetPoint(Center, Normal, Vector, XRadius, YRadius, StartAngle + SweepAngle);

        private double ParameterOf(Point point)
        {
            Point d = point - Center;
            Point y = Point.Cross(Normal, Vector).UnitVector();
            double x = Point.Dot(d, Vector.UnitVector()) / XRadius, yy = Point.Dot(d, y) / YRadius;
            return Angle.ToDegree(System.Math.Atan2(yy, x));
        }

        /// <summary>Sets StartAngle and SweepAngle (end angle minus start angle) from the two end points.</summary>
        public void SetAngle(Point start, Point end)
        {
            StartAngle = ParameterOf(start);
            SweepAngle = ParameterOf(end) - StartAngle;
        }

        /// <summary>Points from S to E, one every 10 degrees of sweep at most.</summary>
        public PointArray Divide()
        {
            int count = System.Math.Max(1, (int)System.Math.Ceiling(System.Math.Abs(SweepAngle) / (360.0 / Ellipse.DivideCount)));
            PointArray r = new PointArray();
            for (int i = 0; i <= count; i++) r.Add(Ellipse.GetPoint(Center, Normal, Vector, XRadius, YRadius, StartAngle + SweepAngle * i / count));
            return r;
        }

        /// <summary>Nearest point of the ellipse to point (projected into its plane first).</summary>
        public Point Project(Point point)
        {
            double t = ParameterOf(point);
            // Newton refinement of the parametric angle, starting from the scaled angle.
            Point y = Point.Cross(Normal, Vector).UnitVector();
            Point d = point - Center;
            double px = Point.Dot(d, Vector.UnitVector()), py = Point.Dot(d, y);
            double a = Angle.ToRadian(t);
            for (int i = 0; i < 20; i++)
            {
                double c = System.Math.Cos(a), s = System.Math.Sin(a);
                double f = (YRadius * YRadius - XRadius * XRadius) * c * s + XRadius * px * s - YRadius * py * c;
                double df = (YRadius * YRadius - XRadius * XRadius) * (c * c - s * s) + XRadius * px * c + YRadius * py * s;
                if (System.Math.Abs(df) < 1e-15) break;
                double step = f / df;
                a -= step;
                if (System.Math.Abs(step) < 1e-12) break;
            }
            return Ellipse.GetPoint(Center, Normal, Vector, XRadius, YRadius, Angle.ToDegree(a));
        }

        public void Move(Point vector) { Center += vector; }
        public void Rotate(Matrix matrix) { Center *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }
    }

    /// <summary>Plane through Point with Normal.</summary>
    public partial struct Plane
    {
        public Point Point;
        public Point Normal;

        public Point Center => Point;

        /// <summary>Where the line through point along direction meets the plane (planePoint, planeNormal).</summary>
        public static Point Project(Point planePoint, Point planeNormal, Point point, Point direction)
        {
            double den = Point.Dot(direction, planeNormal);
            if (System.Math.Abs(den) < Calc.ZeroTolerance)
            {
                // Direction parallel to the plane: the foot of the perpendicular instead.
                Point n = planeNormal.UnitVector();
                return point - n * Point.Dot(point - planePoint, n);
            }
            return point + direction * (Point.Dot(planePoint - point, planeNormal) / den);
        }
    }

    /// <summary>
    /// Oriented box: Center is the middle of the bottom face, Width runs along Vector, Height
    /// along YVector = Normal x Vector, Depth along Normal.
    /// </summary>
    public partial struct Box
    {
        public Point Center;
        public Point Normal;
        public Point Vector;
        public double Width;
        public double Height;
        public double Depth;

        public Point YVector => Point.Cross(Normal, Vector).UnitVector();
        /// <summary>Middle of the box.</summary>
        public Point Median => Center + Normal.UnitVector() * (Depth * 0.5);

        public bool IsEmpty() => Width == 0.0 && Height == 0.0 && Depth == 0.0;

        /// <summary>
        /// Face plane with its outward normal: 0 top (+Normal), 1 bottom, 2 +YVector side, 3 -Vector
        /// side, 4 -YVector side, 5 +Vector side.
        /// </summary>
        public Plane get_Plane(int index)
        {
            Point n = Normal.UnitVector(), x = Vector.UnitVector(), y = YVector, m = Median;
            Plane p = new Plane();
            switch (index)
            {
                case 0: p.Point = Center + n * Depth; p.Normal = n; break;
                case 1: p.Point = Center; p.Normal = -n; break;
                case 2: p.Point = m + y * (Height * 0.5); p.Normal = y; break;
                case 3: p.Point = m - x * (Width * 0.5); p.Normal = -x; break;
                case 4: p.Point = m - y * (Height * 0.5); p.Normal = -y; break;
                case 5: p.Point = m + x * (Width * 0.5); p.Normal = x; break;
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
            return p;
        }

        /// <summary>The eight corners: bottom face counter-clockwise, then the top face.</summary>
        public PointArray GetEdges()
        {
            Point n = Normal.UnitVector() * Depth, x = Vector.UnitVector() * (Width * 0.5), y = YVector * (Height * 0.5);
            PointArray r = new PointArray { Center - x - y, Center + x - y, Center + x + y, Center - x + y };
            for (int i = 0; i < 4; i++) r.Add(r[i] + n);
            return r;
        }

        /// <summary>Grows the box, keeping its axes, until it holds every point.</summary>
        public void ExpandArea(PointArray points)
        {
            Point n = Normal.UnitVector(), x = Vector.UnitVector(), y = YVector;
            double minX = -Width * 0.5, maxX = Width * 0.5, minY = -Height * 0.5, maxY = Height * 0.5, minZ = 0.0, maxZ = Depth;
            foreach (Point p in points)
            {
                Point d = p - Center;
                double px = Point.Dot(d, x), py = Point.Dot(d, y), pz = Point.Dot(d, n);
                minX = System.Math.Min(minX, px); maxX = System.Math.Max(maxX, px);
                minY = System.Math.Min(minY, py); maxY = System.Math.Max(maxY, py);
                minZ = System.Math.Min(minZ, pz); maxZ = System.Math.Max(maxZ, pz);
            }
            Center = Center + x * ((minX + maxX) * 0.5) + y * ((minY + maxY) * 0.5) + n * minZ;
            Width = maxX - minX;
            Height = maxY - minY;
            Depth = maxZ - minZ;
        }

        /// <summary>The smallest box with the given axes that holds this box.</summary>
        public Box GetSameBox(Point normal, Point vector)
        {
            Box r = new Box();
            r.Normal = normal.UnitVector();
            r.Vector = vector.UnitVector();
            PointArray edges = GetEdges();
            r.Center = edges[0];
            r.ExpandArea(edges);
            return r;
        }

        public void Move(Point vector) { Center += vector; }
        public void Rotate(Matrix matrix) { Center *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }
    }

    /// <summary>Rectangle: Width along Vector, Height along YVector = Normal x Vector, around Center.</summary>
    public partial struct Rectangle
    {
        public Point Center;
        public Point Normal;
        public Point Vector;
        public double Width;
        public double Height;

        internal Point YVector => Point.Cross(Normal, Vector).UnitVector();
        /// <summary>Middle of the left side (towards -Vector).</summary>
        public Point Left => Center - Vector.UnitVector() * (Width * 0.5);
        public Point Right => Center + Vector.UnitVector() * (Width * 0.5);
        /// <summary>Middle of the top side (towards +YVector).</summary>
        public Point Top => Center + YVector * (Height * 0.5);
        public Point Bottom => Center - YVector * (Height * 0.5);

        /// <summary>Corner: 0 left-bottom, 1 right-bottom, 2 right-top, 3 left-top (counter-clockwise about Normal).</summary>
        public Point get_Edge(int index)
        {
            Point x = Vector.UnitVector() * (Width * 0.5), y = YVector * (Height * 0.5);
            switch (index & 3)
            {
                case 0: return Center - x - y;
                case 1: return Center + x - y;
                case 2: return Center + x + y;
                default: return Center - x + y;
            }
        }

        public PointArray GetEdgePointArray() => new PointArray { get_Edge(0), get_Edge(1), get_Edge(2), get_Edge(3) };

        public void Move(Point vector) { Center += vector; }
        public void Rotate(Matrix matrix) { Center *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }
    }

    /// <summary>
    /// H section around BasePoint: Width (flange width) along Vector, Height along YVector,
    /// FlangeWidth = web thickness, FlangeHeight = flange thickness.
    /// </summary>
    public partial class ShapeOfHType
    {
        public Point BasePoint;
        public Point Normal;
        public Point Vector;
        public double Width;
        public double Height;
        public double FlangeWidth;
        public double FlangeHeight;

        internal Point YVector => Point.Cross(Normal, Vector).UnitVector();

        /// <summary>The twelve outline points, counter-clockwise from the bottom-left corner.</summary>
        public PointArray Edges
        {
            get
            {
                double w = Width * 0.5, h = Height * 0.5, t = FlangeWidth * 0.5, f = FlangeHeight;
                double[,] uv =
                {
                    { -w, -h }, { w, -h }, { w, -h + f }, { t, -h + f }, { t, h - f }, { w, h - f },
                    { w, h }, { -w, h }, { -w, h - f }, { -t, h - f }, { -t, -h + f }, { -w, -h + f },
                };
                Point x = Vector.UnitVector(), y = YVector;
                PointArray r = new PointArray();
                for (int i = 0; i < 12; i++) r.Add(BasePoint + x * uv[i, 0] + y * uv[i, 1]);
                return r;
            }
        }

        public void Move(Point vector) { BasePoint += vector; }
        public void Rotate(Matrix matrix) { BasePoint *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }
    }

    /// <summary>Hollow rectangular section around BasePoint: Width along Vector, Height along YVector, wall FlangeThickness.</summary>
    public partial class ShapeOfOType
    {
        public Point BasePoint;
        public Point Normal;
        public Point Vector;
        public double Width;
        public double Height;
        public double FlangeThickness;

        public Point YVector => Point.Cross(Normal, Vector).UnitVector();

        public void Move(Point vector) { BasePoint += vector; }
        public void Rotate(Matrix matrix) { BasePoint *= matrix; Normal = matrix.TransformVector(Normal); Vector = matrix.TransformVector(Vector); }
    }
}
