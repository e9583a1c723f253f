using System;

namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// Bit positions for ImPermittedActions; these run from 0 to 56, which is past 31, so the flags
    /// type must be long.
    /// </summary>
    public enum ImPermittedActionBit : int
    {
        Subscribe = 0,
        Unsubscribe,
        CommitConversation,
        AddMemberByUid,
        AddMemberByEmail,
        RemoveMember,
        SetTitle,
        SetDescription,
        SetReceipts,
        SendMessage,
        PromoteMember,
        DemoteMember,
        SetReceiptsAndSendMessage,
        LeaveConversation,
        MuteConversation,
        UnmuteConversation,
        MakePublic,
        MakePrivate,
        JoinConversation,
        MeetNow,
        AttachmentUpload,
        AvatarUpload,
        Invite,
        BlockConversation,
        MakeAdminOnlyBroadcast,
        RemoveAdminOnlyBroadcast,
        Archive,
        Unarchive,
        GetStorageParams,
        SetValidityToken,
        UnblockConversation,
        SetReceiptsAndSendAttachmentMessage,
        SendAttachmentMessage,
        AcceptAddition,
        RejectAddition,
        EnableMember,
        DisableMember,
        FederateMemberInbound,
        DefederateMemberInbound,
        FederateMemberOutbound,
        DefederateMemberOutbound,
        Hide,
        Unhide,
        MarkAsUnread,
        MarkAsRead,
        Lock,
        Unlock,
        SendInterstitial,
        AddMeetingChatMember,
        RemoveMeetingChatMember,
        AttachmentUploadReservation,
        AttachmentAbort,
        AttachmentDownload,
        UpdateMemberDetails,
        Delete,
        SetSentInvite,
        ClearSentInvite,
    }

    /// <remarks>
    /// This enum corresponds to im_permitted_action_t and must not be modified
    /// </remarks>
    /// <seealso cref="im_common.v126/im_permitted_actions.h"/>
    [Flags]
    public enum ImPermittedActions : long
    {
        /// <summary>
        /// Each mask is 1L shifted by its bit; the L keeps the shift in 64 bits, because a 32-bit
        /// shift count wraps modulo 32. Example: ClearSentInvite is 1L &lt;&lt; 56.
        /// </summary>
        Empty = 0L, /* Just flags, no data */
        Subscribe = 1L << (int)ImPermittedActionBit.Subscribe, /* Conversation updates can be received */
        Unsubscribe = 1L << (int)ImPermittedActionBit.Unsubscribe, /* Conversation updates aren't received */
        CommitConversation = 1L << (int)ImPermittedActionBit.CommitConversation,  /* Conversation can be committed */
        AddMemberByUid = 1L << (int)ImPermittedActionBit.AddMemberByUid, /* Member can be added by user id or through a group (if enabled via setReceipts) */
        AddMemberByEmail = 1L << (int)ImPermittedActionBit.AddMemberByEmail, /* Member can be added by email address */
        RemoveMember = 1L << (int)ImPermittedActionBit.RemoveMember, /* Member can be removed */
        SetTitle = 1L << (int)ImPermittedActionBit.SetTitle, /* Title can be set */
        SetDescription = 1L << (int)ImPermittedActionBit.SetDescription, /* Description can be set */
        SetReceipts = 1L << (int)ImPermittedActionBit.SetReceipts, /* Receipts can be set */
        SendMessage = 1L << (int)ImPermittedActionBit.SendMessage, /* Messages can be sent */
        PromoteMember = 1L << (int)ImPermittedActionBit.PromoteMember, /* Member can be promoted to admin */
        DemoteMember = 1L << (int)ImPermittedActionBit.DemoteMember, /* Member can be demoted from admin */
        SetReceiptsAndSendMessage = 1L << (int)ImPermittedActionBit.SetReceiptsAndSendMessage, /* Receipts can be set and messages can be sent */
        LeaveConversation = 1L << (int)ImPermittedActionBit.LeaveConversation, /* Conversation can be left */
        MuteConversation = 1L << (int)ImPermittedActionBit.MuteConversation, /* Conversation can be muted */
        UnmuteConversation = 1L << (int)ImPermittedActionBit.UnmuteConversation, /* Conversation can be unmuted */
        MakePublic = 1L << (int)ImPermittedActionBit.MakePublic, /* Conversation can be made public */
        MakePrivate = 1L << (int)ImPermittedActionBit.MakePrivate, /* Conversation can be made private */
        JoinConversation = 1L << (int)ImPermittedActionBit.JoinConversation, /* Conversation can be joined */
        MeetNow = 1L << (int)ImPermittedActionBit.MeetNow, /* Meetnow message can be sent */
        AttachmentUpload = 1L << (int)ImPermittedActionBit.AttachmentUpload, /* Upload of an attachment can be started */
        AvatarUpload = 1L << (int)ImPermittedActionBit.AvatarUpload, /* Upload of avatar can be started */
        Invite = 1L << (int)ImPermittedActionBit.Invite, /* Self-service invite can be started */
        BlockConversation = 1L << (int)ImPermittedActionBit.BlockConversation, /* Messaging can be blocked for the conversation */
        MakeAdminOnlyBroadcast = 1L << (int)ImPermittedActionBit.MakeAdminOnlyBroadcast, /* Conversation can be made admin-only broadcast */
        RemoveAdminOnlyBroadcast = 1L << (int)ImPermittedActionBit.RemoveAdminOnlyBroadcast, /* Conversation admin-only broadcast state can be removed */
        Archive = 1L << (int)ImPermittedActionBit.Archive, /* Conversation can be archived */
        Unarchive = 1L << (int)ImPermittedActionBit.Unarchive, /* Conversation can be de-archived */
        GetStorageParams = 1L << (int)ImPermittedActionBit.GetStorageParams, /* Storage parameters can be requested */
        SetValidityToken = 1L << (int)ImPermittedActionBit.SetValidityToken, /* Set a token indicating quantity and validity of all messages in conversation */
        UnblockConversation = 1L << (int)ImPermittedActionBit.UnblockConversation, /* Messaging can be restored for the conversation */
        SetReceiptsAndSendAttachmentMessage = 1L << (int)ImPermittedActionBit.SetReceiptsAndSendAttachmentMessage, /* Creation of an attachment message can be started  and receipts can be set */
        SendAttachmentMessage = 1L << (int)ImPermittedActionBit.SendAttachmentMessage, /* Creation of an attachment message can be started */
        /// <summary>
        /// AcceptAddition is bit 33 (8589934592), beyond the 32-bit range.
        /// </summary>
        AcceptAddition = 1L << (int)ImPermittedActionBit.AcceptAddition, /* An addition to self into a conversation can be accepted */
        RejectAddition = 1L << (int)ImPermittedActionBit.RejectAddition, /* An addition to self into a conversation can be rejected */
        EnableMember = 1L << (int)ImPermittedActionBit.EnableMember, /* A member can be enabled to receive messages */
        DisableMember = 1L << (int)ImPermittedActionBit.DisableMember, /* A member can be disabled from receiving messages */
        FederateMemberInbound = 1L << (int)ImPermittedActionBit.FederateMemberInbound, /* A remote user can be added to a conversation */
        DefederateMemberInbound = 1L << (int)ImPermittedActionBit.DefederateMemberInbound, /* A federated user can be removed using an inbound federation message */
        FederateMemberOutbound = 1L << (int)ImPermittedActionBit.FederateMemberOutbound, /* An outbound IM can federate a user */
        DefederateMemberOutbound = 1L << (int)ImPermittedActionBit.DefederateMemberOutbound, /* An outbound IM can remove a federated user */
        Hide = 1L << (int)ImPermittedActionBit.Hide, /* A user can hide the conversation for themselves */
        Unhide = 1L << (int)ImPermittedActionBit.Unhide, /* A user can unhide a conversation for themselves */
        MarkAsUnread = 1L << (int)ImPermittedActionBit.MarkAsUnread, /* A user can set a conversation to unread */
        MarkAsRead = 1L << (int)ImPermittedActionBit.MarkAsRead, /* A user can set a conversation to read */
        Lock = 1L << (int)ImPermittedActionBit.Lock, /* Cannot add any additional members in group - secure conversation */
        Unlock = 1L << (int)ImPermittedActionBit.Unlock, /* Can add addtional members in group */
        SendInterstitial = 1L << (int)ImPermittedActionBit.SendInterstitial, /* Can send a chat interstitial */
        AddMeetingChatMember = 1L << (int)ImPermittedActionBit.AddMeetingChatMember, /* Can add a user as a meeting chat participant */
        RemoveMeetingChatMember = 1L << (int)ImPermittedActionBit.RemoveMeetingChatMember, /* Can remove a user as a meeting chat participant */
        AttachmentUploadReservation = 1L << (int)ImPermittedActionBit.AttachmentUploadReservation, /* Can request an attachment upload reservation */
        AttachmentAbort = 1L << (int)ImPermittedActionBit.AttachmentAbort, /* Can abort an outgoing attachment */
        AttachmentDownload = 1L << (int)ImPermittedActionBit.AttachmentDownload, /* Can download an attachment */
        UpdateMemberDetails = 1L << (int)ImPermittedActionBit.UpdateMemberDetails, /* Can request a refresh of a member's contact details */
        Delete = 1L << (int)ImPermittedActionBit.Delete, /* Can delete the conversation for all participants */
        SetSentInvite = 1L << (int)ImPermittedActionBit.SetSentInvite, /* Can set the sentInvite flag of the conversation */
        ClearSentInvite = 1L << (int)ImPermittedActionBit.ClearSentInvite, /* Can clear the sentInvite flag of the conversation */
    }
}
