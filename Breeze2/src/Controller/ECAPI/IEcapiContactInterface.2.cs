using CyviVex.ECAPI;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiContactInterface {
        Task ClearRecentCalls();
        /// <summary>
        /// Paged searches: start is the offset of the first result and count how many to return.
        /// </summary>
        Task<SearchResults> OmniSearch(string search, int start, int count);
        Task<SearchResults> GroupSearch(string search, int start, int count);

        /// Conversation itself first, 
        /// then contacts in the conversation, participants of active call (or last two ended calls) in conversation, 
        /// then favourite conversations that contain contact, 
        /// then contacts of same organization that contain search query in name or email; search query highlighted in results, 
        /// then outside of organization that are not direct calling contacts/not in a conversation; search query not highlighted, 
        /// then any contact of the same organization, 
        /// then any contact outside the same organization that is a direct calling contact, 
        /// then any contact outside the same organization that is not a direct calling contact
        Task<SearchResults> IMableContactSearch(string search, string convId, int start, int count);

        /// <summary>
        /// Cross-org contacts only
        /// </summary>
        Task<SearchResults> IMableContactAndCrossOrgHintSearch(string search, string convId, int start, int count);

        /// <summary>
        /// Same as IMableContactSearch but without the hints stripped for entities currently having (non-hideinonly) IM access
        /// Only used when there is no convId - so we are creating a new chat
        /// </summary>
        Task<SearchResults> IMableContactDirectorySearch(string search, int start, int count);

        Task<SearchResults> CallableSearch(string search, int start, int count);
        /// <summary>
        /// Searches the local directory.
        /// </summary>
        Task<SearchResults> DirectorySearch(string search, int start, int count); // Can be used to create a conference backed by a local directory contact
        Task<SearchResults> ContentShareableToSearch(string search, int start, int count);
        Task<SearchResults> AttachmentShareableToSearch(string search, int start, int count);
        Task Invite(string email);
    }
}
