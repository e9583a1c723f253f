namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This name list corresponds to im_response_error_code_t and must not be modified.
    /// </remarks>
    /// <seealso cref="im_api.v126/im_events.h"/>
    public enum ImResponseErrorCode : int
    {
        /// <summary>
        /// Unknown is pinned to 0; the other codes run from 1 to 16 in the native order.
        /// </summary>
        Unknown = 0,
        AttachmentsDisabled,
        QuotaExceeded,
        AttachmentTooLarge,
        ConversationGone,
        UserNotMemberOfConversation,
        AttachmentIdNotValid,
        MaxActiveConversationMembersExceeded,
        MaxAllTimeConversationMembersExceeded,
        BlockedByMember,
        LastLocalMember,
        NotFederatedInbound,
        NotFederatedOutbound,
        UserNotFound,
        AlreadyInRequestedState,
        ConversationInvalidated,
        ReservationIncreaseNotAllowed,
    }
}
