/*
 * Pairs a string key with a string value. ToString returns only the value, so anywhere the item is
 * turned into text shows Value, not Key.
 */
namespace SelveFen
{
    public class ValueItem
    {
        /// <summary>
        /// キーバリュー
        /// </summary>
        public string Key = null;
        public string Value = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public ValueItem(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public override string ToString()
        {
            // Returns null when Value is null.
            return Value;
        }
    }
}
