/*
 * Holds an H-shaped section as a loop geometry, built from a base point, normal, reference vector,
 * overall width and height, and flange width and height. CenterPoint reports the base point. Write
 * puts a type byte and then these seven fields; Read takes the same fields in order without the
 * type byte. Near-equality needs matching orientation up to sign and all four dimensions within
 * tolerance.
 */
using System.IO;
using DotCAD.Math;

namespace SelveFen
{
    public class RevitShapeOfHType : RevitLoop
    {
        /// <summary>
        /// Holds all state; CreateFromPolyface assigns it after it detects an H outline.
        /// </summary>
        public ShapeOfHType Shape;

        //コンストラクタ
        public RevitShapeOfHType()
        { }

        //プロパティ
        public override Point CenterPoint
        { get { return (Shape.BasePoint); } }

        public override Point Normal
        { get { return (Shape.Normal); } }

        public override Point Vector
        { get { return (Shape.Vector); } }

        public override PrimitiveTypes PrimitiveType
        { get { return (PrimitiveTypes.ShapeOfHType); } }

        public override double Width
        { get { return (Shape.Width); } }

        public override double Height
        { get { return (Shape.Height); } }


        //メソッド
        public override void Read(BinaryReader reader, uint version)
        {
            // The base point goes to BasePoint. Four doubles follow in the order width, height,
            // flange width, flange height, and Write mirrors this order.
            Point center = RevitPrimitive.ReadPoint(reader);
            Shape.BasePoint = center;
            Point normal = RevitPrimitive.ReadPoint(reader);
            Shape.Normal = normal;
            Point vector = RevitPrimitive.ReadPoint(reader);
            Shape.Vector = vector;
            Shape.Width = reader.ReadDouble();
            Shape.Height = reader.ReadDouble();
            Shape.FlangeWidth = reader.ReadDouble();
            Shape.FlangeHeight = reader.ReadDouble();
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            writer.Write((byte)PrimitiveType);
            RevitPrimitive.WritePoint(writer, Shape.BasePoint);
            RevitPrimitive.WritePoint(writer, Shape.Normal);
            RevitPrimitive.WritePoint(writer, Shape.Vector);
            writer.Write(Shape.Width);
            writer.Write(Shape.Height);
            writer.Write(Shape.FlangeWidth);
            writer.Write(Shape.FlangeHeight);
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

            RevitShapeOfHType loopHType = loop as RevitShapeOfHType;
            // Checks stop at the first mismatch. A reversed normal or vector still passes because
            // the absolute dot product is compared with 1, and the base point is not compared.
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Normal, loopHType.Shape.Normal)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Vector, loopHType.Shape.Vector)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(Shape.Width, loopHType.Shape.Width))
            { return (false); }
            if (!Calc.IsNearValue(Shape.Height, loopHType.Shape.Height))
            { return (false); }
            if (!Calc.IsNearValue(Shape.FlangeWidth, loopHType.Shape.FlangeWidth))
            { return (false); }
            if (!Calc.IsNearValue(Shape.FlangeHeight, loopHType.Shape.FlangeHeight))
            { return (false); }

            return (true);
        }

        public override void Copy(RevitPrimitive source)
        {
            // Other source types are ignored.
            if (typeof(RevitShapeOfHType).IsInstanceOfType(source))
            {
                RevitShapeOfHType shape = (RevitShapeOfHType)source;
                this.Shape = shape.Shape;
            }
        }

        public override RevitPrimitive Clone()
        {
            RevitShapeOfHType clone = new RevitShapeOfHType();
            clone.Copy(this);
            return (clone);
        }
    }
}
