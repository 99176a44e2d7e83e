/*
 * Holds an O-type section defined by a base point, normal, reference vector, width, height and
 * flange thickness. Its Write depends on the target version. From 513 up it writes its own record;
 * below that it writes a plain rectangle record through RevitRectangle and drops FlangeThickness.
 * Read has no version branch and always expects the O-type layout. Move, Rotate, IsNear and Clone
 * follow the same pattern as the other loop shapes.
 */
using System.IO;
using DotCAD.Math;

namespace SelveFen
{
    public class RevitShapeOfOType : RevitLoop
    {
        public ShapeOfOType Shape;

        //コンストラクタ
        public RevitShapeOfOType()
        { }

        //プロパティ
        public override Point CenterPoint
        { get { return (Shape.BasePoint); } }

        public override Point Normal
        { get { return (Shape.Normal); } }

        public override Point Vector
        { get { return (Shape.Vector); } }

        public override PrimitiveTypes PrimitiveType
        { get { return (PrimitiveTypes.ShapeOfOType); } }

        public override double Width
        { get { return (Shape.Width); } }

        public override double Height
        { get { return (Shape.Height); } }


        //メソッド
        public override void Read(BinaryReader reader, uint version)
        {
            // There is no version check here, so the stream must hold the O-type layout of three
            // points and three doubles.
            Point center = RevitPrimitive.ReadPoint(reader);
            Shape.BasePoint = center;
            Point normal = RevitPrimitive.ReadPoint(reader);
            Shape.Normal = normal;
            Point vector = RevitPrimitive.ReadPoint(reader);
            Shape.Vector = vector;
            Shape.Width = reader.ReadDouble();
            Shape.Height = reader.ReadDouble();
            Shape.FlangeThickness = reader.ReadDouble();
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            // Version 513 and above gets the full record; version 512, for example, falls to the
            // rectangle branch.
            if (version >= 513u) //GenericModelVersionと同一バージョンの連携モジュールは、
            {
                writer.Write((byte)PrimitiveType);
                RevitPrimitive.WritePoint(writer, Shape.BasePoint);
                RevitPrimitive.WritePoint(writer, Shape.Normal);
                RevitPrimitive.WritePoint(writer, Shape.Vector);
                writer.Write(Shape.Width);
                writer.Write(Shape.Height);
                writer.Write(Shape.FlangeThickness);
            }
            else //バージョンが小さい連携モジュールはShapeプロパティを認識しないので、
            { //単純な矩形に書き換える。
                // The rectangle takes BasePoint as its center, plus the same orientation and size.
                // The stream then carries the Rectangle type byte, three points and two doubles,
                // with no flange thickness.
                RevitRectangle rect = new RevitRectangle();
                rect.Shape.Center = Shape.BasePoint;
                rect.Shape.Normal = Shape.Normal;
                rect.Shape.Vector = Shape.Vector;
                rect.Shape.Width = Shape.Width;
                rect.Shape.Height = Shape.Height;
                rect.Write(writer, version);
                //↑これはRevit上でGenericModelの形が四角になったりする事はないが、
                //　HData.FromBuffer()で旧連携モジュールのEMLを読み込んだ時、正常にGenericModelが認識される。
            }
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

            // Compares orientation up to sign, then width, height and flange thickness; the base
            // point is not compared.
            RevitShapeOfOType loopOType = loop as RevitShapeOfOType;
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Normal, loopOType.Shape.Normal)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(Shape.Vector, loopOType.Shape.Vector)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(Shape.Width, loopOType.Shape.Width))
            { return (false); }
            if (!Calc.IsNearValue(Shape.Height, loopOType.Shape.Height))
            { return (false); }
            if (!Calc.IsNearValue(Shape.FlangeThickness, loopOType.Shape.FlangeThickness))
            { return (false); }

            return (true);
        }

        public override void Copy(RevitPrimitive source)
        {
            // Assigns the whole Shape; a source of another type is ignored.
            if (typeof(RevitShapeOfOType).IsInstanceOfType(source))
            {
                RevitShapeOfOType shape = (RevitShapeOfOType)source;
                this.Shape = shape.Shape;
            }
        }

        public override RevitPrimitive Clone()
        {
            RevitShapeOfOType clone = new RevitShapeOfOType();
            clone.Copy(this);
            return (clone);
        }
    }
}
