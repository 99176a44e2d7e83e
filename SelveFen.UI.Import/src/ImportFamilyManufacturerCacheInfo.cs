/*
 * Stores and restores the settings under which imported family data was cached: a composer string,
 * a manufacturer string, a Revit built-in category and an ordered list of parameter descriptions.
 * Save writes these to an XML file, creating its folder if needed. Load reads such a file back
 * into the instance. IsAdoptCache then compares a requested parameter list with the loaded one,
 * entry by entry and in order, to decide whether the cache can be reused. ManufacturerInt packs a
 * dotted four-part number taken from the manufacturer text into one unsigned integer.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SelveFen.UI.Import
{
    public class ImportFamilyManufacturerCacheInfo
    {
        /// <summary>
        /// Both constructors leave this non-null. Load appends to it, Save writes it out in order,
        /// and IsAdoptCache compares against it by position.
        /// </summary>
        private List<ImportFamilyManufacturerCacheParameterInfo> parameterInfos = null;
        public string Composer;
        public string Manufacturer;
        /// <summary>
        /// Saved as the enum member name and parsed back by name in Load.
        /// </summary>
        public BuiltInCategory FamilyCategory;

        public ImportFamilyManufacturerCacheInfo()
        {
            this.parameterInfos = new List<ImportFamilyManufacturerCacheParameterInfo>();
        }

        /// <summary>
        /// The parameterInfos argument must be non-null. The instance keeps its own new list
        /// holding each entry's Clone() result, so later changes to the caller's list object do not
        /// affect it.
        /// </summary>
        public ImportFamilyManufacturerCacheInfo(
            string composer,
            string manufacturer, 
            BuiltInCategory familyCategory,
            List<ImportFamilyManufacturerCacheParameterInfo> parameterInfos)
        {
            this.parameterInfos = new List<ImportFamilyManufacturerCacheParameterInfo>();
            this.Composer = composer;
            this.Manufacturer = manufacturer;
            this.FamilyCategory = familyCategory;
            foreach (ImportFamilyManufacturerCacheParameterInfo parameterInfo in parameterInfos)
            {
                this.parameterInfos.Add(parameterInfo.Clone());
            }
        }

        public uint ManufacturerInt
        {
            get
            {
                string str = this.Manufacturer;
                // Manufacturer must be non-null here. Everything up to and including the first
                // space is dropped, and a string with no space is parsed whole.
                int iSpace = this.Manufacturer.IndexOf(' ');
                if (0 <= iSpace)
                {
                    str = this.Manufacturer.Substring(iSpace + 1);
                }
                string[] strs = str.Split('.');
                // With fewer than four dot-separated parts the result is 0. Parts beyond the
                // fourth are ignored.
                if (strs.Length < 4)
                    return 0x00;
                uint majorPart = DotCAD.Math.StringConvert.ToUInt32(strs[0]) << 24;
                // The shift and mask keep only the low 8 bits of each part, so a part above 255
                // cannot spill into the neighbouring byte. The major part loses its high bits
                // through the 24-bit shift.
                uint minorPart = (DotCAD.Math.StringConvert.ToUInt32(strs[1]) << 16) & 0xFFFFFF;
                uint buildPart = (DotCAD.Math.StringConvert.ToUInt32(strs[2]) << 8) & 0xFFFF;
                uint privatePart = DotCAD.Math.StringConvert.ToUInt32(strs[3]) & 0xFF;
                return majorPart | minorPart | buildPart | privatePart;
            }
        }

        public List<ImportFamilyManufacturerCacheParameterInfo> ParameterInfos
        {
            get
            {
                return this.parameterInfos;
            }
        }

        /// <summary>
        /// 条件からキャッシュを利用できるか判定します。
        /// </summary>
        public bool IsAdoptCache(List<ImportFamilyManufacturerCacheParameterInfo> parameterInfos)
        {
            // The comparison is order-sensitive: the same entries in a different order do not
            // match. A null argument is not accepted.
            if (this.parameterInfos.Count != parameterInfos.Count)
                return false;
            for (int i = 0; i < this.parameterInfos.Count; i++)
            {
                if (false == this.parameterInfos[i].Equals(parameterInfos[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only after the file is written. Any exception while writing, including one
        /// from creating the directory, is turned into false.
        /// </summary>
        public bool Save(string fileName)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // The root carries a default namespace. Each child is created with root.NamespaceURI,
            // so the names stay unprefixed and Load can match them by plain element name.
            doc.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>
<root xmlns=""urn:schemas-taldevia-systems-com:default.root"" >
</root>");
            System.Xml.XmlElement root = doc.DocumentElement;
            if (null == root)
                return false;
            {
                System.Xml.XmlElement elem = doc.CreateElement("Composer", root.NamespaceURI);
                elem.InnerText = Composer;
                root.AppendChild(elem);
            }
            {
                System.Xml.XmlElement elem = doc.CreateElement("Manufacturer", root.NamespaceURI);
                elem.InnerText = Manufacturer;
                root.AppendChild(elem);
            }
            {
                System.Xml.XmlElement elem = doc.CreateElement("FamilyCategory", root.NamespaceURI);
                // Written as the enum name, so Load's ToEnum can parse it back.
                elem.InnerText = this.FamilyCategory.ToString();
                root.AppendChild(elem);
            }

            {
                System.Xml.XmlElement elem = doc.CreateElement("ParameterInfos", root.NamespaceURI);
                foreach (ImportFamilyManufacturerCacheParameterInfo parameterInfo in this.parameterInfos)
                {
                    System.Xml.XmlElement infoElem = doc.CreateElement("Info", elem.NamespaceURI);
                    {
                        System.Xml.XmlElement item = doc.CreateElement("Key", infoElem.NamespaceURI);
                        item.InnerText = parameterInfo.ParameterKey;
                        infoElem.AppendChild(item);
                    }
                    {
                        System.Xml.XmlElement item = doc.CreateElement("Name", infoElem.NamespaceURI);
                        item.InnerText = parameterInfo.Name;
                        infoElem.AppendChild(item);
                    }
                    {
                        System.Xml.XmlElement item = doc.CreateElement("Type", infoElem.NamespaceURI);
                        // Only the TypeId string is stored. Load rebuilds a ForgeTypeId from it.
                        item.InnerText = parameterInfo.Type.TypeId;
                        infoElem.AppendChild(item);
                    }
                    {
                        System.Xml.XmlElement item = doc.CreateElement("Group", infoElem.NamespaceURI);
                        item.InnerText = parameterInfo.Group.TypeId;
                        infoElem.AppendChild(item);
                    }
                    {
                        System.Xml.XmlElement item = doc.CreateElement("Guid", infoElem.NamespaceURI);
                        item.InnerText = parameterInfo.Guid.ToString();
                        infoElem.AppendChild(item);
                    }
                    elem.AppendChild(infoElem);
                }
                root.AppendChild(elem);
            }
            try
            {
                // The target folder is created on demand before doc.Save, so saving into a new
                // cache folder does not fail for a missing directory.
                string directoryName = Path.GetDirectoryName(fileName);
                if (false == System.IO.Directory.Exists(directoryName))
                    System.IO.Directory.CreateDirectory(directoryName);
                doc.Save(fileName);
            }
            catch (System.Exception)
            {
                // Exceptions are swallowed, and the caller only sees false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills this instance from a file written by Save. Elements with unknown names are
        /// skipped, and the result is false when the file is missing, unparsable or holds a bad
        /// value.
        /// </summary>
        public bool Load(string fileName)
        {
            // A missing file returns false without changing any field.
            if (false == File.Exists(fileName))
                return false;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            try
            {
                doc.Load(fileName);
                System.Xml.XmlElement root = doc.DocumentElement;
                if (null == root)
                    return false;
                foreach (System.Xml.XmlNode node in root.ChildNodes)
                {
                    System.Xml.XmlElement elem = node as System.Xml.XmlElement;
                    if (null == elem)
                        continue;
                    else if (elem.Name == "Composer")
                    {
                        string s = elem.InnerText;
                        // Empty text leaves the current value in place rather than clearing it.
                        // The same rule applies to Manufacturer and FamilyCategory.
                        if (false == string.IsNullOrEmpty(s))
                            Composer = s;
                    }
                    else if (elem.Name == "Manufacturer")
                    {
                        string s = elem.InnerText;
                        if (false == string.IsNullOrEmpty(s))
                            Manufacturer = s;
                    }
                    else if (elem.Name == "FamilyCategory")
                    {
                        string s = elem.InnerText;
                        if (false == string.IsNullOrEmpty(s))
                            FamilyCategory = DotCAD.Math.StringConvert.ToEnum<BuiltInCategory>(s);
                    }
                    else if (elem.Name == "ParameterInfos")
                    {
                        foreach (System.Xml.XmlNode subNode in elem.ChildNodes)
                        {
                            System.Xml.XmlElement subElem = subNode as System.Xml.XmlElement;
                            if (null == subElem)
                                continue;
                            else if (subElem.Name != "Info")
                                continue;
                            // Each Info element yields one new entry. Any field whose child
                            // element is absent or empty keeps the value the parameterless
                            // constructor gives it.
                            ImportFamilyManufacturerCacheParameterInfo parameterInfo = new ImportFamilyManufacturerCacheParameterInfo();
                            foreach (System.Xml.XmlNode subNode2 in subElem.ChildNodes)
                            {
                                System.Xml.XmlElement subElem2 = subNode2 as System.Xml.XmlElement;
                                if (null == subElem2)
                                    continue;
                                string innerText = subElem2.InnerText;
                                if (false == string.IsNullOrEmpty(innerText))
                                {
                                    if (subElem2.Name == "Key")
                                        parameterInfo.ParameterKey = innerText;
                                    else if (subElem2.Name == "Name")
                                        parameterInfo.Name = innerText;
                                    else if (subElem2.Name == "Type")
                                        parameterInfo.Type = new ForgeTypeId(innerText);
                                    else if (subElem2.Name == "Group")
                                        parameterInfo.Group = new ForgeTypeId(innerText);
                                    else if (subElem2.Name == "Guid")
                                        parameterInfo.Guid = new Guid(innerText);
                                }
                            }
                            // Entries are appended to the existing list, which is not cleared
                            // first, so loading twice into one instance duplicates them.
                            this.parameterInfos.Add(parameterInfo);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any XML or parse exception is reported only as false.
                return false;
            }
            return true;
        }
    }
}
