/*
 * Provisioning types: Login is 0, QuickConnectCode 1, Pasta 2 and Rice 3.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningType : int
    {
        Login,
        QuickConnectCode,
        Pasta,
        Rice,
    }
}
