using System.Diagnostics;

namespace SelveFen
{
    /// <summary>
    /// デバッグ出力
    /// Writes a line to the trace listeners (the debugger's output window, or any listener the host
    /// adds). Unlike System.Diagnostics.Debug it is not compiled out of release builds.
    /// </summary>
    public static class Debug2
    {
        /// <summary>
        /// 一行出力する
        /// </summary>
        /// <param name="message">メッセージ</param>
        public static void WriteLine(string message)
        {
            Trace.WriteLine(message, "SelveFen");
        }
    }
}
