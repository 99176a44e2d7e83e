/*
 * Stores a layer's ID, name and pen colour and reads or writes them in that order. The version
 * argument does not change the layout.
 */
using System;

using System.IO;

using DotCAD.Math;

namespace SelveFen.Documents
{
	public class RevitLayer
	{
		public int ID;
		
		public string Name;

		public UInt32 PenColor;

		public RevitLayer()
		{
		}

		public void Read(BinaryReader reader, UInt32 version)
		{
			ID = reader.ReadInt32();
			Name = reader.ReadString();
			PenColor = reader.ReadUInt32();

			GC.KeepAlive(this);
		}

		public void Write(BinaryWriter writer, UInt32 version)
		{
			writer.Write(ID);
			Calc.WriteString(writer, Name);
			writer.Write(PenColor);

			GC.KeepAlive(this);
		}
	}
}
