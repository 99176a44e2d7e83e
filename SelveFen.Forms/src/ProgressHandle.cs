/*
 * Groups the progress dialog, its thread, two reset events for blocking and waiting on the main
 * thread, and the title, initial message and child-progress flag.
 */
using System.Threading;

namespace SelveFen.Forms
{
    /// <summary>
    /// 進捗を表示するダイアログを操作するハンドル
    /// </summary>
    public class ProgressHandle
    {
        public Thread ProgressThread;
        public ProgressDialog ProgressDialog;
        public ManualResetEvent MainThreadBlockEvent;
        public ManualResetEvent MainThreadWaitEvent;
        public string Title;
        public string InitializingMessage;
        public bool EnabledChildProgress;
    }
}
