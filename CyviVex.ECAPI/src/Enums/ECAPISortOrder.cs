/*
 * Sort orders: FirstLast is 0 and the default, LastFirst is 1.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPISortOrder : int
    {
        FirstLast,
        LastFirst,
    }
}
