/*
 * Converts a list of Revit points into a RevitPolyLine, scaling each by
 * DesignContents.UnitInMillimeter and keeping input order; an empty list yields a polyline with no
 * points.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using System.Collections.Generic;
using SelveFen;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
/// <summary>
/// 作図要素の連続線を出力します。
/// </summary>
public class ExportGeometryPolyLine
{
    /// <summary>
    /// 作図要素の連続線を作成します。
    /// </summary>
    /// <param name="polyLinePoints">Revitの連続線の座標</param>
    /// <returns>作成した要素</returns>
    public static RevitPolyLine Create(IList<XYZ> polyLinePoints)
    {
        RevitPolyLine revitPolyLine = new RevitPolyLine();
        foreach (XYZ polyLinePoint in polyLinePoints)
        {
            revitPolyLine.Points.Add(GeometryUtils.CreatePoint(polyLinePoint) * DesignContents.UnitInMillimeter);
        }
        return revitPolyLine;
    }
}
}
