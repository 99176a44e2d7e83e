namespace SelveFen.Elements {
	using SelveFen.Documents;
	
	
	/// <summary>Revit MEP Duct Element Class.</summary>
	public class RevitMEPDuct : RevitMEPRouteInstance {
		/// <summary>Construct empty object of RevitMEPDuct class.</summary>
		public RevitMEPDuct() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies ducts; stored data is the shared MEP route layout.
			get { return ElementTypes.MEPDuct; }
		}
	}
}
