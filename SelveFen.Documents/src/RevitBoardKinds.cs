namespace SelveFen.Documents
{
    /// <summary>
    /// 板種別の種類: 記録ファイルに1バイトで保存する
    /// Kind of board type, stored as one byte
    /// </summary>
    public enum RevitBoardKinds : byte
    {
        Wall = 1,
        Floor = 2,
        Ceiling = 3,
        Roof = 4,
    }
}
