/*
 * PC share states 0 to 2, where None is the default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIPCShareStatus : int
    {
        None,
        Local,
        Remote,
    }
}
