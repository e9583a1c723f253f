/*
 * Message states 0 to 3, with Pending being the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIMessageState : int
    {
        Pending,
        Sent,
        Failed,
        Read,
    }
}
