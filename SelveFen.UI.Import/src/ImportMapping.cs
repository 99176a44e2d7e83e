/*
 * Holds three lookup tables that map an imported entry, identified by a bunruiGroupKey plus a
 * name, to Revit category and type settings: purpose items, subset items, and lists of parts items
 * that can vary by mirroring, model name and property values. Every table key is its parts joined
 * with backslashes, so add, lookup and removal must build the same key text, and the XML save code
 * splits those keys back apart by position. OpenXMLFile fills the tables and the DamperNote flag
 * from a file, and SaveXMLFile writes them back in the same element layout. Copy, Clone and
 * AddPartsMappingItems duplicate or merge entries through each item's Clone. Parts lookups try a
 * model-specific key first, then the base key, and choose an item by matching its property values.
 */
#nullable enable

using DotCAD.Math;
using System;
using System.Collections.Generic;
using System.Xml;

namespace SelveFen.UI.Import
{
    public class ImportMapping
    {
        const string DefaultTypeName = "<default>";

        #region Public Fields

        /// <summary>
        /// Key is bunruiGroupKey and purpose name joined by a backslash; one item per key, and a
        /// later add with the same key overwrites the earlier one.
        /// </summary>
        Dictionary<string, ImportMappingPurposeItem> purposeDictionary;
        /// <summary>
        /// Same key form as the purpose table, using the subset name; one item per key.
        /// </summary>
        Dictionary<string, ImportMappingSubSetItem> subsetDictionary;
        /// <summary>
        /// Key is bunruiGroupKey\partsName\True or False, with \modelName appended for
        /// model-specific entries; each list holds items told apart by their PropertyKeys, and list
        /// order decides which item GetPartsMappingItem returns first.
        /// </summary>
        Dictionary<string, List<ImportMappingPartsItem>> partsDictionary;


        /// <summary>
        /// 除外ダンパー青線表記
        /// </summary>
        public bool DamperNote;

        #endregion

        #region Construcor

