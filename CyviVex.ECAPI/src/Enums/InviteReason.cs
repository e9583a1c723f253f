namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This name list corresponds to invite_reason_t and must not be modified.
    /// </remarks>
    /// <seealso cref="communicator_common.v134/invites.h"/>
    public enum InviteReason : int
    {
        /// <summary>
        /// Unknown is 0; Max is 5, the count, not a reason.
        /// </summary>
        InviteReasonUnknown,
        InviteReasonPersonal,
        InviteReasonPasta,
        InviteReasonCommunicateWith,
        InviteReasonAddToImGroup,
        InviteReasonMax,
    }
}
