/*
 * Modes for a scheduled conference; Normal is 0, so it is the default value.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ScheduledConfMode
    {
        Normal,
        Spotlight
    }
}
