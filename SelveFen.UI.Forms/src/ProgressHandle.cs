using System;
using System.Threading;

namespace SelveFen.UI.Forms
{
    /// <summary>処理中ダイアログ表示に使用するオブジェクト。</summary>
    public class ProgressHandle
    {
        /// <summary>処理中ダイアログが動作するスレッド。</summary>
        public Thread            ProgressThread;
        /// <summary>処理中表示ダイアログボックス。</summary>
        public ProgressDialog    ProgressDialog;
        /// <summary>主スレッドからの停止要求待ちイベント。</summary>
        public ManualResetEvent  MainThreadBlockEvent;
        /// <summary>処理中表示ダイアログボックスの終了待ちイベント。</summary>
        public ManualResetEvent  MainThreadWaitEvent;
        /// <summary>処理中表示ダイアログボックスのタイトル。</summary>
        public String            Title;
        /// <summary>処理中表示動作初期化時の説明文。</summary>
        public String            InitializingMessage;
        /// <summary>子スレッドにおける子キャンセル処理が有効かどうか。</summary>
        public Boolean           EnabledChildProgress;
    }
}
