/*
 * Supplies the user-facing text of the export feature in English, Japanese or Chinese through
 * read-only static properties, grouped into nested classes by screen or area. Each getter reads
 * SelveFen.LanguageText.CurrentLanguageType at the moment it is called and returns the literal for
 * that language. Nothing is cached, so the text follows the current language and no call order is
 * required. Any language value that the three handled cases do not match falls out of the switch
 * and gets the English text. Some strings carry {0} or {1} composite-format placeholders that stay
 * unfilled here, and two are label-and-pattern file dialog filter strings.
 */
using System;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// モジュール言語対応テーブルクラス
    /// </summary>
    public class LanguageText
    {
        #region プロパティ：

        /// <summary>
        /// Groups the texts of the output run: window title, file filter, error and information
        /// messages, and log-file headings. Every member is static and get-only, so callers read a
        /// text through the class name and cannot replace it at run time. Changing a text means
        /// editing the literal in each language branch and in the fallback.
        /// </summary>
        public class Export
        {
            /// <summary>
            /// タイトル01
            /// </summary>
            public static string Title01
            {
                // The title is built on every read instead of being stored in a field. If
                // CurrentLanguageType changes from Japanese to English between two reads, the
                // first read returns the Japanese title and the second returns the English one. A
                // caller that copies the result into a control keeps the old text until it reads
                // the property again.
                get
                {
                    // The switch target is written fully qualified as SelveFen.LanguageText.
                    // Inside this class, the bare name LanguageText would bind to the enclosing
                    // SelveFen.UI.Export.LanguageText, and that type is not partial and declares
                    // no CurrentLanguageType.
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        // Each case returns at once, so no break is written and no language can
                        // fall through into another language's text.
                        case LanguageType.English:
                            return "Syrario Output";

                        case LanguageType.Japanese:
                            return "レブロ出力";

                        case LanguageType.Chinese:
                            return "导出莱辅络";
                    }

                    // Reached when CurrentLanguageType holds any value the three cases do not
                    // match, such as an integer cast to LanguageType. The English title is
                    // repeated here, so a language without its own case shows English instead of
                    // throwing.
                    return "Syrario Output";
                }
            }

            /// <summary>
            /// フィルター01
            /// </summary>
            public static string Filter01
            {
                // Returns one label and pattern pair separated by a single bar. The .NET
                // FileDialog classes raise ArgumentException when a Filter string has an odd
                // number of bar-separated parts, so each branch and the fallback must keep exactly
                // one bar.
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // This follows the Windows Forms filter format: a label, '|', then the
                            // pattern. The pattern *.SyrarioLinkFromRevit is repeated unchanged in
                            // every language, so only the label part may differ.
                            return "Syrario Link file (*.SyrarioLinkFromRevit)|*.SyrarioLinkFromRevit";

                        // The Japanese and Chinese branches repeat the same extension inside the
                        // parentheses as well as after the bar. A file saved while one language is
                        // set therefore still matches this filter after the language is switched.
                        case LanguageType.Japanese:
                            return "レブロリンクファイル (*.SyrarioLinkFromRevit)|*.SyrarioLinkFromRevit";

                        case LanguageType.Chinese:
                            return "莱辅络链接文件 (*.SyrarioLinkFromRevit)|*.SyrarioLinkFromRevit";
                    }

                    // Identical to the English branch, so a language value the switch does not
                    // match still yields a filter string with a valid label and pattern.
                    return "Syrario Link file (*.SyrarioLinkFromRevit)|*.SyrarioLinkFromRevit";
                }
            }

            /// <summary>
            /// エラーメッセージ01
            /// </summary>
            public static string ErrorMessage01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "There is no element that I can output.";

                        case LanguageType.Japanese:
                            // This Japanese text says that no outputtable element is selected,
                            // while the Japanese text of ErrorMessage03 says that there is none.
                            // The English and Chinese texts of the two properties are word for
                            // word the same, so only Japanese users see which of the two cases
                            // occurred.
                            return "出力できる要素が選択されていません。";

                        case LanguageType.Chinese:
                            return "无可导出对象。";
                    }

                    return "There is no element that I can output.";
                }
            }

            /// <summary>
            /// エラーメッセージ02
            /// </summary>
            public static string ErrorMessage02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // One sentence names both failures, getting an existing 3D view and
                            // making a new one. The Japanese text uses 取得または作成 and the Chinese
                            // text uses 获取或生成, so every language reports the pair together with no
                            // placeholder for which one failed.
                            return "Acquire it or cannot make 3D view for the output.";

                        case LanguageType.Japanese:
                            return "出力用の３Ｄビューが取得または作成できません。";

                        case LanguageType.Chinese:
                            return "无法获取或生成导出用3D视口。";
                    }

                    return "Acquire it or cannot make 3D view for the output.";
                }
            }

            /// <summary>
            /// エラーメッセージ03
            /// </summary>
            public static string ErrorMessage03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Returns the same English sentence as ErrorMessage01. Only the
                            // Japanese case of this getter differs from that property.
                            return "There is no element that I can output.";

                        case LanguageType.Japanese:
                            return "出力できる要素がありません。";

                        case LanguageType.Chinese:
                            return "无可导出对象。";
                    }

                    return "There is no element that I can output.";
                }
            }

            /// <summary>
            /// エラーメッセージ04
            /// </summary>
            public static string ErrorMessage04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // This is a regular literal, not a verbatim one, so each \n becomes a
                            // line feed and the message shows as three lines. The third line
                            // begins with the {0} slot. For example, formatting it with the
                            // argument err.txt ends the message with a line reading err.txt
                            // followed by a period. The second line ends with a space before the
                            // break.
                            return "An error occurred in the output of the middle file.\nSome elements may not be output definitely. Specifically, please confirm error log file \n{0}.";

                        case LanguageType.Japanese:
                            // The Japanese and Chinese texts keep the same two line feeds and a
                            // single {0} slot, so one format call with one argument works in every
                            // language. A translation that added {1} would make String.Format
                            // throw FormatException when only one argument is passed.
                            return "中間ファイルの出力中にエラーが発生しました。\nいくつかの要素が正しく出力されていない可能性があります。詳しくはエラーログファイル\n{0} をご確認ください。";

                        case LanguageType.Chinese:
                            return "临时文件导出时发生才错误。\n有几个对象可能无法正确导出。详情请在错误日志文件\n{0} 中确认。";
                    }

                    // The fallback repeats the English text, placeholder included, so formatting
                    // still succeeds for an unmatched language value.
                    return "An error occurred in the output of the middle file.\nSome elements may not be output definitely. Specifically, please confirm error log file \n{0}.";
                }
            }

            /// <summary>
            /// エラーメッセージ06
            /// </summary>
            public static string ErrorMessage06
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A general failure sentence with no slot for detail. Any cause or log
                            // location has to be shown beside it, because nothing in this text
                            // takes an argument.
                            return "An error occurred while Syrario output.";

                        case LanguageType.Japanese:
                            return "レブロ出力中にエラーが発生しました。";

                        case LanguageType.Chinese:
                            return "莱辅络导出过程中发生了错误。";
                    }

                    return "An error occurred while Syrario output.";
                }
            }

            /// <summary>
            /// エラーメッセージ07
            /// </summary>
            public static string ErrorMessage07
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Two lines joined by one \n, with no placeholder. Unlike
                            // ErrorMessage04 it names no log file. Passing it through
                            // String.Format anyway returns it unchanged, because the text contains
                            // no braces.
                            return "Some elements could not be write correctly.\nPlease check the error log for details.";

                        case LanguageType.Japanese:
                            return "一部の要素が正しく書き出せませんでした。\n詳しくはエラーログをご確認ください。";

                        case LanguageType.Chinese:
                            return "部分对象无法正确导出。\n详情请在错误日志中确认。";
                    }

                    return "Some elements could not be write correctly.\nPlease check the error log for details.";
                }
            }

            /// <summary>
            /// エラーメッセージ08
            /// </summary>
            public static string ErrorMessage08
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A short phrase with no closing period in any of the three languages,
                            // unlike the full sentences around it.
                            return "Open error log file";

                        case LanguageType.Japanese:
                            return "エラーログファイルを開く";

                        case LanguageType.Chinese:
                            return "打开错误日志文件";
                    }

                    return "Open error log file";
                }
            }

            /// <summary>
            /// エラーメッセージ09
            /// </summary>
            public static string ErrorMessage09
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The Japanese and Chinese texts speak of saving (保存) the file, while
                            // the English text speaks of writing it. All three end with a full
                            // stop and take no argument.
                            return "Failed to write Syrario Link file.";

                        case LanguageType.Japanese:
                            return "レブロリンクファイルの保存に失敗しました。";

                        case LanguageType.Chinese:
                            return "莱辅络链接文件保存失败。";
                    }

                    return "Failed to write Syrario Link file.";
                }
            }

            /// <summary>
            /// エラーメッセージ10
            /// </summary>
            public static string ErrorMessage10
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Plain sentence with no placeholder. The Japanese and Chinese texts
                            // both use 起動 or 启动 for starting the link.
                            return "Syrario Link could not be started.";

                        case LanguageType.Japanese:
                            return "レブロリンクが起動できませんでした。";

                        case LanguageType.Chinese:
                            return "莱辅络链接无法启动。";
                    }

                    return "Syrario Link could not be started.";
                }
            }

            /// <summary>
            /// エラーメッセージ11
            /// </summary>
            public static string ErrorMessage11
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Returns a fixed sentence with no exception detail in it. Any message
                            // or stack text would have to be shown separately from this string.
                            return "An exception occurred in Syrario Link.";

                        case LanguageType.Japanese:
                            return "レブロリンクで例外が発生しました。";

                        case LanguageType.Chinese:
                            return "莱辅络链接文件发生意外。";
                    }

                    return "An exception occurred in Syrario Link.";
                }
            }

            /// <summary>
            /// 情報メッセージ01
            /// </summary>
            public static string InformationMessage01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Ends with a full stop in every language (。 in Japanese and Chinese),
                            // so any text placed after it reads as a new sentence.
                            return "Was canceled.";

                        case LanguageType.Japanese:
                            return "キャンセルされました。";

                        case LanguageType.Chinese:
                            return "已取消。";
                    }

                    return "Was canceled.";
                }
            }

            /// <summary>
            /// ログファイルテキスト01
            /// </summary>
            public static string LogFileText01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Both log headings end with a colon and no trailing space: a
                            // half-width colon in English and Japanese, and a full-width ： in
                            // Chinese. Whatever is written after a heading therefore follows the
                            // colon directly.
                            return "The element that an error produced:";

                        case LanguageType.Japanese:
                            return "エラーが発生した要素:";

                        case LanguageType.Chinese:
                            return "发生错误的对象：";
                    }

                    return "The element that an error produced:";
                }
            }

            /// <summary>
            /// ログファイルテキスト02
            /// </summary>
            public static string LogFileText02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Same shape as LogFileText01. The two headings differ only in the
                            // word for the event (エラー or 警告, 错误 or 警告), and both end in a colon.
                            return "The element that warning produced:";

                        case LanguageType.Japanese:
                            return "警告が発生した要素:";

                        case LanguageType.Chinese:
                            return "发出警告的对象：";
                    }

                    return "The element that warning produced:";
                }
            }
        }

        /// <summary>
        /// Holds the single text used when settings cannot be read. The Chinese text has no closing
        /// full stop, while the English and Japanese texts end with one.
        /// </summary>
        public class ExportSetting
        {
            /// <summary>
            /// エラーメッセージ01
            /// </summary>
            public static string ErrorMessage01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A fixed sentence with no placeholder, so the reason the setting
                            // could not be read is not part of this text.
                            return "Were not able to read setting.";

                        case LanguageType.Japanese:
                            return "設定が読み込めませんでした。";

                        case LanguageType.Chinese:
                            return "无法读取设置";
                    }

                    return "Were not able to read setting.";
                }
            }
        }

        /// <summary>
        /// パネルテキスト
        /// </summary>
        public class ExportFamilyMapping
        {
            /// <summary>
            /// パラメータ名前：不明項目
            /// </summary>
            public static string ParameterName01
            {
                // This class spreads its texts over name families by prefix. ParameterName and
                // EntityName come first, then ParameterNameOf, ParameterNameOfOption and
                // EntityNameOf for beam, column, footing, door, window, sleeve and other. Each
                // member is an independent literal, even where two of them return the same words.
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // ParameterName01 and ParameterName02 are the unknown-item and
                            // unknown-parameter labels. Japanese puts 不明な before the noun and
                            // Chinese puts 不明 directly before it. Neither text has a slot for the
                            // item's own name.
                            return "Not clear item";

                        case LanguageType.Japanese:
                            return "不明な項目";

                        case LanguageType.Chinese:
                            return "不明项目";
                    }

                    return "Not clear item";
                }
            }

            /// <summary>
            /// パラメータ名前：不明パラメータ
            /// </summary>
            public static string ParameterName02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Unclear parameter";

                        case LanguageType.Japanese:
                            return "不明なパラメータ";

                        case LanguageType.Chinese:
                            return "不明参数";
                    }

                    return "Unclear parameter";
                }
            }

            /// <summary>
            /// 要素名前：その他墙体
            /// </summary>
            public static string EntityName01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A verbatim literal, so the backslash stays a single literal
                            // character. Without the @ prefix, a backslash before O, そ or 其 would
                            // be an unrecognized escape sequence, and the file would not compile.
                            return @"Others\Other skeleton";

                        case LanguageType.Japanese:
                            // The Japanese and Chinese texts keep the same single backslash
                            // between their two parts. Splitting any of the three results on that
                            // character gives two pieces, for example Others and Other skeleton in
                            // English.
                            return @"その他\その他の躯体";

                        case LanguageType.Chinese:
                            return @"其他\其他墙体";
                    }

                    return @"Others\Other skeleton";
                }
            }

            /// <summary>
            /// パラメータ名前：梁宽
            /// </summary>
            public static string ParameterNameOfBeam01
            {
                // Japanese 梁幅 and Chinese 梁宽 differ in their characters as well as in language. A
                // value read under one language never equals the value read under another, so a
                // stored copy matches a fresh read only while CurrentLanguageType stays the same.
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam width";

                        case LanguageType.Japanese:
                            return "梁幅";

                        case LanguageType.Chinese:
                            return "梁宽";
                    }

                    return "Beam width";
                }
            }

            /// <summary>
            /// パラメータ名前：梁高
            /// </summary>
            public static string ParameterNameOfBeam02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Beam03 and Beam04 repeat this width and height pair with an edge
                            // qualifier added: of edge in English, 端部の in Japanese and 端头 in
                            // Chinese.
                            return "Beam height";

                        case LanguageType.Japanese:
                            // Japanese uses 梁成 for beam height, while Chinese uses 梁高, so the two
                            // language texts share only the first character.
                            return "梁成";

                        case LanguageType.Chinese:
                            return "梁高";
                    }

                    return "Beam height";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁宽
            /// </summary>
            public static string ParameterNameOfBeam03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam width of edge";

                        case LanguageType.Japanese:
                            return "端部の梁幅";

                        case LanguageType.Chinese:
                            return "端头梁宽";
                    }

                    return "Beam width of edge";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁高
            /// </summary>
            public static string ParameterNameOfBeam04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam height of edge";

                        case LanguageType.Japanese:
                            return "端部の梁成";

                        case LanguageType.Chinese:
                            return "端头梁高";
                    }

                    return "Beam height of edge";
                }
            }

            /// <summary>
            /// パラメータ名前：端头的加腋长度
            /// </summary>
            public static string ParameterNameOfBeam05
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Beam05 and Beam06 name the two end shapes, haunch (ハンチ, 加腋) and drop
                            // (ドロップ, 梁托). The same two words come back in the entity names
                            // EntityNameOfBeam02 to EntityNameOfBeam09.
                            return "Haunch length of edge";

                        case LanguageType.Japanese:
                            return "端部のハンチ長さ";

                        case LanguageType.Chinese:
                            return "端头的加腋长度";
                    }

                    return "Haunch length of edge";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁托长度
            /// </summary>
            public static string ParameterNameOfBeam06
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "The drop length of the edge";

                        case LanguageType.Japanese:
                            return "端部のドロップ長さ";

                        case LanguageType.Chinese:
                            return "端头梁托长度";
                    }

                    return "The drop length of the edge";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁宽(左)
            /// </summary>
            public static string ParameterNameOfBeam07
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Beam07 to Beam10 form the left-side set of the edge parameters. Each
                            // one returns the text of Beam03 to Beam06 with a left-side marker
                            // added: (the left) in English and (左) in Japanese and Chinese.
                            return "Beam width (the left) of the edge";

                        case LanguageType.Japanese:
                            return "端部の梁幅(左)";

                        case LanguageType.Chinese:
                            return "端头梁宽(左)";
                    }

                    return "Beam width (the left) of the edge";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁高(左)
            /// </summary>
            public static string ParameterNameOfBeam08
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam height (the left) of the edge";

                        case LanguageType.Japanese:
                            return "端部の梁成(左)";

                        case LanguageType.Chinese:
                            return "端头梁高(左)";
                    }

                    return "Beam height (the left) of the edge";
                }
            }

            /// <summary>
            /// パラメータ名前：端头加腋长度(左)
            /// </summary>
            public static string ParameterNameOfBeam09
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "The haunch length of the edge (the left)";

                        case LanguageType.Japanese:
                            return "端部のハンチ長さ(左)";

                        case LanguageType.Chinese:
                            return "端头加腋长度(左)";
                    }

                    return "The haunch length of the edge (the left)";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁托长度(左)
            /// </summary>
            public static string ParameterNameOfBeam10
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "The drop length of the edge (the left)";

                        case LanguageType.Japanese:
                            return "端部のドロップ長さ(左)";

                        case LanguageType.Chinese:
                            return "端头梁托长度(左)";
                    }

                    return "The drop length of the edge (the left)";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁宽(右)
            /// </summary>
            public static string ParameterNameOfBeam11
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Beam11 to Beam14 mirror Beam07 to Beam10 one for one, with the left
                            // marker replaced by the right one. For example, Beam11 returns Beam
                            // width (the right) of the edge where Beam07 returns Beam width (the
                            // left) of the edge.
                            return "Beam width (the right) of the edge";

                        case LanguageType.Japanese:
                            return "端部の梁幅(右)";

                        case LanguageType.Chinese:
                            return "端头梁宽(右)";
                    }

                    return "Beam width (the right) of the edge";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁高(右)
            /// </summary>
            public static string ParameterNameOfBeam12
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam height (the right) of the edge";

                        case LanguageType.Japanese:
                            return "端部の梁成(右)";

                        case LanguageType.Chinese:
                            return "端头梁高(右)";
                    }

                    return "Beam height (the right) of the edge";
                }
            }

            /// <summary>
            /// パラメータ名前：端头加腋长度(右)
            /// </summary>
            public static string ParameterNameOfBeam13
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // In English the side marker sits at the end for the haunch and drop
                            // lengths, but in the middle for width and height. Japanese and
                            // Chinese put (左) or (右) last in all eight side-specific names. A
                            // change to one side's wording has to be copied by hand to its
                            // counterpart.
                            return "The haunch length of the edge (the right)";

                        case LanguageType.Japanese:
                            return "端部のハンチ長さ(右)";

                        case LanguageType.Chinese:
                            return "端头加腋长度(右)";
                    }

                    return "The haunch length of the edge (the right)";
                }
            }

            /// <summary>
            /// パラメータ名前：端头梁托长度(右)
            /// </summary>
            public static string ParameterNameOfBeam14
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "The drop length of the edge (the right)";

                        case LanguageType.Japanese:
                            return "端部のドロップ長さ(右)";

                        case LanguageType.Chinese:
                            return "端头梁托长度(右)";
                    }

                    return "The drop length of the edge (the right)";
                }
            }

            /// <summary>
            /// パラメータ名前：法兰厚
            /// </summary>
            public static string ParameterNameOfBeam15
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Flange thickness exists as three separate literals:
                            // ParameterNameOfBeam15, ParameterNameOfColumn04 and
                            // ParameterNameOfFooting10. Editing one leaves the other two
                            // unchanged. Web thickness is copied the same way in Beam16, Column05
                            // and Footing11.
                            return "Flange thickness";

                        case LanguageType.Japanese:
                            return "フランジ厚";

                        case LanguageType.Chinese:
                            return "法兰厚";
                    }

                    return "Flange thickness";
                }
            }

            /// <summary>
            /// パラメータ名前：腹板厚
            /// </summary>
            public static string ParameterNameOfBeam16
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Web thickness";

                        case LanguageType.Japanese:
                            return "ウェブ厚";

                        case LanguageType.Chinese:
                            return "腹板厚";
                    }

                    return "Web thickness";
                }
            }

            /// <summary>
            /// パラメータ名前オプション01：梁宽方向偏移量
            /// </summary>
            public static string ParameterNameOfBeamOption01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // BeamOption01 and BeamOption02 name offsets along the beam width and
                            // the beam height. Chinese ends both with 偏移量, Japanese with のオフセット.
                            return "Offset of the beam width direction";

                        case LanguageType.Japanese:
                            return "梁幅方向のオフセット";

                        case LanguageType.Chinese:
                            return "梁宽方向偏移量";
                    }

                    return "Offset of the beam width direction";
                }
            }

            /// <summary>
            /// パラメータ名前オプション02：梁高方向偏移量
            /// </summary>
            public static string ParameterNameOfBeamOption02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Offset of beam height direction";

                        case LanguageType.Japanese:
                            return "梁成方向のオフセット";

                        case LanguageType.Chinese:
                            return "梁高方向偏移量";
                    }

                    return "Offset of beam height direction";
                }
            }

            /// <summary>
            /// 要素名前：梁
            /// </summary>
            public static string EntityNameOfBeam01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Japanese and Chinese both return 梁, yet each has its own case.
                            // Removing either case would send that language to the English
                            // fallback, Beam, rather than to the shared character.
                            return "Beam";

                        case LanguageType.Japanese:
                            return "梁";

                        case LanguageType.Chinese:
                            return "梁";
                    }

                    return "Beam";
                }
            }

            /// <summary>
            /// 要素名前：梁(左加腋)
            /// </summary>
            public static string EntityNameOfBeam02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // EntityNameOfBeam02 to EntityNameOfBeam05 cover one shaped end each:
                            // left haunch, left drop, right haunch and right drop. English puts
                            // the side and shape in parentheses after Beam, as do Japanese and
                            // Chinese.
                            return "Beam (the left haunch)";

                        case LanguageType.Japanese:
                            return "梁(左ハンチ)";

                        case LanguageType.Chinese:
                            return "梁(左加腋)";
                    }

                    return "Beam (the left haunch)";
                }
            }

            /// <summary>
            /// 要素名前：梁(左梁托)
            /// </summary>
            public static string EntityNameOfBeam03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam (the left drop)";

                        case LanguageType.Japanese:
                            return "梁(左ドロップ)";

                        case LanguageType.Chinese:
                            return "梁(左梁托)";
                    }

                    return "Beam (the left drop)";
                }
            }

            /// <summary>
            /// 要素名前：梁(右加腋)
            /// </summary>
            public static string EntityNameOfBeam04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam (the right haunch)";

                        case LanguageType.Japanese:
                            return "梁(右ハンチ)";

                        case LanguageType.Chinese:
                            return "梁(右加腋)";
                    }

                    return "Beam (the right haunch)";
                }
            }

            /// <summary>
            /// 要素名前：梁(右梁托)
            /// </summary>
            public static string EntityNameOfBeam05
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam (the right drop)";

                        case LanguageType.Japanese:
                            return "梁(右ドロップ)";

                        case LanguageType.Chinese:
                            return "梁(右梁托)";
                    }

                    return "Beam (the right drop)";
                }
            }

            /// <summary>
            /// 要素名前：梁(左加腋、右加腋)
            /// </summary>
            public static string EntityNameOfBeam06
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // EntityNameOfBeam06 to EntityNameOfBeam09 cover the four pairs of end
                            // shapes in the order haunch-haunch, haunch-drop, drop-haunch,
                            // drop-drop, naming the left end first. For example, a left haunch
                            // with a right drop is EntityNameOfBeam07.
                            return "Beam (the left haunch, the right haunch)";

                        case LanguageType.Japanese:
                            // The Japanese texts separate the two ends with the half-width
                            // ideographic comma ､, while the Chinese texts use the full-width 、.
                            // An exact string comparison must use the same character that the
                            // branch returns.
                            return "梁(左ハンチ､右ハンチ)";

                        case LanguageType.Chinese:
                            return "梁(左加腋、右加腋)";
                    }

                    return "Beam (the left haunch, the right haunch)";
                }
            }

            /// <summary>
            /// 要素名前：梁(左加腋、右梁托)
            /// </summary>
            public static string EntityNameOfBeam07
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam (the left haunch, the right drop)";

                        case LanguageType.Japanese:
                            return "梁(左ハンチ､右ドロップ)";

                        case LanguageType.Chinese:
                            return "梁(左加腋、右梁托)";
                    }

                    return "Beam (the left haunch, the right drop)";
                }
            }

            /// <summary>
            /// 要素名前：梁(左梁托、右加腋)
            /// </summary>
            public static string EntityNameOfBeam08
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam (the left drop, the right haunch)";

                        case LanguageType.Japanese:
                            return "梁(左ドロップ､右ハンチ)";

                        case LanguageType.Chinese:
                            return "梁(左梁托、右加腋)";
                    }

                    return "Beam (the left drop, the right haunch)";
                }
            }

            /// <summary>
            /// 要素名前：梁(左梁托、右梁托)
            /// </summary>
            public static string EntityNameOfBeam09
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Beam (the left drop, the right drop)";

                        case LanguageType.Japanese:
                            return "梁(左ドロップ､右ドロップ)";

                        case LanguageType.Chinese:
                            return "梁(左梁托、右梁托)";
                    }

                    return "Beam (the left drop, the right drop)";
                }
            }

            /// <summary>
            /// 要素名前：H型钢梁
            /// </summary>
            public static string EntityNameOfBeam10
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Japanese shortens the section name to H鋼, while Chinese keeps H型钢.
                            // The Latin H is kept in all three languages, as it is in the H steel
                            // column and footing names.
                            return "H steel beam";

                        case LanguageType.Japanese:
                            return "H鋼梁";

                        case LanguageType.Chinese:
                            return "H型钢梁";
                    }

                    return "H steel beam";
                }
            }

            /// <summary>
            /// パラメータ名前：纵
            /// </summary>
            public static string ParameterNameOfColumn01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The English text Length stands for Japanese 縦 and Chinese 纵, and
                            // ParameterNameOfColumn02 pairs Width with 横 and 长. Footing01 and
                            // Footing02 return the same pairs as separate literals.
                            return "Length";

                        case LanguageType.Japanese:
                            return "縦";

                        case LanguageType.Chinese:
                            return "纵";
                    }

                    return "Length";
                }
            }

            /// <summary>
            /// パラメータ名前：长
            /// </summary>
            public static string ParameterNameOfColumn02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Width";

                        case LanguageType.Japanese:
                            return "横";

                        case LanguageType.Chinese:
                            return "长";
                    }

                    return "Width";
                }
            }

            /// <summary>
            /// パラメータ名前：直径
            /// </summary>
            public static string ParameterNameOfColumn03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Diameter is 直径 in both Japanese and Chinese. The two cases stay
                            // separate, so that each language can be changed without affecting the
                            // other.
                            return "Diameter";

                        case LanguageType.Japanese:
                            return "直径";

                        case LanguageType.Chinese:
                            return "直径";
                    }

                    return "Diameter";
                }
            }

            /// <summary>
            /// パラメータ名前：法兰厚
            /// </summary>
            public static string ParameterNameOfColumn04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Returns the same three texts as ParameterNameOfBeam15 and
                            // ParameterNameOfFooting10, each kept as its own copy.
                            return "Flange thickness";

                        case LanguageType.Japanese:
                            return "フランジ厚";

                        case LanguageType.Chinese:
                            return "法兰厚";
                    }

                    return "Flange thickness";
                }
            }

            /// <summary>
            /// パラメータ名前：腹板厚
            /// </summary>
            public static string ParameterNameOfColumn05
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Web thickness";

                        case LanguageType.Japanese:
                            return "ウェブ厚";

                        case LanguageType.Chinese:
                            return "腹板厚";
                    }

                    return "Web thickness";
                }
            }

            /// <summary>
            /// パラメータ名前：板厚
            /// </summary>
            public static string ParameterNameOfColumn06
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Plate thickness is 板厚 in both Japanese and Chinese, written with the
                            // same characters in each.
                            return "Plate thickness";

                        case LanguageType.Japanese:
                            return "板厚";

                        case LanguageType.Chinese:
                            return "板厚";
                    }

                    return "Plate thickness";
                }
            }

            /// <summary>
            /// パラメータ名前オプション01：縦方向のオフセット
            /// </summary>
            public static string ParameterNameOfColumnOption01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // ColumnOption01 and ColumnOption02 return the same texts as
                            // FootingOption01 and 02 and SleeveOption01 and 02: longitudinal and
                            // lateral offsets, 縦 and 横 in Japanese, 纵 and 横 in Chinese.
                            return "Longitudinal offset";

                        case LanguageType.Japanese:
                            return "縦方向のオフセット";

                        case LanguageType.Chinese:
                            return "纵方向偏移量";
                    }

                    return "Longitudinal offset";
                }
            }

            /// <summary>
            /// パラメータ名前オプション02：横方向のオフセット
            /// </summary>
            public static string ParameterNameOfColumnOption02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Lateral offset";

                        case LanguageType.Japanese:
                            return "横方向のオフセット";

                        case LanguageType.Chinese:
                            return "横方向偏移量";
                    }

                    return "Lateral offset";
                }
            }

            /// <summary>
            /// 要素名前：柱
            /// </summary>
            public static string EntityNameOfColumn01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Japanese and Chinese share 柱 here, while EntityNameOfColumn02
                            // returns 円柱 and 圆柱. In English the plain shape is Pillar and the
                            // round one is Column.
                            return "Pillar";

                        case LanguageType.Japanese:
                            return "柱";

                        case LanguageType.Chinese:
                            return "柱";
                    }

                    return "Pillar";
                }
            }

            /// <summary>
            /// 要素名前：円柱
            /// </summary>
            public static string EntityNameOfColumn02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Column";

                        case LanguageType.Japanese:
                            return "円柱";

                        case LanguageType.Chinese:
                            return "圆柱";
                    }

                    return "Column";
                }
            }

            /// <summary>
            /// 要素名前：H型钢柱
            /// </summary>
            public static string EntityNameOfColumn03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Same pattern as EntityNameOfBeam10: the H section with the member
                            // word, 柱 in Japanese and Chinese.
                            return "H steel column";

                        case LanguageType.Japanese:
                            return "H鋼柱";

                        case LanguageType.Chinese:
                            return "H型钢柱";
                    }

                    return "H steel column";
                }
            }

            /// <summary>
            /// 要素名前：方形钢柱
            /// </summary>
            public static string EntityNameOfColumn04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Japanese describes the section as 角鋼柱 and Chinese as 方形钢柱. English
                            // uses Rectangle for both, the same word as in EntityNameOfFooting01.
                            return "Rectangle steel column";

                        case LanguageType.Japanese:
                            return "角鋼柱";

                        case LanguageType.Chinese:
                            return "方形钢柱";
                    }

                    return "Rectangle steel column";
                }
            }

            /// <summary>
            /// パラメータ名前：纵
            /// </summary>
            public static string ParameterNameOfFooting01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Same texts as ParameterNameOfColumn01. Footing02 likewise matches
                            // Column02.
                            return "Length";

                        case LanguageType.Japanese:
                            return "縦";

                        case LanguageType.Chinese:
                            return "纵";
                    }

                    return "Length";
                }
            }

            /// <summary>
            /// パラメータ名前：长
            /// </summary>
            public static string ParameterNameOfFooting02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Width";

                        case LanguageType.Japanese:
                            return "横";

                        case LanguageType.Chinese:
                            return "长";
                    }

                    return "Width";
                }
            }

            /// <summary>
            /// パラメータ名前：标高
            /// </summary>
            public static string ParameterNameOfFooting03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Height here is 高さ in Japanese and 标高 in Chinese.
                            // ParameterNameOfDoor02 and ParameterNameOfWindow02 return the same
                            // three texts as separate literals.
                            return "Height";

                        case LanguageType.Japanese:
                            return "高さ";

                        case LanguageType.Chinese:
                            return "标高";
                    }

                    return "Height";
                }
            }

            /// <summary>
            /// パラメータ名前：纵1
            /// </summary>
            public static string ParameterNameOfFooting04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Footing04 to Footing06 add the number 1 and Footing07 to Footing09
                            // add the number 2 to length, width and height. English puts a space
                            // before the digit, while Japanese and Chinese do not. For example,
                            // Footing07 returns Length 2, 縦2 or 纵2.
                            return "Length 1";

                        case LanguageType.Japanese:
                            return "縦1";

                        case LanguageType.Chinese:
                            return "纵1";
                    }

                    return "Length 1";
                }
            }

            /// <summary>
            /// パラメータ名前：长1
            /// </summary>
            public static string ParameterNameOfFooting05
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Width 1";

                        case LanguageType.Japanese:
                            return "横1";

                        case LanguageType.Chinese:
                            return "长1";
                    }

                    return "Width 1";
                }
            }

            /// <summary>
            /// パラメータ名前：标高1
            /// </summary>
            public static string ParameterNameOfFooting06
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Height 1";

                        case LanguageType.Japanese:
                            return "高さ1";

                        case LanguageType.Chinese:
                            return "标高1";
                    }

                    return "Height 1";
                }
            }

            /// <summary>
            /// パラメータ名前：纵2
            /// </summary>
            public static string ParameterNameOfFooting07
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Length 2";

                        case LanguageType.Japanese:
                            return "縦2";

                        case LanguageType.Chinese:
                            return "纵2";
                    }

                    return "Length 2";
                }
            }

            /// <summary>
            /// パラメータ名前：长2
            /// </summary>
            public static string ParameterNameOfFooting08
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Width 2";

                        case LanguageType.Japanese:
                            return "横2";

                        case LanguageType.Chinese:
                            return "长2";
                    }

                    return "Width 2";
                }
            }

            /// <summary>
            /// パラメータ名前：标高2
            /// </summary>
            public static string ParameterNameOfFooting09
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Height 2";

                        case LanguageType.Japanese:
                            return "高さ2";

                        case LanguageType.Chinese:
                            return "标高2";
                    }

                    return "Height 2";
                }
            }

            /// <summary>
            /// パラメータ名前：法兰厚
            /// </summary>
            public static string ParameterNameOfFooting10
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Footing10 and Footing11 return the flange and web thickness texts
                            // that the beam and column groups also carry.
                            return "Flange thickness";

                        case LanguageType.Japanese:
                            return "フランジ厚";

                        case LanguageType.Chinese:
                            return "法兰厚";
                    }

                    return "Flange thickness";
                }
            }

            /// <summary>
            /// パラメータ名前：腹板厚
            /// </summary>
            public static string ParameterNameOfFooting11
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Web thickness";

                        case LanguageType.Japanese:
                            return "ウェブ厚";

                        case LanguageType.Chinese:
                            return "腹板厚";
                    }

                    return "Web thickness";
                }
            }

            /// <summary>
            /// パラメータ名前オプション01：縦方向のオフセット
            /// </summary>
            public static string ParameterNameOfFootingOption01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Same longitudinal offset texts as ColumnOption01 and SleeveOption01.
                            return "Longitudinal offset";

                        case LanguageType.Japanese:
                            return "縦方向のオフセット";

                        case LanguageType.Chinese:
                            return "纵方向偏移量";
                    }

                    return "Longitudinal offset";
                }
            }

            /// <summary>
            /// パラメータ名前オプション02：横方向のオフセット
            /// </summary>
            public static string ParameterNameOfFootingOption02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Lateral offset";

                        case LanguageType.Japanese:
                            return "横方向のオフセット";

                        case LanguageType.Chinese:
                            return "横方向偏移量";
                    }

                    return "Lateral offset";
                }
            }

            /// <summary>
            /// 要素名前：方形基础
            /// </summary>
            public static string EntityNameOfFooting01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // EntityNameOfFooting01 and 02 are the plain and the truncated pyramid
                            // footings. Japanese and Chinese mark the second one with 台形 and 方台形.
                            return "Rectangle footing";

                        case LanguageType.Japanese:
                            return "角フーチング";

                        case LanguageType.Chinese:
                            return "方形基础";
                    }

                    return "Rectangle footing";
                }
            }

            /// <summary>
            /// 要素名前：方台形基础
            /// </summary>
            public static string EntityNameOfFooting02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Truncated pyramid footing";

                        case LanguageType.Japanese:
                            return "角台形フーチング";

                        case LanguageType.Chinese:
                            return "方台形基础";
                    }

                    return "Truncated pyramid footing";
                }
            }

            /// <summary>
            /// 要素名前：H型钢基础
            /// </summary>
            public static string EntityNameOfFooting03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Same H section wording as the H steel beam and column names, with
                            // the footing word フーチング or 基础.
                            return "H steel footing";

                        case LanguageType.Japanese:
                            return "H鋼フーチング";

                        case LanguageType.Chinese:
                            return "H型钢基础";
                    }

                    return "H steel footing";
                }
            }

            /// <summary>
            /// パラメータ名前：门宽
            /// </summary>
            public static string ParameterNameOfDoor01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The door width is 扉幅 in Japanese and 门宽 in Chinese. Door03 and
                            // Door04 split this width into the two leaves of a paired door.
                            return "Door width";

                        case LanguageType.Japanese:
                            return "扉幅";

                        case LanguageType.Chinese:
                            return "门宽";
                    }

                    return "Door width";
                }
            }

            /// <summary>
            /// パラメータ名前：标高
            /// </summary>
            public static string ParameterNameOfDoor02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Height";

                        case LanguageType.Japanese:
                            return "高さ";

                        case LanguageType.Chinese:
                            return "标高";
                    }

                    return "Height";
                }
            }

            /// <summary>
            /// パラメータ名前：母门宽
            /// </summary>
            public static string ParameterNameOfDoor03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Door03 is the wider parent leaf (親扉, 母门) and Door04 the child leaf
                            // (子扉, 子门). These two widths go with the entity name
                            // EntityNameOfDoor02.
                            return "Parent door width";

                        case LanguageType.Japanese:
                            return "親扉幅";

                        case LanguageType.Chinese:
                            return "母门宽";
                    }

                    return "Parent door width";
                }
            }

            /// <summary>
            /// パラメータ名前：子门宽
            /// </summary>
            public static string ParameterNameOfDoor04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Slave door width";

                        case LanguageType.Japanese:
                            return "子扉幅";

                        case LanguageType.Chinese:
                            return "子门宽";
                    }

                    return "Slave door width";
                }
            }

            /// <summary>
            /// 要素名前：单开门
            /// </summary>
            public static string EntityNameOfDoor01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The single-leaf door is 片開き扉 in Japanese and 单开门 in Chinese, with no
                            // side or count in the name.
                            return "Single door";

                        case LanguageType.Japanese:
                            return "片開き扉";

                        case LanguageType.Chinese:
                            return "单开门";
                    }

                    return "Single door";
                }
            }

            /// <summary>
            /// 要素名前：子母门
            /// </summary>
            public static string EntityNameOfDoor02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The parent-and-child door whose two leaf widths are
                            // ParameterNameOfDoor03 and ParameterNameOfDoor04.
                            return "Parent and child door";

                        case LanguageType.Japanese:
                            return "親子扉";

                        case LanguageType.Chinese:
                            return "子母门";
                    }

                    return "Parent and child door";
                }
            }

            /// <summary>
            /// 要素名前：旋启门(单开)
            /// </summary>
            public static string EntityNameOfDoor03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // EntityNameOfDoor03 and 04 are the one-sided and two-sided swing
                            // doors. The side count sits in parentheses in every language: 片開き and
                            // 両開き, 单开 and 双开.
                            return "Swing door (single side)";

                        case LanguageType.Japanese:
                            return "スイングドア(片開き)";

                        case LanguageType.Chinese:
                            return "旋启门(单开)";
                    }

                    return "Swing door (single side)";
                }
            }

            /// <summary>
            /// 要素名前：旋启门(双开)
            /// </summary>
            public static string EntityNameOfDoor04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Swing door (double side)";

                        case LanguageType.Japanese:
                            return "スイングドア(両開き)";

                        case LanguageType.Chinese:
                            return "旋启门(双开)";
                    }

                    return "Swing door (double side)";
                }
            }

            /// <summary>
            /// 要素名前：2扇推拉门
            /// </summary>
            public static string EntityNameOfDoor05
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // EntityNameOfDoor05 to 07 are sliding doors with 2, 3 and 4 panels.
                            // Chinese writes the count with ASCII digits, while Japanese uses
                            // full-width digits.
                            return "Sliding double door";

                        case LanguageType.Japanese:
                            return "引違２枚扉";

                        case LanguageType.Chinese:
                            return "2扇推拉门";
                    }

                    return "Sliding double door";
                }
            }

            /// <summary>
            /// 要素名前：3扇推拉门
            /// </summary>
            public static string EntityNameOfDoor06
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Sliding triple door";

                        case LanguageType.Japanese:
                            // The full-width ３ means that a search for the ASCII 3 does not find
                            // this Japanese text. The same holds for ２ and ４ in the neighbouring
                            // door and window names.
                            return "引違３枚扉";

                        case LanguageType.Chinese:
                            return "3扇推拉门";
                    }

                    return "Sliding triple door";
                }
            }

            /// <summary>
            /// 要素名前：4扇推拉门
            /// </summary>
            public static string EntityNameOfDoor07
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Sliding quadruple door";

                        case LanguageType.Japanese:
                            return "引違４枚扉";

                        case LanguageType.Chinese:
                            return "4扇推拉门";
                    }

                    return "Sliding quadruple door";
                }
            }

            /// <summary>
            /// パラメータ名前：窗宽
            /// </summary>
            public static string ParameterNameOfWindow01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The window width is 窓幅 in Japanese and 窗宽 in Chinese.
                            // ParameterNameOfWindow02 adds the shared height text.
                            return "Window width";

                        case LanguageType.Japanese:
                            return "窓幅";

                        case LanguageType.Chinese:
                            return "窗宽";
                    }

                    return "Window width";
                }
            }

            /// <summary>
            /// パラメータ名前：标高
            /// </summary>
            public static string ParameterNameOfWindow02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Returns the same three texts as ParameterNameOfDoor02 and
                            // ParameterNameOfFooting03.
                            return "Height";

                        case LanguageType.Japanese:
                            return "高さ";

                        case LanguageType.Chinese:
                            return "标高";
                    }

                    return "Height";
                }
            }

            /// <summary>
            /// 要素名前：固定窗
            /// </summary>
            public static string EntityNameOfWindow01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Japanese keeps the Latin word FIX, while Chinese translates it as
                            // 固定窗.
                            return "FIX window";

                        case LanguageType.Japanese:
                            return "FIX窓";

                        case LanguageType.Chinese:
                            return "固定窗";
                    }

                    return "FIX window";
                }
            }

            /// <summary>
            /// 要素名前：2扇推拉窗
            /// </summary>
            public static string EntityNameOfWindow02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // EntityNameOfWindow02 to 04 mirror the sliding door names
                            // EntityNameOfDoor05 to 07. In Japanese and Chinese only the last
                            // character changes from the door word to the window word.
                            return "Sliding double window";

                        case LanguageType.Japanese:
                            return "引違２枚窓";

                        case LanguageType.Chinese:
                            return "2扇推拉窗";
                    }

                    return "Sliding double window";
                }
            }

            /// <summary>
            /// 要素名前：3扇推拉窗
            /// </summary>
            public static string EntityNameOfWindow03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Making a slip in drawing three pieces aperture";

                        case LanguageType.Japanese:
                            // Japanese again uses a full-width digit, so 引違３枚窓 differs from 引違３枚扉
                            // only in its final character.
                            return "引違３枚窓";

                        case LanguageType.Chinese:
                            return "3扇推拉窗";
                    }

                    return "Making a slip in drawing three pieces aperture";
                }
            }

            /// <summary>
            /// 要素名前：4扇推拉窗
            /// </summary>
            public static string EntityNameOfWindow04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Making a slip in drawing four pieces aperture";

                        case LanguageType.Japanese:
                            return "引違４枚窓";

                        case LanguageType.Chinese:
                            return "4扇推拉窗";
                    }

                    return "Making a slip in drawing four pieces aperture";
                }
            }

            /// <summary>
            /// パラメータ名前：尺寸
            /// </summary>
            public static string ParameterNameOfSleeve01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Sleeve01 is the single size, and Sleeve02 and Sleeve03 add (W) and
                            // (H). English puts a space before the parenthesis, while Japanese and
                            // Chinese do not.
                            return "Size";

                        case LanguageType.Japanese:
                            return "サイズ";

                        case LanguageType.Chinese:
                            return "尺寸";
                    }

                    return "Size";
                }
            }

            /// <summary>
            /// パラメータ名前：尺寸(W)
            /// </summary>
            public static string ParameterNameOfSleeve02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The letters W and H stay Latin in all three languages, so a caller
                            // can find the dimension letter the same way whatever the language.
                            return "Size (W)";

                        case LanguageType.Japanese:
                            return "サイズ(W)";

                        case LanguageType.Chinese:
                            return "尺寸(W)";
                    }

                    return "Size (W)";
                }
            }

            /// <summary>
            /// パラメータ名前：尺寸(H)
            /// </summary>
            public static string ParameterNameOfSleeve03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Size (H)";

                        case LanguageType.Japanese:
                            return "サイズ(H)";

                        case LanguageType.Chinese:
                            return "尺寸(H)";
                    }

                    return "Size (H)";
                }
            }

            /// <summary>
            /// パラメータ名前：长度
            /// </summary>
            public static string ParameterNameOfSleeve04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Japanese uses 長さ here, while the column and footing Length names use
                            // 縦. The same English word therefore stands for different Japanese
                            // text depending on the property.
                            return "Length";

                        case LanguageType.Japanese:
                            return "長さ";

                        case LanguageType.Chinese:
                            return "长度";
                    }

                    return "Length";
                }
            }

            /// <summary>
            /// パラメータ名前：类别
            /// </summary>
            public static string ParameterNameOfSleeve05
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Sleeve05 to Sleeve07 are classification, use segment and use.
                            // Japanese and Chinese both write the last one as 用途.
                            return "Classification";

                        case LanguageType.Japanese:
                            return "種別";

                        case LanguageType.Chinese:
                            return "类别";
                    }

                    return "Classification";
                }
            }

            /// <summary>
            /// パラメータ名前：用途分区
            /// </summary>
            public static string ParameterNameOfSleeve06
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Use segment";

                        case LanguageType.Japanese:
                            return "用途区分";

                        case LanguageType.Chinese:
                            return "用途分区";
                    }

                    return "Use segment";
                }
            }

            /// <summary>
            /// パラメータ名前：用途
            /// </summary>
            public static string ParameterNameOfSleeve07
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Use";

                        case LanguageType.Japanese:
                            return "用途";

                        case LanguageType.Chinese:
                            return "用途";
                    }

                    return "Use";
                }
            }

            /// <summary>
            /// パラメータ名前：種類
            /// </summary>
            public static string ParameterNameOfSleeve08
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // For Sleeve08 to Sleeve11, the English case, the Chinese case and the
                            // fallback return an empty string. Only the Japanese case returns
                            // text, so callers running in any other language get no name from
                            // these properties.
                            return "";

                        case LanguageType.Japanese:
                            // The only non-empty branch of this getter.
                            return "種類";

                        case LanguageType.Chinese:
                            return "";
                    }

                    // The fallback matches the English branch, so unknown language values also get
                    // an empty string here.
                    return "";
                }
            }

            /// <summary>
            /// パラメータ名前：外径
            /// </summary>
            public static string ParameterNameOfSleeve09
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Same layout as Sleeve08: a Japanese name with empty English, Chinese
                            // and fallback results.
                            return "";

                        case LanguageType.Japanese:
                            return "外径";

                        case LanguageType.Chinese:
                            return "";
                    }

                    return "";
                }
            }

            /// <summary>
            /// パラメータ名前：外形サイズ(W)
            /// </summary>
            public static string ParameterNameOfSleeve10
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Sleeve10 and Sleeve11 are the outer-size (W) and (H) names. As with
                            // Sleeve08 and 09, only the Japanese case returns text.
                            return "";

                        case LanguageType.Japanese:
                            return "外形サイズ(W)";

                        case LanguageType.Chinese:
                            return "";
                    }

                    return "";
                }
            }

            /// <summary>
            /// パラメータ名前：外形サイズ(H)
            /// </summary>
            public static string ParameterNameOfSleeve11
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "";

                        case LanguageType.Japanese:
                            return "外形サイズ(H)";

                        case LanguageType.Chinese:
                            return "";
                    }

                    return "";
                }
            }

            /// <summary>
            /// パラメータ名前オプション01：縦方向のオフセット
            /// </summary>
            public static string ParameterNameOfSleeveOption01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Same texts as the column and footing longitudinal offsets.
                            // SleeveOption02 matches their lateral offsets in the same way.
                            return "Longitudinal offset";

                        case LanguageType.Japanese:
                            return "縦方向のオフセット";

                        case LanguageType.Chinese:
                            return "纵方向偏移量";
                    }

                    return "Longitudinal offset";
                }
            }

            /// <summary>
            /// パラメータ名前オプション02：横方向のオフセット
            /// </summary>
            public static string ParameterNameOfSleeveOption02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Lateral offset";

                        case LanguageType.Japanese:
                            return "横方向のオフセット";

                        case LanguageType.Chinese:
                            return "横方向偏移量";
                    }

                    return "Lateral offset";
                }
            }

            /// <summary>
            /// パラメータ名前オプション03：Z軸回転角度
            /// </summary>
            public static string ParameterNameOfSleeveOption03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // SleeveOption03 has no counterpart in the beam, column or footing
                            // groups. The letter Z stays Latin in all three languages.
                            return "Rotation angle of Z-axis";

                        case LanguageType.Japanese:
                            return "Z軸回転角度";

                        case LanguageType.Chinese:
                            return "Z轴旋转角度";
                    }

                    return "Rotation angle of Z-axis";
                }
            }

            /// <summary>
            /// 要素名前：套管
            /// </summary>
            public static string EntityNameOfSleeve01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The base sleeve name: スリーブ in Japanese and 套管 in Chinese.
                            // EntityNameOfSleeve02 to 04 add qualifiers to it.
                            return "Sleeve";

                        case LanguageType.Japanese:
                            return "スリーブ";

                        case LanguageType.Chinese:
                            return "套管";
                    }

                    return "Sleeve";
                }
            }

            /// <summary>
            /// 要素名前：套管(立)
            /// </summary>
            public static string EntityNameOfSleeve02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The vertical sleeve. Japanese and Chinese add (竪) and (立) in
                            // parentheses, while English appends vertically without parentheses.
                            return "Sleeve vertically";

                        case LanguageType.Japanese:
                            return "スリーブ(竪)";

                        case LanguageType.Chinese:
                            return "套管(立)";
                    }

                    return "Sleeve vertically";
                }
            }

            /// <summary>
            /// 要素名前：套管(方)
            /// </summary>
            public static string EntityNameOfSleeve03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Sleeve (corner)";

                        case LanguageType.Japanese:
                            return "スリーブ(角)";

                        case LanguageType.Chinese:
                            return "套管(方)";
                    }

                    return "Sleeve (corner)";
                }
            }

            /// <summary>
            /// 要素名前：套管(方)(立)
            /// </summary>
            public static string EntityNameOfSleeve04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Combines the qualifiers of EntityNameOfSleeve03 and 02, corner first
                            // and vertical second. In Japanese this gives スリーブ(角)(竪).
                            return "Sleeve (corner) (vertically)";

                        case LanguageType.Japanese:
                            return "スリーブ(角)(竪)";

                        case LanguageType.Chinese:
                            return "套管(方)(立)";
                    }

                    return "Sleeve (corner) (vertically)";
                }
            }

            /// <summary>
            /// 要素名前：聚网状体
            /// </summary>
            public static string EntityNameOfOther01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Polymesh is transliterated in Japanese as ポリメッシュ and translated in
                            // Chinese as 聚网状体.
                            return "Polymesh";

                        case LanguageType.Japanese:
                            return "ポリメッシュ";

                        case LanguageType.Chinese:
                            return "聚网状体";
                    }

                    return "Polymesh";
                }
            }

            /// <summary>
            /// 要素名前：自选配件
            /// </summary>
            public static string EntityNameOfOther02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // EntityNameOfOther02 names user-defined parts: ユーザー部材 in Japanese and
                            // 自选配件 in Chinese.
                            return "User parts";

                        case LanguageType.Japanese:
                            return "ユーザー部材";

                        case LanguageType.Chinese:
                            return "自选配件";
                    }

                    return "User parts";
                }
            }
        }

        /// <summary>
        /// パネルテキスト
        /// </summary>
        public class ExportFamilyMappingPanel
        {
            /// <summary>
            /// カテゴリ名前01：不明カテゴリ
            /// </summary>
            public static string CategoryName01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The unknown-category label, shaped like ParameterName01 and 02:
                            // Japanese 不明な and Chinese 不明 before the noun.
                            return "Unclear category";

                        case LanguageType.Japanese:
                            return "不明なカテゴリ";

                        case LanguageType.Chinese:
                            return "不明类别";
                    }

                    return "Unclear category";
                }
            }

            /// <summary>
            /// 種別名前01：＜円弧＞
            /// </summary>
            public static string SweepTypeName01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Wrapped in ASCII angle brackets in all three languages. This is
                            // unlike ExportFamilyMappingImportInformationDialog.SweepTypeName02,
                            // which returns the arc name with no brackets.
                            return "<circular arc>";

                        case LanguageType.Japanese:
                            return "<円弧>";

                        case LanguageType.Chinese:
                            return "<圆弧>";
                    }

                    return "<circular arc>";
                }
            }

            /// <summary>
            /// 情報メッセージ01：カテゴリ内のアイテムが全て削除されますがよろしいですか？
            /// </summary>
            public static string InformationMessage01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A yes-or-no question about deleting every item in a category.
                            // English ends with an ASCII question mark, while Japanese and Chinese
                            // use the full-width ？.
                            return "All the items in the category are deleted, be all right?";

                        case LanguageType.Japanese:
                            return "カテゴリ内のアイテムが全て削除されますがよろしいですか？";

                        case LanguageType.Chinese:
                            return "类别里的项目要全部被删除可以吗？";
                    }

                    return "All the items in the category are deleted, be all right?";
                }
            }

            /// <summary>
            /// 情報テキスト01：アイテムの削除
            /// </summary>
            public static string InformationText01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A short noun phrase with no punctuation in any language, unlike the
                            // question in InformationMessage01.
                            return "Deletion of the item";

                        case LanguageType.Japanese:
                            return "アイテムの削除";

                        case LanguageType.Chinese:
                            return "项目删除";
                    }

                    return "Deletion of the item";
                }
            }
        }

        /// <summary>
        /// ダイアログテキスト
        /// </summary>
        public class ExportFamilyMappingEditDialog
        {
            /// <summary>
            /// タイトル：設定の編集
            /// </summary>
            public static string Title01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Title01 is for editing a setting and Title02 for adding one. The two
                            // titles differ only in the verb: 編集 or 追加 in Japanese, and 编辑 or 追加
                            // in Chinese.
                            return "Edit setting";

                        case LanguageType.Japanese:
                            return "設定の編集";

                        case LanguageType.Chinese:
                            return "设置编辑";
                    }

                    return "Edit setting";
                }
            }

            /// <summary>
            /// タイトル02：設定の追加
            /// </summary>
            public static string Title02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Add setting";

                        case LanguageType.Japanese:
                            return "設定の追加";

                        case LanguageType.Chinese:
                            return "设置追加";
                    }

                    return "Add setting";
                }
            }

            /// <summary>
            /// ボタンテキスト01：閉じる
            /// </summary>
            public static string ButtonText01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A single-word button label in every language: Close, 閉じる or 关闭.
                            return "Close";

                        case LanguageType.Japanese:
                            return "閉じる";

                        case LanguageType.Chinese:
                            return "关闭";
                    }

                    return "Close";
                }
            }

            /// <summary>
            /// エラーメッセージ01：必要なパラメータが設定されていません。
            /// </summary>
            public static string ErrorMessage01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // ErrorMessage01 reports a missing required parameter and
                            // ErrorMessage02 a family that is not chosen. Neither text has a
                            // placeholder naming the parameter or family.
                            return "A necessary parameter is not set.";

                        case LanguageType.Japanese:
                            return "必要なパラメータが設定されていません。";

                        case LanguageType.Chinese:
                            return "未设置必要的参数。";
                    }

                    return "A necessary parameter is not set.";
                }
            }

            /// <summary>
            /// エラーメッセージ02：ファミリが選択されていません。
            /// </summary>
            public static string ErrorMessage02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "A family is not chosen.";

                        case LanguageType.Japanese:
                            return "ファミリが選択されていません。";

                        case LanguageType.Chinese:
                            return "未选择族。";
                    }

                    return "A family is not chosen.";
                }
            }

            /// <summary>
            /// 情報メッセージ01：選択されたファミリ､タイプは設定が存在します。既存の設定に上書きしますか？
            /// </summary>
            public static string InformationMessage01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // InformationMessage02 repeats this question with shape (形状) added
                            // after family and type, so the two differ only in that one word.
                            // Japanese separates the items with the half-width ､, Chinese with 、.
                            return "There is setting in the chosen family, type. Do overwrite existing setting?";

                        case LanguageType.Japanese:
                            return "選択されたファミリ､タイプは設定が存在します。既存の設定に上書きしますか？";

                        case LanguageType.Chinese:
                            return "所选族、类型设置已存在。要覆盖已有的设置吗？";
                    }

                    return "There is setting in the chosen family, type. Do overwrite existing setting?";
                }
            }

            /// <summary>
            /// 情報メッセージ02：選択されたファミリ､タイプ､形状は設定が存在します。既存の設定に上書きしますか？
            /// </summary>
            public static string InformationMessage02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "There is setting in the chosen family, type, shape. Do overwrite existing setting?";

                        case LanguageType.Japanese:
                            return "選択されたファミリ､タイプ､形状は設定が存在します。既存の設定に上書きしますか？";

                        case LanguageType.Chinese:
                            return "所选族、类型、形状设置已存在。要覆盖已有的设置吗？";
                    }

                    return "There is setting in the chosen family, type, shape. Do overwrite existing setting?";
                }
            }

            /// <summary>
            /// 情報メッセージ03：これ以上[{0}]に追加できるオプション項目はありません。
            /// </summary>
            public static string InformationMessage03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "There is no option item which I can add to [{0}] further.";

                        case LanguageType.Japanese:
                            return "これ以上[{0}]に追加できるオプション項目はありません。";

                        case LanguageType.Chinese:
                            // The Chinese text keeps the same bracketed {0} and no other slot, so
                            // the one-argument call from the English case works unchanged.
                            return "在[{0}]中已无法再追加选项。";
                    }

                    return "There is no option item which I can add to [{0}] further.";
                }
            }
        }

        /// <summary>
        /// ダイアログテキスト
        /// </summary>
        public class ExportFamilyMappingImportInformationDialog
        {
            /// <summary>
            /// 種類名前01：(指定なし)
            /// </summary>
            public static string TypeName01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Parenthesised in all three languages, marking that no type is
                            // designated. Japanese and Chinese use ASCII parentheses.
                            return "(there is no designation)";

                        case LanguageType.Japanese:
                            return "(指定なし)";

                        case LanguageType.Chinese:
                            return "(无指定)";
                    }

                    return "(there is no designation)";
                }
            }

            /// <summary>
            /// 種別名前01：直線
            /// </summary>
            public static string SweepTypeName01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // SweepTypeName01 is the straight line and SweepTypeName02 is the arc.
                            // Neither has brackets, unlike
                            // ExportFamilyMappingPanel.SweepTypeName01.
                            return "Straight line";

                        case LanguageType.Japanese:
                            return "直線";

                        case LanguageType.Chinese:
                            return "直线";
                    }

                    return "Straight line";
                }
            }

            /// <summary>
            /// 種別名前02：円弧
            /// </summary>
            public static string SweepTypeName02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Arc";

                        case LanguageType.Japanese:
                            return "円弧";

                        case LanguageType.Chinese:
                            return "圆弧";
                    }

                    return "Arc";
                }
            }

            /// <summary>
            /// チェックボックステキスト01：すべて同じ内容で処理する
            /// </summary>
            public static string CheckBoxText01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A check box label with no closing punctuation in any of the three
                            // languages.
                            return "Handle all by same contents";

                        case LanguageType.Japanese:
                            return "すべて同じ内容で処理する";

                        case LanguageType.Chinese:
                            return "相同内容全部处理";
                    }

                    return "Handle all by same contents";
                }
            }
        }

        /// <summary>
        /// パネルテキスト
        /// </summary>
        public class ExportDocumentContents
        {
            /// <summary>
            /// カテゴリ名前01：構造フレーム
            /// </summary>
            public static string CategoryName01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // CategoryName01 and 02 are the structural frame and structural
                            // foundation categories. Japanese 構造フレーム and Chinese 框架结构 use
                            // different word order.
                            return "Construction frame";

                        case LanguageType.Japanese:
                            return "構造フレーム";

                        case LanguageType.Chinese:
                            return "框架结构";
                    }

                    return "Construction frame";
                }
            }

            /// <summary>
            /// カテゴリ名前02：構造基礎
            /// </summary>
            public static string CategoryName02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Structural basis";

                        case LanguageType.Japanese:
                            return "構造基礎";

                        case LanguageType.Chinese:
                            return "结构基础";
                    }

                    return "Structural basis";
                }
            }

            /// <summary>
            /// カテゴリ追加名前01：梁
            /// </summary>
            public static string CategoryAddName01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The add-on names carry their own parentheses but no leading space.
                            // Appending one directly to a category name gives, for example,
                            // 構造フレーム(梁) in Japanese or Construction frame(beam) in English.
                            return "(beam)";

                        case LanguageType.Japanese:
                            return "(梁)";

                        case LanguageType.Chinese:
                            return "(梁)";
                    }

                    return "(beam)";
                }
            }

            /// <summary>
            /// カテゴリ追加名前02：基礎
            /// </summary>
            public static string CategoryAddName02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "(footing)";

                        case LanguageType.Japanese:
                            return "(フーチング)";

                        case LanguageType.Chinese:
                            return "(基础)";
                    }

                    return "(footing)";
                }
            }
        }

        /// <summary>
        /// パネルテキスト
        /// </summary>
        public class ExportElementRoom
        {
            /// <summary>
            /// 境界のロケーション名称：部屋面積の計算
            /// </summary>
            public static string BoundaryLocationName
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The heading for the boundary location choice. It names the room area
                            // computation, while the four properties after it name the locations.
                            return "Room Area Computation";

                        case LanguageType.Japanese:
                            return "部屋面積の計算";

                        case LanguageType.Chinese:
                            return "房间面积计算";
                    }

                    return "Room Area Computation";
                }
            }

            /// <summary>
            /// 境界のロケーション仕上面：壁の仕上面
            /// </summary>
            public static string BoundaryLocationFinish
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // BoundaryLocationFinish and BoundaryLocationCenter are the wall
                            // finish face and the wall centre. English starts each with At wall,
                            // and Chinese starts each with 在.
                            return "At wall finish";

                        case LanguageType.Japanese:
                            return "壁の仕上面";

                        case LanguageType.Chinese:
                            return "在墙面面层";
                    }

                    return "At wall finish";
                }
            }

            /// <summary>
            /// 境界のロケーション中心：壁の中心
            /// </summary>
            public static string BoundaryLocationCenter
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "At wall center";

                        case LanguageType.Japanese:
                            return "壁の中心";

                        case LanguageType.Chinese:
                            return "在墙中心";
                    }

                    return "At wall center";
                }
            }

            /// <summary>
            /// 境界のロケーション芯外部面：壁の躯体面
            /// </summary>
            public static string BoundaryLocationCoreBoundary
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // BoundaryLocationCoreBoundary and BoundaryLocationCoreCenter are the
                            // core face and the core centre. Japanese uses 躯体面 and 躯体芯, and
                            // Chinese uses 核心层 with and without 中心.
                            return "At wall core layer";

                        case LanguageType.Japanese:
                            return "壁の躯体面";

                        case LanguageType.Chinese:
                            return "在墙核心层";
                    }

                    return "At wall core layer";
                }
            }

            /// <summary>
            /// 境界のロケーション芯中心：壁の躯体芯
            /// </summary>
            public static string BoundaryLocationCoreCenter
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "At wall core center";

                        case LanguageType.Japanese:
                            return "壁の躯体芯";

                        case LanguageType.Chinese:
                            return "在墙核心层中心";
                    }

                    return "At wall core center";
                }
            }
        }

        /// <summary>
        /// Holds the texts of the mapping file dialogs: the file filter, the read and save titles,
        /// the default file name and a confirmation message. Like the other groups, each text is
        /// chosen anew on every read.
        /// </summary>
        public class ExportFamilyMappingDialog
        {
            /// <summary>
            /// フィルター：躯体マッピングファイル (*.SyrarioLinkFromRevitMapping)|*.SyrarioLinkFromRevitMapping
            /// </summary>
            public static string Filter01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The extension is the Export.Filter01 extension with Mapping
                            // appended, so each of the two dialogs lists only its own kind of
                            // file. The bar and pattern are identical in every branch.
                            return "Skeleton mapping file (*.SyrarioLinkFromRevitMapping)|*.SyrarioLinkFromRevitMapping";

                        case LanguageType.Japanese:
                            return "躯体マッピングファイル (*.SyrarioLinkFromRevitMapping)|*.SyrarioLinkFromRevitMapping";

                        case LanguageType.Chinese:
                            return "建筑主体映射文件 (*.SyrarioLinkFromRevitMapping)|*.SyrarioLinkFromRevitMapping";
                    }

                    return "Skeleton mapping file (*.SyrarioLinkFromRevitMapping)|*.SyrarioLinkFromRevitMapping";
                }
            }

            /// <summary>
            /// タイトル01
            /// </summary>
            public static string Title01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Title01 is for reading and Title02 for saving the mapping file. All
                            // three languages keep the same mapping-file noun in both titles.
                            return "Reading of the skeleton mapping file";

                        case LanguageType.Japanese:
                            return "躯体マッピングファイルの読み込み";

                        case LanguageType.Chinese:
                            return "建筑主体映射文件读取";
                    }

                    return "Reading of the skeleton mapping file";
                }
            }

            /// <summary>
            /// タイトル02
            /// </summary>
            public static string Title02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Preservation of the skeleton mapping file";

                        case LanguageType.Japanese:
                            return "躯体マッピングファイルの保存";

                        case LanguageType.Chinese:
                            return "建筑主体映射文件保存";
                    }

                    return "Preservation of the skeleton mapping file";
                }
            }

            /// <summary>
            /// ファイル名01
            /// </summary>
            public static string FileName01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A base file name with no extension in any language. The English text
                            // contains a space, while the Japanese and Chinese texts do not.
                            return "Skeleton mapping";

                        case LanguageType.Japanese:
                            return "躯体マッピング";

                        case LanguageType.Chinese:
                            return "建筑主体映射";
                    }

                    return "Skeleton mapping";
                }
            }

            /// <summary>
            /// メッセージ01
            /// </summary>
            public static string Message01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Continue?";

                        case LanguageType.Japanese:
                            // The Japanese text has an extra first sentence saying that the
                            // mapping information is reset to its shipped values before it asks
                            // whether to continue. The English and Chinese texts contain only the
                            // question.
                            return "マッピング情報を出荷値に戻します。続行しますか？";

                        case LanguageType.Chinese:
                            return "要继续吗？";
                    }

                    return "Continue?";
                }
            }
        }

        /// <summary>
        /// Holds two warning texts about element shapes. One is for openings or grooves that cannot
        /// be represented and so are not replaced. The other is for a twist found while analysing
        /// an outline opening. Neither text has a placeholder.
        /// </summary>
        public class RevitElements
        {
            /// <summary>
            /// 警告メッセージ01：表現不可能な開口や溝があったので置き換えできません
            /// </summary>
            public static string WarningMessage01
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // The English and Japanese texts have no closing full stop. The
                            // Chinese text also has none here, while WarningMessage02's Chinese
                            // text ends with 。.
                            return "Because there were opening and the groove which I cannot express, rearrange it, and it is not possible";

                        case LanguageType.Japanese:
                            return "表現不可能な開口や溝があったので置き換えできません";

                        case LanguageType.Chinese:
                            return "存在无法显示的开口或沟槽无法替换";
                    }

                    return "Because there were opening and the groove which I cannot express, rearrange it, and it is not possible";
                }
            }

            /// <summary>
            /// 警告メッセージ02：外形開口の解析中にねじれが発生しました
            /// </summary>
            public static string WarningMessage02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // A fixed sentence with no element slot, so the element concerned has
                            // to be reported beside it.
                            return "Torsion occurred during analysis of the configuration opening";

                        case LanguageType.Japanese:
                            return "外形開口の解析中にねじれが発生しました";

                        case LanguageType.Chinese:
                            return "外形开口解析中产生扭曲。";
                    }

                    return "Torsion occurred during analysis of the configuration opening";
                }
            }
        }

        /// <summary>
        /// プログレスダイアログクラス
        /// </summary>
        public class ProgressDialog
        {
            /// <summary>
            /// メッセージ01：导出数据查找中…
            /// </summary>
            public static string Message01
            {
                // The five progress messages mark that work is still running with an ellipsis.
                // English puts three periods at the start, Japanese puts three periods at the end,
                // and Chinese ends with the single … character.
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "during the search of the computer output ...";

                        case LanguageType.Japanese:
                            return "出力データの検索中...";

                        case LanguageType.Chinese:
                            // The Chinese ellipsis is one … character, not three periods, so a
                            // check for a trailing ... matches only the Japanese text.
                            return "导出数据查找中…";
                    }

                    return "during the search of the computer output ...";
                }
            }

            /// <summary>
            /// メッセージ02：莱辅络链接数据转换中…
            /// </summary>
            public static string Message02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "Be ... during the conversion in Syrario Link Data";

                        case LanguageType.Japanese:
                            return "レブロリンクデータに変換中...";

                        case LanguageType.Chinese:
                            return "莱辅络链接数据转换中…";
                    }

                    return "Be ... during the conversion in Syrario Link Data";
                }
            }

            /// <summary>
            /// メッセージ03：族解析中…
            /// </summary>
            public static string Message03
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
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
            /// メッセージ04：正在解析图例
            /// </summary>
            public static string Message04
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "... during symbol analysis";

                        case LanguageType.Japanese:
                            return "記号の解析中...";

                        case LanguageType.Chinese:
                            // This Chinese text carries no ellipsis, unlike the other four Chinese
                            // progress messages.
                            return "正在解析图例";
                    }

                    return "... during symbol analysis";
                }
            }

            /// <summary>
            /// メッセージ05：正在写入文件…
            /// </summary>
            public static string Message05
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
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

            /// <summary>
            /// テキスト：{0}点 / {1} 点
            /// </summary>
            public static string Text01
            {
                // Two slots in the same order in every language, {0} first and {1} second. For
                // example, formatting with 12 and 40 gives 12 Point / 40 Point in English and 12 点
                // / 40 点 in Japanese and Chinese.
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            return "{0} Point / {1} Point";

                        case LanguageType.Japanese:
                            // The Japanese and Chinese texts are identical and keep a space on
                            // each side of 点.
                            return "{0} 点 / {1} 点";

                        case LanguageType.Chinese:
                            return "{0} 点 / {1} 点";
                    }

                    return "{0} Point / {1} Point";
                }
            }

            /// <summary>
            /// テキスト：{0}% / {1} %
            /// </summary>
            public static string Text02
            {
                get
                {
                    switch (SelveFen.LanguageText.CurrentLanguageType)
                    {
                        case LanguageType.English:
                            // Returns the same literal in all three cases and in the fallback, so
                            // CurrentLanguageType never changes the result. For example,
                            // formatting with 25 and 100 gives 25 % / 100 % in any language.
                            return "{0} % / {1} %";

                        case LanguageType.Japanese:
                            return "{0} % / {1} %";

                        case LanguageType.Chinese:
                            return "{0} % / {1} %";
                    }

                    // The same format string as every case above. Each slot is followed by a space
                    // and a percent sign.
                    return "{0} % / {1} %";
                }
            }
        }

        #endregion
    }
}
