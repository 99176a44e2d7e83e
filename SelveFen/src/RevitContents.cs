/*
 * Collects a Revit model's categories, levels, grids, rooms, MEP system types, systems, families,
 * elements, geometry parts and connector linkages into id-keyed tables, then writes them in a
 * fixed order to a binary stream. The instance Add methods turn Revit API objects into the
 * program's own records, convert feet to millimetres with 304.8, shift by ExternalOffset when it
 * is set, and skip ids already stored. A static currentContents reference, set by the constructor
 * or by SetCurrentContents, points the static helpers at one active instance during export. Those
 * helpers add parts, linkages, MEP systems and family types, and answer hidden-category, system,
 * wall-sweep and opening lookups. The tables those lookups read must be filled before the helpers
 * that read them run, and Write emits categories first and elements last, with the MEP sections
 * only from format version 2 on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using DotCAD.Math;
using Point = DotCAD.Math.Point;

namespace SelveFen
{
    // 一個輸出作業的集合
    public class RevitContents
    {
        /// <summary>
        /// Result codes numbered 0 to 3 in declaration order, with Success as zero.
        /// </summary>
        public enum LoadErrorNo
        {
            Success = 0,    // 成功
            Cancel,         // 中止
            InvalidHeader,  // 檔頭不正確
            InvalidVersion  // 版本不正確
        }

        public const int FileFormatVersion_1 = 1;   // SelveFen 0.1.x 的檔案格式版本
        public const int FileFormatVersion_2 = 2;   // SelveFen 0.2.x 的檔案格式版本
        /// <summary>
        /// 0x0201 is 513, so a check such as version &gt;= FileFormatVersion_2 in Write treats it
        /// as newer than version 2.
        /// </summary>
        public const int FileFormatVersion_2_1 = 0x0201; // SelveFen 0.2.1 的檔案格式版本

        // 資料區
        private Dictionary<int, RevitCategory> categories;
        /// <summary>
        /// These tables, like categories above, are keyed by the Revit id's IntegerValue, and each
        /// Add method checks the key first, so an element seen twice is stored once.
        /// </summary>
        private Dictionary<int, RevitLevel> levels;
        private Dictionary<int, RevitGrid> grids;
        private Dictionary<int, RevitRoom> rooms;
        private Dictionary<int, RevitMEPSystemType> mepSystemTypes;
        private Dictionary<int, RevitMEPSystem> mepSystems;
        private Dictionary<int, RevitMEPFamily> mepFamilies;
        private RevitElements elements;
        private RevitPartsCollection partsCollection; // 更新 RevitPartsCollection 的時後也要更新 RevitConnectorLinkages
        private RevitConnectorLinkages connectorLinkages;

        // 運作用
        private Dictionary<string, bool> hiddenCategories;
        /// <summary>
        /// Maps an element's integer id to the first MEP system registered for it by
        /// AddElementOfSystem; GetMEPSystem reads it.
        /// </summary>
        private Dictionary<int, MEPSystem> systemOfElements;
        private Dictionary<string, string> idsOfConnectors;
        private Dictionary<string, int> newConnectorNumbers;
        /// <summary>
        /// Keys have the form "category name|family name" and values are the id of the matching
        /// record in mepFamilies, so element types that are not family symbols can find the record
        /// made for a family.
        /// </summary>
        private Dictionary<string, int> idsOfFamilyNames;
        /// <summary>
        /// Integer family id to the Revit ElementId, filled only for families registered with a
        /// part-type parameter.
        /// </summary>
        private Dictionary<int, ElementId> saveMepFamilyIDs;
        /// <summary>
        /// Wall id to the ids of the wall sweeps that cut it, filled by AddWallSweep.
        /// </summary>
        private Dictionary<ElementId, List<ElementId>> wallSweepsByWall;
        /// <summary>
        /// Host id to the ids of the openings it hosts, filled by AddOpening.
        /// </summary>
        private Dictionary<ElementId, List<ElementId>> openingsByFrame;
        /// <summary>
        /// Added after the 304.8 scaling, so it is in the same millimetre units as the converted
        /// values; when IsEmpty is true nothing is moved, and levels use only its Z.
        /// </summary>
        public Point ExternalOffset;

        private int contentsID;

        /// <summary>
        /// Every static method reads and writes this instance; while it is null they return without
        /// effect or with false, 0, null or empty defaults.
        /// </summary>
        private static RevitContents currentContents = null;

        // 建構函式
        public RevitContents(int contentsID)
        {
            this.categories = new Dictionary<int, RevitCategory>();
            this.levels = new Dictionary<int, RevitLevel>();
            this.grids = new Dictionary<int, RevitGrid>();
            this.rooms = new Dictionary<int, RevitRoom>();
            this.mepSystemTypes = new Dictionary<int, RevitMEPSystemType>();
            this.mepSystems = new Dictionary<int, RevitMEPSystem>();
            this.mepFamilies = new Dictionary<int, RevitMEPFamily>();
            this.elements = new RevitElements();
            this.partsCollection = new RevitPartsCollection();
            this.connectorLinkages = new RevitConnectorLinkages();

            // 運作用
            this.contentsID = contentsID;
            // Building an instance makes it the active one at once, replacing any earlier instance
            // for the static helpers.
            currentContents = this;
            this.hiddenCategories = new Dictionary<string, bool>();
            this.systemOfElements = new Dictionary<int, MEPSystem>();
            this.idsOfConnectors = new Dictionary<string, string>();
            this.newConnectorNumbers = new Dictionary<string, int>();
            this.idsOfFamilyNames = new Dictionary<string, int>();
            this.wallSweepsByWall = new Dictionary<ElementId, List<ElementId>>();
            this.openingsByFrame = new Dictionary<ElementId, List<ElementId>>();
            this.saveMepFamilyIDs = new Dictionary<int, ElementId>();
        }

        // 運作用用
        public Dictionary<int, ElementId> SaveMepFamilyIDs
        {
            // Returns the live dictionary itself, so callers see later additions and can change
            // it.
            get { return this.saveMepFamilyIDs; }
        }

        // 存取機
        public Dictionary<int, RevitCategory> Categories
        {
            // These accessors also return the live tables, not copies.
            get { return this.categories; }
        }
        public Dictionary<int, RevitLevel> Levels
        {
            get { return this.levels; }
        }
        public Dictionary<int, RevitGrid> Grids
        {
            get { return this.grids; }
        }
        public Dictionary<int, RevitRoom> Rooms
        {
            get { return this.rooms; }
        }
        public Dictionary<int, RevitMEPSystemType> MEPSystemTypes
        {
            get { return this.mepSystemTypes; }
        }
        public Dictionary<int, RevitMEPSystem> MEPSystems
        {
            get { return this.mepSystems; }
        }
        public Dictionary<int, RevitMEPFamily> MEPFamilies
        {
            get { return this.mepFamilies; }
        }
        public RevitElements Elements
        {
            get { return this.elements; }
        }
        public RevitConnectorLinkages ConnectorLinkages
        {
            get { return this.connectorLinkages; }
        }
        /// <summary>
        /// IndexerName gives the indexer the name Parts in languages that call indexers by name;
        /// the lookup is handed to the parts collection.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Parts")]
        public RevitParts this[int partsID]
        {
            get { return this.partsCollection[partsID]; }
        }
        public int PartsCollectionCount
        {
            get { return this.partsCollection.Count; }
        }
        public int ContentsID
        {
            get { return this.contentsID; }
        }

        // 靜態方法
        public static void SetCurrentContents(RevitContents contents)
        {
            // Points the static helpers at another instance, or turns them off with null.
            currentContents = contents;
        }

        /// <summary>
        /// Registers a category once by integer id, naming it with its full ancestor path. A null
        /// category, a null id or an invalid id is ignored.
        /// </summary>
        public void AddCategory(Category category)
        {
            if (category == null) return;
            if (category.Id == null) return;
            if (category.Id == ElementId.InvalidElementId) return;

            if (this.categories.ContainsKey(category.Id.IntegerValue)) return;

            RevitCategory revitCategory = new RevitCategory();
            revitCategory.ID = category.Id.IntegerValue;
            revitCategory.Name = category.Name;

            Category parentCategory = category.Parent;
            // Prepends each ancestor's name: for grandparent A, parent B and category C the name
            // goes C, then B-C, then A-B-C.
            while (parentCategory != null)
            {
                revitCategory.Name = parentCategory.Name + "-" + revitCategory.Name;
                parentCategory = parentCategory.Parent;
            }

            revitCategory.CategoryType = category.CategoryType.ToString();
            // For a subcategory the BuiltInCategory text comes from the parent's id; casting an id
            // with no enum member makes ToString give the number as text.
            if (category.Parent != null)
            {
                revitCategory.BuiltInCategory = ((BuiltInCategory)category.Parent.Id.IntegerValue).ToString();
            }
            else
            {
                revitCategory.BuiltInCategory = ((BuiltInCategory)category.Id.IntegerValue).ToString();
            }

            // Two names from the language resources get a suffix; the comparison uses the full
            // path name built above.
            if (revitCategory.Name == LanguageText.RevitContents.CategoryName01)
            {
                revitCategory.Name = revitCategory.Name + LanguageText.RevitContents.CategoryAddName01;
            }
            else if (revitCategory.Name == LanguageText.RevitContents.CategoryName02)
            {
                revitCategory.Name = revitCategory.Name + LanguageText.RevitContents.CategoryAddName02;
            }

            this.categories.Add(revitCategory.ID, revitCategory);
        }

        /// <summary>
        /// Stores a level with its elevation in millimetres; e.g. 10 ft becomes 3048 mm, and with
        /// an ExternalOffset Z of 500 it becomes 3548.
        /// </summary>
        public void AddLevel(Level level)
        {
            if (level == null) return;

            if (this.levels.ContainsKey(level.Id.IntegerValue)) return;

            RevitLevel revitLevel = new RevitLevel();
            revitLevel.ID = level.Id.IntegerValue;
            revitLevel.Name = level.Name;
            revitLevel.Elevation = level.Elevation * 304.8; // 304.8 是由英尺轉換為公厘的係數
            if (!this.ExternalOffset.IsEmpty())
            {
                revitLevel.Elevation = this.ExternalOffset.Z + revitLevel.Elevation;
            }

            this.levels.Add(revitLevel.ID, revitLevel);
        }

        /// <summary>
        /// Grids without a curve are skipped, while a grid whose curve is neither a line nor an arc
        /// is still stored, with a null Curve.
        /// </summary>
        public void AddGrid(Grid grid)
        {
            if (grid == null) return;
            if (grid.Curve == null) return;

            if (this.grids.ContainsKey(grid.Id.IntegerValue)) return;

            RevitGrid revitGrid = new RevitGrid();
            revitGrid.ID = grid.Id.IntegerValue;
            revitGrid.CategoryID = grid.Category.Id.IntegerValue;
            revitGrid.Name = grid.Name;
            // The grid's category is registered so that the written category table covers it.
            AddCategory(grid.Category);

            // 只支援直線及圓弧兩種類型的軸線
            if (typeof(Line).IsInstanceOfType(grid.Curve))
            {
                RevitLine revitLine = RevitLine.Create((Line)grid.Curve);
                if (revitLine != null)
                {
                    revitLine.Shape.Swap(); // 主從相反
                }
                revitGrid.Curve = revitLine;
            }
            else if (typeof(Arc).IsInstanceOfType(grid.Curve))
            {
                revitGrid.Curve = RevitArc.Create((Arc)grid.Curve);
            }

            // GridType 可能為 null
            if (grid.GridType != null)
            {
                // The END1 and END2 symbolic parameters set the start and end balloons, and any
                // nonzero integer counts as shown; a missing parameter leaves that flag at its
                // default.
                Parameter param = grid.GridType.get_Parameter(BuiltInParameter.GRID_END1_IS_SYMBOLIC);
                if (param != null)
                {
                    revitGrid.StartBalloon = (param.AsInteger() != 0);
                }
                param = grid.GridType.get_Parameter(BuiltInParameter.GRID_END2_IS_SYMBOLIC);
                if (param != null)
                {
                    revitGrid.EndBalloon = (param.AsInteger() != 0);
                }
            }

            if (!this.ExternalOffset.IsEmpty())
            {
                Point p = this.ExternalOffset;
                // Curve is null for unsupported curve types, so the move is guarded.
                if (revitGrid.Curve != null) revitGrid.Curve.Move(p);
            }

            this.grids.Add(revitGrid.ID, revitGrid);
        }

        /// <summary>
        /// Stores a room with its location point scaled to millimetres, its name taken from
        /// ROOM_NAME when that exists, and its outline taken from a swept polyface of its closed
        /// shell.
        /// </summary>
        public void AddRoom(Room room)
        {
            if (room == null) return;

            if (this.rooms.ContainsKey(room.Id.IntegerValue)) return;

            RevitRoom revitRoom = new RevitRoom();

            revitRoom.ID = room.Id.IntegerValue;
            revitRoom.CategoryID = room.Category.Id.IntegerValue;
            revitRoom.Name = room.Name;
            revitRoom.LevelID = room.LevelId.IntegerValue;

            LocationPoint lp = room.Location as LocationPoint;
            if (lp != null)
            {
                // 公厘
                Point point = RevitPrimitive.CreatePoint(lp.Point) * 304.8;
                revitRoom.Point = point;
            }

            // When present, this parameter's string replaces the name read from room.Name above.
            Parameter param = room.get_Parameter(BuiltInParameter.ROOM_NAME);
            if (param != null)
            {
                revitRoom.Name = param.AsString();
            }

            GeometryElement gIter = room.ClosedShell;
            if (gIter != null)
            {
                // If the shell holds several solids, each one overwrites EdgeLoop, so the last
                // solid that yields a polyface wins.
                foreach (GeometryObject obj in gIter)
                {
                    Solid solid = obj as Solid;
                    if (solid == null) continue;
                    // The sweep uses X as the right direction and Z as the orientation, with the
                    // room point as its reference.
                    Point rgt = Point.XVector, ort = Point.ZVector;
                    // 這層樓要掃多高就會取得多高
                    Polyface polyface = RevitPrimitive.GetSweptPolyface(solid, ort, rgt, revitRoom.Point, false);
                    if (polyface != null)
                    {
                        revitRoom.EdgeLoop = polyface.GetPoints();
                    }
                }
            }

            // Height and base offset use the same factor; the base offset raises the stored point,
            // e.g. a 2 ft offset adds 609.6 mm to Z.
            revitRoom.Height = room.UnboundedHeight * 304.8; // 304.8 是由英尺轉換為公厘的係數
            revitRoom.Point.Z = revitRoom.Point.Z + room.BaseOffset * 304.8; // 304.8 是由英尺轉換為公厘的係數

            if (!this.ExternalOffset.IsEmpty())
            {
                // The offset is applied after every unit conversion, so it is added in
                // millimetres.
                revitRoom.Move(this.ExternalOffset);
            }

            this.rooms.Add(revitRoom.ID, revitRoom);
            AddCategory(room.Category);
        }

        /// <summary>
        /// Only piping and mechanical system types are recorded; any other type returns before its
        /// category is registered.
        /// </summary>
        public void AddMEPSystemType(MEPSystemType mepSystemType)
        {
            if (mepSystemType == null) return;

            if (this.mepSystemTypes.ContainsKey(mepSystemType.Id.IntegerValue)) return;

            RevitMEPSystemType revitMEPSystemType;
            if (typeof(PipingSystemType).IsInstanceOfType(mepSystemType))
            {
                revitMEPSystemType = new RevitPipingSystemType();
            }
            else if (typeof(MechanicalSystemType).IsInstanceOfType(mepSystemType))
            {
                revitMEPSystemType = new RevitMechanicalSystemType();
            }
            else
            {
                // 認不得的類型
                return;
            }

            revitMEPSystemType.ID = mepSystemType.Id.IntegerValue;
            revitMEPSystemType.CategoryID = mepSystemType.Category.Id.IntegerValue;
            revitMEPSystemType.Name = mepSystemType.Name;
            revitMEPSystemType.SystemClassification = mepSystemType.SystemClassification.ToString();
            revitMEPSystemType.Parameters = RevitElement.GetRevitParameters(mepSystemType);

            this.mepSystemTypes.Add(revitMEPSystemType.ID, revitMEPSystemType);
            AddCategory(mepSystemType.Category);
        }

        /// <summary>
        /// Conversion is left to RevitElement.CreateElement; a null result stores nothing and
        /// registers no category.
        /// </summary>
        public void AddElement(Element element, uint version)
        {
            RevitElement revitElement = RevitElement.CreateElement(element, version);
            if (revitElement != null)
            {
                AddCategory(element.Category);
                // MEP curves also register their system's category, so the category table covers
                // the system an element refers to.
                if (typeof(MEPCurve).IsInstanceOfType(element))
                {
                    MEPCurve mepCurve = (MEPCurve)element;
                    if (mepCurve.MEPSystem != null)
                    {
                        AddCategory(mepCurve.MEPSystem.Category);
                    }
                }
                if (!this.ExternalOffset.IsEmpty())
                {
                    revitElement.Move(this.ExternalOffset);
                }
                this.elements.Add(revitElement);
            }
        }

        /// <summary>
        /// The first system given for an element is kept, and later calls for the same id are
        /// ignored.
        /// </summary>
        public void AddElementOfSystem(Element element, MEPSystem mepSystem)
        {
            int id = element.Id.IntegerValue;
            if (!this.systemOfElements.ContainsKey(id))
            {
                this.systemOfElements[id] = mepSystem;
            }
        }

        /// <summary>
        /// The input maps a category key to a visibility flag; only entries set to false are
        /// recorded as hidden, and no hidden entry is ever cleared here.
        /// </summary>
        public void InitializeHiddenCategories(Dictionary<string, bool> dic)
        {
            foreach (string categoryName in dic.Keys)
            {
                if (! dic[categoryName])
                {
                    this.hiddenCategories[categoryName] = true;
                }
            }
        }

        /// <summary>
        /// Only categories whose visibility the view controls and which are hidden in it are
        /// recorded. Keys are built in the same form that IsHiddenCategory uses for its lookup.
        /// </summary>
        public void InitializeHiddenCategories(View exportView, List<Category> categories)
        {
            foreach (Category category in categories)
            {
                if (category.get_AllowsVisibilityControl(exportView) && !category.get_Visible(exportView))
                {
                    string parentCategoryName;
                    if (category.Parent != null)
                    {
                        // Example key: a category with a positive id named Pumps under a parent
                        // with a positive id named Equipment gives "(Equipment)\(Pumps)"; negative
                        // ids use the BuiltInCategory name without brackets.
                        parentCategoryName = (category.Parent.Id.IntegerValue < 0 ? ((BuiltInCategory)category.Parent.Id.IntegerValue).ToString() : "(" + category.Parent.Name + ")")
                            + "\\" + (category.Id.IntegerValue < 0 ? ((BuiltInCategory)category.Id.IntegerValue).ToString() : "(" + category.Name + ")");
                    }
                    else
                    {
                        parentCategoryName = category.Id.IntegerValue < 0 ? ((BuiltInCategory)category.Id.IntegerValue).ToString() : "(" + category.Name + ")";
                    }
                    this.hiddenCategories[parentCategoryName] = true;
                }
            }
        }

        /// <summary>
        /// Opens the family for editing and adds the name of each family loaded inside it to
        /// PropertyCandidates, under that family's category id. Does nothing unless the family is
        /// already in mepFamilies, so AddMEPElementType must run first; a second call appends the
        /// names again.
        /// </summary>
        public void SetFamilyPropertyCandidates(Document document, ElementId elementId)
        {
            Family targetFamily = document.GetElement(elementId) as Family;
            if (targetFamily == null) return;

            RevitMEPFamily revitFamily;
            if (!this.mepFamilies.TryGetValue(elementId.IntegerValue, out revitFamily)) return;

            try
            {
                using (Document familyDoc = document.EditFamily(targetFamily))
                {
                    if (familyDoc != null && familyDoc.IsFamilyDocument)
                    {
                        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(familyDoc);
                        filteredElementCollector = filteredElementCollector.OfClass(typeof(Family));

                        foreach (Element element in filteredElementCollector)
                        {
                            Family family = element as Family;
                            if (family == null) continue;

                            List<string> candidateTypeNames;
                            if (!revitFamily.PropertyCandidates.TryGetValue(family.FamilyCategoryId.IntegerValue, out candidateTypeNames))
                            {
                                candidateTypeNames = new List<string>();
                                revitFamily.PropertyCandidates[family.FamilyCategoryId.IntegerValue] = candidateTypeNames;
                                // The first time a category id appears, its category is registered
                                // through the static current instance, which is this one only
                                // while no other has been made current.
                                currentContents.AddCategory(family.FamilyCategory);
                            }

                            candidateTypeNames.Add(family.Name);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 無法編輯家族時就略過
            }
        }

        /// <summary>
        /// Rebuilds the key that InitializeHiddenCategories(View, ...) stores and returns the
        /// recorded flag; an unknown key or a missing current instance gives false.
        /// </summary>
        public static bool IsHiddenCategory(Category category)
        {
            if (currentContents == null) return false;

            string categoryName = "";

            if (category.Parent != null)
            {
                if (category.Parent.Id.IntegerValue < 0)
                {
                    categoryName = ((BuiltInCategory)category.Parent.Id.IntegerValue).ToString();
                }
                else
                {
                    categoryName = "(" + category.Parent.Name + ")";
                }
            }

            // The separator is added only after a parent part, so a top-level category key has no
            // leading backslash.
            if (!string.IsNullOrEmpty(categoryName))
            {
                categoryName = categoryName + "\\";
            }

            if (category.Id.IntegerValue < 0)
            {
                categoryName = categoryName + ((BuiltInCategory)category.Id.IntegerValue).ToString();
            }
            else
            {
                categoryName = categoryName + "(" + category.Name + ")";
            }

            bool result = false;
            if (!(currentContents.hiddenCategories.TryGetValue(categoryName, out result)))
                return false;
            else
                return result;
        }

        /// <summary>
        /// Returns 0 without storing when there is no current instance or the parts hold no
        /// geometry; otherwise returns what the collection's AddToDictionary returns.
        /// </summary>
        public static int AddParts(RevitParts parts)
        {
            if (currentContents == null) return 0;
            if (parts.Geometries.Count == 0) return 0;
            return currentContents.partsCollection.AddToDictionary(parts);
        }

        /// <summary>
        /// Stored under its ConnectorID in the current instance's linkages; ignored when there is
        /// no current instance.
        /// </summary>
        public static void AddConnectorLinkage(RevitConnectorLinkage connectorLinkage)
        {
            if (currentContents != null)
            {
                currentContents.connectorLinkages[connectorLinkage.ConnectorID] = connectorLinkage;
            }
        }

        /// <summary>
        /// Records each piping, mechanical and electrical system once per id, then registers its
        /// category and, through AddMEPSystemType, its type, which is kept only if it is a piping
        /// or mechanical type.
        /// </summary>
        public static void AddMEPSystem(MEPSystem mepSystem)
        {
            if (currentContents == null) return;
            if (mepSystem == null) return;

            if (currentContents.mepSystems.ContainsKey(mepSystem.Id.IntegerValue)) return;

            RevitMEPSystem revitMEPSystem;
            if (typeof(PipingSystem).IsInstanceOfType(mepSystem))
            {
                revitMEPSystem = new RevitPipingSystem();
            }
            else if (typeof(MechanicalSystem).IsInstanceOfType(mepSystem))
            {
                revitMEPSystem = new RevitMechanicalSystem();
            }
            else if (typeof(ElectricalSystem).IsInstanceOfType(mepSystem))
            {
                revitMEPSystem = new RevitElectricalSystem();
            }
            else
            {
                // 認不得的類型
                return;
            }

            revitMEPSystem.ID = mepSystem.Id.IntegerValue;
            revitMEPSystem.SystemTypeID = mepSystem.GetTypeId().IntegerValue;
            revitMEPSystem.Name = mepSystem.Name;

            // Electrical systems also keep the text of their system type enum.
            if (typeof(ElectricalSystem).IsInstanceOfType(mepSystem))
            {
                ((RevitElectricalSystem)revitMEPSystem).ElectricalSystemType = ((ElectricalSystem)mepSystem).SystemType.ToString();
            }

            currentContents.mepSystems.Add(revitMEPSystem.ID, revitMEPSystem);
            currentContents.AddCategory(mepSystem.Category);

            // The type is fetched by type id from the system's own document.
            MEPSystemType systemType = mepSystem.Document.GetElement(mepSystem.GetTypeId()) as MEPSystemType;
            if (systemType != null)
            {
                currentContents.AddMEPSystemType(systemType);
            }
        }

        /// <summary>
        /// An element type that is a FamilySymbol registers its family once, with all type names
        /// and the parameters read from an instance. Any other element type goes into a record
        /// grouped by category name and family name, with part type Unknown.
        /// </summary>
        private static void AddMEPElementType(ElementType elementType, FamilyInstance mepInstance, List<ElementId> exportLevels)
        {
            if (currentContents == null) return;
            if (elementType == null) return;

            Family revitFamily = null;
            if (typeof(FamilySymbol).IsInstanceOfType(elementType))
            {
                revitFamily = ((FamilySymbol)elementType).Family;
            }
            if (revitFamily != null)
            {
                // A family already registered is not visited again, so its type names and
                // properties come from the first call only.
                if (!currentContents.mepFamilies.ContainsKey(revitFamily.Id.IntegerValue))
                {
                    Parameter param = revitFamily.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
                    // A family without the part-type parameter is not recorded at all.
                    if (param != null)
                    {
                        RevitMEPFamily mepFamily = new RevitMEPFamily();
                        mepFamily.ID = revitFamily.Id.IntegerValue;
                        mepFamily.CategoryID = revitFamily.FamilyCategoryId.IntegerValue;
                        mepFamily.Name = revitFamily.Name;
                        mepFamily.PartType = ((PartType)param.AsInteger()).ToString();

                        // Every symbol of the family is listed, not only the one passed in.
                        foreach (ElementId elementTypeId in revitFamily.GetFamilySymbolIds())
                        {
                            FamilySymbol mepType = revitFamily.Document.GetElement(elementTypeId) as FamilySymbol;
                            if (mepType != null)
                            {
                                mepFamily.TypeNames[mepType.Id.IntegerValue] = mepType.Name;
                            }
                        }

                        currentContents.saveMepFamilyIDs[revitFamily.Id.IntegerValue] = revitFamily.Id;

                        // 建立測試元件, 並取得嵌套屬性

                        // 因為不能在公開元件進行編輯, 因此需要建立 SubTransaction 物件
                        SubTransaction subTransaction = new SubTransaction(revitFamily.Document);
                        // The Revit API allows a sub-transaction only inside an open transaction,
                        // so the caller must have one running on this document; it is rolled back
                        // on every path, so no test instance created below stays in the model.
                        subTransaction.Start();
                        try
                        {
                            // With no instance given and export levels present, the first active
                            // symbol is placed at the origin on the first export level; with no
                            // active symbol or no levels, no properties are read but the family is
                            // still recorded.
                            if (mepInstance == null)
                            {
                                // 由於 ElementType 不見有可能取出 Document 物件, 因此需要建立測試元件 (知道 ElementType 所屬的文件後才能建立 FamilyInstance)
                                if (exportLevels != null && exportLevels.Count > 0)
                                {
                                    FamilySymbol symbol = null;
                                    foreach (ElementId elementTypeId in revitFamily.GetFamilySymbolIds())
                                    {
                                        FamilySymbol mepType = revitFamily.Document.GetElement(elementTypeId) as FamilySymbol;
                                        if (mepType != null)
                                        {
                                            if (mepType.IsActive)
                                            {
                                                symbol = mepType;
                                                break;
                                            }
                                        }
                                    }
                                    if (symbol != null)
                                    {
                                        mepInstance = revitFamily.Document.Create.NewFamilyInstance(new XYZ(), symbol, revitFamily.Document.GetElement(exportLevels[0]), StructuralType.NonStructural);
                                    }
                                }
                            }

                            // 建立測試元件後再進行一次檢查 (沒有測試元件就不取得屬性)
                            if (mepInstance != null)
                            {
                                // Parameters with no definition or with an empty name are dropped.
                                foreach (Parameter prop in ((Element)mepInstance).GetOrderedParameters())
                                {
                                    if (prop.Definition != null)
                                    {
                                        RevitMEPFamily.PropertyInfo mepPropInfo = new RevitMEPFamily.PropertyInfo();
                                        mepPropInfo.Name = prop.Definition.Name;
                                        mepPropInfo.Group = LabelUtils.GetLabelFor(prop.Definition.ParameterGroup);
                                        mepPropInfo.IsShared = prop.IsShared;
                                        mepPropInfo.IsReadOnly = prop.IsReadOnly;
                                        // For an element-id parameter that points at a nested
                                        // family type reference, the reference's category id and
                                        // the family of the owning instance's symbol are stored.
                                        if (prop.StorageType == StorageType.ElementId)
                                        {
                                            Element propertyElement = ((Element)mepInstance).Document.GetElement(prop.AsElementId());
                                            if (propertyElement != null)
                                            {
                                                NestedFamilyTypeReference reference = propertyElement as NestedFamilyTypeReference;
                                                if (reference != null)
                                                {
                                                    FamilySymbol symbol = ((FamilyInstance)prop.Element).Symbol;
                                                    Family candidateFamily = symbol.Family;
                                                    mepPropInfo.CandidateCategoryID = reference.CategoryId.IntegerValue;
                                                    mepPropInfo.FamilyID = candidateFamily.Id.IntegerValue;
                                                }
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(mepPropInfo.Name))
                                        {
                                            mepFamily.PropertyInfos.Add(mepPropInfo);
                                        }
                                    }
                                }
                            }

                            // The family is added only if nothing above threw; an exception
                            // triggers the rollback, skips this step and goes on to the caller.
                            currentContents.mepFamilies.Add(mepFamily.ID, mepFamily);
                            currentContents.AddCategory(revitFamily.FamilyCategory);
                            // The key has the same "category|family" form as the lookup in the
                            // other branch, so later non-symbol types with matching names add
                            // their type names here.
                            currentContents.idsOfFamilyNames[revitFamily.FamilyCategory.Name + "|" + revitFamily.Name] = mepFamily.ID;

                        }
                        catch (Exception e)
                        {
                            if (subTransaction != null)
                            {
                                subTransaction.RollBack();
                                // Clearing the reference keeps the finally block from rolling back
                                // a second time.
                                subTransaction = null;
                            }
                            throw e;
                        }
                        finally
                        {
                            if (subTransaction != null)
                            {
                                subTransaction.RollBack();
                            }
                        }
                    }
                }
            }
            else
            {
                // 如果已經登錄了, 就取得登錄的編號
                string familyKey = elementType.Category.Name + "|" + elementType.FamilyName;
                int revitElementID;
                if (!currentContents.idsOfFamilyNames.TryGetValue(familyKey, out revitElementID))
                {
                    // 沒有的話,就登錄一個新的家族 (這類型的家族可能沒有屬性)
                    RevitMEPFamily mepFamily = new RevitMEPFamily();
                    // The record's id is the element type's id, and the name key sends later types
                    // of the same family to this record.
                    mepFamily.ID = elementType.Id.IntegerValue;
                    mepFamily.CategoryID = elementType.Category.Id.IntegerValue;
                    mepFamily.Name = elementType.FamilyName;
                    mepFamily.PartType = "Unknown";
                    currentContents.mepFamilies.Add(mepFamily.ID, mepFamily);
                    revitElementID = mepFamily.ID;
                    currentContents.idsOfFamilyNames[familyKey] = revitElementID;
                }

                RevitMEPFamily revitFamily2;
                if (currentContents.mepFamilies.TryGetValue(revitElementID, out revitFamily2))
                {
                    // Each element type reaching this branch adds its name, or replaces it, under
                    // its own id in the record found by name.
                    revitFamily2.TypeNames[elementType.Id.IntegerValue] = elementType.Name;
                }
            }
        }

        /// <summary>
        /// Overload for types with no placed instance; it needs export levels to create a test
        /// instance for reading properties.
        /// </summary>
        public static void AddMEPElementType(ElementType elementType, List<ElementId> exportLevels)
        {
            AddMEPElementType(elementType, null, exportLevels);
        }

        /// <summary>
        /// Overload for when a placed instance is already available, so no test instance is
        /// created.
        /// </summary>
        public static void AddMEPElementType(ElementType elementType, FamilyInstance mepInstance)
        {
            AddMEPElementType(elementType, mepInstance, null);
        }

        /// <summary>
        /// Returns 0 for a null or invalid id or when the element is not a Material; otherwise
        /// packs color and transparency through RevitPrimitive.GetColor.
        /// </summary>
        public static uint GetMaterialColor(Document document, ElementId materialElementId)
        {
            if (materialElementId != null && materialElementId != ElementId.InvalidElementId)
            {
                Material material = document.GetElement(materialElementId) as Material;
                if (material == null) return 0;
                return RevitPrimitive.GetColor(material.Color, material.Transparency);
            }
            return 0;
        }

        /// <summary>
        /// Returns the system recorded by AddElementOfSystem, or null when none is recorded or
        /// there is no current instance.
        /// </summary>
        public static MEPSystem GetMEPSystem(Element element)
        {
            if (currentContents == null) return null;
            MEPSystem mepSystem;
            if (currentContents.systemOfElements.TryGetValue(element.Id.IntegerValue, out mepSystem))
            {
                return mepSystem;
            }
            return null;
        }

        /// <summary>
        /// Lists only sweeps that cut the wall, under each host that is a Wall; a sweep with two
        /// wall hosts appears under both, and repeat calls add it again.
        /// </summary>
        public static void AddWallSweep(Document document, Element element)
        {
            if (currentContents != null && currentContents.wallSweepsByWall != null)
            {
                WallSweep wallSweep = element as WallSweep;
                if (wallSweep != null)
                {
                    WallSweepInfo wallSweepInfo = wallSweep.GetWallSweepInfo();
                    if (wallSweepInfo != null && wallSweepInfo.CutsWall)
                    {
                        foreach (ElementId hostId in wallSweep.GetHostIds())
                        {
                            if (! (document.GetElement(hostId) is Wall)) continue;

                            List<ElementId> elementIds;
                            if (!currentContents.wallSweepsByWall.TryGetValue(hostId, out elementIds))
                            {
                                elementIds = new List<ElementId>();
                                currentContents.wallSweepsByWall[hostId] = elementIds;
                            }
                            elementIds.Add(element.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is listed, unlike GetOpeningElements, so callers must check
        /// for null.
        /// </summary>
        public static List<ElementId> GetWallSweepElements(Element element)
        {
            if (currentContents != null && currentContents.wallSweepsByWall != null)
            {
                List<ElementId> elementIds;
                if (currentContents.wallSweepsByWall.TryGetValue(element.Id, out elementIds))
                {
                    return elementIds;
                }
            }

            return null;
        }

        /// <summary>
        /// An opening with a host is listed under the host id, and the list does not check for
        /// duplicates.
        /// </summary>
        public static void AddOpening(Document document, Element element)
        {
            if (currentContents != null && currentContents.openingsByFrame != null)
            {
                Opening opening = element as Opening;
                if (opening != null && opening.Host != null)
                {
                    List<ElementId> elementIds;
                    if (!currentContents.openingsByFrame.TryGetValue(opening.Host.Id, out elementIds))
                    {
                        elementIds = new List<ElementId>();
                        currentContents.openingsByFrame[opening.Host.Id] = elementIds;
                    }
                    elementIds.Add(opening.Id);
                }
            }
        }

        /// <summary>
        /// Returns a list on every path, empty when there is no current instance or nothing is
        /// listed for the element.
        /// </summary>
        public static List<ElementId> GetOpeningElements(Element element)
        {
            if (currentContents != null && currentContents.openingsByFrame != null)
            {
                List<ElementId> elementIds;
                if (currentContents.openingsByFrame.TryGetValue(element.Id, out elementIds))
                {
                    return elementIds;
                }
                return new List<ElementId>();
            }
            return new List<ElementId>();
        }

        /// <summary>
        /// Returns an empty string for reference connectors; otherwise the origin in Revit's
        /// internal feet, with numbers formatted by string.Format in the current culture.
        /// </summary>
        private static string GetConnectorGuid_GetLocation(Connector connector)
        {
            if (connector.ConnectorType == ConnectorType.Reference) return "";
            XYZ origin = connector.Origin;
            return string.Format("{0},{1},{2}", origin.X, origin.Y, origin.Z);
        }

        // 寫入檔案
        public void Write(BinaryWriter writer, uint version)
        {
            // Each section is written as a count followed by its records, in a fixed order a
            // reader must follow: categories, levels, grids, rooms, then from version 2 the MEP
            // system types, systems, families and connector linkages, then parts and elements.
            writer.Write(categories.Count);
            foreach (RevitCategory category in categories.Values)
            {
                category.Write(writer, version);
            }

            writer.Write(levels.Count);
            foreach (RevitLevel level in levels.Values)
            {
                level.Write(writer, version);
            }

            writer.Write(grids.Count);
            foreach (RevitGrid grid in grids.Values)
            {
                grid.Write(writer, version);
            }

            writer.Write(rooms.Count);
            foreach (RevitRoom room in rooms.Values)
            {
                room.Write(writer, version);
            }

            // Version 1 output leaves out all four MEP sections.
            if (version >= FileFormatVersion_2)
            {
                // MEP 系統類型
                writer.Write(mepSystemTypes.Count);
                foreach (RevitMEPSystemType mepSystemType in mepSystemTypes.Values)
                {
                    // A kind byte comes before each MEP type and system, so a reader can choose
                    // the matching subclass before reading its fields.
                    writer.Write((byte)mepSystemType.MEPSystemKind);
                    mepSystemType.Write(writer, version);
                }

                // MEP 系統
                writer.Write(mepSystems.Count);
                foreach (RevitMEPSystem mepSystem in mepSystems.Values)
                {
                    writer.Write((byte)mepSystem.MEPSystemKind);
                    mepSystem.Write(writer, version);
                }

                // MEP 家族
                writer.Write(mepFamilies.Count);
                foreach (RevitMEPFamily mepFamily in mepFamilies.Values)
                {
                    mepFamily.Write(writer, version);
                }

                // 連接件連線群組
                writer.Write(connectorLinkages.Count);
                foreach (RevitConnectorLinkage connectorLinkage in connectorLinkages.Values)
                {
                    connectorLinkage.Write(writer, version);
                }
            }

            // The loops here take one progress step per parts entry and per element, so the dialog
            // needs PartsCollectionCount plus Elements.Count steps in total.
            writer.Write(partsCollection.Count);
            foreach (RevitParts iter in partsCollection)
            {
                iter.Write(writer, version);
                ExportProgressDialog.PerformStep();
            }

            writer.Write(elements.Count);
            foreach (RevitElement iter in elements)
            {
                // Elements are written through a static helper, not through their own Write
                // method.
                RevitElements.WriteElement(iter, writer, version);
                ExportProgressDialog.PerformStep();
            }
        }
    }
}
