namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// None is 0 and is the least restrictive value; Max is 6 and counts the states.
    /// </summary>
    public enum PhoneStatus : int
    {
        None, /* Least restrictive presence value */
        Normal, /* Awake and present */
        Unavailable, /* Unavailable */
        ImActive, /* Actively sending chat messages */
        ImTyping, /* Actively typing chat messages */
        Crossgrader, /* Other phone taking over this one */
        Max,
    }
}
