namespace SelveFen.UI.Import
{
    /// <summary>
    /// Chooses which Revit element class an imported part instance becomes.
    /// </summary>
    public enum ImportSettingsPartsInstanceElementClass
    {
        Default,
        DirectShape,
        FamilyInstance,
    }
}
