/*
 * Creates Revit family symbols for imported parts, either through an in-process Revit API engine
 * or through a pool of external helper engines that split the parts among themselves. The
 * constructor hooks Revit failure and dialog events, and OnClosing unhooks them. Start always
 * creates the Revit API engine and, when settings select the helper, launches the helpers and
 * records which helper owns each part. CreateFamily sends each part to its helper, relaunching or
 * replacing a helper that fails, and falls back to the Revit API engine otherwise. Callers go
 * through the constructor, Start, any number of CreateFamily calls, Stop, and then OnClosing.
 */
using Autodesk.Revit.DB;

namespace SelveFen.UI.Import {

    public class ImportFamilyManufacturerManager {

        #region Constants
        
        /// <summary>
        /// Number of helper engines, which sizes every per-engine array here; Start deals parts to
        /// the engines in turn.
        /// </summary>
        private const int EngineProcessCount = 2;

        #endregion Constants


        #region Fields
        
        private Autodesk.Revit.UI.UIApplication uiApplication;

        /// <summary>
        /// Passed unchanged, together with manufacturer, to every engine this class creates.
        /// </summary>
        private string composer;

        private string manufacturer;

        /// <summary>
        /// Full path of the helper executable; it stays empty when no debug path is set and no
        /// installed helper is found.
        /// </summary>
        private string bimRvExeFileName;

        /// <summary>
        /// Kept from Start so that CreateFamily can relaunch a helper on the same source file.
        /// </summary>
        private string syrarioLinkFileName;

        /// <summary>
        /// Fallback for every part without a working helper; created in Start and closed in Stop,
        /// so Stop needs Start to have run first.
        /// </summary>
        private ImportFamilyManufacturerRevitApi familyManufacturerRevitApiEngine;

        /// <summary>
        /// Helpers indexed by engine number; null when the Revit API alone was chosen, after a
        /// failed launch, or after Stop.
        /// </summary>
        private ImportFamilyManufacturerBimRv[] familyManufacturerBimRvEngines;

        /// <summary>
        /// Maps each part's cache file name to its engine index; it is set to null together with
        /// the helper array.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> engineIndexOfPartsGuids;

        /// <summary>
        /// Parts that already got a family from either engine; a replacement helper is given only
        /// parts not in this set.
        /// </summary>
        private System.Collections.Generic.HashSet<string> createdPartsGuids;

        #endregion Fields
        

        #region Properties

        /// <summary>
        /// Goes false once Start picks the Revit API alone, a helper launch fails, or Stop runs.
        /// </summary>
        public bool IsEnabledBimRvEngine {
            get { return (this.familyManufacturerBimRvEngines != null); }
        }

        #endregion Properties


        /// <summary>
        /// Makes OnClosing unsubscribe only once, whether the caller or the finalizer reaches it
        /// first.
        /// </summary>
        private bool AlreadyClosinged=false;

        #region Constructors

        /// <summary>
        /// Events are hooked here and stay active until OnClosing. A debug folder path takes
        /// precedence over an installed helper, which is used only when the auto-engine setting is
        /// on.
        /// </summary>
        public ImportFamilyManufacturerManager(Autodesk.Revit.UI.UIApplication uiApplication, string composer, string manufacturer) {
            // 共通情報の設定
            this.uiApplication = uiApplication;
            this.composer = composer;
            this.manufacturer = manufacturer;

            // Event コールバックメソッドの登録
            uiApplication.Application.FailuresProcessing += this.FailuresProcessing;
            uiApplication.DialogBoxShowing += this.OnDialogBoxShowing;

            // BimRvEngine ファイル名の取得
            bimRvExeFileName=	"";
            if (ImportSettings.StaticSettings.DebugIsBimRvPath) {
                bimRvExeFileName = ImportSettings.StaticSettings.DebugBimRvPath + "\\SyrarioLinkBimRvFamilyManufacturer.exe";
            } else if (ImportSettings.StaticSettings.IsAutoFamilyEngineBimRv) {
                // Only the install path is used; the product version output is discarded.
                System.UInt32 dummyProductVer;
                string bimRvInstallPath;
                if (ImportSettings.TryGetInstalledBimRvEngine(uiApplication, out dummyProductVer, out bimRvInstallPath)) {
                    bimRvExeFileName = bimRvInstallPath + "\\SyrarioLinkBimRvFamilyManufacturer.exe";
                }
            }

            // メンバーの初期化
            this.createdPartsGuids = new System.Collections.Generic.HashSet<string>();
        }

