/*
 * Asynchronous chat operations, keyed by a conversation id string: creating groups and duologues,
 * canned searches, loading details, members and messages, sending, drafting and forwarding
 * messages and attachments, and changing membership, roles, visibility, typing state and avatars.
 * Messages and members within a conversation are addressed by a numeric index rather than an id.
 */
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiChatInterface {
        Task<string> NewGroup();
        /// <summary>
        /// Every target argument defaults to null and startHidden to false, so a caller passes only
        /// the identifiers it has.
        /// </summary>
        Task<string> NewDuologue(string userUid=null, ECAPINumber ecapiNumber=null, string email=null, bool startHidden = false);

        Task Commit(string convId, string title, string description);

        /// <summary>
        /// Generic over the result item type, constrained to SearchItem; searchSequence and
        /// maxResults default to null when omitted.
        /// </summary>
        Task<ImSearchResultsWrapper<T>> CannedConversationSearch<T>(ImCannedSearchType type,
            long? searchSequence = null, int? maxResults = null) where T : SearchItem;
        Task<ConversationDetails> ConversationsDetails(string convId);
        /// <summary>
        /// start and count select a range of messages by index within the conversation.
        /// </summary>
        Task<List<ImMessage>> Messages(string convId, int start, int count);

        /// <summary>
        /// Extend the message range we have loaded to fill the gap back to the most recently loaded message
        /// </summary>
        Task ExtendMessageRange(string convId);
        /// <summary>
        /// changeSeq defaults to null, so callers without a change sequence can omit it.
        /// </summary>
        Task<List<ImMember>> Members(string convId, long? changeSeq=null);


        Task SetReadIndex(string convId, int index);
        Task EditGroup(string convId, string title, string description);
        Task<string> ReservePath(string extension);
        /// <summary>
        /// reply is an optional message index; SendAttachment and SaveDraft take the same optional
        /// reply parameter.
        /// </summary>
        Task SendMessage(string convId, string message, int? reply = null);
        /// <summary>
        /// width, height and reply all default to null, so attachments without known dimensions can
        /// omit them.
        /// </summary>
        Task SendAttachment(string convId, string message, string path, string mimeType, int? width = null, int? height = null, int? reply = null);
        /// <summary>
        /// The message index here is a long, while most other per-message calls take an int.
        /// </summary>
        Task ForwardMessage(string srcConvId, string dstConvId, long index);
        Task SaveDraft(string convId, string message, string attachmentPath, bool removeAttachmentIfUnsent, int? reply = null);
        Task RetryUpload(string convId, int index);
        Task CancelUpload(string convId, int index);
        Task SetMute(string convId, bool value);
        Task SetArchived(string convId, bool archive);
        Task SetBlocked(string convId, bool block);
        Task AddFavourite(string convId);
        Task RemoveFavourite(string convId);
        Task<ECAPIAddToGroupError> AddMember(string convId, string userUid);
        /// <summary>
        /// Members are addressed by their int index here, while AddMember takes a user uid and
        /// returns an ECAPIAddToGroupError.
        /// </summary>
        Task RemoveMember(string convId, int index);
        Task PromoteMember(string convId, int index);
        Task DemoteMember(string convId, int index);
        /// <summary>
        /// lastMemberFromHostingOrg defaults to false.
        /// </summary>
        Task Leave(string convId, bool lastMemberFromHostingOrg = false);
        Task MakePublic(string convId);
        Task MakePrivate(string convId);
        Task MakeBroadcast(string convId);
        Task UnmakeBroadcast(string convId);
        Task JoinGroup(string convId);
        Task MeetNow(string convId);
        Task SetTyping(string convId);
        /// <summary>
        /// Takes no conversation id, unlike SetTyping.
        /// </summary>
        Task UnsetTyping();

        Task UnhideConversation(string convId);

        /// <summary>
        /// Takes a long change sequence and returns a list of AvatarResult entries.
        /// </summary>
        Task<List<AvatarResult>> ImAvatars(long changeSequence);
        Task ImAvatarFileNotFound(string target);
        Task<string> ImAvatarDownloadHighRes(string target);
        Task ImSetAvatar(string convId, string path, System.Windows.Int32Rect crop);
        Task ImUnsetAvatar(string convId);
        Task DownloadAttachment(string convId, long? index);
        Task ImDuologueInvite(string convId, bool fromAddToGroup = false);
        Task SetConversationUnread(string convId, bool markUnread);
        Task ImAcceptGroupMembership(string convId);
        Task ImRejectGroupMembership(string convId);
    }
}
