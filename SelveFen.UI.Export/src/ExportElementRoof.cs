/*
 * Exports a Revit roof. Its Setup creates a RevitRoof, and all initialization is inherited
 * unchanged from ExportElementLevelBoard.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Export {
    /// <summary>書き出しを行う屋根の要素クラスです。</summary>
    public class ExportElementRoof : ExportElementLevelBoard {
        /// <summary>書き出しを行う屋根の要素インスタンスを新規に初期化します。</summary>
        public ExportElementRoof() {
        }

        /// <summary>書き出しを行う屋根の要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitRoof();
        }
    }
}
