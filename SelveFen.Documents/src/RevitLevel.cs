/*
 * Stores a level's ID, name and elevation and serializes them in that fixed order, whatever the
 * version argument.
 */
using System;

using System.IO;

namespace SelveFen.Documents
{
	public class RevitLevel
	{
		public int ID;

		public string Name;

		public double Elevation;

		public RevitLevel()
		{
		}

		public void Read(BinaryReader reader, UInt32 version)
		{
			ID = reader.ReadInt32();
			Name = reader.ReadString();
			Elevation = reader.ReadDouble();

			GC.KeepAlive(this);
		}

		public void Write(BinaryWriter writer, UInt32 version)
		{
			writer.Write(ID);
			Calc.WriteString(writer, Name);
			writer.Write(Elevation);

			GC.KeepAlive(this);
		}
	}
}
