namespace SelveFen.Documents
{
    /// <summary>
    /// 記録ファイルの種類 (ヘッダで判別する)
    /// Kind of recording file (told apart by its header)
    /// </summary>
    public enum RevitFileType
    {
        /// <summary>Either header is accepted when loading.</summary>
        Unknown = 0,
        FromRevit = 1,
        ToRevit = 2,
        /// <summary>A file read by the import command is a ToRevit file.</summary>
        Import = ToRevit,
    }
}
