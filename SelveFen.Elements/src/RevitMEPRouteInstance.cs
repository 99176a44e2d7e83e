namespace SelveFen.Elements {
	using System;
	using System.IO;
	
	using DotCAD.Math;
	using SelveFen.Documents;
	using SelveFen.Geometries;
	
	/// <summary>Revit MEP Route Instance Element Class.</summary>
	public abstract class RevitMEPRouteInstance : RevitGeneral {
		/// <summary>MEP System ID.</summary>
		public int MEPSystemID;
		
		/// <summary>MEP Type ID.</summary>
		public int MEPTypeID;
		
		/// <summary>Curve information.</summary>
		public RevitCurve Curve;
		
		/// <summary>Construct empty object of RevitMEPRouteInstance class.</summary>
		public RevitMEPRouteInstance() {
		}

		/// <summary>Connector at start point.</summary>
		public RevitConnector ConnectorS {
			get {
				// Returns the first connector that is not a wedge, or null if every connector is a
				// wedge or there are none.
				for (int i = 0; i < this.connectors.Count; i++) {
					if (!this.connectors[i].IsWedge) {
						RevitConnector connectorS = this.connectors[i];
						GC.KeepAlive(this);
						return connectorS;
					}
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>Connector at end point.</summary>
		public RevitConnector ConnectorE {
			get {
				for (int i = this.connectors.Count - 1; 0 <= i; i--) {
					if (!this.connectors[i].IsWedge) {
						RevitConnector connectorE = this.connectors[i];
						GC.KeepAlive(this);
						return connectorE;
					}
				}
				// When all connectors are wedges, the last one is returned anyway, unlike
				// ConnectorS.
				RevitConnector connectorE2 = this.connectors[this.connectors.Count - 1];
				GC.KeepAlive(this);
				return connectorE2;
			}
		}
		
		/// <summary>Read data of object from binary file.</summary>
		/// <param name="reader">BinaryReader.</param>
		/// <param name="version">Version information of file.</param>
		public override void Read(BinaryReader reader, uint version) {
			base.Read(reader, version);
			// The system and type IDs come before the optional curve in both Read and Write.
			this.MEPSystemID = reader.ReadInt32();
			this.MEPTypeID = reader.ReadInt32();
			// A marker byte of 1 means a curve follows. It is always read as a RevitLine.
			if (reader.ReadByte() == 1) {
				RevitLine revitLine = new RevitLine();
				this.Curve = revitLine;
				revitLine.Read(reader, version);
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>Write data of object to binary file.</summary>
		/// <param name="writer">BinaryWriter.</param>
		/// <param name="version">Version information of file.</param>
		public override void Write(BinaryWriter writer, uint version) {
			base.Write(writer, version);
			writer.Write(this.MEPSystemID);
			writer.Write(this.MEPTypeID);
			// A null curve is written as a single zero byte, which Read treats as no curve.
			RevitCurve curve = this.Curve;
			if (curve == null) {
				writer.Write((byte)0);
			}
			else
				curve.Write(writer, version);
			GC.KeepAlive(this);
		}
		
        /// <summary>Move element.</summary>
        /// <param name="vector">Moving vector.</param>
        public override void Move(Point vector) {
            base.Move(vector);
            // Curve is optional, so it is moved only when present.
            if (this.Curve != null) {
                this.Curve.Move(vector);
            }
            GC.KeepAlive(this);
        }

        /// <summary>Rotation of element.</summary>
        /// <param name="matrix">Rotation matrix.</param>
        public override void Rotate(Matrix matrix) {
            base.Rotate(matrix);
            if (this.Curve != null) {
                this.Curve.Rotate(matrix);
            }
            GC.KeepAlive(this);
        }
    }
}