        public ImportMapping()
        {
            purposeDictionary = new Dictionary<string, ImportMappingPurposeItem>();
            subsetDictionary = new Dictionary<string, ImportMappingSubSetItem>();
            partsDictionary = new Dictionary<string, List<ImportMappingPartsItem>>();

            // Starts true, so a file with no Settings/DamperNote value leaves it true on a fresh
            // instance; it is saved under PartsMappings/Settings.
            DamperNote = true;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Returns null when nothing is stored under the joined key; otherwise it returns the
        /// stored instance itself.
        /// </summary>
        public ImportMappingPurposeItem? GetPurposeMappingItem(string bunruiGroupKey, string purposeName)
        {
            string mappingKey = bunruiGroupKey + "\\" + purposeName;

            ImportMappingPurposeItem? item = null;
            if (!purposeDictionary.TryGetValue(mappingKey, out item))
                return null;
            return item;
        }

        /// <summary>
        /// Replaces any item already stored under the same bunruiGroupKey and purpose name.
        /// </summary>
        public void AddPurposeMappingItem(string bunruiGroupKey, string purposeName, ImportMappingPurposeItem mappingItem)
        {
            string mappingKey = bunruiGroupKey + "\\" + purposeName;
            purposeDictionary[mappingKey] = mappingItem;
        }

        public void RemovePurposeMappingItem(string bunruiGroupKey, string purposeName)
        {
            string mappingKey = bunruiGroupKey + "\\" + purposeName;
            purposeDictionary.Remove(mappingKey);
        }

        public void ClearPurposeMappingItems()
        {
            purposeDictionary.Clear();
        }


        public ImportMappingSubSetItem? GetSubSetMappingItem(string bunruiGroupKey, string subsetName)
        {
            string mappingKey = bunruiGroupKey + "\\" + subsetName;

            ImportMappingSubSetItem? item = null;
            if (!subsetDictionary.TryGetValue(mappingKey, out item))
                return null;
            return item;
        }

        public void AddSubSetMappingItem(string bunruiGroupKey, string subsetName, ImportMappingSubSetItem mappingItem)
        {
            string mappingKey = bunruiGroupKey + "\\" + subsetName;
            subsetDictionary[mappingKey] = mappingItem;
        }

        public void RemoveSubSetMappingItem(string bunruiGroupKey, string subsetName)
        {
            string mappingKey = bunruiGroupKey + "\\" + subsetName;
            subsetDictionary.Remove(mappingKey);
        }

        public void ClearSubSetMappingItems()
        {
            subsetDictionary.Clear();
        }


        /// <summary>
        /// Reads only the base key, without a model name, and returns the first item in its list
        /// whatever its PropertyKeys; null when the key is absent or its list is empty.
        /// </summary>
        public ImportMappingPartsItem? GetPartsMappingItemForSetting(string bunruiGroupKey, string partsName, bool mirrored)
        {
            string mappingKey = bunruiGroupKey + "\\" + partsName + "\\" + mirrored.ToString();

            List<ImportMappingPartsItem>? items = null;
            if (!partsDictionary.TryGetValue(mappingKey, out items))
                return null;
            if (items.Count == 0)
                return null;
            return items[0];
        }

        /// <summary>
        /// Returns the whole list stored for the given model name, or null, with no fallback to the
        /// base key; the list returned is the one stored here, so changing it changes this mapping.
        /// </summary>
        public List<ImportMappingPartsItem>? GetPartsMappingItemsForSetting(string bunruiGroupKey, string partsName, bool mirrored, string modelName)
        {
            string mappingKey = bunruiGroupKey + "\\" + partsName + "\\" + mirrored.ToString();
            var searchKey = mappingKey + "\\" + modelName;

            List<ImportMappingPartsItem>? items = null;
            if (!partsDictionary.TryGetValue(searchKey, out items))
                return null;
            return items;
        }

        public ImportMappingPartsItem? GetPartsMappingItem(string bunruiGroupKey, string partsName, bool mirrored)
        {
            return GetPartsMappingItem(bunruiGroupKey, partsName, mirrored, null);
        }

        /// <summary>
        /// With an empty property dictionary, no item that has PropertyKeys can match, so the
        /// result is an item without PropertyKeys or else the first base-key item.
        /// </summary>
        public ImportMappingPartsItem? GetPartsMappingItem(string bunruiGroupKey, string partsName, bool mirrored, string? modelName)
        {
            return GetPartsMappingItem(bunruiGroupKey, partsName, mirrored, modelName, new Dictionary<string, string>());
        }

        /// <summary>
        /// Walks the chosen list in order: an item whose every PropertyKeys pair appears with the
        /// same value in propertyKeys is returned at once, extra search keys being ignored, and an
        /// item with no PropertyKeys is remembered as the default, the last such item winning.
        /// Example: items [{}, {Size=100}] searched with {Size=100, Type=A} give the second item;
        /// searched with {Size=200} they give the first.
        /// </summary>
        public ImportMappingPartsItem? GetPartsMappingItem(string bunruiGroupKey, string partsName, bool mirrored, string? modelName, Dictionary<string, string> propertyKeys)
        {
            string mappingKey = bunruiGroupKey + "\\" + partsName + "\\" + mirrored.ToString();
            var searchMappingKey = mappingKey;
            if (!String.IsNullOrEmpty(modelName)) searchMappingKey = searchMappingKey + "\\" + modelName;

            List<ImportMappingPartsItem>? items = null;
            // Falls back to the base key only when the model-specific key is absent; null only
            // when both keys are absent.
            if (!partsDictionary.TryGetValue(searchMappingKey, out items))
            {
                if (!partsDictionary.TryGetValue(mappingKey, out items))
                    return null;
            }

            ImportMappingPartsItem? defaultItem = null;

            foreach (var item in items)
            {
                if (item.PropertyKeys.Count == 0)
                {
                    defaultItem = item;
                    continue;
                }

                bool matchProperty = true;
                foreach (var key in item.PropertyKeys.Keys)
                {
                    var searchValue = item.PropertyKeys[key];

                    bool isFindKey = false;
                    foreach (var searchKey in propertyKeys.Keys)
                    {
                        if ((searchKey == key) && (propertyKeys[searchKey] == searchValue))
                        {
                            isFindKey = true;
                            break;
                        }
                    }
                    if (!isFindKey)
                    {
                        matchProperty = false;
                        break;
                    }
                }

                if (matchProperty)
                {
                    return item;
                }
            }

            // When the searched list had no default, the first item of the base-key list is used
            // even if the search ran on a model list, so a miss in a model list can return a
            // base-list item; still null if the base list is absent or empty.
            if (defaultItem == null)
            {
                // 完全一致するアイテムがないので、存在するアイテムのうちの最初の値を取る
                if (partsDictionary.TryGetValue(mappingKey, out items))
                {
                    if (items.Count > 0) defaultItem = items[0];
                }
            }

            return defaultItem;
        }

        public bool AddPartsMappingItem(string bunruiGroupKey, string partsName, bool mirrored, ImportMappingPartsItem mappingItem)
        {
            return AddPartsMappingItem(bunruiGroupKey, partsName, mirrored, null, mappingItem);
        }

        /// <summary>
        /// A null or empty modelName stores the item under the base key. Returns false and leaves
        /// the list unchanged when an item with exactly the same PropertyKeys pairs is already
        /// there.
        /// </summary>
        public bool AddPartsMappingItem(string bunruiGroupKey, string partsName, bool mirrored, string? modelName, ImportMappingPartsItem mappingItem)
        {
            string mappingKey = bunruiGroupKey + "\\" + partsName + "\\" + mirrored.ToString();
            if (!String.IsNullOrEmpty(modelName)) mappingKey = mappingKey + "\\" + modelName;

            return AddPartsMappingItem(mappingKey, mappingItem);
        }

        bool AddPartsMappingItem(string fullPartsKey, ImportMappingPartsItem mappingItem)
        {
            List<ImportMappingPartsItem>? items = null;
            // The list is created before the duplicate check, so the first add for a new key
            // always succeeds.
            if (!partsDictionary.TryGetValue(fullPartsKey, out items))
            {
                items = new List<ImportMappingPartsItem>();
                partsDictionary[fullPartsKey] = items;
            }

            var isExists = ContainsPartsMappingItem(fullPartsKey, mappingItem.PropertyKeys);
            if (!isExists)
            {
                items.Add(mappingItem);
            }

            return !isExists;
        }

        public bool ContainsPartsMappingItem(string bunruiGroupKey, string partsName, bool mirrored, string? modelName, Dictionary<string, string> propertyKeys)
        {
            ImportMappingPartsItem? containsItem = null;
            return ContainsPartsMappingItem(bunruiGroupKey, partsName, mirrored, modelName, propertyKeys, out containsItem);
        }

        /// <summary>
        /// Matching here is exact, with the same number of pairs and every pair equal, unlike the
        /// subset matching of GetPartsMappingItem. Example: a stored {A=1} does not match
        /// {A=1,B=2}. containsItem is the first such item in list order, or null.
        /// </summary>
        public bool ContainsPartsMappingItem(string bunruiGroupKey, string partsName, bool mirrored, string? modelName, Dictionary<string, string> propertyKeys, out ImportMappingPartsItem? containsItem)
        {
            string mappingKey = bunruiGroupKey + "\\" + partsName + "\\" + mirrored.ToString();
            if (!String.IsNullOrEmpty(modelName)) mappingKey = mappingKey + "\\" + modelName;

            return ContainsPartsMappingItem(mappingKey, propertyKeys, out containsItem);
        }

        bool ContainsPartsMappingItem(string fullPartsKey, Dictionary<string, string> propertyKeys)
        {
            ImportMappingPartsItem? containsItem;
            return ContainsPartsMappingItem(fullPartsKey, propertyKeys, out containsItem);
        }

        /// <summary>
        /// Counts must be equal and each search pair must be found with an equal value, so a match
        /// means both dictionaries hold the same pairs; two empty dictionaries match.
        /// </summary>
        bool ContainsPartsMappingItem(string fullPartsKey, Dictionary<string, string> propertyKeys, out ImportMappingPartsItem? containsItem)
        {
            List<ImportMappingPartsItem>? items = null;
            if (partsDictionary.TryGetValue(fullPartsKey, out items))
            {
                foreach (var item in items)
                {
                    if (propertyKeys.Count != item.PropertyKeys.Count)
                        continue;

                    int count = 0;
                    foreach (var key in propertyKeys.Keys)
                    {
                        var value = propertyKeys[key];
                        string? searchValue = null;
                        if (item.PropertyKeys.TryGetValue(key, out searchValue))
                        {
                            if (value == searchValue)
                            {
                                count++;
                            }
                        }
                    }
                    if (count == propertyKeys.Count)
                    {
                        containsItem = item;
                        return true;
                    }
                }
            }

            containsItem = null;
            return false;
        }

        /// <summary>
        /// Drops the whole list for this exact key; lists stored under other model names of the
        /// same part stay.
        /// </summary>
        public void RemovePartsMappingItems(string bunruiGroupKey, string partsName, bool mirrored, string? modelName)
        {
            string mappingKey = bunruiGroupKey + "\\" + partsName + "\\" + mirrored.ToString();
            if (!String.IsNullOrEmpty(modelName)) mappingKey = mappingKey + "\\" + modelName;

            RemovePartsMappingItems(mappingKey);
        }

        void RemovePartsMappingItems(string fullPartsKey)
        {
            partsDictionary.Remove(fullPartsKey);
        }

        /// <summary>
        /// Removes only the first item whose PropertyKeys match exactly, and drops the key once its
        /// list is empty, so removals leave no empty lists behind.
        /// </summary>
        void RemovePartsMappingItem(string fullPartsKey, Dictionary<string, string> propertyKeys)
        {
            List<ImportMappingPartsItem>? items = null;
            if (partsDictionary.TryGetValue(fullPartsKey, out items))
            {
                int removeIndex = -1;
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    if (propertyKeys.Count != item.PropertyKeys.Count)
                        continue;

                    int count = 0;
                    foreach (var key in propertyKeys.Keys)
                    {
                        var value = propertyKeys[key];
                        string? searchValue = null;
                        if (item.PropertyKeys.TryGetValue(key, out searchValue))
                        {
                            if (value == searchValue)
                            {
                                count++;
                            }
                        }
                    }
                    if (count == propertyKeys.Count)
                    {
                        removeIndex = i;
                        break;
                    }
                }

                if (removeIndex != -1)
                {
                    items.RemoveAt(removeIndex);
                    if (items.Count == 0)
                    {
                        RemovePartsMappingItems(fullPartsKey);
                    }
                }
            }
        }

