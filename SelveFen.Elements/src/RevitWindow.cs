/*
 * A window element: a fixture that reports the Window element type.
 */
using SelveFen.Documents;

namespace SelveFen.Elements
{
    public class RevitWindow : RevitFixture
    {
        public RevitWindow() {}
        public override ElementTypes ElementType => ElementTypes.Window;
    }
}
