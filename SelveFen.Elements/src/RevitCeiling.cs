namespace SelveFen.Elements {
	using SelveFen.Documents;
	
	
	/// <summary>Revit Ceiling Element Class.</summary>
	public class RevitCeiling : RevitLevelBoard {
		/// <summary>Construct empty object of RevitCeiling class.</summary>
		public RevitCeiling() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies ceilings; data and behavior come entirely from RevitLevelBoard.
			get { return ElementTypes.Ceiling; }
		}
	}
}
