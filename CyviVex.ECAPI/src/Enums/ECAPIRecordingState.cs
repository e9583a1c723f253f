namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// Enabled means recording is in progress now, not merely permitted; Disabled means it may
    /// start at any time.
    /// </summary>
    public enum ECAPIRecordingState : int
    {
        Unavailable, /* No recording is possible ever */
        Disabled, /* Recording can be started at any time */
        Enabled, /* Currently recording */
    }
}
