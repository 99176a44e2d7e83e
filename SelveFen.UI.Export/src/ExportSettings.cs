/*
 * Holds the export settings as static state shared across the add-in and moves them between an XML
 * key/value file, the configuration and family-mapping dialogs, and the export code. Load reads
 * the per-user settings file, or the installed Settings.xml, into a string dictionary that
 * SetValues applies with per-key defaults and version-based adjustments; Save reverses this
 * through GetValues and then writes the family mapping. Debug switches are exposed only when
 * Application.Debug is set. Load must run before Save and before copying settings back from the
 * configuration dialog, because it creates ExportCategories and ExportFamilyMapping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using DotCAD.Math;

namespace SelveFen.UI.Export
{
/// <summary>
/// SyrarioLink出力に関する設定を管理します。
/// </summary>
public class ExportSettings
{
    #region プロパティ変数
    /// <summary>
    /// 無効なバージョン名を格納する文字列定数です。
    /// </summary>
    private const string unknownGenerator = "Unknown Generator";

    /// <summary>
    /// SyrarioLink Formへ出力するファミリのマッピング設定を格納するデータです。
    /// </summary>
    public static ExportFamilyMapping ExportFamilyMapping = null;

    /// <summary>
    /// エクスポートするカテゴリをプロジェクトのパラメータを設定する際に使用する名前をキーとして格納する値です。
    /// </summary>
    public static Dictionary<string, bool> ExportCategories = null;

    /// <summary>
    /// 本Add-Inの実行ファイル(SyrarioLink.Export.dll)のフルパスファイル名を格納する値です。
    /// </summary>
    public static string AssemblyLocation = null;

    /// <summary>
    /// 要素の属性情報保存用スキーマ(GUIDは"505BF899-296F-41E8-9A8C-E33EB830DCF9")
    /// </summary>
    public static Schema ElementSchema = null;

    /// <summary>
    /// 最後に保存したバージョン
    /// </summary>
    private static string lastGeneratorVersion = unknownGenerator;

    /// <summary>
    /// 「モデル整合性チェック」に対応した値が格納されます。
    /// 「モデル整合性チェック」はその名称とは異なり、モデル整合性チェックは行われず
    /// モデルをファイルに保存してから読み込みます。
    /// </summary>
    private static bool isSaveModel = false;
    
    /// <summary>
    /// 「床下地、間仕切下地のモデル構成を変更する」に対応した値が格納されます。
    /// </summary>
    private static bool isUnjoinFrame = false;

    /// <summary>
    /// 「リンクファイル出力」に対応した値が格納されます。
    /// </summary>
    private static bool isSaveLink = true;

    /// <summary>
    /// 「ファミリシンボル出力」に対応した値が格納されます。
    /// </summary>
    private static bool isSaveSymbol = true;

    /// <summary>
    /// デバッグ設定／保存バージョン
    /// </summary>
    private static uint debugSaveVersion = FileFormat.Version_4;

    /// <summary>
    /// デバッグ設定／警告ログ出力
    /// </summary>
    private static bool debugWarningLog = false;

    /// <summary>
    /// デバッグ設定／必ずソリッドを出力する
    /// </summary>
    private static bool debugMustExportSolids = false;

    /// <summary>
    /// デバッグ設定／全ファミリを出力する
    /// </summary>
    private static bool debugExportAllFamilies = false;

    /// <summary>
    /// デバッグ設定／開口が板を超えていてもチェックしない
    /// </summary>
    private static bool debugDisableOpeningCheckToBoard = false;

    /// <summary>
    /// デバッグ設定／薄いマージン付き開口も無視しない
    /// </summary>
    private static bool debugNotIgnoreThinOpening = false;

    /// <summary>
    /// デバッグ設定／エレメント出力停止
    /// </summary>
    private static bool debugBreakElement = false;

    /// <summary>
    /// デバッグ設定／出力停止ID
    /// </summary>
    private static int debugBreakElementID = 0;
    #endregion // プロパティ変数

    #region プロパティ
    /// <summary>
    /// 「モデル整合性チェック」に対応した値を取得します。
    /// 「モデル整合性チェック」はその名称とは異なり、モデル整合性チェックは行われず
    /// モデルをファイルに保存してから読み込みます。
    /// </summary>
    public static bool IsSaveModel
    {
        get => isSaveModel;
    }
    /// <summary>
    /// 「床下地、間仕切下地のモデル構成を変更する」に対応した値を取得します。
    /// </summary>
    public static bool IsUnjoinFrame
    {
        get => isUnjoinFrame;
    }
        
    /// <summary>
    /// 「リンクファイル出力」に対応した値を取得します。
    /// </summary>
    public static bool IsSaveLink
    {
        get => isSaveLink;
    }
        
    /// <summary>
    /// 「ファミリシンボル出力」に対応した値を取得します。
    /// </summary>
    public static bool IsSaveSymbol
    {
        get => isSaveSymbol;
    }

    /// <summary>
    /// デバッグ設定／保存バージョン
    /// </summary>
    public static uint DebugSaveVersion
    {
        // Outside debug mode the stored debugSaveVersion is ignored and 2 is returned; the stored
        // value still round-trips through the file and the dialog.
        get => Application.Debug ? debugSaveVersion : 2u;
    }

    /// <summary>
    /// デバッグ設定／警告ログ出力
    /// </summary>
    public static bool DebugWarningLog
    {
        // This and the other debug switches read as off unless Application.Debug is set, so a
        // value saved in debug mode has no effect in a normal run.
        get => Application.Debug && debugWarningLog;
    }

    /// <summary>
    /// デバッグ設定／必ずソリッドを出力する
    /// </summary>
    public static bool DebugMustExportSolids
    {
        get => Application.Debug && debugMustExportSolids;
    }

    /// <summary>
    /// デバッグ設定／全ファミリを出力する
    /// </summary>
    public static bool DebugExportAllFamilies
    {
        get => Application.Debug && debugExportAllFamilies;
    }

    /// <summary>
    /// デバッグ設定／開口が板を超えていてもチェックしない
    /// </summary>
    public static bool DebugDisableOpeningCheckToBoard
    {
        get => Application.Debug && debugDisableOpeningCheckToBoard;
    }

    /// <summary>
    /// デバッグ設定／薄いマージン付き開口も無視しない
    /// </summary>
    public static bool DebugNotIgnoreThinOpening
    {
        get => Application.Debug && debugNotIgnoreThinOpening;
    }

    /// <summary>
    /// デバッグ設定／エレメント出力停止
    /// </summary>
    public static bool DebugBreakElement
    {
        get => Application.Debug && debugBreakElement;
    }
    /// <summary>
    /// デバッグ設定／出力停止ID
    /// </summary>
    public static int DebugBreakElementID
    {
        // Outside debug mode the break ID reads as 0 whatever was stored.
        get => Application.Debug ? debugBreakElementID : 0;
    }
    #endregion // プロパティ

    #region メソッド
    /// <summary>
    ///  value で指定した値を設定変数に設定します。
    /// </summary>
    /// <param name="values">設定値</param>
    /// <param name="document">ドキュメント</param>
    private static void SetValues(Dictionary<string, string> values, Document document)
    {
        // Only keys with the ExportCategories. prefix become category entries, cut at the first
        // dot, so ExportCategories.OST_Walls gives OST_Walls and ExportCategories.a.b gives a.b.
        // ExportCategories must already exist, which Load ensures by creating it first.
        foreach (string key in values.Keys)
        {
            if (key.StartsWith("ExportCategories."))
            {
                string subKey = key.Substring(key.IndexOf('.') + 1);
                bool value = DotCAD.Math.StringConvert.ToBoolean(values[key]);
                ExportCategories[subKey] = value;
            }
        }
        // Each scalar falls back to the same default as its field initializer when its key is
        // missing, so an empty dictionary restores the initial settings.
        lastGeneratorVersion = ValueToString(values, "LastGeneratorVersion", unknownGenerator);
        isSaveModel = ValueToBoolean(values, "IsSaveModel", false);
        isUnjoinFrame = ValueToBoolean(values, "IsUnjoinFrame", false);
        isSaveLink = ValueToBoolean(values, "IsSaveLink", true);
        isSaveSymbol = ValueToBoolean(values, "IsSaveSymbol", true);
        debugSaveVersion = ValueToUInt32(values, "DebugSaveVersion", FileFormat.Version_4);
        debugWarningLog = ValueToBoolean(values, "DebugWarningLog", false);
        debugMustExportSolids = ValueToBoolean(values, "DebugMustExportSolids", false);
        debugExportAllFamilies = ValueToBoolean(values, "DebugExportAllFamilies", false);
        debugDisableOpeningCheckToBoard = ValueToBoolean(values, "DebugDisableOpeningCheckToBoard", false);
        debugNotIgnoreThinOpening = ValueToBoolean(values, "DebugNotIgnoreThinOpening", false);
        debugBreakElement = ValueToBoolean(values, "DebugBreakElement", false);
        // The ID is read through the unsigned converter and cast to int to match the int field and
        // dialog property.
        debugBreakElementID = (int)ValueToUInt32(values, "DebugBreakElementID", 0);
        // When the file has no LastGeneratorVersion, or holds the unknown-generator text, twelve
        // annotation categories are switched off; this runs after the category loop, so it
        // overrides whatever the file held for those keys.
        if (lastGeneratorVersion == unknownGenerator)
        {
            List<string> exports = new List<string>();
            exports.Add(@"OST_GenericAnnotation\(E_1/50)");
            exports.Add(@"OST_GenericAnnotation\(E_1/200)");
            exports.Add(@"OST_GenericAnnotation\(P_1/50)");
            exports.Add(@"OST_GenericAnnotation\(P_1/200)");
            exports.Add(@"OST_GenericAnnotation\(M_1/50)");
            exports.Add(@"OST_GenericAnnotation\(M_1/200)");
            exports.Add(@"OST_GenericAnnotation\(照明記号_1/50)");
            exports.Add(@"OST_GenericAnnotation\(照明記号_1/200)");
            exports.Add(@"OST_GenericAnnotation\(設備記号_1/50)");
            exports.Add(@"OST_GenericAnnotation\(設備記号_1/200)");
            exports.Add(@"OST_GenericAnnotation\(誘導灯_1/50)");
            exports.Add(@"OST_GenericAnnotation\(誘導灯_1/200)");
            foreach (string export in exports)
            {
                ExportCategories[export] = false;
            }
        }
        // Files written by a generator older than FileFormat.Version_4_3 get IsUnjoinFrame forced
        // off. The unknown-generator text has no four-part number after its last space, so parsing
        // fails there and the loaded value is kept.
        if (TryGetGeneratorVersionNumber(lastGeneratorVersion, out uint version))
        {
            if (version < FileFormat.Version_4_3)
            {
                isUnjoinFrame = false;
            }
        }    
    }
    /// <summary>
    ///  ファイルに保存するために、設定値を取得します。
    /// </summary>
    /// <returns>設定値</returns>
    private static Dictionary<string, string> GetValues()
    {
        // Only categories switched off are written; enabled ones are omitted, so after the next
        // Load they are simply absent from ExportCategories.
        Dictionary<string, string> result = new Dictionary<string, string>();
        // ExportCategories is null before the first Load, in which case only the scalar settings
        // are written.
        if (ExportCategories != null)
        {
            foreach (string key in ExportCategories.Keys)
            {
                bool value = ExportCategories[key];
                if (!value)
                {
                    result["ExportCategories." + key] = value.ToString();
                }
            }
        }
        // The current add-in version is written rather than lastGeneratorVersion, so the next Load
        // compares against the version that actually saved the file.
        result["LastGeneratorVersion"] = GetGeneratorVersionName();
        result["IsSaveModel"] = isSaveModel.ToString();
        result["IsUnjoinFrame"] = isUnjoinFrame.ToString();
        result["IsSaveLink"] = isSaveLink.ToString();
        result["IsSaveSymbol"] = isSaveSymbol.ToString();
        result["DebugSaveVersion"] = debugSaveVersion.ToString();
        result["DebugWarningLog"] = debugWarningLog.ToString();
        result["DebugMustExportSolids"] = debugMustExportSolids.ToString();
        result["DebugExportAllFamilies"] = debugExportAllFamilies.ToString();
        result["DebugDisableOpeningCheckToBoard"] = debugDisableOpeningCheckToBoard.ToString();
        result["DebugNotIgnoreThinOpening"] = debugNotIgnoreThinOpening.ToString();
        result["DebugBreakElement"] = debugBreakElement.ToString();
        result["DebugBreakElementID"] = debugBreakElementID.ToString();
        return result;
    }

    /// <summary>
    /// ファミリマッピング用ダイアログの内容を設定変数に設定します。
    /// </summary>
    /// <param name="familyMappingDialog">ファミリマッピング用ダイアログ</param>
    public static void LoadToFamilyMappingDialogFromExportSettings(ExportFamilyMappingDialog familyMappingDialog)
    {
        familyMappingDialog.SetFamilyMapping(ExportSettings.ExportFamilyMapping);
    }

    /// <summary>
    /// ファミリマッピング用ダイアログの内容から設定変数を取得します。
    /// </summary>
    /// <param name="familyMappingDialog">ファミリマッピング用ダイアログ</param>
    public static void SaveToExportSettingsFromFamilyMappingDialog(ExportFamilyMappingDialog familyMappingDialog)
    {
        // Replaces the shared mapping with the dialog's result; Save later writes whatever is held
        // here.
        ExportSettings.ExportFamilyMapping = familyMappingDialog.GetFamilyMapping();
    }

    /// <summary>
    /// 環境設定ダイアログの内容を設定変数に設定します。
    /// </summary>
    /// <param name="configurationDialog">環境設定ダイアログ</param>
    public static void LoadToConfigurationDialogFromExportSettings(ExportConfigurationDialog configurationDialog)
    {
        // Copies the raw fields rather than the Debug-gated properties, so the dialog shows stored
        // debug values even outside debug mode.
        configurationDialog.DebugSaveVersion = debugSaveVersion;
        configurationDialog.DebugWarningLog = debugWarningLog;
        configurationDialog.DebugMustExportSolids = debugMustExportSolids;
        configurationDialog.DebugExportAllFamilies = debugExportAllFamilies;
        configurationDialog.DebugDisableOpeningCheckToBoard = debugDisableOpeningCheckToBoard;
        configurationDialog.DebugNotIgnoreThinOpening = debugNotIgnoreThinOpening;
        configurationDialog.DebugBreakElement = debugBreakElement;
        configurationDialog.DebugBreakElementID = debugBreakElementID;
        configurationDialog.IsSaveModel = isSaveModel;
        configurationDialog.IsUnjoinFrame = isUnjoinFrame;
        configurationDialog.IsSaveLink = isSaveLink;
        configurationDialog.IsSaveSymbol = isSaveSymbol;
        configurationDialog.ExportCategories = ExportCategories;
    }
    /// <summary>
    /// 環境設定ダイアログの内容から設定変数を取得します。
    /// </summary>
    /// <param name="configurationDialog">環境設定ダイアログ</param>
    public static void SaveToExportSettingsFromConfigurationDialog(ExportConfigurationDialog configurationDialog)
    {
        debugSaveVersion = configurationDialog.DebugSaveVersion;
        debugWarningLog = configurationDialog.DebugWarningLog;
        debugMustExportSolids = configurationDialog.DebugMustExportSolids;
        debugExportAllFamilies = configurationDialog.DebugExportAllFamilies;
        debugDisableOpeningCheckToBoard = configurationDialog.DebugDisableOpeningCheckToBoard;
        debugNotIgnoreThinOpening = configurationDialog.DebugNotIgnoreThinOpening;
        debugBreakElement = configurationDialog.DebugBreakElement;
        debugBreakElementID = configurationDialog.DebugBreakElementID;
        isSaveModel = configurationDialog.IsSaveModel;
        isUnjoinFrame = configurationDialog.IsUnjoinFrame;
        isSaveLink = configurationDialog.IsSaveLink;
        isSaveSymbol = configurationDialog.IsSaveSymbol;
        // Keys returned by the dialog overwrite or add entries, while entries the dialog does not
        // return keep their old values; ExportCategories must be non-null, as Load leaves it.
        Dictionary<string, bool> categories = configurationDialog.ExportCategories;
        foreach (string key in categories.Keys)
        {
            ExportCategories[key] = categories[key];
        }
    }
    /// <summary>
    /// スキーマ(SchemaBuilder)を作成する際に呼び出される関数です。
    /// 「SchemaBuilder」クラスの「AddSimpleField」メソッドを呼び出します。
    /// </summary>
    /// <param name="schemaBuilder">対象となるSchemaBuilder」クラス</param>
    /// <returns>成功したらtrue、失敗したらfalse</returns>
    private static bool OnElementSchemaAddFieldCallBack(SchemaBuilder schemaBuilder)
    {
        // The callback adds the single string field UniqueID and always reports success.
        FieldBuilder uniqueIDField = schemaBuilder.AddSimpleField("UniqueID", typeof(string));
        return true;
    }

    /// <summary>
    /// 設定値を初期化します。
    /// </summary>
    /// <returns>正常終了はTrue、失敗時はFalse</returns>
    public static bool Initialize()
    {
        // Any exception while building the schema yields false and leaves ElementSchema at its
        // previous value, null before the first success.
        try
        {
            // The schema is built with a fixed GUID and the name SelveFen, and
            // OnElementSchemaAddFieldCallBack supplies its fields.
            ElementSchema = new Schema(new Guid("505BF899-296F-41E8-9A8C-E33EB830DCF9"), "SelveFen", OnElementSchemaAddFieldCallBack);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 設定をファイルに保存します。
    /// ファイルは<see cref="Application.GetSettingsFileName" />が呼び出されて、
    /// 取得できるフルパス名のファイルが使用されます。
    /// </summary>
    /// <returns>保存に成功したらtrue、失敗したらfalse</returns>
    public static bool Save()
    {
        // CreateSettingPath is called first; the settings file's directory is still checked below
        // and created if missing.
        SelveFen.Application.CreateSettingPath();
        Dictionary<string, string> values = GetValues();
        XmlDocument xmlDocument = new XmlDocument();
        /** 要素のタグ名は"Value"、属性は"Key"、要素の値は値を持つキーとそのデータになる。 */
        xmlDocument.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>
