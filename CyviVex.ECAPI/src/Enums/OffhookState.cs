/*
 * Offhook states 0 to 4, with Null being the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum OffhookState : int
    {
        Null,
        Onhook,
        Handset,
        Headset,
        Speaker,
    }
}
