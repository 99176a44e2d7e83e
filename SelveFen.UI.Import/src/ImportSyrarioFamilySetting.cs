/*
 * Holds the settings of one Folder element of the family settings XML: family name, type-name
 * property, rotations, offset and named parameter mappings. ImportSyrarioFamilySettings creates it
 * with itself as parent, sets FolderFullID and calls Load. SetMappingParameterToElement later
 * writes the mapped values onto a placed family instance, using mapping classes cached by that
 * parent.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using System;
using System.Collections.Generic;
using System.Xml;
using Point = DotCAD.Math.Point;

namespace SelveFen.UI.Import
{
    public class ImportSyrarioFamilySetting
    {
        private Dictionary<string, ImportSyrarioFamilyParameterMapping> parameterMappings;
        /// <summary>
        /// Rotations are kept in the order of the Rotate elements, and repeated axes are all kept.
        /// </summary>
        private List<Tuple<RotateAxis, double>> rotateList;

        /// <summary>
        /// Gives the folder path used by FamilyFileName and the cached mapping classes.
        /// </summary>
        private ImportSyrarioFamilySettings parent;

        public string FolderFullID;    // フォルダ名(シートID\フォルダID)
        public string FamilyName;     // Revitファミリ名
        public string TypeNameOfSyrarioPropertyID;     // Rebroプロパティ

        public Point Offset;

        public ImportSyrarioFamilySetting(ImportSyrarioFamilySettings parent)
        {
            this.parameterMappings = new Dictionary<string, ImportSyrarioFamilyParameterMapping>();
            this.rotateList = new List<Tuple<RotateAxis, double>>();

            this.parent = parent;
        }

        public Dictionary<string, ImportSyrarioFamilyParameterMapping> ParameterMappings { get { return this.parameterMappings; } }

        public List<Tuple<RotateAxis, double>> RotateList { get { return this.rotateList; } }

        /// <summary>
        /// FolderFullID must contain a backslash, which ImportSyrarioFamilySettings.Load always
        /// puts in. Example: "S1\F2" gives SheetID "S1" and FolderID "F2". Only the first backslash
        /// splits, so "S1\F2\F3" gives FolderID "F2\F3".
        /// </summary>
        public string SheetID { get { return this.FolderFullID.Substring(0, this.FolderFullID.IndexOf('\\')); } }
        public string FolderID { get { return this.FolderFullID.Substring(this.FolderFullID.IndexOf('\\') + 1); } }

        /// <summary>
        /// Example: parent path P and FamilyName N give P\N.rfa.
        /// </summary>
        public string FamilyFileName { get { return this.parent.GetPathName() + "\\" + this.FamilyName + ".rfa"; } }

        public void Load(XmlElement xmlFolderElement)
        {
            foreach (XmlNode xmlChildNode in xmlFolderElement.ChildNodes)
            {
                XmlElement xmlChildElement = xmlChildNode as XmlElement;
                if (xmlChildElement == null)
                    continue;

                if (xmlChildElement.Name == "FamilyName")
                {
                    this.FamilyName = xmlChildElement.InnerText;
                }
                else if (xmlChildElement.Name == "TypeNameOfSyrarioPropertyID")
                {
                    this.TypeNameOfSyrarioPropertyID = xmlChildElement.InnerText;
                }
                else if (xmlChildElement.Name == "Rotate")
                {
                    // The axis comes from the Axis attribute and the angle from the element text,
                    // both converted by StringConvert.
                    RotateAxis axis = StringConvert.ToEnum<RotateAxis>(xmlChildElement.GetAttribute("Axis"));
                    double angle = StringConvert.ToDouble(xmlChildElement.InnerText);

                    this.rotateList.Add(new Tuple<RotateAxis, double>(axis, angle));
                }
                else if (xmlChildElement.Name == "Offset")
                {
                    // Only X, Y and Z children are read. A coordinate that is left out keeps its
                    // previous value in Offset.
                    foreach (XmlNode xmlGrandChildNode in xmlChildElement.ChildNodes)
                    {
                        XmlElement xmlGrandChildElement = xmlGrandChildNode as XmlElement;
                        if (xmlGrandChildElement == null)
                            continue;

                        if (xmlGrandChildElement.Name == "Z")
                        {
                            this.Offset.Z = StringConvert.ToDouble(xmlGrandChildElement.InnerText);
                        }
                        else if (xmlGrandChildElement.Name == "X")
                        {
                            this.Offset.X = StringConvert.ToDouble(xmlGrandChildElement.InnerText);
                        }
                        else if (xmlGrandChildElement.Name == "Y")
                        {
                            this.Offset.Y = StringConvert.ToDouble(xmlGrandChildElement.InnerText);
                        }
                    }
                }
                else if (xmlChildElement.Name == "Parameter")
                {
                    ImportSyrarioFamilyParameterMapping parameterMapping = new ImportSyrarioFamilyParameterMapping();
                    parameterMapping.Name = xmlChildElement.GetAttribute("Name");
                    parameterMapping.Load(xmlChildElement);

                    // Keyed by the Name attribute, so a later Parameter element with the same name
                    // replaces the earlier one.
                    this.parameterMappings[parameterMapping.Name] = parameterMapping;
                }
            }
        }

        /// <summary>
        /// Each mapping uses the parent's cached class for its MappingClassID, and mappings without
        /// a created class are skipped. Writable instance parameters with the mapping's Name are
        /// tried in turn until the class reports one as handled. A false result moves on to the
        /// next parameter with that name.
        /// </summary>
        public void SetMappingParameterToElement(RevitMEPFamily revitMEPFamily, RevitMEPPartsInstance revitMEPPartsInstance, FamilyInstance familyInstance)
        {
            foreach (ImportSyrarioFamilyParameterMapping parameterMapping in this.parameterMappings.Values)
            {
                ImportSyrarioFamilyParameterMappingClass mappingClass = this.parent.GetFamilyParameterMappingClass(parameterMapping.MappingClassID);
                if (mappingClass == null)
                    continue;

                foreach (Parameter parameter in familyInstance.Parameters)
                {
                    if (parameter.Definition.Name == parameterMapping.Name &&
                        !parameter.IsReadOnly)
                    {
                        if (mappingClass.ParameterToFamily(parameterMapping, revitMEPFamily, revitMEPPartsInstance, familyInstance, parameter))
                            break;
                    }
                }
            }
        }

        public enum RotateAxis
        {
            X = 0,
            Y,
            Z
        }
    }
}
