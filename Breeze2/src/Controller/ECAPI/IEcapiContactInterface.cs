/*
 * Contract for the contact operations that EcapiContactInterface implements: clearing recent
 * calls, inviting by email, and several search kinds. Every search takes search text, a start
 * offset and a count, and two of them also take a conversation id.
 */
using System.Threading.Tasks;
using CyviVex.ECAPI;

namespace Breeze2.Controller.ECAPI
{
    public interface IEcapiContactInterface
    {
        Task ClearRecentCalls();
        Task<SearchResults> OmniSearch(string search, int start, int count);
        Task<SearchResults> IMableContactSearch(string search, string convId, int start, int count);
        Task<SearchResults> IMableContactAndCrossOrgHintSearch(string search, string convId, int start, int count);
        Task<SearchResults> IMableContactDirectorySearch(string search, int start, int count);
        Task<SearchResults> CallableSearch(string search, int start, int count);
        Task<SearchResults> DirectorySearch(string search, int start, int count);
        Task<SearchResults> GroupSearch(string search, int start, int count);
        Task<SearchResults> ContentShareableToSearch(string search, int start, int count);
        Task<SearchResults> AttachmentShareableToSearch(string search, int start, int count);
        Task Invite(string email);
    }
}
