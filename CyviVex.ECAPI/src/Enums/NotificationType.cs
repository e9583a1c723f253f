namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This list was extracted from notification.h.  At the time of writing this header was
    /// read-only.  Notably absent from the list was notifications for media details; these should be
    /// added if/when it is writeable.
    /// </remarks>
    /// <seealso cref="doc/api/common/notification.h"/>
    public enum NotificationType : int
    {
        /// <summary>
        /// Same bands as ECAPINotificationType, but 31 is absent here; CallNewMissed is pinned to
        /// 32 so it matches.
        /// </summary>
        None,
        GenericNotification,
        SetPhoneInfo,
        CallIncoming = 30,
        CallNewMissed = 32,
        ImNewMessage = 60,
        ImReadMessage,
        Conference = 90,
    }
}
