namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// Idle is 0; Disabled is last at 5, so new states must go after it to keep existing values.
    /// </summary>
    public enum ECAPIMP4RecordingState : int
    {
        Mp4RecordingStateIdle,
        Mp4RecordingStateRecording,
        Mp4RecordingStatePaused,
        Mp4RecordingStateSaving,
        Mp4RecordingStateDiscarding,
        Mp4RecordingStateDisabled, /* Only used if MP4 is replace by HTTP */
    }
}
