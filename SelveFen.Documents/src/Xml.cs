using System;
using System.IO;
using System.Xml;

namespace SelveFen.Documents
{
    /// <summary>
    /// ヘッダ情報のXML文書を作成・読込む
    /// Creates and opens the XML documents of the header information
    /// </summary>
    internal static class Xml
    {
        /// <summary>
        /// 宣言とルート要素だけの文書を作成する
        /// Creates a document holding only the declaration and the root element
        /// </summary>
        public static XmlDocument CreateXmlDocument()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null));
            xmlDocument.AppendChild(xmlDocument.CreateElement("Root"));
            return xmlDocument;
        }

        /// <summary>
        /// 文書を読込む: ファイルが無いか読めなければnull
        /// Opens a document; null when the file is missing or is not XML
        /// </summary>
        public static XmlDocument OpenXmlDocument(string fileName)
        {
            if (File.Exists(fileName) == false)
            {
                return null;
            }

            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(fileName);
            }
            catch (Exception)
            {
                return null;
            }
            return xmlDocument;
        }
    }
}
