/*
 * Shared route pass for pipes, ducts, conduits and wires. It requires a curve location. For a
 * straight Line, it sorts the element's connectors along the line, picks a start and an end
 * connector, orients them by flow direction, and stores them with the line as the route curve.
 * Subclasses call this first and then add their system and type IDs.
 */
using System;
using System.IO;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using DotCAD.Math;
using Point = DotCAD.Math.Point;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;
using Line = Autodesk.Revit.DB.Line;

namespace SelveFen.UI.Export {
    /// <summary>書き出しを行う経路情報の要素クラスです。</summary>
    public abstract class ExportElementMEPRouteInstance : ExportElementGeneral {
        /// <summary>書き出しを行う経路情報の要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPRouteInstance() {
        }

        /// <summary>書き出しを行う経路情報の要素の、SyrarioLinkの要素データを戻します。</summary>
        protected RevitMEPRouteInstance revitMEPRouteInstance => revitElement as RevitMEPRouteInstance;

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        /// <returns>初期化結果</returns>
        public override bool Initialize(Element sourceElement) {

            if(!base.Initialize(sourceElement)) return false;

            // Elements without a LocationCurve cannot be routes, so they fail here before any
            // connector is read.
            Location location = sourceElement.Location;
            if(location == null) return false;
            LocationCurve locationCurve = location as LocationCurve;
            if(locationCurve == null) return false;

            RevitConnectors connectors = GetRevitConnectors(sourceElement);
            Line line = locationCurve.Curve as Line;
            // A non-Line curve skips this whole block and still returns true, leaving connectors
            // and Curve unset for the subclass to fill.
            if(line != null) {
                RevitLine revitLine = ExportGeometryLine.Create(line);
                // The connectors are sorted with the line's end vector first, so that index 0 and
                // the last index serve as fallback ends below.
                connectors.Sort(revitLine.VectorE);
                if(connectors.Count >= 2) {
                    RevitConnector startConnector = null;
                    RevitConnector endConnector = null;
                    // With three or more connectors, the start is the one whose offset from
                    // PointS, projected on VectorS, is smallest. The end is the one with the
                    // smallest projected offset from PointE on VectorE.
                    if(connectors.Count >= 3) {
                        double startDist = 0.0;
                        double endDist = 0.0;
                        foreach(RevitConnector connector in connectors) {
                            // Only the axial component is compared, so a connector off to the side
                            // of the line still counts as close. For example, a point 0 along the
                            // axis and 50 sideways scores 0.
                            double dist = Math.Abs(Point.Dot(connector.Point - revitLine.PointS, revitLine.VectorS));
                            if(startConnector == null || dist < startDist) {
                                startConnector = connector;
                                startDist = dist;
                            }
                            dist = Math.Abs(Point.Dot(connector.Point - revitLine.PointE, revitLine.VectorE));
                            if(endConnector == null || dist < endDist) {
                                endConnector = connector;
                                endDist = dist;
                            }
                        }
                        // If the same connector wins both tests, the first and last sorted
                        // connectors are used instead, so the two ends stay distinct.
                        if(startConnector.ID == endConnector.ID) {
                            startConnector = connectors[0];
                            endConnector = connectors[connectors.Count - 1];
                        }
                    }
                    else {
                        // With exactly two connectors, the sorted order decides the start and the
                        // end.
                        startConnector = connectors[0];
                        endConnector = connectors[1];
                    }

                    // The pair is swapped when the start flows Out or the end flows In, so the
                    // stored order follows flow where it is known.
                    if(startConnector.FlowDirection == RevitConnectorFlowDirection.Out || endConnector.FlowDirection == RevitConnectorFlowDirection.In) {
                        RevitConnector tempConnector = startConnector;
                        startConnector = endConnector;
                        endConnector = tempConnector;
                    }

                    revitMEPRouteInstance.Connectors.Add(startConnector);
                    revitMEPRouteInstance.Connectors.Add(endConnector);

                    // The curve is stored only when two or more connectors exist. Fewer than two
                    // connectors on a line makes the export fail.
                    revitMEPRouteInstance.Curve = revitLine;
                }
                else {
                    return false;
                }
            }
            return true;
        }
    }
}
