/*
 * Wraps a Circle value as a loop geometry. It exposes the circle's center, normal, reference
 * vector and diameter through the RevitLoop properties. It writes and reads its fields after the
 * base record, moves and rotates the circle in place, and compares it with another circle within
 * tolerance. Tessellate samples the outline as a closed point array, and Clone creates an empty
 * instance and fills it through Copy, so cloning and copying follow the same path.
 */
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    public class RevitCircle : RevitLoop
    {
        /// <summary>
        /// Holds all geometric state: every property and method reads or writes this field
        /// directly, and Copy replaces it as a whole.
        /// </summary>
        public Circle Shape;

        //コンストラクタ
        public RevitCircle()
        { }

        //プロパティ
        public override Point CenterPoint
        { get { return (Shape.Center); } }

        public override Point Normal
        { get { return (Shape.Normal); } }

        public override Point Vector
        { get { return (Shape.Vector); } }

        public override GeometryTypes GeometryType
        { get { return (GeometryTypes.Circle); } }

        /// <summary>
        /// Both extents are the diameter, so a radius of 2.5 gives a Width and Height of 5.0.
        /// </summary>
        public override double Width
        { get { return (Shape.Radius * 2.0); } }

        public override double Height
        { get { return (Shape.Radius * 2.0); } }

        public override uint MaterialColor
        { get { return (0); } }


        //メソッド
        public override void Read(BinaryReader reader, uint version)
        {
            // The type byte that RevitLoop.Write puts first is not read here, so reading begins
            // with the base record.
            base.Read(reader, version);
            // Fields come in the order Write emits them after the base data: center, normal,
            // vector, radius. Changing one side without the other misaligns the stream.
            Point center = Calc.ReadPoint(reader);
            Shape.Center = center;
            Point normal = Calc.ReadPoint(reader);
            Shape.Normal = normal;
            Point vector = Calc.ReadPoint(reader);
            Shape.Vector = vector;
            Shape.Radius = reader.ReadDouble();
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            Calc.WritePoint(writer, Shape.Center);
            Calc.WritePoint(writer, Shape.Normal);
            Calc.WritePoint(writer, Shape.Vector);
            writer.Write(Shape.Radius);
        }

        public override void Move(Point vector)
        {
            Shape.Move(vector);
        }

        public override void Rotate(Matrix matrix)
        {
            Shape.Rotate(matrix);
        }

        public override bool IsNearGeometry(RevitGeometry loop, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(loop, isCheckPosition))
            { return (false); }

            RevitCircle loopCircle = loop as RevitCircle;
            // The center is compared only when isCheckPosition is true, so two equal circles in
            // different places can still count as near.
            if (isCheckPosition && !Shape.Center.IsNear(loopCircle.Shape.Center))
            { return (false); }
            // Orientation uses the absolute dot product, so opposite directions count as near:
            // (0,0,1) and (0,0,-1) give |−1| = 1.
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Normal, loopCircle.Shape.Normal)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Vector, loopCircle.Shape.Vector)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(Shape.Radius, loopCircle.Shape.Radius))
            { return (false); }

            return (true);
        }

        /// <summary>
        /// Closed outline of 36 segments, starting and ending on the Vector side.
        /// </summary>
        public override PointArray Tessellate()
        {
            PointArray points = new PointArray();
            Point yVector = YVector;
            // i runs from 0 to 36 in steps of π/18 (10°), giving 37 points. i = 36 reaches 2π and
            // repeats the first point, which closes the loop. At i = 9 the point is Center +
            // YVector * Radius.
            for (int i = 0; i <= 36; i++)
            {
                double radian = i * System.Math.PI / 18.0;
                points.Add(Shape.Center + (Shape.Vector * System.Math.Cos(radian) + yVector * System.Math.Sin(radian)) * Shape.Radius);
            }
            return (points);
        }

        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            // A source of another type leaves Shape unchanged after the base copy.
            if (typeof(RevitCircle).IsInstanceOfType(source))
            {
                RevitCircle circle = (RevitCircle)source;
                this.Shape = circle.Shape;
            }
        }

        public override RevitGeometry Clone()
        {
            RevitCircle clone = new RevitCircle();
            clone.Copy(this);
            return (clone);
        }
    }
}
