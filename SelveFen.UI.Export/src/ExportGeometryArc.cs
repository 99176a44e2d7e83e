/*
 * Converts a Revit arc into a RevitArc, scaling center and radius by
 * DesignContents.UnitInMillimeter but leaving the direction vectors unscaled.
 */
using Autodesk.Revit.DB;
using SelveFen;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
/// <summary>
/// 作図要素の円弧を出力します。
/// </summary>
public class ExportGeometryArc
{
    /// <summary>
    /// 作図要素の円弧を作成します。
    /// </summary>
    /// <param name="arc">Revitの円弧</param>
    /// <returns>作成した要素</returns>
    public static RevitArc Create(Arc arc)
    {
        RevitArc revitArc = new RevitArc();
        revitArc.Shape.Center = GeometryUtils.CreatePoint(arc.Center) * SelveFen.DesignContents.UnitInMillimeter;
        // A bound arc points Vector at its first end point; an unbound arc has no end points, so
        // Vector is derived from the normal instead.
        if (arc.IsBound)
        {
            XYZ endPoint = arc.GetEndPoint(0);
            revitArc.Shape.Vector = (GeometryUtils.CreatePoint(endPoint) - GeometryUtils.CreatePoint(arc.Center)).UnitVector();
        }
        else
        {
            XYZ normal = arc.Normal;
            revitArc.Shape.Vector = GeometryUtils.CreatePoint(normal).Vertical();
        }
        revitArc.Shape.Normal = GeometryUtils.CreatePoint(arc.Normal);
        revitArc.Shape.Radius = arc.Radius * SelveFen.DesignContents.UnitInMillimeter;
        // StartAngle 0 matches Vector pointing at the start; the sweep is arc length over
        // circumference in degrees, e.g. radius 2 and length 2π give 360 × 2π / 4π = 180.
        revitArc.Shape.StartAngle = 0;
        revitArc.Shape.SweepAngle = 360 * (arc.Length / (arc.Radius * System.Math.PI * 2));
        return revitArc;
    }
}
}
