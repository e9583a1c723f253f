/*
 * Pasta provisioning error codes 0 to 7, where Success is 0 and the default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningPastaError : int
    {
        Success,
        Internal,
        BreezeDisabled,
        AuthTimeout,
        IncorrectCode,
        InvalidUserDetails,
        DuplicateOrgName,
        InvalidEmail,
    }
}
