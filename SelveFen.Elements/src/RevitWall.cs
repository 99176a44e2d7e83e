/*
 * A wall element: a board that reports the Wall element type.
 */
using SelveFen.Documents;

namespace SelveFen.Elements
{
    public class RevitWall : RevitBoard
    {
        public RevitWall() {}
        public override ElementTypes ElementType => ElementTypes.Wall;
    }
}
