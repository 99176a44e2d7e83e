/*
 * Defines the abstract base for closed planar profiles, plus a factory that turns a Polyface into
 * the most specific profile it can recognise. The placement and size members default to
 * Point.Empty and zero, and YVector is derived from whatever Normal and Vector a subclass
 * supplies. CreateFromPolyface tests for a rectangle, then an H shape, then a circle. It falls
 * back to a polyface copy only when the caller asks for one.
 */
using DotCAD.Math;
using System.IO;

namespace SelveFen.Geometries
{
    public abstract class RevitLoop : RevitGeometry
    {
        public virtual Point CenterPoint
        { get { return Point.Empty; } }

        public virtual Point Normal
        { get { return Point.Empty; } }

        public virtual Point Vector
        { get { return Point.Empty; } }

        /// <summary>
        /// Normalised cross product of Normal and Vector. With Normal = Z and Vector = X it yields
        /// Y, the second in-plane axis that tessellation uses.
        /// </summary>
        public Point YVector
        {
            get { return (Point.Cross(Normal, Vector)).UnitVector(); }
        }

        public virtual double Width
        { get { return 0; } }

        public virtual double Height
        { get { return 0; } }

        /// <summary>
        /// Adds no test of its own; subclasses apply their shape checks after this call.
        /// </summary>
        public override bool IsNearGeometry(RevitGeometry loop, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(loop, isCheckPosition))
            {
                return false;
            }
            return true;
        }

        public abstract PointArray Tessellate();

        public override void Write(BinaryWriter writer, uint version)
        {
            // The geometry type is written as one byte ahead of the base data, and subclasses that
            // call this then append their own fields.
            writer.Write((byte)GeometryType);
            base.Write(writer, version);
        }

        public static RevitLoop CreateFromPolyface(Polyface polyface, bool usePolyface)
        {
            // Stays null when no shape matches and usePolyface is false.
            RevitLoop loop = null;
            {
                Rectangle rectangle = new Rectangle();
                if (polyface.TryGetRectangle(out rectangle)) 
                {
                    loop = RevitGeometry.CreateGeometry(GeometryTypes.Rectangle) as RevitLoop;
                    ((RevitRectangle)loop).Shape = rectangle;
                }
                else
                {
                    //さらにここで、H形鋼、円断面をチェックして
                    //シェイプがあれば、そのシェイプで構成する。
                    //円断面(TryGetCircle)を、最後にしておかないと
                    //ディヴィデットボックスがコンクリートのシェイプが円になってしまう。
                    ShapeOfHType shapeOfH = new ShapeOfHType();
                    if (polyface.TryGetShapeOfHType(out shapeOfH))  //円断面よりも先に行うと、コンクリートシェイプが、コンクリート円になってしまう
                    {
                        loop = RevitGeometry.CreateGeometry(GeometryTypes.ShapeOfHType) as RevitLoop;
                        ((RevitShapeOfHType)loop).Shape = shapeOfH;
                    }
                    else
                    {
                        Circle circle = new Circle();
                        if (polyface.TryGetCircle(out circle))
                        {
                            loop = RevitGeometry.CreateGeometry(GeometryTypes.Circle) as RevitLoop;
                            ((RevitCircle)loop).Shape = circle;
                        }
                        else
                        {
                            //要素に変換できるものがなくて、usePolyface=trueだったら
                            //そのまま、ポリフェースにして返す
                            if (usePolyface)
                            { loop = RevitGeometry.CreateGeometry(GeometryTypes.Polyface) as RevitLoop; ((RevitPolyface)loop).Shape.Copy(polyface); }
                        }
                    }
                }
            }
            return (loop);
        }

        /// <summary>
        /// This overload never falls back to a polyface, so input that matches no shape returns
        /// null.
        /// </summary>
        public static RevitLoop CreateFromPolyface(Polyface polyface)
        {
            return (CreateFromPolyface(polyface, false));
        }
    }
}
