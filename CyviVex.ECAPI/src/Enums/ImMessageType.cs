/*
 * IM message types numbered by position from 0 to 26.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ImMessageType : int
    {
        String,
        MemberAdded,
        MemberRemoved,
        MemberJoined,
        MemberLeft,
        /// <summary>
        /// ConversationCommittedOld is 5 and ConversationCommitted, declared later, is 9; they are
        /// separate values, so a check for one misses the other.
        /// </summary>
        ConversationCommittedOld,
        MeetNow,
        Call,
        Dummy,
        ConversationCommitted,
        TitleChanged,
        MakingPublic,
        MakingPrivate,
        DuologueStart,
        Attachment,
        Unsupported,
        GuestSignedIn,
        AlreadySignedUp,
        AvatarChanged,
        NewUserJoinedOrg,
        MeetingChatCommitted,
        MeetingChatMemberJoined,
        MeetingChatMemberLeft,
        MeetingChatNonImParticipantJoined,
        MeetingChatNonImParticipantLeft,
        MakingAdminOnlyBroadcast,
        RemovingAdminOnlyBroadcast,
    }
}
