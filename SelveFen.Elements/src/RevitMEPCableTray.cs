namespace SelveFen.Elements {
	using SelveFen.Documents;
	
	
	/// <summary>Revit MEP Cable Tray Element Class.</summary>
	public class RevitMEPCableTray : RevitMEPRouteInstance {
		/// <summary>Construct empty object of RevitMEPCableTray class.</summary>
		public RevitMEPCableTray() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies cable trays; stored data is the shared MEP route layout.
			get { return ElementTypes.MEPCableTray; }
		}
	}
}
