using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using Autodesk.Revit.UI;

namespace SelveFen
{
    /// <summary>
    /// 処理時間の計測
    /// Named timers for one command run. Start/Stop pairs with the same name add up, so a name
    /// shows the total time of all its passes; ShowDialog lists the names in the order they were
    /// first started.
    /// </summary>
    public static class StopWatch
    {
        private static readonly object lockObject = new object();
        private static List<string> names = new List<string>();
        private static Dictionary<string, Stopwatch> watches = new Dictionary<string, Stopwatch>();

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Initialize()
        {
            lock (lockObject)
            {
                names.Clear();
                watches.Clear();
            }
        }

        /// <summary>
        /// 計測開始
        /// </summary>
        /// <param name="name">計測名</param>
        public static void Start(string name)
        {
            lock (lockObject)
            {
                Stopwatch watch;
                if (!watches.TryGetValue(name, out watch))
                {
                    watch = new Stopwatch();
                    watches[name] = watch;
                    names.Add(name);
                }
                watch.Start();
            }
        }

        /// <summary>
        /// 計測終了
        /// </summary>
        /// <param name="name">計測名</param>
        public static void Stop(string name)
        {
            lock (lockObject)
            {
                Stopwatch watch;
                if (watches.TryGetValue(name, out watch))
                {
                    watch.Stop();
                }
            }
        }

        /// <summary>
        /// 計測結果を表示する
        /// </summary>
        /// <param name="title">タイトル</param>
        public static void ShowDialog(string title)
        {
            StringBuilder text = new StringBuilder();
            lock (lockObject)
            {
                foreach (string name in names)
                {
                    text.AppendLine(name + " : " + watches[name].Elapsed.TotalSeconds.ToString("0.000") + " s");
                }
            }
            TaskDialog td = new TaskDialog("StopWatch");
            td.Title = title;
            td.MainInstruction = title;
            td.MainContent = text.ToString();
            td.CommonButtons = TaskDialogCommonButtons.Ok;
            td.Show();
        }
    }
}
