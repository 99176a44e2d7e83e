/*
 * Holds one Revit category record and reads or writes it as binary: ID, Name, CategoryType and
 * BuiltInCategory, in that order.
 */
using System.IO;

namespace SelveFen
{
	/// <summary>
	/// カテゴリに関する情報
	/// </summary>
	public class RevitCategory
	{
		/// <summary>
		/// ID
		/// </summary>
		public int ID;

		/// <summary>
		/// カテゴリ名
		/// </summary>
		public string Name;
		
		/// <summary>
		/// CategoryType
		/// </summary>
		public string CategoryType;
		
		/// <summary>
		/// BuiltInCategory
		/// </summary>
		public string BuiltInCategory;

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Read must keep the same field order as Write; version is not used by either method.
		/// </summary>
		public void Read(BinaryReader reader, uint version)
		{
			ID = reader.ReadInt32();
			Name = reader.ReadString();
			CategoryType = reader.ReadString();
			BuiltInCategory = reader.ReadString();
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(ID);
			writer.Write(Name);
			writer.Write(CategoryType);
			writer.Write(BuiltInCategory);
		}
	}
}
