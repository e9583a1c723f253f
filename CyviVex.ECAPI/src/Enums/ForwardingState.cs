/*
 * Forwarding states 0 to 3, with Off as the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ForwardingState : int
    {
        Off,
        Voicemail,
        Mobile,
        Number,
    }
}
