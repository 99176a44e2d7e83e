/*
 * Exports a Revit duct as a route element, in the same order as the conduit exporter. First the
 * base route pass sets the connectors and the line. Then this step adds the MechanicalSystem ID,
 * registering the system for export, and the DuctType ID. Setup must first create the RevitMEPDuct
 * that revitMEPRouteInstance casts.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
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
    /// <summary>書き出しを行うDuctの要素クラスです。</summary>
    public class ExportElementMEPDuct : ExportElementMEPRouteInstance {
        /// <summary>書き出しを行うDuctの要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPDuct() {
        }

        /// <summary>書き出しを行うDuctの要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitMEPDuct();
        }

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        public override bool Initialize(Element sourceElement) {

            if(!base.Initialize(sourceElement)) return false;

            // The base route pass has already run, so this check only decides the return value.
            if(!(sourceElement is Duct)) return false;

            Duct duct = sourceElement as Duct;

            // The system ID is set only when the duct belongs to a MechanicalSystem. Without one,
            // the method still returns true.
            MechanicalSystem mechanicalSystem = duct.MEPSystem as MechanicalSystem;
            if(mechanicalSystem != null) {
                revitMEPRouteInstance.MEPSystemID = ElementIdUtils.ToIntValue(mechanicalSystem.Id);
                ExportDocumentContents.AddMEPSystem(mechanicalSystem);
            }

            // The type is read from the DuctType property rather than looked up by type ID. A null
            // type skips MEPTypeID.
            DuctType ductType = duct.DuctType;
            if(ductType != null) {
                revitMEPRouteInstance.MEPTypeID = ElementIdUtils.ToIntValue(ductType.Id);
            }
            return true;
        }
    }
}
