/*
 * Gathers the distinct values seen for each parameter, grouped by family ID and type name, for
 * later lookup. Add builds the outer key, creates the per-key dictionary and the
 * ParameterValuesItem on first use, and records the value. GetValuesDictionary and GetValuesItem
 * read back through the same key format.
 */
using SelveFen.Documents;
using System.Collections.Generic;

namespace SelveFen.UI.Forms
{
    /// <summary>
    /// パラメータ値アイテム
    /// </summary>
    public class ParameterValuesItem
    {
        /// <summary>
        /// Keyed by the value itself, so it works as a set: a repeated value is kept once, and a
        /// null value throws because a Dictionary key cannot be null.
        /// </summary>
        private Dictionary<string, string> parameterValues;
        // パラメータ情報
        public string ParameterKey;
        public string ParameterGroup;
        public string ParameterName;
        


        /// <summary>
        /// Group and name are copied from the first parameter seen for a key; later Adds with the
        /// same key leave them unchanged.
        /// </summary>
        public ParameterValuesItem(RevitParameter parameter)
        {
            parameterValues = new Dictionary<string, string>();
            this.ParameterKey = parameter.ParameterKey;
            this.ParameterGroup = parameter.Group;
            this.ParameterName = parameter.Name;
        }

        /// <summary>
        /// パラメータ値一覧
        /// </summary>
        public Dictionary<string, string>.ValueCollection ParameterValues
        {
            // A live view of the distinct values, not a copy.
            get { return this.parameterValues.Values; }
        }

        /// <summary>
        /// パラメータ値の追加
        /// </summary>
        /// <param name="value">追加するパラメータ値</param>
        public void AddValue(string value)
        {
            this.parameterValues[value] = value;
        }

    }

    /// <summary>
    /// パラメータ値コレクション
    /// </summary>
    public class ParameterValuesCollection
    {
        // パラメータ値
        private Dictionary<string, Dictionary<string, ParameterValuesItem>> valuesOfProperties;


        public ParameterValuesCollection()
        {
            this.valuesOfProperties = new Dictionary<string, Dictionary<string, ParameterValuesItem>>();
        }

        /// <summary>
        /// パラメータ値の追加
        /// </summary>
        /// <param name="mepFamilyID">ファミリID</param>
        /// <param name="typeName">対象タイプ名</param>
        /// <param name="parameter">パラメータ</param>
        public void Add(
            int mepFamilyID,
            string typeName,
            RevitParameter parameter)
        {
            // 検索キー作成
            string key = mepFamilyID.ToString();
            // The key is the family ID alone or the ID and type joined by a bar: 42 with type "A"
            // gives "42|A", and 42 with a null or empty type gives "42".
            if (!string.IsNullOrEmpty(typeName))
            {
                key += "|" + typeName;
            }

            // ファミリごとのパラメータディクショナリを取得
            Dictionary<string, ParameterValuesItem> parameterItemDic = null;
            if (!this.valuesOfProperties.TryGetValue(key, out parameterItemDic))
            {
                parameterItemDic = new Dictionary<string, ParameterValuesItem>();
                this.valuesOfProperties[key] = parameterItemDic;
            }
            // 属性アイテムの取得
            ParameterValuesItem item = null;
            // Within a family/type entry, parameters are grouped by ParameterKey.
            if (!parameterItemDic.TryGetValue(parameter.ParameterKey, out item))
            {
                item = new ParameterValuesItem(parameter);
                parameterItemDic[parameter.ParameterKey] = item;
            }
            // パラメータ値を追加
            item.AddValue(parameter.Value);
        }

        /// <summary>
        /// パラメータ値の一覧を取得する
        /// </summary>
        /// <param name="mepFamilyID">MEPファミリID</param>
        /// <param name="typeName">タイプ名</param>
        /// <returns>パラメータ値の一覧</returns>
        public Dictionary<string, ParameterValuesItem> GetValuesDictionary(
            int mepFamilyID, string typeName)
        {
            // 検索キー作成
            string key = mepFamilyID.ToString();
            // Built the same way as in Add, so lookups match what Add stored.
            if (!string.IsNullOrEmpty(typeName))
            {
                key += ("|" + typeName);
            }
            Dictionary<string, ParameterValuesItem> dic = null;
            if (this.valuesOfProperties.TryGetValue(key, out dic))
            {
                return dic;
            }
            // A missing key yields a new empty dictionary rather than null; a found key returns
            // the stored dictionary itself, so changes to it alter the collection.
            return new Dictionary<string, ParameterValuesItem>();
        }
        
        /// <summary>
        /// 指定のMEPファミリID、タイプ名、パラメータキーに合致するパラメータ値を探す
        /// </summary>
        /// <param name="mepFamilyID">MEPファミリID</param>
        /// <param name="typeName">タイプ名</param>
        /// <param name="parameterKey">パラメータキー</param>
        public ParameterValuesItem GetValuesItem(int mepFamilyID, string typeName, string parameterKey)
        {
            ParameterValuesItem resultItem = null;
            Dictionary<string, ParameterValuesItem> dic
                = GetValuesDictionary(mepFamilyID, typeName);
            // Null when either the family/type entry or the parameter key is absent.
            if (dic.TryGetValue(parameterKey, out resultItem))
                return resultItem;

            return null;
        }
    }
}
