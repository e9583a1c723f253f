/*
 * Proxy authentication types 0 to 2, defaulting to None.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIProxyAuthType : int
    {
        None,
        Basic,
        Ntlm,
    }
}
