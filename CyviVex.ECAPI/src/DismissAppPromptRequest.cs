using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Request sent when an app prompt is closed. The prompt value names which banner it was, and
    /// ReportedEnjoyment carries the yes, no or closed answer.
    /// </summary>
    public class DismissAppPromptRequest : EcapiRequest
    {
        public override string Action => "dismiss_app_prompt";

        [JsonProperty("prompt")]
        public ECAPIAppBanner Prompt { get; set; }

        [JsonProperty("success")]
        public bool Success { get; set; }

        /// <summary>
        /// Did the user click yes (true) no (false) or just close (null)
        /// </summary>
        [JsonProperty("reported_enjoyment")]
        public bool? ReportedEnjoyment { get; set; }
    }
}
