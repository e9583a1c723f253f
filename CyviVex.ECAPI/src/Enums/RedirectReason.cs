/*
 * Reasons for a redirect; None is 0, the default, and Max is 4.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum RedirectReason
    {
        None,
        Transfer,
        Forward,
        HuntGroup,
        Max
    }
}
