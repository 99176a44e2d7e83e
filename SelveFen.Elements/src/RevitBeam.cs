namespace SelveFen.Elements {
	using DotCAD.Math;
	using SelveFen.Documents;
	using SelveFen.Geometries;
	
	
	/// <summary>Revit Beam Element Class.</summary>
	public class RevitBeam : RevitStick {
		/// <summary>Construct empty object of RevitBeam class.</summary>
		public RevitBeam() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies beams; this class adds no data beyond RevitStick.
			get { return ElementTypes.Beam; }
		}
	}
}
