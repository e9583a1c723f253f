using System;

namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// Bit flags that combine with bitwise OR; Empty (0) means no flags, so test a flag by masking
    /// rather than by equality.
    /// </summary>
    [Flags]
    public enum ImConversationFlags : int
    {
        /* Just flags, no data */
        Empty = 0, /* Conversation has no flags set */
        Provisional = 1 << 0, /* Conversation is temporarily visible on past ref */
        Visible = 1 << 1, /* Conversation to be shown in the list */
        Public = 1 << 2, /* Conversation is public */
        Muted = 1 << 3, /* Conversation doesn't cause notifications */
        Favourite = 1 << 4, /* Conversation is on the favourites list */
        MissedCall = 1 << 5, /* In sent/received missed call */
        /// <summary>
        /// Hidden (64) and Visible (2) are exclusive by the rule stated here, though nothing in the
        /// type enforces it.
        /// </summary>
        Hidden = 1 << 6, /* Conversation is on the hidden list.  Can't be hidden and visible */
        MessagingDisabled = 1 << 7, /* User can't post messages to this conversation */
        MeetingChat = 1 << 8, /* Chat is only for a meeting -- not intended for users to send messages */
        Locked = 1 << 9, /* Conversation can't grow any larger */
        PendingDeletion = 1 << 10, /* Flagged to be removed from cache at next restart */
        SentInvite = 1 << 11, /* Conversation has sent at least 1 invite */
        /// <summary>
        /// The highest bit is 12, so every value fits in an int.
        /// </summary>
        AdminOnlyBroadcast = 1 << 12, /* Conversation can only be broadcast to and not replied to */
    }
}
