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
        // The import's names for the results above, each one after the other: NotFile = Cancel,
        // NoContents = InvalidHeader (another kind of file), WrongVersion = InvalidVersion (newer),
        // PriorVersion = BetaVersion.
        NotFile = Cancel,
        NoContents,
        WrongVersion,
        PriorVersion,
    }
}
