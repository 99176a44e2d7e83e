/*
 * Represents an elliptical arc as a curve by serializing an EllipseArc after the base fields and
 * exposing its end points and unit end tangents. The tangents come from EllipseGradient. It
 * measures a point's offset from the center in the frame built from Vector and Normal, then scales
 * each component by the inverse square of its radius, which gives the in-plane normal direction of
 * the ellipse at that point. Move, Rotate, Project and Tessellate all delegate to Shape.
 * IsNearGeometry adds direction, radius and angle checks to the base comparison, and Clone goes
 * through Copy.
 */
using System;
using System.IO;
using SelveFen;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    public class RevitEllipseArc : RevitCurve
    {
        // Members
        public EllipseArc Shape;

        public override GeometryTypes GeometryType
        {
            get
            {
                return GeometryTypes.EllipseArc;
            }
        }
        public override Point PointS
        {
            get
            {
                return Shape.S;
            }
        }
        public override Point PointE
        {
            get
            {
                return Shape.E;
            }
        }
        /// <summary>
        /// Tangent at the start: normal crossed with the ellipse's in-plane gradient at the start
        /// point gives the tangent direction in the arc plane, turning by the normal's right-hand rule.
        /// </summary>
        public override Point VectorS
        {
            get
            {
                // Example: with XRadius 2, YRadius 1 and S at Center plus 2 along Vector, the
                // gradient is 0.5 along Vector, and Normal crossed with it points along the
                // in-plane Y direction, so the tangent is that unit axis.
                Point Xaxis = EllipseGradient(Shape.S);
                Point Yaxis = Point.Cross(Shape.Normal, Xaxis);
                Point uaxis = Yaxis.UnitVector();
                return uaxis;
            }
        }
        public override Point VectorE
        {
            get
            {
                // Same construction as VectorS, evaluated at the end point.
                Point Xaxis = EllipseGradient(Shape.E);
                Point Yaxis = Point.Cross(Shape.Normal, Xaxis);
                Point uaxis = Yaxis.UnitVector();
                return uaxis;
            }
        }
        public override double Length
        {
            get
            {
                return 0.0;
            }
            set
            {
            }
        }
        public override UInt32 MaterialColor
        {
            get
            {
                return 0;
            }
        }

        // Methods
        public override void Read(BinaryReader reader, uint version)
        {
            // The seven ellipse-arc fields follow the base fields in the same order Write uses,
            // with the two angles last.
            base.Read(reader, version);
            Shape.Center = Calc.ReadPoint(reader);
            Shape.Normal = Calc.ReadPoint(reader);
            Shape.Vector = Calc.ReadPoint(reader);
            Shape.XRadius = reader.ReadDouble();
            Shape.YRadius = reader.ReadDouble();
            Shape.StartAngle = reader.ReadDouble();
            Shape.SweepAngle = reader.ReadDouble();
        }
        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            Calc.WritePoint(writer, Shape.Center);
            Calc.WritePoint(writer, Shape.Normal);
            Calc.WritePoint(writer, Shape.Vector);
            writer.Write(Shape.XRadius);
            writer.Write(Shape.YRadius);
            writer.Write(Shape.StartAngle);
            writer.Write(Shape.SweepAngle);
        }
        public override void Move(Point vector)
        {
            Shape.Move(vector);
        }
        public override void Rotate(Matrix matrix)
        {
            Shape.Rotate(matrix);
        }
        public override bool IsNearGeometry(RevitGeometry source, bool isCheckPosition)
        {
            if (base.IsNearGeometry(source, isCheckPosition) == false)
            {
                return false;
            }
            // Reached only after the base comparison succeeds; the cast requires source to be a
            // RevitEllipseArc.
            RevitEllipseArc target = (RevitEllipseArc)source;
            // When isCheckPosition is false, the centers are not compared.
            if (isCheckPosition == true)
            {
                if (Shape.Center.IsNear(target.Shape.Center) == false)
                {
                    return false;
                }
            }
            // There is no absolute value here, so a dot product of -1 (a reversed normal or axis)
            // fails, whereas RevitEllipse accepts it.
            if (DotCAD.Math.Calc.IsNearValue(Point.Dot(Shape.Normal, target.Shape.Normal), 1.0) == false)
            {
                return false;
            }
            if (DotCAD.Math.Calc.IsNearValue(Point.Dot(Shape.Vector, target.Shape.Vector), 1.0) == false)
            {
                return false;
            }
            if (DotCAD.Math.Calc.IsNearValue(Shape.XRadius, target.Shape.XRadius) == false)
            {
                return false;
            }
            if (DotCAD.Math.Calc.IsNearValue(Shape.YRadius, target.Shape.YRadius) == false)
            {
                return false;
            }
            // The angles use an explicit tolerance of 0.1 in whatever units StartAngle and
            // SweepAngle are stored in.
            if (DotCAD.Math.Calc.IsNearValue(Shape.StartAngle, target.Shape.StartAngle, 0.1) == false)
            {
                return false;
            }
            if (DotCAD.Math.Calc.IsNearValue(Shape.SweepAngle, target.Shape.SweepAngle, 0.1) == false)
            {
                return false;
            }
            return true;
        }
        private Point EllipseGradient(Point point)
        {
            // This builds a right-handed in-plane frame: xdir follows Vector and ydir is Normal
            // crossed with xdir, both normalized.
            Point xdir = Shape.Vector.UnitVector();
            Point ydir = Point.Cross(Shape.Normal, xdir).UnitVector();
            Point offset = point - Shape.Center;
            // Example: with XRadius 2 and an offset of 2 along xdir, x = 2 / 4 = 0.5; an offset of
            // 1 along ydir with YRadius 1 gives y = 1.
            double x = Point.Dot(offset, xdir) / (Shape.XRadius * Shape.XRadius);
            double y = Point.Dot(offset, ydir) / (Shape.YRadius * Shape.YRadius);
            // The result is not normalized; VectorS and VectorE normalize only after the cross
            // product.
            return xdir * x + ydir * y;
        }
        public override Point Project(Point point)
        {
            // The projection result comes from Shape.Project unchanged.
            Point result = Shape.Project(point);
            return result;
        }
        public override PointArray Tessellate()
        {
            // The sample points come from Shape.Divide, and their density and order are decided
            // there.
            PointArray points = Shape.Divide();
            return points;
        }

        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            // For a source of another type only the base state is copied.
            if (typeof(RevitEllipseArc).IsInstanceOfType(source) == false)
            {
                return;
            }
            Shape = ((RevitEllipseArc)source).Shape;
        }
        public override RevitGeometry Clone()
        {
            RevitEllipseArc geom = new RevitEllipseArc();
            // Copy transfers the base state and Shape into the new instance.
            geom.Copy(this);
            return geom;
        }
    }
}
