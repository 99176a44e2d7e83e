namespace SelveFen.Documents
{
    /// <summary>
    /// 進捗表示ハンドラ: 進捗位置を受け取り、中断を求めるときtrueを返す
    /// Progress handler: takes the progress position and returns true to ask for cancellation
    /// </summary>
    public delegate bool RevitContentsUpdateProgressHandler(int value);
}
