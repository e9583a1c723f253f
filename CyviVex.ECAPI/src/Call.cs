using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Conversation state held on a call.
    /// </summary>
    public class CallConversation
    {
        /// <summary>
        /// ID of the conversation.
        /// </summary>
        [JsonProperty("conversation_id")]
        public string ConversationId;

        /// <summary>
        /// Indicates whether the conversation is a one to one, group, meet-now, announcement or neighbourhood conversation.
        /// </summary>
        [JsonProperty("type")]
        public ImConversationType Type { get; set; }

        /// <summary>
        /// Unread messages form the chat
        /// </summary>
        [JsonProperty("unread_messages")]
        public int UnreadMessages { get; set; }
    }

    /// <summary>
    /// Call within "calls" state section.
    /// </summary>
    public class Call : LogDifferently
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }
        
        /// <summary>
        /// Parent id - this is populated only when the call is part of a conference.
        /// </summary>
        [JsonProperty("parent")]
        public string ParentId { get; set; }

        /// <summary>
        /// State of the call.
        /// </summary>
        [JsonProperty("state", Required = Required.Always)]
        public ECAPICallState State { get; set; }

        /// <summary>
        /// Call classification.
        /// </summary>
        [JsonProperty("classification", Required = Required.Always)]
        public ECAPICallClassification Classification { get; set; }

        /// <summary>
        /// Conference layout.
        /// </summary>
        [JsonProperty("conference_layout")]
        public ConferenceLayoutEVSIP Layout { get; set; }
        
        /// <summary>
        /// Whether the conference is locked.
        /// </summary>
        [JsonProperty("conference_lock")]
        public bool ConferenceLocked { get; set; }

        /// <summary>
        /// Conference Control (Organiser Policy) Set of Flags
        /// </summary>
        [JsonProperty("conference_control_set")]
        public ConferenceControlSet ConferenceControlSet { get; set; }

        /// <summary>
        /// Whether call has been ignored.
        /// </summary>
        [JsonProperty("ignored", Required = Required.Always)]
        public bool Ignored { get; set; }

		/// <summary>
		/// Change sequence number for participants list
		/// </summary>
		[JsonProperty("participants_change_seq", Required = Required.Always)]
	    public long ParticipantsChangeSeq { get; set; }

        /// <summary>
        /// Why the call has ended, present when call is in the finished state.
        /// </summary>
        [JsonProperty("ended_reason", DefaultValueHandling = DefaultValueHandling.Include)]
        public ECAPICallEndedReason EndedReason { get; set; }

        /// <summary>
        /// Whether presentation/content sharing is available for this call.
        /// </summary>
        [DefaultValue(CallFeatureAvailability.AvailabilityUnknown)]
        [JsonProperty("evsip_pc_availability", DefaultValueHandling = DefaultValueHandling.Include)]
        public CallFeatureAvailability PcAvailability { get; set; }
        
        /// <summary>
        /// Whether video is available for this call.
        /// </summary>
        [DefaultValue(CallFeatureAvailability.AvailabilityUnknown)]
        [JsonProperty("evsip_video_availability", DefaultValueHandling = DefaultValueHandling.Include)]
        public CallFeatureAvailability VideoAvailability { get; set; }
        
        /// <summary>
        /// Flags indicating which actions on this call are permitted for this user.
        /// </summary>
        [DefaultValue(CallPermittedActions.NoPermittedActions)]
        [JsonProperty("evsip_permitted_actions", DefaultValueHandling = DefaultValueHandling.Include)]
        public CallPermittedActions PermittedActions { get; set; }

        /// <summary>
        /// Availability of recording.
        /// </summary>
        [DefaultValue(ECAPIRecordingState.Unavailable)]
        [JsonProperty("recording", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ECAPIRecordingState RecordAvailability {get; set; }

        /// <summary>
        /// Whether call is being recorded.
        /// </summary>
        [JsonProperty("recording_active")]
        public bool RecordingActive { get; set; }

        /// <summary>
        /// Set if all participants in the conference are muted
        /// </summary>
        [JsonProperty("all_muted")]
        public bool AllMuted { get; set; }

        /// <summary>
        /// If enabled, this value indicates UI should call ConferenceOrganiserPolicyUnmuteAll(). If false, the UI should simply be unmuting participants whose client allows unmuting.
        /// </summary>
        [JsonProperty("can_unmute_all")]
        public bool CanUnmuteAll { get; set; }      

        /// <summary>
        /// If enabled, this value indicates UI should call ConferenceOrganiserPolicyMuteAll(). If false, the UI can't mute any other participants.
        /// </summary>
        [JsonProperty("can_mute_all")]
        public bool CanMuteAll { get; set; }                                                                  

        /// <summary>
        /// Indicates whether the conversation is a one to one, group, meet-now, announcement or neighbourhood conversation.
        /// </summary>
        [JsonProperty("conversation")]
        public CallConversation Conversation { get; set; }

        /// <summary>
        /// Indicates message sending in call.
        /// </summary>
        [JsonProperty("supports_chat")]
        public bool SupportsChat { get; set; }

        /// <summary>
        /// Duration of call.
        /// </summary>
        [JsonProperty("call_time")]
        public int CallTime { get; set; }

        /// <summary>
        /// Room title.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }
        
        /// <summary>
        /// Outcome of redirection.
        /// </summary>
        [JsonProperty("redirect_reason")]
        public RedirectReason RedirectReason { get; set; }

        /// <summary>
        /// Display name of call target.
        /// </summary>
        [JsonProperty("target_name")]
        public string TargetName { get; set; }

        /// <summary>
        /// Label of call target.
        /// </summary>
        [JsonProperty("target_label")]
        public string TargetLabel { get; set; }

        /// <summary>
        /// Indicates whether dial info is available for the call.
        /// </summary>
        [JsonProperty("has_dial_info")]
        public bool HasDialInfo { get; set; }

        /// <summary>
        /// The meeting ID of a conference that the call is participating in.
        /// </summary>
        [JsonProperty("conference_id")]
        public string ConferenceId { get; set; }

        /// <summary>
        /// Conference meeting DN, display and use this if we have one, otherwise fall back to id.
        /// </summary>
        [JsonProperty("conference_dn")]
        public string ConferenceDN { get; set; }

        /// <summary>
        /// Conference meeting DN for display and use in UI, display and use this if we have one, otherwise fall back to id.
        /// </summary>
        [JsonProperty("conference_dn_formatted")]
        public string ConferenceDNFormatted { get; set; }

        /// <summary>
        /// Indicates whether phone audio mode is active
        /// </summary>
        [JsonProperty("phone_audio_mode")]
        public bool PhoneAudioMode { get; set; }

        /// <summary>
        /// Allows participant lists to be sorted in a useful way.
        /// </summary>
        [JsonProperty("raised_hand_seq")]
        public long? RaisedHandSeq { get; set; }

        /// <summary>
        /// Indicates whether the UI should be showing a mentor present button for this call
        /// </summary>
        [JsonProperty("is_mom_call")]
        public bool IsMomCall { get; set; }

        /// <summary>
        /// Indicates whether the UI should be showing the add participant button for this call
        /// </summary>
        [JsonProperty("is_ad_hoc_meet_now")]
        public bool IsAdHocMeetNow { get; set; }

        /// <summary>
        /// Private flag for UI only
        /// </summary>
        [JsonProperty("old_display_name_still_loading")]
        public bool OldDisplayNameStillLoading { get; set; }

        /// <summary>
        /// Private flag for UI only
        /// </summary>
        [JsonProperty("old_display_name")]
        public string OldDisplayName { get; set; }

        /// <summary>
        /// Whether to show the quality indicator in the UI
        /// </summary>
        [JsonProperty("show_quality_indicator")]
        public bool ShowQualityIndicator { get; set; }

        /// <summary>
        /// Whether can invite participant
        /// </summary>
        [JsonProperty("can_invite_participant")]
        public bool CanInviteParticipant { get; set; }

        /// <summary>
        /// Indicates the number of stars for call feedback ranking
        /// (between 0 and 5) initialises to 0
        /// </summary>
        [JsonProperty("feedback_stars")]
        public int FeedbackStars { get; set; }

        /// <summary>
        /// The conference state of the local participant.
        /// </summary>
        [JsonProperty("conf_state")]
        public CallConfState ConferenceState { get; set; }

        /// <summary>
        /// Local Rendering Mask
        /// </summary>
        [JsonProperty("local_rendering_mask")]
        public CallLocalRendering LocalRenderingMask { get; set; }

        /// <summary>
        /// Does it have a composition overlay
        /// </summary>
        [JsonProperty("has_composition_overlay")]
        public bool HasCompositionOverlay { get; set; }

        /// <summary>
        /// Type of this call.
        /// </summary>
        [JsonProperty("type", Required = Required.Always)]
        public CallType Type { get; set; }

        /// <summary>
        /// Indicates whether a conference Lobby is active for new call participants, who is responsible
        /// for admission or deadmission, and what state any current lobby queue has.
        /// </summary>
        [JsonProperty("lobby_state")]
        public ECAPICallLobby LobbyState { get; set; }

        /// <summary>
        /// Hangup policy for this call.
        /// </summary>
        [JsonProperty("hangup_policy")]
        public ECAPICallHangupPolicy HangupPolicy { get; set; }

        /// <summary>
        /// Indicates whether the user is in voice or video mode or not in a mode at all for this call
        /// </summary>
        [JsonProperty("mode")]
        public CallMode Mode { get; set; }

        /// <summary>
        /// Self participant
        /// </summary>
        [JsonProperty("self_participant", Required = Required.Always)]
        public CallParticipant SelfParticipant { get; set; }

        /// <summary>
        /// Total number of participants for this call
        /// </summary>
        [JsonProperty("participant_count", Required = Required.Always)]
        public long ParticipantCount { get; set; }

        /// <summary>
        /// Total number of all raised hands for this call
        /// </summary>
        [JsonProperty("participant_raised_hand_count")]
        public long ParticipantRaisedHandCount { get; set; }

        /// <summary>
        /// Indicates that the user should be prompted to enter an external user email address.
        /// This is only done for calls to conferences hosted by third parties or individuals.
        /// </summary>
        [JsonProperty("prompt_for_email")]
        public bool PromptForEmail { get; set; }

        /// <summary>
        /// The email address the user gave in response to the last prompt
        /// </summary>
        [JsonProperty("prompted_email")]
        public string PromptedEmail { get; set; }

        /// <summary>
        /// Whether the user with the client is the organiser of the call.
        /// </summary>
        [JsonProperty("user_is_organiser")]
        public bool UserIsOrganiser { get; set; }

        /// <summary>
        /// Whether participants are being policed for this call
        /// </summary>
        [JsonProperty("policing_state")]
        public PolicingState PolicingState { get; set; }

        /// <summary>
        /// Time of meeting termination at which point it must end.
        /// </summary>
        [JsonProperty("termination_time")]
        public long? TerminationTime { get; set; }

        /// <summary>
        /// Logging string. Very useful for monitoring key information for a call!
        /// </summary>
        public override string LogString => ($"id: {Id}, state: {State}, participants_change_seq: {ParticipantsChangeSeq}");
    }

    /// <summary>
    /// Update to existing participant in call.
    /// </summary>
    public class ParticipantChange
    {
        /// <summary>
        /// Indicates the participant is removed from the call entirely.
        /// </summary>
        [JsonProperty("removed", Required = Required.Always)]
        public bool Removed { get; set; }

		/// <summary>
		/// Storage index holds the storage index of the participant 
		/// (this may change if the list is re-sorted and so cannot be relied on)
		/// </summary>
		[JsonProperty("storage_index")]
	    public long StorageIndex { get; set; }

        /// <summary>
        /// The participant being updated.
        /// </summary>
        [JsonProperty("participant")]
        public CallParticipant Participant { get; set; }
    }

    /// <summary>
    /// Wrapper around the participant change information.
    /// </summary>
    public class ParticipantChangeResponse : LogDifferently
    {
		/// <summary>
		/// Required to track multiple change sequences while continuing to version for ECAPI compatibility
		/// </summary>
		[JsonProperty("change_seq", Required = Required.Always)]
	    public long ChangeSeq {get; set; }

		/// <summary>
		/// Participant changes
		/// </summary>
		[JsonProperty("results", Required = Required.Always)]
	    public List<ParticipantChange> Results { get; set; }

	    /// <summary>
	    /// Logging string.
	    /// </summary>
	    public override string LogString => $"change_seq: {ChangeSeq}, {Results.Count} result(s)";
	}

    /// <summary>
    /// Participant in call.
    /// </summary>
    public class CallParticipant : LogDifferently
    {
        /// <summary>
        /// Id.  Provides some level of stability, helps iOS timers currently but only prevent duplicate instances not removes.
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public long Id { get; set; }

		/// <summary>
		/// Storage index is the index into the change list.  Use this to track participants.
		/// </summary>
		[JsonProperty("storage_index", Required = Required.Always)]
		public long StorageIndex { get; set; }

		/// <summary>
		/// Join order is different from the storage index, it is the time the participant was moved to the inCall
		/// list and therefore time when they logically joined the call. Really for curiosity only, but can be useful.
		/// </summary>
		[JsonProperty("join_order", Required = Required.Always)]
		public long JoinOrder { get; set; }

		/// <summary>
		/// State of participant in the call. May not be fully relevant for CyviVex clients
		/// </summary>
		[JsonProperty("state", Required = Required.Always)]
        public ECAPICallState State { get; set; }

        /// <summary>
        /// Display name of call target.
        /// </summary>
        [DontLogThis]
        [JsonProperty("name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Number of call target. Iffy for CyviVex clients as far as UI should be concerned and also may not always be present.
        /// </summary>
        [DontLogThis]
        [JsonProperty("number")]
        public string Number { get; set; }

        /// <summary>
        /// Label of call target.Iffy for CyviVex clients as far as UI should be concerned and also may not always be present.
        /// </summary>
        [DontLogThis]
        [JsonProperty("label")]
        public string Label { get; set; }

        /// <summary>
        /// Populated for CyviVex participants, unique identifier that should be unique in conjunction with display_name and more 
        /// importantly organisation
        /// </summary>
        [JsonProperty("user_uid")]
        public string UserUid { get; set; }

        /// <summary>
        /// Whether the participant's audio is muted.
        /// </summary>
        [JsonProperty("audio_muted")]
        public bool AudioMuted { get; set; }

        /// <summary>
        /// Whether the UI should show the audio button and allow the audio button to be pressed
        /// </summary>
        [JsonProperty("can_toggle_audio_mute")]
        public bool CanToggleAudioMute { get; set; }

        /// <summary>
        /// Whether the participant has video enabled.
        /// </summary>
        [JsonProperty("video_muted")]
        public bool VideoMuted { get; set; }
        
        /// <summary>
        /// Whether remote mute by a moderator has been applied.
        /// </summary>
        [JsonProperty("remote_muted")]
        public bool RemoteMuted { get; set; }

        /// <summary>
        /// Add a participant-mute icon if we have applied a local mute
        /// </summary>
        [JsonProperty("local_muted")]
        public bool LocalMuted { get; set; }

        /// <summary>
        /// The avatar for this participant, if they are a known CyviVex contact.
        /// </summary>
        [JsonProperty("avatar")]
        public ImAvatar Avatar { get; set; }

        /// <summary>
        /// Whether this participant is the local participant.
        /// </summary>
        [JsonProperty("is_self")]
        public bool IsSelf { get; set; }

        /// <summary>
        /// The conference state of the local participant.
        /// </summary>
        [JsonProperty("conf_state")]
        public CallConfState ConferenceState { get; set; }

        /// <summary>
        /// Built-in or custom role for this call participant
        /// </summary>
        [JsonProperty("call_role")]
        public CallRole CallRole { get; set; }

        /// <summary>
        /// This changes as soon as participant is removed from raised hands list, use this to sort if required.
        /// </summary>
        [JsonProperty("raised_hand_seq")]
        public long? RaiseHandSeq { get; set; }

        /// <summary>
        /// Logging string. Very useful for monitoring key information for a call participant
        /// </summary>
        public override string LogString => ($"id: {Id}, state: {State}");
    }
}
