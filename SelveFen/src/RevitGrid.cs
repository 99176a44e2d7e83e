/*
 * Reads, writes and moves a Revit grid line: its identifiers, its name, which ends show a balloon,
 * and an optional curve that Move and Rotate forward to when present.
 */
using System;
using System.IO;
using System.Windows.Media.Media3D;

using DotCAD.Math;
using DotMath = DotCAD.Math;

namespace SelveFen
{
	//--------------------------------------------------------------------------

	public class RevitGrid
	{
		public RevitGrid()
		{

		}

		public void Read(BinaryReader reader, uint version)
		{
			this.ID = reader.ReadInt32();
			this.CategoryID = reader.ReadInt32();
			this.Name = reader.ReadString();
			this.StartBalloon = reader.ReadBoolean();
			this.EndBalloon = reader.ReadBoolean();

			// The leading byte selects the primitive kind; anything that does not produce a
			// RevitCurve leaves Curve null, and no curve body is read.
			RevitCurve curve = RevitPrimitive.CreatePrimitive(reader.ReadByte()) as RevitCurve;
			this.Curve = curve;

			if (curve != null)
				curve.Read(reader, version);
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(this.ID);
			writer.Write(this.CategoryID);
			writer.Write(this.Name);
			writer.Write(this.StartBalloon);
			writer.Write(this.EndBalloon);

			RevitCurve curve = this.Curve;

			// A null curve is stored as a single 0 byte in the slot where Read expects the
			// primitive type byte.
			if (curve != null)
				curve.Write(writer, version);
			else
				writer.Write((byte)0);
		}

		public void Move(Point vector)
		{
			var curve = this.Curve;

			if (curve != null)
				curve.Move(vector);
		}

		public void Rotate(Matrix matrix)
		{
			var curve = this.Curve;

			if (curve != null)
				curve.Rotate(matrix);
		}

		//----------------------------------

		public int ID;
		public int CategoryID;
		public string Name;
		public bool StartBalloon;
		public bool EndBalloon;
		public RevitCurve Curve;
	}
}
