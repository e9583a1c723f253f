using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Debug state section, see ECAPI spec for details.
    /// </summary>
    public class DebugStateSection : StateSection
    {
        /// <summary>
        /// Audio recording state.
        /// </summary>
        [JsonProperty("audio_recording_state")]
        public ECAPIAudioRecordingState AudioRecordingState { get; set; }

        /// <summary>
        /// Current econ library.
        /// </summary>
        [JsonProperty("econ_library")]
        public string EconName { get; set; }

        /// <summary>
        /// Whether denoise is available.
        /// </summary>
        [JsonProperty("denoise_available")]
        public bool DenoiseAvailable { get; set; }

        /// <summary>
        /// The set of audio effects.
        /// </summary>
        [JsonProperty("audio_effects")]
        public AudioEffects AudioEffects { get; set; }
    }

    /// <summary>
    /// Audio effects set.
    /// </summary>
    public class AudioEffects
    {
        /// <summary>
        /// Whether receive audio should go through denoising.
        /// </summary>
        [JsonProperty("rx_denoise")]
        public bool RxDenoise { get; set; }

        /// <summary>
        /// Whether transmit audio should go through denoising.
        /// </summary>
        [JsonProperty("tx_denoise")]
        public bool TxDenoise { get; set; }

        /// <summary>
        /// Whether transmit audio should be put through software-based mic gain control.
        /// </summary>
        [JsonProperty("tx_agc")]
        public bool TxAgc { get; set; }

        /// <summary>
        /// Whether receive audio is adjusted by software-based speaker gain control.
        /// </summary>
        [JsonProperty("rx_agc")]
        public bool RxAgc { get; set; }

        /// <summary>
        /// Whether automatic gain should be applied to transmit audio in hardware.
        /// </summary>
        [JsonProperty("hw_agc")]
        public bool HwAgc { get; set; }

        /// <summary>
        /// Whether echo cancellation should be applied.
        /// </summary>
        [JsonProperty("aec")]
        public bool Aec { get; set; }
    }
}
