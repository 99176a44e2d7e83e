using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SelveFen
{
    /// <summary>
    /// エラー・警告・例外の収集とログ出力
    /// Collects the errors, warnings and exceptions of one command run (from Initialize to End).
    /// Each entry is a message and, when it concerns an element, a text naming that element; a
    /// message given again only adds its element, so the log lists every element once under the
    /// message. Entries without an element are the system's, entries with one are the element's.
    /// </summary>
    public static class Debugger
    {
        #region 内部クラス

        /// <summary>
        /// 同じ種類（エラー・警告・例外）のメッセージの一覧
        /// </summary>
        private class MessageList
        {
            /// <summary>
            /// メッセージ（追加順）
            /// </summary>
            public List<string> Messages = new List<string>();

            /// <summary>
            /// メッセージごとの要素
            /// </summary>
            public Dictionary<string, List<string>> Elements = new Dictionary<string, List<string>>();

            /// <summary>
            /// メッセージごとの詳細（例外のスタックトレース）
            /// </summary>
            public Dictionary<string, List<string>> Details = new Dictionary<string, List<string>>();

            /// <summary>
            /// 要素のないメッセージがあるか
            /// </summary>
            public bool ContainsSystem = false;

            /// <summary>
            /// 要素のあるメッセージがあるか
            /// </summary>
            public bool ContainsElement = false;

            /// <summary>
            /// メッセージを追加する
            /// </summary>
            public void Add(string message, string element, string detail)
            {
                if (message == null)
                {
                    message = string.Empty;
                }
                if (!this.Elements.ContainsKey(message))
                {
                    this.Messages.Add(message);
                    this.Elements[message] = new List<string>();
                    this.Details[message] = new List<string>();
                }
                if (string.IsNullOrEmpty(element))
                {
                    this.ContainsSystem = true;
                }
                else
                {
                    this.ContainsElement = true;
                    if (!this.Elements[message].Contains(element))
                    {
                        this.Elements[message].Add(element);
                    }
                }
                if (!string.IsNullOrEmpty(detail) && !this.Details[message].Contains(detail))
                {
                    this.Details[message].Add(detail);
                }
            }

            /// <summary>
            /// クリアする
            /// </summary>
            public void Clear()
            {
                this.Messages.Clear();
                this.Elements.Clear();
                this.Details.Clear();
                this.ContainsSystem = false;
                this.ContainsElement = false;
            }
        }

        #endregion

        #region メンバ変数

        private static readonly object lockObject = new object();
        private static MessageList errors = new MessageList();
        private static MessageList warnings = new MessageList();
        private static MessageList exceptions = new MessageList();
        private static string processName = null;
        private static DateTime startTime = DateTime.MinValue;

        #endregion

        #region 開始・終了

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Initialize()
        {
            string userMessage;
            string detailMessage;
            Initialize(null, out userMessage, out detailMessage);
        }

        /// <summary>
        /// 初期化
        /// Starts a run: clears what an earlier run collected and records the process name and
        /// start time for the log. On failure the messages tell the user why.
        /// </summary>
        /// <param name="name">処理名（ログの見出し）</param>
        /// <param name="userMessage">ユーザー向けのエラーメッセージ</param>
        /// <param name="detailMessage">エラーの詳細</param>
        /// <returns>成功したらtrue</returns>
        public static bool Initialize(string name, out string userMessage, out string detailMessage)
        {
            userMessage = string.Empty;
            detailMessage = string.Empty;
            try
            {
                lock (lockObject)
                {
                    errors.Clear();
                    warnings.Clear();
                    exceptions.Clear();
                    processName = name;
                    startTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                userMessage = ex.Message;
                detailMessage = ex.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 終了
        /// Ends the run and drops what it collected.
        /// </summary>
        public static void End()
        {
            lock (lockObject)
            {
                errors.Clear();
                warnings.Clear();
                exceptions.Clear();
                processName = null;
                startTime = DateTime.MinValue;
            }
        }

        #endregion

        #region 追加

        /// <summary>
        /// 例外を追加する
        /// </summary>
        /// <param name="exception">例外</param>
        public static void AddException(Exception exception)
        {
            AddException(exception, null);
        }

        /// <summary>
        /// 例外を追加する
        /// </summary>
        /// <param name="exception">例外</param>
        /// <param name="target">対象（Revitの要素、SelveFenの要素、またはファイル名などの名前）</param>
        public static void AddException(Exception exception, object target)
        {
            if (exception == null)
            {
                return;
            }
            lock (lockObject)
            {
                exceptions.Add(exception.Message, GetTargetText(target), exception.ToString());
            }
        }

        /// <summary>
        /// エラーを追加する
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="target">対象（Revitの要素、SelveFenの要素、またはファイル名などの名前）</param>
        public static void AddError(string message, object target)
        {
            lock (lockObject)
            {
                errors.Add(message, GetTargetText(target), null);
            }
        }

        /// <summary>
        /// 例外をエラーとして追加する
        /// </summary>
        /// <param name="exception">例外</param>
        /// <param name="message">メッセージ</param>
        /// <param name="target">対象</param>
        public static void AddError(Exception exception, string message, object target)
        {
            lock (lockObject)
            {
                errors.Add(message, GetTargetText(target), exception != null ? exception.ToString() : null);
            }
        }

        /// <summary>
        /// 警告を追加する
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="target">対象</param>
        public static void AddWarning(string message, object target)
        {
            lock (lockObject)
            {
                warnings.Add(message, GetTargetText(target), null);
            }
        }

        /// <summary>
        /// 対象を表す文字列
        /// An element is named by its id, category and name, a SelveFen element by its id, family
        /// and type, anything else by its text.
        /// </summary>
        private static string GetTargetText(object target)
        {
            if (target == null)
            {
                return null;
            }
            Element element = target as Element;
            if (element != null)
            {
                StringBuilder text = new StringBuilder();
                text.Append("[" + ElementIdUtils.ToIntValue(element.Id).ToString() + "]");
                if (element.Category != null)
                {
                    text.Append(" " + element.Category.Name);
                }
                if (!string.IsNullOrEmpty(element.Name))
                {
                    text.Append(" : " + element.Name);
                }
                return text.ToString();
            }
            SelveFen.Documents.RevitElement revitElement = target as SelveFen.Documents.RevitElement;
            if (revitElement != null)
            {
                StringBuilder text = new StringBuilder();
                text.Append("[" + revitElement.ID.ToString() + "]");
                if (!string.IsNullOrEmpty(revitElement.FamilyName))
                {
                    text.Append(" " + revitElement.FamilyName);
                }
                if (!string.IsNullOrEmpty(revitElement.TypeName))
                {
                    text.Append(" : " + revitElement.TypeName);
                }
                return text.ToString();
            }
            return target.ToString();
        }

        #endregion

        #region 取得

        /// <summary>
        /// エラーメッセージの一覧
        /// </summary>
        public static List<string> GetErrorMessages()
        {
            lock (lockObject)
            {
                return new List<string>(errors.Messages);
            }
        }

        /// <summary>
        /// 警告メッセージの一覧
        /// </summary>
        public static List<string> GetWarningMessages()
        {
            lock (lockObject)
            {
                return new List<string>(warnings.Messages);
            }
        }

        /// <summary>
        /// エラーメッセージの対象要素
        /// </summary>
        /// <param name="message">メッセージ</param>
        public static IEnumerable<string> GetErrorElements(string message)
        {
            lock (lockObject)
            {
                List<string> elements;
                if (message != null && errors.Elements.TryGetValue(message, out elements))
                {
                    return new List<string>(elements);
                }
                return new List<string>();
            }
        }

        /// <summary>
        /// 警告メッセージの対象要素
        /// </summary>
        /// <param name="message">メッセージ</param>
        public static IEnumerable<string> GetWarningElements(string message)
        {
            lock (lockObject)
            {
                List<string> elements;
                if (message != null && warnings.Elements.TryGetValue(message, out elements))
                {
                    return new List<string>(elements);
                }
                return new List<string>();
            }
        }

        /// <summary>
        /// 要素のないエラーがあるか
        /// </summary>
        public static bool ContainsErrorMessageOfSystem()
        {
            lock (lockObject)
            {
                return errors.ContainsSystem;
            }
        }

        /// <summary>
        /// 要素のエラーがあるか
        /// </summary>
        public static bool ContainsErrorMessageOfElement()
        {
            lock (lockObject)
            {
                return errors.ContainsElement;
            }
        }

        /// <summary>
        /// 要素のない例外があるか
        /// </summary>
        public static bool ContainsExceptionMessageOfSystem()
        {
            lock (lockObject)
            {
                return exceptions.ContainsSystem;
            }
        }

        /// <summary>
        /// 要素の例外があるか
        /// </summary>
        public static bool ContainsExceptionMessageOfElement()
        {
            lock (lockObject)
            {
                return exceptions.ContainsElement;
            }
        }

        /// <summary>
        /// エラーをクリアする
        /// </summary>
        public static void ClearErrors()
        {
            lock (lockObject)
            {
                errors.Clear();
            }
        }

        /// <summary>
        /// 例外をクリアする
        /// </summary>
        public static void ClearExceptions()
        {
            lock (lockObject)
            {
                exceptions.Clear();
            }
        }

        #endregion

        #region 出力

        /// <summary>
        /// ログファイルを出力する
        /// </summary>
        /// <param name="fileName">処理したファイル（ログはその隣に作る）</param>
        /// <param name="name">処理名</param>
        /// <param name="isWarningLog">警告も出力するか</param>
        /// <param name="logFilePath">出力したログファイル</param>
        /// <returns>出力したらtrue</returns>
        public static bool WriteLogFile(string fileName, string name, bool isWarningLog, out string logFilePath)
        {
            return WriteLogFile(fileName, name, isWarningLog, out logFilePath, null, null);
        }

        /// <summary>
        /// ログファイルを出力する
        /// Writes "&lt;file&gt;.errlog" next to the processed file when errors or exceptions were
        /// collected, or warnings when isWarningLog is set; otherwise writes nothing and returns
        /// false. The log starts with the process name and time, then errorText (when errors or
        /// exceptions exist) or warningText, then each message with its elements.
        /// </summary>
        /// <param name="fileName">処理したファイル（ログはその隣に作る）</param>
        /// <param name="name">処理名</param>
        /// <param name="isWarningLog">警告も出力するか</param>
        /// <param name="logFilePath">出力したログファイル</param>
        /// <param name="errorText">エラーがあるときの見出し</param>
        /// <param name="warningText">警告だけのときの見出し</param>
        /// <returns>出力したらtrue</returns>
        public static bool WriteLogFile(string fileName, string name, bool isWarningLog, out string logFilePath, string errorText, string warningText)
        {
            logFilePath = string.Empty;
            lock (lockObject)
            {
                bool hasErrors = 0 < errors.Messages.Count || 0 < exceptions.Messages.Count;
                bool hasWarnings = isWarningLog && 0 < warnings.Messages.Count;
                if (!hasErrors && !hasWarnings)
                {
                    return false;
                }

                string directory = string.IsNullOrEmpty(fileName) ? null : Path.GetDirectoryName(Path.GetFullPath(fileName));
                if (string.IsNullOrEmpty(directory))
                {
                    directory = Path.GetTempPath();
                }
                string baseName = string.IsNullOrEmpty(fileName) ? (string.IsNullOrEmpty(name) ? "SelveFen" : name) : Path.GetFileName(fileName);
                string path = Path.Combine(directory, baseName + ".errlog");

                StringBuilder log = new StringBuilder();
                log.AppendLine((string.IsNullOrEmpty(name) ? processName : name) + " " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                if (!string.IsNullOrEmpty(fileName))
                {
                    log.AppendLine(fileName);
                }
                string headText = hasErrors ? errorText : warningText;
                if (!string.IsNullOrEmpty(headText))
                {
                    log.AppendLine(headText);
                }
                AppendMessages(log, "Exception", exceptions);
                AppendMessages(log, "Error", errors);
                if (isWarningLog)
                {
                    AppendMessages(log, "Warning", warnings);
                }

                try
                {
                    File.WriteAllText(path, log.ToString(), Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    Debug2.WriteLine(ex.Message);
                    return false;
                }
                logFilePath = path;
                return true;
            }
        }

        /// <summary>
        /// メッセージの一覧をログに追加する
        /// </summary>
        private static void AppendMessages(StringBuilder log, string kind, MessageList list)
        {
            foreach (string message in list.Messages)
            {
                log.AppendLine("----------------------------------------------------------------------");
                log.AppendLine("[" + kind + "] " + message);
                foreach (string element in list.Elements[message])
                {
                    log.AppendLine("    " + element);
                }
                foreach (string detail in list.Details[message])
                {
                    log.AppendLine(detail);
                }
            }
        }

        /// <summary>
        /// 例外のダイアログを表示する
        /// </summary>
        /// <param name="exception">例外</param>
        public static void ShowExceptionDialog(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            TaskDialog td = new TaskDialog("Exception Report");
            td.Title = string.IsNullOrEmpty(processName) ? "SelveFen" : processName;
            td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            td.MainInstruction = exception.Message;
            td.ExpandedContent = exception.ToString();
            td.CommonButtons = TaskDialogCommonButtons.Ok;
            td.DefaultButton = TaskDialogResult.Ok;
            td.Show();
        }

        #endregion
    }
}
