namespace Breeze2.Strings {
    internal partial class CyviVex {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CyviVex() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Breeze2.Strings.CyviVex", typeof(CyviVex).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string av_error_videoNotWorking_pip_text {
            get {
                return ResourceManager.GetString("av_error_videoNotWorking_pip_text", resourceCulture);
            }
        }
        
        internal static string av_error_videoNotWorking_text {
            get {
                return ResourceManager.GetString("av_error_videoNotWorking_text", resourceCulture);
            }
        }

        internal static string av_error_videoNotWorking_title {
            get {
                return ResourceManager.GetString("av_error_videoNotWorking_title", resourceCulture);
            }
        }

        internal static string av_error_virtualBackgroundsDisabled_text {
            get {
                return ResourceManager.GetString("av_error_virtualBackgroundsDisabled_text", resourceCulture);
            }
        }

        internal static string av_settings_audio_input {
            get {
                return ResourceManager.GetString("av_settings_audio_input", resourceCulture);
            }
        }

        internal static string av_settings_audio_output {
            get {
                return ResourceManager.GetString("av_settings_audio_output", resourceCulture);
            }
        }

        internal static string av_settings_audio_sameAsSystem {
            get {
                return ResourceManager.GetString("av_settings_audio_sameAsSystem", resourceCulture);
            }
        }

        internal static string av_settings_audioSameAsSystem_option {
            get {
                return ResourceManager.GetString("av_settings_audioSameAsSystem_option", resourceCulture);
            }
        }

        internal static string av_settings_background_alwaysUse_checkbox {
            get {
                return ResourceManager.GetString("av_settings_background_alwaysUse_checkbox", resourceCulture);
            }
        }
        
        internal static string av_settings_background_imageAdd_button {
            get {
                return ResourceManager.GetString("av_settings_background_imageAdd_button", resourceCulture);
            }
        }

        internal static string av_settings_background_imageRemove_button {
            get {
                return ResourceManager.GetString("av_settings_background_imageRemove_button", resourceCulture);
            }
        }

        internal static string av_settings_background_initialising_text {
            get {
                return ResourceManager.GetString("av_settings_background_initialising_text", resourceCulture);
            }
        }

        internal static string av_settings_background_initialising_title {
            get {
                return ResourceManager.GetString("av_settings_background_initialising_title", resourceCulture);
            }
        }

        internal static string av_settings_background_notSupported_description {
            get {
                return ResourceManager.GetString("av_settings_background_notSupported_description", resourceCulture);
            }
        }

        internal static string av_settings_background_option_blurred {
            get {
                return ResourceManager.GetString("av_settings_background_option_blurred", resourceCulture);
            }
        }

        internal static string av_settings_background_option_off {
            get {
                return ResourceManager.GetString("av_settings_background_option_off", resourceCulture);
            }
        }

        internal static string av_settings_background_cyvivexImageLibrary_linkText {
            get {
                return ResourceManager.GetString("av_settings_background_cyvivexImageLibrary_linkText", resourceCulture);
            }
        }

        internal static string av_settings_background_systemRequirements_button {
            get {
                return ResourceManager.GetString("av_settings_background_systemRequirements_button", resourceCulture);
            }
        }

        internal static string av_settings_background_title {
            get {
                return ResourceManager.GetString("av_settings_background_title", resourceCulture);
            }
        }

        internal static string av_settings_background_tooSmall_description {
            get {
                return ResourceManager.GetString("av_settings_background_tooSmall_description", resourceCulture);
            }
        }

        internal static string av_settings_background_tooSmall_title {
            get {
                return ResourceManager.GetString("av_settings_background_tooSmall_title", resourceCulture);
            }
        }
        
        internal static string av_settings_background_tooSmall2_description {
            get {
                return ResourceManager.GetString("av_settings_background_tooSmall2_description", resourceCulture);
            }
        }

        internal static string av_settings_devices_title {
            get {
                return ResourceManager.GetString("av_settings_devices_title", resourceCulture);
            }
        }

        internal static string av_settings_noCamera {
            get {
                return ResourceManager.GetString("av_settings_noCamera", resourceCulture);
            }
        }

