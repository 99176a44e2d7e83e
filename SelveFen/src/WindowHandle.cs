using System;
using System.Windows.Forms;

namespace SelveFen
{
    /// <summary>
    /// ウィンドウハンドルをIWin32Windowとして扱うクラス
    /// Wraps a native window handle (Revit's main window) so that it can be passed as the owner of
    /// a dialog to Form.ShowDialog(IWin32Window).
    /// </summary>
    public class WindowHandle : IWin32Window
    {
        /// <summary>
        /// ウィンドウハンドル
        /// </summary>
        private IntPtr handle;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="handle">ウィンドウハンドル</param>
        public WindowHandle(IntPtr handle)
        {
            this.handle = handle;
        }

        /// <summary>
        /// ウィンドウハンドルの取得
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return this.handle;
            }
        }
    }
}