        /// <summary>
        /// Unhooks the events through OnClosing if the caller never did.
        /// </summary>
        ~ImportFamilyManufacturerManager()
        {
            OnClosing();
        }

        public void OnClosing() {
            if(AlreadyClosinged)return;

           // Event コールバックメソッドの登録解除
            this.uiApplication.Application.FailuresProcessing -= this.FailuresProcessing;
            this.uiApplication.DialogBoxShowing -= this.OnDialogBoxShowing;

            AlreadyClosinged=true;
        }

        #endregion Constructors


        #region Operations

        /// <summary>
        /// Returns true on every path; a helper failure only means CreateFamily uses the Revit API
        /// engine instead.
        /// </summary>
        public bool Start(string syrarioLinkFileName, SelveFen.Documents.RevitContents revitContents, System.Collections.Generic.List<SelveFen.Elements.RevitPartsInstance> targetPartsInstances) {
            // familyManufacturerRevitApiEngine の準備
            this.familyManufacturerRevitApiEngine = new ImportFamilyManufacturerRevitApi(this.uiApplication, ImportSettings.GetFamilyCacheDirectory(this.uiApplication), this.composer, this.manufacturer);
            this.familyManufacturerRevitApiEngine.StartProgress += new ImportFamilyManufacturerStartProgressHandler(this.OnImportFamilyManufacturerStartProgress);
            this.familyManufacturerRevitApiEngine.UpdateProgress += new ImportFamilyManufacturerUpdateProgressHandler(this.OnImportFamilyManufacturerUpdateProgress);
            this.familyManufacturerRevitApiEngine.EndProgress += new ImportFamilyManufacturerEndProgressHandler(this.OnImportFamilyManufacturerEndProgress);

            // The Revit API is used alone unless a debug helper path is set or the helper is both
            // installed and enabled. For example, installed with auto off and no debug path gives
            // true, so the method returns with the helper array still null.
            bool isUseRevitAPI = ((ImportSettings.IsInstalledBimRvEngine(this.uiApplication) == false || ImportSettings.StaticSettings.IsAutoFamilyEngineBimRv == false) && ImportSettings.StaticSettings.DebugIsBimRvPath == false);
            if (isUseRevitAPI == true) return true;

            // familyManufacturerBimRvEngines の準備
            this.familyManufacturerBimRvEngines = new ImportFamilyManufacturerBimRv[EngineProcessCount];
            for (int index = 0; index < EngineProcessCount; index++) {
                string guid = System.Guid.NewGuid().ToString();
                // Each helper gets its own new folder named by a fresh GUID; that folder name
                // later yields its template file name.
                string cachedFamilysPath = ImportSettings.GetFamilyCacheDirectoryForCreateTemplate(this.uiApplication) + "\\" + guid;
                System.IO.Directory.CreateDirectory(cachedFamilysPath);
                ImportFamilyManufacturerBimRv familyManufacturerBimRvEngine = new ImportFamilyManufacturerBimRv(this.uiApplication, cachedFamilysPath, this.composer, this.manufacturer);
                familyManufacturerBimRvEngine.StartProgress += new ImportFamilyManufacturerStartProgressHandler(this.OnImportFamilyManufacturerStartProgress);
                familyManufacturerBimRvEngine.UpdateProgress += new ImportFamilyManufacturerUpdateProgressHandler(this.OnImportFamilyManufacturerUpdateProgress);
                familyManufacturerBimRvEngine.EndProgress += new ImportFamilyManufacturerEndProgressHandler(this.OnImportFamilyManufacturerEndProgress);
                this.familyManufacturerBimRvEngines[index] = familyManufacturerBimRvEngine;
            }

            System.Collections.Generic.List<string>[] targetPartsGuids = new System.Collections.Generic.List<string>[EngineProcessCount];
            for (int index = 0; index < EngineProcessCount; index++) {
                targetPartsGuids[index] = new System.Collections.Generic.List<string>();
            }
            this.engineIndexOfPartsGuids = new System.Collections.Generic.Dictionary<string, int>();
            int engineIndex = 0;
            // Parts are dealt in turn, so with two engines, parts A, B, C go to 0, 1, 0. If two
            // parts share a cache file name, both are added to their lists, but the map keeps the
            // later index.
            foreach (SelveFen.Elements.RevitPartsInstance partsInstance in targetPartsInstances) {
                SelveFen.Documents.RevitParts revitParts = revitContents.GetParts(partsInstance.PartsID);
                string svCacheName = ImportElementPartsInstance.GetFamilyName(revitContents, partsInstance);
                string svCacheFileName;
                string guidParts = ImportFamilyManufacturer.GetLoadFamilyName(svCacheName, revitParts, out svCacheFileName);
                targetPartsGuids[engineIndex].Add(svCacheFileName);
                this.engineIndexOfPartsGuids[svCacheFileName] = engineIndex;
                engineIndex++;
                if (engineIndex == EngineProcessCount) engineIndex = 0;
            }

            this.syrarioLinkFileName = syrarioLinkFileName;
            bool isError = false;
            for (int index = 0; index < EngineProcessCount; index++) {
                ImportFamilyManufacturerBimRv familyManufacturerBimRvEngine = this.familyManufacturerBimRvEngines[index];
                // Takes the text after the last backslash of CachePath, the GUID folder name, to
                // build "<CachePath>\<guid>.xml".
                string guid = familyManufacturerBimRvEngine.CachePath.Substring(familyManufacturerBimRvEngine.CachePath.LastIndexOf('\\') + 1);
                string bimRvTemplateRsvFileName = (familyManufacturerBimRvEngine.CachePath + "\\" + guid + ".xml");
                familyManufacturerBimRvEngine.SetTargetPartsGuids(targetPartsGuids[index]);
                // The last argument is true only for engine 0.
                bool result = familyManufacturerBimRvEngine.StartBimRv(this.bimRvExeFileName, syrarioLinkFileName, bimRvTemplateRsvFileName, index == 0);
                // The first failed launch ends the loop, so later helpers are never launched.
                if (result == false) {
                    isError = true;
                    break;
                }
            }
            // Every helper is cancelled and disposed, including unlaunched ones, and the map is
            // cleared, so every later CreateFamily call uses the Revit API.
            if (isError == true) {
                for (int index = 0; index < EngineProcessCount; index++) {
                    this.familyManufacturerBimRvEngines[index].CancelBimRv();
                    this.familyManufacturerBimRvEngines[index].Dispose();
                }
                this.familyManufacturerBimRvEngines = null;
                this.engineIndexOfPartsGuids = null;
            }
            return true;
        }

