namespace SelveFen.Elements {
	using System;
	using System.Collections.Generic;
	using System.IO;
	
	using DotCAD.Math;
	using SelveFen.Documents;
	using SelveFen.Geometries;
	
	
	/// <summary>Revit Board Element Class.</summary>
	public abstract class RevitBoard : RevitElement {
		/// <summary>Info. of openings.</summary>
		protected Dictionary<int, PointArray> openings;
		
		/// <summary>Primary key of board type.</summary>
		public int BoardTypeID;
		
		/// <summary>Construct empty object of RevitBoard class.</summary>
		public RevitBoard() {
			// Never null. Read adds into it without clearing, so existing keys are overwritten and
			// other keys are kept.
			this.openings = new Dictionary<int, PointArray>();
		}

		/// <summary>Info. of openings.</summary>
		public Dictionary<int, PointArray> Openings {
			get { return this.openings; }
		}
		
		/// <summary>Read data of object from binary file.</summary>
		/// <param name="reader">BinaryReader.</param>
		/// <param name="version">Version information of file.</param>
		public override void Read(BinaryReader reader, uint version) {
			base.Read(reader, version);
			// Layout is a count, then for each opening a key, a point count and the points. A
			// count of zero or less reads nothing more.
			int count_0 = reader.ReadInt32();
			if (0 < count_0) {
				for (int index_0 = count_0; 0 < index_0; index_0--) {
					PointArray pointArray = new PointArray();
					int key = reader.ReadInt32();
					int count_1 = reader.ReadInt32();
					if (0 < count_1) {
						for (int index_1 = count_1; 0 < index_1; index_1--) {
							Point p0 = Calc.ReadPoint(reader);
							pointArray.Add(p0);
						}
					}
					// A repeated key in the file overwrites the earlier opening instead of
					// throwing.
					this.openings[key] = pointArray;
				}
			}
			// BoardTypeID is stored only from file version 1026; older files leave the field
			// unchanged.
			if (FileFormat.Version_4_2 <= version) {
				this.BoardTypeID = reader.ReadInt32();
			}
			// The trailing string list is read and discarded; Write always emits an empty one.
			int count_2 = reader.ReadInt32();
			if (0 < count_2) {
				for (int index_2 = count_2; 0 < index_2; index_2--) {
					reader.ReadString();
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>Write data of object to binary file.</summary>
		/// <param name="writer">BinaryWriter.</param>
		/// <param name="version">Version information of file.</param>
		public override void Write(BinaryWriter writer, uint version) {
			base.Write(writer, version);
			writer.Write(this.openings.Count);
			foreach (int key in this.openings.Keys) {
				PointArray pointArray = this.openings[key];
				writer.Write(key);
				writer.Write(pointArray.Count);
				foreach (Point p0 in pointArray) {
					Calc.WritePoint(writer, p0);
				}
			}
			if (FileFormat.Version_4_2 <= version) {
				writer.Write(this.BoardTypeID);
			}
			writer.Write(0);
			GC.KeepAlive(this);
		}
		
        /// <summary>Move element.</summary>
        /// <param name="vector">Moving vector.</param>
        public override void Move(Point vector) {
            base.Move(vector);
            // Keys are copied first because assigning through the indexer while enumerating the
            // dictionary throws.
            foreach (int key in new List<int>(this.openings.Keys)) {
                this.openings[key] += vector;
            }
            GC.KeepAlive(this);
        }

        /// <summary>Rotation of element.</summary>
        /// <param name="matrix">Rotation matrix.</param>
        public override void Rotate(Matrix matrix) {
            base.Rotate(matrix);
            foreach (int key in new List<int>(this.openings.Keys)) {
                this.openings[key] *= matrix;
            }
            GC.KeepAlive(this);
        }
    }
}
