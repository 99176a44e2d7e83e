/*
 * Provides the ceiling variant of the level-board exporter; Setup gives it a new RevitCeiling as
 * the element it fills.
 */
using Autodesk.Revit.DB;
using SelveFen.Elements;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// 天井のExport/Import実装クラス
    /// </summary>
    public class ExportElementCeiling : ExportElementLevelBoard
    {
        public ExportElementCeiling()
        {
        }

        public override void Setup()
        {
            revitElement = new RevitCeiling();
        }
    }
}
