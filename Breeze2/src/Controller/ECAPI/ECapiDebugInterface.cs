/*
 * Sends debug and diagnostic ECAPI requests such as feedback, crash, audio recording, audio
 * tuning, config-server and connection controls through the shared IEcapiClient. Most methods send
 * one request and only log the result, while SendFeedback also returns an identifier. The
 * parameterless commands share the generic RequestAndLog helper.
 */
using System;
using System.Threading.Tasks;

using CyviVex.ECAPI;


namespace Breeze2.Controller.ECAPI
{
    public class EcapiDebugInterface : IEcapiDebugInterface
    {
        private readonly IEcapiClient _ecapiClient;

        public EcapiDebugInterface(IEcapiClient ecapiClient)
        {
            _ecapiClient = ecapiClient;
        }

        /// <summary>
        /// Covers requests that need no fields: it creates a fresh T with the new() constraint,
        /// sends it and logs a non-null result.
        /// </summary>
        private async Task RequestAndLog<T>() where T : EcapiRequest, new()
        {
            var res = await _ecapiClient.Request(new T());
            res?.Log();
        }

        public async Task<string> SendFeedback()
        {
            var res = await _ecapiClient.Request<SendFeedbackResponse>(new SendFeedbackRequest());
            res.Error?.Log();
            // Returns an empty string both on error and when the reply carries no OcrId, so
            // callers cannot tell the two cases apart.
            return res.Response?.OcrId ?? string.Empty;
        }

        public Task CrashCrashCrash() => RequestAndLog<CrashCrashCrashDebugRequest>();

        public Task StartAudioRecording() => RequestAndLog<StartAudioRecordingDebugRequest>();

        public Task UploadAudioRecording() => RequestAndLog<UploadAudioRecordingDebugRequest>();

        public Task DiscardAudioRecording() => RequestAndLog<DiscardAudioRecordingDebugRequest>();

        public async Task ChangeEconLibrary(string name)
        {
            var res = await _ecapiClient.Request(new ChangeEconLibraryRequest { Name = name });
            res?.Log();
        }

        /// <summary>
        /// Each effect is nullable so a caller can change only some of them. A null value stays
        /// null on the request and, under ControllerTransport's null-skipping settings, is left out
        /// of the JSON.
        /// </summary>
        public async Task AdjustAudioEffects(bool? rx_denoise = null,
                                             bool? tx_denoise = null,
                                             bool? tx_agc = null,
                                             bool? rx_agc = null,
                                             bool? hw_agc = null,
                                             bool? aec = null)
        {
            var res = await _ecapiClient.Request(
                new AdjustAudioEffectsRequest
                {
                    RxDenoise = rx_denoise,
                    TxDenoise = tx_denoise,
                    TxAgc = tx_agc,
                    RxAgc = rx_agc,
                    HwAgc = hw_agc,
                    Aec = aec
                });
            res?.Log();
        }

        public async Task AdjustMicMutedThreshold(float threshold)
        {
            var res = await _ecapiClient.Request(new AdjustMicMutedThresholdRequest { NewThreshold = threshold });
            res?.Log();
        }

        public async Task SetConfigServer(string url, bool verify)
        {
            var res = await _ecapiClient.Request(
                new SetConfigServerRequest
                {
                    ConfigServerUrl = url,
                    VerifyTLS = verify
                });
            res?.Log();
        }

        public async Task ClearConfigServer()
        {
            var res = await _ecapiClient.Request(new ClearConfigServerRequest());
            res?.Log();
        }

        public async Task Quiesce(bool active)
        {
            // active true sends PastaDequiesceRequest and false sends PastaQuiesceRequest; callers
            // must pass the flag with that mapping in mind.
            if (active)
            {
                var res = await _ecapiClient.Request(new PastaDequiesceRequest());
                res?.Log();
            }
            else
            {
                var res = await _ecapiClient.Request(new PastaQuiesceRequest());
                res?.Log();
            }
        }

        /// <summary>
        /// Passes the seconds value through unchanged, defaulting to 30 when the caller gives none.
        /// </summary>
        public async Task Disconnect(int seconds = 30)
        {
            var res = await _ecapiClient.Request(
                new EvsipDisconnectRequest
                {
                    Seconds = seconds
                });
            res?.Log();
        }
    }
}
