/*
 * Reads the family settings XML into one ImportSyrarioFamilySetting per Sheet and Folder pair. It
 * also caches one mapping class instance for each MappingClassID those settings use. Load must run
 * before the settings are enumerated or their mappings applied, because only Load fills both the
 * settings and the class cache. AnalyzeNeedUpdateSyrarioFamilyNames places a probe instance of
 * each loaded family inside a transaction that is always rolled back, to find sleeve families that
 * lack an expected shared parameter. The static name checks and GUID constants support that test.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SelveFen.Documents;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using DotCAD.Math;
using System.Runtime.Loader;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// The family settings read from ImportSyrarioFamilySettings.xml under filePath, keyed by
    /// "sheetID\folderID". Enumerating it yields ImportSyrarioFamilySetting items.
    /// </summary>
    public class ImportSyrarioFamilySettings : System.Collections.IEnumerable
    {
        private Dictionary<string, ImportSyrarioFamilySetting> familySettings;
        /// <summary>
        /// Shared by every setting through GetFamilyParameterMappingClass. Load does not clear it,
        /// so classes created by an earlier Load stay cached.
        /// </summary>
        private Dictionary<string, ImportSyrarioFamilyParameterMappingClass> familyParameterMappingClasses;

        private string filePath;

        public ImportSyrarioFamilySettings(string filePath)
        {
            this.familySettings = new Dictionary<string, ImportSyrarioFamilySetting>();
            this.familyParameterMappingClasses = new Dictionary<string, ImportSyrarioFamilyParameterMappingClass>();

            this.filePath = filePath;
        }

        public ImportSyrarioFamilySetting GetFamilySetting(string key)
        {
            ImportSyrarioFamilySetting item;

            if (!this.familySettings.TryGetValue(key, out item))
                return null;

            return item;
        }

        /// <summary>
        /// Returns null for an ID whose class was never created, and SetMappingParameterToElement
        /// then skips that mapping.
        /// </summary>
        public ImportSyrarioFamilyParameterMappingClass GetFamilyParameterMappingClass(string key)
        {
            ImportSyrarioFamilyParameterMappingClass item;

            if (!this.familyParameterMappingClasses.TryGetValue(key, out item))
                return null;

            return item;
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return this.familySettings.Values.GetEnumerator();
        }

        private string GetFileName()
        {
            return this.filePath + "\\ImportSyrarioFamilySettings.xml";
        }

        internal string GetPathName()
        {
            return this.filePath;
        }

        /// <summary>
        /// Returns false when the file cannot be read or parsed, or has no root element. Settings
        /// parsed before an exception stay in the dictionary. Only Sheet children of the root and
        /// Folder children of a Sheet are read. A repeated sheet and folder ID pair overwrites the
        /// earlier setting.
        /// </summary>
        public bool Load()
        {
            this.familySettings.Clear();

            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                xmlDocument.Load(this.GetFileName());

                XmlElement root = xmlDocument.DocumentElement;
                if (root == null)
                    return false;

                foreach (XmlNode childNode in root.ChildNodes)
                {
                    XmlElement childElement = childNode as XmlElement;
                    if (childElement == null)
                        continue;

                    if (childElement.Name == "Sheet")
                    {
                        string sheetID = childElement.GetAttribute("ID");

                        foreach (XmlNode grandChildNode in childElement.ChildNodes)
                        {
                            XmlElement grandChildElement = grandChildNode as XmlElement;
                            if (grandChildElement == null)
                                continue;

                            if (grandChildElement.Name == "Folder")
                            {
                                string folderID = grandChildElement.GetAttribute("ID");
                                ImportSyrarioFamilySetting familySetting = new ImportSyrarioFamilySetting(this);
                                // Example: Sheet ID "S1" and Folder ID "OST_PipeFitting" give the
                                // key "S1\OST_PipeFitting". AnalyzeNeedUpdateSyrarioFamilyNames
                                // later parses the folder part as a BuiltInCategory.
                                familySetting.FolderFullID = sheetID + "\\" + folderID;

                                familySetting.Load(grandChildElement);

                                this.familySettings[familySetting.FolderFullID] = familySetting;
                            }
                        }
                    }
                }


            }
            catch (Exception)
            {
                return false;
            }

            // Runs only after a successful parse. A class that cannot be created is not cached, so
            // creation is tried again for each later mapping with that ID.
            foreach (var item in this.familySettings.Values)
            {
                foreach (ImportSyrarioFamilyParameterMapping parameterMapping in item.ParameterMappings.Values)
                {
                    if (this.familyParameterMappingClasses.ContainsKey(parameterMapping.MappingClassID))
                        continue;

                    ImportSyrarioFamilyParameterMappingClass mappingClass = ImportSyrarioFamilyParameterMappingClass.CreateImportSyrarioFamilyParameterMappingClass(parameterMapping.MappingClassID);
                    if (mappingClass == null)
                        continue;

                    this.familyParameterMappingClasses[parameterMapping.MappingClassID] = mappingClass;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the FamilyName of each setting whose loaded family is a listed sleeve family but
        /// lacks the outer-size shared parameter checked for its shape. With no Level in the
        /// document nothing can be placed, so the list comes back empty.
        /// </summary>
        public List<string> AnalyzeNeedUpdateSyrarioFamilyNames(Document document)
        {
            Level level = null;

            FilteredElementCollector levelCollector = new FilteredElementCollector(document);
            // Only the first Level the collector yields is needed, as the level for the probe
            // instances.
            foreach (Element element in levelCollector
                .OfClass(typeof(Level)))
            {
                level = element as Level;

                break;
            }

            List<string> updateSyrarioFamilyNames = new List<string>();

            if (level == null)
                return updateSyrarioFamilyNames;

            LoadFamilyCollection loadFamilyCollection = new LoadFamilyCollection(document);

            // This transaction is never committed. The finally block always rolls it back, which
            // undoes the activations and probe instances made inside it.
            Transaction transaction = new Transaction(document);
            try
            {
                // Transaction生成
                transaction.Start("AnylizeNeedUpdate");

                // 失敗設定
                FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                failureHandlingOptions.SetClearAfterRollback(true);
                failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(true));
                transaction.SetFailureHandlingOptions(failureHandlingOptions);


                foreach (ImportSyrarioFamilySetting familySetting in this)
                {
                    // FolderID is read as a BuiltInCategory name to find the family among those
                    // LoadFamilyCollection holds.
                    var targetBuiltInCategory = StringConvert.ToEnum<BuiltInCategory>(familySetting.FolderID);

                    if (loadFamilyCollection.ContainsFamily(targetBuiltInCategory, familySetting.FamilyName))
                    {
                        Family family = loadFamilyCollection.GetFamily(targetBuiltInCategory, familySetting.FamilyName);
                        if (family == null)
                            continue;

                        ElementId familySymbolID = null;
                        // The loop leaves the last symbol ID the family reports.
                        foreach (var foundElementID in family.GetFamilySymbolIds())
                            familySymbolID = foundElementID;

                        var familySymbol = document.GetElement(familySymbolID) as FamilySymbol;
                        if (familySymbol == null)
                            continue;
                        if (!familySymbol.IsActive)
                        {
                            familySymbol.Activate();
                        }

                        // A probe instance is placed at the origin on the first level, because the
                        // shared parameter is looked up on an instance.
                        var familyInstance = document.Create.NewFamilyInstance(new XYZ(), familySymbol, level, StructuralType.NonStructural);
                        if (familyInstance == null)
                            continue;

                        if (IsSyrarioFamilyCylinderSleeve(familyInstance.Symbol.FamilyName))
                        {
                            // Cylinder sleeves are tested for OuterCylinderSizeGUID and square
                            // sleeves for OuterCubeSizeWGUID. A family that matches neither list
                            // is never reported.
                            Parameter sleeveNominalDiameterSizeParameter = familyInstance.get_Parameter(new Guid(ImportSyrarioFamilySettings.OuterCylinderSizeGUID));
                            if (sleeveNominalDiameterSizeParameter == null) // ない場合はリロード対象とする
                                updateSyrarioFamilyNames.Add(familySetting.FamilyName);
                        }
                        else if (IsSyrarioFamilyCubeSleeve(familyInstance.Symbol.FamilyName))
                        {
                            Parameter sleeveNominalDiameterSizeParameter = familyInstance.get_Parameter(new Guid(ImportSyrarioFamilySettings.OuterCubeSizeWGUID));
                            if (sleeveNominalDiameterSizeParameter == null) // ない場合はリロード対象とする
                                updateSyrarioFamilyNames.Add(familySetting.FamilyName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the scan, and the names found so far are still returned after
                // the rollback.
                Debugger.AddException(ex);
            }
            finally
            {
                if (transaction != null)
                    transaction.RollBack();
            }

            return updateSyrarioFamilyNames;
        }

        /// <summary>
        /// Exact, case-sensitive match against ten fixed family names. Null or empty gives false.
        /// </summary>
        public static bool IsSyrarioFamilyCylinderSleeve(string familyName)
        {
            if (string.IsNullOrEmpty(familyName))
                return false;

            if (familyName == "TALDEVIA_E_スリーブ_電気器具(竪)" ||
                familyName == "TALDEVIA_E_スリーブ_電気器具" ||
                familyName == "TALDEVIA_G_スリーブ_一般モデル(竪)" ||
                familyName == "TALDEVIA_G_スリーブ_一般モデル" ||
                familyName == "TALDEVIA_M_スリーブ_機械設備(竪)" ||
                familyName == "TALDEVIA_M_スリーブ_機械設備" ||
                familyName == "TALDEVIA_M_スリーブ_吹き出し口(竪)" ||
                familyName == "TALDEVIA_M_スリーブ_吹き出し口" ||
                familyName == "TALDEVIA_P_スリーブ_衛生器具(竪)" ||
                familyName == "TALDEVIA_P_スリーブ_衛生器具")
                return true;


            return false;
        }

        /// <summary>
        /// Same test against a second list of ten names, none of which is in the cylinder list, so
        /// a name is classed as at most one shape.
        /// </summary>
        public static bool IsSyrarioFamilyCubeSleeve(string familyName)
        {
            if (string.IsNullOrEmpty(familyName))
                return false;

            if (familyName == "TALDEVIA_E_スリーブ(角)_電気器具(竪)" ||
                familyName == "TALDEVIA_E_スリーブ(角)_電気器具" ||
                familyName == "TALDEVIA_G_スリーブ(角)_一般モデル(竪)" ||
                familyName == "TALDEVIA_G_スリーブ(角)_一般モデル" ||
                familyName == "TALDEVIA_M_スリーブ(角)_機械設備(竪)" ||
                familyName == "TALDEVIA_M_スリーブ(角)_機械設備" ||
                familyName == "TALDEVIA_M_スリーブ(角)_吹き出し口(竪)" ||
                familyName == "TALDEVIA_M_スリーブ(角)_吹き出し口" ||
                familyName == "TALDEVIA_P_スリーブ(角)_衛生器具(竪)" ||
                familyName == "TALDEVIA_P_スリーブ(角)_衛生器具")
                return true;

            return false;
        }

        /// <summary>
        /// Shared parameter GUIDs, turned into Guid values and matched on family instances by
        /// get_Parameter(Guid).
        /// </summary>
        public const string NominalCylinderSizeGUID = "72f1f3b2-9d58-4938-be9f-4790749a6d50";
        public const string NominalCubeSizeWGUID = "c250dda8-fa69-4d24-b056-8c23d9a7c652";
        public const string NominalCubeSizeHGUID = "3bde3837-56ff-4dac-83f2-4980176e82f7";
        public const string OuterCylinderSizeGUID = "8b54973f-970b-45b3-b803-c419741bd62b";
        public const string OuterCubeSizeWGUID = "98c4db27-b453-4e6f-960e-32613ec44d27";
        public const string OuterCubeSizeHGUID = "98ed2f6b-5a33-4d15-8dbb-c45976e0c953";
    }
}
