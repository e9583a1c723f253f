/*
 * MP4 recording actions numbered 0 to 4; Mp4RecordingActionStart is the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIMP4RecordingAction : int
    {
        Mp4RecordingActionStart,
        Mp4RecordingActionPause,
        Mp4RecordingActionResume,
        Mp4RecordingActionSave,
        Mp4RecordingActionDiscard,
    }
}