<root xmlns=""urn:schemas-taldevia-systems-com:default.root"" >
</root>");
        // Each Value element is created in the root's namespace so it inherits the default
        // namespace instead of getting an empty xmlns, which lets Load find it by the unprefixed
        // name Value.
        XmlElement root = xmlDocument.DocumentElement;
        if (root == null) return false;
        foreach (string key in values.Keys)
        {
            string value = values[key];
            XmlElement valueElement = xmlDocument.CreateElement("Value", root.NamespaceURI);
            valueElement.SetAttribute("Key", key);
            valueElement.InnerText = value;
            root.AppendChild(valueElement);
        }
        // Any I/O or XML failure while writing returns false before the mapping is saved.
        try
        {
            string fileName = SelveFen.Application.GetSettingsFileName();
            string dirName = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
            xmlDocument.Save(fileName);
        }
        catch (Exception)
        {
            return false;
        }
        // The settings file is already on disk at this point, so a false here can follow a
        // successful settings write; ExportFamilyMapping must have been set, normally by Load.
        if (!ExportSettings.ExportFamilyMapping.SaveXMLFile(SelveFen.Application.GetMappingFileName())) return false;
        return true;
    }

    /// <summary>
    /// ファイルから設定を読み込みます。
    /// ファイルは<see cref="Application.GetSettingsFileName" />で、
    /// または、<see cref="Application.GetInstallFilesDirectory" />で、
    /// 取得できるフルパス名のファイルが使用されます。
    /// </summary>
    /// <param name="command">コマンド</param>
    /// <param name="document">ドキュメント</param>
    /// <returns>読み込みに成功したら「true」、失敗したら「false」</returns>
    public static bool Load(IExternalCommand command, Document document)
    {
        // ExportCategories is replaced on every Load, so categories from an earlier load are
        // dropped before the file is read.
        ExportCategories = new Dictionary<string, bool>();
        Dictionary<string, string> values = new Dictionary<string, string>();
        string fileName = SelveFen.Application.GetSettingsFileName();
        // The per-user settings file wins; the installed Settings.xml is used only when it does
        // not exist.
        if (!File.Exists(fileName))
        {
            fileName = Path.Combine(SelveFen.Application.GetInstallFilesDirectory(), "Settings.xml");
        }
        XmlDocument xmlDocument = new XmlDocument();
        // Read errors are swallowed: keys gathered before the failure are kept and SetValues still
        // runs, so every missing key takes its default.
        try
        {
            xmlDocument.Load(fileName);
            XmlElement root = xmlDocument.DocumentElement;
            // A document with no root element returns false without applying defaults or loading
            // the mapping.
            if (root == null) return false;
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                // Only Value elements with a non-empty Key attribute are read; a repeated key
                // keeps its last value.
                if (element != null && element.Name == "Value")
                {
                    string key = element.GetAttribute("Key");
                    string value = element.InnerText;
                    if (!String.IsNullOrEmpty(key))
                    {
                        values[key] = value;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        // Reached after a full read or a swallowed error, so defaults are applied even when
        // neither settings file could be read.
        SetValues(values, document);
        ExportSettings.ExportFamilyMapping = new ExportFamilyMapping();
        // The user mapping file is tried first and the installed Mapping.xml otherwise; the
        // fallback's result is not checked, so Load returns true from here on.
        if (!ExportSettings.ExportFamilyMapping.OpenXMLFile(SelveFen.Application.GetMappingFileName()))
        {
            ExportSettings.ExportFamilyMapping.OpenXMLFile(Path.Combine(SelveFen.Application.GetInstallFilesDirectory(), "Mapping.xml"));
        }
        return true;
    }
    /// <summary>
    /// Dictionaryに保存された値を文字列に変換します。
    /// </summary>
    /// <param name="values">値を持つ辞書</param>
    /// <param name="key">キー</param>
    /// <param name="defaultValue">指定のキーが存在しない場合に使用するデフォルト値</param>
    /// <returns>変換した文字列</returns>
    private static string ValueToString(Dictionary<string, string> values, string key, string defaultValue)
    {
        // A present key is returned as stored, even when empty; only a missing key yields
        // defaultValue.
        string value;
        if (values.TryGetValue(key, out value)) return value;
        return defaultValue;
    }
    /// <summary>
    /// Dictionaryに保存された値を真偽値に変換します。
    /// </summary>
    /// <param name="values">値を持つ辞書</param>
    /// <param name="key">キー</param>
    /// <param name="defaultValue">指定のキーが存在しない場合に使用するデフォルト値</param>
    /// <returns>変換した真偽値</returns>
    private static bool ValueToBoolean(Dictionary<string, string> values, string key, bool defaultValue)
    {
        string value;
        if (values.TryGetValue(key, out value))
        {
            // Conversion of a present key is left to StringConvert; the default applies only to
            // missing keys, not to text that fails to convert.
            return DotCAD.Math.StringConvert.ToBoolean(value);
        }
        return defaultValue;
    }
    /// <summary>
    /// Dictionaryに保存された値を32ビット整数に変換します。
    /// </summary>
    /// <param name="values">値を持つ辞書</param>
    /// <param name="key">キー</param>
    /// <param name="defaultValue">指定のキーが存在しない場合に使用するデフォルト値</param>
    /// <returns>変換した符号なし32ビット整数</returns>
    private static uint ValueToUInt32(Dictionary<string, string> values, string key, uint defaultValue)
    {
        string value;
        if (values.TryGetValue(key, out value))
        {
            // As with booleans, only a missing key yields defaultValue.
            return DotCAD.Math.StringConvert.ToUInt32(value);
        }
        return defaultValue;
    }
    /// <summary>
    /// このAdd-Inのバージョン名を取得します。
    /// </summary>
    /// <returns>このAdd-Inのバージョン名</returns>
    public static string GetGeneratorVersionName()
    {
        string version = unknownGenerator;
        try
        {
            // A null or missing AssemblyLocation makes GetVersionInfo throw; the exception is
            // swallowed and unknownGenerator is returned.
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(AssemblyLocation);
            if (info != null)
            {
                version = info.ProductName + " " + info.FileMajorPart.ToString() + "." + info.FileMinorPart.ToString() + "." + info.FileBuildPart.ToString() + "." + info.FilePrivatePart.ToString();
            }
        }
        catch (Exception)
        {
        }
        return version;
    }
    /// <summary>
    ///  指定した文字列から生成プログラムのバージョンを示す整数値を取得します。
    ///  整数値の上位8ビットはメジャー番号、下位8ビットに、マイナー番号を格納します。
    ///  メジャー番号は小数の整数部、マイナー番号は小数の小数部分の百の位を格納します。
    /// </summary>
    /// <param name="generatorVersion">生成プログラムの名称を含む文字列</param>
    /// <param name="version">整数値の上位8ビットがメジャー番号、下位8ビットにマイナー番号</param>
    /// <returns>生成プログラムのバージョン番号が取得できたら「true」、失敗したら「false」</returns>
    public static bool TryGetGeneratorVersionNumber(string generatorVersion, out uint version)
    {
        // version stays 0 on every false return.
        version = 0;
        if (String.IsNullOrEmpty(generatorVersion)) return false;
        // Only the text after the last space is parsed, so the product name may contain spaces;
        // that text must split into exactly four dot-separated parts.
        int index = generatorVersion.LastIndexOf(' ');
        if (index < 0) return false;
        string number = generatorVersion.Substring(index + 1);
        string[] parts = number.Split('.');
        if (parts.Length != 4) return false;

        uint major = DotCAD.Math.StringConvert.ToUInt32(parts[0]);
        uint minor = DotCAD.Math.StringConvert.ToUInt32(parts[1]);
        uint revision = DotCAD.Math.StringConvert.ToUInt32(parts[2]);
        uint build = DotCAD.Math.StringConvert.ToUInt32(parts[3]);
        version = ((0xff00u) & (major << 8)) | (0x00ffu & (minor));
        return true;
    }
    #endregion // メソッド
}
}
