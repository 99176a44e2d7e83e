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
    /// <summary>書き出しを行うFlexな経路情報の要素クラスです。</summary>
    public abstract class ExportElementMEPFlexRouteInstance : ExportElementMEPRouteInstance {
        /// <summary>書き出しを行うFlexな経路情報の要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPFlexRouteInstance() {
        }

        /// <summary>書き出しを行うFlexな経路情報の要素の、SyrarioLinkの要素データを戻します。</summary>
        protected RevitMEPFlexRouteInstance revitMEPFlexRouteInstance => revitElement as RevitMEPFlexRouteInstance;
    }
}
