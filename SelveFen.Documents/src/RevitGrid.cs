/*
 * Grid line record made of an ID, a category, a name, balloon flags for both ends and one curve,
 * serialized in a fixed field order. Read takes a type byte and asks RevitGeometry.CreateGeometry
 * for that geometry. It reads the curve data only if the result is a RevitCurve; otherwise Curve
 * stays null.
 */
using System;
using System.IO;

using SelveFen.Geometries;

namespace SelveFen.Documents
{
	public class RevitGrid
	{
		public int ID;
		
		public int CategoryID;
		
		public string Name;
		
		public bool StartBalloon;
		
		public bool EndBalloon;

		public RevitCurve Curve;

		public RevitGrid()
		{
		}

		public void Read(BinaryReader reader, UInt32 version)
		{
			ID = reader.ReadInt32();
			CategoryID = reader.ReadInt32();
			Name = reader.ReadString();
			StartBalloon = reader.ReadBoolean();
			EndBalloon = reader.ReadBoolean();

			Byte type = reader.ReadByte();
			Curve = RevitGeometry.CreateGeometry(type) as RevitCurve;
			if (Curve != null)
			{
				Curve.Read(reader, version);
			}

			GC.KeepAlive(this);
		}

		public void Write(BinaryWriter writer, UInt32 version)
		{
			writer.Write(ID);
			writer.Write(CategoryID);
			Calc.WriteString(writer, Name);
			writer.Write(StartBalloon);
			writer.Write(EndBalloon);

			if (Curve != null)
			{
				Curve.Write(writer, version);
			}
			else
			{
				// A missing curve is written as a single zero byte, which Read then receives as
				// the geometry type.
				writer.Write((Byte)0);
			}

			GC.KeepAlive(this);
		}

		public void Move(DotCAD.Math.Point vector)
		{
			if (Curve != null)
			{
				Curve.Move(vector);
			}

			GC.KeepAlive(this);
		}

		public void Rotate(DotCAD.Math.Matrix matrix)
		{
			if (Curve != null)
			{
				Curve.Rotate(matrix);
			}

			GC.KeepAlive(this);
		}
	}
}