        internal static string av_settings_noDevices {
            get {
                return ResourceManager.GetString("av_settings_noDevices", resourceCulture);
            }
        }

        internal static string av_settings_noMicrophone {
            get {
                return ResourceManager.GetString("av_settings_noMicrophone", resourceCulture);
            }
        }

        internal static string av_settings_noSpeakers {
            get {
                return ResourceManager.GetString("av_settings_noSpeakers", resourceCulture);
            }
        }

        internal static string av_settings_playingTestSound_button {
            get {
                return ResourceManager.GetString("av_settings_playingTestSound_button", resourceCulture);
            }
        }

        internal static string av_settings_playTestSound_button {
            get {
                return ResourceManager.GetString("av_settings_playTestSound_button", resourceCulture);
            }
        }

        internal static string av_settings_video_input {
            get {
                return ResourceManager.GetString("av_settings_video_input", resourceCulture);
            }
        }

        internal static string av_settings_window_title {
            get {
                return ResourceManager.GetString("av_settings_window_title", resourceCulture);
            }
        }

        internal static string avatar_addAvatar_title {
            get {
                return ResourceManager.GetString("avatar_addAvatar_title", resourceCulture);
            }
        }

        internal static string avatar_changeAvatar_title {
            get {
                return ResourceManager.GetString("avatar_changeAvatar_title", resourceCulture);
            }
        }

        internal static string avatar_menuOption_remove {
            get {
                return ResourceManager.GetString("avatar_menuOption_remove", resourceCulture);
            }
        }

        internal static string avatar_outOfMemory_text {
            get {
                return ResourceManager.GetString("avatar_outOfMemory_text", resourceCulture);
            }
        }

        internal static string avatar_outOfMemory_title {
            get {
                return ResourceManager.GetString("avatar_outOfMemory_title", resourceCulture);
            }
        }

        internal static string avatar_save_button {
            get {
                return ResourceManager.GetString("avatar_save_button", resourceCulture);
            }
        }

        internal static string avatar_unsupportedFormat_text {
            get {
                return ResourceManager.GetString("avatar_unsupportedFormat_text", resourceCulture);
            }
        }

        internal static string avatar_unsupportedFormat_title {
            get {
                return ResourceManager.GetString("avatar_unsupportedFormat_title", resourceCulture);
            }
        }

        internal static string basicPlanUpgrade_details {
            get {
                return ResourceManager.GetString("basicPlanUpgrade_details", resourceCulture);
            }
        }

        internal static string basicPlanUpgrade_details_home {
            get {
                return ResourceManager.GetString("basicPlanUpgrade_details_home", resourceCulture);
            }
        }

        internal static string basicPlanUpgrade_title {
            get {
                return ResourceManager.GetString("basicPlanUpgrade_title", resourceCulture);
            }
        }

        internal static string call_addParticipant_button {
            get {
                return ResourceManager.GetString("call_addParticipant_button", resourceCulture);
            }
        }

        internal static string call_addParticipant_short_button {
            get {
                return ResourceManager.GetString("call_addParticipant_short_button", resourceCulture);
            }
        }

        internal static string call_addParticipant_title {
            get {
                return ResourceManager.GetString("call_addParticipant_title", resourceCulture);
            }
        }

        internal static string call_addToCall_button {
            get {
                return ResourceManager.GetString("call_addToCall_button", resourceCulture);
            }
        }

        internal static string call_audio_label {
            get {
                return ResourceManager.GetString("call_audio_label", resourceCulture);
            }
        }

        internal static string call_audioOption_automatic {
            get {
                return ResourceManager.GetString("call_audioOption_automatic", resourceCulture);
            }
        }

        internal static string call_audioOption_bluetooth {
            get {
                return ResourceManager.GetString("call_audioOption_bluetooth", resourceCulture);
            }
        }

        internal static string call_audioOption_handset {
            get {
                return ResourceManager.GetString("call_audioOption_handset", resourceCulture);
            }
        }

        internal static string call_audioOption_headphones {
            get {
                return ResourceManager.GetString("call_audioOption_headphones", resourceCulture);
            }
        }

