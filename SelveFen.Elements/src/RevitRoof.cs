/*
 * A roof element: a level board that reports the Roof element type.
 */
using SelveFen.Documents;

namespace SelveFen.Elements
{
    public class RevitRoof : RevitLevelBoard
    {
        public RevitRoof() {}
        public override ElementTypes ElementType => ElementTypes.Roof;
    }
}
