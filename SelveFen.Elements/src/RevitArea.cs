namespace SelveFen.Elements {
	using SelveFen.Documents;
	
	
	/// <summary>Revit Area Element Class.</summary>
	public class RevitArea : RevitSpatial {
		/// <summary>Construct empty object of RevitArea class.</summary>
		public RevitArea() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies the area kind; all stored data comes from RevitSpatial.
			get { return ElementTypes.Area; }
		}
	}
}