        internal static string call_audioOption_headset {
            get {
                return ResourceManager.GetString("call_audioOption_headset", resourceCulture);
            }
        }

        internal static string call_audioOption_speaker {
            get {
                return ResourceManager.GetString("call_audioOption_speaker", resourceCulture);
            }
        }

        internal static string call_av_settings_menuOption {
            get {
                return ResourceManager.GetString("call_av_settings_menuOption", resourceCulture);
            }
        }

        internal static string call_background_turnOff_tooltip {
            get {
                return ResourceManager.GetString("call_background_turnOff_tooltip", resourceCulture);
            }
        }

        internal static string call_background_turnOn_tooltip {
            get {
                return ResourceManager.GetString("call_background_turnOn_tooltip", resourceCulture);
            }
        }

        internal static string call_caller_unknown {
            get {
                return ResourceManager.GetString("call_caller_unknown", resourceCulture);
            }
        }

        internal static string call_caller_voicemail {
            get {
                return ResourceManager.GetString("call_caller_voicemail", resourceCulture);
            }
        }

        internal static string call_caller_withheld {
            get {
                return ResourceManager.GetString("call_caller_withheld", resourceCulture);
            }
        }

        internal static string call_calling {
            get {
                return ResourceManager.GetString("call_calling", resourceCulture);
            }
        }

        internal static string call_chatButton {
            get {
                return ResourceManager.GetString("call_chatButton", resourceCulture);
            }
        }

        internal static string call_conferenceFreemiumTimeout {
            get {
                return ResourceManager.GetString("call_conferenceFreemiumTimeout", resourceCulture);
            }
        }

        internal static string call_dialInNumbers_menu {
            get {
                return ResourceManager.GetString("call_dialInNumbers_menu", resourceCulture);
            }
        }

        internal static string call_end_button {
            get {
                return ResourceManager.GetString("call_end_button", resourceCulture);
            }
        }

        internal static string call_end_button_long {
            get {
                return ResourceManager.GetString("call_end_button_long", resourceCulture);
            }
        }

        internal static string call_ended {
            get {
                return ResourceManager.GetString("call_ended", resourceCulture);
            }
        }

        internal static string call_ended_conference {
            get {
                return ResourceManager.GetString("call_ended_conference", resourceCulture);
            }
        }

        internal static string call_ended_hostOverage {
            get {
                return ResourceManager.GetString("call_ended_hostOverage", resourceCulture);
            }
        }

        internal static string call_ended_removed {
            get {
                return ResourceManager.GetString("call_ended_removed", resourceCulture);
            }
        }

        internal static string call_endMeeting_button {
            get {
                return ResourceManager.GetString("call_endMeeting_button", resourceCulture);
            }
        }

        internal static string call_endMeeting_confirm {
            get {
                return ResourceManager.GetString("call_endMeeting_confirm", resourceCulture);
            }
        }

        internal static string call_endMeeting_text {
            get {
                return ResourceManager.GetString("call_endMeeting_text", resourceCulture);
            }
        }

        internal static string call_endMeeting_title {
            get {
                return ResourceManager.GetString("call_endMeeting_title", resourceCulture);
            }
        }

        internal static string call_expandWindow_tooltip {
            get {
                return ResourceManager.GetString("call_expandWindow_tooltip", resourceCulture);
            }
        }

        internal static string call_externalUser_label {
            get {
                return ResourceManager.GetString("call_externalUser_label", resourceCulture);
            }
        }

        internal static string call_fail_no_media {
            get {
                return ResourceManager.GetString("call_fail_no_media", resourceCulture);
            }
        }

        internal static string call_failed_busy {
            get {
                return ResourceManager.GetString("call_failed_busy", resourceCulture);
            }
        }

        internal static string call_failed_denied {
            get {
                return ResourceManager.GetString("call_failed_denied", resourceCulture);
            }
        }

        internal static string call_failed_disconnected {
            get {
                return ResourceManager.GetString("call_failed_disconnected", resourceCulture);
            }
        }

        internal static string call_failed_full {
            get {
                return ResourceManager.GetString("call_failed_full", resourceCulture);
            }
        }

        internal static string call_failed_full_upgradeable {
            get {
                return ResourceManager.GetString("call_failed_full_upgradeable", resourceCulture);
            }
        }

