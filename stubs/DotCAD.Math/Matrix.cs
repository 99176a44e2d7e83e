// Stand-in for the DotCAD.Math library (no registry serves it): members SelveFen calls, written from their callers.
using System;

namespace DotCAD.Math
{
    /// <summary>
    /// 4x4 affine matrix for row vectors: p' = p * M, so A * B applies A first, then B.
    /// Rows 0..2 are the images of the X, Y and Z axes, row 3 the translation. Angles are in degrees.
    /// </summary>
    public partial class Matrix
    {
        private readonly double[,] m = new double[4, 4];

        private Matrix() { }

        public static Matrix Identity
        {
            get
            {
                Matrix r = new Matrix();
                for (int i = 0; i < 4; i++) r.m[i, i] = 1.0;
                return r;
            }
        }

        private static Matrix FromAxes(Point x, Point y, Point z)
        {
            Matrix r = Identity;
            r.m[0, 0] = x.X; r.m[0, 1] = x.Y; r.m[0, 2] = x.Z;
            r.m[1, 0] = y.X; r.m[1, 1] = y.Y; r.m[1, 2] = y.Z;
            r.m[2, 0] = z.X; r.m[2, 1] = z.Y; r.m[2, 2] = z.Z;
            return r;
        }

        /// <summary>Orthonormal frame of a plane: Z = normal, X = vector made perpendicular to it, Y = Z x X.</summary>
        private static void PlaneAxes(Point normal, Point vector, out Point x, out Point y, out Point z)
        {
            z = normal.UnitVector();
            x = (vector - z * Point.Dot(vector, z)).UnitVector();
            if (x.IsEmpty()) x = z.Vertical();
            y = Point.Cross(z, x).UnitVector();
        }

        /// <summary>World to plane coordinates: normal becomes Z and vector becomes X.</summary>
        public static Matrix ToPlane(Point normal, Point vector)
        {
            PlaneAxes(normal, vector, out Point x, out Point y, out Point z);
            return FromAxes(new Point(x.X, y.X, z.X), new Point(x.Y, y.Y, z.Y), new Point(x.Z, y.Z, z.Z));
        }

        /// <summary>Plane to world coordinates: X goes to vector, Z to normal (inverse of ToPlane).</summary>
        public static Matrix FromPlane(Point normal, Point vector)
        {
            PlaneAxes(normal, vector, out Point x, out Point y, out Point z);
            return FromAxes(x, y, z);
        }

        /// <summary>Right-handed rotation by angle degrees about the axis vector through the origin.</summary>
        public static Matrix RotationV(Point axis, double angle)
        {
            Point u = axis.UnitVector();
            double a = Angle.ToRadian(angle);
            double c = System.Math.Cos(a), s = System.Math.Sin(a), t = 1.0 - c;
            // Column-vector rotation R (Rodrigues); for row vectors the matrix is its transpose.
            double[,] r =
            {
                { t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y },
                { t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X },
                { t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c },
            };
            Matrix result = Identity;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    result.m[i, j] = r[j, i];
            return result;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix r = new Matrix();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < 4; k++) sum += a.m[i, k] * b.m[k, j];
                    r.m[i, j] = sum;
                }
            return r;
        }

        internal Point Transform(Point p)
        {
            return new Point(
                p.X * m[0, 0] + p.Y * m[1, 0] + p.Z * m[2, 0] + m[3, 0],
                p.X * m[0, 1] + p.Y * m[1, 1] + p.Z * m[2, 1] + m[3, 1],
                p.X * m[0, 2] + p.Y * m[1, 2] + p.Z * m[2, 2] + m[3, 2]);
        }

        /// <summary>Direction transformed by the 3x3 part only (no translation).</summary>
        internal Point TransformVector(Point p)
        {
            return new Point(
                p.X * m[0, 0] + p.Y * m[1, 0] + p.Z * m[2, 0],
                p.X * m[0, 1] + p.Y * m[1, 1] + p.Z * m[2, 1],
                p.X * m[0, 2] + p.Y * m[1, 2] + p.Z * m[2, 2]);
        }

        /// <summary>Inverse matrix (Gauss-Jordan with partial pivoting).</summary>
        public Matrix Inverse()
        {
            double[,] a = (double[,])m.Clone();
            Matrix inv = Identity;
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                    if (System.Math.Abs(a[row, col]) > System.Math.Abs(a[pivot, col])) pivot = row;
                if (System.Math.Abs(a[pivot, col]) < 1e-15) throw new InvalidOperationException("The matrix is singular.");
                for (int k = 0; k < 4; k++)
                {
                    double tmp = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = tmp;
                    tmp = inv.m[col, k]; inv.m[col, k] = inv.m[pivot, k]; inv.m[pivot, k] = tmp;
                }
                double d = a[col, col];
                for (int k = 0; k < 4; k++) { a[col, k] /= d; inv.m[col, k] /= d; }
                for (int row = 0; row < 4; row++)
                {
                    if (row == col) continue;
                    double f = a[row, col];
                    if (f == 0.0) continue;
                    for (int k = 0; k < 4; k++) { a[row, k] -= f * a[col, k]; inv.m[row, k] -= f * inv.m[col, k]; }
                }
            }
            return inv;
        }

        /// <summary>
        /// Splits the rotation into three turns applied one after the other about world-space axes:
        /// rotateZ about vectorZ (the Z axis), then rotateX about vectorX (the X axis after the first
        /// turn), then rotateY about vectorY (the Y axis after the first two). Applying them in that
        /// order gives this matrix again. Angles in degrees.
        /// </summary>
        public void AnalyzeRotationZXY(ref Point vectorZ, ref double rotateZ, ref Point vectorX, ref double rotateX, ref Point vectorY, ref double rotateY)
        {
            // This matrix equals Ry * Rx * Rz with rotations about the fixed world axes.
            double sx = System.Math.Max(-1.0, System.Math.Min(1.0, m[1, 2]));
            double ax = System.Math.Asin(sx);
            double az, ay;
            if (System.Math.Abs(sx) < 1.0 - 1e-12)
            {
                az = System.Math.Atan2(-m[1, 0], m[1, 1]);
                ay = System.Math.Atan2(-m[0, 2], m[2, 2]);
            }
            else
            {
                // Gimbal lock: the Y turn is folded into the Z turn.
                ay = 0.0;
                az = System.Math.Atan2(m[0, 1], m[0, 0]);
            }
            rotateZ = Angle.ToDegree(az);
            rotateX = Angle.ToDegree(ax);
            rotateY = Angle.ToDegree(ay);
            Matrix rz = RotationV(Point.ZVector, rotateZ);
            vectorZ = Point.ZVector;
            vectorX = Point.XVector * rz;
            Matrix rx = RotationV(vectorX, rotateX);
            vectorY = Point.YVector * rz * rx;
        }
    }
}
