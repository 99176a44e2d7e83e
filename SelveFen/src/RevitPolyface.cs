/*
 * Keeps a free-form Polyface as a loop geometry: a placement point, a normal, a reference vector
 * and a list of 2D vertices. The Polyface instance is created once in the constructor and is never
 * replaced. Copy and Read fill it in place, and the Shape property hands out that same instance.
 * Width and Height come from the vertex extents, and near-equality compares orientation and
 * vertices.
 */
using System.IO;
using DotCAD.Math;

namespace SelveFen
{
    public class RevitPolyface : RevitLoop
    {
        /// <summary>
        /// This instance belongs to this object; callers reach it through Shape and may change it.
        /// </summary>
        private Polyface shape;

        public RevitPolyface()
        {
            shape = new Polyface();
        }

        public Polyface Shape
        {
            get { return shape; }
        }

        public override Point CenterPoint
        {
            get { return shape.Point; }
        }

        public override Point Normal
        {
            get { return shape.Normal; }
        }

        public override Point Vector
        {
            get { return shape.Vector; }
        }

        public override PrimitiveTypes PrimitiveType
        {
            get { return PrimitiveTypes.Polyface; }
        }

        public override double Width
        {
            // Measured on the stored 2D vertex coordinates, not along Vector.
            get { return (shape.Vertexs.Maximum().X - shape.Vertexs.Minimum().X); }
        }

        public override double Height
        {
            get { return (shape.Vertexs.Maximum().Y - shape.Vertexs.Minimum().Y); }
        }

        public override void Read(BinaryReader reader, uint version)
        {
            shape.Point = RevitPrimitive.ReadPoint(reader);
            shape.Normal = RevitPrimitive.ReadPoint(reader);
            shape.Vector = RevitPrimitive.ReadPoint(reader);

            // A 32-bit count comes before the vertices; zero or a negative count reads no
            // vertices. Vertices that are read are appended to the existing list.
            int count = reader.ReadInt32();
            if (count > 0)
            {
                for (int index = count; index > 0; index--)
                {
                    Point2D vertex = RevitPrimitive.ReadPoint2D(reader);
                    shape.Vertexs.Add(vertex);
                }
            }
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            // Writes its own type byte and no base record, then point, normal, vector, count and
            // vertices, the order Read expects.
            writer.Write((byte)PrimitiveType);
            RevitPrimitive.WritePoint(writer, shape.Point);
            RevitPrimitive.WritePoint(writer, shape.Normal);
            RevitPrimitive.WritePoint(writer, shape.Vector);
            writer.Write(shape.Vertexs.Count);
            foreach (Point2D vertex in shape.Vertexs)
            {
                RevitPrimitive.WritePoint2D(writer, vertex);
            }
        }

        public override void Move(Point vector)
        {
            shape.Move(vector);
        }

        public override void Rotate(Matrix matrix)
        {
            shape.Rotate(matrix);
        }

        public override bool IsNear(RevitLoop loop)
        {
            if (!base.IsNear(loop))
            { return (false); }

            RevitPolyface loopPolyface = loop as RevitPolyface;
            // Absolute dot products accept reversed normals or vectors; the vertex lists must then
            // also match through Vertexs.IsNear.
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(shape.Normal, loopPolyface.shape.Normal)), 1.0))
            { return (false); }
            if (!Calc.IsNearValue(System.Math.Abs(Point.Dot(shape.Vector, loopPolyface.shape.Vector)), 1.0))
            { return (false); }
            if (!shape.Vertexs.IsNear(loopPolyface.shape.Vertexs))
            { return (false); }

            return (true);
        }


        public override void Copy(RevitPrimitive source)
        {
            // Copies into the existing shape, so the instance returned by Shape stays the same.
            // Other source types are ignored.
            if (typeof(RevitPolyface).IsInstanceOfType(source))
            {
                RevitPolyface polyface = (RevitPolyface)source;
                this.shape.Copy(polyface.shape);
            }
        }

        public override RevitPrimitive Clone()
        {
            RevitPolyface clone = new RevitPolyface();
            clone.Copy(this);
            return (clone);
        }

    }
}
