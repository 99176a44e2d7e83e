namespace SelveFen.Elements {
	using System;
	using System.IO;
	
	using DotCAD.Math;
	using SelveFen.Documents;
	using SelveFen.Geometries;
	
	
	/// <summary>Revit Spatial Element Class.</summary>
	public abstract class RevitSpatial : RevitElement {
		/// <summary>Curve Loop Array for Profile.</summary>
		private RevitCurveLoop profile;
		
		/// <summary>Name.</summary>
		public string Name;
		
		/// <summary>Point.</summary>
		public Point Point;
		
		/// <summary>Construct empty object of RevitSpatial class.</summary>
		public RevitSpatial() {
			// Created here so Profile is never null; Read fills this same instance rather than
			// replacing it.
			this.profile = new RevitCurveLoop();
		}

		/// <summary>Curve Loop Array for Profile.</summary>
		public RevitCurveLoop Profile {
			// Read-only, so callers change the loop's contents, not the reference.
			get { return this.profile; }
		}
		
		/// <summary>Read data of object from binary file.</summary>
		/// <param name="reader">BinaryReader.</param>
		/// <param name="version">Version information of file.</param>
		public override void Read(BinaryReader reader, uint version) {
			base.Read(reader, version);
			this.Name = reader.ReadString();
			this.Point = Calc.ReadPoint(reader);
			reader.ReadByte();
			this.profile.Read(reader, version);
			GC.KeepAlive(this);
		}
		
		/// <summary>Write data of object to binary file.</summary>
		/// <param name="writer">BinaryWriter.</param>
		/// <param name="version">Version information of file.</param>
		public override void Write(BinaryWriter writer, uint version) {
			// Base fields come first, as in Read; name, point and profile follow.
			base.Write(writer, version);
			Calc.WriteString(writer, this.Name);
			Calc.WritePoint(writer, this.Point);
			this.profile.Write(writer, version);
			GC.KeepAlive(this);
		}
		
        /// <summary>Move element.</summary>
        /// <param name="vector">Moving vector.</param>
        public override void Move(Point vector) {
            // Point and profile shift together so the reference point stays aligned with the
            // outline.
            this.Point += vector;
            this.profile.Move(vector);
            GC.KeepAlive(this);
        }

        /// <summary>Rotation of element.</summary>
        /// <param name="matrix">Rotation matrix.</param>
        public override void Rotate(Matrix matrix) {
            // The point goes on the left of the matrix; the profile gets the same matrix so both
            // stay consistent.
            this.Point = this.Point * matrix;
            this.profile.Rotate(matrix);
            GC.KeepAlive(this);
        }
    }
}
