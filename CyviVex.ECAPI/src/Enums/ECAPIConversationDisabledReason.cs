namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// None is pinned to 0 and means enabled; every other value from 1 up names why chat is
    /// unavailable, so zero versus non-zero tests whether posting is allowed.
    /// </summary>
    public enum ECAPIConversationDisabledReason : int
    {
        None = 0, /* Chat or duologue enabled */
        Inviteable, /* Can invite users into the conversation */
        PendingGroupAcceptance, /* Chat or duologue is disabled pending group acceptance */
        Unfederated, /* Chat or duologue is disabled by federation state of self or peer */
        MessagingDisabled, /* Chat or duologue is disabled manually */
        Inactive, /* Chat or duologue is disabled by inactivity */
        Other, /* Chat or duologue is disabled for as yet unknown reason */
        YouBlockedThem, /* Chat or duologue is disabled because you blocked them */
        BroadcastGroup, /* Chat or duologue is disabled because they're chatting as an admin-only broadcast group */
    }
}
