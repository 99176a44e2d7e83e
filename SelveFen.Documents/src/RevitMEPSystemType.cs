namespace SelveFen.Documents
{
	using System;
	using System.Drawing.Design;
	using System.IO;

	/// <summary>
	/// Revit MEP システム種類を保持するモデル クラスを定義します。
	/// </summary>
	public abstract class RevitMEPSystemType
	{
		/// <summary>
		/// MEP システム種類
		/// </summary>
		public abstract RevitMEPSystemKinds MEPSystemKind { get; }

		/// <summary>
		/// パラメータ
		/// </summary>
		private RevitParameters parameters;

		/// <summary>
		/// ID
		/// </summary>
		public int ID;

		/// <summary>
		/// カテゴリ ID
		/// </summary>
		public int CategoryID;

		/// <summary>
		/// 名前
		/// </summary>
		public string Name;

		/// <summary>
		/// システム分類
		/// </summary>
		public string SystemClassification;

		/// <summary>
		/// 分類
		/// </summary>
		public string BunruiGroupKey;

		/// <summary>
		/// MEPSystemType を初期化します。
		/// </summary>
		public RevitMEPSystemType()
		{
			this.parameters = new RevitParameters();

			// The default "\" is kept for data older than 0x300, which stores no group key.
			this.BunruiGroupKey = @"\"; // デフォルト
		}

		/// <summary>
		/// パラメータを取得または設定します。
		/// </summary>
		public RevitParameters Parameters
		{
			get { return this.parameters; }
			set { this.parameters = value; }
		}

		/// <summary>
		/// 文字列化します。
		/// </summary>
		/// <returns>文字列化された値</returns>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// 図面バージョン 1 以降のデータを読み取ります。
		/// </summary>
		/// <param name="reader">読み取り用バイナリ リーダー</param>
		/// <param name="version">図面バージョン</param>
		public virtual void Read(BinaryReader reader, uint version)
		{
			this.ID = reader.ReadInt32();
			this.CategoryID = reader.ReadInt32();
			this.Name = reader.ReadString();
			this.SystemClassification = reader.ReadString();
			if (version >= 0x00000300u)
				this.BunruiGroupKey = reader.ReadString();
			// Parameters come last and are merged into the current collection, so reading twice
			// into the same instance accumulates parameters.
			this.parameters.Read(reader, version);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面バージョン 1 以降のデータを書き込みます。
		/// </summary>
		/// <param name="writer">読み取り用バイナリ ライター</param>
		/// <param name="version">図面バージョン</param>
		public virtual void Write(BinaryWriter writer, uint version)
		{
			writer.Write(this.ID);
			writer.Write(this.CategoryID);
			Calc.WriteString(writer, this.Name);
			Calc.WriteString(writer, this.SystemClassification);
			// The gate matches Read; the parameter block that follows depends on every earlier
			// field being aligned.
			if (version >= 0x00000300u)
				Calc.WriteString(writer, this.BunruiGroupKey);
			this.parameters.Write(writer, version);
			GC.KeepAlive(this);
		}
	}
}
