/*
 * Exports a flexible pipe in the same way as the flexible duct. Its points are converted and
 * scaled by DesignContents.UnitInMillimeter. The start and end connectors are picked by distance
 * from the first point and swapped to follow flow. The PipingSystem and the FlexPipeType IDs are
 * then recorded. Initialize relies on Setup having created the RevitMEPFlexPipe that both
 * protected properties cast.
 */
using System;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

using DotCAD.Math;
using Point = DotCAD.Math.Point;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Export {
    /// <summary>書き出しを行うFlexPipeの要素クラスです。</summary>
    public class ExportElementMEPFlexPipe : ExportElementMEPFlexRouteInstance {
        /// <summary>書き出しを行うFlexPipeの要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPFlexPipe() {
        }

        /// <summary>書き出しを行うFlexPipeの要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitMEPFlexPipe();
        }

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        public override bool Initialize(Element sourceElement) {

            if(!base.Initialize(sourceElement)) return false;

            if(!(sourceElement is FlexPipe)) return false;

            FlexPipe flexPipe = sourceElement as FlexPipe;

            // Vertex order is kept, so Points[0] is the reference used for choosing connectors.
            foreach(XYZ point in flexPipe.Points) {
                revitMEPFlexRouteInstance.Points.Add(GeometryUtils.CreatePoint(point) * DesignContents.UnitInMillimeter);
            }

            // A pipe with fewer than two points makes the export fail before any connector is
            // chosen.
            if(revitMEPFlexRouteInstance.Points.Count >= 2) {
                Point start = revitMEPFlexRouteInstance.Points[0];
                Point end = revitMEPFlexRouteInstance.Points[revitMEPFlexRouteInstance.Points.Count - 1];

                RevitConnector startConnector = null;
                RevitConnector endConnector = null;
                double startDist = 0.0;
                double endDist = 0.0;
                RevitConnectors connectors = GetRevitConnectors(sourceElement);
                // One pass finds both ends. The smallest distance from the first point gives the
                // start, and the largest gives the end. With distances 10, 800 and 2000, start
                // gets the 10 and end gets the 2000.
                foreach(RevitConnector connector in connectors) {
                    double dist = start.Distance(connector.Point);
                    if(startConnector == null || dist < startDist) {
                        startConnector = connector;
                        startDist = dist;
                    }
                    if(endConnector == null || dist > endDist) {
                        endConnector = connector;
                        endDist = dist;
                    }
                }

                if(startConnector != null && endConnector != null) {
                    // The pair is swapped if the start flows Out or the end flows In, so an
                    // outflow never stays at the start.
                    if(startConnector.FlowDirection == RevitConnectorFlowDirection.Out || endConnector.FlowDirection == RevitConnectorFlowDirection.In) {
                        RevitConnector tempConnector = startConnector;
                        startConnector = endConnector;
                        endConnector = tempConnector;
                    }
                }
                else {
                    // An empty connector set leaves both slots null, which fails the export.
                    return false;
                }

                revitElement.Connectors.Add(startConnector);
                revitElement.Connectors.Add(endConnector);
            }
            else {
                return false;
            }

            // Only a PipingSystem is recorded. Any other system type, or none, leaves MEPSystemID
            // unset without failing.
            PipingSystem pipingSystem = flexPipe.MEPSystem as PipingSystem;
            if(pipingSystem != null) {
                revitMEPRouteInstance.MEPSystemID = ElementIdUtils.ToIntValue(pipingSystem.Id);
                ExportDocumentContents.AddMEPSystem(pipingSystem);
            }

            FlexPipeType flexPipeType = flexPipe.FlexPipeType;
            if(flexPipeType != null) {
                revitMEPRouteInstance.MEPTypeID = ElementIdUtils.ToIntValue(flexPipeType.Id);
            }
            return true;
        }
    }
}
