/*
 * Sends audio-device, shutdown and virtual-background requests through a shared IEcapiClient.
 * Requests without parameters go through a generic helper that creates the request with new T()
 * and logs any Error. The other requests set one field, such as Open, Gain or Muted, before
 * sending. Virtual-background analytics turns each enum into a string with
 * CamelCaseEnumToHighSnakeString, and it checks which optional arguments the status needs before
 * anything is sent. Only the image-copy call returns data, which is the client's string response.
 */
using System.Threading.Tasks;
using Breeze2.Utils;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Controller.ECAPI
{
    public class EcapiDeviceInterface : IEcapiDeviceInterface
    {
        private readonly IEcapiClient _ecapiClient;

        public EcapiDeviceInterface(IEcapiClient ecapiClient)
        {
            _ecapiClient = ecapiClient;
        }

        /// <summary>
        /// Used for requests that need no fields; errors are logged and the task still completes
        /// normally.
        /// </summary>
        private async Task RequestAndLog<T>() where T : EcapiRequest, new()
        {
            Error res = await _ecapiClient.Request(new T());

            res?.Log();
        }

        public Task RefreshAudioDevices()
        {
            return RequestAndLog<RefreshAudioDevicesRequest>();
        }

        public Task PlayShortTestTone()
        {
            return RequestAndLog<PlayShortTestTone>();
        }

        public async Task ForceAudioOpen(bool open)
        {
            Error res = await _ecapiClient.Request(new ForceAudioOpenRequest { Open = open });

            res?.Log();
        }

        /// <summary>
        /// The gain is passed through unchanged; no range check is made here.
        /// </summary>
        public async Task SetMicGain(int gain)
        {
            Error res = await _ecapiClient.Request(new SetMicGainRequest { Gain = gain });

            res?.Log();
        }

        public async Task MuteSystemMic(bool mute)
        {
            Error res = await _ecapiClient.Request(new SystemMicMuteRequest { Muted = mute });

            res?.Log();
        }

        public async Task MuteSystemSpeaker(bool mute)
        {
            Error res = await _ecapiClient.Request(new SystemSpeakerMuteRequest { Muted = mute });

            res?.Log();
        }

        public Task Shutdown()
        {
            return RequestAndLog<ShutdownRequest>();
        }

        /// <summary>
        /// Context is required unless status is Disabled, and mode only when status is Enabled;
        /// otherwise ArgumentException is thrown before anything is sent.
        /// </summary>
        public async Task VirtualBackgroundAnalytics(
            VirtualBackgroundStatus status,
            VirtualBackgroundContext? context = null,
            VirtualBackgroundMode? mode = null)
        {
            // Status is always set; Context and Mode are assigned below only when the status calls
            // for them, and otherwise are not touched here.
            VirtualBackgroundsAnalyticsRequest req =
                new VirtualBackgroundsAnalyticsRequest
                {
                    Status = status.CamelCaseEnumToHighSnakeString(),
                };

            // For example, status Enabled with a context but a null mode sets Context, then throws
            // at the mode check, so no request is sent.
            if (status != VirtualBackgroundStatus.Disabled)
            {
                if (!context.HasValue)
                {
                    throw new System.ArgumentException(
                        "Null context not allowed when virtual backgrounds are allowed");
                }

                req.Context = context.Value.CamelCaseEnumToHighSnakeString();
            }

            // Mode is left unset for any status other than Enabled, even when a mode is passed.
            if (status == VirtualBackgroundStatus.Enabled)
            {
                if (!mode.HasValue)
                {
                    throw new System.ArgumentException(
                        "Null mode not allowed with virtual backgrounds enabled");
                }

                req.Mode = mode.Value.CamelCaseEnumToHighSnakeString();
            }

            Error res = await _ecapiClient.Request(req);

            res?.Log();
        }

        /// <summary>
        /// The client's string response is returned even if an error was logged; only res.Error is
        /// null-checked, so res itself must be non-null.
        /// </summary>
        public async Task<string> VirtualBackgroundCopyToStore(string path)
        {
            EcapiResponse<string> res = await _ecapiClient.Request<string>(
                new SetVirtualBackgroundImageRequest { Path = path }
                );

            res.Error?.Log();

            return res.Response;
        }
    }
}
