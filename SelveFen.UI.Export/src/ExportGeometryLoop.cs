/*
 * Classifies a polyface as a rectangle, an H-shape or a circle and wraps the matching shape in a
 * loop element created through RevitGeometry.CreateGeometry.
 */
using DotCAD.Math;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
/// <summary>
/// 作図要素のループを出力するクラスの基底クラスです。
/// </summary>
public abstract class ExportGeometryLoop
{
    /// <summary>
    /// ポリフェイスから作図要素のループを作成します。
    /// </summary>
    /// <param name="polyface">ポリフェイス</param>
    /// <returns>作図要素のループ</returns>
    public static RevitLoop CreateFromPolyface(Polyface polyface)
    {
        RevitLoop loop = null;
        Rectangle rectangle = new Rectangle();
        // The tests run in a fixed order and the first match returns, so a polyface passing more
        // than one test is exported as the earlier type.
        if (polyface.TryGetRectangle(out rectangle))
        {
            loop = RevitGeometry.CreateGeometry(GeometryTypes.Rectangle) as RevitRectangle;
            ((RevitRectangle)loop).Shape = rectangle;
            return loop;
        }
        ShapeOfHType shapeOfHType = new ShapeOfHType();
        if (polyface.TryGetShapeOfHType(out shapeOfHType))
        {
            loop = RevitGeometry.CreateGeometry(GeometryTypes.ShapeOfHType) as RevitShapeOfHType;
            ((RevitShapeOfHType)loop).Shape = shapeOfHType;
            return loop;
        }
        Circle circle = new Circle();
        if (polyface.TryGetCircle(out circle))
        {
            loop = RevitGeometry.CreateGeometry(GeometryTypes.Circle) as RevitCircle;
            ((RevitCircle)loop).Shape = circle;
            return loop;
        }
        // Reached only when no test matched; loop is still null, so the caller receives null.
        return loop;
    }
}
}
