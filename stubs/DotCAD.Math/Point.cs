// Stand-in for the DotCAD.Math library: the members SelveFen calls, written from their callers.
using System;

namespace DotCAD.Math
{
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Point() { }
        public Point(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }
}
