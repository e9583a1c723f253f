/*
 * Video input states from Absent (0) to Connected (3); Absent is the default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum VideoInputState
    {
        Absent,
        Invalid,
        Asleep,
        Connected
    }
}
