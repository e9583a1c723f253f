/*
 * Policing states 0 to 5, with Null as the default and Max last.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum PolicingState : int
    {
        Null,
        Unlimited,
        TimeLimitedFree,
        TimeLimitedFreeEndingSoon,
        TimeLimitedFreeEndingImminently,
        Max,
    }
}
