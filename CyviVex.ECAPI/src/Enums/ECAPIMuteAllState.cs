/*
 * Mute-all states: NoneMuted is 0, AllMuted 1 and SomeMuted 2.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIMuteAllState : int
    {
        NoneMuted,
        AllMuted,
        SomeMuted,
    }
}
