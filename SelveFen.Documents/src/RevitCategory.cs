namespace SelveFen.Documents
{
	using System;
	using System.IO;

	/// <summary>
	/// Revit カテゴリ情報を保持するクラスを定義します。
	/// </summary>
	public class RevitCategory
	{
		/// <summary>
		/// カテゴリ ID
		/// </summary>
		public int ID;

		/// <summary>
		/// 親カテゴリの検索番号
		/// </summary>
		public int ParentID;

		/// <summary>
		/// カテゴリ名
		/// </summary>
		public string Name;

		/// <summary>
		/// カテゴリ種別
		/// </summary>
		public string CategoryType;

		/// <summary>
		/// ビルトインカテゴリ種別
		/// </summary>
		public string BuiltInCategory;

		/// <summary>
		/// 属性を初期化します。
		/// </summary>
		public RevitCategory()
		{
		}

		/// <summary>
		/// 文字列化します。
		/// </summary>
		/// <returns>文字列化された属性</returns>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// 図面バージョン 1 以降のデータを読み取ります。
		/// </summary>
		/// <param name="reader">読み取り用バイナリ リーダー</param>
		/// <param name="version">図面バージョン</param>
		public void Read(BinaryReader reader, uint version)
		{
			this.ID = reader.ReadInt32();
			// ParentID exists only from version 0x300; older data leaves it at 0.
			if (version >= 0x00000300u)
			{
				this.ParentID = reader.ReadInt32();
			}
			this.Name = reader.ReadString();
			this.CategoryType = reader.ReadString();
			this.BuiltInCategory = reader.ReadString();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面バージョン 1 以降のデータを書き込みます。
		/// </summary>
		/// <param name="writer">書き込み用バイナリ ライター</param>
		/// <param name="version">図面バージョン</param>
		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(this.ID);
			// Must match the version gate in Read so the strings that follow line up.
			if (version >= 0x00000300u)
			{
				writer.Write(this.ParentID);
			}
			Calc.WriteString(writer, this.Name);
			Calc.WriteString(writer, this.CategoryType);
			Calc.WriteString(writer, this.BuiltInCategory);
			GC.KeepAlive(this);
		}
	}
}
