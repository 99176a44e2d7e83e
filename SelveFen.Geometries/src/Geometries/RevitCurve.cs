/*
 * Represents curves that are written to and read from a binary stream; RevitArc is the
 * circular-arc case and keeps its geometry in an Arc held in the Shape field. A curve is written
 * as a geometry-type byte, then the RevitGeometry base fields, then the subclass's own fields, and
 * RevitArc.Read takes the base fields and its arc fields in the same order that RevitArc.Write
 * puts them out. End points, length, projection, movement and rotation come from Shape, while the
 * end tangents are worked out here from the arc's normal and radius vectors.
 */
using DotCAD.Math;
using System.IO;

namespace SelveFen.Geometries
{
    public abstract class RevitCurve : RevitGeometry
    {
        public abstract Point PointS { get; }
        public abstract Point PointE { get; }
        public abstract Point VectorS { get; }
        public abstract Point VectorE { get; }

        public abstract double Length { get; set; }

        public abstract Point Project(Point point);

        public abstract PointArray Tessellate();

        /// <summary>
        /// The type byte goes out before the base fields, so a reader can tell which subclass to
        /// build before reading the rest.
        /// </summary>
        public override void Write(BinaryWriter writer, uint version)
        {
            writer.Write((byte)GeometryType);
            base.Write(writer, version);
        }
    }

    public class RevitArc : RevitCurve
    {
        public Arc Shape;

        public override GeometryTypes GeometryType
        {
            get { return GeometryTypes.Arc; }
        }

        public override Point PointS
        {
            get { return Shape.S; }
        }

        public override Point PointE
        {
            get { return Shape.E; }
        }

        public override Point VectorS
        {
            get
            {
                // The start tangent is Normal × (S − Center), scaled to unit length. For example,
                // Normal (0,0,1) and S − Center = (1,0,0) give (0,1,0), which points along the
                // sweep in the right-handed sense about Normal.
                Point vector = Shape.S - Shape.Center;
                Point vectorS = Point.Cross(Shape.Normal, vector);

                return vectorS.UnitVector();
            }
        }

        public override Point VectorE
        {
            get
            {
                Point vector = Shape.E - Shape.Center;
                Point vectorE = Point.Cross(Shape.Normal, vector);

                return vectorE.UnitVector();
            }
        }

        public override double Length
        {
            get { return Shape.Length(); }
            // The new length is turned into a sweep of length / Radius radians, then converted to
            // degrees. For example, radius 1000 and length 1570.8 give 1.5708 rad, about 90
            // degrees. StartAngle and Radius keep their values.
            set { Shape.SweepAngle = Angle.ToDegree(value / Shape.Radius); }
        }

        public override uint MaterialColor
        {
            // Arcs carry no colour of their own, so this always reports 0.
            get { return 0; }
        }

        public override void Read(BinaryReader reader, uint version)
        {
            // The fields must be read in exactly the order that Write puts them out; reordering
            // either method breaks every stored file.
            base.Read(reader, version);
            Shape.Center = Calc.ReadPoint(reader);
            Shape.Normal = Calc.ReadPoint(reader);
            Shape.Vector = Calc.ReadPoint(reader);
            Shape.Radius = reader.ReadDouble();
            Shape.StartAngle = reader.ReadDouble();
            Shape.SweepAngle = reader.ReadDouble();
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);

            Calc.WritePoint(writer, Shape.Center);
            Calc.WritePoint(writer, Shape.Normal);
            Calc.WritePoint(writer, Shape.Vector);
            writer.Write(Shape.Radius);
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

        public override Point Project(Point point)
        {
            return Shape.Project(point);
        }

        /// <summary>
        /// Normals compare by signed dot product, since reversing one changes the traversal
        /// direction; angles use the looser 0.1 tolerance, as for the elliptical arc.
        /// </summary>
        public override bool IsNearGeometry(RevitGeometry source, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(source, isCheckPosition))
            {
                return false;
            }

            // The cast throws if source is not a RevitArc.
            RevitArc arc = (RevitArc)source;
            if (isCheckPosition && !Shape.Center.IsNear(arc.Shape.Center))
            {
                return false;
            }
            if (!Calc.IsNearValue(Point.Dot(Shape.Normal, arc.Shape.Normal), 1.0))
            {
                return false;
            }
            if (!Calc.IsNearValue(Shape.Radius, arc.Shape.Radius))
            {
                return false;
            }
            // Start and end points fix where the arc lies on its circle, whatever Vector and
            // StartAngle were used to describe it.
            if (!isCheckPosition)
            {
                // Without a position check, arcs of the same radius and orientation match if their
                // sweeps differ by no more than 0.1 degrees, wherever they start.
                return Calc.IsNearValue(Shape.SweepAngle, arc.Shape.SweepAngle, 0.1);
            }
            return Shape.S.IsNear(arc.Shape.S) && Shape.E.IsNear(arc.Shape.E);
        }

        /// <summary>
        /// Points along the arc from S to E, one segment for every 10 degrees of sweep or part of
        /// it.
        /// </summary>
        public override PointArray Tessellate()
        {
            // A sweep of 95 degrees gives ceil(9.5) = 10 segments, and a negative sweep counts by
            // its size. A zero sweep gives 0, which Max raises to 1 so that Divide always gets at
            // least one segment.
            int count = (int)System.Math.Ceiling(System.Math.Abs(Shape.SweepAngle) / 10.0);
            PointArray points = new PointArray();
            foreach (Point point in Shape.Divide(System.Math.Max(count, 1)))
            {
                points.Add(point);
            }
            return points;
        }

        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            // If source is some other geometry, only the base fields are copied and Shape keeps
            // its current value.
            if (typeof(RevitArc).IsInstanceOfType(source))
            {
                Shape = ((RevitArc)source).Shape;
            }
        }

        public override RevitGeometry Clone()
        {
            RevitArc arc;

            arc = new RevitArc();
            arc.Copy(this);

            return arc;
        }
    }
}
