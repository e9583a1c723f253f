/*
 * Self-view states 0 to 2; Auto is the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPISelfViewState : int
    {
        Auto,
        AlwaysOff,
        AlwaysOn,
    }
}