        internal static string call_failed_local_disconnected {
            get {
                return ResourceManager.GetString("call_failed_local_disconnected", resourceCulture);
            }
        }

        internal static string call_failed_no_answer {
            get {
                return ResourceManager.GetString("call_failed_no_answer", resourceCulture);
            }
        }

        internal static string call_failed_no_media {
            get {
                return ResourceManager.GetString("call_failed_no_media", resourceCulture);
            }
        }

        internal static string call_failed_ongoing {
            get {
                return ResourceManager.GetString("call_failed_ongoing", resourceCulture);
            }
        }

        internal static string call_failed_rejected {
            get {
                return ResourceManager.GetString("call_failed_rejected", resourceCulture);
            }
        }

        internal static string call_failed_remote_disconnected {
            get {
                return ResourceManager.GetString("call_failed_remote_disconnected", resourceCulture);
            }
        }

        internal static string call_failed_unable_to_create_meeting {
            get {
                return ResourceManager.GetString("call_failed_unable_to_create_meeting", resourceCulture);
            }
        }

        internal static string call_failed_unavailable {
            get {
                return ResourceManager.GetString("call_failed_unavailable", resourceCulture);
            }
        }

        internal static string call_farEndVideoStatus_cameraOff {
            get {
                return ResourceManager.GetString("call_farEndVideoStatus_cameraOff", resourceCulture);
            }
        }

        internal static string call_farEndVideoStatus_noVideo {
            get {
                return ResourceManager.GetString("call_farEndVideoStatus_noVideo", resourceCulture);
            }
        }

        internal static string call_fullscreen_button {
            get {
                return ResourceManager.GetString("call_fullscreen_button", resourceCulture);
            }
        }

        internal static string call_fullscreenExit_button {
            get {
                return ResourceManager.GetString("call_fullscreenExit_button", resourceCulture);
            }
        }

        internal static string call_handLower_button {
            get {
                return ResourceManager.GetString("call_handLower_button", resourceCulture);
            }
        }

        internal static string call_handRaise_button {
            get {
                return ResourceManager.GetString("call_handRaise_button", resourceCulture);
            }
        }

        internal static string call_handRaised_plural_text {
            get {
                return ResourceManager.GetString("call_handRaised_plural_text", resourceCulture);
            }
        }

        internal static string call_handRaised_text {
            get {
                return ResourceManager.GetString("call_handRaised_text", resourceCulture);
            }
        }

        internal static string call_handRaised_tooltip {
            get {
                return ResourceManager.GetString("call_handRaised_tooltip", resourceCulture);
            }
        }

        internal static string call_hangUp_conference {
            get {
                return ResourceManager.GetString("call_hangUp_conference", resourceCulture);
            }
        }

        internal static string call_hide_dialpad_button {
            get {
                return ResourceManager.GetString("call_hide_dialpad_button", resourceCulture);
            }
        }

        internal static string call_hideToolbar_mobile_tooltip {
            get {
                return ResourceManager.GetString("call_hideToolbar_mobile_tooltip", resourceCulture);
            }
        }

        internal static string call_incall_meeting_time {
            get {
                return ResourceManager.GetString("call_incall_meeting_time", resourceCulture);
            }
        }

        internal static string call_incall_meeting_title {
            get {
                return ResourceManager.GetString("call_incall_meeting_title", resourceCulture);
            }
        }

        internal static string call_incall_meetingSpotlight_time {
            get {
                return ResourceManager.GetString("call_incall_meetingSpotlight_time", resourceCulture);
            }
        }

        internal static string call_incall_meetingSpotlight_title {
            get {
                return ResourceManager.GetString("call_incall_meetingSpotlight_title", resourceCulture);
            }
        }

        internal static string call_incall_time {
            get {
                return ResourceManager.GetString("call_incall_time", resourceCulture);
            }
        }

        internal static string call_incall_video_time {
            get {
                return ResourceManager.GetString("call_incall_video_time", resourceCulture);
            }
        }

        internal static string call_incall_voice_time {
            get {
                return ResourceManager.GetString("call_incall_voice_time", resourceCulture);
            }
        }

