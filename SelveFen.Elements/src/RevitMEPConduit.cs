namespace SelveFen.Elements {
	using SelveFen.Documents;
	
	
	/// <summary>Revit MEP Conduit Element Class.</summary>
	public class RevitMEPConduit : RevitMEPRouteInstance {
		/// <summary>Construct empty object of RevitMEPConduit class.</summary>
		public RevitMEPConduit() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies conduits; stored data is the shared MEP route layout.
			get { return ElementTypes.MEPConduit; }
		}
	}
}
