/*
 * Represents a pipe mapping item that adds no data of its own. Copy and WriteXML defer entirely to
 * the base class. ReadXML additionally rejects a node that is not an XmlElement.
 */
using System.Management;
using System.Xml;

namespace SelveFen.UI.Import
{
    // パイプ関連のマッピング情報

    public class ImportMappingSubSetPipeItem : ImportMappingSubSetItem
    {
        #region 複写, クローン
        public override void Copy(ImportMappingSubSetItem source)
        {
            base.Copy(source);
        }
        /// <summary>
        /// Clone builds a new pipe item so that the copy keeps this subtype.
        /// </summary>
        public override ImportMappingSubSetItem Clone()
        {
            ImportMappingSubSetPipeItem copy = new ImportMappingSubSetPipeItem();
            copy.Copy(this);
            return copy;
        }
        #endregion

        #region ファイル入出力
        public override bool ReadXML(XmlNode xmlNode)
        {
            if (!base.ReadXML(xmlNode)) {
                return false;
            }

            // The element itself is unused; this only checks that the node type is valid.
            if (!(xmlNode is XmlElement element)) {
                return false;
            }
            return true;
        }
        public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
        {
            base.WriteXML(doc, xmlNode);
        }
        #endregion
    }
}