        internal static string call_incoming_answer_button {
            get {
                return ResourceManager.GetString("call_incoming_answer_button", resourceCulture);
            }
        }

        internal static string call_incoming_endAndAnswer_button {
            get {
                return ResourceManager.GetString("call_incoming_endAndAnswer_button", resourceCulture);
            }
        }

        internal static string call_incoming_endCallAndAnswer_button {
            get {
                return ResourceManager.GetString("call_incoming_endCallAndAnswer_button", resourceCulture);
            }
        }

        internal static string call_incoming_forwardedFrom {
            get {
                return ResourceManager.GetString("call_incoming_forwardedFrom", resourceCulture);
            }
        }

        internal static string call_incoming_ignore_button {
            get {
                return ResourceManager.GetString("call_incoming_ignore_button", resourceCulture);
            }
        }

        internal static string call_incoming_ignore_tooltip {
            get {
                return ResourceManager.GetString("call_incoming_ignore_tooltip", resourceCulture);
            }
        }

        internal static string call_incoming_reject_button {
            get {
                return ResourceManager.GetString("call_incoming_reject_button", resourceCulture);
            }
        }

        internal static string call_incoming_toHuntGroup {
            get {
                return ResourceManager.GetString("call_incoming_toHuntGroup", resourceCulture);
            }
        }

        internal static string call_incoming_video_title {
            get {
                return ResourceManager.GetString("call_incoming_video_title", resourceCulture);
            }
        }

        internal static string call_incoming_voice_title {
            get {
                return ResourceManager.GetString("call_incoming_voice_title", resourceCulture);
            }
        }

        internal static string call_inMeetingChatWarning {
            get {
                return ResourceManager.GetString("call_inMeetingChatWarning", resourceCulture);
            }
        }

        internal static string call_inviteParticipants_button {
            get {
                return ResourceManager.GetString("call_inviteParticipants_button", resourceCulture);
            }
        }

        internal static string call_joining {
            get {
                return ResourceManager.GetString("call_joining", resourceCulture);
            }
        }

        internal static string call_keypad_button {
            get {
                return ResourceManager.GetString("call_keypad_button", resourceCulture);
            }
        }

        internal static string call_kickParticipant_remove_button {
            get {
                return ResourceManager.GetString("call_kickParticipant_remove_button", resourceCulture);
            }
        }

        internal static string call_kickParticipant_text {
            get {
                return ResourceManager.GetString("call_kickParticipant_text", resourceCulture);
            }
        }

        internal static string call_kickParticipant_title {
            get {
                return ResourceManager.GetString("call_kickParticipant_title", resourceCulture);
            }
        }

        internal static string call_layout_button {
            get {
                return ResourceManager.GetString("call_layout_button", resourceCulture);
            }
        }

        internal static string call_layout_equalPanes {
            get {
                return ResourceManager.GetString("call_layout_equalPanes", resourceCulture);
            }
        }

        internal static string call_layout_speakerOnly {
            get {
                return ResourceManager.GetString("call_layout_speakerOnly", resourceCulture);
            }
        }

        internal static string call_layout_speakerWithStrip {
            get {
                return ResourceManager.GetString("call_layout_speakerWithStrip", resourceCulture);
            }
        }

        internal static string call_lock_locked_description {
            get {
                return ResourceManager.GetString("call_lock_locked_description", resourceCulture);
            }
        }

        internal static string call_lock_unlocked_description {
            get {
                return ResourceManager.GetString("call_lock_unlocked_description", resourceCulture);
            }
        }

        internal static string call_meetingEnd_button {
            get {
                return ResourceManager.GetString("call_meetingEnd_button", resourceCulture);
            }
        }

        internal static string call_meetingLeave_button {
            get {
                return ResourceManager.GetString("call_meetingLeave_button", resourceCulture);
            }
        }

        internal static string call_meetingLock_button {
            get {
                return ResourceManager.GetString("call_meetingLock_button", resourceCulture);
            }
        }

        internal static string call_meetingUnlock_button {
            get {
                return ResourceManager.GetString("call_meetingUnlock_button", resourceCulture);
            }
        }

