/*
 * Turns a loaded source model into Revit elements in a fixed order. Initialize wraps each source
 * element into an import element. Import then builds the helper loaders, creates or maps levels in
 * one transaction, creates routes before parts so parts can join route ends, and finally creates
 * spaces. Every created element is recorded in an ID map that drives skipping, connector joining
 * and lookups; the import elements receive this object while creating, so the public Find and Get
 * methods serve them. Progress is reported per section, a cancel from the progress dialog ends the
 * run early, and Close stops the family-building engine afterwards.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Forms;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// 取り込むファイルの内容：Revitの要素を作成する
    /// </summary>
    public class ImportDocumentContents
    {
        /// <summary>
        /// Source model: elements, levels, connector linkages, and route, system and family
        /// definitions, all looked up by integer ID.
        /// </summary>
        private RevitContents contents;
        /// <summary>
        /// One wrapper per source element that could be wrapped; filled by Initialize, and its
        /// order drives the creation phases.
        /// </summary>
        private List<ImportElement> importElements = new List<ImportElement>();
        /// <summary>
        /// Source level ID to Revit level, filled in Import's first phase and read by GetLevel.
        /// </summary>
        private Dictionary<int, Level> levels = new Dictionary<int, Level>();
        /// <summary>
        /// Source element ID to created Revit ID. A key being present means the element is created,
        /// which is how duplicates are skipped and neighbours are found; flanges map to
        /// InvalidElementId.
        /// </summary>
        private Dictionary<int, ElementId> createdElements = new Dictionary<int, ElementId>();
        /// <summary>
        /// These three loaders are only assigned in Import, so the mapping and family lookups below
        /// need Import to have run first.
        /// </summary>
        private LoadMEPCurveTypeCollection loadMEPCurveTypes;
        private LoadMEPSystemTypeCollection loadMEPSystemTypes;
        private LoadFamilyCollectionWithGuid loadFamilies;
        /// <summary>
        /// Created in Import, and stopped and released only by Close.
        /// </summary>
        private ImportFamilyManufacturerManager familyManufacturerManager;

        /// <summary>パラメータの設定</summary>
        public ImportParametersManager ParametersManager = new ImportParametersManager();

        /// <summary>プロジェクトの位置(取り込み位置の基点)</summary>
        public Point ProjectLocation = new Point(0.0, 0.0, 0.0);

        public ImportDocumentContents(RevitContents contents)
        {
            this.contents = contents;
        }

        public RevitContents Contents { get { return this.contents; } }

        /// <summary>
        /// 取り込む要素を準備する：要素ごとに進捗を1つ進める
        /// </summary>
        public bool Initialize(Document document, ProgressHandle progressHandle, ref string message, ref bool isProgramError)
        {
            // One progress step per source element, including those that yield no import element;
            // when SetValue reports a cancel, the method returns false and leaves the list partly
            // filled.
            int position = 0;
            foreach (RevitElement element in this.contents.Elements)
            {
                ImportElement importElement = ImportElement.CreateRevitElement(element);
                if (importElement != null) this.importElements.Add(importElement);
                if (ProgressDialog.SetValue(progressHandle, ++position) == true) return false;
            }
            // The base point from the settings replaces the origin only when the pass finishes and
            // the setting asks for it.
            if (ImportSettings.StaticSettings.IsLoadProjectLocation) this.ProjectLocation = ImportSettings.StaticSettings.BasePoint;
            return true;
        }

        /// <summary>
        /// 要素を作成する：レベル、ルート、部材、スペースの順
        /// </summary>
        public Result Import(ProgressHandle progressHandle, Document document, Dictionary<int, object> mapLevels)
        {
            this.loadMEPCurveTypes = new LoadMEPCurveTypeCollection(document);
            this.loadMEPSystemTypes = new LoadMEPSystemTypeCollection(document);
            this.loadFamilies = new LoadFamilyCollectionWithGuid(document);

            // レベル
            ProgressDialog.SetSection(progressHandle, 0, Math.Max(1, this.contents.Levels.Count));
            // Section 0 covers levels, and the Math.Max(1, ...) above keeps the section nonzero
            // when there are no levels. All levels share one transaction, so a cancel rolls back
            // every level created in this pass.
            Transaction transaction = new Transaction(document);
            transaction.Start("Level");
            int position = 0;
            foreach (RevitLevel revitLevel in this.contents.Levels.Values)
            {
                object mapped = null;
                // An entry in mapLevels that is a Level reuses that existing level. A missing
                // entry, a null map or any non-Level value creates a new level at the source
                // elevation scaled by Constants.MmToFeet, named after the source level.
                if (mapLevels != null) mapLevels.TryGetValue(revitLevel.ID, out mapped);
                Level level = mapped as Level;
                if (level == null)
                {
                    level = Level.Create(document, revitLevel.Elevation * Constants.MmToFeet);
                    level.Name = revitLevel.Name;
                }
                this.levels[revitLevel.ID] = level;
                if (ProgressDialog.SetValue(progressHandle, ++position) == true)
                {
                    transaction.RollBack();
                    return Result.Cancelled;
                }
            }
            transaction.Commit();

            // ルートを先に作り、部材(継手)はその端に接続する
            List<ImportElement> ordered = new List<ImportElement>();
            // Routes and flex routes come first, then parts; Import calls CreateElement only for
            // these and for spaces. For example, the source order part, route, part becomes route,
            // part, part.
            foreach (ImportElement e in this.importElements)
            {
                if (e is ImportElementMEPRouteInstance || e is ImportElementMEPFlexRouteInstance) ordered.Add(e);
            }
            foreach (ImportElement e in this.importElements)
            {
                if (e is ImportElementPartsInstance) ordered.Add(e);
            }
            ProgressDialog.SetSection(progressHandle, 1, Math.Max(1, ordered.Count));
            position = 0;
            this.familyManufacturerManager = new ImportFamilyManufacturerManager(SelveFen.UI.Import.Import.UIApplication, SelveFen.UI.Import.Import.Composer, SelveFen.UI.Import.Import.Manufacturer);
            // ファミリ作成中は現在の位置のまま中止だけを確かめる
            this.familyManufacturerManager.StartProgress += (text, isVisibleBar) => { };
            this.familyManufacturerManager.UpdateProgress += (p) => ProgressDialog.SetValue(progressHandle, position);
            this.familyManufacturerManager.EndProgress += () => { };
            // Started with an empty parts list; the engine is running from here on, so
            // GetFamilySymbol can ask it to build families.
            this.familyManufacturerManager.Start(SelveFen.UI.Import.Import.FileName, this.contents, new List<RevitPartsInstance>());
            foreach (ImportElement importElement in ordered)
            {
                // An ID may already be registered, for instance a flange marked by
                // AddFlangeElementCreatedDictionary or an element registered while another was
                // created, and it is then not created twice.
                if (this.createdElements.ContainsKey(importElement.ID) == false) this.CreateElement(importElement, document);
                // A cancel returns at once without stopping the family engine; that is left to
                // Close.
                if (ProgressDialog.SetValue(progressHandle, ++position) == true) return Result.Cancelled;
            }

            // スペース
            ProgressDialog.SetSection(progressHandle, 2, Math.Max(1, this.importElements.Count));
            // The last section counts every import element, not only spaces, so progress advances
            // evenly over the whole list.
            position = 0;
            foreach (ImportElement importElement in this.importElements)
            {
                if (importElement is ImportElementSpatial && this.createdElements.ContainsKey(importElement.ID) == false) this.CreateElement(importElement, document);
                if (ProgressDialog.SetValue(progressHandle, ++position) == true) return Result.Cancelled;
            }
            return Result.Succeeded;
        }

        /// <summary>1要素を作成し、作成済みに登録してSyrarioGUIDを書く</summary>
        private void CreateElement(ImportElement importElement, Document document)
        {
            // Any exception is logged against the source element's unique ID and swallowed, so one
            // failure does not stop the import. The failed element stays unregistered, so later
            // neighbours do not try to join it.
            try
            {
                Element element = importElement.CreateRevitElement(this, document);
                if (element == null) return;
                // Registration may already have happened inside CreateRevitElement; only when it
                // did not is the element registered here, with the GUID written.
                if (this.createdElements.ContainsKey(importElement.ID) == false) this.AddElementCreatedDictionary(importElement.Get(), element, true);
                // 作成済みの隣の要素と接続
                this.ConnectToCreatedElements(document, importElement);
            }
            catch (Exception exception)
            {
                Debugger.AddException(exception, importElement.Get().UniqueID);
            }
        }

        /// <summary>既に作成した隣の要素(ルート、部材)とつながるコネクタを接続する</summary>
        private void ConnectToCreatedElements(Document document, ImportElement importElement)
        {
            // One transaction per element, committed in finally. Connections made before an
            // exception are therefore kept, and the exception then reaches CreateElement's
            // handler.
            Transaction transaction = new Transaction(document);
            transaction.Start("Connect");
            try
            {
                foreach (RevitConnector revitConnector in importElement.Connectors)
                {
                    RevitConnectorLinkage linkage;
                    // Only connectors whose linked element is already created are joined, so each
                    // pair is joined once, when the second of the two is created.
                    if (this.contents.ConnectorLinkages.TryGetValue(revitConnector.ID, out linkage) == false) continue;
                    RevitElement nextElement = this.contents.Elements[linkage.NextElementID];
                    if (nextElement == null || this.createdElements.ContainsKey(nextElement.ID) == false) continue;
                    Connector next = this.FindElementConnector(document, nextElement.Connectors[linkage.NextConnectorID]);
                    Connector own = this.FindElementConnector(document, revitConnector);
                    // Both ends must resolve to real connectors, and an existing connection is not
                    // made again.
                    if (next != null && own != null && next.IsConnectedTo(own) == false) own.ConnectTo(next);
                }
            }
            finally
            {
                transaction.Commit();
            }
        }

        /// <summary>作成済みの要素を登録し、SyrarioGUIDを書く</summary>
        public void AddElementCreatedDictionary(RevitElement revitElement, Element element, bool isSetSyrarioGuid)
        {
            // The ID is registered before any GUID work, so the element counts as created even
            // when the GUID is empty or the parameter is missing or read-only.
            this.createdElements[revitElement.ID] = element.Id;
            if (isSetSyrarioGuid == false || string.IsNullOrEmpty(revitElement.SyrarioGuid)) return;
            Parameter parameter = element.get_Parameter(Application.ParameterGUIDOfSyrarioGUID);
            if (parameter == null || parameter.IsReadOnly) return;
            // The GUID write gets its own transaction, which is committed even if Set throws.
            Transaction transaction = new Transaction(element.Document);
            transaction.Start("SyrarioGUID");
            try
            {
                parameter.Set(revitElement.SyrarioGuid);
            }
            finally
            {
                transaction.Commit();
            }
        }

        /// <summary>継手に含まれたフランジを作成済みにする</summary>
        public void AddFlangeElementCreatedDictionary(RevitElement revitElement)
        {
            // InvalidElementId marks the flange as done, so the creation loops skip it, without
            // pointing at a real element.
            this.createdElements[revitElement.ID] = ElementId.InvalidElementId;
        }

        /// <summary>作成済みのRevit要素</summary>
        public Element GetCreatedElement(Document document, int elementID)
        {
            ElementId id;
            // Unknown IDs give null, which FindElementConnector treats as not yet created.
            if (this.createdElements.TryGetValue(elementID, out id) == false) return null;
            return document.GetElement(id);
        }

        /// <summary>Syrarioのコネクタの位置にある、作成済み要素のコネクタ</summary>
        public Connector FindElementConnector(Document document, RevitConnector revitConnector)
        {
            if (revitConnector == null) return null;
            Element element = this.GetCreatedElement(document, revitConnector.OwnerElementID);
            if (element == null) return null;
            XYZ point = GeometryUtils.CreateXYZ(revitConnector.Point, true);
            // Picks the created element's connector nearest to the source connector point, with no
            // distance limit. With connectors 0.02 and 1.5 away the first wins, and a lone
            // connector is returned however far away it is. On equal distance the earlier
            // connector stays because the comparison is strict.
            Connector nearest = null;
            foreach (Connector connector in ImportElement.GetConnectors(element))
            {
                if (nearest == null || connector.Origin.DistanceTo(point) < nearest.Origin.DistanceTo(point)) nearest = connector;
            }
            return nearest;
        }

        /// <summary>SyrarioのレベルIDに対するRevitのレベル</summary>
        public Level GetLevel(int levelID)
        {
            Level level;
            // An unknown level ID falls back to the first level in the map's enumeration order:
            // asking for 7 when only 1 and 2 exist returns one of those. The result is null only
            // when no level exists.
            if (this.levels.TryGetValue(levelID, out level)) return level;
            foreach (Level l in this.levels.Values)
            {
                return l;
            }
            return null;
        }

        /// <summary>ルートのサブセットにマッピングされたタイプ、なければカテゴリの最初のタイプ</summary>
        public MEPCurveType FindMappingMEPCurveType(Document document, ImportElement importElement)
        {
            // Null for anything that is not a route or whose route type is unknown. The mapping is
            // looked up by group key and type name; if there is none, or its type is not loaded,
            // the first loaded type of the route type's category and group key is used.
            RevitMEPRouteInstance routeInstance = importElement.Get() as RevitMEPRouteInstance;
            RevitMEPRouteType routeType;
            if (routeInstance == null || this.contents.MEPRouteTypes.TryGetValue(routeInstance.MEPTypeID, out routeType) == false) return null;
            ImportMappingSubSetItem item = ImportSettings.ImportMapping.GetSubSetMappingItem(routeType.BunruiGroupKey, routeType.Name);
            MEPCurveType type = (item != null) ? this.loadMEPCurveTypes.GetMEPCurveType(item) : null;
            if (type == null) type = this.loadMEPCurveTypes.GetFirstMEPCurveType((BuiltInCategory)routeType.CategoryID, routeType.BunruiGroupKey);
            return type;
        }

        /// <summary>ルートの系統の用途にマッピングされたシステムタイプ、なければカテゴリの最初のもの</summary>
        public MEPSystemType FindMappingMEPSystemType(Document document, ImportElement importElement)
        {
            RevitMEPRouteInstance routeInstance = importElement.Get() as RevitMEPRouteInstance;
            if (routeInstance == null) return null;
            RevitMEPSystem system;
            RevitMEPSystemType systemType = null;
            if (this.contents.MEPSystems.TryGetValue(routeInstance.MEPSystemID, out system)) this.contents.MEPSystemTypes.TryGetValue(system.SystemTypeID, out systemType);
            MEPSystemType type = null;
            if (systemType != null)
            {
                ImportMappingPurposeItem item = ImportSettings.ImportMapping.GetPurposeMappingItem(systemType.BunruiGroupKey, systemType.Name);
                if (item != null) type = this.loadMEPSystemTypes.GetMEPSystemType(item);
            }
            if (type == null)
            {
                // Without a mapped system type, the fallback category is piping systems for pipes
                // and duct systems for every other route kind.
                BuiltInCategory category = (routeInstance.ElementType == ElementTypes.MEPPipe) ? BuiltInCategory.OST_PipingSystem : BuiltInCategory.OST_DuctSystem;
                type = this.loadMEPSystemTypes.GetFirstMEPSystemType(category);
            }
            return type;
        }

        /// <summary>継手に接続するルートのサブセットID</summary>
        public int FindMEPRouteTypeIDForFitting(ImportElementMEPPartsInstance partsInstance)
        {
            // The first linked connector whose neighbour is a route decides, in connector order; 0
            // means no connected route.
            foreach (RevitConnector revitConnector in partsInstance.Connectors)
            {
                RevitConnectorLinkage linkage;
                if (this.contents.ConnectorLinkages.TryGetValue(revitConnector.ID, out linkage) == false) continue;
                RevitMEPRouteInstance route = this.contents.Elements[linkage.NextElementID] as RevitMEPRouteInstance;
                if (route != null) return route.MEPTypeID;
            }
            return 0;
        }

        /// <summary>部材のマッピング項目とそのファミリタイプ</summary>
        public FamilySymbol GetMappingFamilySymbol(Document document, ImportElementPartsInstance partsInstance, out ImportMappingPartsItem mappingPartsItem)
        {
            mappingPartsItem = null;
            RevitMEPFamily mepFamily = null;
            ImportElementMEPPartsInstance mepPartsInstance = partsInstance as ImportElementMEPPartsInstance;
            if (mepPartsInstance == null || this.contents.MEPFamilies.TryGetValue(mepPartsInstance.MEPFamilyID, out mepFamily) == false) return null;
            // mappingPartsItem stays set even when the later steps return null, so the caller can
            // see that a mapping exists whose family or type did not resolve.
            mappingPartsItem = ImportSettings.ImportMapping.GetPartsMappingItem(mepFamily.BunruiGroupKey, mepFamily.FullName, mepPartsInstance.Mirrored);
            if (mappingPartsItem == null) return null;
            Family family = this.loadFamilies.GetFamily(mappingPartsItem);
            if (family == null) return null;
            foreach (ElementId id in family.GetFamilySymbolIds())
            {
                FamilySymbol symbol = document.GetElement(id) as FamilySymbol;
                // Type names must match exactly, including case.
                if (symbol != null && symbol.Name == mappingPartsItem.TypeName) return symbol;
            }
            return null;
        }

        /// <summary>Syrarioファミリ(設定で指定されたユーザーのファミリ)のタイプ</summary>
        public FamilySymbol GetUserFamilySymbol(Document document, ImportElementPartsInstance partsInstance, ref ImportSyrarioFamilySetting familySetting)
        {
            ImportElementMEPPartsInstance mepPartsInstance = partsInstance as ImportElementMEPPartsInstance;
            RevitMEPFamily mepFamily;
            if (mepPartsInstance == null || this.contents.MEPFamilies.TryGetValue(mepPartsInstance.MEPFamilyID, out mepFamily) == false) return null;
            if (string.IsNullOrEmpty(mepFamily.FolderFullID)) return null;
            // The family settings are read from the install folder again on each call.
            ImportSyrarioFamilySettings settings = new ImportSyrarioFamilySettings(Application.GetInstallFilesDirectory() + "\\SyrarioFamilies");
            if (settings.Load() == false) return null;
            ImportSyrarioFamilySetting setting = settings.GetFamilySetting(mepFamily.FolderFullID);
            if (setting == null) return null;
            Family family = this.loadFamilies.GetFamily(setting.FamilyName);
            if (family == null)
            {
                family = ImportFamilyManufacturer.LoadFamily(document, setting.FamilyFileName);
                if (family == null) return null;
                this.loadFamilies.Add(family);
            }
            // familySetting is changed only once a family is found or loaded, and the first type
            // of that family is returned, whatever its name.
            familySetting = setting;
            foreach (ElementId id in family.GetFamilySymbolIds())
            {
                return document.GetElement(id) as FamilySymbol;
            }
            return null;
        }

        /// <summary>
        /// 部材のファミリタイプ：マッピング、Syrarioファミリ、作成したファミリの順
        /// </summary>
        public FamilySymbol GetFamilySymbol(Document document, ImportElementPartsInstance partsInstance, ref ImportMappingPartsItem mappingPartsItem, ref ImportSyrarioFamilySetting familySetting)
        {
            FamilySymbol familySymbol = this.GetMappingFamilySymbol(document, partsInstance, out mappingPartsItem);
            if (familySymbol != null) return familySymbol;
            // A mapping item left over from a failed mapping lookup is cleared, so it is not
            // applied to a symbol from another source.
            mappingPartsItem = null;
            familySymbol = this.GetUserFamilySymbol(document, partsInstance, ref familySetting);
            if (familySymbol != null) return familySymbol;
            RevitPartsInstance revitPartsInstance = partsInstance.Get() as RevitPartsInstance;
            RevitParts revitParts = this.contents.GetParts(revitPartsInstance.PartsID);
            if (revitParts == null) return null;
            PartType partType;
            BuiltInCategory category = ImportElementPartsInstance.GetFamilyCategory(this, partsInstance, null, out partType);
            string familyName = ImportElementPartsInstance.GetFamilyName(this, partsInstance);
            string partsGuid;
            ImportFamilyManufacturer.GetLoadFamilyName(familyName, revitParts, out partsGuid);
            // Last resort: the family engine builds a family inside a transaction. Clearing the
            // variable after Commit means finally rolls back only when CreateFamily or Commit
            // throws, and the exception still propagates.
            Transaction transaction = new Transaction(document);
            try
            {
                transaction.Start("CreateFamily");
                familySymbol = this.familyManufacturerManager.CreateFamily(document, category, partType, familyName, ImportElementPartsInstance.GetTypeName(this, partsInstance), revitParts, partsGuid, new List<ImportFamilyManufacturerCacheParameterInfo>(), this.loadFamilies);
                transaction.Commit();
                transaction = null;
            }
            finally
            {
                if (transaction != null) transaction.RollBack();
            }
            return familySymbol;
        }

        /// <summary>後始末：ファミリ作成のエンジンを止める</summary>
        public void Close()
        {
            // A call before Import, or a second call, returns at once.
            if (this.familyManufacturerManager == null) return;
            this.familyManufacturerManager.Stop();
            this.familyManufacturerManager.OnClosing();
            this.familyManufacturerManager = null;
        }
    }

    /// <summary>
    /// マッピングで指定されたパラメータを要素とタイプに書く
    /// </summary>
    public class ImportParametersManager
    {
        /// <summary>タイプにパラメータを書く：プレビューでも同じタイプに書く</summary>
        public FamilySymbol SetMappingParameterToFamilySymbol(FamilySymbol familySymbol, ImportElementPartsInstance partsInstance, ImportMappingPartsItemParameters parameters, bool previewMode)
        {
            // previewMode changes nothing here; the parameters are always written to the given
            // symbol, which is returned as passed in.
            SetMappingParameterToElement(familySymbol, partsInstance, parameters);
            return familySymbol;
        }

        /// <summary>要素にパラメータを書く：値は格納の型に合わせて読む</summary>
        public static void SetMappingParameterToElement(Element element, ImportElementPartsInstance partsInstance, ImportMappingPartsItemParameters parameters)
        {
            // Parameters are found by name, and missing or read-only ones are skipped. Text is
            // parsed with the current culture, and values that do not parse are skipped. Integer
            // parameters take the parsed number truncated toward zero, so "2.7" gives 2 and "-1.5"
            // gives -1. Doubles are written as parsed with no unit conversion, strings are written
            // as given, and other storage types are ignored.
            if (parameters == null) return;
            foreach (ImportMappingPartsItemParameter item in parameters)
            {
                Parameter parameter = element.LookupParameter(item.Name);
                if (parameter == null || parameter.IsReadOnly) continue;
                double d;
                switch (parameter.StorageType)
                {
                    case StorageType.Double:
                        if (double.TryParse(item.Value, out d)) parameter.Set(d);
                        break;
                    case StorageType.Integer:
                        if (double.TryParse(item.Value, out d)) parameter.Set((int)d);
                        break;
                    case StorageType.String:
                        parameter.Set(item.Value);
                        break;
                }
            }
        }
    }
}
