/*
 * Provides the add-in's localized strings. CurrentLanguageType maps the current UI culture to
 * English, Japanese or Chinese, and nested classes, one per dialog, expose static properties that
 * switch on it. The language is worked out again on every property read, so a culture change takes
 * effect on the next read. Some strings contain {0} and {1} placeholders for the caller to fill
 * with string.Format, and SetupDefaultFont applies the system message-box font to a control.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SelveFen
{
    /// <summary>
    /// 表示言語の種類
    /// </summary>
    public enum LanguageType
    {
        /// <summary>
        /// English is also the result for every culture that is neither Japanese nor Chinese.
        /// </summary>
        English,
        Japanese,
        Chinese
    }

    /// <summary>
    /// モジュール言語対応テーブルクラス
    /// </summary>
    public class LanguageText
    {
        /// <summary>
        /// 現在の表示言語：UIカルチャの言語から決まり、日本語・中国語以外は英語
        /// </summary>
        public static LanguageType CurrentLanguageType
        {
            get
            {
                // A two-letter code, so ja-JP gives Japanese and any Chinese culture, such as
                // zh-CN or zh-TW, gives Chinese.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ja":
                        return LanguageType.Japanese;

                    case "zh":
                        return LanguageType.Chinese;
                }

                return LanguageType.English;
            }
        }

        /// <summary>
        /// コントロールに既定のフォントを設定する
        /// </summary>
        /// <param name="control">対象コントロール（フォームを含む）</param>
        public static void SetupDefaultFont(Control control)
        {
            // Child controls, including those on a form, that have no font of their own inherit
            // this one.
            control.Font = SystemFonts.MessageBoxFont;
        }

        #region プロパティ：

        /// <summary>
        /// 進捗ダイアログ
        /// </summary>
        public class ProgressDialog
        {
            /// <summary>
            /// メッセージ01：処理を中止しますか？
            /// </summary>
            public static string Message01
            {
                get
                {
                    // Every string property switches on the enum. The return after the switch runs
                    // only for a LanguageType value outside the three named ones, and it repeats
                    // the English text.
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Do you want to cancel the process?";

                        case LanguageType.Japanese:
                            return "処理を中止しますか？";

                        case LanguageType.Chinese:
                            return "是否中止处理？";
                    }

                    return "Do you want to cancel the process?";
                }
            }
        }

        /// <summary>
        /// 出力進捗ダイアログ
        /// </summary>
        public class ExportProgressDialog
        {
            /// <summary>
            /// テキスト01：件数
            /// </summary>
            public static string Text01
            {
                get
                {
                    // Takes two format arguments in order: string.Format(Text01, 3, 10) gives "3
                    // Point / 10 Point" in English and "3 点 / 10 点" in Japanese or Chinese.
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "{0} Point / {1} Point";

                        case LanguageType.Japanese:
                            return "{0} 点 / {1} 点";

                        case LanguageType.Chinese:
                            // Chinese uses the same wording as Japanese.
                            return "{0} 点 / {1} 点";
                    }

                    return "{0} Point / {1} Point";
                }
            }

            /// <summary>
            /// メッセージ01：出力データの検索中
            /// </summary>
            public static string Message01
            {
                get
                {
                    // Message01, Message02 and Message03 are separate stage messages; nothing here
                    // shows them or enforces their order.
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "during the search of the computer output ...";

                        case LanguageType.Japanese:
                            return "出力データの検索中...";

                        case LanguageType.Chinese:
                            return "导出数据查找中…";
                    }

                    return "during the search of the computer output ...";
                }
            }

            /// <summary>
            /// メッセージ02：ファミリの解析中
            /// </summary>
            public static string Message02
            {
                get
                {
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "... during the analysis of the family";

                        case LanguageType.Japanese:
                            return "ファミリの解析中...";

                        case LanguageType.Chinese:
                            return "族解析中…";
                    }

                    return "... during the analysis of the family";
                }
            }

            /// <summary>
            /// メッセージ03：ファイルへの書き込み中
            /// </summary>
            public static string Message03
            {
                get
                {
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "... during the note to a file";

                        case LanguageType.Japanese:
                            return "ファイルへの書き込み中...";

                        case LanguageType.Chinese:
                            return "正在写入文件…";
                    }

                    return "... during the note to a file";
                }
            }
        }

        /// <summary>
        /// 並べ替え設定ドロップダウン
        /// </summary>
        public class DropDownFormSortSetting
        {
            /// <summary>
            /// テキスト01：エラー
            /// </summary>
            public static string Text01
            {
                get
                {
                    // Text01 is a caption, and Text02 to Text04 name the ascending, descending and
                    // unsorted choices in that order in every language.
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Error";

                        case LanguageType.Japanese:
                            return "エラー";

                        case LanguageType.Chinese:
                            return "错误";
                    }

                    return "Error";
                }
            }

            /// <summary>
            /// テキスト02：昇順
            /// </summary>
            public static string Text02
            {
                get
                {
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Ascending";

                        case LanguageType.Japanese:
                            return "昇順";

                        case LanguageType.Chinese:
                            return "升序";
                    }

                    return "Ascending";
                }
            }

            /// <summary>
            /// テキスト03：降順
            /// </summary>
            public static string Text03
            {
                get
                {
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Descending";

                        case LanguageType.Japanese:
                            return "降順";

                        case LanguageType.Chinese:
                            return "降序";
                    }

                    return "Descending";
                }
            }

            /// <summary>
            /// テキスト04：ソートなし
            /// </summary>
            public static string Text04
            {
                get
                {
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "No sort";

                        case LanguageType.Japanese:
                            return "ソートなし";

                        case LanguageType.Chinese:
                            return "不排序";
                    }

                    return "No sort";
                }
            }
        }

        /// <summary>
        /// バージョン情報ダイアログ
        /// </summary>
        public class VersionDialog
        {
            /// <summary>
            /// タイトル01：バージョン情報
            /// </summary>
            public static string Title01
            {
                get
                {
                    // Every language returns the same English title, so the current language does
                    // not change the result.
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Version Information";

                        case LanguageType.Japanese:
                            return "Version Information";

                        case LanguageType.Chinese:
                            return "Version Information";
                    }

                    return "Version Information";
                }
            }

            /// <summary>
            /// テキスト01：バージョン
            /// </summary>
            public static string Text01
            {
                get
                {
                    // One placeholder: string.Format(Text01, "x") gives "Version x", and all three
                    // languages share this text.
                    switch (CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Version {0}";

                        case LanguageType.Japanese:
                            return "Version {0}";

                        case LanguageType.Chinese:
                            return "Version {0}";
                    }

                    return "Version {0}";
                }
            }
        }

        #endregion
    }
}
