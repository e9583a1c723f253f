/*
 * Defines the request messages sent to the ECAPI service, one class per operation. Each concrete
 * class overrides Action with a constant operation name and carries its arguments as properties,
 * which Newtonsoft.Json writes under the keys named in their JsonProperty attributes. Requests
 * that target an existing call derive from CallActionRequest, so they also carry "callid". The
 * others derive directly from EcapiRequest. The classes hold no logic: changing a JsonProperty key
 * or an Action string changes what is sent, while renaming the C# member alone does not.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using CyviVex.ECAPI.Enums;
using CyviVex.ECAPI.Converters;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Base for requests that act on one existing call, named by its callid.
    /// </summary>
    public abstract class CallActionRequest : EcapiRequest
    {
        /// <summary>
        /// Left unset, CallId is null; with Newtonsoft.Json's default null handling it is still
        /// written as "callid": null unless the serializer settings ignore nulls.
        /// </summary>
        [JsonProperty("callid")]
        public string CallId { get; set; }
    }

    public class AnswerRequest : CallActionRequest
    {
        /// <summary>
        /// Each class returns the same literal on every read, so one class always maps to exactly
        /// one operation name; every class below follows this pattern.
        /// </summary>
        public override string Action { get { return "answer"; } }
    }

    public class IgnoreRequest : CallActionRequest
    {
        public override string Action { get { return "ignore"; } }
    }

    public class RejectRequest : CallActionRequest
    {
        public override string Action { get { return "reject"; } }
    }

    public class HoldRequest : CallActionRequest
    {
        public override string Action { get { return "hold"; } }
    }

    public class ResumeRequest : CallActionRequest
    {
        public override string Action { get { return "resume"; } }
    }

    public class HangupRequest : CallActionRequest
    {
        public override string Action { get { return "hangup"; } }

        /// <summary>
        /// Hide has no DefaultValueHandling, so false is written as "hide": false rather than
        /// omitted, unlike the flags of MuteRequest.
        /// </summary>
        [JsonProperty("hide")]
        public bool Hide { get; set; }
    }

    /// <summary>
    /// Not a CallActionRequest: the call to answer is sent as "answer" instead of "callid", and
    /// nothing here names the call to hang up.
    /// </summary>
    public class HangupAndAnswerRequest : EcapiRequest
    {
        /// <summary>
        /// The action string combines both steps in one request, so no separate hangup or answer
        /// request is needed for this case.
        /// </summary>
        public override string Action { get { return "hangup_and_answer"; } }

        /// <summary>
        /// The C# name differs from the wire key: ToAnswer is written as "answer", and an unset
        /// value is null.
        /// </summary>
        [JsonProperty("answer")]
        public string ToAnswer { get; set; }
    }

    public class PreMeetingJoinRequest : CallActionRequest
    {
        public override string Action { get { return "pre_meeting_join"; } }

        /// <summary>
        /// Written whether true or false, so an unset PhoneAudioMode sends "phone_audio_mode":
        /// false.
        /// </summary>
        [JsonProperty("phone_audio_mode")]
        public bool PhoneAudioMode { get; set; }

        /// <summary>
        /// DisplayName and Email are passed through as given, with no trimming or validation here;
        /// unset values go out as null.
        /// </summary>
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

    }

    public class SetPhoneAudioMode : CallActionRequest
    {
        /// <summary>
        /// Carries the same "phone_audio_mode" key as PreMeetingJoinRequest, but as its own action
        /// on a call that already exists.
        /// </summary>
        public override string Action { get { return "set_phone_audio_mode"; } }

        [JsonProperty("phone_audio_mode")]
        public bool PhoneAudioMode { get; set; }
    }

    public class RaiseHandRequest : CallActionRequest
    {
        public override string Action { get { return "raise_hand"; } }
    }

    public class LowerHandRequest : CallActionRequest
    {
        public override string Action { get { return "lower_hand"; } }

        /// <summary>
        /// Nullable, so a request can be sent with no partid, which serialises as null.
        /// </summary>
        [JsonProperty("partid")]
        public Int64? PartId { get; set; }
    }

    public class QualityFeedbackRequest : CallActionRequest
    {
        public override string Action { get { return "call_quality_feedback"; } }

        /// <summary>
        /// Quality is not range-checked here; any int, including 0 or a negative value, is sent as
        /// given.
        /// </summary>
        [JsonProperty("quality")]
        public int Quality { get; set; }
    }

    public class RecoupHostLicenceRequest : CallActionRequest
    {
        public override string Action { get { return "recoup_host_licence"; } }
    }

    public class ParticipantChangesRequest : CallActionRequest
    {
        /// <summary>
        /// ChangeSeq is not nullable, so a request built without setting it asks from sequence 0.
        /// </summary>
        public override string Action { get { return "participant_changes"; } }

        /// <summary>
        /// Sequence number of the last participant change the client has seen.
        /// </summary>
        [JsonProperty("change_seq")]
        public Int64 ChangeSeq { get; set; }
    }

    /// <summary>
    /// Only the first screen's resolution is reported, whatever ScreensAttached says.
    /// </summary>
    public class ReportScreensRequest : EcapiRequest
    {
        public override string Action { get { return "vm_screens_info"; } }

        /// <summary>
        /// ScreensAttached is set independently of the resolution fields, for example 2 screens
        /// with only one width and height pair.
        /// </summary>
        [JsonProperty("screens_attached")]
        public int ScreensAttached { get; set; }

        [JsonProperty("resolution1_width")]
        public int Resolution1Width { get; set; }

        [JsonProperty("resolution1_height")]
        public int Resolution1Height { get; set; }
    }

    public class InternalLayoutRequest : EcapiRequest
    {
        public override string Action { get { return "internal_layout"; } }

        /// <summary>
        /// Display is a free string passed through unchanged; this class gives no list of accepted
        /// values.
        /// </summary>
        [JsonProperty("display")]
        public string Display { get; set; }
    }

    public class ManageAccountRequest : EcapiRequest
    {
        /// <summary>
        /// Carries no argument beyond the action name; the same holds for the billing,
        /// conference-management and new-conference requests below.
        /// </summary>
        public override string Action { get { return "manage_account"; } }
    }

    public class ManageBillingRequest : EcapiRequest
    {
        /// <summary>
        /// The "_url" suffix on this and the following action names is part of the wire value and
        /// must be kept exactly.
        /// </summary>
        public override string Action { get { return "manage_billing_url"; } }
    }

    public class UpgradeBillingRequest : EcapiRequest
    {
        public override string Action { get { return "upgrade_billing_url"; } }
    }

    public class ManageConferencesRequest : EcapiRequest
    {
        public override string Action { get { return "manage_conferences"; } }
    }

    public class ConferenceMeetNow : EcapiRequest
    {
        public override string Action { get { return "conference_meet_now"; } }

        /// <summary>
        /// Locale is sent as given, with no format check; null is written when it is not set.
        /// </summary>
        [JsonProperty("locale")]
        public string Locale { get; set; }

        /// <summary>
        /// HangupAll defaults to false and is still written, because no DefaultValueHandling is set
        /// on it.
        /// </summary>
        [JsonProperty("hangup_all")]
        public bool HangupAll { get; set; }
    }

    public class NewConferenceRequest : EcapiRequest
    {
        public override string Action { get { return "add_conference_url"; } }
    }

    public class EditConferenceRequest : EcapiRequest
    {
        /// <summary>
        /// Only the action name and ConfId are sent; there is no callid, since this derives from
        /// EcapiRequest.
        /// </summary>
        public override string Action { get { return "edit_conference_url"; } }
        /// <summary>
        /// A public field rather than a property; Newtonsoft.Json still serialises it because of
        /// the JsonProperty attribute.
        /// </summary>
        [JsonProperty("conf_id")]
        public string ConfId;
    }

    public class ConferenceDialInfoRequest : CallActionRequest
    {
        /// <summary>
        /// The dial-info request and the ensure variant below differ only in their action string;
        /// both need CallId.
        /// </summary>
        public override string Action { get { return "conference_dial_info"; } }
    }

    public class ConferenceEnsureDialInfoRequest : CallActionRequest
    {
        public override string Action { get { return "conference_ensure_dial_info"; } }
    }

    public class SelectCameraRequest : EcapiRequest
    {
        public override string Action { get { return "ds_camera_select"; } }

        /// <summary>
        /// The three device-select requests share the "id" key and differ only in action name; the
        /// id string is passed through unchanged.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
    }

    public class SelectMicrophoneRequest : EcapiRequest
    {
        public override string Action { get { return "ds_microphone_select"; } }

        [JsonProperty("id")]
        public string Id { get; set; }
    }

    public class SelectSpeakerRequest : EcapiRequest
    {
        public override string Action { get { return "ds_speaker_select"; } }

        [JsonProperty("id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Base for the audio and video mute messages. With DefaultValueHandling.Ignore, a false flag
    /// is left out of the JSON. Set On to mute or Off to unmute; with neither set, neither key is
    /// sent. With both set, both keys are sent.
    /// </summary>
    public class MuteRequest : EcapiRequest
    {
        [JsonProperty("on", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool On { get; set; }

        [JsonProperty("off", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Off { get; set; }
    }

    public class MuteAudioRequest : MuteRequest
    {
        /// <summary>
        /// Inherits On and Off; for example, On = true with Off left false writes only "on": true
        /// besides the base fields.
        /// </summary>
        public override string Action { get { return "audio_mute"; } }
    }

    public class MuteVideoRequest : MuteRequest
    {
        /// <summary>
        /// Same flags as audio mute, so the same rules for neither or both flags apply to video.
        /// </summary>
        public override string Action { get { return "video_mute"; } }
    }

    public class SystemMicMuteRequest : EcapiRequest
    {
        public override string Action { get { return "system_mic_mute"; } }

        /// <summary>
        /// Muted is written both when true and when false, so each request states the wanted system
        /// mute state outright.
        /// </summary>
        [JsonProperty("muted")]
        public bool Muted { get; set; }
    }

    public class SystemSpeakerMuteRequest : EcapiRequest
    {
        public override string Action { get { return "system_speaker_mute"; } }

        /// <summary>
        /// Mirrors SystemMicMuteRequest for the speaker, with the same always-written Muted flag.
        /// </summary>
        [JsonProperty("muted")]
        public bool Muted { get; set; }
    }

    public class SharePcRequest : EcapiRequest
    {
        /// <summary>
        /// Takes no call id or argument; only the action name identifies the request.
        /// </summary>
        public override string Action { get { return "share_pc"; } }
    }

    public class StartRecordingRequest : CallActionRequest
    {
        /// <summary>
        /// Start and stop recording both act on the call named by CallId and carry nothing else.
        /// </summary>
        public override string Action { get { return "start_recording"; } }
    }

    public class StopRecordingRequest : CallActionRequest
    {
        public override string Action { get { return "stop_recording"; } }
    }

    public class StartTransferRequest : CallActionRequest
    {
        /// <summary>
        /// The transfer pair, like the conference create and add requests below, sends only the
        /// callid of the call it acts on.
        /// </summary>
        public override string Action { get { return "start_transfer"; } }
    }

    public class CompleteTransferRequest : CallActionRequest
    {
        public override string Action { get { return "complete_transfer"; } }
    }

    public class CreateConferenceRequest : CallActionRequest
    {
        public override string Action { get { return "create_conference"; } }
    }

    public class AddToConferenceRequest : CallActionRequest
    {
        public override string Action { get { return "add_to_conference"; } }
    }

    public class AddNewParticipantRequest : CallActionRequest
    {
        public override string Action { get { return "add_participant"; } }
    }

    public class MuteParticipantRequest : CallActionRequest
    {
        public override string Action { get { return "mute_participant"; } }

        /// <summary>
        /// Participant ids are 64-bit. The same partid field is used by unmute, kick, promote and
        /// demote.
        /// </summary>
        [JsonProperty("partid")]
        public Int64 PartId { get; set; }
    }

    public class UnmuteParticipantRequest : CallActionRequest
    {
        public override string Action { get { return "unmute_participant"; } }

        /// <summary>
        /// Not nullable, unlike LowerHandRequest.PartId, so leaving it unset sends partid 0 rather
        /// than null.
        /// </summary>
        [JsonProperty("partid")]
        public Int64 PartId { get; set; }
    }

    public class KickParticipantRequest : CallActionRequest
    {
        public override string Action { get { return "kick_participant"; } }

        /// <summary>
        /// Same 64-bit partid key as mute and unmute; the participant is picked by PartId within
        /// the call named by CallId.
        /// </summary>
        [JsonProperty("partid")]
        public Int64 PartId { get; set; }
    }

    public class LockConferenceRequest : CallActionRequest
    {
        /// <summary>
        /// Lock, unlock and end conference need only the callid and carry no other fields.
        /// </summary>
        public override string Action { get { return "lock_conference"; } }
    }

    public class UnlockConferenceRequest : CallActionRequest
    {
        public override string Action { get { return "unlock_conference"; } }
    }

    public class EndConferenceRequest : CallActionRequest
    {
        public override string Action { get { return "end_conference"; } }
    }

    public class PromoteParticipantRequest : CallActionRequest
    {
        public override string Action { get { return "make_presenter"; } }

        /// <summary>
        /// The action names make_presenter and unmake_presenter differ from the class names; keep
        /// the strings when renaming classes.
        /// </summary>
        [JsonProperty("partid")]
        public Int64 PartId { get; set; }
    }

    public class DemoteParticipantRequest : CallActionRequest
    {
        public override string Action { get { return "unmake_presenter"; } }

        [JsonProperty("partid")]
        public Int64 PartId { get; set; }
    }

    public class MuteAllRequest : CallActionRequest
    {
        /// <summary>
        /// Mute all and unmute all target every participant of the call, so they carry no partid.
        /// </summary>
        public override string Action { get { return "mute_all"; } }
    }

    public class UnmuteAllRequest : CallActionRequest
    {
        public override string Action { get { return "unmute_all"; } }
    }

    public class ChangeLayoutRequest : EcapiRequest
    {
        public override string Action { get { return "change_layout"; } }

        /// <summary>
        /// The enum is serialised in whatever form the ECAPI enum setup gives it, so renaming its
        /// members can change the wire value.
        /// </summary>
        [JsonProperty("layout")]
        public ConferenceLayoutEVSIP Layout { get; set; }
    }

    /// <summary>
    /// Acts on an existing call and passes a locale for the invitation options.
    /// </summary>
    public class ConferenceInviteOptionsRequest : CallActionRequest
    {
        public override string Action { get { return "conference_invite_options"; } }

        /// <summary>
        /// Locale is optional in the sense that null is written when unset; the class adds only
        /// this field to CallId.
        /// </summary>
        [JsonProperty("locale")]
        public string Locale { get; set; }
    }
}
