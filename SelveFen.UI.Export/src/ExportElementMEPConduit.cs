/*
 * Exports a Revit conduit as a route element. The route base has already checked the location and
 * may have set the connectors and the line; this step adds the electrical system ID, registering
 * that system with ExportDocumentContents, and the conduit type ID. Setup has to run before
 * Initialize, because Initialize writes through revitMEPRouteInstance, which is the
 * RevitMEPConduit that Setup creates.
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
    /// <summary>書き出しを行うConduitの要素クラスです。</summary>
    public class ExportElementMEPConduit : ExportElementMEPRouteInstance {
        /// <summary>書き出しを行うConduitの要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPConduit() {
        }

        /// <summary>書き出しを行うConduitの要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitMEPConduit();
        }

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        public override bool Initialize(Element sourceElement) {

            if(!base.Initialize(sourceElement)) return false;

            // The base pass runs before this type check, so a non-conduit element can have route
            // data written before false is returned.
            if(!(sourceElement is Conduit)) return false;

            Conduit conduit = sourceElement as Conduit;

            // A conduit in no ElectricalSystem, or in a system of another kind, leaves MEPSystemID
            // untouched, but the method still succeeds.
            ElectricalSystem systemType = conduit.MEPSystem as ElectricalSystem;
            if(systemType != null) {
                revitMEPRouteInstance.MEPSystemID = ElementIdUtils.ToIntValue(systemType.Id);
                ExportDocumentContents.AddMEPSystem(systemType);
            }

            // The type is looked up in the document by its type ID. If the result is not a
            // ConduitType, MEPTypeID is left as it was.
            ConduitType conduitType = conduit.Document.GetElement(conduit.GetTypeId()) as ConduitType;
            if(conduitType != null) {
                revitMEPRouteInstance.MEPTypeID = ElementIdUtils.ToIntValue(conduitType.Id);
            }
            return true;
        }
    }
}
