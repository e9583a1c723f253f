/*
 * Upgrade availability values: None is 0, Available 1 and Error 2.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIUpgrade : int
    {
        None,
        Available,
        Error,
    }
}
