/*
 * Wraps an Ellipse value as a closed loop geometry whose frame, size and tessellation all come
 * from the single Shape field. Read and Write handle the base class's fields first and then the
 * ellipse fields. Move and Rotate change only Shape, so every property that reads from it follows
 * the change. IsNearGeometry adds tolerance checks on top of the base comparison. Clone builds an
 * empty instance and fills it through Copy, so any new state has to be handled in Copy.
 */
using System;
using System.IO;
using SelveFen;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    public class RevitEllipse : RevitLoop
    {
        // Members
        public Ellipse Shape;

        public override Point CenterPoint
        {
            get
            {
                return Shape.Center;
            }
        }
        public override Point Normal
        {
            get
            {
                return Shape.Normal;
            }
        }
        public override Point Vector
        {
            get
            {
                return Shape.Vector;
            }
        }

        // Properties
        public override GeometryTypes GeometryType
        {
            get
            {
                return GeometryTypes.Ellipse;
            }
        }
        public override double Width
        {
            get
            {
                // Full extent taken from the X radius: an XRadius of 3 gives a Width of 6; Height
                // does the same with YRadius.
                return Shape.XRadius * 2.0;
            }
        }
        public override double Height
        {
            get
            {
                return Shape.YRadius * 2.0;
            }
        }
        public override uint MaterialColor
        {
            get
            {
                // Ellipses always report color 0, whatever the base class holds.
                return 0;
            }
        }

        // Methods
        public override void Read(BinaryReader reader, uint version)
        {
            // The base fields come first, then Center, Normal, Vector, XRadius and YRadius in
            // exactly the order Write emits them, so the two methods must change together.
            base.Read(reader, version);
            Shape.Center = Calc.ReadPoint(reader);
            Shape.Normal = Calc.ReadPoint(reader);
            Shape.Vector = Calc.ReadPoint(reader);
            Shape.XRadius = reader.ReadDouble();
            Shape.YRadius = reader.ReadDouble();
        }
        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            Calc.WritePoint(writer, Shape.Center);
            Calc.WritePoint(writer, Shape.Normal);
            Calc.WritePoint(writer, Shape.Vector);
            writer.Write(Shape.XRadius);
            writer.Write(Shape.YRadius);
        }
        public override void Move(Point vector)
        {
            // Translation is delegated entirely to Shape; no other state here needs updating.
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
            // RevitEllipse.
            RevitEllipse target = (RevitEllipse)source;
            // When isCheckPosition is false, two ellipses of equal shape and orientation but
            // different centers still compare as near.
            if (isCheckPosition == true)
            {
                if (Shape.Center.IsNear(target.Shape.Center) == false)
                {
                    return false;
                }
            }
            // The absolute value lets a dot product of -1 pass too, so for unit normals a flipped
            // normal still counts as the same plane orientation.
            if (DotCAD.Math.Calc.IsNearValue(Math.Abs(Point.Dot(Shape.Normal, target.Shape.Normal)), 1.0) == false)
            {
                return false;
            }
            // The same parallel-or-opposite test applies to the in-plane axis Vector.
            if (DotCAD.Math.Calc.IsNearValue(Math.Abs(Point.Dot(Shape.Vector, target.Shape.Vector)), 1.0) == false)
            {
                return false;
            }
            // Radii are compared with the library's default tolerance, X against X and Y against
            // Y, so swapped radii fail.
            if (DotCAD.Math.Calc.IsNearValue(Shape.XRadius, target.Shape.XRadius) == false)
            {
                return false;
            }
            if (DotCAD.Math.Calc.IsNearValue(Shape.YRadius, target.Shape.YRadius) == false)
            {
                return false;
            }
            return true;
        }
        public override PointArray Tessellate()
        {
            // Sampling density and point order are whatever Shape.Divide produces.
            PointArray points = Shape.Divide();
            return points;
        }

        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            // For a source of another type only the base state is copied and Shape is left
            // unchanged.
            if (typeof(RevitEllipse).IsInstanceOfType(source) == false)
            {
                return;
            }
            Shape = ((RevitEllipse)source).Shape;
        }
        public override RevitGeometry Clone()
        {
            RevitEllipse geom = new RevitEllipse();
            // Copy copies the base state and Shape, so the clone matches this instance.
            geom.Copy(this);
            return geom;
        }
    }
}
