/*
 * Pasta network states: None is 0, Active 1 and Error 2.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningPastaNetworkStatus : int
    {
        None,
        Active,
        Error,
    }
}
