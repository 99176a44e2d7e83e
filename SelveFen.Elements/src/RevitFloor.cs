namespace SelveFen.Elements {
	using SelveFen.Documents;
	
	
	/// <summary>Revit Floor Element Class.</summary>
	public class RevitFloor : RevitLevelBoard {
		/// <summary>Construct empty object of RevitFloor class.</summary>
		public RevitFloor() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies floors; data and behavior come entirely from RevitLevelBoard.
			get { return ElementTypes.Floor; }
		}
	}
}
