/*
 * Exports a flexible duct. Its polyline points are converted and scaled by
 * DesignContents.UnitInMillimeter. Two connectors are chosen from the point list and ordered by
 * flow direction. After that, the MechanicalSystem and the FlexDuctType IDs are recorded. Setup
 * must create the RevitMEPFlexDuct first, because both revitMEPFlexRouteInstance and
 * revitMEPRouteInstance cast that same object.
 */
using System;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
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
    /// <summary>書き出しを行うFlexDuctの要素クラスです。</summary>
    public class ExportElementMEPFlexDuct : ExportElementMEPFlexRouteInstance {
        /// <summary>書き出しを行うFlexDuctの要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPFlexDuct() {
        }

        /// <summary>書き出しを行うFlexDuctの要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitMEPFlexDuct();
        }

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        public override bool Initialize(Element sourceElement) {

            if(!base.Initialize(sourceElement)) return false;

            if(!(sourceElement is FlexDuct)) return false;

            FlexDuct flexDuct = sourceElement as FlexDuct;

            // Points keep the order of the duct's Points list. Each one is converted to a DotCAD
            // point and multiplied by the unit factor.
            foreach(XYZ point in flexDuct.Points) {
                revitMEPFlexRouteInstance.Points.Add(GeometryUtils.CreatePoint(point) * DesignContents.UnitInMillimeter);
            }

            // With fewer than two points there is no start point to measure against, so the export
            // fails. Points already added stay in the list.
            if(revitMEPFlexRouteInstance.Points.Count >= 2) {
                Point start = revitMEPFlexRouteInstance.Points[0];
                Point end = revitMEPFlexRouteInstance.Points[revitMEPFlexRouteInstance.Points.Count - 1];

                RevitConnector startConnector = null;
                RevitConnector endConnector = null;
                double startDist = 0.0;
                double endDist = 0.0;
                RevitConnectors connectors = GetRevitConnectors(sourceElement);
                // Distances are measured only from the first point. The nearest connector becomes
                // the start and the farthest becomes the end. For example, with connectors at 0
                // and 1500 from the start, start gets the one at 0 and end gets the one at 1500.
                // With one connector, both slots get it.
                foreach(RevitConnector connector in connectors) {
                    double dist = start.Distance(connector.Point);
                    if(startConnector == null || dist < startDist) {
                        startConnector = connector;
                        startDist = dist;
                    }
                    // The first connector seeds both minimum and maximum, because both selections
                    // test for a null connector.
                    if(endConnector == null || dist > endDist) {
                        endConnector = connector;
                        endDist = dist;
                    }
                }

                if(startConnector != null && endConnector != null) {
                    // The pair is swapped when the start connector flows Out or the end connector
                    // flows In. Either condition alone triggers the swap.
                    if(startConnector.FlowDirection == RevitConnectorFlowDirection.Out || endConnector.FlowDirection == RevitConnectorFlowDirection.In) {
                        RevitConnector tempConnector = startConnector;
                        startConnector = endConnector;
                        endConnector = tempConnector;
                    }
                }
                else {
                    // No connector at all was found, so the duct cannot be connected and the
                    // export fails.
                    return false;
                }

                revitElement.Connectors.Add(startConnector);
                revitElement.Connectors.Add(endConnector);
            }
            else {
                return false;
            }

            // The system and type are recorded through the route-level data, because the flex data
            // object is the same element.
            MechanicalSystem mechanicalSystem = flexDuct.MEPSystem as MechanicalSystem;
            if(mechanicalSystem != null) {
                revitMEPRouteInstance.MEPSystemID = ElementIdUtils.ToIntValue(mechanicalSystem.Id);
                ExportDocumentContents.AddMEPSystem(mechanicalSystem);
            }

            FlexDuctType flexDuctType = flexDuct.FlexDuctType;
            if(flexDuctType != null) {
                revitMEPRouteInstance.MEPTypeID = ElementIdUtils.ToIntValue(flexDuctType.Id);
            }
            return true;
        }
    }
}
