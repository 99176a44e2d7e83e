/*
 * Converts a Revit face into a RevitFilledRegion made only of straight millimeter segments: each
 * edge loop becomes one curve loop, arcs are divided into points through ExportGeometryArc, other
 * curves are tessellated, and consecutive points are joined into RevitLine pieces. The Filled flag
 * comes from the name of the face's graphics style.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using SelveFen;
using SelveFen.Geometries;
using Arc = Autodesk.Revit.DB.Arc;

namespace SelveFen.UI.Export
{
/// <summary>
/// 作図要素の塗りつぶし領域の出力処理を行います。
/// </summary>
public class ExportGeometryFilledRegion
{
    /// <summary>
    /// 作図要素の塗りつぶし領域を作成します。
    /// </summary>
    /// <param name="face">Revitの面</param>
    /// <param name="document">ドキュメント</param>
    /// <returns>作成した要素</returns>
    public static RevitFilledRegion? Create(Face face, Document document)
    {
        RevitFilledRegion revitFilledRegion = new RevitFilledRegion();
        // Filled stays false unless the face's style id resolves to a GraphicsStyle whose name
        // contains 塗り潰し.
        if (face.GraphicsStyleId != ElementId.InvalidElementId)
        {
            Element element = document.GetElement(face.GraphicsStyleId);
            GraphicsStyle graphicsStyle = element as GraphicsStyle;
            if (graphicsStyle != null)
            {
                if (graphicsStyle.Name.Contains("塗り潰し"))
                {
                    revitFilledRegion.Filled = true;
                }
            }
        }
        foreach (EdgeArray edgeArray in face.EdgeLoops)
        {
            RevitCurveLoop revitCurveLoop = new RevitCurveLoop();
            foreach (Edge edge in edgeArray)
            {
                Curve curve = edge.AsCurve();
                DotCAD.Math.PointArray points = new DotCAD.Math.PointArray();
                Arc arc = curve as Arc;
                if (arc != null)
                {
                    RevitArc revitArc = ExportGeometryArc.Create(arc);
                    // Points from Divide are already in millimeters because ExportGeometryArc
                    // scaled center and radius; tessellated points are scaled in the other branch
                    // instead.
                    foreach (DotCAD.Math.Point point in revitArc.Shape.Divide(8))
                    {
                        points.Add(point);
                    }
                }
                else
                {
                    foreach (XYZ point in curve.Tessellate())
                    {
                        points.Add(GeometryUtils.CreatePoint(point) * SelveFen.DesignContents.UnitInMillimeter);
                    }
                }
                // n points give n−1 segments joining neighbours, e.g. 5 points give 4 lines; a
                // curve yielding fewer than two points adds nothing to the loop.
                for (int i = 1; i <= points.Count - 1; ++i)
                {
                    RevitLine revitLine = new RevitLine();
                    revitLine.Shape.S = points[i - 1];
                    revitLine.Shape.E = points[i];
                    revitCurveLoop.Curves.Add(revitLine);
                }
            }
            revitFilledRegion.Profiles.Add(revitCurveLoop);            
        }
        // Returned on every path, never null, even when the face has no edge loops.
        return revitFilledRegion;

    }
}
}
