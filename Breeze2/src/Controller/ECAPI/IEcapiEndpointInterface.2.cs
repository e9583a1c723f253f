/*
 * Asynchronous steps of a paged provisioning flow: resetting, email entry and activation, moving
 * between ProvisioningPastaPage pages, clearing errors, and creating users, phone numbers,
 * organisations and invites.
 */
using CyviVex.ECAPI.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiEndpointInterface {
        Task PastaReset();
        Task PastaEmail(string username);
        Task PastaResendEmail();
        Task PastaActivate(string code);
        Task PastaNextPage(ProvisioningPastaPage page);
        Task PastaBack(ProvisioningPastaPage page);
        /// <summary>
        /// Takes the page, the error being cleared and an ok flag together.
        /// </summary>
        Task PastaClearError(ProvisioningPastaPage page, ProvisioningPastaError error, bool ok);
        Task PastaClearLaunchStatus();
        Task PastaNewUser(string firstname, string secondname);
        Task PastaSetPhoneNumber(string number);
        Task PastaNewOrg(string name, string subdomain);
        Task PastaInviteUsers(List<string> emails);
        Task PastaRejoinMom();
        Task KeychainErrorClear();
        Task PastaABSignUpTest();
    }
}
