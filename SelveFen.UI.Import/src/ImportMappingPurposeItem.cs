/*
 * Holds the Revit category and type name for one purpose mapping, built from a category or an MEP
 * system type, and reads and writes those values as XML attributes.
 */
#nullable enable

using System;
using System.Xml;
namespace SelveFen.UI.Import
{
    public class ImportMappingPurposeItem
    {
        #region Public Fields

        /// <summary>
        /// SyrarioLinkにおけるカテゴリー名
        /// </summary>
        public Autodesk.Revit.DB.BuiltInCategory FamilyCategory;
        /// <summary>
        /// ファミリ名ではなく、タイプ名
        /// </summary>
        public string? TypeName;

        #endregion

        public ImportMappingPurposeItem()
        {
        }

        /// <summary>
        /// Takes the category by converting the system type's category id to BuiltInCategory, and
        /// TypeName from the system type's name.
        /// </summary>
        public static ImportMappingPurposeItem Create(Autodesk.Revit.DB.MEPSystemType mepSystemType)
        {
            var value = Create((Autodesk.Revit.DB.BuiltInCategory)System.Enum.ToObject(
                typeof(Autodesk.Revit.DB.BuiltInCategory), mepSystemType.Category.Id.ToIntValue()));
            value.TypeName = mepSystemType.Name;
            return value;
        }

        public static ImportMappingPurposeItem Create(Autodesk.Revit.DB.BuiltInCategory category)
        {
            var value = new ImportMappingPurposeItem();
            value.FamilyCategory = category;
            return value;
        }

        public virtual void Copy(ImportMappingPurposeItem source)
        {
            FamilyCategory = source.FamilyCategory;
            TypeName = source.TypeName;
        }

        public virtual ImportMappingPurposeItem Clone()
        {
            var value = new ImportMappingPurposeItem();
            value.Copy(this);

            return value;
        }

        /// <summary>
        /// Reads only TypeName, so FamilyCategory must already be set, as the loader does by
        /// passing the FamilyCategory attribute to Create. A missing attribute reads as an empty
        /// string and gives false.
        /// </summary>
        public virtual bool ReadXML(XmlNode xmlNode)
        {
            var element = xmlNode as XmlElement;
            if (element == null) return false;

            TypeName = element.GetAttribute("TypeName");
            if (String.IsNullOrEmpty(TypeName)) return false;

            return true;
        }

        /// <summary>
        /// Writes FamilyCategory as its enum name plus TypeName, the two attributes the loader
        /// reads back.
        /// </summary>
        public virtual void WriteXML(XmlDocument doc, XmlNode xmlNode)
        {
            var element = xmlNode as XmlElement;
            if (element == null)
                return;

            element.SetAttribute("FamilyCategory", FamilyCategory.ToString());
            element.SetAttribute("TypeName", TypeName);
        }
    }
}
