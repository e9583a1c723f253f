/*
 * Integration network states 0 to 3, defaulting to Inactive.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIIntegrationNetworkStatus : int
    {
        Inactive,
        Connecting,
        Connected,
        Error,
    }
}
