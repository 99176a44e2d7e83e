/*
 * Exports a straight Revit pipe. After the route base has set the connectors and the line, it
 * records the PipingSystem ID, registering the system for export, and the PipeType ID. Setup must
 * first create the RevitMEPPipe that revitMEPRouteInstance casts.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Export {
    /// <summary>書き出しを行うPLPipeの要素クラスです。</summary>
    public class ExportElementMEPPipe : ExportElementMEPRouteInstance {
        /// <summary>書き出しを行うPLPipeの要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPPipe() {
        }

        /// <summary>書き出しを行うPLPipeの要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitMEPPipe();
        }

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        public override bool Initialize(Element sourceElement) {

            if(!base.Initialize(sourceElement)) return false;

            if(!(sourceElement is Pipe)) return false;

            Pipe pipe = sourceElement as Pipe;

            // A pipe outside any PipingSystem keeps its default system ID, and the export still
            // succeeds.
            PipingSystem pipingSystem = pipe.MEPSystem as PipingSystem;
            if(pipingSystem != null) {
                revitMEPRouteInstance.MEPSystemID = ElementIdUtils.ToIntValue(pipingSystem.Id);
                ExportDocumentContents.AddMEPSystem(pipingSystem);
            }

            // The PipeType property is used directly. If it is null, MEPTypeID is skipped.
            PipeType pipeType = pipe.PipeType;
            if(pipeType != null) {
                revitMEPRouteInstance.MEPTypeID = ElementIdUtils.ToIntValue(pipeType.Id);
            }
            return true;
        }
    }
}
