/*
 * Provisioning launch states: None is 0, Active 1 and Failed 2.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningLaunchStatus : int
    {
        None,
        Active,
        Failed,
    }
}
