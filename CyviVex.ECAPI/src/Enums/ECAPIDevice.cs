/*
 * Device kinds numbered 0 to 9, with None as the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIDevice : int
    {
        None,
        Videomonitor,
        Vmiab,
        BreezeVideo,
        RoomSystem,
        Rsiab,
        Rsiabiab,
        Ipad,
        LyncRs,
        LyncNuc,
    }
}
