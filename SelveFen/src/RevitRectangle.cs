/*
 * Represents a rectangular profile defined by a center, normal, reference vector, width and
 * height, all held in one Rectangle value. Read and Write use the same field order, but only Write
 * puts the type byte in front. Move and Rotate pass straight to the shape. IsNear compares
 * orientation and size but not the center, and Clone goes through Copy.
 */
using System.IO;
using DotCAD.Math;

namespace SelveFen
{
    public class RevitRectangle : RevitLoop
    {
        public DotCAD.Math.Rectangle Shape;

        //コンストラクタ
        public RevitRectangle()
        { }

        //プロパティ
        public override Point CenterPoint
        { get { return (Shape.Center); } }

        public override Point Normal
        { get { return (Shape.Normal); } }

        public override Point Vector
        { get { return (Shape.Vector); } }

        public override PrimitiveTypes PrimitiveType
        { get { return (PrimitiveTypes.Rectangle); } }

        public override double Width
        { get { return (Shape.Width); } }

        public override double Height
        { get { return (Shape.Height); } }


        //メソッド
        public override void Read(BinaryReader reader, uint version)
        {
            // The order must stay center, normal, vector, width, height to match Write.
            // RevitShapeOfOType also emits this layout when writing for older versions.
            Point center = RevitPrimitive.ReadPoint(reader);
            Shape.Center = center;
            Point normal = RevitPrimitive.ReadPoint(reader);
            Shape.Normal = normal;
            Point vector = RevitPrimitive.ReadPoint(reader);
            Shape.Vector = vector;
            Shape.Width = reader.ReadDouble();
            Shape.Height = reader.ReadDouble();
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            // The type byte goes first and no base record follows, so the record is the type byte,
            // three points and two doubles.
            writer.Write((byte)PrimitiveType);
            RevitPrimitive.WritePoint(writer, Shape.Center);
            RevitPrimitive.WritePoint(writer, Shape.Normal);
            RevitPrimitive.WritePoint(writer, Shape.Vector);
            writer.Write(Shape.Width);
            writer.Write(Shape.Height);
        }

        public override void Move(Point vector)
        {
            Shape.Move(vector);
        }

        public override void Rotate(Matrix matrix)
        {
            Shape.Rotate(matrix);
        }

        public override bool IsNear(RevitLoop loop)
        {
            if (!base.IsNear(loop))
            { return (false); }

            RevitRectangle loopRectangle = loop as RevitRectangle;
            // Directions count as near when the absolute dot product is about 1, so a rectangle of
            // the same size facing the opposite way matches. Position is not compared.
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Normal, loopRectangle.Shape.Normal)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Vector, loopRectangle.Shape.Vector)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(Shape.Width, loopRectangle.Shape.Width))
            { return (false); }
            if (!Calc.IsNearValue(Shape.Height, loopRectangle.Shape.Height))
            { return (false); }

            return (true);
        }


        public override void Copy(RevitPrimitive source)
        {
            // Other source types leave Shape untouched.
            if (typeof(RevitRectangle).IsInstanceOfType(source))
            {
                RevitRectangle rectangle = (RevitRectangle)source;
                this.Shape = rectangle.Shape;
            }
        }

        public override RevitPrimitive Clone()
        {
            RevitRectangle clone = new RevitRectangle();
            clone.Copy(this);
            return (clone);
        }
    }
}
