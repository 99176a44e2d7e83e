namespace SelveFen.Documents
{
    /// <summary>
    /// MEPシステム(種別)の種類: 記録ファイルに1バイトで保存する
    /// Kind of MEP system (type), stored as one byte
    /// </summary>
    public enum RevitMEPSystemKinds : byte
    {
        Piping = 1,
        Mechanical = 2,
        Electrical = 3,
    }
}