        /// <summary>
        /// Shuts down any helpers first, then the Revit API engine.
        /// </summary>
        public void Stop() {
            if (this.familyManufacturerBimRvEngines != null) {
                for (int index = 0; index < EngineProcessCount; index++) {
                    this.familyManufacturerBimRvEngines[index].CancelBimRv();
                    this.familyManufacturerBimRvEngines[index].Dispose();
                }
                this.familyManufacturerBimRvEngines = null;
                this.engineIndexOfPartsGuids = null;
            }
            this.familyManufacturerRevitApiEngine.Close();
        }

        /// <summary>
        /// partsGuid must equal the cache file name that Start used as a map key; unmatched parts
        /// go straight to the Revit API. Every path records partsGuid as created.
        /// </summary>
        public Autodesk.Revit.DB.FamilySymbol CreateFamily(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.BuiltInCategory category, Autodesk.Revit.DB.PartType partType, string familyName, string typeName, SelveFen.Documents.RevitParts revitParts, string partsGuid, System.Collections.Generic.List<ImportFamilyManufacturerCacheParameterInfo> parameterInfos, LoadFamilyCollectionWithGuid loadFamilies) {
            Autodesk.Revit.DB.FamilySymbol? familySymbol = null;
            if (this.engineIndexOfPartsGuids != null) {
                int engineIndex = 0;
                if (this.engineIndexOfPartsGuids.TryGetValue(partsGuid, out engineIndex) == true) {
                    // A replacement helper made below is not launched there, so it is launched
                    // here on the first part routed to its index.
                    if (this.familyManufacturerBimRvEngines[engineIndex].IsStartedEngine() == false) {
                        ImportFamilyManufacturerBimRv familyManufacturerBimRvEngine = this.familyManufacturerBimRvEngines[engineIndex];
                        string guid = familyManufacturerBimRvEngine.CachePath.Substring(familyManufacturerBimRvEngine.CachePath.LastIndexOf('\\') + 1);
                        string bimRvTemplateRsvFileName = (familyManufacturerBimRvEngine.CachePath + "\\" + guid + ".xml");
                        bool result = familyManufacturerBimRvEngine.StartBimRv(this.bimRvExeFileName, this.syrarioLinkFileName, bimRvTemplateRsvFileName, true);
                        if (result == false) {
                            familyManufacturerBimRvEngine.CancelBimRv();
                            familyManufacturerBimRvEngine.Dispose();
                            // Parts routed to this helper go to the Revit API from now on.
                            System.Collections.Generic.List<string> failedPartsGuids = new System.Collections.Generic.List<string>();
                            // Keys are gathered first because removing entries from a Dictionary
                            // while enumerating it throws.
                            foreach (System.Collections.Generic.KeyValuePair<string, int> pair in this.engineIndexOfPartsGuids) {
                                if (pair.Value == engineIndex) failedPartsGuids.Add(pair.Key);
                            }
                            foreach (string s in failedPartsGuids) this.engineIndexOfPartsGuids.Remove(s);
                            familySymbol = this.familyManufacturerRevitApiEngine.Create(document, category, partType, familyName, typeName, revitParts, parameterInfos, loadFamilies);
                            this.createdPartsGuids.Add(partsGuid);
                            return familySymbol;
                        }
                        // Raised without a null check, so a StartProgress handler must be
                        // attached.
                        this.StartProgress(Properties.LanguageText.ResourceManager.GetString("ImportFamilyManufacturer.ProgressMessage02"), true);
                    }
                    familySymbol = this.familyManufacturerBimRvEngines[engineIndex].Create(document, category, partType, familyName, typeName, revitParts, parameterInfos, loadFamilies);
                    // If the helper returns null without aborting, only this part falls back to
                    // the Revit API and the helper keeps running.
                    if (familySymbol == null) {
                        if (this.familyManufacturerBimRvEngines[engineIndex].IsAbortedEngine() == true) {
                            this.familyManufacturerBimRvEngines[engineIndex].CancelBimRv();
                            // The replacement's work is this engine's parts minus the current part
                            // and created ones. For example, if engine 0 holds A, C, E, A was
                            // created and C aborts, the list is [E].
                            System.Collections.Generic.List<string> newTargetPartsGuids = new System.Collections.Generic.List<string>();
                            foreach (string s in this.engineIndexOfPartsGuids.Keys) {
                                if (s == partsGuid) continue;
                                if (this.engineIndexOfPartsGuids[s] != engineIndex) continue;
                                if (this.createdPartsGuids.Contains(s) == true) continue;
                                newTargetPartsGuids.Add(s);
                            }
                            this.familyManufacturerBimRvEngines[engineIndex].Dispose();
                            string guid = System.Guid.NewGuid().ToString();
                            string cachePath = ImportSettings.GetFamilyCacheDirectoryForCreateTemplate(this.uiApplication) + "\\" + guid;
                            System.IO.Directory.CreateDirectory(cachePath);
                            // The current part still falls through to the Revit API below; the new
                            // helper serves only later parts.
                            ImportFamilyManufacturerBimRv familyManufacturerBimRvEngine = new ImportFamilyManufacturerBimRv(this.uiApplication, cachePath, this.composer, this.manufacturer);
                            familyManufacturerBimRvEngine.StartProgress += new ImportFamilyManufacturerStartProgressHandler(this.OnImportFamilyManufacturerStartProgress);
                            familyManufacturerBimRvEngine.UpdateProgress += new ImportFamilyManufacturerUpdateProgressHandler(this.OnImportFamilyManufacturerUpdateProgress);
                            familyManufacturerBimRvEngine.EndProgress += new ImportFamilyManufacturerEndProgressHandler(this.OnImportFamilyManufacturerEndProgress);
                            familyManufacturerBimRvEngine.SetTargetPartsGuids(newTargetPartsGuids);
                            this.familyManufacturerBimRvEngines[engineIndex] = familyManufacturerBimRvEngine;
                        }
                    }
                }
            }
            if (familySymbol == null) {
                // Reached when helpers are off, the part is unmapped, or the helper gave no
                // symbol.
                familySymbol = this.familyManufacturerRevitApiEngine.Create(document, category, partType, familyName, typeName, revitParts, parameterInfos, loadFamilies);
            }
            this.createdPartsGuids.Add(partsGuid);
            return familySymbol;
        }

