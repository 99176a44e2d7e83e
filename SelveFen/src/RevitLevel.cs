using System.IO;

namespace SelveFen
{
	/// <summary>
	/// レベルに関する情報
	/// </summary>
	public class RevitLevel
	{
		/// <summary>
		/// ID
		/// </summary>
		public int ID;

		/// <summary>
		/// レベル名
		/// </summary>
		public string Name;
		
		/// <summary>
		/// Elevation
		/// </summary>
		public double Elevation;

		public void Read(BinaryReader reader, uint version)
		{
			// The order must match Write: a 4-byte int, a length-prefixed string, then an 8-byte
			// double.
			ID = reader.ReadInt32();
			Name = reader.ReadString();
			Elevation = reader.ReadDouble();
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(ID);
			writer.Write(Name);
			writer.Write(Elevation);
		}
	}
}
