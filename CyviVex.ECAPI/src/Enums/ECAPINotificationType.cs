namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This list was extracted from notification.h.  At the time of writing this header was
    /// read-only.  Notably absent from the list was notifications for media details; these should be
    /// added if/when it is writeable.
    /// </remarks>
    /// <seealso cref="doc/api/common/notification.h"/>
    public enum ECAPINotificationType : int
    {
        /// <summary>
        /// Values are grouped in bands: 0 to 2, calls from 30, chat from 60, conference at 90 and
        /// attachments from 9001. Unnumbered members continue from the previous explicit value.
        /// </summary>
        None,
        GenericNotification,
        SetPhoneInfo,
        CallIncoming = 30,
        CallStopRinging,
        CallNewMissed,
        ImNewMessage = 60,
        ImReadMessage,
        Conference = 90,
        AttachmentPending = 9001,
        AttachmentProgress,
        AttachmentComplete,
    }
}