        #endregion Operations


        #region Events

        /// <summary>
        /// Re-raised from whichever engine reports progress. Each is invoked without a null check,
        /// so handlers must be attached before Start.
        /// </summary>
        public event ImportFamilyManufacturerStartProgressHandler StartProgress;
        public event ImportFamilyManufacturerUpdateProgressHandler UpdateProgress;
        public event ImportFamilyManufacturerEndProgressHandler EndProgress;

        /// <summary>
        ///ImportFamilyManufacturer.StartProgress event handler.
        /// </summary>
        private void OnImportFamilyManufacturerStartProgress(string progressText, bool isVisibleBar) {
            this.StartProgress(progressText, isVisibleBar);
        }

        /// <summary>
        ///ImportFamilyManufacturer.UpdateProgress event handler.
        /// </summary>
        private bool OnImportFamilyManufacturerUpdateProgress(int progressPosition) {
            // The subscriber's return value goes back to the reporting engine.
            return this.UpdateProgress(progressPosition);
        }

        /// <summary>
        ///ImportFamilyManufacturer.EndProgress event handler.
        /// </summary>
        private void OnImportFamilyManufacturerEndProgress() {
            this.EndProgress();
        }

        /// <summary>
        /// Deletes every warning in each failure batch and continues. Errors are left to Revit, and
        /// this applies to every transaction while the handler is subscribed.
        /// </summary>
        private void FailuresProcessing(object sender, Autodesk.Revit.DB.Events.FailuresProcessingEventArgs e) {
            Autodesk.Revit.DB.FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
            // Returns without setting a processing result when no accessor is available.
            if (failuresAccessor == null) return;
            failuresAccessor.DeleteAllWarnings();
            e.SetProcessingResult(Autodesk.Revit.DB.FailureProcessingResult.Continue);
        }
        #endregion Events

        /// <summary>
        /// Only task dialogs whose id matches the string exactly, using ordinal, case-sensitive
        /// comparison, get an overridden result; every other dialog is left as it is.
        /// </summary>
        private void OnDialogBoxShowing(object sender, Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs e)
        {
            Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs? args = e as Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs;
            string id = e.DialogId;
            if(args!=null && e.DialogId.Equals("TaskDialog_Foreign_File"))
            {
                // 選択された項目に対応する番号をオーバーライド
                e.OverrideResult((int)1001);
            }
        }

    }

}
