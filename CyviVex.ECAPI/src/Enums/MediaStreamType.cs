/*
 * Media stream types numbered 0 to 8, with MediaStreamTypeNone as the default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum MediaStreamType : int
    {
        MediaStreamTypeNone,
        MediaStreamTypeAudio,
        MediaStreamTypeVideo,
        MediaStreamTypeText,
        MediaStreamTypeApplication,
        MediaStreamTypeControl,
        MediaStreamTypePc,
        MediaStreamTypeBfcp, /* BFCP within ActiveX */
        /// <summary>
        /// Value 8, equal to the count of members before it.
        /// </summary>
        MediaStreamTypeMax,
    }
}
