namespace SelveFen.Documents
{
    /// <summary>
    /// コネクタのシステム分類: 記録ファイルに1バイトで保存する
    /// System classification of a connector, stored as one byte. The names are those of Revit's
    /// duct, pipe and electrical system types, which the export converts by name; the numbers
    /// follow Revit's MEPSystemClassification.
    /// </summary>
    public enum RevitMEPSystemClassification : byte
    {
        UndefinedSystemType = 0,
        SupplyAir = 1,
        ReturnAir = 2,
        ExhaustAir = 3,
        OtherAir = 4,
        Data = 5,
        PowerCircuit = 6,
        SupplyHydronic = 7,
        ReturnHydronic = 8,
        Telephone = 9,
        Security = 10,
        FireAlarm = 11,
        NurseCall = 12,
        Controls = 13,
        Communication = 14,
        Sanitary = 16,
        Vent = 17,
        Storm = 18,
        DomesticHotWater = 19,
        DomesticColdWater = 20,
        Recirculation = 21,
        OtherPipe = 22,
        FireProtectWet = 23,
        FireProtectDry = 24,
        FireProtectPreaction = 25,
        FireProtectOther = 26,
        Fitting = 28,
        Global = 29,
        PowerBalanced = 30,
        PowerUnBalanced = 31,
        /// <summary>Cable tray and conduit connectors.</summary>
        Other = 32,
    }
}
