/*
 * Keeps a map from parameter key strings to GUIDs and persists it as one XML file under the user's
 * local application data folder. The getter returns Guid.Empty for an unknown key, and the
 * two-argument indexer adds or overwrites an entry. Save writes one Parameter element per entry.
 * Load merges the file's entries into the map, so entries already present whose keys the file
 * lacks are kept.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// パラメータガイドクラス
    /// </summary>
    public class ImportParametersGuid
    {
        #region フィールド
        /// <summary>
        /// Keys use the default string comparer, so matching is ordinal and case-sensitive.
        /// </summary>
        private Dictionary<string, Guid> guidOfParameterKeys;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImportParametersGuid()
        {
            this.guidOfParameterKeys = new Dictionary<string, Guid>();
        }
        #endregion

        #region アクセサ
        /// <summary>
        /// パラメータガイドを取得します。
        /// </summary>
        /// <param name="key">キー</param>
        public Guid this[string key]
        {
            get
            {
                // An unknown key gives Guid.Empty rather than throwing, so callers cannot tell a
                // missing key from one stored as Guid.Empty.
                if (guidOfParameterKeys.TryGetValue(key, out Guid guid))
                    return guid;
                return Guid.Empty;
            }
        }
        /// <summary>
        /// パラメータガイドを設定します。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="guid">ガイド</param>
        public Guid this[string key, Guid guid]
        {
            set { this.guidOfParameterKeys[key] = guid; }
        }
        #endregion

        #region 操作
        /// <summary>
        /// ファイル名の取得
        /// </summary>
        private string GetFileName()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\SelveFen\\ImportParameterGuids.xml";
        }
        /// <summary>
        /// セーブ
        /// </summary>
        public bool Save()
        {
            ImportSettings.CreateSettingPath();

            XmlDocument document = new XmlDocument();
            // The root has a default namespace, and each Parameter element is created in
            // root.NamespaceURI so it shares that namespace instead of being written with an empty
            // xmlns.
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n" +
            "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n</root>");

            XmlElement root = document.DocumentElement;
            if (root == null) return false;

            foreach (var key in guidOfParameterKeys.Keys)
            {
                XmlElement element = document.CreateElement("Parameter", root.NamespaceURI);
                element.SetAttribute("Key", key);
                // Written in the standard hyphenated Guid form, which new Guid(string) in Load
                // parses back.
                element.InnerText = guidOfParameterKeys[key].ToString();
                root.AppendChild(element);
            }
            // Only the file write is guarded; any IO or XML error there becomes a false result.
            try
            {
                string saveFileFullName = GetFileName();
                string saveDirectory = Path.GetDirectoryName(saveFileFullName);
                if (!Directory.Exists(saveDirectory))
                    Directory.CreateDirectory(saveDirectory);

                document.Save(saveFileFullName);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ロード
        /// </summary>
        public bool Load()
        {
            // A missing file is not an error: the map is left as it was and the method returns
            // true.
            if (File.Exists(GetFileName()))
            {
                XmlDocument document = new XmlDocument();
                try
                {
                    document.Load(GetFileName());
                    XmlElement root = document.DocumentElement;
                    if (root == null) return false;

                    foreach (XmlNode node in root.ChildNodes)
                    {
                        XmlElement element = node as XmlElement;
                        if (element is not null)
                        {
                            if (element.Name == "Parameter")
                            {
                                string key = element.GetAttribute("Key");
                                string value = element.InnerText;
                                if(!string.IsNullOrEmpty(key))
                                {
                                    // A repeated key keeps the later value. A malformed GUID
                                    // throws and the empty catch ends the loop there, so entries
                                    // read before it stay, later ones are skipped, and the method
                                    // still returns true.
                                    guidOfParameterKeys[key] = new Guid(value);
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return true;
        }
        #endregion
    }
}
