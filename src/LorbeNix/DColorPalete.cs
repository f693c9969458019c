namespace LorbeNix
{
    /// <summary>
    /// The five-colour palettes that DColor.Palete serves.
    /// </summary>
    public enum DColorPalete
    {
        MonoWarm_1,
        MonoAcid_1,
        TriAcid_1,
        MonoCold_1
    }
}
