using System.Xml;
using Autodesk.Revit.DB;
using System.IO;
using System;
using System.Collections.Generic;
using DotCAD.Math;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// Rules are keyed by Revit category, then by Revit parameter name, then searched in order by
    /// design-model key and value; each level is owned by the one above and deep-copied by Copy and
    /// Clone.
    /// </summary>
    public class ImportViewScheduleParameterSetting
    {
        /// <summary>
        /// One rule: when the design-model property key has the given value, the Revit parameter
        /// receives RevitParameterValue.
        /// </summary>
        public class ParameterSettingMappingItem
        {
            public string SyrarioPropertyKey;
            public string SyrarioPropertyValue;
            public string RevitParameterValue;
            /// <summary>
            /// Writes three child elements in the parent's namespace so Load can match them by
            /// name; a null field becomes an empty element.
            /// </summary>
            public void Save(XmlDocument doc, XmlElement xmlParentElement)
            {
                XmlElement el = doc.CreateElement("SyrarioPropertyKey", xmlParentElement.NamespaceURI);
                el.InnerText = SyrarioPropertyKey;
                xmlParentElement.AppendChild(el);
                XmlElement el2 = doc.CreateElement("SyrarioPropertyValue", xmlParentElement.NamespaceURI);
                el2.InnerText = SyrarioPropertyValue;
                xmlParentElement.AppendChild(el2);
                XmlElement el3 = doc.CreateElement("RevitParameterValue", xmlParentElement.NamespaceURI);
                el3.InnerText = RevitParameterValue;
                xmlParentElement.AppendChild(el3);
            }
            public void Load(XmlElement xmlParentElement)
            {
                foreach (XmlNode cNode in xmlParentElement.ChildNodes)
                {
                    XmlElement ce = cNode as XmlElement;
                    if (ce == null) continue;
                    string s = ce.InnerText;
                    // Empty or missing elements are skipped, so a field saved as empty text loads
                    // back as null rather than an empty string.
                    if (string.IsNullOrEmpty(s)) continue;
                    if (ce.Name == "SyrarioPropertyKey")
                    {
                        SyrarioPropertyKey = s;
                    }
                    else if (ce.Name == "SyrarioPropertyValue")
                    {
                        SyrarioPropertyValue = s;
                    }
                    else if (ce.Name == "RevitParameterValue")
                    {
                        RevitParameterValue = s;
                    }
                }
            }
            public void Copy(ParameterSettingMappingItem source)
            {
                this.SyrarioPropertyKey = source.SyrarioPropertyKey;
                this.SyrarioPropertyValue = source.SyrarioPropertyValue;
                this.RevitParameterValue = source.RevitParameterValue;
            }
            public ParameterSettingMappingItem Clone()
            {
                ParameterSettingMappingItem v = new ParameterSettingMappingItem();
                v.Copy(this);
                return v;
            }
        }
        /// <summary>
        /// All rules for one Revit parameter; the list keeps insertion order and may hold
        /// duplicates of the same key and value.
        /// </summary>
        public class ParameterSettingItem
        {
            public string RevitParameterName;
            List<ParameterSettingMappingItem> mappingItems;

            public List<ParameterSettingMappingItem> MappingItems { get { return mappingItems; } }
            public ParameterSettingItem(string revitParameterName)
            {
                this.RevitParameterName = revitParameterName;
                this.mappingItems = new List<ParameterSettingMappingItem>();
            }
            /// <summary>
            /// Appends without checking for an existing key and value pair, so a repeated rule is
            /// kept but never reached by lookup.
            /// </summary>
            public void AddMapping(string syrarioPropertyKey, string syrarioPropertyValue, string revitPropertyValue)
            {
                ParameterSettingMappingItem item = new ParameterSettingMappingItem();
                item.SyrarioPropertyKey = syrarioPropertyKey; 
                item.SyrarioPropertyValue = syrarioPropertyValue; 
                item.RevitParameterValue = revitPropertyValue;
                mappingItems.Add(item);
            }
            /// <summary>
            /// Returns the first rule whose key and value both match by ordinal string equality; on
            /// no match the out value is an empty string and the result is false.
            /// </summary>
            public bool GetMappingValue(string syrarioPropertyKey, string syrarioPropertyValue, out string revitPropertyValue)
            {
                foreach (ParameterSettingMappingItem item in mappingItems)
                {
                    if (item.SyrarioPropertyKey != syrarioPropertyKey) continue;
                    if (item.SyrarioPropertyValue != syrarioPropertyValue) continue;
                    revitPropertyValue = item.RevitParameterValue;
                    return true;
                }
                revitPropertyValue = "";
                return false;
            }
            public void Save(XmlDocument doc, XmlElement xmlParentElement)
            {
                XmlElement el = doc.CreateElement("RevitParameterName", xmlParentElement.NamespaceURI);
                el.InnerText = RevitParameterName;
                xmlParentElement.AppendChild(el);
                XmlElement el2 = doc.CreateElement("MappingItems", xmlParentElement.NamespaceURI);
                foreach (ParameterSettingMappingItem item in mappingItems)
                {
                    XmlElement elITem = doc.CreateElement("MappingItem", el2.NamespaceURI);
                    item.Save(doc, elITem);
                    el2.AppendChild(elITem);
                }
                xmlParentElement.AppendChild(el2);
            }
            /// <summary>
            /// Appends loaded rules to any already present, so it is meant for a freshly
            /// constructed item.
            /// </summary>
            public void Load(XmlElement xmlParentElement)
            {
                foreach (XmlNode cNode in xmlParentElement.ChildNodes)
                {
                    XmlElement ce = cNode as XmlElement;
                    if (ce == null) continue;
                    if (ce.Name == "RevitParameterName")
                    {
                        string s = ce.InnerText;
                        this.RevitParameterName = s;
                    }
                    else if (ce.Name == "MappingItems")
                    {
                        foreach (XmlNode mNode in ce.ChildNodes)
                        {
                            XmlElement me = mNode as XmlElement;
                            if (me == null) continue;
                            if (me.Name != "MappingItem") continue;
                            ParameterSettingMappingItem item = new ParameterSettingMappingItem();
                            item.Load(me);
                            mappingItems.Add(item);
                        }
                    }
                }
            }
            /// <summary>
            /// Replaces this item's rules with clones of the source's, so later edits to either
            /// side do not reach the other.
            /// </summary>
            public void Copy(ParameterSettingItem source)
            {
                this.RevitParameterName = source.RevitParameterName;
                this.mappingItems.Clear();
                foreach (ParameterSettingMappingItem item in source.mappingItems)
                {
                    this.mappingItems.Add(item.Clone());
                }
            }
            public ParameterSettingItem Clone()
            {
                ParameterSettingItem v = new ParameterSettingItem(this.RevitParameterName);
                v.Copy(this);
                return v;
            }
        }
        /// <summary>
        /// Parameter rules for one Revit category, keyed by exact parameter name; a name can appear
        /// only once.
        /// </summary>
        public class PropertiesCategoryGroup
        {
            public BuiltInCategory RevitPropertyCategory;
            Dictionary<string, ParameterSettingItem> settingItems;
            public PropertiesCategoryGroup(BuiltInCategory revitPropertyCategory)
            {
                this.RevitPropertyCategory = revitPropertyCategory;
                settingItems = new Dictionary<string, ParameterSettingItem>();
            }
            public ParameterSettingItem GetSettingItem(string revitParameterName)
            {
                ParameterSettingItem settingItem = null;
                if (settingItems.TryGetValue(revitParameterName, out settingItem)) return settingItem;
                return null;
            }
            /// <summary>
            /// Replaces any item already stored under the same parameter name.
            /// </summary>
            public void Add(ParameterSettingItem settingItem)
            {
                settingItems[settingItem.RevitParameterName] = settingItem;
            }
            public void Delete(string revitParameterName)
            {
                settingItems.Remove(revitParameterName);
            }
            public void Save(XmlDocument doc, XmlElement xmlParentElement)
            {
                foreach (ParameterSettingItem item in settingItems.Values)
                {
                    XmlElement eleItem = doc.CreateElement("SettingItem", xmlParentElement.NamespaceURI);
                    item.Save(doc, eleItem);
                    xmlParentElement.AppendChild(eleItem);
                }
            }
            /// <summary>
            /// Each item is stored under the name read from its own XML; if two items share a name,
            /// the later one wins.
            /// </summary>
            public void Load(XmlElement xmlParentElement)
            {
                foreach (XmlNode cNode in xmlParentElement.ChildNodes)
                {
                    XmlElement ce = cNode as XmlElement;
                    if (ce == null) continue;
                    if (ce.Name != "SettingItem") continue;
                    // The name is filled in by Load; an item with no RevitParameterName element is
                    // stored under the empty string.
                    ParameterSettingItem item = new ParameterSettingItem("");
                    item.Load(ce);
                    settingItems[item.RevitParameterName] = item;
                }
            }
            public void Copy(PropertiesCategoryGroup source)
            {
                this.RevitPropertyCategory = source.RevitPropertyCategory;
                this.settingItems.Clear();
                foreach (ParameterSettingItem item in source.settingItems.Values)
                {
                    this.settingItems[item.RevitParameterName] = item.Clone();
                }
            }
            public PropertiesCategoryGroup Clone()
            {
                PropertiesCategoryGroup v = new PropertiesCategoryGroup(this.RevitPropertyCategory);
                v.Copy(this);
                return v;
            }
        }
        Dictionary<BuiltInCategory, PropertiesCategoryGroup> propertiesCategoryGroups;
        public ImportViewScheduleParameterSetting()
        {
            this.propertiesCategoryGroups = new Dictionary<BuiltInCategory, PropertiesCategoryGroup>();
        }
        /// <summary>
        /// Creates the category group and parameter item on first use, then appends the rule;
        /// calling it twice with the same values stores two rules.
        /// </summary>
        public void Add(BuiltInCategory builtInCategory, string revitParameterName, string syrarioPropertyKey, string syrarioPropertyValue, string revitPropertyValue)
        {
            PropertiesCategoryGroup categoryGroup = GetCategoryGroup(builtInCategory);
            if (categoryGroup == null)
            {
                categoryGroup = new PropertiesCategoryGroup(builtInCategory);
                propertiesCategoryGroups[builtInCategory] = categoryGroup;
            }
            ParameterSettingItem settingItem = categoryGroup.GetSettingItem(revitParameterName);
            if (settingItem == null)
            {
                settingItem = new ParameterSettingItem(revitParameterName);
                categoryGroup.Add(settingItem);
            }
            settingItem.AddMapping(syrarioPropertyKey, syrarioPropertyValue, revitPropertyValue);
        }
        /// <summary>
        /// Removes every rule for that parameter in the category; an unknown category or name does
        /// nothing.
        /// </summary>
        public void Delete(BuiltInCategory builtInCategory, string revitParameterName)
        {
            PropertiesCategoryGroup categoryGroup = GetCategoryGroup(builtInCategory);
            if (categoryGroup == null) return;
            categoryGroup.Delete(revitParameterName);
        }
        public PropertiesCategoryGroup GetCategoryGroup(BuiltInCategory builtInCategory)
        {
            PropertiesCategoryGroup categoryGroup = null;
            if (this.propertiesCategoryGroups.TryGetValue(builtInCategory, out categoryGroup)) return categoryGroup;
            return null;
        }
        public ParameterSettingItem GetSettingItem(BuiltInCategory builtInCategory, string revitParameterName)
        {
            var categoryGroup = GetCategoryGroup(builtInCategory);
            if (categoryGroup == null) return null;
            var settingItem = categoryGroup.GetSettingItem(revitParameterName);
            if (settingItem == null) return null;
            return settingItem;
        }
        /// <summary>
        /// False with an empty out value when the category or parameter has no rules, the same
        /// result as when no rule matches.
        /// </summary>
        public bool GetMappingValue(BuiltInCategory builtInCategory, string revitParameterName, string syrarioPropertyKey, string syrarioPropertyValue, out string revitPropertyValue)
        {
            var item = GetSettingItem(builtInCategory, revitParameterName);
            if (item == null)
            {
                revitPropertyValue = "";
                return false;
            }
            return item.GetMappingValue(syrarioPropertyKey, syrarioPropertyValue, out revitPropertyValue);
        }
        public static string GetFileName()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\SelveFen\\ImportViewScheduleParameterSetting.xml";
        }
        /// <summary>
        /// Writes to the fixed per-user file under local application data.
        /// </summary>
        public bool Save()
        {
            ImportSettings.CreateSettingPath();
            return Save(GetFileName());
        }
        public bool Save(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // All elements are created in this root's namespace, and Load matches elements by
            // name.
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n" +
                "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n" +
                "</root>");

            XmlElement root = doc.DocumentElement;
            if (root == null) return false;
            XmlElement eleCategories = doc.CreateElement("Categories", root.NamespaceURI);

            foreach (BuiltInCategory key in this.propertiesCategoryGroups.Keys)
            {
                XmlElement eleCategory = doc.CreateElement("Category", eleCategories.NamespaceURI);
                // The category is stored by its enum name, not its number, and Load parses that
                // name back.
                eleCategory.SetAttribute("Key", key.ToString());
                PropertiesCategoryGroup group = propertiesCategoryGroups[key];
                group.Save(doc, eleCategory);
                eleCategories.AppendChild(eleCategory);
            }

            root.AppendChild(eleCategories);

            // Any IO or XML failure is reported only as false.
            try
            {
                string dirName = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
                doc.Save(fileName);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// False only when the file is missing; the result of reading the file is ignored.
        /// </summary>
        public bool Load()
        {
            if (!File.Exists(GetFileName())) return false;
            Load(GetFileName());
            return true;
        }
        /// <summary>
        /// Merges into the current groups without clearing them; a category present in the file
        /// replaces the one in memory. A parse failure partway leaves the categories read so far in
        /// place and returns false.
        /// </summary>
        public bool Load(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(fileName);
                XmlElement root = doc.DocumentElement;
                if (root == null) return false;

                foreach (XmlNode node in root.ChildNodes)
                {
                    XmlElement e = node as XmlElement;
                    if (e == null) continue;
                    if (e.Name == "Categories")
                    {
                        foreach (XmlNode cNode in e.ChildNodes)
                        {
                            XmlElement ce = cNode as XmlElement;
                            if (ce == null) continue;
                            if (ce.Name != "Category") continue;
                            // An unparseable Key attribute throws, and the catch makes the whole
                            // load return false.
                            BuiltInCategory key = StringConvert.ToEnum<BuiltInCategory>(ce.GetAttribute("Key"));
                            PropertiesCategoryGroup group = new PropertiesCategoryGroup(key);
                            group.Load(ce);
                            this.propertiesCategoryGroups[key] = group;
                        }
                    }
                }
            } catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Clears this instance first, then takes deep copies of every group in the source.
        /// </summary>
        public void Copy(ImportViewScheduleParameterSetting source)
        {
            this.propertiesCategoryGroups.Clear();
            foreach (PropertiesCategoryGroup group in source.propertiesCategoryGroups.Values)
            {
                this.propertiesCategoryGroups[group.RevitPropertyCategory] = group.Clone();
            }
        }
        public ImportViewScheduleParameterSetting Clone()
        {
            ImportViewScheduleParameterSetting item = new ImportViewScheduleParameterSetting();
            item.Copy(this);
            return item;
        }
    }
}
