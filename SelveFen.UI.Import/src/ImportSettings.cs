/*
 * Holds the import feature's settings as static state shared across the process. A string
 * key/value table is read from an XML file under the user's local application data, along with the
 * mapping and parameter setting objects, four extensible-storage schemas, and typed flags copied
 * into the nested StaticSettings class. Load must run first, because it creates the table that
 * every getter, SetValue and Save use. RefreshStaticSettings then converts the stored strings into
 * typed flags, and Save writes the table and the mapping back to disk. Other helpers give
 * per-Revit-version cache folders and fixed MEP category lists, and scan the registry for an
 * installed engine that matches the running Revit version.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Microsoft.Win32;
using DotCAD.Math;
using System.Xml;
using SelveFen.UI.Import.Properties;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// インポートの設定。
    /// </summary>
    public class ImportSettings
    {
        /// <summary>
        ///     Syrario LinkフォーマットのRevit要素のPropertyスキーマを複数のドキュメントで共有するためのクラス。
        /// </summary>
        public static Schema ParameterSchema;

        /// <summary>
        ///     Syrario Linkフォーマットのドキュメントのプロパティ作成時間を複数のドキュメントで共有するためのクラス。
        /// </summary>
        public static Schema TimeSchema;

        /// <summary>
        ///     Syrario LinkフォーマットのドキュメントのRevit要素のUniqueIDを複数のドキュメントで共有するためのクラス。
        /// </summary>
        public static Schema ElementSchema;

        /// <summary>
        ///     Syrario LinkフォーマットのドキュメントのファミリーのGUIDを複数のドキュメントで共有するためのクラス。
        /// </summary>
        public static Schema FamilyGuidSchema;

        /// <summary>
        /// 要素のIFC属性をRevit要素のプロパティにマッピングする設定
        /// </summary>
        public static ImportMapping ImportMapping;

        /// <summary>
        /// IFCプロパティマッピング対象のRevitパラメータ
        /// </summary>
        public static ImportParametersSetting ImportParametersSetting;

        /// <summary>
        /// インポートビュースケジュールするパラメータ
        /// </summary>
        public static ImportViewScheduleParameterSetting ImportViewScheduleParameterSetting;

        /// <summary>
        /// バージョン（ファイルフォーマットを呼んでもいいかどうか）
        /// </summary>
        public static uint LoadFileFormatVersion;

        // 設定
        private static Dictionary<string, string> parameters;

        /// <summary>
        /// Rv Loader にBIMrvのテストモード指示ファイルがあるか
        /// </summary>
        public static bool IsEnabledBimRvTestMode
        {
            // The file is checked on every access rather than cached, so creating or deleting the
            // marker file in the settings directory takes effect at the next
            // RefreshStaticSettings. Only the file's existence matters, not its content.
            get
            {
                string fileName = Application.GetSettingsDirectory() + "\\SyrarioLinkRvTest.dat";
                return File.Exists(fileName);
            }
        }

        /// <summary>
        ///     Syrario Linkキャッシュディレクトリを取得するメソッド。
        /// </summary>
        /// <returns>Syrario Linkキャッシュディレクトリ</returns>
        public static string GetFamilyCacheDirectory(UIApplication uiApplication)
        {
            // The Revit version number is appended as a subfolder, so each Revit version on the
            // machine gets its own cache folder.
            string familyCacheDirectory = Application.GetSettingsDirectory() + "\\FamilyCaches";
            familyCacheDirectory += "\\" + uiApplication.Application.VersionNumber;
            if (!Directory.Exists(familyCacheDirectory))
            {
                try
                {
                    Directory.CreateDirectory(familyCacheDirectory);
                }
                catch (Exception)
                {
                    // If the folder cannot be created, the caller gets an empty string instead of
                    // an exception, so callers must treat an empty result as "no cache available"
                    // rather than as a path.
                    return "";
                }
            }
            return familyCacheDirectory;
        }

        /// <summary>
        ///     Syrario Link「BIM rv」機能郡作成で使用するキャッシュディレクトリを取得するメソッド。
        /// </summary>
        /// <returns>Syrario Linkキャッシュディレクトリ</returns>
        public static string GetFamilyCacheDirectoryForCreateTemplate(UIApplication uiApplication)
        {
            // Uses the same layout as GetFamilyCacheDirectory but a separate root folder, keeping
            // template-creation caches apart from the ordinary family cache. An empty string again
            // means the folder could not be created.
            string familyCacheDirectory = Application.GetSettingsDirectory() + "\\FamilyCachesBySyrarioLinkRv";
            familyCacheDirectory += "\\" + uiApplication.Application.VersionNumber;
            if (!Directory.Exists(familyCacheDirectory))
            {
                try
                {
                    Directory.CreateDirectory(familyCacheDirectory);
                }
                catch (Exception)
                {
                    return "";
                }
            }
            return familyCacheDirectory;
        }

        /// <summary>
        /// 継手または付属品か
        /// </summary>
        /// <param name="builtInCategory">Revitのビルトインカテゴリ</param>
        /// <returns>継手または付属品</returns>
        public static bool IsFittingOrAccessory(BuiltInCategory builtInCategory)
        {
            // True for exactly six categories: pipe and duct fittings and accessories, plus cable
            // tray and conduit fittings. Cable tray and conduit accessories, and straight segments
            // such as pipes or ducts, return false.
            return
                builtInCategory == BuiltInCategory.OST_PipeFitting ||
                builtInCategory == BuiltInCategory.OST_PipeAccessory ||
                builtInCategory == BuiltInCategory.OST_DuctFitting ||
                builtInCategory == BuiltInCategory.OST_DuctAccessory ||
                builtInCategory == BuiltInCategory.OST_CableTrayFitting ||
                builtInCategory == BuiltInCategory.OST_ConduitFitting;
        }

        /// <summary>
        /// 設備機器のカテゴリか判定する。
        /// </summary>
        /// <param name="builtInCategory">カテゴリ</param>
        /// <returns>判定結果</returns>
        public static bool IsFacilityMachineCategory(BuiltInCategory builtInCategory)
        {
            // A fresh list is built on each call and searched linearly. The enum is compared as
            // its integer value because the list stores ints, so OST_Sprinklers is found while
            // OST_PipeCurves is not.
            List<int> categories = GetFacilityMachineCategories();
            return categories.Contains((int)builtInCategory);
        }

        /// <summary>
        /// 設備機器のカテゴリを取得する。
        /// </summary>
        /// <returns>設備機器のカテゴリ</returns>
        public static List<int> GetFacilityMachineCategories()
        {
            // Returns a new list on each call, holding 15 equipment and device categories
            // including generic models. Callers may modify it freely, and
            // GetImportCorrespondedCategories relies on this when it appends to it.
            List<int> categories = new List<int>();
            categories.Add((int)BuiltInCategory.OST_DuctTerminal);
            categories.Add((int)BuiltInCategory.OST_MechanicalEquipment);
            categories.Add((int)BuiltInCategory.OST_PlumbingFixtures);
            categories.Add((int)BuiltInCategory.OST_Sprinklers);
            categories.Add((int)BuiltInCategory.OST_ElectricalEquipment);
            categories.Add((int)BuiltInCategory.OST_ElectricalFixtures);
            categories.Add((int)BuiltInCategory.OST_CommunicationDevices);
            categories.Add((int)BuiltInCategory.OST_DataDevices);
            categories.Add((int)BuiltInCategory.OST_FireAlarmDevices);
            categories.Add((int)BuiltInCategory.OST_LightingDevices);
            categories.Add((int)BuiltInCategory.OST_NurseCallDevices);
            categories.Add((int)BuiltInCategory.OST_SecurityDevices);
            categories.Add((int)BuiltInCategory.OST_TelephoneDevices);
            categories.Add((int)BuiltInCategory.OST_LightingFixtures);
            categories.Add((int)BuiltInCategory.OST_GenericModel);
            return categories;
        }

        /// <summary>
        /// 『Syrario Link』が考慮されているカテゴリを取得する。
        /// </summary>
        /// <returns>考慮されているカテゴリ</returns>
        public static List<int> GetImportCorrespondedCategories()
        {
            // Starts from the 15 equipment categories and appends 12 more: pipes, ducts, flex
            // ducts, cable trays, conduits, their fittings and accessories, and rooms. The result
            // has 27 entries with no duplicates.
            List<int> categories = GetFacilityMachineCategories();
            categories.Add((int)BuiltInCategory.OST_PipeCurves);
            categories.Add((int)BuiltInCategory.OST_PipeFitting);
            categories.Add((int)BuiltInCategory.OST_PipeAccessory);
            categories.Add((int)BuiltInCategory.OST_DuctCurves);
            categories.Add((int)BuiltInCategory.OST_DuctFitting);
            categories.Add((int)BuiltInCategory.OST_DuctAccessory);
            categories.Add((int)BuiltInCategory.OST_FlexDuctCurves);
            categories.Add((int)BuiltInCategory.OST_CableTray);
            categories.Add((int)BuiltInCategory.OST_CableTrayFitting);
            categories.Add((int)BuiltInCategory.OST_Conduit);
            categories.Add((int)BuiltInCategory.OST_ConduitFitting);
            categories.Add((int)BuiltInCategory.OST_Rooms);
            return categories;
        }

        /// <summary>
        /// 一式更新する
        /// </summary>
        public static void RefreshStaticSettings()
        {
            // 通常
            string prefix = @"Settings.";
            // Each value comes from the table filled by Load, so Load must have run first. A key
            // missing from the file falls back to the default given here; for example, no
            // "Settings.CreateView" entry leaves IsCreateView true.
            ImportSettings.StaticSettings.IsLoadProjectLocation = ImportSettings.GetBoolean(prefix + "LoadProjectLocation", true);
            ImportSettings.StaticSettings.IsLoadDirection = ImportSettings.GetBoolean(prefix + "LoadDirection", true);
            ImportSettings.StaticSettings.IsCreateView = ImportSettings.GetBoolean(prefix + "CreateView", true);
            ImportSettings.StaticSettings.IsPaintElectricalRoute = ImportSettings.GetBoolean(prefix + "PaintElectricalRoute", true);
            ImportSettings.StaticSettings.IsSummaryLevel = ImportSettings.GetBoolean(prefix + "SummaryLevel", true);
            ImportSettings.StaticSettings.IsReadSpaceOnFamilyInstance = ImportSettings.GetBoolean(prefix + "ReadSpaceOnFamilyInstance", true);
            ImportSettings.StaticSettings.IsAutoFamilyNameWithModelNumber = ImportSettings.GetBoolean(prefix + "AutoFamilyNameWithModelNumber", false);
            // Unlike the flags, this is read as a raw string, so a stored empty string is kept as
            // an empty prefix rather than replaced by the default.
            ImportSettings.StaticSettings.AutoFamilyNamePrefix = ImportSettings.GetString(prefix + "AutoFamilyNamePrefix", "TALDEVIA_");
            ImportSettings.StaticSettings.IsAutoFamilyEngineBimRv = ImportSettings.GetBoolean(prefix + "IsAutoFamilyEngineBimRv", false);
            // The base point is stored as three separate keys. Any missing coordinate defaults to
            // 0.0, so a settings file without them gives the origin (0, 0, 0).
            double basePointX = ImportSettings.GetDouble(prefix + "BasePoint.X", 0.0);
            double basePointY = ImportSettings.GetDouble(prefix + "BasePoint.Y", 0.0);
            double basePointZ = ImportSettings.GetDouble(prefix + "BasePoint.Z", 0.0);
            ImportSettings.StaticSettings.BasePoint = new DotCAD.Math.Point(basePointX, basePointY, basePointZ);

            // デバッグ
            if (Application.Debug)
            {
                prefix = @"Debug.";
                ImportSettings.StaticSettings.DebugAllAutoFamily = ImportSettings.GetBoolean(prefix + "AllAutoFamily", false);
                ImportSettings.StaticSettings.DebugUserPipeDuctSubSetFitting = ImportSettings.GetBoolean(prefix + "UserPipeDuctSubSetFitting", false);
                ImportSettings.StaticSettings.DebugNotUseFamilyCache = ImportSettings.GetBoolean(prefix + "NotUseFamilyCache", false);
                ImportSettings.StaticSettings.DebugNotConnectRoute = ImportSettings.GetBoolean(prefix + "NotConnectRoute", false);
                // The enum is stored as its name. The default passed in is the name of Default, so
                // a missing key parses back to Default.
                ImportSettings.StaticSettings.DebugPartsInstanceElementClass = StringConvert.ToEnum<ImportSettingsPartsInstanceElementClass>(ImportSettings.GetString(prefix + "PartsInstanceElementClass", ImportSettingsPartsInstanceElementClass.Default.ToString()));
            }
            else
            {
                // Outside debug mode the stored debug values are ignored and every flag is forced
                // to its neutral value, so a settings file written during a debug session does not
                // change normal behaviour.
                ImportSettings.StaticSettings.DebugAllAutoFamily = false;
                ImportSettings.StaticSettings.DebugUserPipeDuctSubSetFitting = false;
                ImportSettings.StaticSettings.DebugNotUseFamilyCache = false;
                ImportSettings.StaticSettings.DebugNotConnectRoute = false;
                ImportSettings.StaticSettings.DebugPartsInstanceElementClass = ImportSettingsPartsInstanceElementClass.Default;
            }

            // This group is also enabled by the marker file checked in IsEnabledBimRvTestMode, so
            // it can be turned on without debug mode. It reads keys with the same "Debug." prefix
            // as the group above.
            if (Application.Debug || IsEnabledBimRvTestMode)
            {
                prefix = @"Debug.";
                ImportSettings.StaticSettings.DebugIsBimRvPath = ImportSettings.GetBoolean(prefix + "IsBimRvPath", false);
                ImportSettings.StaticSettings.DebugBimRvPath = ImportSettings.GetString(prefix + "BimRvPath", @"C:\Git\SyrarioLinkBimRv\x64\Debug (2023)");
                ImportSettings.StaticSettings.DebugIsBimRvOutputLogFile = ImportSettings.GetBoolean(prefix + "IsBimRvOutputLogFile", false);
                ImportSettings.StaticSettings.DebugIsBimRvShowPrompt = ImportSettings.GetBoolean(prefix + "IsBimRvShowPrompt", false);
                ImportSettings.StaticSettings.DebugIsBimRvNotSkipBugFamily = ImportSettings.GetBoolean(prefix + "IsBimRvNotSkipBugFamily", false);
            }
            else
            {
                ImportSettings.StaticSettings.DebugIsBimRvPath = false;
                // When the group is disabled, the path flag is off and the path is set to a fixed
                // release-build folder instead of any stored value.
                ImportSettings.StaticSettings.DebugBimRvPath = @"C:\Git\SyrarioLinkBimRv\x64\Release (2023)";
                ImportSettings.StaticSettings.DebugIsBimRvOutputLogFile = false;
                ImportSettings.StaticSettings.DebugIsBimRvShowPrompt = false;
                ImportSettings.StaticSettings.DebugIsBimRvNotSkipBugFamily = false;
            }
        }

        /// <summary>
        /// 全般静的プロパティ
        /// </summary>
        public class StaticSettings
        {

            /// <summary>
            /// Filled by RefreshStaticSettings from the three Settings.BasePoint coordinate keys.
            /// It stays null until that method has run.
            /// </summary>
            public static DotCAD.Math.Point BasePoint;

            /// <summary>
            /// 案件位置情報読み込み可能？
            /// </summary>
            public static bool IsLoadProjectLocation;

            /// <summary>
            /// IFCのモデルの方向情報読み込み可能？
            /// </summary>
            public static bool IsLoadDirection;

            /// <summary>
            /// ビューを作るか？
            /// </summary>
            public static bool IsCreateView;

            /// <summary>
            /// 電気経路の色を塗るか？
            /// </summary>
            public static bool IsPaintElectricalRoute;

            /// <summary>
            /// フロアの面積を自動集計する？
            /// </summary>
            public static bool IsSummaryLevel;

            /// <summary>
            /// 構造とリンクのグループリンク機能で「スペース」を考慮するか。
            /// </summary>
            public static bool IsReadSpaceOnFamilyInstance;

            /// <summary>
            /// 構造とリンクのグループリンク機能で作られるファミリー名にモデル番号を入れるか。
            /// </summary>
            public static bool IsAutoFamilyNameWithModelNumber;

            /// <summary>
            /// 構造とリンクのグループリンク機能で作られるファミリー名に設定しておくプレフィックス。
            /// </summary>
            public static string AutoFamilyNamePrefix;

            /// <summary>
            /// 通常の構造とリンクのグループリンク機能ではなく、RevitプラグインでBIM rvを利用して「半自動」でグループリンク機能を作成するか？
            /// </summary>
            public static bool IsAutoFamilyEngineBimRv;


            /// <summary>
            /// 『構造とリンクのグループリンク機能』で『ファミリーメイク機能』をスキップする。
            /// </summary>
            public static bool DebugAllAutoFamily;


            /// <summary>
            /// 制御フラグ
            /// </summary>
            public static bool DebugUserPipeDuctSubSetFitting;


            /// <summary>
            /// 『構造とリンクのグループリンク機能』もしくは『FamilyCachesフォルダ再作成機能』でRevitプラグインの有無に関わらず、キャッシュフォルダにあるファミリーファイルを使用しない。
            /// 何か制御する際に、最適化した新しいモデルが作れない場合は、ONにして使用してください。
            /// </summary>
            public static bool DebugNotUseFamilyCache;

            /// <summary>
            /// 接続情報を切る。
            /// </summary>
            public static bool DebugNotConnectRoute;

            /// <summary>
            /// カスタマイズされたビルトインカテゴリモデルを変更せずに、代替モデルに変更します。
            /// </summary>
            public static ImportSettingsPartsInstanceElementClass DebugPartsInstanceElementClass;

            /// <summary>
            /// BIM rvプラグインを読み込クセスする
            /// </summary>
            public static bool DebugIsBimRvPath;

            /// <summary>
            /// BIMrvの読み込みパスを格納する
            /// </summary>
            public static string DebugBimRvPath;

            /// <summary>
            /// BIM rvからログファイルを出力する
            /// </summary>
            public static bool DebugIsBimRvOutputLogFile;

            /// <summary>
            /// BIM rvから警告を表示する
            /// </summary>
            public static bool DebugIsBimRvShowPrompt;

            /// <summary>
            /// BIM rvのスキッブファイルを処理しない
            /// </summary>
            public static bool DebugIsBimRvNotSkipBugFamily;


        }

        /// <summary>
        /// 保存する
        /// </summary>
        /// <returns></returns>
        public static bool Save()
        {
            // The return value is not checked here. The settings file's own folder is created
            // again inside the try block just before writing.
            CreateSettingPath();

            // Save must follow Load: the table it iterates is created only there, and the loop
            // over it runs outside the try block.
            bool result = true;
            XmlDocument document = new XmlDocument();
            // A new document is built from scratch on each call, so the written file holds exactly
            // the entries currently in the table and nothing else.
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n</root>");
            XmlElement root = document.DocumentElement;
            if (root == null)
            {
                result = false;
            }
            else
            {
                // 数値
                foreach (string key in parameters.Keys)
                {
                    // Each entry becomes a Value element with a Key attribute and the raw string
                    // as its text, created in the root's namespace. This is the shape Load looks
                    // for when it reads the file back.
                    string strValue = parameters[key];

                    XmlElement node = document.CreateElement("Value", root.NamespaceURI);
                    node.SetAttribute("Key", key);
                    node.InnerText = strValue;
                    root.AppendChild(node);
                }
                try
                {
                    string fileName = GetSettingsFileName();
                    string directory = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

                    // Any I/O or XML error while writing is swallowed and reported only through a
                    // false result.
                    document.Save(fileName);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            // The mapping is saved even when the settings file failed, so a false result does not
            // say which of the two writes went wrong. ImportMapping must already have been created
            // by Load.
            if (!ImportMapping.SaveXMLFile(GetMappingFileName()))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        ///     ロード。
        /// </summary>
        /// <param name="command">外部コマンド</param>
        /// <param name="document">ドキュメント</param>
        /// <param name="loadAllDebugSettings">デバッグ設定をすべて読み込むか</param>
        /// <returns>成功したか</returns>
        public static bool Load(
            IExternalCommand command,
            Autodesk.Revit.DB.Document document,
            bool loadAllDebugSettings)
        {
            // Settings, mapping and parameter settings load independently. A failure in one sets
            // the result to false but does not stop the others from loading.
            bool result = true;

            // 設定
            parameters = new Dictionary<string, string>();
            // The table is replaced on every call, so values set through SetValue but not yet
            // saved are lost. With no settings file the table stays empty and every getter returns
            // its default.
            if (File.Exists(GetSettingsFileName()))
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    // The whole file is parsed here, so an unreadable file is caught below and
                    // leaves the table empty while the result stays true. Only a document with no
                    // root element reports failure.
                    doc.Load(GetSettingsFileName());
                    XmlElement root = doc.DocumentElement;
                    if (root == null)
                    {
                        result = false;
                    }
                    else
                    {
                        foreach (XmlNode node in root.ChildNodes)
                        {
                            XmlElement element = node as XmlElement;
                            // Only direct children named Value are read, and other nodes such as
                            // comments or text are skipped. Entries with an empty Key are dropped,
                            // and a repeated key keeps the last value in document order.
                            if (element != null && element.Name == "Value")
                            {
                                string key = element.GetAttribute("Key");
                                string strValue = element.InnerText;
                                if (!string.IsNullOrEmpty(key))
                                {
                                    parameters[key] = strValue;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // マッピング
            ImportMapping = new ImportMapping();
            // The per-user mapping file is tried first. If it is missing or unreadable, the copy
            // in the install directory is used, and the result is false only if both fail.
            if (!ImportMapping.OpenXMLFile(GetMappingFileName()))
            {
                // デフォルトインストール先から読み出す。
                if (!ImportMapping.OpenXMLFile(Application.GetInstallFilesDirectory() + "\\ImportMapping.xml"))
                {
                    result = false;
                }
            }

            ImportParametersSetting = new ImportParametersSetting();
            // The parameterless Load chooses its own source, since no path is passed here. Its
            // failure sets the overall result to false.
            if (!ImportParametersSetting.Load())
            {
                result = false;
            }

            ImportViewScheduleParameterSetting = new ImportViewScheduleParameterSetting();
            // As with the mapping, the install-directory copy is the fallback, but a failure of
            // both does not change the result.
            if (!ImportViewScheduleParameterSetting.Load())
            {
                // デフォルトインストール先から読み出す。
                if (!ImportViewScheduleParameterSetting.Load(Application.GetInstallFilesDirectory() + "\\ImportViewScheduleParameterSetting.xml"))
                {
                }
            }

            return result;
        }

        /// <summary>
        /// 設定文字列値取得
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">初期値</param>
        /// <returns>値</returns>
        public static string GetString(string key, string defaultValue)
        {
            string strValue;
            // Returns the stored string even when it is empty; the default is used only when the
            // key is absent. Like every getter, this needs Load to have created the table.
            if (parameters.TryGetValue(key, out strValue)) return strValue;
            return defaultValue;
        }

        /// <summary>
        /// 設定真偽値取得
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">初期値</param>
        /// <returns>値</returns>
        public static bool GetBoolean(string key, bool defaultValue)
        {
            string strValue;
            if (parameters.TryGetValue(key, out strValue))
            {
                // The default applies only to a missing key. Text present under the key goes to
                // StringConvert as is, so its conversion rules decide the value.
                return StringConvert.ToBoolean(strValue);
            }
            return defaultValue;
        }


        /// <summary>
        /// 設定32bit符号付き整数値取得
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">初期値</param>
        /// <returns>値</returns>
        public static int GetInt32(string key, int defaultValue)
        {
            string strValue;
            if (parameters.TryGetValue(key, out strValue))
            {
                // Same lookup as GetBoolean: a missing key returns the default, and a present key
                // is converted by StringConvert whatever its text.
                return StringConvert.ToInt32(strValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// 設定32bit符号なし整数値取得
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">初期値</param>
        /// <returns>値</returns>
        public static uint GetUInt32(string key, uint defaultValue)
        {
            string strValue;
            if (parameters.TryGetValue(key, out strValue))
            {
                // Same pattern for unsigned values. The default is used only when the key is
                // absent, never as a fallback for text that fails to convert.
                return StringConvert.ToUInt32(strValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// 設定倍精度浮動小数点数実数取得
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">初期値</param>
        /// <returns>値</returns>
        public static double GetDouble(string key,double defaultValue)
        {
            string strValue;
            if (parameters.TryGetValue(key, out strValue))
            {
                // Same pattern for doubles, used by RefreshStaticSettings for the base point
                // coordinates.
                return StringConvert.ToDouble(strValue);
            }
            return defaultValue;
        }


        /// <summary>
        /// 設定値格納
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        public static void SetValue(string key, string value)
        {
            // Adds or overwrites the entry in memory only. Nothing reaches disk until Save, and a
            // later Load discards it.
            parameters[key] = value;
        }

        /// <summary>
        /// スキーマに属性を追加する際に呼び出されるコールバック関数。
        /// </summary>
        /// <param name="schemaBuilder">スキーマビルダー</param>
        /// <returns>常にtrue</returns>
        private static bool OnParameterSchemaAddFieldCallBack(SchemaBuilder schemaBuilder)
        {
            // Defines the schema's single string field for the property ID and attaches a
            // documentation text. It always reports success.
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField("ParameterKey", typeof(string));
            fieldBuilder.SetDocumentation("This is Syrario's property ID.");
            return true;
        }

        /// <summary>
        /// スキーマに属性を追加する際に呼び出されるコールバック関数。
        /// </summary>
        /// <param name="schemaBuilder">スキーマビルダー</param>
        /// <returns>常にtrue</returns>
        private static bool OnTimeSchemaAddFieldCallBack(SchemaBuilder schemaBuilder)
        {
            // Defines one string field named CreateTime, so the time is kept as text rather than
            // as a date type.
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField("CreateTime", typeof(string));
            return true;
        }

        /// <summary>
        /// スキーマに属性を追加する際に呼び出されるコールバック関数。
        /// </summary>
        /// <param name="schemaBuilder">スキーマビルダー</param>
        /// <returns>常にtrue</returns>
        private static bool OnElementSchemaAddFieldCallBack(SchemaBuilder schemaBuilder)
        {
            // Defines one string field named UniqueID to hold an element's unique ID as text.
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField("UniqueID", typeof(string));
            return true;
        }

        /// <summary>
        /// スキーマに属性を追加する際に呼び出されるコールバック関数。
        /// </summary>
        /// <param name="schemaBuilder">スキーマビルダー</param>
        /// <returns>常にtrue</returns>
        private static bool OnFamilyGuidSchemaAddFieldCallBack(SchemaBuilder schemaBuilder)
        {
            // Defines one string field named FamilyGuid, holding the GUID as text rather than as a
            // Guid field.
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField("FamilyGuid", typeof(string));
            return true;
        }

        /// <summary>
        ///     Rebroリンクフォーマットの初期化メソッド。
        /// </summary>
        /// <param name="errorMessage">エラーメッセージ</param>
        /// <param name="errorDetailMessage">エラー詳細メッセージ</param>
        /// <returns>成功したか</returns>
        public static bool Initialize(ref string errorMessage, ref string errorDetailMessage)
        {
            try
            {
                // All four schemas share the name "SelveFen" but use fixed GUIDs. Revit
                // identifies a schema by its GUID, so changing a GUID would orphan data already
                // stored in documents.
                ParameterSchema = new Schema(new Guid("582E4E40-6415-4DE4-8B45-CDC5AC42B462"), "SelveFen", OnParameterSchemaAddFieldCallBack);

                // If any constructor throws, the schemas after it are not created, while those
                // assigned earlier keep their new values.
                TimeSchema = new Schema(new Guid("ABE6C5D2-E644-4D16-8C43-0A9f8A7FD524"), "SelveFen", OnTimeSchemaAddFieldCallBack);

                ElementSchema = new Schema(new Guid("505BF899-296F-41E8-9A8C-E33EB830DCF9"), "SelveFen", OnElementSchemaAddFieldCallBack);
                
                FamilyGuidSchema = new Schema(new Guid("9622F229-92FA-4FBC-BAD9-CED2F1939F3B"), "SelveFen", OnFamilyGuidSchemaAddFieldCallBack);
            }
            catch (Exception staticInitializeException)
            {
                // The localized message comes from a resource key and the exception text becomes
                // the detail, so callers can show both. The ref strings are left untouched on
                // success.
                errorMessage = Properties.LanguageText.ResourceManager.GetString("Import.ErrorMessage10");
                errorDetailMessage = staticInitializeException.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 設定ファイルを置くフォルダを作成する
        /// </summary>
        /// <returns></returns>
        public static bool CreateSettingPath()
        {
            // 設定フォルダが無い場合作成する
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems"))
            {
                // The parent folder is created before the application folder beneath it. This is
                // the folder that GetSettingsFileName and GetMappingFileName point into.
                DirectoryInfo directoryInfo = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems");
                if (directoryInfo == null) return false;
            }
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\SelveFen"))
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\SelveFen");
                if (directoryInfo == null) return false;
            }
            return true;
        }

        /// <summary>
        /// 設定ファイルへのフルパスを取得
        /// </summary>
        /// <returns>設定ファイルへのフルパス</returns>
        public static string GetSettingsFileName()
        {
            // Both the settings file and the mapping file live in the folder made by
            // CreateSettingPath, under the current user's local application data.
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\SelveFen\\ImportSettings.xml";
        }

        /// <summary>
        /// プロパティマッピング設定ファイルへのフルパスを取得
        /// </summary>
        /// <returns>設定ファイルへのフルパス</returns>
        public static string GetMappingFileName()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\SelveFen\\ImportMapping.xml";
        }

        /// <summary>
        /// 本ツールで制御可能なBIM rvバージョンが現在起動しているRevitのバージョンにインストールされているかを調べる。
        /// </summary>
        /// <param name="uiApplication">Revitアプリケーション</param>
        /// <returns>インストールされているか</returns>
        public static bool IsInstalledBimRvEngine(UIApplication uiApplication)
        {
            uint engineVersion;
            string installPath;
            // Discards the version and path, keeping only whether a matching installation was
            // found.
            return TryGetInstalledBimRvEngine(uiApplication, out engineVersion,out installPath);
        }
        /// <summary>
        /// 本ツールで制御可能なBIM rvバージョンが現在起動しているRevitのバージョンにインストールされているかを調べる。
        /// </summary>
        /// <param name="uiApplication">Revitアプリケーション</param>
        /// <param name="engineVersion">インストールされているエンジンバージョン</param>
        /// <param name="installPath">インストールされているパス</param>
        /// <returns>インストールされているか</returns>
        public static bool TryGetInstalledBimRvEngine(UIApplication uiApplication, out uint engineVersion, out string installPath)
        {
            // The outputs are reset first, so a false result always comes with version 0 and an
            // empty path.
            engineVersion = 0;
            installPath = "";
            string keyRootName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // Opens the machine-wide uninstall list read-only. Without that key, nothing can be
            // found.
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(keyRootName, false);
            if (rootKey == null) return false;
            foreach (string subKeyName in rootKey.GetSubKeyNames())
            {
                // Entries are checked in the order the registry returns them, and the first one
                // that passes every test wins. With several matches, the result depends on that
                // order.
                RegistryKey subKey = Registry.LocalMachine.OpenSubKey(keyRootName + "\\" + subKeyName, false);
                if (subKey == null)
                {
                    continue;
                }
                
                // DisplayNameを取得して規定の名称から始まっているか？
                string displayName;
                object value = subKey.GetValue("DisplayName");
                // 取得できない場合は「レジストリキー名」を代入する
                if (value != null) displayName = value.ToString();
                else displayName = subKeyName;
                // A missing DisplayName falls back to the subkey name, so an entry whose key has
                // the expected name is still recognised.
                if (string.IsNullOrEmpty(displayName))
                {
                    continue;
                }
                string startWord = "SyrarioLinkRv";
                if (!displayName.StartsWith(startWord))
                {
                    continue;
                }

                // DisplayNameからRevitバージョンを取得して現状実行されているRevitのバージョンが同じか？
                string revitVersion = displayName.Substring(startWord.Length);
                // The text after the prefix must equal the running Revit version number exactly. A
                // name with anything after the version number does not match.
                if (revitVersion != uiApplication.Application.VersionNumber)
                {
                    continue;
                }

                // バージョンはあっているが適切なアプリケーションであるか
                value = subKey.GetValue("DisplayVersion");
                if (value == null)
                {
                    continue;
                }
                string strVersion = value.ToString();
                string[] versions = strVersion.Split('.');
                // DisplayVersion needs at least three dot-separated parts, and the third must have
                // at least four characters, because it is split below into a two-character part
                // and a count.
                if (versions.Length <= 2)
                {
                    continue;
                }
                // DisplayVersionの3番目が4桁以上か。
                if (versions[2].Length < 4)
                {
                    continue;
                }

                // インストールパスの取得
                value = subKey.GetValue("InstallLocation");
                if (value == null)
                {
                    continue;
                }

                // For DisplayVersion "1.2.3045", major is 1, middle is 2, and the third part
                // splits into 30 and 45.
                uint majorVersion = StringConvert.ToUInt32(versions[0]);
                uint middleVersion = StringConvert.ToUInt32(versions[1]);
                uint minuteVersion = StringConvert.ToUInt32(versions[2].Substring(0,2));
                uint count = StringConvert.ToUInt32(versions[2].Substring(2));

                // Each part is masked to one byte and packed from high to low, so the example
                // gives 0x01021E2D. A count above 255 keeps only its low byte; for example, 300
                // becomes 44.
                engineVersion = ((majorVersion << 24) & 0xFF000000) | ((middleVersion << 16) & 0x00FF0000) | ((minuteVersion << 8) & 0x0000FF00) | (count & 0x000000FF);
                // The returned path is InstallLocation with the display name appended as a
                // subfolder, not InstallLocation itself.
                installPath = value.ToString() + "\\" + displayName;
                return true;
            }
            return false;
        }

    }
}
