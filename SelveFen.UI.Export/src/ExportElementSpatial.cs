/*
 * Shared base for exporting rooms and areas. Initialize requires a SpatialElement with a point
 * location, reads its boundary using the boundary location from the document's area and volume
 * settings, and copies the name, number and location point into the RevitSpatial held by
 * revitElement. Subclasses choose which settings entry is read by overriding
 * GetSpatialElementType, which defaults to Room. GetBoundaryCurves converts Revit boundary
 * segments into exported lines and arcs.
 */
using System.Collections.Generic;
using SelveFen.Geometries;
using SelveFen.Elements;
namespace SelveFen.UI.Export
{
    /// <summary>
    /// 部屋または空間の配置情報の抽象クラス
    /// </summary>
    public abstract class ExportElementSpatial : ExportElement
    {
        public ExportElementSpatial()
        {
        }

        protected RevitSpatial revitSpatial
        {
            get { return revitElement as RevitSpatial; }
        }

        /// <summary>
        /// 境界線を取得する。
        /// </summary>
        /// <param name="segmentsList">境界線リスト</param>
        /// <returns>境界線</returns>
        public static List<RevitCurve> GetBoundaryCurves(
            IList<IList<Autodesk.Revit.DB.BoundarySegment>> segmentsList)
        {
            // A null list gives an empty result. Only the first boundary loop is read, because the
            // outer loop breaks after one pass. Segments without a curve, or whose curve is
            // neither a line nor an arc, are skipped.
            var result = new List<RevitCurve>();
            if (null != segmentsList)
            {
                foreach (var segments in segmentsList)
                {
                    foreach (var segment in segments)
                    {
                        var curve = segment.GetCurve();
                        if (null != curve)
                        {
                            RevitCurve newCurve = null;
                            if (curve is Autodesk.Revit.DB.Line)
                                newCurve = ExportGeometryLine.Create(curve as Autodesk.Revit.DB.Line);
                            else if (curve is Autodesk.Revit.DB.Arc)
                                newCurve = ExportGeometryArc.Create(curve as Autodesk.Revit.DB.Arc);
                            if (null != newCurve)
                            {
                                result.Add(newCurve);
                            }
                        }
                    }
                    break;
                }
            }
            return result;
        }

        #region ExportElementの拡張

        /// <summary>
        /// 空間の種類を取得する
        /// </summary>
        /// <returns></returns>
        protected virtual Autodesk.Revit.DB.SpatialElementType GetSpatialElementType()
        {
            return Autodesk.Revit.DB.SpatialElementType.Room;
        }

        /// <summary>
        /// base.Initialize runs first. The RevitSpatial must already exist, because revitSpatial is
        /// used below without a null check.
        /// </summary>
        public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
        {
            if (false == base.Initialize(sourceElement))
                return false;

            var spatial = sourceElement
              as Autodesk.Revit.DB.SpatialElement;

            if (null == spatial)
                return false;

            // An element without a point location makes Initialize return false before any
            // boundary is read.
            var location = spatial.Location as Autodesk.Revit.DB.LocationPoint;

            if (null == location)
                return false;

            // If the document or its area and volume settings are unavailable, the options keep
            // their default boundary location.
            var option
              = new Autodesk.Revit.DB.SpatialElementBoundaryOptions();

            IList<IList<Autodesk.Revit.DB.BoundarySegment>> segmentsList;
            if (null != sourceElement.Document)
            {
                var areaVolumeSettings = Autodesk.Revit.DB.AreaVolumeSettings
                  .GetAreaVolumeSettings(
                  sourceElement.Document);

                if (null != areaVolumeSettings)
                {
                    var boundaryLocation
                    = areaVolumeSettings
                        .GetSpatialElementBoundaryLocation(GetSpatialElementType());

                    option.SpatialElementBoundaryLocation = boundaryLocation;
                }
            }

            segmentsList = spatial.GetBoundarySegments(option);

            if (null != segmentsList)
            {
                List<RevitCurve> boundaryCurves
                    = GetBoundaryCurves(segmentsList);

                foreach (var curve in boundaryCurves)
                {
                    // Curves are appended to whatever the profile already holds.
                    revitSpatial.Profile.Curves.Add(curve);
                }
            }


            // The name is overwritten by the room number parameter's string whenever that
            // parameter exists.
            revitSpatial.Name = spatial.Name;

            var parameter = spatial.get_Parameter(
                Autodesk.Revit.DB.BuiltInParameter.
                    ROOM_NUMBER);

            if (null != parameter)
                revitSpatial.Name = parameter.AsString();

            revitSpatial.Point = GeometryUtils
              .CreatePoint(location.Point, true);

            return true;
        }

        #endregion

    }
}
