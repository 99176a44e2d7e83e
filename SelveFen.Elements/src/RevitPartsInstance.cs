/*
 * A placed part, identified by PartsID, with a position point plus a normal and a direction
 * vector, stored after the base element data in a fixed order. Move translates only the position,
 * so Normal and Vector act as directions that a shift leaves unchanged. Rotate applies the matrix
 * to all three, keeping the orientation consistent with the moved position.
 */
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Geometries;

namespace SelveFen.Elements
{
    public class RevitPartsInstance : RevitElement
    {
        public int PartsID;
        public Point Point;
        public Point Normal;
        public Point Vector;

        public RevitPartsInstance() {}
        public override ElementTypes ElementType => ElementTypes.PartsInstance;

        public override void Read(System.IO.BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            PartsID = reader.ReadInt32();
            Point = Calc.ReadPoint(reader);
            Normal = Calc.ReadPoint(reader);
            Vector = Calc.ReadPoint(reader);
            System.GC.KeepAlive(this);
        }

        public override void Write(System.IO.BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            writer.Write(PartsID);
            Calc.WritePoint(writer, Point);
            Calc.WritePoint(writer, Normal);
            Calc.WritePoint(writer, Vector);
            System.GC.KeepAlive(this);
        }

        public override void Move(Point vector)
        {
            base.Move(vector);
            // Only the position is shifted; Normal and Vector stay as they are.
            Point += vector;
            System.GC.KeepAlive(this);
        }

        public override void Rotate(Matrix matrix)
        {
            base.Rotate(matrix);
            Point *= matrix;
            Normal *= matrix;
            Vector *= matrix;
            System.GC.KeepAlive(this);
        }
    }
}
