/*
 * IM presence values 0 to 4, with Unknown explicitly fixed at 0.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIImPresence : int
    {
        Unknown = 0,
        Away,
        Online,
        Incall,
        Dnd,
    }
}
