/*
 * Holds call media statistics as returned in a stats response. StatsResponse carries required
 * validity flags for audio and video beside optional audio and video objects, each holding
 * transmit and receive StreamStats, with video adding a "pc" stream and a required encrypted flag.
 * StreamStats gathers codec, bitrate, loss, jitter and optional frame size and rate for one
 * stream.
 */
using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    public class StreamStats
    {
        /// <summary>
        /// Name carries no JsonProperty, so Json.NET binds it by its property name rather than a
        /// lower-case key like the other fields.
        /// </summary>
        public string Name { get; set; }
        [JsonProperty("codec")]
        public string Codec { get; set; }
        [JsonProperty("bitrate")]
        public long Bitrate { get; set; }
        [JsonProperty("cumulative_loss")]
        public double CumulativeLoss { get; set; }
        [JsonProperty("current_loss")]
        public double CurrentLoss { get; set; }
        [JsonProperty("jitter")]
        public int Jitter { get; set; }
        /// <summary>
        /// Width, height and framerate are nullable, so a stream without them, such as an audio
        /// stream, keeps null rather than 0.
        /// </summary>
        [JsonProperty("width")]
        public int? Width { get; set; }
        [JsonProperty("height")]
        public int? Height { get; set; }
        [JsonProperty("framerate")]
        public int? Framerate { get; set; }
    }

    public class AudioStats
    {
        [JsonProperty("transmit")]
        public StreamStats Transmit { get; set; }
        [JsonProperty("receive")]
        public StreamStats Receive { get; set; }
    }

    public class VideoStats
    {
        [JsonProperty("transmit")]
        public StreamStats Transmit { get; set; }
        [JsonProperty("receive")]
        public StreamStats Receive { get; set; }
        [JsonProperty("pc")]
        public StreamStats PC { get; set; }

        /// <summary>
        /// Required inside a video_stats object, so one lacking "encrypted" makes the whole
        /// response fail to deserialize.
        /// </summary>
        [JsonProperty("encrypted", Required = Required.Always)]
        public bool Encrypted { get; set; }
    }

    public class StatsResponse
    {
        /// <summary>
        /// The validity flags are required while the stats objects are optional, so a response
        /// always has a definite flag even when the matching object is absent.
        /// </summary>
        [JsonProperty("video_stats_valid", Required = Required.Always)]
        public bool VideoStatsValid { get; set; }
        [JsonProperty("video_stats")]
        public VideoStats Video { get; set; }

        [JsonProperty("audio_stats_valid", Required = Required.Always)]
        public bool AudioStatsValid { get; set; }
        [JsonProperty("audio_stats")]
        public AudioStats Audio { get; set; }
    }
}
