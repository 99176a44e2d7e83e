namespace SelveFen.Documents
{
    /// <summary>
    /// 記録ファイル読込みの結果
    /// Result of loading a recording file
    /// </summary>
    public enum RevitFileLoadErrorNo
    {
        Success = 0,
        Cancel,
        InvalidHeader,
        InvalidVersion,
        BetaVersion,
        FailedExtract,
        VersionMismatchFamily,
        NotFile = Cancel,
        NoContents,
        WrongVersion,
        PriorVersion,
    }
}
