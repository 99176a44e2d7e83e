/*
 * Adds a connector profile type to the shared import mapping data for ducts, carrying it through
 * Copy and Clone and storing it as the XML attribute "ProfileType". IsProfileTypeEnabled compares
 * that profile with the second backslash-separated segment of a group key. A static cache maps
 * duct family names to connector shapes. InitializeDuctProfileTypes fills the cache by building a
 * sample duct for each family and rolling it back. It must run before GetDuctProfileType, because
 * the cache starts out null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using DotCAD.Math;
using System;
using System.Collections.Generic;
using System.Management;
using System.Xml;

namespace SelveFen.UI.Import
{
    // 空調関連のマッピング情報

    public class ImportMappingSubSetDuctItem : ImportMappingSubSetItem
    {
        #region データ
        public ConnectorProfileType ProfileType;
        #endregion

        #region 複写, クローン
        public override void Copy(ImportMappingSubSetItem source)
        {
            base.Copy(source);

            // Any base item is accepted. ProfileType is copied only when the source is also a duct
            // item; otherwise the current value is kept.
            ImportMappingSubSetDuctItem source_ = source as ImportMappingSubSetDuctItem;
            if (source_ != null) {
                ProfileType = source_.ProfileType;
            }
        }
        public override ImportMappingSubSetItem Clone()
        {
            ImportMappingSubSetDuctItem copy = new ImportMappingSubSetDuctItem();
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

            XmlElement element = xmlNode as XmlElement;
            if (element == null) {
                return false;
            }

            // A missing or empty attribute makes the read fail, even though the base data has
            // already been read into this item.
            string profileType = element.GetAttribute("ProfileType");
            if (String.IsNullOrEmpty(profileType)) {
                GC.KeepAlive(this);
                return false;
            }
            // Parses the text that WriteXML produces with ProfileType.ToString().
            ProfileType = StringConvert.ToEnum<ConnectorProfileType>(profileType);

            GC.KeepAlive(this);
            return true;
        }

        public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
        {
            base.WriteXML(doc, xmlNode);

            XmlElement element = xmlNode as XmlElement;
            // When the node is not an element, the base data is written but the profile attribute
            // is not.
            if (element != null) {
                element.SetAttribute("ProfileType", ProfileType.ToString());
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// For example, with the key "A\矩形ダクト" a Round profile returns false and a Rectangular one
        /// returns true. With any other second segment, only Round returns true. A key without a
        /// backslash always returns true.
        /// </summary>
        public bool IsProfileTypeEnabled(string bunruiGroupKey)
        {
            var items = bunruiGroupKey.Split('\\');
            if (2 <= items.Length) {
                bool isNotRectangular = items[1] != "矩形ダクト";
                if ((ProfileType == ConnectorProfileType.Round) != isNotRectangular) {
                    return false;
                }
            }

            return true;
        }
        #endregion

        public static void InitializeDuctProfileTypes(Document document)
        {
            ductProfileTypes = new Dictionary<string, ConnectorProfileType>();
            var triedFamilyNames = new HashSet<string>();

            // The first mechanical system type and the first level found are used for every sample
            // duct. If either is missing, Duct.Create throws inside the try, and no family gets an
            // entry.
            MechanicalSystemType mechanicalSystemType = null;
            foreach (var element in new FilteredElementCollector(document).OfClass(typeof(MechanicalSystemType))) {
                if (element is MechanicalSystemType mechanicalSystemType_) {
                    mechanicalSystemType = mechanicalSystemType_;
                    break;
                }
            }

            Level level = null;
            foreach (var element in new FilteredElementCollector(document).OfClass(typeof(Level))) {
                if (element is Level level_) {
                    level = level_;
                    break;
                } 
            }

            bool isNotEmpty;
            // Each pass tries at most one new family, then starts a fresh collector. The loop ends
            // when a full pass finds no untried family.
            do {
                isNotEmpty = false;
                foreach (var element in new FilteredElementCollector(document).OfClass(typeof(DuctType))) {
                    DuctType ductType = element as DuctType;
                    // triedFamilyNames stops a family whose sample failed from being retried
                    // forever. Duct types that share a family name are tried only once.
                    if (ductProfileTypes.ContainsKey(ductType.FamilyName) || !triedFamilyNames.Add(ductType.FamilyName)) {
                        continue;
                    }

                    Transaction transaction = null;
                    Duct duct = null;
                    IList<Connector> connectors = null;
                    try {
                        transaction = new Transaction(document);
                        transaction.Start("Create sample duct routes");
                        FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                        failureHandlingOptions.SetClearAfterRollback(true);
                        failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
                        transaction.SetFailureHandlingOptions(failureHandlingOptions);

                        // Builds a 10-unit straight duct along the X axis from the origin, only so
                        // that its connectors can be read.
                        duct = Duct.Create(document, mechanicalSystemType.Id, ductType.Id, level.Id, new XYZ(0, 0, 0), new XYZ(10, 0, 0));
                        if (duct != null) {
                            connectors = ImportElement.GetConnectors(duct);
                            if (0 < connectors.Count) {
                                // The first connector's shape is taken as the profile of the whole
                                // family.
                                ductProfileTypes[ductType.FamilyName] = connectors[0].Shape;
                            }
                        }
                    } catch (Exception) {

                    } finally {
                        // Rolling back removes the sample duct, so the document is left unchanged
                        // whether or not creation succeeded.
                        transaction?.RollBack();
                    }

                    isNotEmpty = true;
                    break;
                }
            } while (isNotEmpty == true);
        }
        public static ConnectorProfileType GetDuctProfileType(DuctType ductType)
        {
            ConnectorProfileType shape;
            if (ductProfileTypes.TryGetValue(ductType.FamilyName, out shape)) {
                return shape;
            }
            // Families that were never cached, or whose sample failed, report Invalid.
            return ConnectorProfileType.Invalid;
        }

        private static Dictionary<string, ConnectorProfileType> ductProfileTypes = null;
    }
}
