/*
 * Holds process-wide settings for the add-in: a millimetre-to-feet factor, a fixed parameter GUID,
 * a debug flag and a cached screen scale factor. It also builds the paths of the install,
 * settings, mapping, temporary and help files. The settings and mapping paths both come from
 * GetSettingsDirectory, so CreateSettingPath must succeed before files are written there.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SelveFen
{
    /// <summary>
    /// アドイン全体の設定：フォルダ、デバッグ、単位
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// Revit の内部単位（フィート）への換算：1 mm = 1 / 304.8 ft
        /// </summary>
        public const double MillimetersToFeet = 1.0 / 304.8;

        /// <summary>
        /// 共有パラメータ SyrarioGUID の GUID：固定値（変えると既存のモデルのパラメータと結び付かなくなる）
        /// </summary>
        public static readonly Guid ParameterGUIDOfSyrarioGUID = new Guid("0d48f988-3b4c-4231-8985-036a57d9f049");

        /// <summary>
        /// Empty stands for "not yet measured"; the first read of DefaultAutoScaleFactor fills it,
        /// and later DPI changes are not picked up.
        /// </summary>
        private static SizeF defaultAutoScaleFactor = SizeF.Empty;

        /// <summary>
        /// デバッグモード：プロセス全体で共有
        /// </summary>
        public static bool Debug { get; set; }

        /// <summary>
        /// 画面の DPI から決まるフォームの拡大率（96 dpi で 1.0）：初回に求めて保持する
        /// </summary>
        public static SizeF DefaultAutoScaleFactor
        {
            get
            {
                if (defaultAutoScaleFactor.IsEmpty)
                {
                    // A Graphics made from the zero window handle measures the screen; 144 dpi
                    // gives 1.5 on both axes.
                    using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        defaultAutoScaleFactor = new SizeF(graphics.DpiX / 96f, graphics.DpiY / 96f);
                    }
                }
                return defaultAutoScaleFactor;
            }
        }

        /// <summary>
        /// アドインのアセンブリがあるフォルダ：読み込み元のフォルダ（シャドウコピーされても元の場所）
        /// </summary>
        public static string AssemblyDirectory
        {
            get { return Path.GetDirectoryName(new Uri(typeof(Application).Assembly.CodeBase).LocalPath); }
        }

        /// <summary>
        /// インストールされた既定の設定ファイルのフォルダ：アドインのフォルダ
        /// </summary>
        public static string GetInstallFilesDirectory()
        {
            return AssemblyDirectory;
        }

        /// <summary>
        /// ユーザーごとの設定フォルダ：%LOCALAPPDATA%\TALDEVIA Systems\SelveFen
        /// </summary>
        public static string GetSettingsDirectory()
        {
            // Under the per-user local application data folder; this method does not create it.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TALDEVIA Systems", "SelveFen");
        }

        /// <summary>
        /// 設定ファイルのパス
        /// </summary>
        public static string GetSettingsFileName()
        {
            return Path.Combine(GetSettingsDirectory(), "Settings.xml");
        }

        /// <summary>
        /// マッピングファイルのパス
        /// </summary>
        public static string GetMappingFileName()
        {
            return Path.Combine(GetSettingsDirectory(), "Mapping.xml");
        }

        /// <summary>
        /// 設定フォルダの作成：作成できなければ false
        /// </summary>
        public static bool CreateSettingPath()
        {
            try
            {
                // Does nothing if the folder already exists; any failure, such as missing access
                // rights, becomes false.
                Directory.CreateDirectory(GetSettingsDirectory());
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 一時フォルダの作成：%TEMP%\SelveFen の下に毎回新しいフォルダを作り、そのパスを返す
        /// </summary>
        public static string CreateTemporaryFolder()
        {
            // The N format gives 32 hex digits without hyphens, so each call gets a new folder,
            // and CreateDirectory also makes the parent folders when they are missing.
            string folder = Path.Combine(Path.GetTempPath(), "SelveFen", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// ヘルプのパス：インストールフォルダの Help にある、画面のクラス名の HTML
        /// </summary>
        /// <param name="control">ヘルプを開く画面</param>
        public static string GetHelpPath(Control control)
        {
            // Type.Name has no namespace, so a form of type X maps to Help\X.html; whether the
            // file exists is not checked.
            return Path.Combine(GetInstallFilesDirectory(), "Help", control.GetType().Name + ".html");
        }
    }
}
