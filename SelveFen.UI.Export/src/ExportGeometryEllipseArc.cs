/*
 * Converts a Revit ellipse or elliptical arc into a RevitEllipseArc, scaling center and both radii
 * by DesignContents.UnitInMillimeter while XDirection becomes a unit Vector and the normal stays
 * unscaled.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using SelveFen;
using SelveFen.Geometries;
using Ellipse = Autodesk.Revit.DB.Ellipse;

namespace SelveFen.UI.Export
{
/// <summary>
/// 作図要素の楕円弧を出力します。
/// </summary>
public class ExportGeometryEllipseArc
{
    /// <summary>
    /// 作図要素の楕円弧を作成します。
    /// XPM形式では楕円弧を64分割された指定座標値の集合となり、
    /// RPC形式では楕円弧の楕円中心座標(X, Y)、Z方向回転角度、X軸半径、Y軸半径、開始角、差分角
    /// などの8個の空白で区切った文字列で出力します。
    /// </summary>
    /// <param name="ellipse">Revitの楕円弧</param>
    /// <returns>作成した要素</returns>
    public static RevitEllipseArc Create(Ellipse ellipse)
    {
        RevitEllipseArc revitEllipseArc = new RevitEllipseArc();
        revitEllipseArc.Shape.Center = GeometryUtils.CreatePoint(ellipse.Center) * DesignContents.UnitInMillimeter;
        revitEllipseArc.Shape.Vector = GeometryUtils.CreatePoint(ellipse.XDirection).UnitVector();
        revitEllipseArc.Shape.Normal = GeometryUtils.CreatePoint(ellipse.Normal);
        revitEllipseArc.Shape.XRadius = ellipse.RadiusX * DesignContents.UnitInMillimeter;
        revitEllipseArc.Shape.YRadius = ellipse.RadiusY * DesignContents.UnitInMillimeter;
        if (ellipse.IsBound)
        {
            // End points are scaled before SetAngle so they share millimeter units with the center
            // and radii already stored on Shape.
            DotCAD.Math.Point startPoint = GeometryUtils.CreatePoint(ellipse.GetEndPoint(0)) * DesignContents.UnitInMillimeter;
            DotCAD.Math.Point endPoint = GeometryUtils.CreatePoint(ellipse.GetEndPoint(1)) * DesignContents.UnitInMillimeter;
            revitEllipseArc.Shape.SetAngle(startPoint, endPoint);
            // Wraps a negative sweep from SetAngle into a positive one, e.g. -90 becomes 270.
            if (revitEllipseArc.Shape.SweepAngle < 0) revitEllipseArc.Shape.SweepAngle += 360;
        }
        else 
        {
            // An unbound ellipse has no end points and is exported as the full 0 to 360 range.
            revitEllipseArc.Shape.StartAngle = 0;
            revitEllipseArc.Shape.SweepAngle = 360;
        }
        return revitEllipseArc;
    }
}
}
