// Stand-in for the DotCAD.Math library (no registry serves it): members SelveFen calls, written from their callers.
using System;

namespace DotCAD.Math
{
    /// <summary>3D point or vector (value type; Empty is the origin). Angles are in degrees.</summary>
    public partial struct Point
    {
        public double X;
        public double Y;
        public double Z;

        public Point(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Point Empty => new Point();
        public static Point XVector => new Point(1, 0, 0);
        public static Point YVector => new Point(0, 1, 0);
        public static Point ZVector => new Point(0, 0, 1);

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point operator -(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point operator -(Point a) => new Point(-a.X, -a.Y, -a.Z);
        public static Point operator *(Point a, double d) => new Point(a.X * d, a.Y * d, a.Z * d);
        public static Point operator /(Point a, double d) => new Point(a.X / d, a.Y / d, a.Z / d);
        /// <summary>Row vector times matrix: the point transformed by the matrix.</summary>
        public static Point operator *(Point p, Matrix m) => m.Transform(p);

        public void op_AdditionAssignment(Point v) { this = this + v; }
        public void op_MultiplicationAssignment(Matrix m) { this = this * m; }

        public static double Dot(Point a, Point b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Point Cross(Point a, Point b) => new Point(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public double Length() => System.Math.Sqrt(X * X + Y * Y + Z * Z);
        public double Distance(Point p) => (p - this).Length();
        public double DistanceXY(Point p) => System.Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y));

        /// <summary>Unit vector of the same direction; a zero vector stays zero.</summary>
        public Point UnitVector()
        {
            double l = Length();
            return l < Calc.ZeroTolerance ? Empty : this / l;
        }

        /// <summary>Makes this vector unit length in place.</summary>
        public void Normalize() { this = UnitVector(); }

        public bool IsEmpty() => X == 0.0 && Y == 0.0 && Z == 0.0;
        public void Reverse() { this = -this; }

        /// <summary>Angle between the two vectors, 0..180 degrees.</summary>
        public static double Angle(Point a, Point b)
        {
            double la = a.Length(), lb = b.Length();
            if (la < Calc.ZeroTolerance || lb < Calc.ZeroTolerance) return 0.0;
            double c = System.Math.Max(-1.0, System.Math.Min(1.0, Dot(a, b) / (la * lb)));
            return global::DotCAD.Math.Angle.ToDegree(System.Math.Acos(c));
        }
        public double Angle(Point v) => Angle(this, v);

        /// <summary>Angle between the XY projections of the two vectors, 0..180 degrees.</summary>
        public static double AngleXY(Point a, Point b) => Angle(new Point(a.X, a.Y, 0), new Point(b.X, b.Y, 0));
        public double AngleXY(Point v) => AngleXY(this, v);

        /// <summary>True when v, seen in XY, turns clockwise from this vector.</summary>
        public bool IsRightVectorXY(Point v) => X * v.Y - Y * v.X < -Calc.ZeroTolerance;
        /// <summary>True when v, seen in XY, turns counter-clockwise from this vector.</summary>
        public bool IsLeftVectorXY(Point v) => X * v.Y - Y * v.X > Calc.ZeroTolerance;

        public static bool IsParallel(Point a, Point b)
        {
            bool reverse = false;
            return a.IsParallel(b, ref reverse);
        }
        /// <summary>True when the vectors are parallel; reverse tells whether they point opposite ways.</summary>
        public bool IsParallel(Point v, ref bool reverse)
        {
            Point a = UnitVector(), b = v.UnitVector();
            if (a.IsEmpty() || b.IsEmpty()) return false;
            double d = Dot(a, b);
            reverse = d < 0.0;
            return Calc.IsNearValue(System.Math.Abs(d), 1.0);
        }
        public bool IsVertical(Point v) => Calc.IsNearZero(Dot(UnitVector(), v.UnitVector()));

        /// <summary>A unit vector perpendicular to this one (the arbitrary-axis rule: Z x this, or Y x this near Z).</summary>
        public Point Vertical()
        {
            Point n = UnitVector();
            Point a = (System.Math.Abs(n.X) < 1.0 / 64.0 && System.Math.Abs(n.Y) < 1.0 / 64.0) ? Cross(YVector, n) : Cross(ZVector, n);
            return a.UnitVector();
        }

        public bool IsNear(Point p) => IsNear(p, Calc.PointTolerance);
        internal bool IsNear(Point p, double tolerance) => Distance(p) <= tolerance;
        public bool IsNearXY(Point p) => DistanceXY(p) <= Calc.PointTolerance;
    }

    /// <summary>2D point (value type).</summary>
    public partial struct Point2D
    {
        public double X;
        public double Y;

        public Point2D(double x, double y) { X = x; Y = y; }
        public Point2D(Point p) { X = p.X; Y = p.Y; }

        public static Point2D XVector => new Point2D(1, 0);
        public static Point2D YVector => new Point2D(0, 1);

        public static Point2D operator +(Point2D a, Point2D b) => new Point2D(a.X + b.X, a.Y + b.Y);
        public static Point2D operator -(Point2D a, Point2D b) => new Point2D(a.X - b.X, a.Y - b.Y);
        public static Point2D operator *(Point2D a, double d) => new Point2D(a.X * d, a.Y * d);

        public bool IsNear(Point2D p) => System.Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y)) <= Calc.PointTolerance;
        /// <summary>Keeps the larger coordinate of this and p on each axis.</summary>
        public void Maximize(Point2D p) { X = System.Math.Max(X, p.X); Y = System.Math.Max(Y, p.Y); }
        /// <summary>Keeps the smaller coordinate of this and p on each axis.</summary>
        public void Minimize(Point2D p) { X = System.Math.Min(X, p.X); Y = System.Math.Min(Y, p.Y); }
    }
}
