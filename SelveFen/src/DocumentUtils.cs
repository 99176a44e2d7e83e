/*
 * Reads the survey position and rotation of the active project location at the internal origin of
 * a Revit document. The longer overload fills in east-west, north-south and elevation, optionally
 * scaled to millimetres, plus the angle in degrees. The shorter overload delegates to it and
 * discards the angle.
 */
using Autodesk.Revit.DB;

using DotCAD.Math;

using System;

using Point = DotCAD.Math.Point;

namespace SelveFen
{
    /// <summary>
    /// ドキュメントに関するユーティリティクラス
    /// </summary>
    public abstract class DocumentUtils
    {
        /// <summary>
        /// Get project location
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <param name="toMillimeterScale">convert to millimeter</param>
        /// <param name="projectLocation">project posision</param>
        /// <returns>Success flag</returns>
        public static bool GetProjectLocation(Document document, bool toMillimeterScale, out Point projectLocation)
        {
            double direction = 0;
            return GetProjectLocation(document, toMillimeterScale, out projectLocation, out direction);
        }

        /// <summary>
        /// プロジェクト位置を取得する
        /// </summary>
        /// <param name="document">Revitドキュメント</param>
        /// <param name="toMillimeterScale">計測単位をミリに変更するか</param>
        /// <param name="projectLocation">プロジェクト位置</param>
        /// <param name="direction">方向（度）</param>
        /// <returns>結果 true 成功 false 失敗</returns>
        public static bool GetProjectLocation(Document document, bool toMillimeterScale, out Point projectLocation, out double direction)
        {
            // The outputs are set before any early return, so a failure yields Point.Empty and 0.
            projectLocation = Point.Empty;
            direction = 0;

            if (document == null)
                return false;
            if (document.ActiveProjectLocation == null)
                return false;

            var origin = new XYZ(0, 0, 0);
            // GetProjectPosition at (0,0,0) gives the shared-coordinate offset and rotation that
            // apply at the document's internal origin.
            var pos = document.ActiveProjectLocation.GetProjectPosition(origin);
            if (pos == null)
                return false;
            double eastWest = pos.EastWest;
            double northSouth = pos.NorthSouth;
            double elevation = pos.Elevation;
            if (toMillimeterScale)
            {
                // Lengths come in Revit's internal feet; all three, elevation included, are
                // multiplied by DesignContents.UnitInMillimeter.
                eastWest *= DesignContents.UnitInMillimeter;
                northSouth *= DesignContents.UnitInMillimeter;
                elevation *= DesignContents.UnitInMillimeter;
            }
            projectLocation = new Point(eastWest, northSouth, elevation);

            // ProjectPosition.Angle is in radians and is converted to degrees here whether or not
            // scaling was requested.
            direction = Angle.ToDegree(pos.Angle);

            return true;
        }
    }
}
