/*
 * Video button states 0 to 2, where Hide is the default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIVideoButtonState : int
    {
        Hide,
        Disabled,
        Enabled,
    }
}
