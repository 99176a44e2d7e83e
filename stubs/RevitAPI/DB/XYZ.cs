// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>A point or vector in model space (feet).</summary>
    public partial class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { this.X = x; this.Y = y; this.Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero { get { return new XYZ(0, 0, 0); } }
        public static XYZ BasisX { get { return new XYZ(1, 0, 0); } }
        public static XYZ BasisY { get { return new XYZ(0, 1, 0); } }
        public static XYZ BasisZ { get { return new XYZ(0, 0, 1); } }

        internal bool IsZeroLength() { return this.GetLength() < 1e-9; }
        public double GetLength() { return Math.Sqrt(this.X * this.X + this.Y * this.Y + this.Z * this.Z); }
        internal XYZ Normalize() { var l = this.GetLength(); return l < 1e-15 ? new XYZ(0, 0, 0) : new XYZ(this.X / l, this.Y / l, this.Z / l); }
        internal double DotProduct(XYZ source) { return this.X * source.X + this.Y * source.Y + this.Z * source.Z; }
        internal XYZ CrossProduct(XYZ source) { return new XYZ(this.Y * source.Z - this.Z * source.Y, this.Z * source.X - this.X * source.Z, this.X * source.Y - this.Y * source.X); }
        internal double TripleProduct(XYZ middle, XYZ right) { return this.DotProduct(middle.CrossProduct(right)); }
        public double DistanceTo(XYZ source) { return (this - source).GetLength(); }
        internal double AngleTo(XYZ source)
        {
            var d = this.Normalize().DotProduct(source.Normalize());
            return Math.Acos(Math.Max(-1, Math.Min(1, d)));
        }
        public bool IsAlmostEqualTo(XYZ source) { return this.IsAlmostEqualTo(source, 1e-9); }
        public bool IsAlmostEqualTo(XYZ source, double tolerance) { return source != null && Math.Abs(this.X - source.X) <= tolerance && Math.Abs(this.Y - source.Y) <= tolerance && Math.Abs(this.Z - source.Z) <= tolerance; }

        public static XYZ operator +(XYZ a, XYZ b) { return new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static XYZ operator -(XYZ a, XYZ b) { return new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static XYZ operator -(XYZ a) { return new XYZ(-a.X, -a.Y, -a.Z); }
        public static XYZ operator *(XYZ a, double v) { return new XYZ(a.X * v, a.Y * v, a.Z * v); }
        public static XYZ operator /(XYZ a, double v) { return new XYZ(a.X / v, a.Y / v, a.Z / v); }

        public override string ToString()
        {
            return "(" + this.X.ToString("0.000000000", System.Globalization.CultureInfo.InvariantCulture) + ", " + this.Y.ToString("0.000000000", System.Globalization.CultureInfo.InvariantCulture) + ", " + this.Z.ToString("0.000000000", System.Globalization.CultureInfo.InvariantCulture) + ")";
        }
    }

    /// <summary>A 2D parameter pair on a surface.</summary>
    public partial class UV
    {
        public UV(double u, double v) { this.U = u; this.V = v; }
        public double U { get; }
        public double V { get; }
        internal static UV Zero { get { return new UV(0, 0); } }
        internal bool IsAlmostEqualTo(UV source) { return Math.Abs(this.U - source.U) < 1e-9 && Math.Abs(this.V - source.V) < 1e-9; }
        public override string ToString() { return "(" + this.U.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + this.V.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")"; }
    }

    /// <summary>An affine transform (origin and three basis vectors).</summary>
    public partial class Transform : APIObject
    {
        internal Transform(Transform source) { this.Origin = source.Origin; this.BasisX = source.BasisX; this.BasisY = source.BasisY; this.BasisZ = source.BasisZ; }
        internal Transform(XYZ origin, XYZ x, XYZ y, XYZ z) { this.Origin = origin; this.BasisX = x; this.BasisY = y; this.BasisZ = z; }

        public XYZ Origin { get; internal set; }
        public XYZ BasisX { get; }
        /// <summary>
        /// BasisY is internal and BasisX, BasisY and BasisZ have no setters in this stub, unlike
        /// Revit's Transform, where all three basis vectors are public and settable.
        /// </summary>
        internal XYZ BasisY { get; }
        public XYZ BasisZ { get; }

        internal static Transform Identity { get { return new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ); } }
        internal static Transform CreateTranslation(XYZ vector) { return new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ); }
        internal static Transform CreateRotation(XYZ axis, double angle) { return CreateRotationAtPoint(axis, angle, XYZ.Zero); }
        internal static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var u = axis.Normalize();
            Func<XYZ, XYZ> rotate = v => v * Math.Cos(angle) + u.CrossProduct(v) * Math.Sin(angle) + u * (u.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform(XYZ.Zero, rotate(XYZ.BasisX), rotate(XYZ.BasisY), rotate(XYZ.BasisZ));
            t.Origin = origin - t.OfVector(origin);
            return t;
        }
        internal static Transform CreateReflection(Plane plane)
        {
            var n = plane.Normal.Normalize();
            Func<XYZ, XYZ> reflect = v => v - n * (2 * v.DotProduct(n));
            var t = new Transform(XYZ.Zero, reflect(XYZ.BasisX), reflect(XYZ.BasisY), reflect(XYZ.BasisZ));
            t.Origin = n * (2 * plane.Origin.DotProduct(n));
            return t;
        }

        public XYZ OfPoint(XYZ point) { return this.Origin + this.OfVector(point); }
        public XYZ OfVector(XYZ vector) { return this.BasisX * vector.X + this.BasisY * vector.Y + this.BasisZ * vector.Z; }
        internal Transform Multiply(Transform right)
        {
            return new Transform(this.OfPoint(right.Origin), this.OfVector(right.BasisX), this.OfVector(right.BasisY), this.OfVector(right.BasisZ));
        }
        public static Transform operator *(Transform left, Transform right) { return left.Multiply(right); }
        internal double Determinant { get { return this.BasisX.TripleProduct(this.BasisY, this.BasisZ); } }
        internal bool HasReflection { get { return this.Determinant < 0; } }
        internal bool IsIdentity { get { return this.IsAlmostEqualTo(Identity); } }
        internal bool IsAlmostEqualTo(Transform other)
        {
            return this.Origin.IsAlmostEqualTo(other.Origin) && this.BasisX.IsAlmostEqualTo(other.BasisX) && this.BasisY.IsAlmostEqualTo(other.BasisY) && this.BasisZ.IsAlmostEqualTo(other.BasisZ);
        }
        internal Transform Inverse
        {
            get
            {
                double det = this.Determinant;
                if (Math.Abs(det) < 1e-15) throw new Exceptions.InvalidOperationException("The transform cannot be inverted.");
                // rows of the inverse are the cross products of the columns divided by the determinant
                var r0 = this.BasisY.CrossProduct(this.BasisZ) / det;
                var r1 = this.BasisZ.CrossProduct(this.BasisX) / det;
                var r2 = this.BasisX.CrossProduct(this.BasisY) / det;
                var bx = new XYZ(r0.X, r1.X, r2.X);
                var by = new XYZ(r0.Y, r1.Y, r2.Y);
                var bz = new XYZ(r0.Z, r1.Z, r2.Z);
                var inv = new Transform(XYZ.Zero, bx, by, bz);
                inv.Origin = -inv.OfVector(this.Origin);
                return inv;
            }
        }
        public override string ToString() { return "Origin " + this.Origin + " X " + this.BasisX + " Y " + this.BasisY + " Z " + this.BasisZ; }
    }

    /// <summary>A box aligned to its transform.</summary>
    public partial class BoundingBoxXYZ : APIObject
    {
        internal BoundingBoxXYZ() { }
        public XYZ Min { get; internal set; } = XYZ.Zero;
        public XYZ Max { get; internal set; } = XYZ.Zero;
        /// <summary>
        /// Transform is get-only and always the identity in this stub, unlike Revit's
        /// BoundingBoxXYZ, whose Transform can be set to place the box in model space.
        /// </summary>
        public Transform Transform { get; } = Transform.Identity;
    }

    public partial class BoundingBoxUV : APIObject
    {
        internal BoundingBoxUV(double minU, double minV, double maxU, double maxV) { this.Min = new UV(minU, minV); this.Max = new UV(maxU, maxV); }
        public UV Min { get; } = UV.Zero;
        public UV Max { get; } = UV.Zero;
    }

    /// <summary>An RGB colour.</summary>
    public partial class Color : APIObject
    {
        public Color(byte red, byte green, byte blue) { this.Red = red; this.Green = green; this.Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }
}
