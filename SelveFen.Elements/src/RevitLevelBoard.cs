/*
 * Abstract board type that adds nothing to RevitBoard beyond a public parameterless constructor.
 */
using SelveFen.Documents;

namespace SelveFen.Elements
{
    public abstract class RevitLevelBoard : RevitBoard
	{
        public RevitLevelBoard()
		{
		}
	}
}
