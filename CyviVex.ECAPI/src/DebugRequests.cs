/*
 * Debug requests that carry no fields; each one only names its action string for the request base.
 */
namespace CyviVex.ECAPI {
    public class CrashCrashCrashDebugRequest : EcapiRequest
    {
        public override string Action => "crashcrashcrash";
    }

public class StartAudioRecordingDebugRequest : EcapiRequest
    {
        /// <summary>
        /// The action strings are plural while the class names are singular, so renaming a class
        /// leaves the string unchanged.
        /// </summary>
        public override string Action => "start_audio_recordings";
    }

public class UploadAudioRecordingDebugRequest : EcapiRequest
    {

        public override string Action => "upload_audio_recordings";
    }

    public class DiscardAudioRecordingDebugRequest : EcapiRequest
    {
        public override string Action => "discard_audio_recordings";
    }
}
