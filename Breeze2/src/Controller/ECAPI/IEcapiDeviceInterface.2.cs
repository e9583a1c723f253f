/*
 * Asynchronous device operations: refreshing audio devices, mic gain, system muting, a test tone,
 * shutdown, and virtual background analytics and storage.
 */
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiDeviceInterface {
        Task RefreshAudioDevices();
        Task ForceAudioOpen(bool open);
        Task SetMicGain(int gain);
        Task MuteSystemMic(bool mute);
        Task MuteSystemSpeaker(bool mute);
        Task PlayShortTestTone();
        Task Shutdown();
        /// <summary>
        /// context and mode default to null, so status alone can be reported.
        /// </summary>
        Task VirtualBackgroundAnalytics(VirtualBackgroundStatus status, VirtualBackgroundContext? context = null, VirtualBackgroundMode? mode = null);
        Task<string> VirtualBackgroundCopyToStore(string path);
    }
}
