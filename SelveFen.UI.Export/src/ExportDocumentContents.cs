/*
 * Gathers the export data of one Revit document, the host or one link instance, into a
 * RevitContents: categories, levels, grids, older-form rooms, MEP system types, board and route
 * types, elements, MEP systems and MEP families. Instance methods fill this object's own tables.
 * The static methods reach one shared instance set by SetCurrentContents and do nothing while it
 * is null, so the caller sets it before the ExportElement classes run. Items from a link (contents
 * ID other than 0) are rotated by ExternalMatrix and then moved by ExternalOffset before they are
 * stored. Working tables hold hidden categories, element-to-system links, connector GUIDs,
 * family-name IDs, wall sweeps by wall and openings by host, and the matching Get methods read
 * them back during the same export.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using DotCAD.Math;
using SelveFen.Documents;
using Point = DotCAD.Math.Point;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// 一つのドキュメント（本体またはリンク）の出力内容を集めるクラス
    /// Collects the export contents of one document (the host or one link instance) into a
    /// SelveFen.Documents.RevitContents. The ExportElement* classes reach the contents being filled
    /// through the static methods, which work on the current contents (SetCurrentContents).
    /// </summary>
    public class ExportDocumentContents
    {
        // データ
        // Data
        private RevitContents contents;

        // 作業用
        // Working data
        private Dictionary<string, bool> hiddenCategories;
        /// <summary>
        /// Element ID to its MEP system. AddElementOfSystem fills it, keeping only the first entry
        /// per element, and GetMEPSystem reads it.
        /// </summary>
        private Dictionary<int, MEPSystem> systemOfElements;
        /// <summary>
        /// Key "owner id|connector id|location" to the GUID string that GetConnectorGuid hands out
        /// the first time it sees that key.
        /// </summary>
        private Dictionary<string, string> idsOfConnectors;
        /// <summary>
        /// Key "category name|family name" to the ID of the RevitMEPFamily stored under that name.
        /// All types of one family then share a single entry, including types that are not family
        /// symbols.
        /// </summary>
        private Dictionary<string, int> idsOfFamilyNames;
        /// <summary>
        /// Family ID to family ElementId. AddMEPElementType writes it only when it registers a new
        /// family, so each family appears here once.
        /// </summary>
        private Dictionary<int, ElementId> saveMepFamilyIDs;
        /// <summary>
        /// Wall ID to the IDs of the wall sweeps that cut it, filled by AddWallSweep.
        /// GetWallSweepElements hands out these lists themselves.
        /// </summary>
        private Dictionary<ElementId, List<ElementId>> wallSweepsByWall;
        /// <summary>
        /// Host ID to the IDs of the openings hosted on it, filled by AddOpening.
        /// </summary>
        private Dictionary<ElementId, List<ElementId>> openingsByFrame;
        /// <summary>
        /// Null until CreateViewPlanForSymbolicCurve finds both a floor plan view type and a level.
        /// </summary>
        private ViewPlan viewPlanForSymbolicCurve;
        /// <summary>
        /// Null until CreateViewThreeDimensionalForRebar finds a 3D view type; that method clears
        /// it first on every call.
        /// </summary>
        private View3D viewThreeDimensionalForRebar;

        /// <summary>
        /// Offset (mm) and rotation of a link instance; empty and identity for the host.
        /// </summary>
        public Point ExternalOffset;
        public Matrix ExternalMatrix;

        /// <summary>
        /// The contents the static Add/Get/Is methods work on. While it is null, those methods do
        /// nothing and return 0, null, false or an empty list.
        /// </summary>
        private static ExportDocumentContents currentContents = null;

        /// <summary>
        /// A contentsID of 0 marks the host document. IsExternal reads this value, so any other ID
        /// causes the link transform to be applied.
        /// </summary>
        public ExportDocumentContents(int contentsID)
        {
            this.contents = new RevitContents();
            this.contents.ContentsID = contentsID;
            // The host defaults: no offset and no rotation. Applying these to a point leaves it
            // unchanged.
            this.ExternalOffset = Point.Empty;
            this.ExternalMatrix = Matrix.Identity;

            // Every working table starts empty and belongs to this one document's export; nothing
            // here is shared with another ExportDocumentContents.
            this.hiddenCategories = new Dictionary<string, bool>();
            this.systemOfElements = new Dictionary<int, MEPSystem>();
            this.idsOfConnectors = new Dictionary<string, string>();
            this.idsOfFamilyNames = new Dictionary<string, int>();
            this.saveMepFamilyIDs = new Dictionary<int, ElementId>();
            this.wallSweepsByWall = new Dictionary<ElementId, List<ElementId>>();
            this.openingsByFrame = new Dictionary<ElementId, List<ElementId>>();
        }

        public RevitContents Contents
        {
            // Returns the contents object itself, so anything added later through this instance
            // appears in what the caller already holds.
            get { return this.contents; }
        }

        /// <summary>
        /// MEP families registered while writing elements (key: family id); they are analysed
        /// after the elements.
        /// </summary>
        public Dictionary<int, ElementId> SaveMepFamilyIDs
        {
            get { return this.saveMepFamilyIDs; }
        }

        public ViewPlan ViewPlanForSymbolicCurve
        {
            get { return this.viewPlanForSymbolicCurve; }
        }

        public static void SetCurrentContents(ExportDocumentContents contents)
        {
            // Replaces the single shared instance. Passing null turns every static Add, Get and Is
            // method into a no-op. Because the field is static, only one document's contents can
            // be current at a time.
            currentContents = contents;
        }

        /// <summary>
        /// 出力位置へ移す（リンクの回転、次に移動）
        /// An exported item of a link (contents other than 0) is rotated by ExternalMatrix, then
        /// moved by ExternalOffset. The host has neither.
        /// </summary>
        private bool IsExternal
        {
            get { return this.contents.ContentsID != 0; }
        }

        /// <summary>
        /// Adds each category once, keyed by ID. The stored name carries its ancestry joined by
        /// "-"; BuiltInCategory of a subcategory is the parent's.
        /// </summary>
        public void AddCategory(Category category)
        {
            // Three guards come before any lookup: a null category, a null Id, and
            // InvalidElementId. Each returns without adding anything.
            if (category == null) return;
            if (category.Id == null) return;
            if (category.Id == ElementId.InvalidElementId) return;

            int categoryID = ElementIdUtils.ToIntValue(category.Id);
            // The first call for an ID wins. A later call with the same ID changes nothing, even
            // if the name differs.
            if (this.contents.Categories.ContainsKey(categoryID)) return;

            RevitCategory revitCategory = new RevitCategory();
            revitCategory.ID = categoryID;
            revitCategory.Name = category.Name;

            Category parentCategory = category.Parent;
            // Each ancestor's name is put in front, so the root ends up first. For example, child
            // "B" under "A" under root "R" becomes "A-B" after one pass and "R-A-B" after two.
            while (parentCategory != null)
            {
                revitCategory.Name = parentCategory.Name + "-" + revitCategory.Name;
                parentCategory = parentCategory.Parent;
            }

            revitCategory.CategoryType = category.CategoryType.ToString();
            if (category.Parent != null)
            {
                // ParentID and BuiltInCategory both come from the immediate parent only, not from
                // the root of the chain.
                revitCategory.ParentID = ElementIdUtils.ToIntValue(category.Parent.Id);
                revitCategory.BuiltInCategory = ((BuiltInCategory)ElementIdUtils.ToIntValue(category.Parent.Id)).ToString();
            }
            else
            {
                // A user category has a positive ID that matches no enum member, so ToString gives
                // the number as digits.
                revitCategory.BuiltInCategory = ((BuiltInCategory)categoryID).ToString();
            }

            // The comparison uses the joined name, ancestry included. When it equals one of two
            // localized texts, the matching localized suffix is appended.
            if (revitCategory.Name == LanguageText.ExportDocumentContents.CategoryName01)
            {
                revitCategory.Name = revitCategory.Name + LanguageText.ExportDocumentContents.CategoryAddName01;
            }
            else if (revitCategory.Name == LanguageText.ExportDocumentContents.CategoryName02)
            {
                revitCategory.Name = revitCategory.Name + LanguageText.ExportDocumentContents.CategoryAddName02;
            }

            // Add cannot meet a duplicate key here, because the ContainsKey check above already
            // returned for known IDs.
            this.contents.Categories.Add(revitCategory.ID, revitCategory);
        }

        public void AddLevel(Level level)
        {
            if (level == null) return;

            int levelID = ElementIdUtils.ToIntValue(level.Id);
            // A level is stored once per ID; repeat calls return at this point.
            if (this.contents.Levels.ContainsKey(levelID)) return;

            RevitLevel revitLevel = new RevitLevel();
            revitLevel.ID = levelID;
            revitLevel.Name = level.Name;
            // フィートからミリへ (10 ft -> 3048 mm); リンクのオフセットはミリ
            // Feet to millimetres (10 ft gives 3048 mm); the link offset is already in millimetres.
            revitLevel.Elevation = level.Elevation * DesignContents.UnitInMillimeter;
            // Only the Z of the offset is added, and ExternalMatrix is not applied to the
            // elevation. For example, 3048 mm with an offset Z of 500 gives 3548 mm. The test is
            // on the offset being empty, not on IsExternal.
            if (!this.ExternalOffset.IsEmpty())
            {
                revitLevel.Elevation = this.ExternalOffset.Z + revitLevel.Elevation;
            }

            this.contents.Levels.Add(revitLevel.ID, revitLevel);
        }

        /// <summary>
        /// Grids without a line or arc curve are skipped.
        /// </summary>
        public void AddGrid(Grid grid)
        {
            if (grid == null) return;
            // Grids without a curve are dropped before anything is recorded.
            if (grid.Curve == null) return;

            int gridID = ElementIdUtils.ToIntValue(grid.Id);
            if (this.contents.Grids.ContainsKey(gridID)) return;

            RevitGrid revitGrid = new RevitGrid();
            revitGrid.ID = gridID;
            revitGrid.CategoryID = ElementIdUtils.ToIntValue(grid.Category.Id);
            revitGrid.Name = grid.Name;
            // The category is registered before the curve type is checked, so it stays recorded
            // even when the grid is dropped below.
            AddCategory(grid.Category);

            // 直線と円弧の通り芯のみ
            // Only line and arc grids
            if (grid.Curve is Autodesk.Revit.DB.Line)
            {
                revitGrid.Curve = ExportGeometryLine.Create(grid.Curve as Autodesk.Revit.DB.Line);
            }
            else if (grid.Curve is Autodesk.Revit.DB.Arc)
            {
                revitGrid.Curve = ExportGeometryArc.Create(grid.Curve as Autodesk.Revit.DB.Arc);
            }
            // A curve that is neither a line nor an arc leaves Curve null, and the grid is not
            // added.
            if (revitGrid.Curve == null) return;

            // The balloon flags come from the grid type, not from the grid. Any nonzero integer
            // counts as shown. A missing parameter leaves the flag at its default.
            ElementType gridType = grid.Document.GetElement(grid.GetTypeId()) as ElementType;
            if (gridType != null)
            {
                Parameter param = gridType.get_Parameter(BuiltInParameter.GRID_END1_IS_SYMBOLIC);
                if (param != null)
                {
                    revitGrid.StartBalloon = (param.AsInteger() != 0);
                }
                param = gridType.get_Parameter(BuiltInParameter.GRID_END2_IS_SYMBOLIC);
                if (param != null)
                {
                    revitGrid.EndBalloon = (param.AsInteger() != 0);
                }
            }

            // Rotation comes before the move, so the link's geometry turns about its own origin
            // and is then placed at the offset. Moving first would turn the offset along with it.
            if (IsExternal)
            {
                revitGrid.Curve.Rotate(this.ExternalMatrix);
                revitGrid.Curve.Move(this.ExternalOffset);
            }

            this.contents.Grids.Add(revitGrid.ID, revitGrid);
        }

        /// <summary>
        /// 旧式の部屋 (version 769 未満)
        /// Room in the older form, written only below version 769: location, name, level,
        /// height and the outer boundary loop (mm).
        /// </summary>
        public void AddRoomCompatible(Room room)
        {
            if (room == null) return;

            int roomID = ElementIdUtils.ToIntValue(room.Id);
            // Rooms are deduplicated by ID like the other tables.
            if (this.contents.RoomCompatibles.ContainsKey(roomID)) return;

            RevitRoomCompatible revitRoom = new RevitRoomCompatible();
            revitRoom.ID = roomID;
            revitRoom.CategoryID = ElementIdUtils.ToIntValue(room.Category.Id);
            revitRoom.Name = room.Name;
            revitRoom.LevelID = ElementIdUtils.ToIntValue(room.LevelId);
            // Point stays empty when the location is not a LocationPoint, for example when the
            // room is unplaced.
            revitRoom.Point = Point.Empty;

            LocationPoint lp = room.Location as LocationPoint;
            if (lp != null)
            {
                revitRoom.Point = GeometryUtils.CreatePoint(lp.Point) * DesignContents.UnitInMillimeter;
            }

            // When the ROOM_NAME parameter exists it replaces Element.Name, even if its string is
            // empty.
            Parameter param = room.get_Parameter(BuiltInParameter.ROOM_NAME);
            if (param != null)
            {
                revitRoom.Name = param.AsString();
            }

            revitRoom.EdgeLoop = new PointArray();
            // Default boundary options are used and only the first loop is read; any further loops
            // are ignored. Each segment contributes its start point, so a four-sided room gives
            // four points and the last point is not repeated.
            IList<IList<BoundarySegment>> loops = room.GetBoundarySegments(new SpatialElementBoundaryOptions());
            if (loops != null && loops.Count > 0)
            {
                foreach (BoundarySegment segment in loops[0])
                {
                    revitRoom.EdgeLoop.Add(GeometryUtils.CreatePoint(segment.GetCurve().GetEndPoint(0)) * DesignContents.UnitInMillimeter);
                }
            }

            // UnboundedHeight is in feet; for example, 10 ft becomes 3048 mm.
            revitRoom.Height = room.UnboundedHeight * DesignContents.UnitInMillimeter;
            // The base offset raises only the location point; for example, 0.5 ft adds 152.4 mm.
            // Edge loop points keep the Z of their segments.
            revitRoom.Point.Z = revitRoom.Point.Z + room.BaseOffset * DesignContents.UnitInMillimeter;

            if (IsExternal)
            {
                // Each loop point and the location point get the same rotate-then-offset order
                // used for grids.
                for (int i = 0; i < revitRoom.EdgeLoop.Count; i++)
                {
                    revitRoom.EdgeLoop[i] = revitRoom.EdgeLoop[i] * this.ExternalMatrix + this.ExternalOffset;
                }
                revitRoom.Point = revitRoom.Point * this.ExternalMatrix + this.ExternalOffset;
            }

            this.contents.RoomCompatibles.Add(revitRoom.ID, revitRoom);
            // Here the category is added after the room is stored, which differs from the order
            // used for grids.
            AddCategory(room.Category);
        }

        /// <summary>
        /// Only piping and mechanical system types are kept.
        /// </summary>
        public void AddMEPSystemType(MEPSystemType mepSystemType)
        {
            if (mepSystemType == null) return;

            int systemTypeID = ElementIdUtils.ToIntValue(mepSystemType.Id);
            // Each system type is stored once per ID.
            if (this.contents.MEPSystemTypes.ContainsKey(systemTypeID)) return;

            RevitMEPSystemType revitMEPSystemType;
            if (mepSystemType is PipingSystemType)
            {
                revitMEPSystemType = new RevitPipingSystemType();
            }
            else if (mepSystemType is MechanicalSystemType)
            {
                revitMEPSystemType = new RevitMechanicalSystemType();
            }
            else
            {
                // Other system types, such as electrical ones, return before anything is stored,
                // so their category is not added either.
                return;
            }

            revitMEPSystemType.ID = systemTypeID;
            revitMEPSystemType.CategoryID = ElementIdUtils.ToIntValue(mepSystemType.Category.Id);
            revitMEPSystemType.Name = mepSystemType.Name;
            revitMEPSystemType.SystemClassification = mepSystemType.SystemClassification.ToString();
            revitMEPSystemType.Parameters.Add(ExportElement.GetRevitParameters(mepSystemType));

            this.contents.MEPSystemTypes.Add(revitMEPSystemType.ID, revitMEPSystemType);
            AddCategory(mepSystemType.Category);
        }

        /// <summary>
        /// Wall, floor, ceiling and roof types (version 1026 and above).
        /// </summary>
        public void AddBoardType(ElementType elementType)
        {
            if (elementType == null) return;

            int typeID = ElementIdUtils.ToIntValue(elementType.Id);
            if (this.contents.BoardTypes.ContainsKey(typeID)) return;

            RevitBoardType boardType;
            // The type tests run in this order, and any other ElementType returns without storing
            // anything.
            if (elementType is WallType) boardType = new RevitBoardWallType();
            else if (elementType is FloorType) boardType = new RevitBoardFloorType();
            else if (elementType is CeilingType) boardType = new RevitBoardCeilingType();
            else if (elementType is RoofType) boardType = new RevitBoardRoofType();
            else return;

            boardType.ID = typeID;
            // A type without a category gets CategoryID 0. AddCategory then returns at its null
            // check.
            boardType.CategoryID = elementType.Category != null ? ElementIdUtils.ToIntValue(elementType.Category.Id) : 0;
            boardType.Name = elementType.Name;
            boardType.Parameters = ExportElement.GetRevitParameters(elementType);

            this.contents.BoardTypes.Add(boardType.ID, boardType);
            AddCategory(elementType.Category);
        }

        /// <summary>
        /// Pipe, duct and electrical route types (version 1026 and above).
        /// </summary>
        public void AddMEPRouteType(ElementType elementType)
        {
            if (elementType == null) return;

            int typeID = ElementIdUtils.ToIntValue(elementType.Id);
            if (this.contents.MEPRouteTypes.ContainsKey(typeID)) return;

            RevitMEPRouteType routeType;
            // Flexible pipe and flexible duct types map to the same classes as their rigid
            // counterparts.
            if (elementType is PipeType || elementType is FlexPipeType) routeType = new RevitPipeRouteType();
            else if (elementType is DuctType || elementType is FlexDuctType) routeType = new RevitDuctRouteType();
            else if (elementType is CableTrayType || elementType is ConduitType) routeType = new RevitElectricRouteType();
            else return;

            routeType.ID = typeID;
            routeType.CategoryID = elementType.Category != null ? ElementIdUtils.ToIntValue(elementType.Category.Id) : 0;
            routeType.Name = elementType.Name;
            routeType.Parameters.Add(ExportElement.GetRevitParameters(elementType));

            this.contents.MEPRouteTypes.Add(routeType.ID, routeType);
            AddCategory(elementType.Category);
        }

        /// <summary>
        /// Nothing is added when ExportElement.CreateRevitElement returns null. For MEP curves the
        /// owning system's category is registered as well.
        /// </summary>
        public void AddElement(Element element, uint version)
        {
            // ExportElement.CreateRevitElement decides whether the element is exported at all. The
            // version is passed through unchanged.
            RevitElement revitElement = ExportElement.CreateRevitElement(element, version);
            if (revitElement != null)
            {
                AddCategory(element.Category);
                // For an MEP curve, the category of its system is registered next to the element's
                // own category.
                MEPCurve mepCurve = element as MEPCurve;
                if (mepCurve != null && mepCurve.MEPSystem != null)
                {
                    AddCategory(mepCurve.MEPSystem.Category);
                }
                // The link transform is applied to the finished element before it joins the list.
                if (IsExternal)
                {
                    revitElement.Rotate(this.ExternalMatrix);
                    revitElement.Move(this.ExternalOffset);
                }
                this.contents.Elements.Add(revitElement);
            }
        }

        /// <summary>
        /// The first system recorded for an element is kept.
        /// </summary>
        public void AddElementOfSystem(Element element, MEPSystem mepSystem)
        {
            // A later call for the same element with another system is ignored.
            int id = ElementIdUtils.ToIntValue(element.Id);
            if (!this.systemOfElements.ContainsKey(id))
            {
                this.systemOfElements[id] = mepSystem;
            }
        }

        /// <summary>
        /// Entries whose value is false are recorded as hidden.
        /// </summary>
        public void InitializeHiddenCategories(Dictionary<string, bool> dic)
        {
            // A null dictionary is ignored. Entries whose value is true are skipped and never
            // clear a hidden flag that was set earlier. Keys are stored as given, so
            // IsHiddenCategory finds them only when they have the form GetCategoryKey builds.
            if (dic == null) return;
            foreach (string categoryName in dic.Keys)
            {
                if (!dic[categoryName])
                {
                    this.hiddenCategories[categoryName] = true;
                }
            }
        }

        /// <summary>
        /// Categories the view controls and hides are recorded under the key IsHiddenCategory
        /// looks up.
        /// </summary>
        public void InitializeHiddenCategories(View exportView, List<Category> categories)
        {
            foreach (Category category in categories)
            {
                // Categories whose visibility the view cannot control are never recorded as
                // hidden, whatever their visible state.
                if (category.get_AllowsVisibilityControl(exportView) && !category.get_Visible(exportView))
                {
                    this.hiddenCategories[GetCategoryKey(category)] = true;
                }
            }
        }

        /// <summary>
        /// "&lt;parent&gt;\&lt;category&gt;": a built-in category by its enum name, a user
        /// category as "(&lt;Name&gt;)"; a top-level category has no parent part.
        /// </summary>
        private static string GetCategoryKey(Category category)
        {
            // Only the immediate parent is included, unlike the full chain that AddCategory
            // builds. For example, a user subcategory under a built-in parent becomes "<enum
            // name>\(<Name>)".
            string categoryName = "";
            if (category.Parent != null)
            {
                categoryName = GetCategoryName(category.Parent) + "\\";
            }
            return categoryName + GetCategoryName(category);
        }

        private static string GetCategoryName(Category category)
        {
            int id = ElementIdUtils.ToIntValue(category.Id);
            // A negative ID is treated as built-in and named by its enum member. Any other ID is
            // wrapped as "(Name)".
            if (id < 0)
            {
                return ((BuiltInCategory)id).ToString();
            }
            return "(" + category.Name + ")";
        }

        /// <summary>
        /// A key not in the table counts as visible.
        /// </summary>
        public static bool IsHiddenCategory(Category category)
        {
            if (currentContents == null) return false;
            if (category == null) return false;

            bool result = false;
            // The table only ever holds true. A missing key therefore means visible, and no entry
            // means false.
            if (!currentContents.hiddenCategories.TryGetValue(GetCategoryKey(category), out result))
                return false;
            return result;
        }

        /// <summary>
        /// 記号線用の平面ビューを作る（最下レベル）
        /// Creates the plan view whose geometry includes symbolic lines, on the lowest level.
        /// With recreate false an existing view is kept. The view lives in the export transaction
        /// and goes with its rollback.
        /// </summary>
        public void CreateViewPlanForSymbolicCurve(Document document, bool recreate)
        {
            // With recreate set to true, the old view reference is dropped and a new view is
            // created. The old view itself is not deleted here.
            if (this.viewPlanForSymbolicCurve != null && !recreate) return;
            this.viewPlanForSymbolicCurve = null;

            ViewFamilyType viewFamilyType = null;
            // The first floor plan view type in collector order is used.
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)))
            {
                ViewFamilyType type = element as ViewFamilyType;
                if (type != null && type.ViewFamily == ViewFamily.FloorPlan)
                {
                    viewFamilyType = type;
                    break;
                }
            }
            Level lowestLevel = null;
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(Level)))
            {
                Level level = element as Level;
                // The strict comparison keeps the first level found when two levels share the
                // lowest elevation.
                if (level != null && (lowestLevel == null || level.Elevation < lowestLevel.Elevation))
                {
                    lowestLevel = level;
                }
            }
            // When either the view type or a level is missing, the field stays null and
            // GetViewPlanForSymbolicCurve returns null.
            if (viewFamilyType == null || lowestLevel == null) return;

            // Like any document change in the Revit API, this call needs an open transaction on
            // the document.
            ViewPlan viewPlan = ViewPlan.Create(document, viewFamilyType.Id, lowestLevel.Id);
            // Fine detail level makes geometry read through this view use its most detailed
            // representation.
            viewPlan.DetailLevel = ViewDetailLevel.Fine;
            this.viewPlanForSymbolicCurve = viewPlan;
        }

        /// <summary>
        /// Creates the isometric 3D view (fine detail) from which rebar and structural
        /// connections are read.
        /// </summary>
        public void CreateViewThreeDimensionalForRebar(Document document)
        {
            // Clearing the field first means a document without a 3D view type leaves it null,
            // rather than keeping a view from an earlier call.
            this.viewThreeDimensionalForRebar = null;
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)))
            {
                ViewFamilyType type = element as ViewFamilyType;
                if (type != null && type.ViewFamily == ViewFamily.ThreeDimensional)
                {
                    // The first 3D view type found is used. A new view is created on every call,
                    // unlike the plan view, which can be kept.
                    View3D view3D = View3D.CreateIsometric(document, type.Id);
                    view3D.DetailLevel = ViewDetailLevel.Fine;
                    this.viewThreeDimensionalForRebar = view3D;
                    return;
                }
            }
        }

        public static ViewPlan GetViewPlanForSymbolicCurve()
        {
            // Returns the view of the current contents, or null when none is set or the view was
            // never created.
            if (currentContents == null) return null;
            return currentContents.viewPlanForSymbolicCurve;
        }

        public static View3D GetViewThreeDimensionalForRebar()
        {
            if (currentContents == null) return null;
            return currentContents.viewThreeDimensionalForRebar;
        }

        /// <summary>
        /// 記号DWGの一時フォルダ（ドキュメントのフォルダの下）
        /// Temporary folder for the DWG symbols of this document, inside its document folder of
        /// the file's temporary folder, so that it goes into the archive. "" when the file has no
        /// temporary folder.
        /// </summary>
        public string GetTemporaryDWGFolder(RevitFile file)
        {
            // The folder comes from the contents' document folder under the file's temporary
            // folder. An empty result ends the call with "".
            string documentFolder = this.contents.GetDocumentFolder(file.TemporaryFolder);
            if (String.IsNullOrEmpty(documentFolder)) return "";
            string folder = System.IO.Path.Combine(documentFolder, "DWG");
            // CreateDirectory also creates missing parent folders and does nothing when the folder
            // already exists.
            System.IO.Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// ファミリを解析する
        /// Opens the family for editing and records the families nested in it as property
        /// candidates (by category). containsAnnotationText is set when the family holds
        /// annotation (generic annotation symbols or text), whose appearance is then exported as
        /// DWG symbols. Returns the family documents opened (key: path or title); the caller
        /// closes them.
        /// </summary>
        public Dictionary<string, Document> AnalizeMEPFamily(Document document, ElementId familyId, ref bool containsAnnotationText)
        {
            Dictionary<string, Document> familyDocuments = new Dictionary<string, Document>();
            // The flag is reset on entry, so every early return reports false.
            containsAnnotationText = false;

            Family targetFamily = document.GetElement(familyId) as Family;
            if (targetFamily == null) return familyDocuments;

            RevitMEPFamily revitFamily;
            // Only families already registered in MEPFamilies, normally through AddMEPElementType,
            // are opened; any other family ID returns an empty dictionary.
            if (!this.contents.MEPFamilies.TryGetValue(ElementIdUtils.ToIntValue(familyId), out revitFamily)) return familyDocuments;

            Document familyDoc = document.EditFamily(targetFamily);
            if (familyDoc == null) return familyDocuments;
            // The document is recorded before the IsFamilyDocument check, so the caller still
            // receives it to close. The key is the path when the document has one, otherwise its
            // title.
            familyDocuments[String.IsNullOrEmpty(familyDoc.PathName) ? familyDoc.Title : familyDoc.PathName] = familyDoc;
            if (!familyDoc.IsFamilyDocument) return familyDocuments;

            foreach (Element element in new FilteredElementCollector(familyDoc).OfClass(typeof(Family)))
            {
                Family family = element as Family;
                if (family == null || family.FamilyCategory == null) continue;

                int candidateCategoryID = ElementIdUtils.ToIntValue(family.FamilyCategory.Id);
                List<string> candidateTypeNames;
                // The first nested family of a category creates the list and registers the
                // category. Every later one only appends its family name.
                if (!revitFamily.PropertyCandidates.TryGetValue(candidateCategoryID, out candidateTypeNames))
                {
                    candidateTypeNames = new List<string>();
                    revitFamily.PropertyCandidates[candidateCategoryID] = candidateTypeNames;
                    AddCategory(family.FamilyCategory);
                }
                candidateTypeNames.Add(family.Name);
            }

            // Only non-type elements are scanned, and the scan stops at the first text element or
            // generic annotation found.
            foreach (Element element in new FilteredElementCollector(familyDoc).WhereElementIsNotElementType())
            {
                if (element is TextElement ||
                    (element.Category != null && ElementIdUtils.ToIntValue(element.Category.Id) == (int)BuiltInCategory.OST_GenericAnnotation))
                {
                    containsAnnotationText = true;
                    break;
                }
            }

            return familyDocuments;
        }

        /// <summary>
        /// Returns 0 when there is no current contents or the parts have no geometry.
        /// </summary>
        public static int AddParts(RevitParts parts)
        {
            if (currentContents == null) return 0;
            // Parts without geometry never reach the collection. The returned number otherwise
            // comes from PartsCollection.AddToDictionary.
            if (parts.Geometries.Count == 0) return 0;
            return currentContents.contents.PartsCollection.AddToDictionary(parts);
        }

        public static void AddConnectorLinkage(RevitConnectorLinkage connectorLinkage)
        {
            if (currentContents != null)
            {
                // The indexer assignment means a later linkage with the same ConnectorID replaces
                // the earlier one.
                currentContents.contents.ConnectorLinkages[connectorLinkage.ConnectorID] = connectorLinkage;
            }
        }

        /// <summary>
        /// Registers each piping, mechanical or electrical system once, with its category and
        /// system type.
        /// </summary>
        public static void AddMEPSystem(MEPSystem mepSystem)
        {
            if (currentContents == null) return;
            if (mepSystem == null) return;

            int systemID = ElementIdUtils.ToIntValue(mepSystem.Id);
            // Each system is registered once per ID; repeat calls return at this point.
            if (currentContents.contents.MEPSystems.ContainsKey(systemID)) return;

            RevitMEPSystem revitMEPSystem;
            if (mepSystem is PipingSystem)
            {
                revitMEPSystem = new RevitPipingSystem();
            }
            else if (mepSystem is MechanicalSystem)
            {
                revitMEPSystem = new RevitMechanicalSystem();
            }
            else if (mepSystem is ElectricalSystem)
            {
                // Only electrical systems also record their system type name.
                revitMEPSystem = new RevitElectricalSystem();
                ((RevitElectricalSystem)revitMEPSystem).ElectricalSystemType = ((ElectricalSystem)mepSystem).SystemType.ToString();
            }
            else
            {
                // Other MEPSystem kinds are ignored, and their category and type are not recorded.
                return;
            }

            revitMEPSystem.ID = systemID;
            revitMEPSystem.SystemTypeID = ElementIdUtils.ToIntValue(mepSystem.GetTypeId());
            revitMEPSystem.Name = mepSystem.Name;

            currentContents.contents.MEPSystems.Add(revitMEPSystem.ID, revitMEPSystem);
            currentContents.AddCategory(mepSystem.Category);

            // The system type goes through AddMEPSystemType, which keeps only piping and
            // mechanical types. The type of an electrical system is therefore not stored, although
            // its SystemTypeID is.
            MEPSystemType systemType = mepSystem.Document.GetElement(mepSystem.GetTypeId()) as MEPSystemType;
            if (systemType != null)
            {
                currentContents.AddMEPSystemType(systemType);
            }
        }

        public static void AddMEPElementType(ElementType elementType)
        {
            // With no instance, the family's parameters stay unrecorded until a call that carries
            // an instance.
            AddMEPElementType(elementType, null);
        }

        /// <summary>
        /// A family is registered once, when it has a part type (FAMILY_CONTENT_PART_TYPE), with
        /// its type names and, from an instance, its parameters; it is then analysed after the
        /// elements. A type that is no family symbol is registered by "category|family name" as a
        /// family of part type "Unknown".
        /// </summary>
        public static void AddMEPElementType(ElementType elementType, FamilyInstance mepInstance)
        {
            if (currentContents == null) return;
            if (elementType == null) return;

            Family revitFamily = null;
            FamilySymbol familySymbol = elementType as FamilySymbol;
            if (familySymbol != null)
            {
                revitFamily = familySymbol.Family;
            }
            if (revitFamily != null)
            {
                int familyID = ElementIdUtils.ToIntValue(revitFamily.Id);
                RevitMEPFamily mepFamily;
                if (!currentContents.contents.MEPFamilies.TryGetValue(familyID, out mepFamily))
                {
                    // Without a part type parameter, nothing is registered. A later call for the
                    // same family tries again.
                    Parameter param = revitFamily.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
                    if (param == null) return;

                    mepFamily = new RevitMEPFamily();
                    mepFamily.ID = familyID;
                    mepFamily.CategoryID = ElementIdUtils.ToIntValue(revitFamily.FamilyCategory.Id);
                    mepFamily.Name = revitFamily.Name;
                    // The integer value is cast to the PartType enum and stored as its name.
                    mepFamily.PartType = ((PartType)param.AsInteger()).ToString();

                    // Type names are taken from every symbol of the family, keyed by symbol ID,
                    // not only from the type passed in.
                    foreach (ElementId elementTypeId in revitFamily.GetFamilySymbolIds())
                    {
                        FamilySymbol mepType = revitFamily.Document.GetElement(elementTypeId) as FamilySymbol;
                        if (mepType != null)
                        {
                            mepFamily.TypeNames[ElementIdUtils.ToIntValue(mepType.Id)] = mepType.Name;
                        }
                    }

                    // This entry places the family in SaveMepFamilyIDs, the set of families
                    // analysed after the elements.
                    currentContents.saveMepFamilyIDs[familyID] = revitFamily.Id;
                    currentContents.contents.MEPFamilies.Add(mepFamily.ID, mepFamily);
                    currentContents.AddCategory(revitFamily.FamilyCategory);
                    // Later non-symbol types with the same category and family name resolve to
                    // this same family ID through this key.
                    currentContents.idsOfFamilyNames[revitFamily.FamilyCategory.Name + "|" + revitFamily.Name] = mepFamily.ID;
                }
                // Parameters are taken once, from the first instance supplied; the count check
                // stops later instances from adding more.
                if (mepInstance != null && mepFamily.Parameters.Count == 0)
                {
                    mepFamily.Parameters.Add(ExportElement.GetRevitParameters(mepInstance));
                }
            }
            else
            {
                if (elementType.Category == null) return;
                string familyKey = elementType.Category.Name + "|" + elementType.FamilyName;
                int revitElementID;
                if (!currentContents.idsOfFamilyNames.TryGetValue(familyKey, out revitElementID))
                {
                    RevitMEPFamily mepFamily = new RevitMEPFamily();
                    // The new family borrows the ID of the first type seen. For example, types
                    // with IDs 100 and 200 of family F in category C: the first call registers
                    // family 100 under "C|F", and the second finds 100 and adds its own name under
                    // key 200.
                    mepFamily.ID = ElementIdUtils.ToIntValue(elementType.Id);
                    mepFamily.CategoryID = ElementIdUtils.ToIntValue(elementType.Category.Id);
                    mepFamily.Name = elementType.FamilyName;
                    mepFamily.PartType = "Unknown";
                    currentContents.contents.MEPFamilies.Add(mepFamily.ID, mepFamily);
                    revitElementID = mepFamily.ID;
                    currentContents.idsOfFamilyNames[familyKey] = revitElementID;
                    currentContents.AddCategory(elementType.Category);
                }

                RevitMEPFamily revitFamily2;
                // Both paths reach this lookup, so the current type's name is recorded whether the
                // family was new or already known.
                if (currentContents.contents.MEPFamilies.TryGetValue(revitElementID, out revitFamily2))
                {
                    revitFamily2.TypeNames[ElementIdUtils.ToIntValue(elementType.Id)] = elementType.Name;
                }
            }
        }

        public static uint GetMaterialColor(Document document, ElementId materialElementId)
        {
            // A null ID, an invalid ID, or an ID that is not a material all return 0. Otherwise
            // the material colour is converted by GeometryUtils.GetColor.
            if (materialElementId != null && materialElementId != ElementId.InvalidElementId)
            {
                Material material = document.GetElement(materialElementId) as Material;
                if (material == null) return 0;
                return GeometryUtils.GetColor(material.Color);
            }
            return 0;
        }

        public static MEPSystem GetMEPSystem(Element element)
        {
            if (currentContents == null) return null;
            MEPSystem mepSystem;
            // Returns the system recorded by AddElementOfSystem, or null when the element has none
            // or no contents are current.
            if (currentContents.systemOfElements.TryGetValue(ElementIdUtils.ToIntValue(element.Id), out mepSystem))
            {
                return mepSystem;
            }
            return null;
        }

        /// <summary>
        /// Only sweeps that cut walls are recorded, under every host that is a Wall.
        /// </summary>
        public static void AddWallSweep(Document document, Element element)
        {
            if (currentContents == null) return;
            WallSweep wallSweep = element as WallSweep;
            if (wallSweep == null) return;
            WallSweepInfo wallSweepInfo = wallSweep.GetWallSweepInfo();
            // Sweeps without info, or ones that do not cut the wall, are ignored.
            if (wallSweepInfo == null || !wallSweepInfo.CutsWall) return;

            foreach (ElementId hostId in wallSweep.GetHostIds())
            {
                // Hosts that are not walls are skipped. A sweep with two wall hosts is listed
                // under both.
                if (!(document.GetElement(hostId) is Wall)) continue;

                List<ElementId> elementIds;
                if (!currentContents.wallSweepsByWall.TryGetValue(hostId, out elementIds))
                {
                    elementIds = new List<ElementId>();
                    currentContents.wallSweepsByWall[hostId] = elementIds;
                }
                // There is no duplicate check, so recording the same sweep twice lists it twice.
                elementIds.Add(element.Id);
            }
        }

        public static List<ElementId> GetWallSweepElements(Element element)
        {
            // Unlike GetOpeningElements, this returns null rather than an empty list when nothing
            // is recorded.
            if (currentContents == null) return null;
            List<ElementId> elementIds;
            if (currentContents.wallSweepsByWall.TryGetValue(element.Id, out elementIds))
            {
                return elementIds;
            }
            return null;
        }

        public static void AddOpening(Document document, Element element)
        {
            if (currentContents == null) return;
            Opening opening = element as Opening;
            // Openings without a host are ignored. The host may be any element, not only a wall.
            if (opening == null || opening.Host == null) return;

            List<ElementId> elementIds;
            if (!currentContents.openingsByFrame.TryGetValue(opening.Host.Id, out elementIds))
            {
                elementIds = new List<ElementId>();
                currentContents.openingsByFrame[opening.Host.Id] = elementIds;
            }
            // Openings are grouped by host ID, which is the key GetOpeningElements looks up.
            elementIds.Add(opening.Id);
        }

        /// <summary>
        /// Never null: an empty list when nothing is recorded.
        /// </summary>
        public static List<ElementId> GetOpeningElements(Element element)
        {
            if (currentContents != null)
            {
                List<ElementId> elementIds;
                if (currentContents.openingsByFrame.TryGetValue(element.Id, out elementIds))
                {
                    return elementIds;
                }
            }
            return new List<ElementId>();
        }

        /// <summary>
        /// コネクタのID（同じコネクタには同じID）
        /// The ID of a connector: a GUID given on first request and kept for the connector (its
        /// owner, number and location), so that the owner's connector and a neighbour's reference
        /// to it get the same ID. "" when there is no current contents.
        /// </summary>
        public static string GetConnectorGuid(Connector connector)
        {
            if (currentContents == null) return "";
            // For example, owner 12345, connector 2 and origin (1.5, 0, 3) give the key
            // "12345|2|1.5,0,3". A reference connector gives "12345|2|".
            string key = ElementIdUtils.ToIntValue(connector.Owner.Id).ToString() + "|" + connector.Id.ToString() + "|" + GetConnectorGuid_GetLocation(connector);
            string guid;
            if (!currentContents.idsOfConnectors.TryGetValue(key, out guid))
            {
                // A new GUID is made only for a key not seen before, so every later request for
                // that key returns the same text.
                guid = Guid.NewGuid().ToString();
                currentContents.idsOfConnectors[key] = guid;
            }
            return guid;
        }

        /// <summary>
        /// Reference connectors yield an empty string. Other connectors yield their origin as
        /// "X,Y,Z" in Revit's internal feet.
        /// </summary>
        private static string GetConnectorGuid_GetLocation(Connector connector)
        {
            if (connector.ConnectorType == ConnectorType.Reference) return "";
            XYZ origin = connector.Origin;
            // string.Format uses the current culture, so the decimal separator follows it. The key
            // text stays the same within one run.
            return string.Format("{0},{1},{2}", origin.X, origin.Y, origin.Z);
        }
    }
}
