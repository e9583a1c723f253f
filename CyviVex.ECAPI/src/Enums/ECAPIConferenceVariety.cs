/*
 * Three conference varieties numbered 0 to 2; the default value is VideoCyvivex.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIConferenceVariety : int
    {
        VideoCyvivex,
        VideoNonCyvivex,
        NonVideo,
    }
}