        internal static string call_menu_cameraOff {
            get {
                return ResourceManager.GetString("call_menu_cameraOff", resourceCulture);
            }
        }

        internal static string call_menu_title {
            get {
                return ResourceManager.GetString("call_menu_title", resourceCulture);
            }
        }

        internal static string call_mergeCalls_button {
            get {
                return ResourceManager.GetString("call_mergeCalls_button", resourceCulture);
            }
        }

        internal static string call_micMuteButton_tooltip {
            get {
                return ResourceManager.GetString("call_micMuteButton_tooltip", resourceCulture);
            }
        }

        internal static string call_microphoneMuted_tooltip {
            get {
                return ResourceManager.GetString("call_microphoneMuted_tooltip", resourceCulture);
            }
        }

        internal static string call_microphoneMutedLocally_tooltip {
            get {
                return ResourceManager.GetString("call_microphoneMutedLocally_tooltip", resourceCulture);
            }
        }

        internal static string call_microphoneMutedWarning {
            get {
                return ResourceManager.GetString("call_microphoneMutedWarning", resourceCulture);
            }
        }

        internal static string call_microphoneUnmuted_tooltip {
            get {
                return ResourceManager.GetString("call_microphoneUnmuted_tooltip", resourceCulture);
            }
        }

        internal static string call_micUnmuteButton_tooltip {
            get {
                return ResourceManager.GetString("call_micUnmuteButton_tooltip", resourceCulture);
            }
        }

        internal static string call_more_button {
            get {
                return ResourceManager.GetString("call_more_button", resourceCulture);
            }
        }

        internal static string call_mute_button {
            get {
                return ResourceManager.GetString("call_mute_button", resourceCulture);
            }
        }

        internal static string call_muteVideo_button {
            get {
                return ResourceManager.GetString("call_muteVideo_button", resourceCulture);
            }
        }

        internal static string call_muteVideo_button_long {
            get {
                return ResourceManager.GetString("call_muteVideo_button_long", resourceCulture);
            }
        }

        internal static string call_noCameraFound_text {
            get {
                return ResourceManager.GetString("call_noCameraFound_text", resourceCulture);
            }
        }

        internal static string call_noCameraPreviewWhenVideoMuted_text {
            get {
                return ResourceManager.GetString("call_noCameraPreviewWhenVideoMuted_text", resourceCulture);
            }
        }

        internal static string call_onHold_label {
            get {
                return ResourceManager.GetString("call_onHold_label", resourceCulture);
            }
        }

        internal static string call_organizerEndCallConfirmation_hostPricing_description {
            get {
                return ResourceManager.GetString("call_organizerEndCallConfirmation_hostPricing_description", resourceCulture);
            }
        }

        internal static string call_organizerEndCallConfirmation_title {
            get {
                return ResourceManager.GetString("call_organizerEndCallConfirmation_title", resourceCulture);
            }
        }

        internal static string call_participant_kick_option {
            get {
                return ResourceManager.GetString("call_participant_kick_option", resourceCulture);
            }
        }

        internal static string call_participants_button {
            get {
                return ResourceManager.GetString("call_participants_button", resourceCulture);
            }
        }

        internal static string call_participants_filter_noMatches {
            get {
                return ResourceManager.GetString("call_participants_filter_noMatches", resourceCulture);
            }
        }

        internal static string call_participants_filter_placeholder {
            get {
                return ResourceManager.GetString("call_participants_filter_placeholder", resourceCulture);
            }
        }

        internal static string call_participants_handLower_button {
            get {
                return ResourceManager.GetString("call_participants_handLower_button", resourceCulture);
            }
        }

        internal static string call_participants_handLower_tooltip {
            get {
                return ResourceManager.GetString("call_participants_handLower_tooltip", resourceCulture);
            }
        }

        internal static string call_participants_kick_tooltip {
            get {
                return ResourceManager.GetString("call_participants_kick_tooltip", resourceCulture);
            }
        }

        internal static string call_participants_kickSelf_tooltip {
            get {
                return ResourceManager.GetString("call_participants_kickSelf_tooltip", resourceCulture);
            }
        }

