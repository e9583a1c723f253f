/*
 * Analytics requests serialised with Newtonsoft.Json, each naming its action string and carrying a
 * few string, boolean or enum fields. The invite and calendar events share From and Result through
 * a common parent, while the others derive straight from the request base.
 */
using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Sets no Action itself; its two subclasses override Action and reuse From and Result.
    /// </summary>
    public class EventAnalyticsRequest : EcapiRequest
    {
        [JsonProperty("from")]
        public string From { get; set; }
        [JsonProperty("result")]
        public string Result { get; set; }
    }

    public class InviteAnalyticsRequest : EventAnalyticsRequest
    {
        public override string Action => "analytics_invite";
    }

    public class ConnectCalendarAnalyticsRequest : EventAnalyticsRequest
    {
        public override string Action => "analytics_connect_calendar";
    }

    public class VirtualBackgroundsAnalyticsRequest : EcapiRequest
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null Context or Mode is left out of the JSON, whereas a
        /// null Status is written as null.
        /// </summary>
        [JsonProperty("context", NullValueHandling=NullValueHandling.Ignore)]
        public string Context { get; set; }

        [JsonProperty("mode", NullValueHandling=NullValueHandling.Ignore)]
        public string Mode { get; set; }

        public override string Action => "analytics_virtual_background";
    }

    public class AppPromptShownAnalyticsRequest : EcapiRequest
    {
        [JsonProperty("prompt")]
        public Enums.ECAPIAppBanner Prompt { get; set; }

        public override string Action => "analytics_app_prompt_shown";
    }

    public class ReviewPromptEnjoyingAnalyticsRequest : EcapiRequest
    {
        /// <summary>
        /// True if the user clicked yes rather than no
        /// </summary>
        [JsonProperty("yes")]
        public bool ClickedYes { get; set; }

        public override string Action => "analytics_review_prompt_enjoying";
    }

    /// <summary>
    /// Uses the same "from" key as EventAnalyticsRequest without deriving from it, so the two are
    /// set separately.
    /// </summary>
    public class SuggestedContactClickedAnalyticsRequest : EcapiRequest
    {
        [JsonProperty("algorithm")]
        public string Algorithm { get; set; }

        [JsonProperty("from")]
        public string From { get; set; }

        public override string Action => "analytics_suggested_contact_clicked";
    }
}
