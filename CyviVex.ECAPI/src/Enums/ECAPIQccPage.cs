/*
 * Qcc page identifiers numbered 0 to 12 by position.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIQccPage : int
    {
        WaitingForNetwork,
        QccInput,
        CheckingQcc,
        Connecting,
        Connected,
        DownloadFw,
        InstallFw,
        Rebooting,
        WaitingForHiveHub,
        WaitingForHiveController,
        /// <summary>
        /// The three no-device pages take values 10 to 12.
        /// </summary>
        NoMicrophoneDetected,
        NoSpeakerDetected,
        NoCameraDetected,
    }
}
