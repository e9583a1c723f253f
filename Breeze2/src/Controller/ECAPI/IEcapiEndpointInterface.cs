/*
 * Contract for the Pasta provisioning steps and keychain-error clearing that
 * EcapiEndpointInterface implements. Every member returns a plain Task with no result.
 */
using CyviVex.ECAPI.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI
{
    public interface IEcapiEndpointInterface
    {
        Task PastaReset();
        Task PastaEmail(string username);
        Task PastaResendEmail();
        Task PastaActivate(string code);
        Task PastaNextPage(ProvisioningPastaPage page);
        Task PastaBack(ProvisioningPastaPage page);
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
