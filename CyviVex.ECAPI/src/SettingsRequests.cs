/*
 * Declares request messages for audio devices, settings, proxy, conference lists, integrations and
 * background images, each deriving from EcapiRequest. Most classes fix their wire action by
 * overriding Action with a string and map their properties to JSON keys through JsonProperty, so
 * Newtonsoft.Json writes them under those names. The settings get, set and unset requests share
 * SettingsRequest, so each carries the same "key" field. Classes such as SettingsClearRequest add
 * no fields of their own and carry just their action.
 */
using Newtonsoft.Json;
using System;
using CyviVex.ECAPI.Enums;
using CyviVex.ECAPI.Converters;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Adds no fields, so the message is only the "ds_refresh_audio" action.
    /// </summary>
    public class RefreshAudioDevicesRequest : EcapiRequest
    {
        public override string Action { get { return "ds_refresh_audio"; } }
    }

    public class ForceAudioOpenRequest : EcapiRequest
    {
        public override string Action { get { return "ds_force_audio_open"; } }

        /// <summary>
        /// Open is a non-nullable bool, so a request built without setting it sends false.
        /// </summary>
        [JsonProperty("open")]
        public bool Open { get; set; }
    }

    public class SetMicGainRequest : EcapiRequest
    {
        public override string Action { get { return "ds_set_mic_gain"; } }

        /// <summary>
        /// No range is checked here, so any int the caller sets is sent as the gain.
        /// </summary>
        [JsonProperty("gain")]
        public int Gain { get; set; }
    }

    public class PlayShortTestTone : EcapiRequest
    {
        public override string Action { get { return "play_short_test_tone"; } }
    }

    /// <summary>
    /// Base for the settings messages; Key names one setting.
    /// </summary>
    public class SettingsRequest : EcapiRequest
    {
        /// <summary>
        /// How the ECAPISettingKey value is written, as a name or a number, depends on the
        /// serializer's settings or converters, not on this class.
        /// </summary>
        [JsonProperty("key")]
        public ECAPISettingKey Key { get; set; }
    }

    /// <summary>
    /// Adds nothing to SettingsRequest, so a get sends only the action and the key.
    /// </summary>
    public class SettingsGetRequest : SettingsRequest
    {
        public override string Action { get { return "settings_get"; } }
    }

    /// <summary>
    /// Like the get request, an unset sends the key with no value.
    /// </summary>
    public class SettingsUnsetRequest : SettingsRequest
    {
        public override string Action { get { return "settings_unset"; } }
    }

    public class SettingsSetRequest : SettingsRequest
    {
        public override string Action { get { return "settings_set"; } }

        /// <summary>
        /// Typed object so any JSON value can be sent; Newtonsoft.Json serialises it by its runtime
        /// type.
        /// </summary>
        [JsonProperty("value")]
        public object Value { get; set; }
    }

    public class SettingsClearRequest : EcapiRequest
    {
        public override string Action { get { return "settings_clear"; } }
    }

    public class SetProxyRequest : EcapiRequest
    {
        public override string Action { get { return "set_proxy"; } }

        /// <summary>
        /// Setting Enabled to false does not clear ProxyUrl or Port; whatever they hold is still
        /// sent.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// The proxy host and port are kept out of logs.
        /// </summary>
        [JsonProperty("proxy_url"), DontLogThis]
        public string ProxyUrl { get; set; }

        [JsonProperty("port"), DontLogThis]
        public int Port { get; set; }

        /// <summary>
        /// Left out of the JSON when null, for example when no stored credentials are used.
        /// </summary>
        [JsonProperty("credentials_id", NullValueHandling = NullValueHandling.Ignore)]
        public string CredentialsID { get; set; }

        /// <summary>
        /// AuthType is a non-nullable enum with no NullValueHandling of its own, so it stays in the
        /// JSON even when CredentialsID is left out.
        /// </summary>
        [JsonProperty("auth_type")]
        public ProxyAuthType AuthType { get; set; }
    }

    public class DismissProxyErrorRequest : EcapiRequest
    {
        public override string Action { get { return "dismiss_proxy_error"; } }

        /// <summary>
        /// Names which ECAPIProxyStatus the dismissal is for.
        /// </summary>
        [JsonProperty("error")]
        public ECAPIProxyStatus Error { get; set; }
    }

    public class KeychainErrorClear : EcapiRequest
    {
        public override string Action { get { return "keychain_error_clear"; } }
    }

    public class BandwidthTest : EcapiRequest
    {
        public override string Action { get { return "bandwidth_test"; } }
    }
    public class SetVirtualBackgroundImageRequest : EcapiRequest
    {
        public override string Action { get { return "account_set_virtual_background"; } }

        /// <summary>
        /// SanitiseThis marks the local file path as user-identifying, as with the URI in the dial
        /// requests.
        /// </summary>
        [JsonProperty("path"), SanitiseThis]
        public string Path { get; set; }
    }

    public class ConferenceDetailOccurrence : EcapiRequest
    {
        public override string Action { get { return "conference_detail_occurrence"; } }

        /// <summary>
        /// Uses "conf_id", as ConferenceDetailUnsubscribeRequest does, while EditConferenceURL and
        /// ConferenceListDetails use "id" for a conference.
        /// </summary>
        [JsonProperty("conf_id")]
        public string ConfId { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }
    }

    public class ConferenceDetailUnsubscribeRequest : EcapiRequest
    {
        public override string Action { get { return "conference_unsubscribe_details"; } }

        [JsonProperty("conf_id")]
        public string ConfId { get; set; }
    }

    /// <summary>
    /// Sends the same "edit_conference_url" action as EditConferenceRequest but names the
    /// conference as "id" rather than "conf_id".
    /// </summary>
    public class EditConferenceURL : EcapiRequest
    {
        public override string Action { get { return "edit_conference_url"; } }

        [JsonProperty("id")]
        public string Id { get; set; }
    }

    public class ConferenceListRequest : EcapiRequest
    {
        public override string Action { get { return "conference_list"; } }

        [JsonProperty("mode")]
        public ECAPIConferenceListMode Mode { get; set; }
    }

    public class ConferenceListDetails : EcapiRequest
    {
        public override string Action { get { return "conference_list_details"; } }

        /// <summary>
        /// Sent under "id", not "conf_id" as in ConferenceDetailOccurrence, even though both
        /// requests also send a locale.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }
    }

    public class ConferenceListSubscribe : EcapiRequest
    {
        public override string Action { get { return "conference_list_subscribe"; } }

        /// <summary>
        /// Start and end of the subscribed range as raw long values; the engine sets their unit and
        /// epoch.
        /// </summary>
        [JsonProperty("start")]
        public long Start { get; set; }

        [JsonProperty("end")]
        public long End { get; set; }
    }

    public class ConferenceListUnsubscribe : EcapiRequest
    {
        public override string Action { get { return "conference_list_unsubscribe"; } }
    }

    public class IntegrationLinkRequest : EcapiRequest
    {
        public override string Action { get { return "integration_link"; } }

        /// <summary>
        /// Selects with an ECAPIIntegration value which integration the link request is for.
        /// </summary>
        [JsonProperty("integration")]
        public ECAPIIntegration Integration { get; set; }
    }

    public class IntegrationSubscribeRequest : EcapiRequest
    {
        /// <summary>
        /// Carries no integration field, unlike IntegrationLinkRequest;
        /// IntegrationUnsubscribeRequest below is its counterpart.
        /// </summary>
        public override string Action { get { return "integration_subscribe"; } }
    }

    public class IntegrationUnsubscribeRequest : EcapiRequest
    {
        public override string Action { get { return "integration_unsubscribe"; } }
    }
    public class SetHomeBackgroundRequest : EcapiRequest
    {
        public override string Action { get { return "account_set_home_background"; } }

        /// <summary>
        /// Has the same shape and the same SanitiseThis tag as SetVirtualBackgroundImageRequest;
        /// only the action string tells the two apart.
        /// </summary>
        [JsonProperty("path"), SanitiseThis]
        public string Path { get; set; }
    }
}
