/*
 * Contract for the audio-device, shutdown and virtual-background calls that EcapiDeviceInterface
 * implements. Only VirtualBackgroundCopyToStore returns a value, which is a string.
 */
using System.Threading.Tasks;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Controller.ECAPI
{
    public interface IEcapiDeviceInterface
    {
        Task RefreshAudioDevices();
        Task PlayShortTestTone();
        Task ForceAudioOpen(bool open);
        Task SetMicGain(int gain);
        Task MuteSystemMic(bool mute);
        Task MuteSystemSpeaker(bool mute);
        Task Shutdown();
        Task VirtualBackgroundAnalytics(
            VirtualBackgroundStatus status,
            VirtualBackgroundContext? context = null,
            VirtualBackgroundMode? mode = null);
        Task<string> VirtualBackgroundCopyToStore(string path);
    }
}
