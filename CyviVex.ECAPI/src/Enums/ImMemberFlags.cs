using System;

namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// Bit flags; the highest is FederatedInbound at 1 &lt;&lt; 19 (524288), well within int.
    /// </summary>
    [Flags]
    public enum ImMemberFlags : int
    {
        Empty = 0, /* Just flags, no data */
        Creator = 1 << 0, /* Member is the creator of the conversation */
        Admin = 1 << 1, /* Member has administractive powers in the conversation */
        Active = 1 << 2, /* Member is actively part of the conversation */
        Self = 1 << 3, /* Member is _this_ user (only applies to a certain session) */
        Muted = 1 << 4, /* Member has muted the conversation */
        ActiveAtCommit = 1 << 5, /* Member is actively part of the conversation at the last commit */
        Remote = 1 << 6, /* Member is another server (federation) */
        Typing = 1 << 7, /* Member is typing (lack of flag means not typing) */
        MissedCall = 1 << 8, /* Member has an unviewed missed calls */
        Enabled = 1 << 9,  /* Member hasn't been disabled */
        Hidden = 1 << 10, /* Conversation is hidden for member */
        /// <summary>
        /// Disabled (bit 11) is a separate bit from Enabled (bit 9), so both or neither can be set
        /// at once.
        /// </summary>
        Disabled = 1 << 11, /* Member is disabled (active on conversation but unreadable) */
        FederatedOutbound = 1 << 12, /* Federate sent to the Cloud */
        Archived = 1 << 13, /* Chat is archived between members */
        Unread = 1 << 14, /* Chat has unread messages */
        PendingAcceptance = 1 << 15, /* The invite to join the group has been recieved but the user has not accepted yet */
        BlockedOther = 1 << 16, /* Chat has been blocked by us */
        BlockedByOtherSide = 1 << 17, /* Chat has been blocked by other end */
        Unstranded = 1 << 18,
        FederatedInbound = 1 << 19, /* Federate inbound from the Local server */
    }
}
