namespace SelveFen.Elements {
	using System;
	using System.IO;
	
	using DotCAD.Math;
	using SelveFen.Documents;
	using SelveFen.Geometries;
	
	
	/// <summary>Revit Fixture Element Class.</summary>
	public abstract class RevitFixture : RevitElement {
		/// <summary>Host ID.</summary>
		public int HostID;
		
		/// <summary>Base point.</summary>
		public Point BasePoint;
		
		/// <summary>Normal vector.</summary>
		public Point Normal;
		
		/// <summary>Vector.</summary>
		public Point Vector;
		
		/// <summary>Reverse rotate flag.</summary>
		public bool Reverse;
		
		/// <summary>Width.</summary>
		public double Width;
		
		/// <summary>Width of outer door.</summary>
		public double WidthOfExtDoor;
		
		/// <summary>Height.</summary>
		public double Height;
		
		/// <summary>Family type name.</summary>
		public string FixtureTypeName;
		
		/// <summary>Construct empty object of RevitFixture class.</summary>
		public RevitFixture() {
		}
		
		/// <summary>Read data of object from binary file.</summary>
		/// <param name="reader">BinaryReader.</param>
		/// <param name="version">Version information of file.</param>
		public override void Read(BinaryReader reader, uint version) {
			base.Read(reader, version);
			// A HostID of zero means no placement data follows. The remaining fields then keep
			// their current values.
			int hostID = reader.ReadInt32();
			this.HostID = hostID;
			if (hostID != 0) {
				Point point_0 = Calc.ReadPoint(reader);
				this.BasePoint = point_0;
				Point point_1 = Calc.ReadPoint(reader);
				this.Normal = point_1;
				Point point_2 = Calc.ReadPoint(reader);
				this.Vector = point_2;
				// Order is three points, three doubles, the flag, then the type name; Write must
				// keep the same order.
				this.Width = reader.ReadDouble();
				this.WidthOfExtDoor = reader.ReadDouble();
				this.Height = reader.ReadDouble();
				this.Reverse = reader.ReadBoolean();
				this.FixtureTypeName = reader.ReadString();
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>Write data of object to binary file.</summary>
		/// <param name="writer">BinaryWriter.</param>
		/// <param name="version">Version information of file.</param>
		public override void Write(BinaryWriter writer, uint version) {
			base.Write(writer, version);
			writer.Write(this.HostID);
			// Must use the same zero test as Read, or the stream falls out of step.
			if (this.HostID != 0) {
				Calc.WritePoint(writer, this.BasePoint);
				Calc.WritePoint(writer, this.Normal);
				Calc.WritePoint(writer, this.Vector);
				writer.Write(this.Width);
				writer.Write(this.WidthOfExtDoor);
				writer.Write(this.Height);
				writer.Write(this.Reverse);
				Calc.WriteString(writer, this.FixtureTypeName);
			}
			GC.KeepAlive(this);
		}
		
        /// <summary>Move element.</summary>
        /// <param name="vector">Moving vector.</param>
        public override void Move(Point vector) {
            base.Move(vector);
            // Only BasePoint is a position. Normal and Vector are directions, so translating them
            // would alter them.
            this.BasePoint += vector;
            GC.KeepAlive(this);
        }

        /// <summary>Rotation of element.</summary>
        /// <param name="matrix">Rotation matrix.</param>
        public override void Rotate(Matrix matrix) {
            base.Rotate(matrix);
            // All three are rotated so the directions stay consistent with the rotated base point.
            this.BasePoint *= matrix;
            this.Normal *= matrix;
            this.Vector *= matrix;
            GC.KeepAlive(this);
        }
    }
}
