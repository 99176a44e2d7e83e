/*
 * Stores a Revit room: identifiers, name, level, a location point, an optional boundary loop and a
 * height. Read and Write use the same field order, and Move and Rotate apply a translation or a
 * matrix to the point and the loop.
 */
using System;
using System.IO;
using System.Windows.Media.Media3D;

using DotCAD.Math;
using DotMath = DotCAD.Math;

namespace SelveFen
{
	//--------------------------------------------------------------------------

	public class RevitRoom
	{
		public RevitRoom()
		{

		}

		public void Read(BinaryReader reader, uint version)
		{
			this.ID = reader.ReadInt32();
			this.CategoryID = reader.ReadInt32();
			this.Name = reader.ReadString();
			this.LevelID = reader.ReadInt32();
			this.Point = RevitPrimitive.ReadPoint(reader);
			int count = reader.ReadInt32();

			// A zero count leaves EdgeLoop null, and Write stores a null loop as count 0, so an
			// empty loop reads back as null rather than as an empty array.
			if (count > 0)
			{
				this.EdgeLoop = new DotMath.PointArray();

				for (int i = 0; i < count; i++)
				{
					DotMath.Point point = RevitPrimitive.ReadPoint(reader);
					this.EdgeLoop.Add(point);
				}
			}
			else
				this.EdgeLoop = null;

			this.Height = reader.ReadDouble();
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(this.ID);
			writer.Write(this.CategoryID);
			// Only Name is guarded against null and written as an empty string, so a null name
			// reads back as empty.
			writer.Write(this.Name ?? string.Empty);
			writer.Write(this.LevelID);
			RevitPrimitive.WritePoint(writer, this.Point);

			var points = this.EdgeLoop;

			if (points != null)
			{
				writer.Write(points.Count);

				foreach (DotMath.Point point in points)
					RevitPrimitive.WritePoint(writer, point);
			}
			else
				writer.Write(0);

			writer.Write(this.Height);
		}

		public void Move(Point vector)
		{
			this.Point += vector;

			var points = this.EdgeLoop;

			if (points != null)
				points += vector;
		}

		public void Rotate(Matrix matrix)
		{
			this.Point *= matrix;

			var points = this.EdgeLoop;

			if (points != null)
				points.Rotate(matrix);
		}

		//----------------------------------

		public int ID;
		public int CategoryID;
		public string Name;
		public int LevelID;
		public DotMath.Point Point;
		public DotMath.PointArray EdgeLoop;
		public double Height;
	}
}
