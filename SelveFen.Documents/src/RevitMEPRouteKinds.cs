namespace SelveFen.Documents
{
    /// <summary>
    /// 系統経路種別の種類: 記録ファイルに1バイトで保存する
    /// Kind of MEP route type, stored as one byte
    /// </summary>
    public enum RevitMEPRouteKinds : byte
    {
        Pipe = 1,
        Duct = 2,
        Electric = 3,
    }
}
