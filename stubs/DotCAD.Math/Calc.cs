// Stand-in for the DotCAD.Math library (no registry serves it): members SelveFen calls, written from their callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DotCAD.Math
{
    /// <summary>Rounding, tolerance comparisons and binary I/O of points.</summary>
    public static partial class Calc
    {
        /// <summary>Tolerance of scalar comparisons (lengths in mm, cosines, degrees).</summary>
        internal const double ZeroTolerance = 1e-6;
        /// <summary>Distance within which two points count as the same (mm).</summary>
        internal const double PointTolerance = 1e-3;

        /// <summary>Rounds to a whole number, halves away from zero (17.5 gives 18).</summary>
        public static double Round(double value) => System.Math.Round(value, MidpointRounding.AwayFromZero);
        public static double Round(double value, int digits) => System.Math.Round(value, digits, MidpointRounding.AwayFromZero);

        public static bool IsNearValue(double a, double b) => IsNearValue(a, b, ZeroTolerance);
        public static bool IsNearValue(double a, double b, double tolerance) => System.Math.Abs(a - b) <= tolerance;
        public static bool IsNearZero(this double value) => IsNearZero(value, ZeroTolerance);
        public static bool IsNearZero(this double value, double tolerance) => System.Math.Abs(value) <= tolerance;

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>Reads X, Y and Z as three doubles.</summary>
        public static Point ReadPoint(BinaryReader reader)
        {
            double x = reader.ReadDouble(), y = reader.ReadDouble(), z = reader.ReadDouble();
            return new Point(x, y, z);
        }

        public static void WritePoint(BinaryWriter writer, Point point)
        {
            writer.Write(point.X);
            writer.Write(point.Y);
            writer.Write(point.Z);
        }

        public static Point2D ReadPoint2D(BinaryReader reader)
        {
            double x = reader.ReadDouble(), y = reader.ReadDouble();
            return new Point2D(x, y);
        }

        public static void WritePoint2D(BinaryWriter writer, Point2D point)
        {
            writer.Write(point.X);
            writer.Write(point.Y);
        }

        /// <summary>Writes a length-prefixed string (as BinaryReader.ReadString reads it); null is written empty.</summary>
        public static void WriteString(BinaryWriter writer, string value)
        {
            writer.Write(value ?? string.Empty);
        }
    }

    /// <summary>Angle conversions; angles in degrees unless named radian.</summary>
    public static partial class Angle
    {
        public static double ToRadian(double degree) => degree * System.Math.PI / 180.0;
        public static double ToDegree(double radian) => radian * 180.0 / System.Math.PI;

        /// <summary>The same angle in the range (-180, 180].</summary>
        public static double Revise(double degree)
        {
            double r = Revise360(degree);
            return r > 180.0 ? r - 360.0 : r;
        }

        /// <summary>The same angle in the range [0, 360).</summary>
        public static double Revise360(double degree)
        {
            double r = degree % 360.0;
            if (r < 0.0) r += 360.0;
            return r >= 360.0 ? 0.0 : r;
        }
    }

    /// <summary>Lenient conversions from text: a value that does not parse gives 0 (false, the first enum value).</summary>
    public static partial class StringConvert
    {
        private static bool TryDouble(string text, out double value)
        {
            text = text?.Trim();
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        public static double ToDouble(string text) => TryDouble(text, out double v) ? v : 0.0;
        public static float ToSingle(string text) => (float)ToDouble(text);

        public static int ToInt32(string text)
        {
            if (int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)) return v;
            return TryDouble(text, out double d) && d >= int.MinValue && d <= int.MaxValue ? (int)d : 0;
        }

        public static uint ToUInt32(string text)
        {
            if (uint.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out uint v)) return v;
            return TryDouble(text, out double d) && d >= 0 && d <= uint.MaxValue ? (uint)d : 0u;
        }

        /// <summary>"True"/"False" in any case, or a number (not zero is true).</summary>
        public static bool ToBoolean(this string text)
        {
            if (bool.TryParse(text?.Trim(), out bool b)) return b;
            return TryDouble(text, out double d) && d != 0.0;
        }

        /// <summary>Enum value by name (any case) or by number.</summary>
        public static T ToEnum<T>(this string text) where T : struct
        {
            return Enum.TryParse(text?.Trim(), true, out T value) ? value : default(T);
        }

        public static uint[] SplitToUInt32(string text, char separator)
        {
            string[] parts = (text ?? string.Empty).Split(separator);
            uint[] r = new uint[parts.Length];
            for (int i = 0; i < parts.Length; i++) r[i] = ToUInt32(parts[i]);
            return r;
        }

        /// <summary>
        /// Compares two texts part by part, runs of digits by their value ("A2" before "A10"),
        /// other runs as ordinal text.
        /// </summary>
        public static int CompareDivideNumber(string x, string y)
        {
            if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                bool dx = char.IsDigit(x[i]), dy = char.IsDigit(y[j]);
                int si = i, sj = j;
                while (i < x.Length && char.IsDigit(x[i]) == dx) i++;
                while (j < y.Length && char.IsDigit(y[j]) == dy) j++;
                string px = x.Substring(si, i - si), py = y.Substring(sj, j - sj);
                int c;
                if (dx && dy)
                {
                    string tx = px.TrimStart('0'), ty = py.TrimStart('0');
                    c = tx.Length != ty.Length ? tx.Length.CompareTo(ty.Length) : string.CompareOrdinal(tx, ty);
                    if (c == 0) c = px.Length.CompareTo(py.Length);
                }
                else
                {
                    c = string.CompareOrdinal(px, py);
                }
                if (c != 0) return c < 0 ? -1 : 1;
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }

        /// <summary>
        /// A name in folder, based on fileName, that no file with extension uses yet: fileName
        /// itself, else fileName(2), fileName(3), ... (returned without folder and extension).
        /// </summary>
        public static string GetUniqueFileName(string folder, string fileName, string extension)
        {
            string ext = string.IsNullOrEmpty(extension) ? string.Empty : (extension.StartsWith(".") ? extension : "." + extension);
            string dir = string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder;
            string name = fileName;
            for (int n = 2; File.Exists(Path.Combine(dir, name + ext)); n++) name = fileName + "(" + n + ")";
            return name;
        }

        /// <summary>Value of an arithmetic expression with + - * /, parentheses and signs; 0 when it cannot be read.</summary>
        public static double Calculate(this string expression)
        {
            Expression e = new Expression(expression ?? string.Empty);
            try
            {
                double v = e.Sum();
                e.SkipSpace();
                return e.AtEnd ? v : 0.0;
            }
            catch (FormatException)
            {
                return 0.0;
            }
        }

        private sealed class Expression
        {
            private readonly string text;
            private int pos;

            public Expression(string text) { this.text = text; }
            public bool AtEnd => pos >= text.Length;
            public void SkipSpace() { while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++; }

            private bool Take(char c)
            {
                SkipSpace();
                if (pos < text.Length && text[pos] == c) { pos++; return true; }
                return false;
            }

            public double Sum()
            {
                double v = Product();
                while (true)
                {
                    if (Take('+')) v += Product();
                    else if (Take('-')) v -= Product();
                    else return v;
                }
            }

            private double Product()
            {
                double v = Unary();
                while (true)
                {
                    if (Take('*')) v *= Unary();
                    else if (Take('/')) v /= Unary();
                    else return v;
                }
            }

            private double Unary()
            {
                if (Take('-')) return -Unary();
                if (Take('+')) return Unary();
                if (Take('('))
                {
                    double v = Sum();
                    if (!Take(')')) throw new FormatException();
                    return v;
                }
                SkipSpace();
                int start = pos;
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.' || text[pos] == ','
                    || ((text[pos] == 'E' || text[pos] == 'e') && pos > start)
                    || ((text[pos] == '+' || text[pos] == '-') && pos > start && (text[pos - 1] == 'E' || text[pos - 1] == 'e')))) pos++;
                if (!TryDouble(text.Substring(start, pos - start), out double number)) throw new FormatException();
                return number;
            }
        }
    }
}
