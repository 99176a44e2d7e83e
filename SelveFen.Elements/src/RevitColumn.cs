namespace SelveFen.Elements {
	using System;
	using System.IO;
	
	using DotCAD.Math;
	using SelveFen.Documents;
	using SelveFen.Geometries;
	
	
	/// <summary>Revit Column Element Class.</summary>
	public class RevitColumn : RevitStick {
		/// <summary>Cutting style for lower side.</summary>
		public RevitColumn.CutStyle CutStyleOfLower;
		
		/// <summary>Cutting style for upper side.</summary>
		public RevitColumn.CutStyle CutStyleOfUpper;
		
		/// <summary>Construct empty object of RevitColumn class.</summary>
		public RevitColumn() {
		}

		/// <summary>Element type.</summary>
		public override ElementTypes ElementType {
			// Identifies columns; adds two cut styles after the stick data.
			get { return ElementTypes.Column; }
		}
		
		/// <summary>Read data of object from binary file.</summary>
		/// <param name="reader">BinaryReader.</param>
		/// <param name="version">Version information of file.</param>
		public override void Read(BinaryReader reader, uint version) {
			base.Read(reader, version);
			// Each style is one byte, lower before upper. The cast accepts any byte without
			// checking that it is a defined CutStyle.
			this.CutStyleOfLower = (RevitColumn.CutStyle)reader.ReadByte();
			this.CutStyleOfUpper = (RevitColumn.CutStyle)reader.ReadByte();
			GC.KeepAlive(this);
		}
		
		/// <summary>Write data of object to binary file.</summary>
		/// <param name="writer">BinaryWriter.</param>
		/// <param name="version">Version information of file.</param>
		public override void Write(BinaryWriter writer, uint version) {
			base.Write(writer, version);
			writer.Write((byte)this.CutStyleOfLower);
			writer.Write((byte)this.CutStyleOfUpper);
			GC.KeepAlive(this);
		}
		
		/// <summary>Enumeration for cutting style.</summary>
		public enum CutStyle : byte {
			/// <summary>None.</summary>
			None = 0,
			/// <summary>Horizon.</summary>
			Horizon = 1,
			/// <summary>Vertical.</summary>
			Vertical = 2,
		}
	}
}
