using System;
using System.Collections.Generic;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    /// <summary>
    /// Closed loop made of separate curves, joined end to start in list order.
    /// </summary>
    public class RevitCurveLoop : RevitLoop
    {
        private List<RevitCurve> curves = new List<RevitCurve>();

        public List<RevitCurve> Curves
        {
            get { return curves; }
        }

        public override GeometryTypes GeometryType
        {
            get { return GeometryTypes.CurveLoop; }
        }

        /// <summary>
        /// Centre of the tessellated outline.
        /// </summary>
        public override Point CenterPoint
        {
            get
            {
                PointArray points = Tessellate();
                return (points.Count == 0) ? Point.Empty : points.CenterPoint;
            }
        }

        /// <summary>
        /// Plane normal of the outline (Newell's method), oriented by its winding; Point.Empty for
        /// a loop without area.
        /// </summary>
        public override Point Normal
        {
            get
            {
                PointArray points = Tessellate();
                Point normal = Point.Empty;
                for (int i = 0; i < points.Count; i++)
                {
                    Point p0 = points[i];
                    Point p1 = points[(i + 1) % points.Count];
                    normal += Point.Cross(p0, p1);
                }
                return Calc.IsNearZero(normal.Distance(Point.Empty)) ? Point.Empty : normal.UnitVector();
            }
        }

        /// <summary>
        /// Direction of the first curve at its start.
        /// </summary>
        public override Point Vector
        {
            get { return (curves.Count == 0) ? Point.Empty : curves[0].VectorS; }
        }

        public override uint MaterialColor
        {
            get { return 0; }
        }

        /// <summary>
        /// Int32 curve count, then each curve with its type byte. Geometries that are not curves
        /// are read and dropped.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            curves.Clear();
            for (int count = reader.ReadInt32(); 0 < count; --count)
            {
                byte type = reader.ReadByte();
                RevitGeometry geometry = RevitGeometry.CreateGeometry(type);
                if (geometry != null)
                {
                    geometry.Read(reader, version);
                    RevitCurve curve = geometry as RevitCurve;
                    if (curve != null)
                    {
                        curves.Add(curve);
                    }
                }
            }
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            writer.Write(curves.Count);
            foreach (RevitCurve curve in curves)
            {
                curve.Write(writer, version);
            }
        }

        public override void Move(Point vector)
        {
            foreach (RevitCurve curve in curves)
            {
                curve.Move(vector);
            }
        }

        public override void Rotate(Matrix matrix)
        {
            foreach (RevitCurve curve in curves)
            {
                curve.Rotate(matrix);
            }
        }

        /// <summary>
        /// Curves are compared pairwise in order.
        /// </summary>
        public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(geometry, isCheckPosition))
            {
                return false;
            }
            RevitCurveLoop curveLoop = (RevitCurveLoop)geometry;
            if (curves.Count != curveLoop.curves.Count)
            {
                return false;
            }
            for (int i = 0; i < curves.Count; i++)
            {
                if (!curves[i].IsNearGeometry(curveLoop.curves[i], isCheckPosition))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The curves' points in order; a point that repeats the end of the previous curve is
        /// given once.
        /// </summary>
        public override PointArray Tessellate()
        {
            PointArray points = new PointArray();
            foreach (RevitCurve curve in curves)
            {
                foreach (Point point in curve.Tessellate())
                {
                    if (points.Count == 0 || !points[points.Count - 1].IsNear(point))
                    {
                        points.Add(point);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Curves are cloned, so the copy never shares them with the source.
        /// </summary>
        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            RevitCurveLoop curveLoop = source as RevitCurveLoop;
            if (curveLoop != null)
            {
                curves = curveLoop.curves.ConvertAll(curve => (RevitCurve)curve.Clone());
            }
        }

        public override RevitGeometry Clone()
        {
            RevitCurveLoop geometry = new RevitCurveLoop();
            geometry.Copy(this);
            return geometry;
        }
    }
}
