using System.IO;
using DotCAD.Math;

namespace SelveFen
{
    /// <summary>
    /// Circle outline. Width and Height both report the diameter.
    /// </summary>
    public class RevitCircle : RevitLoop
    {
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

        public override PrimitiveTypes PrimitiveType
        { get { return (PrimitiveTypes.Circle); } }

        /// <summary>
        /// Diameter, for example radius 150 gives 300.
        /// </summary>
        public override double Width
        { get { return (Shape.Radius * 2.0); } }

        public override double Height
        { get { return (Shape.Radius * 2.0); } }


        //メソッド
        public override void Read(BinaryReader reader, uint version)
        {
            // The order must match Write after the type byte: centre, normal, vector, radius.
            Point center = RevitPrimitive.ReadPoint(reader);
            Shape.Center = center;
            Point normal = RevitPrimitive.ReadPoint(reader);
            Shape.Normal = normal;
            Point vector = RevitPrimitive.ReadPoint(reader);
            Shape.Vector = vector;
            Shape.Radius = reader.ReadDouble();
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            writer.Write((byte)PrimitiveType);
            RevitPrimitive.WritePoint(writer, Shape.Center);
            RevitPrimitive.WritePoint(writer, Shape.Normal);
            RevitPrimitive.WritePoint(writer, Shape.Vector);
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

        public override bool IsNear(RevitLoop loop)
        {
            if (!base.IsNear(loop))
            { return (false); }

            RevitCircle loopCircle = loop as RevitCircle;
            // Opposite normals count as equal. For a circle, Vector only gives the in-plane
            // reference direction, yet it still has to match up to sign.
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Normal, loopCircle.Shape.Normal)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Vector, loopCircle.Shape.Vector)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(Shape.Radius, loopCircle.Shape.Radius))
            { return (false); }

            return (true);
        }

        /// <summary>
        /// Only another RevitCircle is copied; any other source leaves this circle unchanged.
        /// </summary>
        public override void Copy(RevitPrimitive source)
        {
            if (typeof(RevitCircle).IsInstanceOfType(source))
            {
                RevitCircle circle = (RevitCircle)source;
                this.Shape = circle.Shape;
            }
        }

        public override RevitPrimitive Clone()
        {
            RevitCircle clone = new RevitCircle();
            clone.Copy(this);
            return (clone);
        }
    }
}
