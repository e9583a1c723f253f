using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiDebugInterface {
        // Creates a log zip for support and returns the path to it
        Task<string> SendFeedback();

        /// <summary>
        /// Ends the ECAPI and Ctrl processes, so use it only for crash testing.
        /// </summary>
        Task CrashCrashCrash(); // This will crash the ECAPI and Ctrl as well.

        Task StartAudioRecording();
        Task UploadAudioRecording();
        Task DiscardAudioRecording();
        Task ChangeEconLibrary(string name);
        /// <summary>
        /// Each flag is optional. A null flag is passed on as null rather than as true or false.
        /// </summary>
        Task AdjustAudioEffects(bool? rxDenoise = null, bool? txDenoise = null, bool? txAgc = null, bool? rxAgc = null, bool? hwAgc = null, bool? aec = null);
        Task AdjustMicMutedThreshold(float threshold);
        Task SetConfigServer(string url, bool verify);
        Task ClearConfigServer();
        Task Quiesce(bool active);
        /// <summary>
        /// Disconnects for the given number of seconds, 30 by default.
        /// </summary>
        Task Disconnect(int seconds = 30);
    }
}
