/*
 * Pip states 0 to 3, with None as the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIPipState : int
    {
        None,
        MoveOnly,
        Disabled,
        Enabled,
    }
}
