namespace SelveFen.Documents
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// Revit 情報のパラメータを保持するモデル クラスを定義します。
	/// </summary>
	public class RevitParameters : IEnumerable
	{
		/// <summary>
		/// パラメータの順序を比較する IComparer を提供します。
		/// </summary>
		private class CompareOfParameter : IComparer<RevitParameter>
		{
			/// <summary>
			/// パラメータ キーがキーとして格納された、パラメータの順序の辞書
			/// </summary>
			private Dictionary<string, int> parametersOrderDic;

			/// <summary>
			/// パラメータの順序の辞書で CompareOfParameter クラスの新しいインスタンスを初期化します。
			/// </summary>
			/// <param name="parametersOrder">パラメータ キーがキーとして格納された、パラメータの順序の辞書</param>
			public CompareOfParameter(Dictionary<string, int> parametersOrder)
			{
				this.parametersOrderDic = parametersOrder;
			}

			/// <summary>
			/// パラメータ キーでパラメータの順序のリストで CompareOfParameter クラスの新しいインスタンスを初期化します。
			/// </summary>
			/// <param name="parametersOrder">パラメータ キーでパラメータの順序のリスト</param>
			public CompareOfParameter(List<string> parametersOrder)
			{
				// A key listed more than once keeps the index of its last position.
				this.parametersOrderDic = new Dictionary<string, int>();
				for (int i = 0; i < parametersOrder.Count; i++)
				{
					this.parametersOrderDic[parametersOrder[i]] = i;
				}
				GC.KeepAlive(this);
			}

			/// <summary>
			/// 2 つのオブジェクトを比較して、それらの相対順序を示す値を返します。
			/// </summary>
			/// <param name="x">比較する最初のオブジェクト。</param>
			/// <param name="y">比較する 2 番目のオブジェクト。</param>
			/// <returns>次の表に示す値のいずれかの符号付き整数値が返されます。値 意味 0 より小さい値 x が y より小さいことを示します。0 x が y と等しいことを示します。0 より大きい値 x が y より大きいことを示します。</returns>
			public virtual int Compare(RevitParameter x, RevitParameter y)
			{
				int idxx;
				int idxy;
				int result;


				// Keys missing from the order sort after every listed key by taking index 100000;
				// unlisted keys compare equal to each other, and List.Sort is not stable, so their
				// relative order is not fixed.
				if (!this.parametersOrderDic.TryGetValue(x.ParameterKey, out idxx))
					idxx = 100000;
				if (!this.parametersOrderDic.TryGetValue(y.ParameterKey, out idxy))
					idxy = 100000;

				// Subtraction is safe from overflow here because every index is between 0 and
				// 100000.
				result = idxx - idxy;

				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// パラメータのディクショナリ
		/// </summary>
		private Dictionary<string, RevitParameter> parameters;

		/// <summary>
		/// パラメータの順序リスト
		/// </summary>
		private List<string> parametersOrder;

		/// <summary>
		/// RevitParameters の新しいインスタンスを生成します。
		/// </summary>
		public RevitParameters()
		{
			this.parameters = new Dictionary<string, RevitParameter>();
			this.parametersOrder = new List<string>();
		}

		/// <summary>
		///  カウントを取得します。
		/// </summary>
		public int Count
		{
			get
			{
				int result = this.parameters.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// パラメータ キーで指定したパラメータを RevitParameter で取得し、見つからない場合は null を返します。
		/// </summary>
		/// <param name="parameterKey">キーとして返す値へのパス</param>
		/// <returns>返された RevitParameter オブジェクト</returns>
		public RevitParameter this[string parameterKey]
		{
			get
			{
				RevitParameter parameter = null;
				if (!this.parameters.TryGetValue(parameterKey, out parameter))
				{
					GC.KeepAlive(this);
					return null;
				}
				return parameter;
			}
		}

		/// <summary>
		/// 列挙子オブジェクトの新しいインスタンスを初期化します。
		/// </summary>
		/// <returns>初期化された列挙子オブジェクト</returns>
		public virtual IEnumerator GetEnumerator()
		{
			List<RevitParameter> result = new List<RevitParameter>();

			foreach (RevitParameter param in this.parameters.Values)
			{
				result.Add(param);
			}
			// Enumeration always yields a sorted copy, so changing the collection while
			// enumerating does not affect the loop, and Write emits parameters in this order.
			result.Sort(new CompareOfParameter(this.parametersOrder));

			IEnumerator enumerator = result.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}

		/// <summary>
		/// 指定したパラメータを追加します。
		/// </summary>
		/// <param name="prms">追加する RevitParameters</param>
		public void Add(RevitParameters prms)
		{
			foreach (RevitParameter param in prms)
			{
				// A duplicate key replaces the stored parameter but is appended to the order list
				// again, so that list can hold repeated keys while Count counts unique keys.
				this.parameters[param.ParameterKey] = param;
				this.parametersOrder.Add(param.ParameterKey);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定したパラメータを追加します。
		/// </summary>
		/// <param name="parameter">追加する RevitParameter </param>
		public void Add(RevitParameter parameter)
		{
			this.parameters[parameter.ParameterKey] = parameter;
			this.parametersOrder.Add(parameter.ParameterKey);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ディクショナリに要素が含まれ、キーが含まれているかどうかを判断します。
		/// </summary>
		/// <param name="parameterKey">検索するキー</param>
		/// <returns>ディクショナリに要素が含まれている場合は true　それ以外の場合は false</returns>
		public bool ContainsKey(string parameterKey)
		{
			bool result = this.parameters.ContainsKey(parameterKey);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// パラメータの順序を設定します。
		/// </summary>
		/// <param name="parametersOrder">パラメータ キーがキーとして格納された、パラメータの順序の辞書</param>
		public void SetParametersOrder(Dictionary<string, int> parametersOrder)
		{
			// The order list is rebuilt from the parameters currently held, so keys in the given
			// dictionary with no parameter are dropped.
			this.parametersOrder.Clear();

			List<RevitParameter> result = new List<RevitParameter>();

			foreach (RevitParameter param in this.parameters.Values)
			{
				result.Add(param);
			}
			result.Sort(new CompareOfParameter(parametersOrder));
			foreach (RevitParameter param2 in result)
			{
				this.parametersOrder.Add(param2.ParameterKey);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータの順序を設定します。
		/// </summary>
		/// <param name="parametersOrder">パラメータの順序のリスト</param>
		public void SetParametersOrder(List<string> parametersOrder)
		{
			// The list is stored by reference with no copy, so later changes by the caller change
			// this ordering.
			this.parametersOrder = parametersOrder;
		}

		/// <summary>
		/// 図面バージョン 1 以降のデータを読み取ります。
		/// </summary>
		/// <param name="reader">読み取り用バイナリ リーダー</param>
		/// <param name="version">図面バージョン</param>
		public void Read(BinaryReader reader, uint version)
		{
			// Zero or a negative count reads nothing; items are merged into any parameters already
			// held rather than replacing them.
			int nParam = reader.ReadInt32();
			if (nParam > 0)
			{
				for (int i = 0; i < nParam; i++)
				{
					RevitParameter parameter = new RevitParameter();
					parameter.Read(reader, version);
					this.parameters[parameter.ParameterKey] = parameter;
					this.parametersOrder.Add(parameter.ParameterKey);
				}
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// 図面バージョン 1 以降のデータを書き込みます。
		/// </summary>
		/// <param name="writer">読み取り用バイナリ ライター</param>
		/// <param name="version">図面バージョン</param>
		public void Write(BinaryWriter writer, uint version)
		{
			// The count is of unique keys, which matches the number of items the sorted enumerator
			// yields, so Read consumes exactly what is written here.
			writer.Write((int)this.parameters.Count);
			IEnumerator enumerator = this.GetEnumerator();

			while (enumerator.MoveNext())
			{
				RevitParameter parameter = (RevitParameter)enumerator.Current;
				parameter.Write(writer, version);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// オブジェクトが等しいかどうかを判定する
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			RevitParameters other = obj as RevitParameters;
			if (other == null)
				return false;

			// Equal counts plus every key of this set found equal in the other means both sets
			// hold the same keys; order is not compared.
			if (other.Count != this.Count)
				return false;

			foreach (RevitParameter param in this.parameters.Values)
			{
				RevitParameter x = other[param.ParameterKey];
				if (x == null)
					return false;

				if (!x.Equals(param))
					return false;
			}

			return true;
		}

		/// <summary>
		/// オブジェクトが等しいかどうかを判定する
		/// （注釈記号用）
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public bool EqualsForAnnotationSymbol(object obj)
		{
			RevitParameters other = obj as RevitParameters;
			if (other == null)
				return false;

			if (other.Count != this.Count)
				return false;

			foreach (RevitParameter param in this.parameters.Values)
			{
				// Parameters in the PG_CONSTRAINTS group are ignored for annotation symbols even
				// if their values differ.
				if (param.BuiltInParameterGroup == "PG_CONSTRAINTS")    //有効範囲
					continue;
				// Keys of the form "prefix.number" whose number is -1001203 are also skipped; keys
				// with any other number of dot-separated parts are always compared.
				string[] strKey1 = param.ParameterKey.Split('.');
				if (strKey1.Length == 2 && DotCAD.Math.StringConvert.ToInt32(strKey1[1]) == -1001203)   //ホスト    
					continue;
				RevitParameter x = other[param.ParameterKey];
				if (x == null)
					return false;

				if (!x.Equals(param))
					return false;
			}

			return true;
		}
	}
}
