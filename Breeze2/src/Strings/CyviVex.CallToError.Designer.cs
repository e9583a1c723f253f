namespace Breeze2.Strings {
    internal partial class CyviVex {
        
        /// <summary>
        ///   Looks up a localized string similar to Your screen content will be displayed when entering the meeting..
        /// </summary>
        internal static string call_shareScreenStarted_mobile {
            get {
                return ResourceManager.GetString("call_shareScreenStarted_mobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have stopped sharing your screen..
        /// </summary>
        internal static string call_sharingEnded_byUser_text {
            get {
                return ResourceManager.GetString("call_sharingEnded_byUser_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The call has ended..
        /// </summary>
        internal static string call_sharingEnded_callEnded_text {
            get {
                return ResourceManager.GetString("call_sharingEnded_callEnded_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starting to share your screen means that you stopped sharing your screen in another call..
        /// </summary>
        internal static string call_sharingEnded_shareStolen_text {
            get {
                return ResourceManager.GetString("call_sharingEnded_shareStolen_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Screen sharing ended..
        /// </summary>
        internal static string call_sharingEnded_title {
            get {
                return ResourceManager.GetString("call_sharingEnded_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Background settings.
        /// </summary>
        internal static string call_showBackgroundSettings_tooltip {
            get {
                return ResourceManager.GetString("call_showBackgroundSettings_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More options.
        /// </summary>
        internal static string call_showToolbar_mobile_tooltip {
            get {
                return ResourceManager.GetString("call_showToolbar_mobile_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker.
        /// </summary>
        internal static string call_speaker_button {
            get {
                return ResourceManager.GetString("call_speaker_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker is muted.
        /// </summary>
        internal static string call_speakerMuted_warning {
            get {
                return ResourceManager.GetString("call_speakerMuted_warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to bluetooth.
        /// </summary>
        internal static string call_speakerSelected_bluetooth {
            get {
                return ResourceManager.GetString("call_speakerSelected_bluetooth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to handset.
        /// </summary>
        internal static string call_speakerSelected_handset {
            get {
                return ResourceManager.GetString("call_speakerSelected_handset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to headphones.
        /// </summary>
        internal static string call_speakerSelected_headphones {
            get {
                return ResourceManager.GetString("call_speakerSelected_headphones", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to headset.
        /// </summary>
        internal static string call_speakerSelected_headset {
            get {
                return ResourceManager.GetString("call_speakerSelected_headset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to speakerphone.
        /// </summary>
        internal static string call_speakerSelected_speakerphone {
            get {
                return ResourceManager.GetString("call_speakerSelected_speakerphone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AUDIENCE.
        /// </summary>
        internal static string call_spotlight_audience_title {
            get {
                return ResourceManager.GetString("call_spotlight_audience_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No participants in the audience.
        /// </summary>
        internal static string call_spotlight_audienceNone_placeholder {
            get {
                return ResourceManager.GetString("call_spotlight_audienceNone_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bring to spotlight.
        /// </summary>
        internal static string call_spotlight_speakerAdd_tooltip {
            get {
                return ResourceManager.GetString("call_spotlight_speakerAdd_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove from spotlight.
        /// </summary>
        internal static string call_spotlight_speakerRemove_tooltip {
            get {
                return ResourceManager.GetString("call_spotlight_speakerRemove_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SPOTLIGHT.
        /// </summary>
        internal static string call_spotlight_speakers_title {
            get {
                return ResourceManager.GetString("call_spotlight_speakers_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invite participants to the meeting and spotlight them so they are highlighted..
        /// </summary>
        internal static string call_spotlight_speakersNone_organizer_placeholder {
            get {
                return ResourceManager.GetString("call_spotlight_speakersNone_organizer_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No participants in the spotlight.
        /// </summary>
        internal static string call_spotlight_speakersNone_placeholder {
            get {
                return ResourceManager.GetString("call_spotlight_speakersNone_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch calls.
        /// </summary>
        internal static string call_switchCall_button {
            get {
                return ResourceManager.GetString("call_switchCall_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flip.
        /// </summary>
        internal static string call_switchCamera_button {
            get {
                return ResourceManager.GetString("call_switchCamera_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call ended.
        /// </summary>
        internal static string call_title_callEnded {
            get {
                return ResourceManager.GetString("call_title_callEnded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call ended.
        /// </summary>
        internal static string call_title_callEnded_desktop {
            get {
                return ResourceManager.GetString("call_title_callEnded_desktop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In call.
        /// </summary>
        internal static string call_title_incall {
            get {
                return ResourceManager.GetString("call_title_incall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting.
        /// </summary>
        internal static string call_title_incall_adhocMeeting {
            get {
                return ResourceManager.GetString("call_title_incall_adhocMeeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MEETING.
        /// </summary>
        internal static string call_title_incall_meeting {
            get {
                return ResourceManager.GetString("call_title_incall_meeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting.
        /// </summary>
        internal static string call_title_incall_meetingSpotlight {
            get {
                return ResourceManager.GetString("call_title_incall_meetingSpotlight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video call.
        /// </summary>
        internal static string call_title_incall_video {
            get {
                return ResourceManager.GetString("call_title_incall_video", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Voice call.
        /// </summary>
        internal static string call_title_incall_voice {
            get {
                return ResourceManager.GetString("call_title_incall_voice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incoming call.
        /// </summary>
        internal static string call_title_incoming {
            get {
                return ResourceManager.GetString("call_title_incoming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting ended.
        /// </summary>
        internal static string call_title_meetingEnded_desktop {
            get {
                return ResourceManager.GetString("call_title_meetingEnded_desktop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On hold.
        /// </summary>
        internal static string call_title_onHold {
            get {
                return ResourceManager.GetString("call_title_onHold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calling....
        /// </summary>
        internal static string call_title_outgoing {
            get {
                return ResourceManager.GetString("call_title_outgoing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Joining meeting....
        /// </summary>
        internal static string call_title_outgoing_meeting {
            get {
                return ResourceManager.GetString("call_title_outgoing_meeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Joining spotlighted meeting....
        /// </summary>
        internal static string call_title_outgoing_spotlightMeeting {
            get {
                return ResourceManager.GetString("call_title_outgoing_spotlightMeeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transfer.
        /// </summary>
        internal static string call_transferCall_button {
            get {
                return ResourceManager.GetString("call_transferCall_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transfer this call?.
        /// </summary>
        internal static string call_transferConfirmation_text {
            get {
                return ResourceManager.GetString("call_transferConfirmation_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unmute.
        /// </summary>
        internal static string call_unmute_button {
            get {
                return ResourceManager.GetString("call_unmute_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The meeting host would like to turn on your microphone..
        /// </summary>
        internal static string call_unmuteRequest_text {
            get {
                return ResourceManager.GetString("call_unmuteRequest_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unmute request.
        /// </summary>
        internal static string call_unmuteRequest_title {
            get {
                return ResourceManager.GetString("call_unmuteRequest_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unmute.
        /// </summary>
        internal static string call_unmuteRequest_unmute_button {
            get {
                return ResourceManager.GetString("call_unmuteRequest_unmute_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unmute.
        /// </summary>
        internal static string call_unmuteSpeaker_button {
            get {
                return ResourceManager.GetString("call_unmuteSpeaker_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resume video.
        /// </summary>
        internal static string call_unmuteVideo_button {
            get {
                return ResourceManager.GetString("call_unmuteVideo_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mute video.
        /// </summary>
        internal static string call_videoMuteButton_tooltip {
            get {
                return ResourceManager.GetString("call_videoMuteButton_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resume video.
        /// </summary>
        internal static string call_videoUnmuteButton_tooltip {
            get {
                return ResourceManager.GetString("call_videoUnmuteButton_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full.
        /// </summary>
        internal static string call_windowFull_option_desktop {
            get {
                return ResourceManager.GetString("call_windowFull_option_desktop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimal.
        /// </summary>
        internal static string call_windowMinimal_option_desktop {
            get {
                return ResourceManager.GetString("call_windowMinimal_option_desktop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The meeting host has chosen to mute all participants.  You can turn on your microphone using the microphone button below..
        /// </summary>
        internal static string call_youWereMuted_text {
            get {
                return ResourceManager.GetString("call_youWereMuted_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You were muted.
        /// </summary>
        internal static string call_youWereMuted_title {
            get {
                return ResourceManager.GetString("call_youWereMuted_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call back.
        /// </summary>
        internal static string callEnded_callBack {
            get {
                return ResourceManager.GetString("callEnded_callBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call back.
        /// </summary>
        internal static string callEnded_message {
            get {
                return ResourceManager.GetString("callEnded_message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed.
        /// </summary>
        internal static string callQuality_1_label {
            get {
                return ResourceManager.GetString("callQuality_1_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poor.
        /// </summary>
        internal static string callQuality_2_label {
            get {
                return ResourceManager.GetString("callQuality_2_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fair.
        /// </summary>
        internal static string callQuality_3_label {
            get {
                return ResourceManager.GetString("callQuality_3_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Good.
        /// </summary>
        internal static string callQuality_4_label {
            get {
                return ResourceManager.GetString("callQuality_4_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Excellent.
        /// </summary>
        internal static string callQuality_5_label {
            get {
                return ResourceManager.GetString("callQuality_5_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to How was the audio/video quality?.
        /// </summary>
        internal static string callQuality_question {
            get {
                return ResourceManager.GetString("callQuality_question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} calls.
        /// </summary>
        internal static string calls_count {
            get {
                return ResourceManager.GetString("calls_count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call contacts in your address book and recent chats will appear here.
        ///
        ///Press the + in the top corner to place a call..
        /// </summary>
        internal static string calls_empty_text {
            get {
                return ResourceManager.GetString("calls_empty_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No calls yet.
        /// </summary>
        internal static string calls_empty_title {
            get {
                return ResourceManager.GetString("calls_empty_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting.
        /// </summary>
        internal static string calls_internal_meeting {
            get {
                return ResourceManager.GetString("calls_internal_meeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video .
        /// </summary>
        internal static string calls_internal_video {
            get {
                return ResourceManager.GetString("calls_internal_video", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Voice .
        /// </summary>
        internal static string calls_internal_voice {
            get {
                return ResourceManager.GetString("calls_internal_voice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calls.
        /// </summary>
        internal static string calls_title {
            get {
                return ResourceManager.GetString("calls_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video.
        /// </summary>
        internal static string calls_unknown_video {
            get {
                return ResourceManager.GetString("calls_unknown_video", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Voice.
        /// </summary>
        internal static string calls_unknown_voice {
            get {
                return ResourceManager.GetString("calls_unknown_voice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to front-facing camera.
        /// </summary>
        internal static string camera_swichToFront_tooltip {
            get {
                return ResourceManager.GetString("camera_swichToFront_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to rear-facing camera.
        /// </summary>
        internal static string camera_swichToRear_tooltip {
            get {
                return ResourceManager.GetString("camera_swichToRear_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark unread.
        /// </summary>
        internal static string chat_markUnread_button {
            get {
                return ResourceManager.GetString("chat_markUnread_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark unread.
        /// </summary>
        internal static string chat_markUnread_option {
            get {
                return ResourceManager.GetString("chat_markUnread_option", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Archive.
        /// </summary>
        internal static string chats_archive_button {
            get {
                return ResourceManager.GetString("chats_archive_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Archive.
        /// </summary>
        internal static string chats_archive_option {
            get {
                return ResourceManager.GetString("chats_archive_option", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ARCHIVED.
        /// </summary>
        internal static string chats_archived_tag {
            get {
                return ResourceManager.GetString("chats_archived_tag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Archived conversations.
        /// </summary>
        internal static string chats_archived_title {
            get {
                return ResourceManager.GetString("chats_archived_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call, message and share files with your contacts in conferences and through CyviVex rooms..
        /// </summary>
        internal static string chats_empty_text {
            get {
                return ResourceManager.GetString("chats_empty_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No chats yet.
        /// </summary>
        internal static string chats_empty_title {
            get {
                return ResourceManager.GetString("chats_empty_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mute.
        /// </summary>
        internal static string chats_mute_option {
            get {
                return ResourceManager.GetString("chats_mute_option", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chats.
        /// </summary>
        internal static string chats_title {
            get {
                return ResourceManager.GetString("chats_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unarchive.
        /// </summary>
        internal static string chats_unarchive_button {
            get {
                return ResourceManager.GetString("chats_unarchive_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unarchive.
        /// </summary>
        internal static string chats_unarchive_option {
            get {
                return ResourceManager.GetString("chats_unarchive_option", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Re-enable notifications.
        /// </summary>
        internal static string chats_unmute_option {
            get {
                return ResourceManager.GetString("chats_unmute_option", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear this text field.
        /// </summary>
        internal static string clearTextfield_tooltip {
            get {
                return ResourceManager.GetString("clearTextfield_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Computer.
        /// </summary>
        internal static string conference_audioMode_computer {
            get {
                return ResourceManager.GetString("conference_audioMode_computer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Using audio through.
        /// </summary>
        internal static string conference_audioMode_label {
            get {
                return ResourceManager.GetString("conference_audioMode_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone.
        /// </summary>
        internal static string conference_audioMode_phone {
            get {
                return ResourceManager.GetString("conference_audioMode_phone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Join meeting.
        /// </summary>
        internal static string conference_computerToPhoneAudio_title {
            get {
                return ResourceManager.GetString("conference_computerToPhoneAudio_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Join now.
        /// </summary>
        internal static string conference_joinNow_button {
            get {
                return ResourceManager.GetString("conference_joinNow_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes, swith.
        /// </summary>
        internal static string conference_phoneToComputerAudio_confirmation_switch_button {
            get {
                return ResourceManager.GetString("conference_phoneToComputerAudio_confirmation_switch_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio through computer will be lost and replaced with your phone audio. 
        ///
        ///If you have problems with your call try using your computer for audio..
        /// </summary>
        internal static string conference_phoneToComputerAudio_confirmation_text {
            get {
                return ResourceManager.GetString("conference_phoneToComputerAudio_confirmation_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Leave computer audio?.
        /// </summary>
        internal static string conference_phoneToComputerAudio_confirmation_title {
            get {
                return ResourceManager.GetString("conference_phoneToComputerAudio_confirmation_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to phone audio.
        /// </summary>
        internal static string conference_phoneToComputerAudio_tooltip {
            get {
                return ResourceManager.GetString("conference_phoneToComputerAudio_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your conference host is in another meeting and has already reached the {0} maximum.
        ///
        ///The host must leave the other meeting or log into CyviVex on another device (such as a desktop or mobile application) to join the conference..
        /// </summary>
        internal static string conference_placeholder_full {
            get {
                return ResourceManager.GetString("conference_placeholder_full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your conference host is in another meeting and has already reached the {0} maximum while you are in the middle of sharing your screen.
        ///
        ///The host must leave the other meeting or log into CyviVex on another device (such as a desktop or mobile application) to join the conference..
        /// </summary>
        internal static string conference_placeholder_full_sharing {
            get {
                return ResourceManager.GetString("conference_placeholder_full_sharing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your conference host is in another meeting and has already reached the {0} maximum. 
        ///
        ///The host can upgrade for an extra charge. The host must then log into CyviVex on another device (such as a desktop or mobile application) to join the conference..
        /// </summary>
        internal static string conference_placeholder_full_upgradeable {
            get {
                return ResourceManager.GetString("conference_placeholder_full_upgradeable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temporarily upgrade account.
        /// </summary>
        internal static string conference_placeholder_hostOverage_button {
            get {
                return ResourceManager.GetString("conference_placeholder_hostOverage_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You exceeded the maximum concurrent meetings for your account level. Meeting participants have been moved to the audio bridge. 
        ///
        ///Only you can see and interact with your shared screen..
        /// </summary>
        internal static string conference_placeholder_hostOverage_sharing_text {
            get {
                return ResourceManager.GetString("conference_placeholder_hostOverage_sharing_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum concurrent meetings exceeded.
        /// </summary>
        internal static string conference_placeholder_hostOverage_sharing_title {
            get {
                return ResourceManager.GetString("conference_placeholder_hostOverage_sharing_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You exceeded the maximum concurrent meetings for your account level. Meeting participants have been moved to the audio bridge. 
        ///
        ///The account must be temporarily upgraded for an additional charge to join the conference..
        /// </summary>
        internal static string conference_placeholder_hostOverage_text {
            get {
                return ResourceManager.GetString("conference_placeholder_hostOverage_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum concurrent meetings exceeded.
        /// </summary>
        internal static string conference_placeholder_hostOverage_title {
            get {
                return ResourceManager.GetString("conference_placeholder_hostOverage_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The meeting host has locked the meeting..
        /// </summary>
        internal static string conference_placeholder_meetingLocked {
            get {
                return ResourceManager.GetString("conference_placeholder_meetingLocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your microphone has been muted..
        /// </summary>
        internal static string conference_placeholder_notInSpotlight {
            get {
                return ResourceManager.GetString("conference_placeholder_notInSpotlight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invite other participants to the conference..
        /// </summary>
        internal static string conference_placeholder_onlyParticipant {
            get {
                return ResourceManager.GetString("conference_placeholder_onlyParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You are in another meeting which already reached the {0} maximum. 
        ///
        ///The audio bridge is currently being used for overages, which are billed per-minute and are not affected by your account’s maximum participants. 
        ///
        ///Your account must be upgraded to a proper level to join new conferences..
        /// </summary>
        internal static string conference_placeholder_orgOverage_text {
            get {
                return ResourceManager.GetString("conference_placeholder_orgOverage_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum concurrent conferences exceeded.
        /// </summary>
        internal static string conference_placeholder_orgOverage_title {
            get {
                return ResourceManager.GetString("conference_placeholder_orgOverage_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A participant has been moved to the audio bridge due to capacity constraints..
        /// </summary>
        internal static string conference_placeholder_userOverage {
            get {
                return ResourceManager.GetString("conference_placeholder_userOverage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The conference host will be able to see and interact with your shared screen after they enter..
        /// </summary>
        internal static string conference_placeholder_waitingForOrganizer {
            get {
                return ResourceManager.GetString("conference_placeholder_waitingForOrganizer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your shared screen will be visible after the presenter has shared their screen or video..
        /// </summary>
        internal static string conference_placeholder_waitingForPresenter {
            get {
                return ResourceManager.GetString("conference_placeholder_waitingForPresenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The conference will start shortly.
        /// </summary>
        internal static string conference_starting_text {
            get {
                return ResourceManager.GetString("conference_starting_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start now.
        /// </summary>
        internal static string conference_startNow_button {
            get {
                return ResourceManager.GetString("conference_startNow_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Computer audio.
        /// </summary>
        internal static string conference_useComputerAudio_button {
            get {
                return ResourceManager.GetString("conference_useComputerAudio_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone audio.
        /// </summary>
        internal static string conference_usePhoneAudio_button {
            get {
                return ResourceManager.GetString("conference_usePhoneAudio_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio through the call.
        /// </summary>
        internal static string conferencePreview_computerAudio_off {
            get {
                return ResourceManager.GetString("conferencePreview_computerAudio_off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter your email address*.
        /// </summary>
        internal static string conferencePreview_enterEmail_label {
            get {
                return ResourceManager.GetString("conferencePreview_enterEmail_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter your name*.
        /// </summary>
        internal static string conferencePreview_enterName_label {
            get {
                return ResourceManager.GetString("conferencePreview_enterName_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You are muted.
        /// </summary>
        internal static string conferencePreview_mic_off {
            get {
                return ResourceManager.GetString("conferencePreview_mic_off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You will be heard.
        /// </summary>
        internal static string conferencePreview_mic_on {
            get {
                return ResourceManager.GetString("conferencePreview_mic_on", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio only.
        /// </summary>
        internal static string conferencePreview_modeAudioOnly {
            get {
                return ResourceManager.GetString("conferencePreview_modeAudioOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video and content.
        /// </summary>
        internal static string conferencePreview_modevideoAndContent {
            get {
                return ResourceManager.GetString("conferencePreview_modevideoAndContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your video is off.
        /// </summary>
        internal static string conferencePreview_video_off {
            get {
                return ResourceManager.GetString("conferencePreview_video_off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You will be seen.
        /// </summary>
        internal static string conferencePreview_video_on {
            get {
                return ResourceManager.GetString("conferencePreview_video_on", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contact info.
        /// </summary>
        internal static string contact_contactInfo_label {
            get {
                return ResourceManager.GetString("contact_contactInfo_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call history.
        /// </summary>
        internal static string contact_history_button {
            get {
                return ResourceManager.GetString("contact_history_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mute.
        /// </summary>
        internal static string contact_mute {
            get {
                return ResourceManager.GetString("contact_mute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email.
        /// </summary>
        internal static string contact_number_email {
            get {
                return ResourceManager.GetString("contact_number_email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extension.
        /// </summary>
        internal static string contact_number_extension {
            get {
                return ResourceManager.GetString("contact_number_extension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to External.
        /// </summary>
        internal static string contact_number_external {
            get {
                return ResourceManager.GetString("contact_number_external", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Home.
        /// </summary>
        internal static string contact_number_home {
            get {
                return ResourceManager.GetString("contact_number_home", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting ID.
        /// </summary>
        internal static string contact_number_meetingId {
            get {
                return ResourceManager.GetString("contact_number_meetingId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mobile.
        /// </summary>
        internal static string contact_number_mobile {
            get {
                return ResourceManager.GetString("contact_number_mobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other.
        /// </summary>
        internal static string contact_number_other {
            get {
                return ResourceManager.GetString("contact_number_other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call.
        /// </summary>
        internal static string contact_number_video {
            get {
                return ResourceManager.GetString("contact_number_video", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Work.
        /// </summary>
        internal static string contact_number_work {
            get {
                return ResourceManager.GetString("contact_number_work", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chat.
        /// </summary>
        internal static string contact_sendMessage_button {
            get {
                return ResourceManager.GetString("contact_sendMessage_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video call.
        /// </summary>
        internal static string contact_video_button {
            get {
                return ResourceManager.GetString("contact_video_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Voice call.
        /// </summary>
        internal static string contact_voice_button {
            get {
                return ResourceManager.GetString("contact_voice_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized copyright notice.
        /// </summary>
        internal static string copyright {
            get {
                return ResourceManager.GetString("copyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Today.
        /// </summary>
        internal static string date_today {
            get {
                return ResourceManager.GetString("date_today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tomorrow.
        /// </summary>
        internal static string date_tomorrow {
            get {
                return ResourceManager.GetString("date_tomorrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yesterday.
        /// </summary>
        internal static string date_yesterday {
            get {
                return ResourceManager.GetString("date_yesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Day.
        /// </summary>
        internal static string day_label {
            get {
                return ResourceManager.GetString("day_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please quit and check your network connection..
        /// </summary>
        internal static string desktop_cannotRetrieveCredentials_text {
            get {
                return ResourceManager.GetString("desktop_cannotRetrieveCredentials_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot retrieve account credentials.
        /// </summary>
        internal static string desktop_cannotRetrieveCredentials_title {
            get {
                return ResourceManager.GetString("desktop_cannotRetrieveCredentials_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please install .NET framework 4.5 or higher..
        /// </summary>
        internal static string desktop_launcher_dotneterror {
            get {
                return ResourceManager.GetString("desktop_launcher_dotneterror", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0} MB....
        /// </summary>
        internal static string desktop_launcher_downloading_info {
            get {
                return ResourceManager.GetString("desktop_launcher_downloading_info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading the CyviVex client....
        /// </summary>
        internal static string desktop_launcher_downloading_title {
            get {
                return ResourceManager.GetString("desktop_launcher_downloading_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing the CyviVex client....
        /// </summary>
        internal static string desktop_launcher_installing {
            get {
                return ResourceManager.GetString("desktop_launcher_installing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Launching the CyviVex client....
        /// </summary>
        internal static string desktop_launcher_launching {
            get {
                return ResourceManager.GetString("desktop_launcher_launching", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your CyviVex Desktop update is ready to install..
        /// </summary>
        internal static string desktop_updateDownloaded_description {
            get {
                return ResourceManager.GetString("desktop_updateDownloaded_description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restart.
        /// </summary>
        internal static string desktop_updateDownloaded_restart_button {
            get {
                return ResourceManager.GetString("desktop_updateDownloaded_restart_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update installers downloaded.
        /// </summary>
        internal static string desktop_updateDownloaded_text {
            get {
                return ResourceManager.GetString("desktop_updateDownloaded_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatic update failed..
        /// </summary>
        internal static string desktop_updateFailed_text {
            get {
                return ResourceManager.GetString("desktop_updateFailed_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update failed.
        /// </summary>
        internal static string desktop_updateFailed_title {
            get {
                return ResourceManager.GetString("desktop_updateFailed_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conference starting now {0}.
        /// </summary>
        internal static string desktopNotification_conferenceStarting_now {
            get {
                return ResourceManager.GetString("desktopNotification_conferenceStarting_now", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to dismiss.
        /// </summary>
        internal static string desktopNotification_conferenceStarting_now_actionHint {
            get {
                return ResourceManager.GetString("desktopNotification_conferenceStarting_now_actionHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conference starting at {0}.
        /// </summary>
        internal static string desktopNotification_conferenceStarting_soon {
            get {
                return ResourceManager.GetString("desktopNotification_conferenceStarting_soon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New group message.
        /// </summary>
        internal static string desktopNotification_group_message {
            get {
                return ResourceManager.GetString("desktopNotification_group_message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missed {0} call.
        /// </summary>
        internal static string desktopNotification_missedCall {
            get {
                return ResourceManager.GetString("desktopNotification_missedCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to reopen.
        /// </summary>
        internal static string desktopNotification_missedCall_actionHint {
            get {
                return ResourceManager.GetString("desktopNotification_missedCall_actionHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CyviVex is minimised down to the system tray in the lower-right corner..
        /// </summary>
        internal static string desktopNotification_runningInBackground {
            get {
                return ResourceManager.GetString("desktopNotification_runningInBackground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to reopen window.
        /// </summary>
        internal static string desktopNotification_runningInBackground_actionHint {
            get {
                return ResourceManager.GetString("desktopNotification_runningInBackground_actionHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Details.
        /// </summary>
        internal static string details_tooltip {
            get {
                return ResourceManager.GetString("details_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the country closest to your location..
        /// </summary>
        internal static string dialIn_countrySelection_label {
            get {
                return ResourceManager.GetString("dialIn_countrySelection_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Country selection.
        /// </summary>
        internal static string dialIn_countrySelection_title {
            get {
                return ResourceManager.GetString("dialIn_countrySelection_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dial-in number.
        /// </summary>
        internal static string dialIn_dialInNumber_label {
            get {
                return ResourceManager.GetString("dialIn_dialInNumber_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter meeting ID.
        /// </summary>
        internal static string dialIn_enterMeetingId_label {
            get {
                return ResourceManager.GetString("dialIn_enterMeetingId_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to After dialing the number enter your meeting ID when prompted..
        /// </summary>
        internal static string dialIn_meetingId_description {
            get {
                return ResourceManager.GetString("dialIn_meetingId_description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting ID.
        /// </summary>
        internal static string dialIn_meetingId_label {
            get {
                return ResourceManager.GetString("dialIn_meetingId_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dial-in audio bridge is not currently available for that country..
        /// </summary>
        internal static string dialIn_not_supported_text {
            get {
                return ResourceManager.GetString("dialIn_not_supported_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dial-in.
        /// </summary>
        internal static string dialIn_title {
            get {
                return ResourceManager.GetString("dialIn_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply.
        /// </summary>
        internal static string dialog_apply {
            get {
                return ResourceManager.GetString("dialog_apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back.
        /// </summary>
        internal static string dialog_back {
            get {
                return ResourceManager.GetString("dialog_back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Block.
        /// </summary>
        internal static string dialog_block_button {
            get {
                return ResourceManager.GetString("dialog_block_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string dialog_cancel {
            get {
                return ResourceManager.GetString("dialog_cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change.
        /// </summary>
        internal static string dialog_change_button {
            get {
                return ResourceManager.GetString("dialog_change_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string dialog_close {
            get {
                return ResourceManager.GetString("dialog_close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next.
        /// </summary>
        internal static string dialog_continue {
            get {
                return ResourceManager.GetString("dialog_continue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string dialog_delete_button {
            get {
                return ResourceManager.GetString("dialog_delete_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Done.
        /// </summary>
        internal static string dialog_done {
            get {
                return ResourceManager.GetString("dialog_done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide.
        /// </summary>
        internal static string dialog_hide_button {
            get {
                return ResourceManager.GetString("dialog_hide_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore.
        /// </summary>
        internal static string dialog_ignore {
            get {
                return ResourceManager.GetString("dialog_ignore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maybe later.
        /// </summary>
        internal static string dialog_maybeLater_button {
            get {
                return ResourceManager.GetString("dialog_maybeLater_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string dialog_no {
            get {
                return ResourceManager.GetString("dialog_no", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string dialog_ok {
            get {
                return ResourceManager.GetString("dialog_ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open AV settings.
        /// </summary>
        internal static string dialog_openAvSettings_button {
            get {
                return ResourceManager.GetString("dialog_openAvSettings_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open system privacy settings?.
        /// </summary>
        internal static string dialog_openSystemPrivacySettings {
            get {
                return ResourceManager.GetString("dialog_openSystemPrivacySettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open system settings?.
        /// </summary>
        internal static string dialog_openSystemSettings {
            get {
                return ResourceManager.GetString("dialog_openSystemSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quit CyviVex?.
        /// </summary>
        internal static string dialog_quitCyviVex {
            get {
                return ResourceManager.GetString("dialog_quitCyviVex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retry.
        /// </summary>
        internal static string dialog_retry {
            get {
                return ResourceManager.GetString("dialog_retry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        internal static string dialog_save {
            get {
                return ResourceManager.GetString("dialog_save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        internal static string dialog_settings {
            get {
                return ResourceManager.GetString("dialog_settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Do not disturb settings.
        /// </summary>
        internal static string dnd_edit_tooltip {
            get {
                return ResourceManager.GetString("dnd_edit_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Do not disturb.
        /// </summary>
        internal static string dnd_set_tooltip {
            get {
                return ResourceManager.GetString("dnd_set_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download.
        /// </summary>
        internal static string download_button {
            get {
                return ResourceManager.GetString("download_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}h.
        /// </summary>
        internal static string duration_hours {
            get {
                return ResourceManager.GetString("duration_hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}h {1}m.
        /// </summary>
        internal static string duration_hours_minutes {
            get {
                return ResourceManager.GetString("duration_hours_minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}h 1m.
        /// </summary>
        internal static string duration_hours_one_minute {
            get {
                return ResourceManager.GetString("duration_hours_one_minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}m.
        /// </summary>
        internal static string duration_minutes {
            get {
                return ResourceManager.GetString("duration_minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1h.
        /// </summary>
        internal static string duration_one_hour {
            get {
                return ResourceManager.GetString("duration_one_hour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1h {0}m.
        /// </summary>
        internal static string duration_one_hour_minutes {
            get {
                return ResourceManager.GetString("duration_one_hour_minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1h 1m.
        /// </summary>
        internal static string duration_one_hour_one_minute {
            get {
                return ResourceManager.GetString("duration_one_hour_one_minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1m.
        /// </summary>
        internal static string duration_one_minute {
            get {
                return ResourceManager.GetString("duration_one_minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1s.
        /// </summary>
        internal static string duration_one_second {
            get {
                return ResourceManager.GetString("duration_one_second", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}s.
        /// </summary>
        internal static string duration_seconds {
            get {
                return ResourceManager.GetString("duration_seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        internal static string edit_button {
            get {
                return ResourceManager.GetString("edit_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email address**.
        /// </summary>
        internal static string emailAddress_label {
            get {
                return ResourceManager.GetString("emailAddress_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your request cannot be processed. Please try again later..
        /// </summary>
        internal static string error_generic_operation_error {
            get {
                return ResourceManager.GetString("error_generic_operation_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation failed.
        /// </summary>
        internal static string error_generic_operation_error_title {
            get {
                return ResourceManager.GetString("error_generic_operation_error_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have experienced a problem in CyviVex. 
        ///
        ///Please restart.
        ///
        ///If the problem still exists, please contact support..
        /// </summary>
        internal static string error_generic_text {
            get {
                return ResourceManager.GetString("error_generic_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown error.
        /// </summary>
        internal static string error_generic_title {
            get {
                return ResourceManager.GetString("error_generic_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please check the entered information and try again..
        /// </summary>
        internal static string error_invalidFieldValue_text {
            get {
                return ResourceManager.GetString("error_invalidFieldValue_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid input.
        /// </summary>
        internal static string error_invalidFieldValue_title {
            get {
                return ResourceManager.GetString("error_invalidFieldValue_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting ID not recognized by the system..
        /// </summary>
        internal static string error_invalidMeetingId {
            get {
                return ResourceManager.GetString("error_invalidMeetingId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please connect to the internet and wait for CyviVex to reconnect. 
        ///
        ///Your current call will remain active until the end of the call..
        /// </summary>
        internal static string error_not_connected_desktop_description {
            get {
                return ResourceManager.GetString("error_not_connected_desktop_description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not connected to CyviVex.
        /// </summary>
        internal static string error_not_connected_title {
            get {
                return ResourceManager.GetString("error_not_connected_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please check that the internet is available and/or another device is online..
        /// </summary>
        internal static string error_online_not_connected {
            get {
                return ResourceManager.GetString("error_online_not_connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not connected to CyviVex.
        /// </summary>
        internal static string error_online_not_connected_title {
            get {
                return ResourceManager.GetString("error_online_not_connected_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your phone is offline..
        /// </summary>
        internal static string error_phone_offline {
            get {
                return ResourceManager.GetString("error_phone_offline", resourceCulture);
            }
        }
    }
}
