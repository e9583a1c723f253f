/*
 * Host licence types: Unlicensed is 0 and the default, Licensed is 1.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIHostLicenceType : int
    {
        Unlicensed,
        Licensed,
    }
}
