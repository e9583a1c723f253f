/*
 * Defines the request payloads for placing calls and pressing keypad digits. Each class fixes its
 * action string in Action and exposes its parameters as properties, whose JsonProperty names
 * become the JSON keys. DialRequest gathers the call type and hang-up flag shared by several dial
 * targets, so each of its subclasses adds only the field that names its own target.
 */
using Newtonsoft.Json;
using System;
using CyviVex.ECAPI.Enums;
using CyviVex.ECAPI.Converters;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Carries the same call_type and hangup_all keys as DialRequest but derives from EcapiRequest
    /// directly, with the target given as an ECAPINumber under "number".
    /// </summary>
    public class DialNumberRequest : EcapiRequest
    {
        public override string Action { get { return "dial"; } }

        [JsonProperty("number")]
        public ECAPINumber Number { get; set; }

        [JsonProperty("call_type")]
        public CallType Type { get; set; }

        [JsonProperty("hangup_all")]
        public bool HangupAll { get; set; }

        /// <summary>
        /// Returns true only when other is this same instance, so two distinct requests never compare
        /// equal and a collection cannot treat one as a duplicate of another.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }
    }

    /// <summary>
    /// Subclasses that do not override Action send "dial", so DialUserUidRequest,
    /// DialConferenceRequest and DialConferenceDNRequest all share one action and differ only in
    /// which target key appears in the JSON.
    /// </summary>
    public abstract class DialRequest : EcapiRequest
    {
        public override string Action { get { return "dial"; } }

        [JsonProperty("call_type")]
        public CallType Type { get; set; }

        [JsonProperty("hangup_all")]
        public bool HangupAll { get; set; }
    }

    public class DialDigitsRequest : EcapiRequest
    {
        public override string Action { get { return "keypad"; } }

        [JsonProperty("digits"), DontLogThis]
        public string Digits { get; set; }
    }

    public class DialUriRequest : DialRequest
    {
        /// <summary>
        /// Overrides the inherited "dial" action, so a URI dial goes out as "dial_uri" while still
        /// carrying call_type and hangup_all.
        /// </summary>
        public override string Action { get { return "dial_uri"; } }
        [JsonProperty("uri"), SanitiseThis]
        public string Uri { get; set; }
    }

    public class DialUserUidRequest : DialRequest
    {
        [JsonProperty("user_uid")]
        public string UserUid { get; set; }
    }

    public class DialConferenceRequest : DialRequest
    {
        [JsonProperty("scheduled_conference")]
        public string ConferenceId { get; set; }
    }

    public class DialConferenceDNRequest : DialRequest
    {
        [JsonProperty("scheduled_conference_dn"), SanitiseThis]
        public string ConferenceDN { get; set; }
    }

    public class DialVVMRequest : EcapiRequest
    {
        public override string Action { get { return "dial_vvm"; } }
    }

    /// <summary>
    /// Based on ImConversationRequest rather than EcapiRequest, and names the callee by
    /// member_index instead of by a number or URI.
    /// </summary>
    public class DialMemberRequest : ImConversationRequest
    {
        public override string Action { get { return "dial_member"; } }

        [JsonProperty("member_index")]
        public int MemberIndex { get; set; }

        [JsonProperty("call_type")]
        public CallType Type { get; set; }

        [JsonProperty("hangup_all")]
        public bool HangupAll { get; set; }
    }

    public class ChangeMailboxGreetingRequest : EcapiRequest
    {
        public override string Action { get { return "change_mailbox_greeting"; } }
    }
}