        public void ClearPartsMappingItems()
        {
            partsDictionary.Clear();
        }


        /// <summary>
        /// 派生クラスのコピー処理を再現するための対応したコピーメソッド
        /// </summary>
        /// <param name="importMapping"></param>
        public void AddPartsMappingItems(ImportMapping importMapping)
        {
            // Merges the other mapping's parts entries under the same full keys, replacing any
            // item with exactly the same PropertyKeys by a clone of the incoming one; purpose and
            // subset tables and DamperNote are left as they are.
            foreach (var fullPartsKey in importMapping.partsDictionary.Keys)
            {
                var items = importMapping.partsDictionary[fullPartsKey];
                foreach (var item in items)
                {
                    if (ContainsPartsMappingItem(fullPartsKey, item.PropertyKeys))
                    {
                        // Removing and then adding moves a replaced item to the end of its list,
                        // which can change which item GetPartsMappingItem finds first; if the
                        // removal empties the list, the key is dropped and the add creates it
                        // again.
                        RemovePartsMappingItem(fullPartsKey, item.PropertyKeys);
                    }
                    AddPartsMappingItem(fullPartsKey, item.Clone());
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the parts table is cleared: purpose and subset entries read from the file overwrite
        /// the same keys and other entries stay. The clear runs before loading, so a file that
        /// fails to load or has no root element leaves the parts table empty and returns false. Any
        /// exception thrown while loading becomes that false result.
        /// </summary>
        public bool OpenXMLFile(string fileName)
        {
            partsDictionary.Clear();

            var xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(fileName);
            }
            catch (Exception)
            {
                return false;
            }
            var root = xmlDoc.DocumentElement;
            if (root == null)
                return false;

            foreach (XmlNode xmlNode in root.ChildNodes)
            {
                var xmlElement = xmlNode as XmlElement;
                if (xmlElement == null) continue;

                // Expected layout is root, then PurposeMappings, SubSetMappings or PartsMappings,
                // then Settings or BunruiGroup elements, then named children; children of any
                // other section name are walked but nothing is loaded from them.
                bool isPurpose = (xmlElement.Name == "PurposeMappings");
                bool isSubSet = (xmlElement.Name == "SubSetMappings");
                bool isParts = (xmlElement.Name == "PartsMappings");

                foreach (XmlNode bunruiGroupNode in xmlNode.ChildNodes)
                {
                    var bunruiGroupElement = bunruiGroupNode as XmlElement;
                    if (bunruiGroupElement == null) continue;

                    // Settings is read only inside PartsMappings, and an empty DamperNote value
                    // keeps the current flag.
                    if (bunruiGroupElement.Name == "Settings")
                    {
                        if (isParts)
                        {
                            foreach (XmlNode settingNode in bunruiGroupNode.ChildNodes)
                            {
                                var settingElement = settingNode as XmlElement;
                                if (settingElement == null) continue;

                                var innerText = settingElement.InnerText;
                                if (String.IsNullOrEmpty(innerText))
                                    continue;

                                if (settingElement.Name == "DamperNote") DamperNote = innerText.ToBoolean();

                            }
                        }
                        continue;
                    }
                    else if (bunruiGroupElement.Name == "BunruiGroup")
                    {
                        var bunruiGroupName = bunruiGroupElement.GetAttribute("Name");
                        if (String.IsNullOrEmpty(bunruiGroupName))
                            continue;

                        foreach (XmlNode childNode in bunruiGroupNode.ChildNodes)
                        {
                            var childElement = childNode as XmlElement;
                            if (childElement == null) continue;

                            // Child element names are not checked; any element child with a
                            // non-empty Name attribute is loaded.
                            var name = childElement.GetAttribute("Name");
                            if (String.IsNullOrEmpty(name))
                                continue;

                            if (isPurpose)
                            {
                                // Purpose group names with three or more segments are cut to their
                                // first two, e.g. A\B\C becomes A\B, and the trimmed value is kept
                                // for the later children of the same group.
                                var parts = bunruiGroupName.Split('\\');
                                if (parts.Length >= 3)
                                    bunruiGroupName = parts[0] + "\\" + parts[1];
                                OpenXMLFile_LoadPurposeMappings(bunruiGroupName, name, childNode);
                            }
                            else if (isSubSet)
                            {
                                OpenXMLFile_LoadSubSetMappings(bunruiGroupName, name, childNode);
                            }
                            else if (isParts)
                            {
                                // A missing or empty Mirrored attribute means false.
                                var mirroredStr = childElement.GetAttribute("Mirrored");
                                bool mirrored = false;
                                if (!String.IsNullOrEmpty(mirroredStr))
                                    mirrored = mirroredStr.ToBoolean();
                                OpenXMLFile_LoadPartsMappings(bunruiGroupName, name, mirrored, childNode);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Stores the item only when the element has a FamilyCategory and ReadXML accepts it, which
        /// for this type needs a non-empty TypeName; a rejected entry leaves any earlier item under
        /// that key in place.
        /// </summary>
        void OpenXMLFile_LoadPurposeMappings(string bunruiGroupKey, string purposeName, XmlNode xmlPurposeNode)
        {
            var element = xmlPurposeNode as XmlElement;
            if (element == null)
                return;

            var targetCategoryStr = element.GetAttribute("FamilyCategory");
            if (String.IsNullOrEmpty(targetCategoryStr))
                return;

            var mappingItem = ImportMappingPurposeItem.Create(targetCategoryStr.ToEnum<Autodesk.Revit.DB.BuiltInCategory>());
            if (mappingItem.ReadXML(xmlPurposeNode))
            {
                var mappingKey = bunruiGroupKey + "\\" + purposeName;
                purposeDictionary[mappingKey] = mappingItem;
            }
        }

        void OpenXMLFile_LoadSubSetMappings(string bunruiGroupKey, string subsetName, XmlNode xmlSubSetNode)
        {
            var element = xmlSubSetNode as XmlElement;
            if (element == null)
                return;

            var targetCategoryStr = element.GetAttribute("FamilyCategory");
            if (String.IsNullOrEmpty(targetCategoryStr))
                return;
            var targetCategory = targetCategoryStr.ToEnum<Autodesk.Revit.DB.BuiltInCategory>();

            // 互換性対応：施工性向上フレキダクトのカテゴリ名の変更
            if (bunruiGroupKey == "ダクト材料\\フレキシブルダクト")
            {
                // Only OST_DuctCurves in that group is remapped; every other category passes
                // through unchanged.
                if (targetCategory == Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves)
                {
                    targetCategory = Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves;
                }
            }

            // Stored only when ReadXML returns true, replacing any earlier item under the same
            // key.
            var mappingItem = ImportMappingSubSetItem.Create(targetCategory);
            if (mappingItem.ReadXML(xmlSubSetNode))
            {
                var mappingKey = bunruiGroupKey + "\\" + subsetName;
                subsetDictionary[mappingKey] = mappingItem;
            }
        }

        /// <summary>
        /// Each child Model element becomes one parts item; models without a Name or FamilyCategory
        /// are skipped.
        /// </summary>
        void OpenXMLFile_LoadPartsMappings(string bunruiGroupKey, string partsName, bool mirrored, XmlNode xmlPartsNode)
        {
            var element = xmlPartsNode as XmlElement;
            if (element == null)
                return;

            foreach (XmlNode modelNode in xmlPartsNode.ChildNodes)
            {
                var modelElement = modelNode as XmlElement;
                if (modelElement == null) continue;

                var modelName = modelElement.GetAttribute("Name");
                if (String.IsNullOrEmpty(modelName))
                    continue;

                var targetCategoryStr = modelElement.GetAttribute("FamilyCategory");
                if (String.IsNullOrEmpty(targetCategoryStr))
                    continue;

                var targetCategory = targetCategoryStr.ToEnum<Autodesk.Revit.DB.BuiltInCategory>();

                var mappingItem = ImportMappingPartsItem.Create(targetCategory);
                // The item is added whatever ReadXML returns, and Mirrored always comes from the
                // enclosing Parts element.
                mappingItem.ReadXML(modelNode);
                mappingItem.Mirrored = mirrored;

                var mappingKey = bunruiGroupKey + "\\" + partsName + "\\" + mirrored.ToString();
                // The model name {default} maps to the base key with no model segment, which is
                // what the parts save writes for base keys.
                if (modelName != "{default}")
                {
                    mappingKey = mappingKey + "\\" + modelName;
                }

                List<ImportMappingPartsItem>? items = null;
                if (!partsDictionary.TryGetValue(mappingKey, out items))
                {
                    items = new List<ImportMappingPartsItem>();
                    partsDictionary[mappingKey] = items;
                }
                // Items are appended without the duplicate check of AddPartsMappingItem, so
                // repeated Model elements keep all their items, in file order.
                items.Add(mappingItem);
            }
        }

        /// <summary>
        /// Builds a new document with a fixed declaration and namespaced root, then writes the
        /// purpose, subset and parts sections in that order, each written even when its table is
        /// empty. Exceptions from Save are not caught here, so a true result means the write
        /// finished.
        /// </summary>
        public bool SaveXMLFile(string fileName)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n</root>");

            var root = xmlDoc.DocumentElement;
            if (root == null)
                return false;
            var doc = root.OwnerDocument;


            SaveXMLFile_SavePurposeMappings(doc, root);
            SaveXMLFile_SaveSubSetMappings(doc, root);
            SaveXMLFile_SavePartsMappings(doc, root);

            xmlDoc.Save(fileName);

            return true;
        }

        void SaveXMLFile_SavePurposeMappings(XmlDocument doc, XmlElement root)
        {
            // Creating elements in the root's namespace keeps them from being written with an
            // empty default namespace.
            XmlElement? parentElement = doc.CreateElement("PurposeMappings", root.NamespaceURI);
            if (parentElement == null)
                return;

            var mappingDict = new Dictionary<string, XmlElement>();

            foreach (var key in purposeDictionary.Keys)
            {
                // Splits the key at its last backslash: A\B\Name gives group A\B and name Name,
                // which the loader joins back into the same key.
                var bunruiGroupKey = key.Substring(0, key.LastIndexOf('\\'));

                XmlElement? bunruiGroupElement = null;
                // One BunruiGroup element per distinct group, reused for later keys of that group.
                if (!mappingDict.TryGetValue(bunruiGroupKey, out bunruiGroupElement))
                {
                    bunruiGroupElement = doc.CreateElement("BunruiGroup", parentElement.NamespaceURI);
                    if (bunruiGroupElement == null)
                        continue;

                    bunruiGroupElement.SetAttribute("Name", bunruiGroupKey);
                    parentElement.AppendChild(bunruiGroupElement);

                    mappingDict[bunruiGroupKey] = bunruiGroupElement;
                }

                var partsName = key.Substring(key.LastIndexOf('\\') + 1);

                XmlElement? element = doc.CreateElement("Parts", bunruiGroupElement.NamespaceURI);
                if (element == null)
                    continue;

                var mappingItem = purposeDictionary[key];
                element.SetAttribute("Name", partsName);
                mappingItem.WriteXML(doc, element);

                bunruiGroupElement.AppendChild(element);
            }

            root.AppendChild(parentElement);
        }

        void SaveXMLFile_SaveSubSetMappings(XmlDocument doc, XmlElement root)
        {
            XmlElement? parentElement = doc.CreateElement("SubSetMappings", root.NamespaceURI);
            if (parentElement == null)
                return;

            var mappingDict = new Dictionary<string, XmlElement>();

            foreach (var key in subsetDictionary.Keys)
            {
                // Same layout as the purpose section, with the group and the subset name split at
                // the last backslash.
                var bunruiGroupKey = key.Substring(0, key.LastIndexOf('\\'));

                XmlElement? bunruiGroupElement = null;
                if (!mappingDict.TryGetValue(bunruiGroupKey, out bunruiGroupElement))
                {
                    bunruiGroupElement = doc.CreateElement("BunruiGroup", parentElement.NamespaceURI);
                    if (bunruiGroupElement == null)
                        continue;

                    bunruiGroupElement.SetAttribute("Name", bunruiGroupKey);
                    parentElement.AppendChild(bunruiGroupElement);

                    mappingDict[bunruiGroupKey] = bunruiGroupElement;
                }

                var partsName = key.Substring(key.LastIndexOf('\\') + 1);

                XmlElement? element = doc.CreateElement("Parts", bunruiGroupElement.NamespaceURI);
                if (element == null)
                    continue;

                var mappingItem = subsetDictionary[key];
                element.SetAttribute("Name", partsName);
                mappingItem.WriteXML(doc, element);

                bunruiGroupElement.AppendChild(element);
            }

            root.AppendChild(parentElement);
        }

        void SaveXMLFile_SavePartsMappings(XmlDocument doc, XmlElement root)
        {
            XmlElement? parentElement = doc.CreateElement("PartsMappings", root.NamespaceURI);
            if (parentElement == null)
                return;

            // 除外ダンパー青線設定
            {
                // Settings is written first, so DamperNote is saved even when the parts table is
                // empty.
                XmlElement? bunruiGroupElement = doc.CreateElement("Settings", parentElement.NamespaceURI);
                if (bunruiGroupElement != null)
                {
                    XmlElement? elementDamperSetting = doc.CreateElement("DamperNote", bunruiGroupElement.NamespaceURI);
                    if (elementDamperSetting != null)
                    {
                        elementDamperSetting.InnerText = DamperNote.ToString();

                        bunruiGroupElement.AppendChild(elementDamperSetting);
                    }

                    parentElement.AppendChild(bunruiGroupElement);

                }
            }

            // マッピング保存

            var bunruiGroupElementDict = new Dictionary<string, XmlElement>();
            var partsKeyDict = new Dictionary<string, XmlElement>();

            foreach (var key in partsDictionary.Keys)
            {
                // Keys are taken as G1\G2\P1\P2\P3\Mirrored, optionally followed by \Model: a
                // two-segment group and a three-segment parts name. Keys with fewer than six
                // segments are not written, and segments after the seventh are dropped. Example:
                // A\B\X\Y\Z\True\M gives group A\B, Parts Name X\Y\Z, Mirrored True and Model M.
                var parts = key.Split('\\');

                if (parts.Length < 6)
                    continue;

                var bunruiGroupKey = parts[0] + "\\" + parts[1];

                XmlElement? bunruiGroupElement = null;
                if (!bunruiGroupElementDict.TryGetValue(bunruiGroupKey, out bunruiGroupElement))
                {
                    bunruiGroupElement = doc.CreateElement("BunruiGroup", parentElement.NamespaceURI);
                    if (bunruiGroupElement == null)
                        continue;

                    bunruiGroupElement.SetAttribute("Name", bunruiGroupKey);
                    parentElement.AppendChild(bunruiGroupElement);

                    bunruiGroupElementDict[bunruiGroupKey] = bunruiGroupElement;
                }

                var partsName = parts[2] + "\\" + parts[3] + "\\" + parts[4];
                var mirroredStr = parts[5];

                // The base key and the model-specific keys of one part share a single Parts
                // element, each list adding its own Model children to it.
                var partsKey = bunruiGroupKey + "\\" + partsName + "\\" + mirroredStr;

                XmlElement? partsElement = null;
                if (!partsKeyDict.TryGetValue(partsKey, out partsElement))
                {
                    partsElement = doc.CreateElement("Parts", bunruiGroupElement.NamespaceURI);
                    if (partsElement == null)
                        continue;

                    partsElement.SetAttribute("Name", partsName);

                    partsElement.SetAttribute("Mirrored", mirroredStr);
                    bunruiGroupElement.AppendChild(partsElement);

                    partsKeyDict[partsKey] = partsElement;
                }

                var mappingItems = partsDictionary[key];
                foreach (var mappingItem in mappingItems)
                {
                    // Every item of a list gets a Model element with the same name, and a key with
                    // no model segment is written as {default}, which the loader maps back to the
                    // base key.
                    string modelName = parts.Length >= 7 ? parts[6] : "{default}";

                    XmlElement? element = doc.CreateElement("Model", partsElement.NamespaceURI);
                    if (element == null)
                        continue;

                    element.SetAttribute("Name", modelName);
                    mappingItem.WriteXML(doc, element);

                    partsElement.AppendChild(element);
                }
            }

            root.AppendChild(parentElement);
        }
        #endregion

        #region Public Mathods
        /// <summary>
        /// Builds the path from the current user's local application data folder plus a fixed
        /// subfolder and file name; the file is neither checked nor created here.
        /// </summary>
        public string GetImportMappingFileName()
        {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                + @"\NYK Systems\SelveFen\ImportMapping.xml";
        }

        /// <summary>
        /// Replaces all state from the source: DamperNote is copied, each purpose and subset item
        /// is replaced by its Clone, and each parts list is rebuilt as a new list.
        /// </summary>
        public void Copy(ImportMapping source)
        {
            DamperNote = source.DamperNote;

            purposeDictionary.Clear();
            foreach (var key in source.purposeDictionary.Keys)
                purposeDictionary[key] = source.purposeDictionary[key].Clone();

            subsetDictionary.Clear();
            foreach (var key in source.subsetDictionary.Keys)
                subsetDictionary[key] = source.subsetDictionary[key].Clone();

            partsDictionary.Clear();
            foreach (var key in source.partsDictionary.Keys)
            {
                partsDictionary[key] = new List<ImportMappingPartsItem>();
                // Clones each part item, as purpose and subset items are cloned.
                foreach (var item in source.partsDictionary[key])
                    partsDictionary[key].Add(item.Clone());
            }
        }

        /// <summary>
        /// Starts from a default instance and copies every table and DamperNote from this one.
        /// </summary>
        public ImportMapping Clone()
        {
            var mapping = new ImportMapping();
            mapping.Copy(this);

            return mapping;
        }
        #endregion
    }
}
