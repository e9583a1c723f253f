/*
 * States for a scheduled conference; Null is 0, the default, and Max is 6.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ScheduledConfState
    {
        Null,
        Normal,
        Soon,
        Now,
        NowQuiet,
        Ended,
        Max
    }
}
