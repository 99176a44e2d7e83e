namespace SelveFen.Elements {
	using SelveFen.Documents;
	
	
	/// <summary>Revit General Element Class.</summary>
	public class RevitGeneral : RevitElement {
		/// <summary>Construct empty object of RevitGeneral class.</summary>
		public RevitGeneral() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies general elements; subclasses such as MEP route instances override this
			// tag.
			get { return ElementTypes.General; }
		}
	}
}
