/*
 * Holds one parameter mapping read from a Parameter element of the family settings XML. The caller
 * sets Name from the element's attribute, and Load fills in the rest.
 */
using System.Xml;

namespace SelveFen.UI.Import
{
	public class ImportSyrarioFamilyParameterMapping
	{
        public string Name;     // Rebroパラメータマッピングキー
        public string MappingClassID;
		public string SyrarioPropertyID;  // Rebroプロパティ

		public ImportSyrarioFamilyParameterMapping()
		{
			// Used when the XML has no MappingClassID element. It selects
			// ImportSyrarioFamilyParameterMappingClassDefault.
			MappingClassID = "Default";
		}

		/// <summary>
		/// Unknown children and non-element nodes are skipped. A repeated child overwrites the
		/// earlier value, and an absent MappingClassID keeps the default.
		/// </summary>
		public void Load(XmlElement xmlParameterElement)
		{
			foreach (XmlNode xmlChildNode in xmlParameterElement.ChildNodes)
			{
				XmlElement xmlChildElement = xmlChildNode as XmlElement;
				if (xmlChildElement == null)
					continue;

				if (xmlChildElement.Name == "MappingClassID")
				{
					this.MappingClassID = xmlChildElement.InnerText;
				}
				else if (xmlChildElement.Name == "SyrarioPropertyID")
				{
					this.SyrarioPropertyID = xmlChildElement.InnerText;
				}
			}
		}
	}
}
