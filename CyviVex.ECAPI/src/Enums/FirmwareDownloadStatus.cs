namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This name list corresponds to firmware_download_status_t and must not be modified.
    /// </remarks>
    /// <seealso cref="phone_common.v28/firmware.h"/>
    public enum FirmwareDownloadStatus : int
    {
        /// <summary>
        /// Implicit values 0 to 4 must match the native list's order.
        /// </summary>
        Idle,
        Waiting,
        Downloading,
        PendingRetry,
        WaitingUser,
    }
}
