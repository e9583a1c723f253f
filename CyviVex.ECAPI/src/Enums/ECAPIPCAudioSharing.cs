/*
 * PC audio sharing states 0 to 2, defaulting to PcAudioSharingOff.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIPCAudioSharing : int
    {
        PcAudioSharingOff,
        PcAudioSharingOn,
        PcAudioSharingError,
    }
}
