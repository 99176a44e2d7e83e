using SelveFen.Elements;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// 窓の出力（ElementTypes.Window の出力クラス、扉と同じ建具）
    /// Window export: a fixture, as the door.
    /// </summary>
    public class ExportElementWindow : ExportElementFixture
    {
        public ExportElementWindow()
            : base()
        {
        }

        public override void Setup()
        {
            revitElement = new RevitWindow();
        }
    }
}
