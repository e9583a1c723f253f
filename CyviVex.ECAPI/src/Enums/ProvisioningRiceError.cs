/*
 * Rice provisioning errors 0 to 3, with Success being the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningRiceError : int
    {
        Success,
        IncorrectQccModelMatchesPeer,
        IncorrectQccModelMismatch,
        IncorrectQccModelUnknown,
    }
}
