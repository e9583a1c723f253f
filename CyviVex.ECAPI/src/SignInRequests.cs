/*
 * Defines request payloads for meeting lookup, the sign-up and provisioning flow, a disconnect
 * with timeout, notification fetching and timed do-not-disturb. Each class fixes its action string
 * in Action and exposes its parameters as properties serialized under their JsonProperty keys.
 * Classes with no properties send the action alone. The page-navigation requests send back the
 * page the caller was on under old_page.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using CyviVex.ECAPI.Enums;
using CyviVex.ECAPI.Converters;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Derives from DialRequest, so besides target the JSON also carries call_type and hangup_all,
    /// even though the action is lookup_meeting.
    /// </summary>
    public class LookupMeetingRequest : DialRequest
    {
        public override string Action { get { return "lookup_meeting"; } }

        [JsonProperty("target")]
        public string Target { get; set; }
    }

    /// <summary>
    /// Sends the blob under dial_lookup_meeting together with the inherited call_type and
    /// hangup_all keys; the blob is tagged DontLogThis, like the keypad digits.
    /// </summary>
    public class DialLookupMeetingRequest : DialRequest
    {
        public override string Action { get { return "dial_lookup_meeting"; } }

        [JsonProperty("blob"), DontLogThis]
        public string Blob { get; set; }
    }

    /// <summary>
    /// Sends the signout action and carries no parameters.
    /// </summary>
    public class PastaResetRequest : EcapiRequest
    {
        public override string Action { get { return "signout"; } }
    }

    public class PastaEmailRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_email"; } }

        [JsonProperty("email"), SanitiseThis]
        public string Username { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }
    }

    public class PastaResendEmailRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_resend_email"; } }
    }

    public class PastaActivateRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_activate"; } }

        [JsonProperty("code")]
        public string Code { get; set; }
    }

    public class PastaNewUserRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_new_user"; } }

        [JsonProperty("firstname"), SanitiseThis]
        public string FirstName { get; set; }

        [JsonProperty("secondname"), SanitiseThis]
        public string SecondName { get; set; }

        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }
    }

    public class PastaSetPhoneNumberRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_set_phone"; } }

        /// <summary>
        /// Populate combined with DefaultValue("") makes Newtonsoft set Number to an empty string
        /// when phone_number is absent from JSON being read, instead of leaving it null.
        /// </summary>
        [JsonProperty("phone_number", DefaultValueHandling = DefaultValueHandling.Populate), SanitiseThis, DefaultValue("")]
        public string Number { get; set; }
    }

    public class PastaNewOrgRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_new_org"; } }

        [JsonProperty("org_name"), SanitiseThis]
        public string Name { get; set; }
    }

    public class PastaInviteRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_invite"; } }

        /// <summary>
        /// The whole array goes under one emails key, so several addresses travel in a single
        /// request.
        /// </summary>
        [JsonProperty("emails"), SanitiseThis]
        public string[] Emails { get; set; }
    }

    /// <summary>
    /// Sends back the page and user error being cleared, under old_page and old_user_error, along
    /// with the ok flag.
    /// </summary>
    public class PastaClearErrorRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_clear_error"; } }

        [JsonProperty("old_page")]
        public ProvisioningPastaPage Page { get; set; }

        [JsonProperty("old_user_error")]
        public ProvisioningPastaError UserError { get; set; }

        [JsonProperty("ok")]
        public bool Ok { get; set; }
    }

    public class PastaClearLaunchStatus : EcapiRequest
    {
        public override string Action { get { return "pasta_clear_launch_status"; } }
    }

    /// <summary>
    /// PastaNextPage and PastaBack send the same old_page key and differ only in their action.
    /// </summary>
    public class PastaNextPage : EcapiRequest
    {
        public override string Action { get { return "pasta_next_page"; } }

        [JsonProperty("old_page")]
        public ProvisioningPastaPage OldPage { get; set; }
    }

    public class PastaBack : EcapiRequest
    {
        public override string Action { get { return "pasta_back"; } }

        [JsonProperty("old_page")]
        public ProvisioningPastaPage OldPage { get; set; }
    }

    public class PastaRejoinMomRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_rejoin_mom"; } }
    }

    public class PastaABSignUpTestRequest : EcapiRequest
    {
        public override string Action { get { return "pasta_a_b_test"; } }

        [JsonProperty("locale")]
        public string Locale { get; set; }
    }

    /// <summary>
    /// Quiesce and dequiesce carry no fields; their action names start with provisioning_ instead
    /// of pasta_.
    /// </summary>
    public class PastaQuiesceRequest : EcapiRequest
    {
        public override string Action { get { return "provisioning_quiesce"; } }
    }

    public class PastaDequiesceRequest : EcapiRequest
    {
        public override string Action { get { return "provisioning_dequiesce"; } }
    }

    public class EvsipDisconnectRequest : EcapiRequest
    {
        public override string Action { get { return "evsip_disconnect_with_timeout"; } }

        /// <summary>
        /// The initializer makes 30 the value sent when the caller never assigns Seconds; assigning
        /// 0 sends 0, not 30.
        /// </summary>
        [JsonProperty("seconds")]
        public int Seconds { get; set; } = 30;
    }

    public class NotificationsRequest : EcapiRequest
    {
        public override string Action { get { return "notifications"; } }

        /// <summary>
        /// Nullable, so a request can be built without a sequence; ChangeSeq stays null until it is
        /// set.
        /// </summary>
        [JsonProperty("change_seq")]
        public Int64? ChangeSeq { get; set; }

        [JsonProperty("count")]
        public Int64 Count { get; set; }
    }

    public class TimedDNDRequest : EcapiRequest
    {
        public override string Action { get { return "dnd_timed"; } }

        /// <summary>
        /// Written through TimestampConverter rather than Newtonsoft's default DateTime format.
        /// </summary>
        [JsonProperty("end")]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime EndTime { get; set; }
    }

    public class FinishDNDRequest : EcapiRequest
    {
        public override string Action { get { return "dnd_off"; } }
    }
}
