/*
 * Replaces characters that are not allowed in file names, or in a wider set of names, with their
 * full-width lookalikes, so the text stays readable. Both methods return null or empty input
 * unchanged, and each Replace swaps one character for one character, so the length never changes.
 */
using System;

namespace SelveFen
{
    /// <summary>
    /// 文字列操作クラス.
    /// </summary>
    public class StringUtils
    {
        /// <summary>
        /// ファイル名に使えない文字を全角文字に置き換え.
        /// </summary>
        /// <param name="str">指定した文字列.</param>
        public static string NormalizationFileName(string str)
        {
            // For example, a:b/c? becomes a：b／c？.
            if (string.IsNullOrEmpty(str)) return str;
            string strErrChar = str.Replace('\\', '￥');
            strErrChar = strErrChar.Replace('\"', '”');
            strErrChar = strErrChar.Replace('/', '／');
            strErrChar = strErrChar.Replace(':', '：');
            strErrChar = strErrChar.Replace('*', '＊');
            strErrChar = strErrChar.Replace('?', '？');
            strErrChar = strErrChar.Replace('<', '＜');
            strErrChar = strErrChar.Replace('>', '＞');
            strErrChar = strErrChar.Replace('|', '｜');
            return strErrChar;
        }

        /// <summary>
        /// 不正な文字を全角文字に置き換え.
        /// </summary>
        /// <param name="str">指定した文字列.</param>
        public static string NormalizationRevitName(string str)
        {
            // This set adds braces, brackets, the semicolon, the apostrophe and the tilde to the
            // file-name set, so [A]; B~ becomes ［A］； B～.
            if (string.IsNullOrEmpty(str)) return str;
            string strErrChar = str.Replace('\\', '￥');
            strErrChar = strErrChar.Replace('\"', '”');
            strErrChar = strErrChar.Replace(':', '：');
            strErrChar = strErrChar.Replace('{', '｛');
            strErrChar = strErrChar.Replace('}', '｝');
            strErrChar = strErrChar.Replace('[', '［');
            strErrChar = strErrChar.Replace(']', '］');
            strErrChar = strErrChar.Replace('|', '｜');
            strErrChar = strErrChar.Replace(';', '；');
            strErrChar = strErrChar.Replace('<', '＜');
            strErrChar = strErrChar.Replace('>', '＞');
            strErrChar = strErrChar.Replace('?', '？');
            strErrChar = strErrChar.Replace('\'', '’');
            strErrChar = strErrChar.Replace('~', '～');
            strErrChar = strErrChar.Replace('/', '／');
            strErrChar = strErrChar.Replace('*', '＊');
            return strErrChar;
        }
    }
}
