/*
 * Room record with an ID, a category, a name, a level, a reference point, an optional boundary
 * loop and a height. It is serialized in a fixed order and transformed in place by Move and
 * Rotate.
 */
using System;

using System.IO;

using DotCAD.Math;

using SelveFen.Geometries;

namespace SelveFen.Documents
{
	public class RevitRoomCompatible
	{
		public int ID;

		public int CategoryID;

		public string Name;

		public int LevelID;

		public Point Point;

		public PointArray EdgeLoop;

		public double Height;

		public RevitRoomCompatible()
		{
		}

		public virtual void Read(BinaryReader reader, UInt32 version)
		{
			ID = reader.ReadInt32();
			CategoryID = reader.ReadInt32();
			Name = reader.ReadString();
			LevelID = reader.ReadInt32();
			Point = Calc.ReadPoint(reader);

			Int32 numberOfPoints = reader.ReadInt32();
			// A count of zero or less leaves EdgeLoop null. Because Write stores a null loop as
			// count 0, an empty loop also comes back as null.
			if (numberOfPoints <= 0)
			{
				EdgeLoop = null;
			}
			else
			{
				EdgeLoop = new PointArray();
				for (int i = 0; i < numberOfPoints; i++)
				{
					Point point = Calc.ReadPoint(reader);
					EdgeLoop.Add(point);
				}
			}

			Height = reader.ReadDouble();

			GC.KeepAlive(this);
		}

		public virtual void Write(BinaryWriter writer, UInt32 version)
		{
			writer.Write(ID);
			writer.Write(CategoryID);
			Calc.WriteString(writer, Name);
			writer.Write(LevelID);
			Calc.WritePoint(writer, Point);

			if (EdgeLoop != null)
			{
				writer.Write(EdgeLoop.Count);

				foreach (Point point in EdgeLoop)
				{
					Calc.WritePoint(writer, point);
				}
			}
			else
			{
				writer.Write((Int32)0);
			}

			writer.Write(Height);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// The reference point and every boundary point are translated by the same vector. With no
		/// loop, only the point moves.
		/// </summary>
		public void Move(Point vector)
		{
			Point += vector;

			if (EdgeLoop != null)
			{
				EdgeLoop += vector;
			}

			GC.KeepAlive(this);
		}

		public void Rotate(Matrix matrix)
		{
			Point *= matrix;

			if (EdgeLoop != null)
			{
				EdgeLoop.Rotate(matrix);
			}

			GC.KeepAlive(this);
		}
	}
}