        internal static string call_participants_muteAll_button {
            get {
                return ResourceManager.GetString("call_participants_muteAll_button", resourceCulture);
            }
        }

        internal static string call_participants_muteMicrophone_tooltip {
            get {
                return ResourceManager.GetString("call_participants_muteMicrophone_tooltip", resourceCulture);
            }
        }

        internal static string call_participants_options_button {
            get {
                return ResourceManager.GetString("call_participants_options_button", resourceCulture);
            }
        }

        internal static string call_participants_title {
            get {
                return ResourceManager.GetString("call_participants_title", resourceCulture);
            }
        }

        internal static string call_participants_unmuteAll_button {
            get {
                return ResourceManager.GetString("call_participants_unmuteAll_button", resourceCulture);
            }
        }

        internal static string call_participants_unMuteMicrophone_tooltip {
            get {
                return ResourceManager.GetString("call_participants_unMuteMicrophone_tooltip", resourceCulture);
            }
        }

        internal static string call_participants_you_text {
            get {
                return ResourceManager.GetString("call_participants_you_text", resourceCulture);
            }
        }

        internal static string call_participants_youNamed_text {
            get {
                return ResourceManager.GetString("call_participants_youNamed_text", resourceCulture);
            }
        }

        internal static string call_pushToTalk_tooltip {
            get {
                return ResourceManager.GetString("call_pushToTalk_tooltip", resourceCulture);
            }
        }

        internal static string call_qualityLow_warning_text {
            get {
                return ResourceManager.GetString("call_qualityLow_warning_text", resourceCulture);
            }
        }

        internal static string call_qualityLow_warningForSend_text {
            get {
                return ResourceManager.GetString("call_qualityLow_warningForSend_text", resourceCulture);
            }
        }

        internal static string call_reconnecting_title {
            get {
                return ResourceManager.GetString("call_reconnecting_title", resourceCulture);
            }
        }

        internal static string call_reconnecting_toMeeting_text {
            get {
                return ResourceManager.GetString("call_reconnecting_toMeeting_text", resourceCulture);
            }
        }

        internal static string call_record_button {
            get {
                return ResourceManager.GetString("call_record_button", resourceCulture);
            }
        }

        internal static string call_record_stop_button {
            get {
                return ResourceManager.GetString("call_record_stop_button", resourceCulture);
            }
        }

        internal static string call_replaceCall_endCall_button {
            get {
                return ResourceManager.GetString("call_replaceCall_endCall_button", resourceCulture);
            }
        }

        internal static string call_replaceCall_endCall_description {
            get {
                return ResourceManager.GetString("call_replaceCall_endCall_description", resourceCulture);
            }
        }

        internal static string call_replaceCall_endCall_title {
            get {
                return ResourceManager.GetString("call_replaceCall_endCall_title", resourceCulture);
            }
        }

        internal static string call_replaceCall_sharing_description {
            get {
                return ResourceManager.GetString("call_replaceCall_sharing_description", resourceCulture);
            }
        }

        internal static string call_replaceCall_sharing_stop_button {
            get {
                return ResourceManager.GetString("call_replaceCall_sharing_stop_button", resourceCulture);
            }
        }

        internal static string call_replaceCall_sharing_title {
            get {
                return ResourceManager.GetString("call_replaceCall_sharing_title", resourceCulture);
            }
        }

        internal static string call_screensharingOn_description {
            get {
                return ResourceManager.GetString("call_screensharingOn_description", resourceCulture);
            }
        }

        internal static string call_shareScreen_applications_title {
            get {
                return ResourceManager.GetString("call_shareScreen_applications_title", resourceCulture);
            }
        }

        internal static string call_shareScreen_button {
            get {
                return ResourceManager.GetString("call_shareScreen_button", resourceCulture);
            }
        }

        internal static string call_shareScreen_change_button {
            get {
                return ResourceManager.GetString("call_shareScreen_change_button", resourceCulture);
            }
        }

        internal static string call_shareScreen_ios_broadcastingStopped_appNotRunning {
            get {
                return ResourceManager.GetString("call_shareScreen_ios_broadcastingStopped_appNotRunning", resourceCulture);
            }
        }

