/*
 * Contact number types; Unknown is 0, so an uninitialised value reads Unknown.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIContactNumberType : int
    {
        Unknown = 0,
        Internal,
        Cloud,
        Mobile,
        Work,
        Home,
    }
}
