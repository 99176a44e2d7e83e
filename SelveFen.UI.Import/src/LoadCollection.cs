/*
 * Builds in-memory lookup tables over a Revit document's levels, MEP curve types, MEP system
 * types, loadable families and key-schedule elements, and drives an external converter process
 * that produces family cache files. Each collection class scans the document once in its
 * constructor with a FilteredElementCollector and afterwards answers lookups only from its
 * dictionaries, so elements created later are not seen; LoadFamilyCollection.Add is the only way
 * to extend one. ImportFamilyManufacturerBimRv writes the requested parts GUIDs to an XML file,
 * starts the converter, and waits for it to connect to a named pipe. A background task then reads
 * its line messages and signals per-GUID wait handles that WaitForCreateCacheFile blocks on.
 * SetTargetPartsGuids must be called before StartBimRv, because StartBimRv iterates that list to
 * create the wait handles.
 */
namespace SelveFen.UI.Import
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.IO.Pipes;
    using Microsoft.Win32.SafeHandles;
    using System.Windows.Forms;
    using System.Xml;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Schema;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.Exceptions;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Events;
    using DotCAD.Math;
    using SelveFen.Forms;
    using SelveFen.Documents;
    using SelveFen.Geometries;
    using SelveFen.Elements;

    /// <summary>
    /// Snapshot of every Level in the document, sorted so that lookups return the lowest matching
    /// level first.
    /// </summary>
    public class LoadLevelCollection
    {
        /// <summary>
        /// Kept in ascending elevation order, with levels at nearly the same elevation ordered by
        /// name (see LevelComparer).
        /// </summary>
        List<Level> loadLevels;

        public LoadLevelCollection(Autodesk.Revit.DB.Document document)
        {
            loadLevels = new List<Level>();

            FilteredElementCollector levelCollector = new FilteredElementCollector(document);
            FilteredElementCollector loadLevelCollector = levelCollector.OfClass(typeof(Level));

            foreach (var targetLoadLevel in loadLevelCollector)
            {
                loadLevels.Add((Level)targetLoadLevel);
            }

            // The sort order matters to the lookups below, which return the first match; when
            // several levels lie within tolerance of each other, the one that sorts first wins.
            loadLevels.Sort(new LevelComparer());
        }

        private class LevelComparer : IComparer<Level>
        {
            /// <summary>
            /// Converts both elevations to millimetres and treats them as equal when
            /// Calc.IsNearValue says so, then falls back to the names. For example, two levels at
            /// 3000 mm named "B" and "A" compare by name, so "A" sorts first. When the elevations
            /// are not near, the raw internal elevations decide, lower first, and 0 is never
            /// returned from that branch.
            /// </summary>
            public virtual int Compare(Level a, Level b)
            {
                double aElevationMillimeter = a.Elevation * DesignContents.UnitInMillimeter;
                double bElevationMillimeter = b.Elevation * DesignContents.UnitInMillimeter;

                if (Calc.IsNearValue(aElevationMillimeter, bElevationMillimeter))
                {
                    string aName = a.Name;
                    string bName = b.Name;
                    // Null names are treated as empty strings so CompareTo is never called on
                    // null; a nameless level sorts before named ones at the same elevation.
                    if (aName == null) aName = "";
                    if (bName == null) bName = "";
                    if (aName == bName) return 0;
                    else return aName.CompareTo(bName);
                }
                else
                {
                    // Equal raw elevations cannot reach this point, because they were already
                    // caught as near values above.
                    if (a.Elevation < b.Elevation) return -1;
                    else return 1;
                }
            }
        }

        public List<Level> LoadLevels
        {
            get { return loadLevels; }
        }

        /// <summary>
        /// The elevation argument must be in millimetres, because each level's internal elevation
        /// is converted before comparing. The name must match exactly with ==. Returns the first
        /// level in sorted order that passes both tests, or null.
        /// </summary>
        public Level GetSameElevationAndNameLevel(string name, double elevation)
        {
            foreach (var targetLevel in loadLevels)
            {
                if (targetLevel.Name != name) continue;

                double targetLevelElevation = targetLevel.Elevation * DesignContents.UnitInMillimeter;

                if (Calc.IsNearValue(elevation, targetLevelElevation))
                {
                    return targetLevel;
                }
            }

            return null;
        }

        /// <summary>
        /// Same tolerance test as above but ignores the name; with two levels within tolerance, the
        /// one whose elevation or name sorts first is returned.
        /// </summary>
        public Level GetSameElevationLevel(double elevation)
        {
            foreach (Level targetLevel in loadLevels)
            {
                double targetLevelElevation = targetLevel.Elevation * DesignContents.UnitInMillimeter;

                if (Calc.IsNearValue(elevation, targetLevelElevation))
                {
                    return targetLevel;
                }
            }

            return null;
        }

        /// <summary>
        /// Names come back in the sorted level order; duplicate names are kept, and a null name is
        /// added as null.
        /// </summary>
        public StringCollection GetLevelNames()
        {
            StringCollection stringCollection = new StringCollection();

            foreach (Level targetLoadLevel in loadLevels)
            {
                stringCollection.Add(targetLoadLevel.Name);
            }

            return stringCollection;
        }
    }

    /// <summary>
    /// Groups the document's MEPCurveType elements by BuiltInCategory, and within a category by a
    /// composite string key that GetMEPCurveType rebuilds from a mapping item.
    /// </summary>
    public class LoadMEPCurveTypeCollection
    {
        /// <summary>
        /// Outer key is the category built from the type's Category id; inner key is
        /// "&lt;prefix&gt;|&lt;type name&gt;", as built in the constructor.
        /// </summary>
        Dictionary<BuiltInCategory, Dictionary<string, MEPCurveType>> loadMEPCurveTypes;

        public LoadMEPCurveTypeCollection(Autodesk.Revit.DB.Document document)
        {
            loadMEPCurveTypes = new Dictionary<BuiltInCategory, Dictionary<string, MEPCurveType>>();

            FilteredElementCollector mepCurveTypeCollector = new FilteredElementCollector(document);
            FilteredElementCollector loadMEPCurveTypeCollector = mepCurveTypeCollector.OfClass(typeof(MEPCurveType));

            foreach (MEPCurveType targetMEPCurveType in loadMEPCurveTypeCollector)
            {
                Category category = targetMEPCurveType.Category;
                for (; category.Parent != null; category = category.Parent);
                // The dictionary key is the integer id of the type's own Category cast to
                // BuiltInCategory.
                BuiltInCategory categoryId = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), ElementIdUtils.ToIntValue(targetMEPCurveType.Category.Id));
                Dictionary<string, MEPCurveType> mepCurveTypeDictionary = null;

                if (!loadMEPCurveTypes.TryGetValue(categoryId, out mepCurveTypeDictionary))
                {
                    mepCurveTypeDictionary = new Dictionary<string, MEPCurveType>();
                    loadMEPCurveTypes[categoryId] = mepCurveTypeDictionary;
                }

                // Builds the inner key from a type-specific prefix plus the name. A cable tray
                // type named "Ladder" with fittings gives "IsWithFitting=True|Ladder"; a duct type
                // gives "ProfileType=<profile>|<name>"; any other curve type gives just "|<name>".
                // GetMEPCurveType must produce exactly the same text for a match.
                string key = "";
                if (targetMEPCurveType is CableTrayType) key += "IsWithFitting=" + (targetMEPCurveType as CableTrayType).IsWithFitting.ToString();
                else if (targetMEPCurveType is ConduitType) key += "IsWithFitting=" + (targetMEPCurveType as ConduitType).IsWithFitting.ToString();
                else if (targetMEPCurveType is DuctType) key += "ProfileType=" + ImportMappingSubSetItem.ImportMappingSubSetDuctItem.GetDuctProfileType(targetMEPCurveType as DuctType).ToString();
                key += "|" + targetMEPCurveType.Name;
                // When two types in a category produce the same key, the one collected later
                // replaces the earlier.
                mepCurveTypeDictionary[key] = targetMEPCurveType;
            }
        }

        /// <summary>
        /// For an unknown category this returns the values of a new empty dictionary, so callers
        /// can enumerate without a null check.
        /// </summary>
        public Dictionary<string, MEPCurveType>.ValueCollection GetMEPCurveTypes(BuiltInCategory category)
        {
            Dictionary<string, MEPCurveType> mepCurveTypeDictionary;

            if (!loadMEPCurveTypes.TryGetValue(category, out mepCurveTypeDictionary))
            {
                mepCurveTypeDictionary = new Dictionary<string, MEPCurveType>();
            }

            return mepCurveTypeDictionary.Values;
        }

        /// <summary>
        /// Rebuilds the constructor's composite key from the mapping item's subtype, IsWithFitting
        /// or ProfileType, and TypeName. A duct match needs ProfileType.ToString() to give the same
        /// text as the value GetDuctProfileType returned for the Revit type. Returns null when the
        /// category or the key is absent.
        /// </summary>
        public MEPCurveType GetMEPCurveType(ImportMappingSubSetItem item)
        {
            Dictionary<string, MEPCurveType> mepCurveTypeDictionary = null;

            if (loadMEPCurveTypes.TryGetValue(item.FamilyCategory, out mepCurveTypeDictionary))
            {
                string key = "";
                if (item is ImportMappingSubSetItem.ImportMappingSubSetCableTrayItem) key += "IsWithFitting=" + (item as ImportMappingSubSetItem.ImportMappingSubSetCableTrayItem).IsWithFitting.ToString();
                if (item is ImportMappingSubSetItem.ImportMappingSubSetConduitItem) key += "IsWithFitting=" + (item as ImportMappingSubSetItem.ImportMappingSubSetConduitItem).IsWithFitting.ToString();
                if (item is ImportMappingSubSetItem.ImportMappingSubSetDuctItem) key += "ProfileType=" + (item as ImportMappingSubSetItem.ImportMappingSubSetDuctItem).ProfileType.ToString();
                key += "|" + item.TypeName;
                MEPCurveType mepCurveType;
                if (mepCurveTypeDictionary.TryGetValue(key, out mepCurveType))
                {
                    return mepCurveType;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the category's types in dictionary order and returns the first one rated Suitable
        /// for bunruiGroupKey at once. Failing that, it returns the last one rated Enabled, because
        /// firstType is overwritten on each Enabled hit. Returns null if nothing qualifies or the
        /// category is absent.
        /// </summary>
        public MEPCurveType GetFirstMEPCurveType(BuiltInCategory category, string bunruiGroupKey)
        {
            Dictionary<string, MEPCurveType> mepCurveTypeDictionary;
            MEPCurveType firstType = null;

            if (loadMEPCurveTypes.TryGetValue(category, out mepCurveTypeDictionary))
            {
                foreach (MEPCurveType targetCurveType in mepCurveTypeDictionary.Values)
                {
                    ImportMappingSubSetItem.Appropriateness appropriateness = ImportMappingSubSetItem.GetMappingAppropriateness(bunruiGroupKey, targetCurveType);
                    if (appropriateness == ImportMappingSubSetItem.Appropriateness.Suitable)
                    {
                        return targetCurveType;
                    }
                    else if (appropriateness == ImportMappingSubSetItem.Appropriateness.Enabled)
                    {
                        firstType = targetCurveType;
                    }
                }
            }

            return firstType;
        }
    }

    /// <summary>
    /// Groups the document's MEPSystemType elements by BuiltInCategory and, within a category, by
    /// type name alone.
    /// </summary>
    public class LoadMEPSystemTypeCollection
    {
        Dictionary<BuiltInCategory, Dictionary<string, MEPSystemType>> loadMEPSystemTypes;

        public LoadMEPSystemTypeCollection(Autodesk.Revit.DB.Document document)
        {
            loadMEPSystemTypes = new Dictionary<BuiltInCategory, Dictionary<string, MEPSystemType>>();

            FilteredElementCollector mepCurveTypeCollector = new FilteredElementCollector(document);
            FilteredElementCollector loadMEPCurveTypeCollector = mepCurveTypeCollector.OfClass(typeof(MEPSystemType));

            foreach (MEPSystemType targetMEPSystemType in loadMEPCurveTypeCollector)
            {
                Category category = targetMEPSystemType.Category;
                for (; category.Parent != null; category = category.Parent) ;
                // As with curve types, the key comes from the integer id of the system type's own
                // Category.
                BuiltInCategory categoryId = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), ElementIdUtils.ToIntValue(targetMEPSystemType.Category.Id));

                Dictionary<string, MEPSystemType> mepSystemTypeDictionary = null;

                if (!loadMEPSystemTypes.TryGetValue(categoryId, out mepSystemTypeDictionary))
                {
                    mepSystemTypeDictionary = new Dictionary<string, MEPSystemType>();
                    loadMEPSystemTypes[categoryId] = mepSystemTypeDictionary;
                }

                string key = targetMEPSystemType.Name;
                // Duplicate names within one category collapse to the last system type collected.
                mepSystemTypeDictionary[key] = targetMEPSystemType;
            }
        }

        /// <summary>
        /// When the category exists, the stored inner dictionary itself is returned, so changes a
        /// caller makes to it alter this collection. An unknown category yields a new empty
        /// dictionary that is not stored.
        /// </summary>
        public Dictionary<string, MEPSystemType> GetMEPSystemTypes(BuiltInCategory category)
        {
            Dictionary<string, MEPSystemType> mepSystemTypeDictionary;

            if (!loadMEPSystemTypes.TryGetValue(category, out mepSystemTypeDictionary))
            {
                mepSystemTypeDictionary = new Dictionary<string, MEPSystemType>();
            }

            return mepSystemTypeDictionary;
        }

        /// <summary>
        /// Exact lookup by the item's FamilyCategory and TypeName; returns null when either level
        /// of the lookup misses.
        /// </summary>
        public MEPSystemType GetMEPSystemType(ImportMappingPurposeItem item)
        {
            Dictionary<string, MEPSystemType> mepSystemTypeDictionary = null;

            if (loadMEPSystemTypes.TryGetValue(item.FamilyCategory, out mepSystemTypeDictionary))
            {
                string key = item.TypeName;
                MEPSystemType mepSystemType;
                if (mepSystemTypeDictionary.TryGetValue(key, out mepSystemType))
                {
                    return mepSystemType;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns whichever system type the category's dictionary enumerates first, or null when
        /// the category is absent or has no entries.
        /// </summary>
        public MEPSystemType GetFirstMEPSystemType(BuiltInCategory category)
        {
            Dictionary<string, MEPSystemType> mepSystemTypeDictionary;

            if (loadMEPSystemTypes.TryGetValue(category, out mepSystemTypeDictionary))
            {
                foreach (MEPSystemType targetSystemType in mepSystemTypeDictionary.Values)
                {
                    return targetSystemType;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Indexes the document's loadable families by root category and then by family name;
    /// subclasses read loadFamilies directly.
    /// </summary>
    public class LoadFamilyCollection
    {
        protected Dictionary<BuiltInCategory, Dictionary<string, Family>> loadFamilies;

        public LoadFamilyCollection(Autodesk.Revit.DB.Document document)
        {
            loadFamilies = new Dictionary<BuiltInCategory, Dictionary<string, Family>>();

            FilteredElementCollector familyCollector = new FilteredElementCollector(document);
            FilteredElementCollector loadFamilyCollector = familyCollector.OfClass(typeof(Family));

            foreach (Family targetFamily in loadFamilyCollector)
            {
                // In-place families are skipped, so they can never be found by the lookups below.
                if (targetFamily.IsInPlace) continue;

                Category category = targetFamily.FamilyCategory;
                // Walks up to the top-level category, so a family whose category is a subcategory
                // is filed under its parent category.
                for (; category.Parent != null; category = category.Parent) ;
                BuiltInCategory categoryId = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), ElementIdUtils.ToIntValue(category.Id));
                Dictionary<string, Family> familyDictionary = null;
                if (!loadFamilies.TryGetValue(categoryId, out familyDictionary))
                {
                    familyDictionary = new Dictionary<string, Family>();
                    loadFamilies[categoryId] = familyDictionary;
                }
                // Families with the same name under the same root category overwrite each other,
                // so the last one collected is kept.
                familyDictionary[targetFamily.Name] = targetFamily;
            }
        }

        /// <summary>
        /// Only categories that had at least one family in the document, or got one through Add,
        /// appear here.
        /// </summary>
        public Dictionary<BuiltInCategory, Dictionary<string, Family>>.KeyCollection Categories
        {
            get { return loadFamilies.Keys; }
        }

        public Dictionary<string, Family>.ValueCollection GetFamilies(BuiltInCategory category)
        {
            Dictionary<string, Family> familyDictionary;

            if (!loadFamilies.TryGetValue(category, out familyDictionary))
            {
                familyDictionary = new Dictionary<string, Family>();
            }

            return familyDictionary.Values;
        }

        /// <summary>
        /// Searches across all categories by name; see GetFamily(string).
        /// </summary>
        public bool ContainsFamily(string familyName)
        {
            return GetFamily(familyName) != null;
        }

        public bool ContainsFamily(BuiltInCategory category, string familyName)
        {
            return GetFamily(category, familyName) != null;
        }

        public Family GetFamily(ImportMappingPartsItem item)
        {
            return GetFamily(item.FamilyCategory, item.FamilyName);
        }

        /// <summary>
        /// A null or empty name returns null before the dictionary lookup, which would otherwise
        /// throw on a null key.
        /// </summary>
        public Family GetFamily(BuiltInCategory category, string familyName)
        {
            if (string.IsNullOrEmpty(familyName)) return null;

            Dictionary<string, Family> familyDictionary;

            if (loadFamilies.TryGetValue(category, out familyDictionary))
            {
                Family family;
                if (familyDictionary.TryGetValue(familyName, out family))
                {
                    return family;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks every category in key enumeration order and returns the first family with that
        /// exact name. With the same name under two categories, which one is returned depends on
        /// that order.
        /// </summary>
        public Family GetFamily(string familyName)
        {
            if (string.IsNullOrEmpty(familyName)) return null;

            foreach (BuiltInCategory category in loadFamilies.Keys)
            {
                Dictionary<string, Family> familyDictionary;

                if (loadFamilies.TryGetValue(category, out familyDictionary))
                {
                    Family family;
                    if (familyDictionary.TryGetValue(familyName, out family))
                    {
                        return family;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the constructor, this takes the category straight from FamilyCategoryId without
        /// walking to the parent. It also keeps an existing entry with the same name instead of
        /// replacing it.
        /// </summary>
        public void Add(Family family)
        {
            BuiltInCategory category = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), ElementIdUtils.ToIntValue(family.FamilyCategoryId));
            Dictionary<string, Family> familyDictionary;
            if (!loadFamilies.TryGetValue(category, out familyDictionary))
            {
                familyDictionary = new Dictionary<string, Family>();
                loadFamilies[category] = familyDictionary;
            }

            if (!familyDictionary.ContainsKey(family.Name))
            {
                familyDictionary[family.Name] = family;
            }
        }
    }

    /// <summary>
    /// Adds a second index from a "FamilyGuid" value stored on each family through
    /// ImportSettings.FamilyGuidSchema.
    /// </summary>
    public class LoadFamilyCollectionWithGuid : LoadFamilyCollection
    {
        /// <summary>
        /// One stored GUID can map to several families, so each entry holds a list.
        /// </summary>
        private Dictionary<string, List<Family>> loadFamiliesOfGuid;

        public LoadFamilyCollectionWithGuid(Autodesk.Revit.DB.Document document) : base(document)
        {
            loadFamiliesOfGuid = new Dictionary<string, List<Family>>();

            FilteredElementCollector familyCollector = new FilteredElementCollector(document);

            // Built from the base class dictionaries, so it inherits their rules: in-place
            // families are excluded, and only one family per name per category is seen.
            foreach (Dictionary<string, Family> familyDictionary in loadFamilies.Values)
            {
                foreach (Family family in familyDictionary.Values)
                {
                    string partsGuid;
                    // Families for which GetValue reports no stored value are not indexed and
                    // cannot be found by GetFamilyAtGuid.
                    if (ImportSettings.FamilyGuidSchema.GetValue(family, "FamilyGuid", out partsGuid))
                    {
                        List<Family> familyList = null;

                        if (!loadFamiliesOfGuid.TryGetValue(partsGuid, out familyList))
                        {
                            familyList = new List<Family>();
                            loadFamiliesOfGuid[partsGuid] = familyList;
                        }

                        familyList.Add(family);
                    }
                }
            }
        }

        /// <summary>
        /// Revitのファミリを探す
        /// </summary>
        public Family GetFamilyAtGuid(string familyName, string guid)
        {
            // Finds the GUID's list, then returns the first family whose name contains familyName
            // as a case-sensitive substring. For example, "Valve" matches a family named
            // "Valve_50A". An empty familyName matches the first family with a non-empty name, and
            // an unknown GUID returns null.
            List<Family> familyList;
            if (!loadFamiliesOfGuid.TryGetValue(guid, out familyList)) return null;

            foreach (Family family in familyList)
            {
                if (string.IsNullOrEmpty(family.Name)) continue;
                if (family.Name.Contains(familyName)) return family;
            }

            return null;
        }
    }

    /// <summary>
    /// Maps each key schedule, identified by (category, key parameter name), to its dependent
    /// elements owned by that schedule view, keyed by element name.
    /// </summary>
    public class LoadViewScheduleParameterCollection
    {
        /// <summary>
        /// Inner dictionary maps an element's Name to its ElementId; GetValueElementId resolves a
        /// parameter's string value through it.
        /// </summary>
        Dictionary<Tuple<BuiltInCategory, string>, Dictionary<string, ElementId>> dictionary;

        public LoadViewScheduleParameterCollection(Autodesk.Revit.DB.Document document)
        {
            dictionary = new Dictionary<Tuple<BuiltInCategory, string>, Dictionary<string, ElementId>>();

            //既存ドキュメントからスケジュールを取得し、キースケジュールのスケジュールを取得する。
            //スケジュールの値を文字列として保存する
            FilteredElementCollector scheduleViewCollector = new FilteredElementCollector(document);
            FilteredElementCollector loadScheduleViewCollector = scheduleViewCollector.OfClass(typeof(ViewSchedule));

            foreach (ViewSchedule targetScheduleView in loadScheduleViewCollector)
            {
                string scheduleParameterName = "";
                // Reading KeyScheduleParameterName can throw for some schedules; those schedules
                // are skipped.
                try
                {
                    scheduleParameterName = targetScheduleView.KeyScheduleParameterName;
                }
                catch (Exception)
                {
                    continue;
                }

                // Schedules without a key parameter name are not key schedules for this purpose
                // and are skipped.
                if (string.IsNullOrEmpty(targetScheduleView.KeyScheduleParameterName))
                {
                    continue;
                }
                
                // The category comes from the schedule definition's CategoryId as is, with no walk
                // to a parent category.
                BuiltInCategory categoryId = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), ElementIdUtils.ToIntValue(targetScheduleView.Definition.CategoryId));

                Dictionary<string, ElementId> parameterStringValueDictionary = new Dictionary<string, ElementId>();

                // GetDependentElements with a null filter returns every dependent element; only
                // those whose OwnerViewId is this schedule are kept.
                IList<ElementId> scheduleIdList = targetScheduleView.GetDependentElements(null);
                foreach (var scheduleId in scheduleIdList)
                {
                    Element scheduleElement = document.GetElement(scheduleId);
                    if (scheduleElement.OwnerViewId != targetScheduleView.Id) continue;

                    // Elements sharing a name within one schedule overwrite each other, so the
                    // last id wins.
                    parameterStringValueDictionary[scheduleElement.Name] = scheduleId;
                }

                // A later schedule with the same category and key parameter name replaces an
                // earlier one's dictionary entirely.
                dictionary[new Tuple<BuiltInCategory, string>(categoryId, scheduleParameterName)] = parameterStringValueDictionary;
            }
        }

        /// <summary>
        /// Returns ElementId.InvalidElementId rather than null when there is no match, so callers
        /// test against InvalidElementId.
        /// </summary>
        public ElementId GetValueElementId(BuiltInCategory builtInCategory, string keyScheduleParameterName, string parameterStringValue)
        {
            Dictionary<string, ElementId> parameterStringValueDictionary;
            if (dictionary.TryGetValue(new Tuple<BuiltInCategory, string>(builtInCategory, keyScheduleParameterName), out parameterStringValueDictionary))
            {
                ElementId elementId = null;
                if (parameterStringValueDictionary.TryGetValue(parameterStringValue, out elementId))
                {
                    return elementId;
                }
            }

            return ElementId.InvalidElementId;
        }
    }

    /// <summary>
    /// Produces family cache files by running an external converter and syncing with it over a
    /// named pipe, one line message and one reply at a time.
    /// </summary>
    public class ImportFamilyManufacturerBimRv : ImportFamilyManufacturer
    {
        /// <summary>
        /// Per parts GUID: Item1 is set when the converter reports ManufacturerFamily and Item2 on
        /// SkipFamily. Both are manual reset, so they stay signaled for any later waiter.
        /// </summary>
        private Dictionary<string, Tuple<EventWaitHandle, EventWaitHandle>> waitEventDictionaryForBimRvManufacturer;
        private List<string> targetPartsGuids;

        /// <summary>
        /// Single-instance pipe; the reader and writer below wrap it and are used only by
        /// ServerTask after the connection is made.
        /// </summary>
        private NamedPipeServerStream pipeServer;
        private StreamReader processReader;
        private StreamWriter processWriter;
        private CancellationTokenSource serverCancelTokenSource;

        /// <summary>
        /// Only the main process forwards progress messages to OnUpdateProgress and OnEndProgress.
        /// </summary>
        private bool isMainProcess;

        /// <summary>
        /// Started is set once the server task is running. Finished is set on an "End" message that
        /// is not an error. Aborted is set when the converter exits before connecting, or when the
        /// server loop stops without Finished.
        /// </summary>
        private EventWaitHandle engineStartedEvent;
        private EventWaitHandle engineFinishedEvent;
        private EventWaitHandle engineAbortedEvent;

        private bool _isDisposed = false;

        /// <summary>
        /// Deletes the whole cache directory recursively; the flag keeps a second Dispose call from
        /// deleting it again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed) return;
            Directory.Delete(cachePath, true);
            _isDisposed = true;
            base.Dispose(disposing);
        }

        public ImportFamilyManufacturerBimRv(UIApplication uiApplication, string cachePath, string composer, string manufacturer)
            : base(uiApplication, cachePath, composer, manufacturer)
        {
            //メインスレッドが分析フェーズ、変換フェーズのときに、サブスレッドが変換を開始する場合
            //メインスレッドが終わるまで待てないので、開始にフラグを作る。
            waitEventDictionaryForBimRvManufacturer = new Dictionary<string, Tuple<EventWaitHandle, EventWaitHandle>>();
            engineStartedEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            engineFinishedEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            engineAbortedEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        }

        /// <summary>
        /// Returns false at once for a GUID that was not in the requested list. Otherwise it blocks
        /// until the family is produced, skipped, the engine finishes or it aborts. WaitAny reports
        /// the lowest signaled index, so a produced family wins even if Finished is also set, and
        /// only that case returns true and checks the file.
        /// </summary>
        protected override bool WaitForCreateCacheFile(string familyFileName, string partsGuid, ref bool isExistCache)
        {
            Tuple<EventWaitHandle, EventWaitHandle> eventPair;
            if (!waitEventDictionaryForBimRvManufacturer.TryGetValue(partsGuid, out eventPair)) return false;

            int index = WaitHandle.WaitAny(new WaitHandle[] { eventPair.Item1, eventPair.Item2, engineFinishedEvent, engineAbortedEvent });
            if (index != 0) return false;

            isExistCache = File.Exists(familyFileName);
            return true;
        }

        /// <summary>
        /// 変換対象の部材のガイドのリストを設定する
        /// </summary>
        public void SetTargetPartsGuids(List<string> targetPartsGuids)
        {
            // The list is stored by reference, so changes to it before StartBimRv are still seen
            // there.
            this.targetPartsGuids = targetPartsGuids;
        }

        /// <summary>
        /// BimRvを起動する
        /// </summary>
        /// <param name="isMainProcess">メインスレッドなら、trueで呼び出す</param>
        public bool StartBimRv(string bimRvExeFileName, string syrarioLinkFileName, string manufacturerTargetFilePath, bool isMainProcess)
        {
            //取得が必要な(まだキャッシュがない)部材一覧を作る。
            XmlDocument xmlDocument = new XmlDocument();
            // Starts an empty root element in a default namespace; each requested GUID becomes a
            // Family element with a PartsGuid attribute in that same namespace.
            xmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n" +
                                "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n" +
                                "</root>"
                                );

            XmlElement documentElement = xmlDocument.DocumentElement;

            foreach (string targetPartsGuid in targetPartsGuids)
            {
                // Wait handles are created here, before the converter starts, so other threads
                // calling WaitForCreateCacheFile find an entry for each requested GUID; a repeated
                // GUID gets a fresh pair.
                waitEventDictionaryForBimRvManufacturer[targetPartsGuid] = new Tuple<EventWaitHandle, EventWaitHandle>(new EventWaitHandle(false, EventResetMode.ManualReset), new EventWaitHandle(false, EventResetMode.ManualReset));
                XmlElement xmlElement = xmlDocument.CreateElement("Family", documentElement.NamespaceURI);
                if (xmlElement != null)
                {
                    documentElement.AppendChild(xmlElement);
                    xmlElement.SetAttribute("PartsGuid", targetPartsGuid);
                }
            }

            xmlDocument.Save(manufacturerTargetFilePath);

            // The command line is "-i" followed by four quoted paths: the link file, the target
            // XML, the mapping file and the parameter settings file. Debug settings append
            // -notskip and -log.
            string arguments = "-i \"" + syrarioLinkFileName + "\" \"" + manufacturerTargetFilePath + "\" \"" + ImportSettings.GetMappingFileName() + "\" \"" + ImportParametersSetting.GetFileName() + "\"";
            if (ImportSettings.StaticSettings.DebugIsBimRvNotSkipBugFamily)
            {
                arguments += " -notskip";
            }

            if (ImportSettings.StaticSettings.DebugIsBimRvOutputLogFile)
            {
                arguments += " -log";
            }

            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo(bimRvExeFileName, arguments);
            // A console window is shown by default. Hiding it needs both changes below, because
            // CreateNoWindow has no effect while UseShellExecute is true.
            processStartInfo.UseShellExecute = true;
            if (!ImportSettings.StaticSettings.DebugIsBimRvShowPrompt)
            {
                processStartInfo.CreateNoWindow = true;
                processStartInfo.UseShellExecute = false;
            }
            System.Diagnostics.Process converterProcess;
            // Process.Start throws when the executable cannot be started; that case returns false
            // without signaling any engine event.
            try
            {
                converterProcess = System.Diagnostics.Process.Start(processStartInfo);
            }
            catch (Exception) //プロセスが存在しない場合は例外になる。
            {
                return false;
            }

            try
            {
                // The pipe is named after the target file's base name, so a target file
                // "target.xml" gives the pipe name "target".
                string name = Path.GetFileNameWithoutExtension(manufacturerTargetFilePath);
                // Only one client instance is allowed. The wait ends when the converter connects
                // or when the converter process exits without connecting.
                pipeServer = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                // Connects asynchronously so the wait can also end when the converter exits before
                // ever connecting.
                IAsyncResult connectResult = pipeServer.BeginWaitForConnection(null, null);
                ManualResetEvent processExited = new ManualResetEvent(false);
                // Wraps the process handle, which becomes signaled when the process exits;
                // ownsHandle false keeps the event from closing the Process object's handle.
                processExited.SafeWaitHandle = new SafeWaitHandle(converterProcess.Handle, false);
                int connectIndex = WaitHandle.WaitAny(new WaitHandle[] { connectResult.AsyncWaitHandle, processExited });
                // Index 1 means the process exited first: the pipe is closed and Aborted set, so
                // waiters in WaitForCreateCacheFile return false.
                if (connectIndex != 0)
                {
                    pipeServer.Close();
                    engineAbortedEvent.Set();
                    return false;
                }
                pipeServer.EndWaitForConnection(connectResult);
                processReader = new StreamReader(pipeServer);
                processWriter = new StreamWriter(pipeServer);
            }
            catch (Exception)
            {
                return false;
            }

            // Stored before the task starts, because ServerTask reads it on every progress
            // message.
            this.isMainProcess = isMainProcess;
            Action<object> serverAction = ServerTask;
            TaskCreationOptions serverOption = TaskCreationOptions.LongRunning;
            serverCancelTokenSource = new CancellationTokenSource();
            // LongRunning gives the blocking ReadLine loop its own thread. The token only stops
            // the task from starting if it is already cancelled; cancellation is otherwise
            // observed inside the loop.
            Task serverTask = new Task(serverAction, 0, serverCancelTokenSource.Token, serverOption);
            serverTask.Start();

            // Set only after the server task is running, so IsStartedEngine reports true only once
            // messages can be handled.
            engineStartedEvent.Set();
            return true;
        }

        /// <summary>
        /// 途中でBimRvを停止する
        /// </summary>
        public bool CancelBimRv()
        {
            // Nothing was started, so there is nothing to cancel.
            if (serverCancelTokenSource == null) return true;
            // Cancel does not interrupt ReadLine: the converter learns of it from the "Cancel"
            // reply to its next message. The call then blocks until Finished or Aborted and
            // returns true only for Finished.
            serverCancelTokenSource.Cancel();

            int index = WaitHandle.WaitAny(new WaitHandle[] { engineFinishedEvent, engineAbortedEvent });
            if (index != 0) return false;
            return true;
        }

        public bool IsStartedEngine()
        {
            // WaitOne(0) polls the event without blocking.
            if (engineStartedEvent.WaitOne(0)) return true;
            return false;
        }

        public bool IsAbortedEngine()
        {
            if (engineAbortedEvent.WaitOne(0)) return true;
            return false;
        }

        /// <summary>
        /// Runs the message protocol: each received line is "Command|arg" and gets exactly one
        /// reply line. A null or empty line, meaning the pipe closed, ends the loop. The task
        /// parameter is not used.
        /// </summary>
        private void ServerTask(object param)
        {
            try
            {
            while (pipeServer.IsConnected)
            {
                string recvMessage = processReader.ReadLine();
                if (string.IsNullOrEmpty(recvMessage)) break;

                string[] messageParts = recvMessage.Split('|');
                if (messageParts.Length < 1) continue;

                // "ManufacturerFamily|<guid>" sets Item1, so WaitForCreateCacheFile returns true;
                // "SkipFamily|<guid>" sets Item2, so it returns false. Unknown GUIDs are ignored
                // but still get a reply.
                if (messageParts[0] == "ManufacturerFamily" || messageParts[0] == "SkipFamily")
                {
                    if (messageParts.Length >= 2)
                    {
                        string partsGuid = messageParts[1];
                        Tuple<EventWaitHandle, EventWaitHandle> eventPair;

                        if (waitEventDictionaryForBimRvManufacturer.TryGetValue(partsGuid, out eventPair))
                        {
                            if (messageParts[0] == "SkipFamily") eventPair.Item2.Set();
                            else eventPair.Item1.Set();
                        }
                    }
                }
                else if (messageParts[0] == "SetProgressValue")
                {
                    // The converter's value is scaled by ten before reporting; for example
                    // "SetProgressValue|7" becomes OnUpdateProgress(70).
                    if (messageParts.Length >= 2 && isMainProcess)
                    {
                        OnUpdateProgress(StringConvert.ToInt32(messageParts[1]) * 10);
                    }
                }
                else if (messageParts[0] == "SetFinishedReadLinkFile")
                {
                    // Marks the end of the progress display for the link-file reading stage; only
                    // the main process reacts.
                    if (isMainProcess)
                    {
                        OnEndProgress();
                    }
                }
                else if (messageParts[0] == "End")
                {
                    // Only "End|<anything but Error>" marks success. A bare "End" or "End|Error"
                    // leaves Finished unset, so the check after the loop sets Aborted.
                    if (messageParts.Length >= 2 && messageParts[1] != "Error")
                    {
                        engineFinishedEvent.Set();
                    }
                }

                // Each message gets "Cancel" once CancelBimRv has requested it, and "OK"
                // otherwise.
                if (serverCancelTokenSource.IsCancellationRequested) processWriter.WriteLine("Cancel");
                else processWriter.WriteLine("OK");
                // Flushed after each reply, because the StreamWriter buffers and the converter
                // would otherwise not receive it.
                processWriter.Flush();
            }
            }
            catch (IOException)
            {
            }

            //キャンセルとかエラーで終了したらエラーフラグを立てる。
            if (!engineFinishedEvent.WaitOne(0))
            {
                // Reached after a normal loop exit or a swallowed IOException. Without a
                // successful End, Aborted is set so WaitForCreateCacheFile and CancelBimRv stop
                // waiting.
                engineAbortedEvent.Set();
            }
        }
    }
}
