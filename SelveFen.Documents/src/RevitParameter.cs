namespace SelveFen.Documents
{
	using System;
	using System.IO;

	/// <summary>
	/// Revit情報のパラメータを保持するクラスを定義します。
	/// </summary>
	public class RevitParameter
	{
		/// <summary>
		/// ビルトインパラメータのパラメータ グループ
		/// </summary>
		public string BuiltInParameterGroup;

		/// <summary>
		/// パラメータのキー
		/// (パラメータタイプ(0:インスタンスパラメータ or 1:タイプパラメータ).)
		/// パラメータグループ\パラメータ名
		/// ※ビルトインパラメータの場合は、パラメータグループは「PG_」で始まるID名、データは「BuiltInParameter」の数値になります。
		/// ※プロジェクトパラメータの場合は、パラメータグループは Other で、名前は登録時のラベルになります。
		/// </summary>
		public string ParameterKey;

		/// <summary>
		/// パラメータ グループ
		/// </summary>
		public string Group;

		/// <summary>
		/// 名前
		/// </summary>
		public string Name;

		/// <summary>
		/// パラメータが持つ値
		/// </summary>
		public string Value;

		/// <summary>
		/// パラメータが割り当て可能なカテゴリ ID
		/// </summary>
		public int CandidateCategoryID;

		/// <summary>
		/// 共有パラメータならば true
		/// </summary>
		public bool IsShared;

		/// <summary>
		/// パラメータが読み取り専用ならば true
		/// </summary>
		public bool IsReadOnly;

		/// <summary>
		/// パラメータは 「内部で使うパラメータ」 ならtrue
		/// </summary>
		public bool IsHidden;

		/// <summary>
		/// 属性を初期化します。
		/// </summary>
		public RevitParameter()
		{
			// Fields start as empty strings so Equals, key building and Calc.WriteString never
			// meet null on a parameter that was created but not read.
			BuiltInParameterGroup = "";
			ParameterKey = "";
			Group = "";
			Name = "";
			Value = "";
		}

		/// <summary>
		/// 図面間の属性パレットのやり取りモード用指定バージョンを読み取ります。
		/// </summary>
		/// <param name="reader">読み取り用バイナリ リーダー</param>
		/// <param name="version">図面バージョン</param>
		public void Read_InterchangeablePropertyInfoMode(BinaryReader reader, uint version)
		{
			Group = reader.ReadString();
			Name = reader.ReadString();
			// The stored parameter type is read and discarded so the stream stays aligned; the
			// writer always writes 0 here.
			reader.ReadInt32(); // ParameterType
			CandidateCategoryID = reader.ReadInt32();
			IsShared = reader.ReadBoolean();
			IsReadOnly = reader.ReadBoolean();

			// 正規化
			String normalsedName = StringUtils.NormalizationRevitName(Name);

			// フィールドに格納
			this.Name = normalsedName;
			// This format stores no key, so it is rebuilt as Group\Name from the normalised name,
			// e.g. Group "Other" and Name "Width" give "Other\Width".
			this.ParameterKey = this.Group + "\\" + normalsedName;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面間の属性パレットのやり取りモード用指定バージョンを書き込みます。
		/// </summary>
		/// <param name="writer">書き込み用バイナリ ライター</param>
		/// <param name="version">図面バージョン</param>
		public void Write_InterchangeablePropertyInfoMode(BinaryWriter writer, uint version)
		{
			Calc.WriteString(writer, Group);
			Calc.WriteString(writer, Name);
			// A fixed 0 keeps the slot that the reader skips; changing its width would shift every
			// later field.
			writer.Write(0); // ParameterType
			writer.Write(CandidateCategoryID);
			writer.Write(IsShared);
			writer.Write(IsReadOnly);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面バージョン 1 以降のデータを読み取ります。
		/// </summary>
		/// <param name="reader">読み取り用バイナリ リーダー</param>
		/// <param name="version">図面バージョン</param>
		public void Read(BinaryReader reader, uint version)
		{
			// Fields are gated by version and must be read in exactly the order Write emits them
			// for the same version, or every later value is misread.
			if (version >= 0x00000002u)
			{
				BuiltInParameterGroup = reader.ReadString();
			}
			if (version >= 0x00000300u)
			{
				ParameterKey = reader.ReadString();
				CandidateCategoryID = reader.ReadInt32();
				IsShared = reader.ReadBoolean();
				IsReadOnly = reader.ReadBoolean();
			}
			if (version >= 0x00000400u)
			{
				IsHidden = reader.ReadBoolean();
			}
			Group = reader.ReadString();
			Name = reader.ReadString();
			Value = reader.ReadString();
			// 正規化
			String normalsedName = StringUtils.NormalizationRevitName(Name);

			// フィールドに格納
			this.Name = normalsedName;

			// Before version 0x300 no key was stored, so it is derived as Group\Name; from 0x300
			// on the stored key is kept even if Name was changed by normalisation.
			if (version < 0x00000300u)
			{
				this.ParameterKey = this.Group + "\\" + normalsedName;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面バージョン 1 以降のデータを書き込みます。
		/// </summary>
		/// <param name="writer">書き込み用バイナリ ライター</param>
		/// <param name="version">図面バージョン</param>
		public void Write(BinaryWriter writer, uint version)
		{
			// Version thresholds here must mirror Read exactly; a field written for a version the
			// reader does not expect corrupts the stream.
			if (version >= 0x00000002u)
			{
				Calc.WriteString(writer, BuiltInParameterGroup);
			}
			if (version >= 0x00000300u)
			{
				Calc.WriteString(writer, ParameterKey);
				writer.Write(CandidateCategoryID);
				writer.Write(IsShared);
				writer.Write(IsReadOnly);
			}
			if (version >= 0x00000400u)
			{
				writer.Write(IsHidden);
			}
			Calc.WriteString(writer, Group);
			Calc.WriteString(writer, Name);
			Calc.WriteString(writer, Value);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 属性を複製します。
		/// </summary>
		/// <param name="source">複製する RevitParameter</param>
		public void Copy(RevitParameter source)
		{
			this.BuiltInParameterGroup = source.BuiltInParameterGroup;
			this.ParameterKey = source.ParameterKey;
			this.Group = source.Group;
			this.Name = source.Name;
			this.Value = source.Value;
			this.CandidateCategoryID = source.CandidateCategoryID;
			this.IsShared = source.IsShared;
			this.IsReadOnly = source.IsReadOnly;
			this.IsHidden = source.IsHidden;
		}

		/// <summary>
		/// 複製体を生成して返します。
		/// </summary>
		/// <returns>生成された複製された RevitParameter</returns>
		public RevitParameter Clone()
		{
			RevitParameter result = new RevitParameter();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// 文字列化します。
		/// </summary>
		/// <returns>文字列化された RevitParameter</returns>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// オブジェクトの比較
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Every field takes part, so two parameters with the same key but a different Value or
			// flag are unequal.
			RevitParameter test = obj as RevitParameter;
			if (test == null)
				return false;

			if (this.BuiltInParameterGroup != test.BuiltInParameterGroup)
				return false;
			if (this.ParameterKey != test.ParameterKey)
				return false;
			if (this.Group != test.Group)
				return false;
			if (this.Name != test.Name)
				return false;
			if (this.Value != test.Value)
				return false;
			if (this.CandidateCategoryID != test.CandidateCategoryID)
				return false;
			if (this.IsShared != test.IsShared)
				return false;
			if (this.IsReadOnly != test.IsReadOnly)
				return false;
			if (this.IsHidden != test.IsHidden)
				return false;

			return true;
		}

		/// <summary>
		/// ParameterKeyがカテゴリパーツの値であるかをチェックします
		/// </summary>
		/// <returns>
		/// カテゴリパーツならtrue
		/// </returns>
		public bool IsCategoryParts()
		{
			return IsCategoryParts(ParameterKey);
		}

		/// <summary>
		/// ParameterKeyがカテゴリパーツの値であるかをチェックします
		/// </summary>
		/// <param name="parameterKey"></param>
		/// <returns>
		/// カテゴリパーツならtrue
		/// </returns>
		public static bool IsCategoryParts(string parameterKey)
		{
			// A key counts as a part only when the text before the first '.' is exactly "Parts";
			// "Parts.12" matches, while "Parts" with no dot and "MyParts.1" do not.
			if (string.IsNullOrEmpty(parameterKey))
				return false;

			int index = parameterKey.IndexOf('.');
			if (index < 0)
				return false;

			return parameterKey.Substring(0, index) == "Parts";
		}
	}
}
