namespace SelveFen.Elements {
	using SelveFen.Documents;
	
	
	/// <summary>Revit Door Element Class.</summary>
	public class RevitDoor : RevitFixture {
		/// <summary>Construct empty object of RevitDoor class.</summary>
		public RevitDoor() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies doors; placement data and transforms come from RevitFixture.
			get { return ElementTypes.Door; }
		}
	}
}