        internal static string call_shareScreen_ios_broadcastingStopped_callEnded {
            get {
                return ResourceManager.GetString("call_shareScreen_ios_broadcastingStopped_callEnded", resourceCulture);
            }
        }

        internal static string call_shareScreen_ios_broadcastingStopped_notInCall {
            get {
                return ResourceManager.GetString("call_shareScreen_ios_broadcastingStopped_notInCall", resourceCulture);
            }
        }

        internal static string call_shareScreen_ios_broadcastingStoppedByUser {
            get {
                return ResourceManager.GetString("call_shareScreen_ios_broadcastingStoppedByUser", resourceCulture);
            }
        }

        internal static string call_shareScreen_optimizeFor_label {
            get {
                return ResourceManager.GetString("call_shareScreen_optimizeFor_label", resourceCulture);
            }
        }
        
        internal static string call_shareScreen_optimizeForText_tooltip {
            get {
                return ResourceManager.GetString("call_shareScreen_optimizeForText_tooltip", resourceCulture);
            }
        }

        internal static string call_shareScreen_optimizeForVideo_tooltip {
            get {
                return ResourceManager.GetString("call_shareScreen_optimizeForVideo_tooltip", resourceCulture);
            }
        }

        internal static string call_shareScreen_presenter_description {
            get {
                return ResourceManager.GetString("call_shareScreen_presenter_description", resourceCulture);
            }
        }

        internal static string call_shareScreen_reload_tooltip {
            get {
                return ResourceManager.GetString("call_shareScreen_reload_tooltip", resourceCulture);
            }
        }

        internal static string call_shareScreen_screen_label {
            get {
                return ResourceManager.GetString("call_shareScreen_screen_label", resourceCulture);
            }
        }

        internal static string call_shareScreen_screen_n {
            get {
                return ResourceManager.GetString("call_shareScreen_screen_n", resourceCulture);
            }
        }

        internal static string call_shareScreen_screens_title {
            get {
                return ResourceManager.GetString("call_shareScreen_screens_title", resourceCulture);
            }
        }

        internal static string call_shareScreen_share_button {
            get {
                return ResourceManager.GetString("call_shareScreen_share_button", resourceCulture);
            }
        }

        internal static string call_shareScreen_shareMediaSound_desktop_label {
            get {
                return ResourceManager.GetString("call_shareScreen_shareMediaSound_desktop_label", resourceCulture);
            }
        }

        internal static string call_shareScreen_shareMediaSound_label {
            get {
                return ResourceManager.GetString("call_shareScreen_shareMediaSound_label", resourceCulture);
            }
        }

        internal static string call_shareScreen_shareMediaSound_tooltip {
            get {
                return ResourceManager.GetString("call_shareScreen_shareMediaSound_tooltip", resourceCulture);
            }
        }

        internal static string call_shareScreen_sharing_description {
            get {
                return ResourceManager.GetString("call_shareScreen_sharing_description", resourceCulture);
            }
        }

        internal static string call_shareScreen_stop_button {
            get {
                return ResourceManager.GetString("call_shareScreen_stop_button", resourceCulture);
            }
        }

        internal static string call_shareScreen_stopShort_button {
            get {
                return ResourceManager.GetString("call_shareScreen_stopShort_button", resourceCulture);
            }
        }

        internal static string call_shareScreen_update_button {
            get {
                return ResourceManager.GetString("call_shareScreen_update_button", resourceCulture);
            }
        }

        internal static string call_shareScreen_viewTitle_change {
            get {
                return ResourceManager.GetString("call_shareScreen_viewTitle_change", resourceCulture);
            }
        }

        internal static string call_shareScreen_viewTitle_start {
            get {
                return ResourceManager.GetString("call_shareScreen_viewTitle_start", resourceCulture);
            }
        }

        internal static string call_shareScreen_windowlistNext_tooltip {
            get {
                return ResourceManager.GetString("call_shareScreen_windowlistNext_tooltip", resourceCulture);
            }
        }

        internal static string call_shareScreen_windowlistPrevious_tooltip {
            get {
                return ResourceManager.GetString("call_shareScreen_windowlistPrevious_tooltip", resourceCulture);
            }
        }
    }
}
