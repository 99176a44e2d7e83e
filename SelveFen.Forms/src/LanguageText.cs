/*
 * Supplies localized UI strings for the forms assembly, grouped by dialog in nested classes. Their
 * static properties return Japanese, Chinese or English text based on the current UI culture. The
 * culture is read on every access, so a change to CurrentUICulture applies to the next string
 * fetched. SetupDefaultFont gives a control the system message-box font.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SelveFen.Forms
{
    /// <summary>
    /// モジュール言語対応テーブルクラス
    /// </summary>
    public class LanguageText
    {
        /// <summary>
        /// 表示言語（UIカルチャの言語）
        /// </summary>
        private static string Language
        {
            // A two-letter code, so ja-JP maps to "ja" and every Chinese culture, such as zh-CN or
            // zh-TW, maps to "zh".
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// コントロールに既定のフォントを設定する
        /// </summary>
        /// <param name="control">対象コントロール</param>
        public static void SetupDefaultFont(Control control)
        {
            // Child controls that have no font of their own inherit this one through the WinForms
            // ambient font.
            control.Font = SystemFonts.MessageBoxFont;
        }

        #region プロパティ：

        /// <summary>
        /// Strings for the progress dialog; none of these classes holds any state.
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
                    // Any language other than Japanese or Chinese falls through to the English
                    // text after the switch.
                    switch (Language)
                    {
                        case "ja":
                            return "処理を中止しますか？";

                        case "zh":
                            return "是否中止处理？";
                    }

                    return "Do you want to cancel the process?";
                }
            }
        }

        /// <summary>
        /// Strings for the sort-setting drop-down: an error caption and the three sort choices.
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
                    switch (Language)
                    {
                        case "ja":
                            return "エラー";

                        case "zh":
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
                    switch (Language)
                    {
                        case "ja":
                            return "昇順";

                        case "zh":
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
                    switch (Language)
                    {
                        case "ja":
                            return "降順";

                        case "zh":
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
                    switch (Language)
                    {
                        case "ja":
                            return "ソートなし";

                        case "zh":
                            return "不排序";
                    }

                    return "No sort";
                }
            }
        }

        #endregion
    }
}
