namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// SameAsSystem is 0 and so the default when no preference is stored.
    /// </summary>
    public enum ECAPIMacDarkModeAppearance : int
    {
        SameAsSystem, /* The value of Dark Mode depends on a corresponding option in System Prefs app */
        AlwaysLight,
        AlwaysDark,
    }
}
