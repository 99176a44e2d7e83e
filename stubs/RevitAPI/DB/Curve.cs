// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Base of all geometry.</summary>
    public abstract partial class GeometryObject : APIObject
    {
        internal GeometryObject() { }
        internal ElementId graphicsStyleId = ElementId.InvalidElementId;
        public ElementId GraphicsStyleId { get { return this.graphicsStyleId; } }
        internal int Id { get; set; } = -1;
        /// <summary>A copy moved by the transform.</summary>
        internal abstract GeometryObject Transformed(Transform transform);
        /// <summary>The object as handed out for the given options.</summary>
        internal virtual GeometryObject CloneWithView(Options options) { return this; }
        internal virtual void CollectPoints(List<XYZ> points, Transform transform) { }
    }

    /// <summary>A curve with a parameter range.</summary>
    public abstract partial class Curve : GeometryObject
    {
        internal Curve() { }
        internal double start, end;
        internal bool bound = true;

        public bool IsBound { get { return this.bound; } }
        public double Length { get { return this.LengthBetween(this.start, this.end); } }

        public double GetEndParameter(int index) { return index == 0 ? this.start : this.end; }
        public XYZ GetEndPoint(int index)
        {
            if (!this.bound) throw new Exceptions.InvalidOperationException("The curve is unbound.");
            return this.PointAt(index == 0 ? this.start : this.end);
        }

        public virtual IList<XYZ> Tessellate()
        {
            int n = this.TessellationCount();
            var points = new List<XYZ>();
            for (int i = 0; i <= n; i++) points.Add(this.PointAt(this.start + (this.end - this.start) * i / n));
            return points;
        }

        public Curve CreateReversed() { return this.Reversed(); }
        internal Curve CreateTransformed(Transform transform) { return (Curve)this.Transformed(transform); }

        internal abstract XYZ PointAt(double t);
        internal virtual XYZ DerivativeAt(double t) { var h = 1e-6; return (this.PointAt(t + h) - this.PointAt(t - h)) / (2 * h); }
        internal virtual double LengthBetween(double a, double b)
        {
            double length = 0; var p = this.PointAt(a); int n = 256;
            for (int i = 1; i <= n; i++) { var q = this.PointAt(a + (b - a) * i / n); length += p.DistanceTo(q); p = q; }
            return length;
        }
        internal virtual int TessellationCount() { return 24; }
        internal abstract Curve Reversed();
        internal override void CollectPoints(List<XYZ> points, Transform transform) { foreach (var p in this.Tessellate()) points.Add(transform.OfPoint(p)); }
    }

    /// <summary>A straight line; parameters run from 0 to its length.</summary>
    public partial class Line : Curve
    {
        internal XYZ origin, direction;
        internal Line(XYZ origin, XYZ direction, double start, double end, bool bound) { this.origin = origin; this.direction = direction; this.start = start; this.end = end; this.bound = bound; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            var length = endpoint1.DistanceTo(endpoint2);
            // Only points under 1e-6 apart are rejected in this stub; Revit rejects any line
            // shorter than its short-curve tolerance, which is much larger.
            if (length < 1e-6) throw new Exceptions.ArgumentsInconsistentException("The points are too close to each other.");
            return new Line(endpoint1, (endpoint2 - endpoint1).Normalize(), 0, length, true);
        }
        internal static Line CreateUnbound(XYZ origin, XYZ direction) { return new Line(origin, direction.Normalize(), 0, 1, false); }

        internal XYZ Origin { get { return this.origin; } }
        internal XYZ Direction { get { return this.direction; } }
        internal override XYZ PointAt(double t) { return this.origin + this.direction * t; }
        internal override XYZ DerivativeAt(double t) { return this.direction; }
        internal override double LengthBetween(double a, double b) { return Math.Abs(b - a); }
        internal override int TessellationCount() { return 1; }
        internal override Curve Reversed() { return CreateBound(this.GetEndPoint(1), this.GetEndPoint(0)); }
        internal override GeometryObject Transformed(Transform t)
        {
            if (!this.bound) return CreateUnbound(t.OfPoint(this.origin), t.OfVector(this.direction));
            var line = CreateBound(t.OfPoint(this.GetEndPoint(0)), t.OfPoint(this.GetEndPoint(1)));
            line.graphicsStyleId = this.graphicsStyleId;
            return line;
        }
    }

    /// <summary>A circular arc: parameters are angles (radians) from XDirection about Normal.</summary>
    public partial class Arc : Curve
    {
        internal XYZ center, xDir, yDir;
        internal double radius;
        internal Arc(XYZ center, double radius, double start, double end, XYZ xAxis, XYZ yAxis)
        {
            this.center = center; this.radius = radius; this.start = start; this.end = end; this.xDir = xAxis.Normalize(); this.yDir = yAxis.Normalize();
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius <= 0) throw new Exceptions.ArgumentException("The radius must be positive.");
            if (endAngle <= startAngle) throw new Exceptions.ArgumentException("The end angle must be greater than the start angle.");
            return new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        }

        public XYZ Center { get { return this.center; } }
        public double Radius { get { return this.radius; } }
        public XYZ Normal { get { return this.xDir.CrossProduct(this.yDir).Normalize(); } }
        internal override XYZ PointAt(double t) { return this.center + this.xDir * (this.radius * Math.Cos(t)) + this.yDir * (this.radius * Math.Sin(t)); }
        internal override XYZ DerivativeAt(double t) { return this.xDir * (-this.radius * Math.Sin(t)) + this.yDir * (this.radius * Math.Cos(t)); }
        internal override double LengthBetween(double a, double b) { return Math.Abs(b - a) * this.radius; }
        internal override int TessellationCount() { return Math.Max(2, (int)Math.Ceiling(Math.Abs(this.end - this.start) / (Math.PI / 24))); }
        internal override Curve Reversed() { return new Arc(this.center, this.radius, -this.end, -this.start, this.xDir, -this.yDir); }
        internal override GeometryObject Transformed(Transform t)
        {
            var x = t.OfVector(this.xDir); var y = t.OfVector(this.yDir);
            return new Arc(t.OfPoint(this.center), this.radius * x.GetLength(), this.start, this.end, x, y) { graphicsStyleId = this.graphicsStyleId, bound = this.bound };
        }
    }

    /// <summary>An ellipse or elliptical arc.</summary>
    public partial class Ellipse : Curve
    {
        internal XYZ center, xDir, yDir;
        internal double radiusX, radiusY;
        internal Ellipse(XYZ center, double rx, double ry, XYZ x, XYZ y, double start, double end) { this.center = center; this.radiusX = rx; this.radiusY = ry; this.xDir = x.Normalize(); this.yDir = y.Normalize(); this.start = start; this.end = end; }
        public static Curve CreateCurve(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter)
        {
            return new Ellipse(center, xRadius, yRadius, xAxis, yAxis, startParameter, endParameter);
        }
        public XYZ Center { get { return this.center; } }
        public XYZ Normal { get { return this.xDir.CrossProduct(this.yDir).Normalize(); } }
        public double RadiusX { get { return this.radiusX; } }
        public double RadiusY { get { return this.radiusY; } }
        public XYZ XDirection { get { return this.xDir; } }
        internal override XYZ PointAt(double t) { return this.center + this.xDir * (this.radiusX * Math.Cos(t)) + this.yDir * (this.radiusY * Math.Sin(t)); }
        internal override int TessellationCount() { return Math.Max(2, (int)Math.Ceiling(Math.Abs(this.end - this.start) / (Math.PI / 24))); }
        internal override Curve Reversed() { return new Ellipse(this.center, this.radiusX, this.radiusY, this.xDir, -this.yDir, -this.end, -this.start); }
        internal override GeometryObject Transformed(Transform t)
        {
            var x = t.OfVector(this.xDir); var y = t.OfVector(this.yDir);
            return new Ellipse(t.OfPoint(this.center), this.radiusX * x.GetLength(), this.radiusY * y.GetLength(), x, y, this.start, this.end) { graphicsStyleId = this.graphicsStyleId };
        }
    }

    /// <summary>A spline through its control points (evaluated as a uniform B-spline of its degree).</summary>
    public partial class NurbSpline : Curve
    {
        internal List<XYZ> controlPoints;
        internal int degree;
        internal NurbSpline(IList<XYZ> controlPoints, int degree) { this.controlPoints = controlPoints.ToList(); this.degree = Math.Max(1, Math.Min(degree, controlPoints.Count - 1)); this.start = 0; this.end = 1; }
        /// <summary>
        /// This stub ignores the weights and always builds a uniform B-spline of degree 3, at most
        /// one less than the point count. Revit uses the weights, so weighted splines take a
        /// different shape there.
        /// </summary>
        public static NurbSpline CreateCurve(IList<XYZ> controlPoints, IList<double> weights) { return new NurbSpline(controlPoints, 3); }
        internal override XYZ PointAt(double t)
        {
            // de Boor on a clamped uniform knot vector
            int n = this.controlPoints.Count - 1, p = this.degree;
            var knots = new List<double>();
            for (int i = 0; i <= p; i++) knots.Add(0);
            for (int i = 1; i <= n - p; i++) knots.Add((double)i / (n - p + 1));
            for (int i = 0; i <= p; i++) knots.Add(1);
            t = Math.Max(0, Math.Min(1, t));
            int k = p; while (k < n && t >= knots[k + 1]) k++;
            var d = new XYZ[p + 1];
            for (int j = 0; j <= p; j++) d[j] = this.controlPoints[j + k - p];
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    double denom = knots[j + 1 + k - r] - knots[j + k - p];
                    double alpha = denom < 1e-15 ? 0 : (t - knots[j + k - p]) / denom;
                    d[j] = d[j - 1] * (1 - alpha) + d[j] * alpha;
                }
            return d[p];
        }
        internal override int TessellationCount() { return Math.Max(8, this.controlPoints.Count * 8); }
        internal override Curve Reversed() { var pts = this.controlPoints.ToList(); pts.Reverse(); return new NurbSpline(pts, this.degree); }
        internal override GeometryObject Transformed(Transform t) { return new NurbSpline(this.controlPoints.Select(t.OfPoint).ToList(), this.degree) { graphicsStyleId = this.graphicsStyleId }; }
    }

    internal partial class HermiteSpline : Curve
    {
        internal List<XYZ> points;
        internal HermiteSpline(IList<XYZ> points) { this.points = points.ToList(); this.start = 0; this.end = 1; }
        /// <summary>
        /// This stub joins the points with straight pieces. Revit's Hermite spline is a smooth
        /// cubic through the same points.
        /// </summary>
        internal override XYZ PointAt(double t)
        {
            t = Math.Max(0, Math.Min(1, t)) * (this.points.Count - 1);
            int i = Math.Min((int)t, this.points.Count - 2); double f = t - i;
            return this.points[i] * (1 - f) + this.points[i + 1] * f;
        }
        internal override int TessellationCount() { return this.points.Count - 1; }
        internal override Curve Reversed() { var pts = this.points.ToList(); pts.Reverse(); return new HermiteSpline(pts); }
        internal override GeometryObject Transformed(Transform t) { return new HermiteSpline(this.points.Select(t.OfPoint).ToList()); }
    }

    /// <summary>A chain of points.</summary>
    internal partial class PolyLine : GeometryObject
    {
        internal List<XYZ> points;
        internal PolyLine(IList<XYZ> points) { this.points = points.ToList(); }
        internal static PolyLine Create(IList<XYZ> coordinates) { return new PolyLine(coordinates); }
        internal override GeometryObject Transformed(Transform t) { return new PolyLine(this.points.Select(t.OfPoint).ToList()) { graphicsStyleId = this.graphicsStyleId }; }
        internal override void CollectPoints(List<XYZ> points, Transform transform) { points.AddRange(this.points.Select(transform.OfPoint)); }
    }

    /// <summary>A plane.</summary>
    public partial class Surface : APIObject { internal Surface() { } }

    public partial class Plane : Surface
    {
        internal Plane(XYZ normal, XYZ origin) : this(true, origin, PerpendicularOf(normal), normal.Normalize().CrossProduct(PerpendicularOf(normal))) { }
        internal Plane(XYZ xVec, XYZ yVec, XYZ origin) : this(true, origin, xVec, yVec) { }
        private Plane(bool basis, XYZ origin, XYZ x, XYZ y)
        {
            this.Origin = origin; this.XVec = x.Normalize(); this.YVec = y.Normalize(); this.Normal = this.XVec.CrossProduct(this.YVec).Normalize();
        }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) { return new Plane(normal, origin); }
        public XYZ Origin { get; }
        public XYZ Normal { get; }
        internal XYZ XVec { get; }
        internal XYZ YVec { get; }
        internal static XYZ PerpendicularOf(XYZ normal)
        {
            var n = normal.Normalize();
            var x = Math.Abs(n.Z) < 0.9 ? new XYZ(-n.Y, n.X, 0) : XYZ.BasisY.CrossProduct(n);
            return x.Normalize();
        }
    }

    /// <summary>A closed or open chain of curves.</summary>
    public partial class CurveLoop : IEnumerable<Curve>
    {
        internal readonly List<Curve> curves = new List<Curve>();
        public CurveLoop() { }
        public static CurveLoop Create(IList<Curve> curves) { var loop = new CurveLoop(); foreach (var c in curves) loop.Append(c); return loop; }
        public void Append(Curve curve)
        {
            if (this.curves.Count > 0 && !this.curves[this.curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), 1e-4))
                throw new Exceptions.ArgumentException("The curve does not start where the loop ends.");
            this.curves.Add(curve);
        }
        internal bool IsOpen() { return this.curves.Count == 0 || !this.curves[this.curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(this.curves[0].GetEndPoint(0), 1e-4); }
        public IEnumerator<Curve> GetEnumerator() { return this.curves.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.curves.GetEnumerator(); }
        /// <summary>The loop's points (each curve tessellated, end points shared).</summary>
        internal List<XYZ> Points()
        {
            var points = new List<XYZ>();
            foreach (var c in this.curves) { var t = c.Tessellate(); for (int i = 0; i < t.Count - 1; i++) points.Add(t[i]); }
            if (this.IsOpen() && this.curves.Count > 0) points.Add(this.curves[this.curves.Count - 1].GetEndPoint(1));
            return points;
        }
    }


    /// <summary>An array of curves.</summary>
    public partial class CurveArray : APIObject, System.Collections.IEnumerable
    {
        internal readonly List<Curve> items = new List<Curve>();
        public CurveArray() { }
        public int Size { get { return this.items.Count; } }
        public void Append(Curve item) { this.items.Add(item); }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
        public CurveArrayIterator ReverseIterator() { return new CurveArrayIterator(this.items, true); }
    }

    public partial class CurveArrayIterator : APIObject, System.Collections.IEnumerator
    {
        private readonly List<Curve> items; private int index; private readonly bool reverse;
        internal CurveArrayIterator(List<Curve> items, bool reverse) { this.items = items; this.reverse = reverse; this.Reset(); }
        public object Current { get { return this.items[this.index]; } }
        public bool MoveNext() { this.index += this.reverse ? -1 : 1; return this.index >= 0 && this.index < this.items.Count; }
        public void Reset() { this.index = this.reverse ? this.items.Count : -1; }
    }

    public partial class CurveArrArray : APIObject, System.Collections.IEnumerable
    {
        internal readonly List<CurveArray> items = new List<CurveArray>();
        public CurveArrArray() { }
        public void Append(CurveArray item) { this.items.Add(item); }
        internal CurveArray get_Item(int index) { return this.items[index]; }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }
}
