/*
 * Exports a Revit wire as a route element with its own point list. It resolves the
 * ElectricalSystem, using ExportDocumentContents as a fallback when the wire reports none, and
 * records the WireType ID. It copies every vertex scaled by DesignContents.UnitInMillimeter and
 * flags arc-style wiring. Setup must create the RevitMEPWire that both revitMEPWire and
 * revitMEPRouteInstance cast.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Export {
    /// <summary>書き出しを行うWireの要素クラスです。</summary>
    public class ExportElementMEPWire : ExportElementMEPRouteInstance {
        /// <summary>書き出しを行うWireの要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPWire() {
        }

        /// <summary>書き出しを行うWireの要素の、SyrarioLinkの要素データを戻します。</summary>
        protected RevitMEPWire revitMEPWire => revitElement as RevitMEPWire;

        /// <summary>書き出しを行うWireの要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitMEPWire();
        }

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        public override bool Initialize(Element sourceElement) {

            if(!base.Initialize(sourceElement)) return false;

            if(!(sourceElement is Wire)) return false;

            Wire wire = sourceElement as Wire;

            ElectricalSystem systemType = wire.MEPSystem as ElectricalSystem;
            // When the wire reports no ElectricalSystem, ExportDocumentContents is asked for a
            // system for this element. A result that is not an ElectricalSystem is treated as
            // none.
            if(systemType == null) {
                systemType = ExportDocumentContents.GetMEPSystem(sourceElement) as ElectricalSystem;
            }
            if(systemType != null) {
                revitMEPRouteInstance.MEPSystemID = ElementIdUtils.ToIntValue(systemType.Id);
                ExportDocumentContents.AddMEPSystem(systemType);
            }

            // The type is looked up by type ID through the document. Anything that is not a
            // WireType leaves MEPTypeID unchanged.
            WireType wireType = wire.Document.GetElement(wire.GetTypeId()) as WireType;
            if(wireType != null) {
                revitMEPRouteInstance.MEPTypeID = ElementIdUtils.ToIntValue(wireType.Id);
            }

            // The vertices are copied in index order, from 0 to NumberOfVertices − 1. Each is
            // converted to a DotCAD point and scaled by the unit factor.
            for(int i = 0; i < wire.NumberOfVertices; i++) {
                revitMEPWire.Points.Add(GeometryUtils.CreatePoint(wire.GetVertex(i)) * DesignContents.UnitInMillimeter);
            }

            WiringType wiringType = wire.WiringType;
            // Only WiringType.Arc sets the flag. Every other wiring type is stored as false.
            revitMEPWire.IsArcType = (wiringType == WiringType.Arc);

            return true;
        }
    }
}
