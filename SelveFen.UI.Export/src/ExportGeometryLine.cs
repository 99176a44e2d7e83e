/*
 * Converts a Revit line into a RevitLine by scaling end point 0 into S and end point 1 into E with
 * DesignContents.UnitInMillimeter.
 */
using Autodesk.Revit.DB;
using SelveFen;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
/// <summary>
/// 作図要素の直線を出力します。
/// </summary>
public class ExportGeometryLine
{
    /// <summary>
    /// 作図要素の直線を作成します。
    /// </summary>
    /// <param name="line">Revitの線</param>
    /// <returns>作成した要素</returns>
    public static RevitLine Create(Line line)
    {
        RevitLine revitLine = new RevitLine();
        revitLine.Shape.S = GeometryUtils.CreatePoint(line.GetEndPoint(0)) * SelveFen.DesignContents.UnitInMillimeter;
        revitLine.Shape.E = GeometryUtils.CreatePoint(line.GetEndPoint(1)) * SelveFen.DesignContents.UnitInMillimeter;
        return revitLine;
    }
}
}
