/*
 * Pasta provisioning page identifiers numbered by position from 0.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningPastaPage : int
    {
        /// <summary>
        /// Starting is 0 and Done is 1; MomTimeout ends the sequence at 17.
        /// </summary>
        Starting,
        Done,
        Email,
        GuestWarning,
        ActivationCode,
        UserDetail,
        PhoneNumber,
        OrgDetail,
        Welcome,
        ConfirmNewOrg,
        ConfirmNewUser,
        ConfirmGuest,
        Invites,
        Incompatible,
        Permissions,
        Mom,
        MomLaunching,
        MomTimeout,
    }
}
