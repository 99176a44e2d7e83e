/*
 * Holds the settings for importing parameters into a Revit document. These are on/off flags per
 * parameter group, per-parameter settings made of a Revit group type id and a shared parameter
 * GUID, and a key-to-GUID mapping whose entries mark parameters as checked. Keys have the form
 * "Group.Name", and the text before the first dot picks hard-coded defaults whenever nothing is
 * stored for a key. The settings are written as namespaced XML under the local application data
 * folder. Load reads the current file and then adds entries from an older GUID file without
 * replacing existing keys. AddNewParameters registers unseen parameters, reusing GUIDs already
 * present in the document, and Merge, Copy and Clone copy items into new objects between
 * instances.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using DotCAD.Math;
using SelveFen.Documents;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// リブロリンクのインポートパラメータ設定を保持します
    /// </summary>
    public class ImportParametersSetting
    {
        /// <summary>
        /// リブロリンクのインポートパラメータ設定を保持するクラスを初期化します
        /// </summary>
        public ImportParametersSetting()
        {
            // All three dictionaries use the default case-sensitive string comparer, so "Parts.A"
            // and "parts.A" are different keys.
            groupSettings = new Dictionary<string, GroupSettingItem>();
            parameterSettings = new Dictionary<string, ParameterSettingItem>();
            parameterMappings = new Dictionary<string, Guid>();
            // Prefix stays true unless Load finds a non-empty Header/Prefix value.
            Prefix = true;
        }

        #region フィールド
        /// <summary>
        /// パラメータグループの設定値
        /// </summary>
        Dictionary<string, GroupSettingItem> groupSettings;

        /// <summary>
        /// パラメータの設定値
        /// </summary>
        Dictionary<string, ParameterSettingItem> parameterSettings;

        /// <summary>
        /// 逆方向マッピング (外部パラメータ識別子 -> リブロリンク同期パラメータのGUID)
        /// </summary>
        Dictionary<string, Guid> parameterMappings;

        /// <summary>
        /// 勝手に接頭辞を付与するか?
        /// </summary>
        public bool Prefix;
        #endregion

        #region プロパティ
        /// <summary>
        /// パラメータグループの設定値
        /// </summary>
        public Dictionary<string, ImportParametersSetting.GroupSettingItem> GroupSettings
        {
            // These properties return the live dictionaries rather than copies, so a caller's
            // edits are what Save later writes.
            get { return groupSettings; }
        }

        /// <summary>
        /// パラメータの設定値
        /// </summary>
        public Dictionary<string, ImportParametersSetting.ParameterSettingItem> ParameterSettings
        {
            get { return parameterSettings; }
        }

        /// <summary>
        /// 逆方向マッピング (外部パラメータ識別子 -> リブロリンク同期パラメータのGUID)
        /// </summary>
        public Dictionary<string, Guid> ParameterMappings
        {
            get { return parameterMappings; }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// グループの設定値を取得します
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public GroupSettingItem GetGroupSetting(string key)
        {
            // Returns null instead of throwing for an absent key, and IsGroupChecked relies on
            // that null to apply its defaults.
            return groupSettings.TryGetValue(key, out GroupSettingItem item) ? item : null;
        }

        /// <summary>
        /// グループの設定値を設定します
        /// </summary>
        /// <param name="key"></param>
        /// <param name="item"></param>
        public void SetGroupSetting(string key, GroupSettingItem item)
        {
            // Indexer assignment adds or replaces, so a repeated key keeps only the last item.
            groupSettings[key] = item;
        }

        /// <summary>
        /// パラメータグループが同期対象になっているかを返します
        /// </summary>
        /// <param name="parameterGroupKey">パラメータグループのキー</param>
        public bool IsGroupChecked(string parameterGroupKey)
        {
            // A stored item always wins, even one with Checked false for a default group such as
            // "Parts".
            GroupSettingItem item = GetGroupSetting(parameterGroupKey);
            if (item == null)
            {
                // 既定値
                if (parameterGroupKey == "Common" || parameterGroupKey == "Parts" || parameterGroupKey == "Custom" || parameterGroupKey == "HyperLink") return true;
                return false;
            }
            return item.Checked;
        }

        /// <summary>
        /// パラメータの設定値を取得します
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ParameterSettingItem GetParameterSetting(string key)
        {
            return parameterSettings.TryGetValue(key, out ParameterSettingItem item) ? item : null;
        }

        /// <summary>
        /// パラメータの設定値を設定します
        /// </summary>
        /// <param name="key"></param>
        /// <param name="item"></param>
        public void SetParameterSetting(string key, ParameterSettingItem item)
        {
            parameterSettings[key] = item;
        }

        /// <summary>
        /// パラメータの型を取得します
        /// </summary>
        /// <param name="key">パラメータのキー</param>
        public ForgeTypeId GetParameterSettingType(string key)
        {
            // The group key is the text before the first dot, so "HyperLink.Site" gives
            // "HyperLink" and a URL spec, and every other group gets plain text. A key with no dot
            // makes IndexOf return -1, and Substring then throws ArgumentOutOfRangeException; the
            // same holds in every method that splits keys this way.
            string parameterGroupKey = key.Substring(0, key.IndexOf('.'));
            return (parameterGroupKey == "HyperLink") ? SpecTypeId.String.Url : SpecTypeId.String.Text;
        }

        /// <summary>
        /// パラメータのグループを返します
        /// </summary>
        /// <param name="key">パラメータのキー</param>
        /// <returns></returns>
        public ForgeTypeId GetParameterSettingGroup(string key)
        {
            // A stored item's Group takes precedence. Otherwise the default comes from the group
            // key, so "Common.Appellation" with nothing stored yields AdskModelProperties.
            ParameterSettingItem item = GetParameterSetting(key);
            if (item == null)
            {
                string parameterGroupKey = key.Substring(0, key.IndexOf('.'));
                if (parameterGroupKey == "Parts")
                {
                    return GroupTypeId.Data;
                }
                else if (parameterGroupKey == "Parametric")
                {
                    return GroupTypeId.Geometry;
                }
                else if (parameterGroupKey == "IfcInformation")
                {
                    return GroupTypeId.Ifc;
                }
                return GroupTypeId.AdskModelProperties;
            }
            return item.Group;
        }

        /// <summary>
        /// パラメータのGUIDを返します
        /// </summary>
        /// <param name="key">パラメータのキー</param>
        public Guid GetParameterSettingGuid(string key)
        {
            ParameterSettingItem item = GetParameterSetting(key);
            // Guid.Empty means no stored item, but it is also returned for an item whose Guid was
            // never set, so the two cases look the same.
            return item != null ? item.Guid : Guid.Empty;
        }

        /// <summary>
        /// パラメータがファミリパラメータかどうかを返します
        /// </summary>
        /// <param name="key">パラメータのキー</param>
        /// <returns></returns>
        public bool IsFamilyParameter(string key)
        {
            string parameterGroupKey = key.Substring(0, key.IndexOf('.'));
            // Only keys in the "Parts" group are treated as family parameters.
            if (parameterGroupKey == "Parts") return true;
            return false;
        }

        /// <summary>
        /// 逆方向マッピングの設定を取得するメソッド
        /// </summary>
        /// <param name="key">パラメータのキー</param>
        public bool IsParameterChecked(string key)
        {
            // The order matters. A mapping always means checked, while a stored setting without a
            // mapping means deliberately unchecked, and only keys absent from both fall through to
            // the defaults. For example, an unknown "Common.Appellation" gives true and an unknown
            // "Common.Other" gives false.
            if (parameterMappings.TryGetValue(key, out Guid guid)) return true;

            if (parameterSettings.ContainsKey(key)) return false;

            var parameterGroupKey = key.Substring(0, key.IndexOf('.'));
            if (parameterGroupKey == "Parts" || parameterGroupKey == "Custom" || parameterGroupKey == "HyperLink") return true;

            if (key == "Common.Appellation" || key == "Common.LayerName") return true;

            return false;
        }

        /// <summary>
        /// 逆方向マッピングの設定を取得するメソッド
        /// </summary>
        /// <param name="key">パラメータのキー</param>
        public Guid GetParameterMappingGuid(string key)
        {
            // Returns Guid.Empty for an unmapped key; IsParameterChecked, not this value, is what
            // decides whether a key is checked.
            return parameterMappings.TryGetValue(key, out Guid guid) ? guid : Guid.Empty;
        }

        /// <summary>
        /// 逆方向マッピングの設定を保存するメソッド
        /// </summary>
        /// <param name="key">パラメータのキー</param>
        /// <param name="guid">リブロリンク側パラメータのGUID</param>
        public void SetParameterMappingGuid(string key, Guid guid)
        {
            // Adding a mapping makes IsParameterChecked return true for this key, whatever its
            // stored setting is.
            parameterMappings[key] = guid;
        }

        /// <summary>
        /// ファイル名を取得します
        /// </summary>
        /// <returns></returns>
        public static string GetFileName()
        {
            // The path is joined with literal backslashes under the local application data folder,
            // and Save(string) creates the directory if it is missing.
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\SelveFen\\ImportParametersSetting.xml";
        }

        /// <summary>
        /// 旧ファイル名を取得します
        /// </summary>
        /// <returns></returns>
        public static string GetOldFileName()
        {
            // The older file holds only Parameter elements with a Key attribute and GUID text, and
            // Load reads it to carry those entries forward.
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\SelveFen\\ImportParameterGuids.xml";
        }

        /// <summary>
        /// パラメータがグループとともに同期対象になっているかを返します
        /// </summary>
        /// <param name="key"></param>
        public bool IsCheckedParameter(string key)
        {
            // Both levels must pass. For example, "Parts.X" with nothing stored passes both
            // defaults and returns true, while a stored unchecked "Parts" group makes every
            // "Parts." key false.
            string parameterGroupKey = key.Substring(0, key.IndexOf('.'));
            return IsGroupChecked(parameterGroupKey) && IsParameterChecked(key);
        }

        /// <summary>
        /// リブロリンクのインポートパラメータ設定をファイルに保存します
        /// </summary>
        public bool Save()
        {
            // The settings path is created before writing, and Save(string) also creates the
            // file's directory itself.
            ImportSettings.CreateSettingPath();
            return Save(GetFileName());
        }

        /// <summary>
        /// リブロリンクのインポートパラメータGUIDリストをファイルに保存します
        /// </summary>
        /// <param name="fileName">保存ファイル名</param>
        public bool Save(string fileName)
        {
            // The skeleton fixes a default namespace on the root. Every element below is created
            // with that same namespace URI, so the children belong to the same namespace that Load
            // matches on by name.
            XmlDocument document = new XmlDocument();
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n"
                            + "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n"
                            + "</root>");
            XmlElement root = document.DocumentElement;
            if (root == null) return false;

            XmlElement headerNode = document.CreateElement("Header", root.NamespaceURI);

            XmlElement prefixNode = document.CreateElement("Prefix", headerNode.NamespaceURI);
            // bool.ToString writes "True" or "False", which Load reads back through
            // StringConvert.ToBoolean.
            prefixNode.InnerText = Prefix.ToString();
            headerNode.AppendChild(prefixNode);

            root.AppendChild(headerNode);

            XmlElement groupSettingsNode = document.CreateElement("GroupSettings", root.NamespaceURI);
            // Each entry becomes a GroupSetting element with a Key attribute, and the item appends
            // its own child elements to it.
            foreach (string key in groupSettings.Keys)
            {
                XmlElement groupSettingNode = document.CreateElement("GroupSetting", groupSettingsNode.NamespaceURI);
                groupSettingNode.SetAttribute("Key", key);
                GroupSettingItem groupSetting = groupSettings[key];
                groupSetting.Save(document, groupSettingNode);
                groupSettingsNode.AppendChild(groupSettingNode);
            }
            root.AppendChild(groupSettingsNode);

            XmlElement parameterSettingsNode = document.CreateElement("ParameterSettings", root.NamespaceURI);
            // Parameter items are written the same way, each item appending its Group and Guid
            // children.
            foreach (string key in parameterSettings.Keys)
            {
                XmlElement parameterSettingNode = document.CreateElement("ParameterSetting", parameterSettingsNode.NamespaceURI);
                parameterSettingNode.SetAttribute("Key", key);
                ParameterSettingItem parameterSetting = parameterSettings[key];
                parameterSetting.Save(document, parameterSettingNode);
                parameterSettingsNode.AppendChild(parameterSettingNode);
            }
            root.AppendChild(parameterSettingsNode);

            XmlElement parameterGuidsNode = document.CreateElement("ParameterMappings", root.NamespaceURI);
            foreach (string key in this.parameterMappings.Keys)
            {
                XmlElement parameterGuidNode = document.CreateElement("ParameterMapping", parameterGuidsNode.NamespaceURI);
                parameterGuidNode.SetAttribute("Key", key);
                Guid guid = this.parameterMappings[key];
                // The default Guid format includes hyphens, and the Guid(string) constructor used
                // in Load accepts it.
                parameterGuidNode.InnerText = guid.ToString();
                parameterGuidsNode.AppendChild(parameterGuidNode);
            }
            root.AppendChild(parameterGuidsNode);

            // Any exception from creating the directory or writing the file results in false with
            // no further detail, and the in-memory settings are left as they were.
            try
            {
                string directory = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                document.Save(fileName);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// リブロリンクのインポートGUIDリストをファイルから読み込みます
        /// </summary>
        public bool Load()
        {
            // The old file is processed whether or not the current file loaded, so entries from
            // both files can end up together.
            if (File.Exists(GetFileName()))
            {
                Load(GetFileName());
            }

            // 旧インポートGUID
            if (File.Exists(GetOldFileName()))
            {
                // Old-file entries only fill keys missing from parameterSettings, so values from
                // the current file win. Each imported key gets both a setting and a mapping, which
                // makes it checked.
                XmlDocument document = new XmlDocument();
                try
                {
                    document.Load(GetOldFileName());
                    XmlElement root = document.DocumentElement;
                    if (root == null) return false;

                    foreach (XmlNode node in root.ChildNodes)
                    {
                        XmlElement element = node as XmlElement;
                        if (element == null) continue;

                        if (element.Name == "Parameter")
                        {
                            string key = element.GetAttribute("Key");
                            string guidString = element.InnerText;
                            if (string.IsNullOrEmpty(key)) continue;

                            // A key without a dot or GUID text that cannot be parsed throws here
                            // or below. The catch then returns false, and entries added before
                            // that point remain.
                            string parameterGroupKey = key.Substring(0, key.IndexOf('.'));
                            bool isParts = (parameterGroupKey == "Parts");

                            if (!parameterSettings.ContainsKey(key))
                            {
                                ParameterSettingItem item = new ParameterSettingItem();
                                // GetParameterSettingGroup runs before the item is stored, so it
                                // returns the default group for the key's group prefix.
                                item.Group = GetParameterSettingGroup(key);
                                item.Guid = new Guid(guidString);
                                parameterSettings[key] = item;

                                parameterMappings[key] = new Guid(guidString);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// リブロリンクのインポートパラメータをファイルから読み込みます
        /// </summary>
        public bool Load(string fileName)
        {
            // Loading merges into the existing dictionaries. Keys present in the file replace the
            // same keys, and keys absent from the file are kept.
            XmlDocument document = new XmlDocument();
            try
            {
                // A missing file, malformed XML or a bad GUID all end in the catch and return
                // false. Entries read before the failure are already applied.
                document.Load(fileName);
                XmlElement root = document.DocumentElement;
                if (root == null) return false;

                foreach (XmlNode node in root.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null) continue;

                    // Unrecognised element names at every level are skipped silently.
                    if (element.Name == "Header")
                    {
                        foreach (XmlNode childNode in element.ChildNodes)
                        {
                            XmlElement child = childNode as XmlElement;
                            if (child == null) continue;

                            string info = child.InnerText;
                            // Empty text is skipped, so an empty Prefix element leaves the current
                            // value unchanged.
                            if (string.IsNullOrEmpty(info)) continue;

                            if (child.Name == "Prefix")
                            {
                                Prefix = StringConvert.ToBoolean(info);
                                continue;
                            }
                        }
                    }
                    else if (element.Name == "GroupSettings")
                    {
                        foreach (XmlNode childNode in element.ChildNodes)
                        {
                            XmlElement child = childNode as XmlElement;
                            if (child == null) continue;

                            if (child.Name != "GroupSetting") continue;
                            string key = child.GetAttribute("Key");
                            if (string.IsNullOrEmpty(key)) continue;

                            GroupSettingItem item = new GroupSettingItem();
                            // Both item Load methods always return true, so every keyed element is
                            // stored. Missing children leave the defaults: Checked false, Guid
                            // empty and Group null.
                            if (item.Load(child))
                            {
                                groupSettings[key] = item;
                            }
                        }
                    }
                    else if (element.Name == "ParameterSettings")
                    {
                        foreach (XmlNode childNode in element.ChildNodes)
                        {
                            XmlElement child = childNode as XmlElement;
                            if (child == null) continue;

                            if (child.Name != "ParameterSetting") continue;
                            string key = child.GetAttribute("Key");
                            if (string.IsNullOrEmpty(key)) continue;

                            ParameterSettingItem item = new ParameterSettingItem();
                            if (item.Load(child))
                            {
                                parameterSettings[key] = item;
                            }
                        }
                    }
                    else if (element.Name == "ParameterMappings")
                    {
                        foreach (XmlNode childNode in element.ChildNodes)
                        {
                            XmlElement child = childNode as XmlElement;
                            if (child == null) continue;

                            if (child.Name != "ParameterMapping") continue;
                            string key = child.GetAttribute("Key");
                            if (string.IsNullOrEmpty(key)) continue;

                            // Text that is not a valid GUID throws FormatException, and the outer
                            // catch stops reading the rest of the file.
                            parameterMappings[key] = new Guid(child.InnerText);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registers incoming parameters that have no stored setting yet. It first maps the
        /// "ParameterKey" value kept in each shared parameter element's extensible storage to that
        /// element's GUID. A known key reuses the document's GUID, and an unknown one gets a new
        /// GUID. The returned list holds only the keys that received a new GUID, meaning no
        /// matching shared parameter was found in the document.
        /// </summary>
        public List<string> AddNewParameters(RevitParameters parameters, Document document)
        {
            List <string > newParameters = new List<string>();

            // 新パラメータを設定に載せる
            Dictionary<string, Guid> paramMap = new Dictionary<string, Guid>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            foreach (SharedParameterElement element in collector.OfClass(typeof(SharedParameterElement)))
            {
                string key;
                if (ImportSettings.ParameterSchema.GetValue(element, "ParameterKey", out key))
                {
                    // When several elements share a key, the element enumerated last decides the
                    // GUID.
                    paramMap[key] = element.GuidValue;
                }
            }
            foreach (RevitParameter parameter in parameters)
            {
                // Keys that already have a setting are left untouched, so calling this again with
                // the same parameters adds nothing.
                if (!parameterSettings.ContainsKey(parameter.ParameterKey))
                {
                    Guid guid;
                    // プロジェクトにリブロリンクの共有パラメータがまだ読み込まれていない
                    if (!paramMap.TryGetValue(parameter.ParameterKey, out guid))
                    {
                        guid = Guid.NewGuid();
                        newParameters.Add(parameter.ParameterKey);
                    }
                    // The check must come before the item is stored at the next lines. Once the
                    // key is in parameterSettings, IsParameterChecked would return false for any
                    // key that has no mapping.
                    bool check = this.IsParameterChecked(parameter.ParameterKey) ;
                    ParameterSettingItem item = new ParameterSettingItem();
                    // The group is likewise taken before storing, so it is the default for the
                    // key's group prefix.
                    item.Group = GetParameterSettingGroup(parameter.ParameterKey);
                    item.Guid = guid;
                    parameterSettings[parameter.ParameterKey] = item;
                    if (check)
                    {
                        // Unchecked new keys get a setting but no mapping, which keeps them
                        // unchecked from now on.
                        parameterMappings[parameter.ParameterKey] = guid;
                    }
                }
            }

            return newParameters;
        }

        public void RemoveParameterMapping(string key)
        {
            // Once the mapping is removed, a key that still has a setting reads as unchecked
            // rather than falling back to its group default.
            parameterMappings.Remove(key);
        }

        /// <summary>
        /// Prefix and every group and parameter setting in source overwrite this instance's values
        /// as fresh copies, while keys found only here are kept. A parameter key that source knows
        /// but does not map loses its mapping here, so its checked state follows source. For
        /// example, if this instance maps "Parts.A" and source has a setting but no mapping for it,
        /// "Parts.A" ends up unchecked.
        /// </summary>
        public void Merge(ImportParametersSetting source)
        {
            this.Prefix = source.Prefix;
            foreach (string key in source.groupSettings.Keys)
            {
                this.groupSettings[key] = source.groupSettings[key].Clone();
            }
            foreach (string key in source.parameterSettings.Keys)
            {
                this.parameterSettings[key] = source.parameterSettings[key].Clone();
                if (this.parameterMappings.ContainsKey(key) && !source.parameterMappings.ContainsKey(key)) this.parameterMappings.Remove(key);
            }
            foreach (string key in source.parameterMappings.Keys)
            {
                // Mappings are copied after the removal loop, so source mappings always end up
                // present here.
                this.parameterMappings[key] = source.parameterMappings[key];
            }
        }

        public void Copy(ImportParametersSetting source)
        {
            // Clearing first makes the result match source exactly. If source is this same
            // instance, it is emptied before Merge reads it and ends up empty.
            this.groupSettings.Clear();
            this.parameterSettings.Clear();
            this.parameterMappings.Clear();
            Merge(source);
        }

        public ImportParametersSetting Clone()
        {
            // The clone gets its own dictionaries and new item objects, so editing its items
            // leaves the original unchanged.
            ImportParametersSetting destination = new ImportParametersSetting();
            destination.Copy(this);
            return destination;
        }
        #endregion

        /// <summary>
        /// パラメータグループの設定値
        /// </summary>
        public class GroupSettingItem
        {
            /// <summary>
            /// Checked is false for a new item, and it stays false when a loaded element has no
            /// Checked child.
            /// </summary>
            public bool Checked;

            public void Save(XmlDocument doc, XmlElement xmlGroupSettingElement)
            {
                XmlElement checkedNode = doc.CreateElement("Checked", xmlGroupSettingElement.NamespaceURI);
                checkedNode.InnerText = Checked.ToString();
                xmlGroupSettingElement.AppendChild(checkedNode);
            }

            public bool Load(XmlElement xmlGroupSettingElement)
            {
                // Only a non-empty Checked child is read, and other children are ignored.
                foreach (XmlNode node in xmlGroupSettingElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null) continue;

                    string info = element.InnerText;
                    if (string.IsNullOrEmpty(info)) continue;

                    if (element.Name == "Checked")
                    {
                        Checked = StringConvert.ToBoolean(info);
                        continue;
                    }
                }
                // Always returns true, so the caller stores the item regardless of its content.
                return true;
            }

            public void Copy(GroupSettingItem source)
            {
                this.Checked = source.Checked;
            }

            public GroupSettingItem Clone()
            {
                GroupSettingItem destination = new GroupSettingItem();
                destination.Copy(this);
                return destination;
            }
        }

        /// <summary>
        /// パラメータの設定値
        /// </summary>
        public class ParameterSettingItem
        {
            /// <summary>
            /// Group stays null and Guid stays empty when Load finds no matching child elements.
            /// </summary>
            public ForgeTypeId Group;
            public Guid Guid;

            public void Save(XmlDocument doc, XmlElement xmlParameterElement)
            {
                XmlElement groupNode = doc.CreateElement("Group", xmlParameterElement.NamespaceURI);
                // Group is written as text through RevitEnumUtils and read back by FindGroupTypeId
                // in Load, so a round trip depends on these two conversions agreeing.
                groupNode.InnerText = RevitEnumUtils.FindBuiltInParameterGroup(Group);
                xmlParameterElement.AppendChild(groupNode);

                XmlElement guidNode = doc.CreateElement("Guid", xmlParameterElement.NamespaceURI);
                guidNode.InnerText = Guid.ToString();
                xmlParameterElement.AppendChild(guidNode);
            }

            public bool Load(XmlElement xmlParameterElement)
            {
                foreach (XmlNode node in xmlParameterElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null) continue;

                    string info = element.InnerText;
                    if (string.IsNullOrEmpty(info)) continue;

                    if (element.Name == "Group")
                    {
                        Group = RevitEnumUtils.FindGroupTypeId(info);
                        continue;
                    }
                    if (element.Name == "Guid")
                    {
                        // GUID text that cannot be parsed throws FormatException out of this
                        // method, and the outer Load catches it and returns false.
                        Guid = new Guid(info);
                        continue;
                    }
                }
                return true;
            }

            public void Copy(ParameterSettingItem source)
            {
                // The ForgeTypeId reference is shared with source, and the Guid value is copied.
                this.Group = source.Group;
                this.Guid = source.Guid;
            }

            public ParameterSettingItem Clone()
            {
                ParameterSettingItem destination = new ParameterSettingItem();
                destination.Copy(this);
                return destination;
            }
        }
    }
}
