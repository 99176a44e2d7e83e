/*
 * Keeps two maps from an exclude pattern to its note, one for sub-categories and one for
 * sub-families, and reads and writes them as XML. On load, each root child named
 * ExcludeSubCategoryPatterns or ExcludeSubFamilyPatterns contributes its child elements as
 * patterns, with an optional Note attribute. Save builds a new document from a template with the
 * same layout. Exceptions in both directions are swallowed, so a bad or missing file simply leaves
 * the current maps in place.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace SelveFen.UI.RfaExport {
	public class RfaExportFilterSettings {
		/// <summary>
		/// Both properties hand out the live dictionaries, so changes made by callers change the
		/// stored settings directly.
		/// </summary>
		public Dictionary<string, string> ExcludeSubCategoryPatterns {
			get { return excludeSubCategoryPatterns; }
		}

		public Dictionary<string, string> ExcludeSubFamilyPatterns {
			get { return excludeSubFamilyPatterns; }
		}

		public RfaExportFilterSettings() {
			excludeSubCategoryPatterns = new Dictionary<string, string>();
			excludeSubFamilyPatterns = new Dictionary<string, string>();
		}

		/// <summary>
		/// The given dictionaries are stored by reference and replace the current ones; later edits
		/// by the caller show through.
		/// </summary>
		public void SetFilterPatterns(Dictionary<string, string> excludeSubCategoryPatterns, Dictionary<string, string> excludeSubFamilyPatterns) {
			this.excludeSubCategoryPatterns = excludeSubCategoryPatterns;
			this.excludeSubFamilyPatterns = excludeSubFamilyPatterns;
		}

		/// <summary>
		/// Loading merges into the existing maps without clearing them. Any failure, such as a
		/// missing file or malformed XML, is swallowed, and entries read before the failure are
		/// kept.
		/// </summary>
		public void Load(string xmlFileName) {
			XmlDocument xmlDocument = new XmlDocument();
			try {
				xmlDocument.Load(xmlFileName);
				Load(xmlDocument);
			}
			catch (Exception) {
				// ignore
			}
		}

		private void Load(XmlDocument xmlDocument) {
			XmlElement xmlRootElement = xmlDocument.DocumentElement;
			if (xmlRootElement == null)
				return;

			// Element names are compared without namespace prefixes, and nodes that are not
			// elements (comments, text) are skipped by the failed cast.
			foreach (XmlNode xmlNode in xmlRootElement.ChildNodes) {
				XmlElement xmlElement = xmlNode as XmlElement;
				if (xmlElement == null) {
					// ignore
				}
				else if (xmlElement.Name == "ExcludeSubCategoryPatterns") {
					Load_CategoryPatterns(xmlElement);
				}
				else if (xmlElement.Name == "ExcludeSubFamilyPatterns") {
					Load_FamilyPatterns(xmlElement);
				}
			}
		}

		/// <summary>
		/// Every child element counts as a pattern, whatever its name. Empty text is skipped and a
		/// missing Note becomes "". A repeated pattern keeps the note from its last occurrence.
		/// </summary>
		private void Load_CategoryPatterns(XmlElement xmlCategoryElement) {
			foreach (XmlNode xmlNode in xmlCategoryElement.ChildNodes) {
				XmlElement xmlElement = xmlNode as XmlElement;
				if (xmlElement == null) {
					// ignore
				}
				else {
					string pattern = xmlElement.InnerText;
					if (string.IsNullOrEmpty(pattern)) {
						continue;
					}
					string note = xmlElement.GetAttribute("Note");
					if (string.IsNullOrEmpty(note))
						note = "";
					excludeSubCategoryPatterns[pattern] = note;
				}
			}

		}

		/// <summary>
		/// Follows the same rules as the category loader, but fills the sub-family map.
		/// </summary>
		private void Load_FamilyPatterns(XmlElement xmlFamilyElement) {
			foreach (XmlNode xmlNode in xmlFamilyElement.ChildNodes) {
				XmlElement xmlElement = xmlNode as XmlElement;
				if (xmlElement == null) {
					// ignore
				}
				else {
					string pattern = xmlElement.InnerText;
					if (string.IsNullOrEmpty(pattern)) {
						continue;
					}
					string note = xmlElement.GetAttribute("Note");
					if (string.IsNullOrEmpty(note))
						note = "";
					excludeSubFamilyPatterns[pattern] = note;
				}
			}
		}

		/// <summary>
		/// Always writes a complete new file from the template; existing file content is not
		/// merged. Any write error is swallowed.
		/// </summary>
		public void Save(string xmlFileName) {
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(saveTemplateString);

			try {
				Save(xmlDocument);
				xmlDocument.Save(xmlFileName);
			}
			catch (Exception) {
				// ignore
			}
		}

		private void Save(XmlDocument xmlDocument) {
			XmlElement xmlRootElement = xmlDocument.DocumentElement;
			if (xmlRootElement == null)
				return;

			// The elements are created in the root's namespace so they stay in the template's
			// default namespace. Without that they would be written with an empty xmlns.
			XmlElement xmlCategoryElement = xmlDocument.CreateElement("ExcludeSubCategoryPatterns", xmlRootElement.NamespaceURI);
			Save_CategoryPatterns(xmlDocument, xmlCategoryElement);
			xmlRootElement.AppendChild(xmlCategoryElement);

			XmlElement xmlFamilyElement = xmlDocument.CreateElement("ExcludeSubFamilyPatterns", xmlRootElement.NamespaceURI);
			Save_FamilyPatterns(xmlDocument, xmlFamilyElement);
			xmlRootElement.AppendChild(xmlFamilyElement);
		}

		private void Save_CategoryPatterns(XmlDocument xmlDocument, XmlElement xmlCategoryElement) {
			// Writes one Pattern element per key, with the note as an attribute and the pattern as
			// text, in dictionary enumeration order.
			foreach (string pattern in excludeSubCategoryPatterns.Keys) {
				XmlElement xmlPatternElement = xmlDocument.CreateElement("Pattern", xmlCategoryElement.NamespaceURI);
				xmlPatternElement.SetAttribute("Note", excludeSubCategoryPatterns[pattern]);
				xmlPatternElement.InnerText = pattern;
				xmlCategoryElement.AppendChild(xmlPatternElement);
			}
		}

		private void Save_FamilyPatterns(XmlDocument xmlDocument, XmlElement xmlFamilyElement) {
			foreach (string pattern in excludeSubFamilyPatterns.Keys) {
				XmlElement xmlPatternElement = xmlDocument.CreateElement("Pattern", xmlFamilyElement.NamespaceURI);
				xmlPatternElement.SetAttribute("Note", excludeSubFamilyPatterns[pattern]);
				xmlPatternElement.InnerText = pattern;
				xmlFamilyElement.AppendChild(xmlPatternElement);
			}
		}

		private const string saveTemplateString = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n</root>";

		private Dictionary<string, string> excludeSubCategoryPatterns;
		private Dictionary<string, string> excludeSubFamilyPatterns;
	}
}
