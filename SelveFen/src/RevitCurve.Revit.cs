/*
 * Wraps a straight line as a curve primitive and builds the program's line and arc shapes from
 * Revit curves, multiplying Revit's internal feet by 304.8 to get millimetres. Every property and
 * transform reads or changes the Shape field directly. Write puts a type byte before the two
 * points, but Read takes only the points, so the stream must already be past that byte when Read
 * is called.
 */
using DotCAD.Math;
using System.IO;

namespace SelveFen
{
    public class RevitLine : RevitCurve
    {
        public Line Shape;

        public override PrimitiveTypes PrimitiveType
        {
            get { return PrimitiveTypes.Line; }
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
                Point vector;

                vector = Shape.E - Shape.S;

                return vector.UnitVector();
            }
        }

        /// <summary>
        /// A straight line has one direction, so the end tangent is the same unit vector from S to
        /// E as the start tangent.
        /// </summary>
        public override Point VectorE
        {
            get
            {
                Point vector;

                vector = Shape.E - Shape.S;

                return vector.UnitVector();
            }
        }

        public override double Length
        {
            get { return Shape.Length(); }
            // The start point stays fixed, and E is moved to S plus Shape.Vector multiplied by the
            // new value.
            set
            {
                Point vector = Shape.Vector * value;
                Point point = Shape.S + vector;

                Shape.E = point;
            }
        }

        public override void Read(BinaryReader reader, uint version)
        {
            Shape.S = ReadPoint(reader);
            Shape.E = ReadPoint(reader);
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            writer.Write((byte)PrimitiveType);

            WritePoint(writer, Shape.S);
            WritePoint(writer, Shape.E);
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

        public override void Copy(RevitPrimitive source)
        {
            // Only a RevitLine source is taken; any other primitive leaves this line unchanged.
            if (typeof(RevitLine).IsInstanceOfType(source))
            {
                Shape = ((RevitLine)source).Shape;
            }
        }

        public override RevitPrimitive Clone()
        {
            RevitLine line;

            line = new RevitLine();
            line.Copy(this);

            return line;
        }

        public static RevitLine Create(Autodesk.Revit.DB.Line line)
        {
            RevitLine eLine = new RevitLine();

            // GetEndPoint(0) is the start and GetEndPoint(1) the end, and each one is scaled from
            // feet to millimetres.
            Point pointS = CreatePoint(line.GetEndPoint(0)) * 304.8;
            eLine.Shape.S = pointS;

            Point pointE = CreatePoint(line.GetEndPoint(1)) * 304.8;
            eLine.Shape.E = pointE;

            return eLine;
        }
    }

    public partial class RevitArc
    {
        public static RevitArc Create(Autodesk.Revit.DB.Arc arc)
        {
            RevitArc eArc = new RevitArc();

            Point pointC = CreatePoint(arc.Center) * 304.8;
            eArc.Shape.Center = pointC;

            // The start direction comes from the unscaled points, but a unit vector does not
            // depend on scale, so the arc can be measured from this vector with StartAngle 0.
            Point cPointS = CreatePoint(arc.GetEndPoint(0)) - CreatePoint(arc.Center);
            Point pointS = cPointS.UnitVector();
            eArc.Shape.Vector = pointS;

            Point pointN = CreatePoint(arc.Normal);
            eArc.Shape.Normal = pointN;

            eArc.Shape.Radius = arc.Radius * 304.8;
            eArc.Shape.StartAngle = 0;
            // The sweep in degrees is the arc's share of a full circle, taken while length and
            // radius are both still in feet: radius 2 and length 2π give 2π / 4π × 360 = 180.
            eArc.Shape.SweepAngle = arc.Length / (arc.Radius * System.Math.PI * 2) * 360;

            return eArc;
        }
    }
}
