/*
 * Marks a board type as a roof board by reporting the Roof kind through the BoardKind override.
 */
using SelveFen.Geometries;

namespace SelveFen.Documents
{
	public class RevitBoardRoofType : RevitBoardType 
	{
		public RevitBoardRoofType()
		{
		}

		public override RevitBoardKinds BoardKind
		{
			get
			{
				return RevitBoardKinds.Roof;
			}
		}
	}
}
