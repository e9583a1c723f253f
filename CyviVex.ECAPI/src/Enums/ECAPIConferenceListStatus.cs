/*
 * Conference list status codes, Inactive being 0 and the default, Active 4.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIConferenceListStatus : int
    {
        Inactive,
        Error,
        Connecting,
        Ratelimit,
        Active,
    }
}
