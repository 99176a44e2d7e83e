namespace SelveFen.Elements {
	using DotCAD.Math;
	using SelveFen.Documents;
	using SelveFen.Geometries;
	
	
	/// <summary>Revit Footing Element Class.</summary>
	public class RevitFooting : RevitStick {
		/// <summary>Construct empty object of RevitFooting class.</summary>
		public RevitFooting() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies footings; adds no data beyond RevitStick, so the file layout is the same.
			get { return ElementTypes.Footing; }
		}
	}
}
