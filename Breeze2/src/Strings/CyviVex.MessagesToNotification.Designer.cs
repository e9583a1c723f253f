namespace Breeze2.Strings
{
    internal partial class CyviVex
    {
        internal static string messages_interst_incomingCall_vvmMsg_video
        {
            get { return ResourceManager.GetString("messages_interst_incomingCall_vvmMsg_video", resourceCulture); }
        }

        internal static string messages_interst_incomingCall_vvmMsg_video_external
        {
            get { return ResourceManager.GetString("messages_interst_incomingCall_vvmMsg_video_external", resourceCulture); }
        }

        internal static string messages_interst_incomingCall_vvmMsg_voice
        {
            get { return ResourceManager.GetString("messages_interst_incomingCall_vvmMsg_voice", resourceCulture); }
        }

        internal static string messages_interst_incomingCall_vvmMsg_voice_external
        {
            get { return ResourceManager.GetString("messages_interst_incomingCall_vvmMsg_voice_external", resourceCulture); }
        }

        internal static string messages_interst_intro_contactDirectory
        {
            get { return ResourceManager.GetString("messages_interst_intro_contactDirectory", resourceCulture); }
        }

        internal static string messages_interst_intro_contactPersonal
        {
            get { return ResourceManager.GetString("messages_interst_intro_contactPersonal", resourceCulture); }
        }

        internal static string messages_interst_intro_external
        {
            get { return ResourceManager.GetString("messages_interst_intro_external", resourceCulture); }
        }

        internal static string messages_interst_intro_group_private
        {
            get { return ResourceManager.GetString("messages_interst_intro_group_private", resourceCulture); }
        }

        internal static string messages_interst_intro_group_private_withDescription
        {
            get { return ResourceManager.GetString("messages_interst_intro_group_private_withDescription", resourceCulture); }
        }

        internal static string messages_interst_intro_group_public
        {
            get { return ResourceManager.GetString("messages_interst_intro_group_public", resourceCulture); }
        }

        internal static string messages_interst_intro_group_public_withDescription
        {
            get { return ResourceManager.GetString("messages_interst_intro_group_public_withDescription", resourceCulture); }
        }

        internal static string messages_interst_intro_meeting
        {
            get { return ResourceManager.GetString("messages_interst_intro_meeting", resourceCulture); }
        }

        internal static string messages_interst_intro_roomSystem
        {
            get { return ResourceManager.GetString("messages_interst_intro_roomSystem", resourceCulture); }
        }

        internal static string messages_interst_intro_user_remoteOrg
        {
            get { return ResourceManager.GetString("messages_interst_intro_user_remoteOrg", resourceCulture); }
        }

        internal static string messages_interst_intro_user_sameOrg
        {
            get { return ResourceManager.GetString("messages_interst_intro_user_sameOrg", resourceCulture); }
        }

        internal static string messages_interst_invitationForExistingInvitee
        {
            get { return ResourceManager.GetString("messages_interst_invitationForExistingInvitee", resourceCulture); }
        }

        internal static string messages_interst_invitationForExistingInvitee_short
        {
            get { return ResourceManager.GetString("messages_interst_invitationForExistingInvitee_short", resourceCulture); }
        }

        internal static string messages_interst_invited_you
        {
            get { return ResourceManager.GetString("messages_interst_invited_you", resourceCulture); }
        }

        internal static string messages_interst_invited_you_short
        {
            get { return ResourceManager.GetString("messages_interst_invited_you_short", resourceCulture); }
        }

        internal static string messages_interst_inviteeExists
        {
            get { return ResourceManager.GetString("messages_interst_inviteeExists", resourceCulture); }
        }

        internal static string messages_interst_inviteeExists_short
        {
            get { return ResourceManager.GetString("messages_interst_inviteeExists_short", resourceCulture); }
        }

        internal static string messages_interst_inviteeJoined
        {
            get { return ResourceManager.GetString("messages_interst_inviteeJoined", resourceCulture); }
        }

        internal static string messages_interst_inviteeJoined_short
        {
            get { return ResourceManager.GetString("messages_interst_inviteeJoined_short", resourceCulture); }
        }

        internal static string messages_interst_joined
        {
            get { return ResourceManager.GetString("messages_interst_joined", resourceCulture); }
        }

        internal static string messages_interst_joined_short
        {
            get { return ResourceManager.GetString("messages_interst_joined_short", resourceCulture); }
        }

        internal static string messages_interst_joined_you
        {
            get { return ResourceManager.GetString("messages_interst_joined_you", resourceCulture); }
        }

        internal static string messages_interst_joined_you_short
        {
            get { return ResourceManager.GetString("messages_interst_joined_you_short", resourceCulture); }
        }

        internal static string messages_interst_left
        {
            get { return ResourceManager.GetString("messages_interst_left", resourceCulture); }
        }

        internal static string messages_interst_left_short
        {
            get { return ResourceManager.GetString("messages_interst_left_short", resourceCulture); }
        }

        internal static string messages_interst_left_you
        {
            get { return ResourceManager.GetString("messages_interst_left_you", resourceCulture); }
        }

        internal static string messages_interst_left_you_short
        {
            get { return ResourceManager.GetString("messages_interst_left_you_short", resourceCulture); }
        }

        internal static string messages_interst_madePrivate
        {
            get { return ResourceManager.GetString("messages_interst_madePrivate", resourceCulture); }
        }

        internal static string messages_interst_madePrivate_short
        {
            get { return ResourceManager.GetString("messages_interst_madePrivate_short", resourceCulture); }
        }

        internal static string messages_interst_madePrivate_you
        {
            get { return ResourceManager.GetString("messages_interst_madePrivate_you", resourceCulture); }
        }

        internal static string messages_interst_madePublic
        {
            get { return ResourceManager.GetString("messages_interst_madePublic", resourceCulture); }
        }

        internal static string messages_interst_madePublic_short
        {
            get { return ResourceManager.GetString("messages_interst_madePublic_short", resourceCulture); }
        }

        internal static string messages_interst_madePublic_you
        {
            get { return ResourceManager.GetString("messages_interst_madePublic_you", resourceCulture); }
        }

        internal static string messages_interst_meet
        {
            get { return ResourceManager.GetString("messages_interst_meet", resourceCulture); }
        }

        internal static string messages_interst_meet_you
        {
            get { return ResourceManager.GetString("messages_interst_meet_you", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered_external_video
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered_external_video", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered_external_voice
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered_external_voice", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered_short
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered_short", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered_video
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered_video", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered_video_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered_video_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered_voice
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered_voice", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_answered_voice_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_answered_voice_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_busy
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_busy", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_busy_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_busy_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_busy_short
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_busy_short", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_busy_video
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_busy_video", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_busy_video_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_busy_video_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_busy_voice
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_busy_voice", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_busy_voice_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_busy_voice_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_notConnected
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_notConnected", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_notConnected_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_notConnected_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_notConnected_short
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_notConnected_short", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_notConnected_video
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_notConnected_video", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_notConnected_video_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_notConnected_video_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_notConnected_voice
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_notConnected_voice", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_notConnected_voice_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_notConnected_voice_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_rejected
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_rejected", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_rejected_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_rejected_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_rejected_short
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_rejected_short", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_rejected_video
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_rejected_video", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_rejected_video_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_rejected_video_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_rejected_voice
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_rejected_voice", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_rejected_voice_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_rejected_voice_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_unanswered
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_unanswered", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_unanswered_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_unanswered_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_unanswered_short
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_unanswered_short", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_unanswered_video
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_unanswered_video", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_unanswered_video_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_unanswered_video_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_unanswered_voice
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_unanswered_voice", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_unanswered_voice_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_unanswered_voice_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_vvmMsg
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_vvmMsg", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_vvmMsg_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_vvmMsg_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_vvmMsg_short
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_vvmMsg_short", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_vvmMsg_video
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_vvmMsg_video", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_vvmMsg_video_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_vvmMsg_video_external", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_vvmMsg_voice
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_vvmMsg_voice", resourceCulture); }
        }

        internal static string messages_interst_outgoingCall_vvmMsg_voice_external
        {
            get { return ResourceManager.GetString("messages_interst_outgoingCall_vvmMsg_voice_external", resourceCulture); }
        }

        internal static string messages_interst_removed
        {
            get { return ResourceManager.GetString("messages_interst_removed", resourceCulture); }
        }

        internal static string messages_interst_removed_short
        {
            get { return ResourceManager.GetString("messages_interst_removed_short", resourceCulture); }
        }

        internal static string messages_interst_removed_you
        {
            get { return ResourceManager.GetString("messages_interst_removed_you", resourceCulture); }
        }

        internal static string messages_interst_removed_you_short
        {
            get { return ResourceManager.GetString("messages_interst_removed_you_short", resourceCulture); }
        }

        internal static string messages_interst_removed_you_unknown
        {
            get { return ResourceManager.GetString("messages_interst_removed_you_unknown", resourceCulture); }
        }

        internal static string messages_interst_transferred
        {
            get { return ResourceManager.GetString("messages_interst_transferred", resourceCulture); }
        }

        internal static string messages_interst_unsupportedMessage
        {
            get { return ResourceManager.GetString("messages_interst_unsupportedMessage", resourceCulture); }
        }

        internal static string messages_interst_unsupportedMessage_desktop
        {
            get { return ResourceManager.GetString("messages_interst_unsupportedMessage_desktop", resourceCulture); }
        }

        internal static string messages_interst_unsupportedMessage_update_desktop_button
        {
            get { return ResourceManager.GetString("messages_interst_unsupportedMessage_update_desktop_button", resourceCulture); }
        }

        internal static string messages_interst_unsupportedMessage_update_mobile_button
        {
            get { return ResourceManager.GetString("messages_interst_unsupportedMessage_update_mobile_button", resourceCulture); }
        }

        internal static string messages_interst_userSignedUp
        {
            get { return ResourceManager.GetString("messages_interst_userSignedUp", resourceCulture); }
        }

        internal static string messages_interst_userSignedUp_short
        {
            get { return ResourceManager.GetString("messages_interst_userSignedUp_short", resourceCulture); }
        }

        internal static string messages_interst_you_added
        {
            get { return ResourceManager.GetString("messages_interst_you_added", resourceCulture); }
        }

        internal static string messages_interst_you_added_short
        {
            get { return ResourceManager.GetString("messages_interst_you_added_short", resourceCulture); }
        }

        internal static string messages_interst_you_removed
        {
            get { return ResourceManager.GetString("messages_interst_you_removed", resourceCulture); }
        }

        internal static string messages_interst_you_removed_short
        {
            get { return ResourceManager.GetString("messages_interst_you_removed_short", resourceCulture); }
        }

        internal static string messages_invite_button
        {
            get { return ResourceManager.GetString("messages_invite_button", resourceCulture); }
        }

        internal static string messages_inviteSent_description
        {
            get { return ResourceManager.GetString("messages_inviteSent_description", resourceCulture); }
        }

        internal static string messages_jumpToBottom_tooltip
        {
            get { return ResourceManager.GetString("messages_jumpToBottom_tooltip", resourceCulture); }
        }

        internal static string messages_meetingBar_app_text_ios
        {
            get { return ResourceManager.GetString("messages_meetingBar_app_text_ios", resourceCulture); }
        }

        internal static string messages_meetingBar_app_title_ios
        {
            get { return ResourceManager.GetString("messages_meetingBar_app_title_ios", resourceCulture); }
        }

        internal static string messages_meetingBar_button
        {
            get { return ResourceManager.GetString("messages_meetingBar_button", resourceCulture); }
        }

        internal static string messages_meetingBar_join_title_ios
        {
            get { return ResourceManager.GetString("messages_meetingBar_join_title_ios", resourceCulture); }
        }

        internal static string messages_meetingBar_room_dial_text
        {
            get { return ResourceManager.GetString("messages_meetingBar_room_dial_text", resourceCulture); }
        }

        internal static string messages_meetingBar_room_help_text
        {
            get { return ResourceManager.GetString("messages_meetingBar_room_help_text", resourceCulture); }
        }

        internal static string messages_meetingBar_room_help_title
        {
            get { return ResourceManager.GetString("messages_meetingBar_room_help_title", resourceCulture); }
        }

        internal static string messages_meetingBar_room_help_title_long
        {
            get { return ResourceManager.GetString("messages_meetingBar_room_help_title_long", resourceCulture); }
        }

        internal static string messages_meetingBar_room_title
        {
            get { return ResourceManager.GetString("messages_meetingBar_room_title", resourceCulture); }
        }

        internal static string messages_meetingBar_startMeeting_button
        {
            get { return ResourceManager.GetString("messages_meetingBar_startMeeting_button", resourceCulture); }
        }

        internal static string messages_meetingBar_startMeeting_text
        {
            get { return ResourceManager.GetString("messages_meetingBar_startMeeting_text", resourceCulture); }
        }

        internal static string messages_meetingBar_title
        {
            get { return ResourceManager.GetString("messages_meetingBar_title", resourceCulture); }
        }

        internal static string messages_meetMenu_meet
        {
            get { return ResourceManager.GetString("messages_meetMenu_meet", resourceCulture); }
        }

        internal static string messages_meetMenu_title
        {
            get { return ResourceManager.GetString("messages_meetMenu_title", resourceCulture); }
        }

        internal static string messages_messagingDisabled_domainBlacklisted_text
        {
            get { return ResourceManager.GetString("messages_messagingDisabled_domainBlacklisted_text", resourceCulture); }
        }

        internal static string messages_messagingDisabled_text
        {
            get { return ResourceManager.GetString("messages_messagingDisabled_text", resourceCulture); }
        }

        internal static string messages_name_userExternal
        {
            get { return ResourceManager.GetString("messages_name_userExternal", resourceCulture); }
        }

        internal static string messages_name_userExternal_append
        {
            get { return ResourceManager.GetString("messages_name_userExternal_append", resourceCulture); }
        }

        internal static string messages_new_messages
        {
            get { return ResourceManager.GetString("messages_new_messages", resourceCulture); }
        }

        internal static string messages_noAccount
        {
            get { return ResourceManager.GetString("messages_noAccount", resourceCulture); }
        }

        internal static string messages_notMember
        {
            get { return ResourceManager.GetString("messages_notMember", resourceCulture); }
        }

        internal static string messages_notMember_preview
        {
            get { return ResourceManager.GetString("messages_notMember_preview", resourceCulture); }
        }

        internal static string messages_rejoin_button
        {
            get { return ResourceManager.GetString("messages_rejoin_button", resourceCulture); }
        }

        internal static string messages_rejoin_external_group
        {
            get { return ResourceManager.GetString("messages_rejoin_external_group", resourceCulture); }
        }

        internal static string messages_rejoin_private
        {
            get { return ResourceManager.GetString("messages_rejoin_private", resourceCulture); }
        }

        internal static string messages_rejoin_private_group
        {
            get { return ResourceManager.GetString("messages_rejoin_private_group", resourceCulture); }
        }

        internal static string messages_remoteUser_noMessaging
        {
            get { return ResourceManager.GetString("messages_remoteUser_noMessaging", resourceCulture); }
        }

        internal static string messages_reply_tooltip
        {
            get { return ResourceManager.GetString("messages_reply_tooltip", resourceCulture); }
        }

        internal static string messages_send_hint
        {
            get { return ResourceManager.GetString("messages_send_hint", resourceCulture); }
        }

        internal static string messages_send_placeholder
        {
            get { return ResourceManager.GetString("messages_send_placeholder", resourceCulture); }
        }

        internal static string messages_send_too_long
        {
            get { return ResourceManager.GetString("messages_send_too_long", resourceCulture); }
        }

        internal static string messages_send_too_long_plural
        {
            get { return ResourceManager.GetString("messages_send_too_long_plural", resourceCulture); }
        }

        internal static string messages_sent_preview
        {
            get { return ResourceManager.GetString("messages_sent_preview", resourceCulture); }
        }

        internal static string messages_sent_preview_you
        {
            get { return ResourceManager.GetString("messages_sent_preview_you", resourceCulture); }
        }

        internal static string messages_showAllText_button
        {
            get { return ResourceManager.GetString("messages_showAllText_button", resourceCulture); }
        }

        internal static string messages_subtitle_busy
        {
            get { return ResourceManager.GetString("messages_subtitle_busy", resourceCulture); }
        }

        internal static string messages_subtitle_externalGroup
        {
            get { return ResourceManager.GetString("messages_subtitle_externalGroup", resourceCulture); }
        }

        internal static string messages_subtitle_externalUser
        {
            get { return ResourceManager.GetString("messages_subtitle_externalUser", resourceCulture); }
        }

        internal static string messages_subtitle_lastSeen_date
        {
            get { return ResourceManager.GetString("messages_subtitle_lastSeen_date", resourceCulture); }
        }

        internal static string messages_subtitle_lastSeen_day
        {
            get { return ResourceManager.GetString("messages_subtitle_lastSeen_day", resourceCulture); }
        }

        internal static string messages_subtitle_lastSeen_today
        {
            get { return ResourceManager.GetString("messages_subtitle_lastSeen_today", resourceCulture); }
        }

        internal static string messages_subtitle_lastSeen_yesterday
        {
            get { return ResourceManager.GetString("messages_subtitle_lastSeen_yesterday", resourceCulture); }
        }

        internal static string messages_subtitle_nodeOffline
        {
            get { return ResourceManager.GetString("messages_subtitle_nodeOffline", resourceCulture); }
        }

        internal static string messages_subtitle_offline
        {
            get { return ResourceManager.GetString("messages_subtitle_offline", resourceCulture); }
        }

        internal static string messages_subtitle_online
        {
            get { return ResourceManager.GetString("messages_subtitle_online", resourceCulture); }
        }

        internal static string messages_title
        {
            get { return ResourceManager.GetString("messages_title", resourceCulture); }
        }

        internal static string messages_unreadCount_description
        {
            get { return ResourceManager.GetString("messages_unreadCount_description", resourceCulture); }
        }

        internal static string messages_unreadCount_plural_description
        {
            get { return ResourceManager.GetString("messages_unreadCount_plural_description", resourceCulture); }
        }

        internal static string messages_userBlock_button
        {
            get { return ResourceManager.GetString("messages_userBlock_button", resourceCulture); }
        }

        internal static string messages_userUnblock_button
        {
            get { return ResourceManager.GetString("messages_userUnblock_button", resourceCulture); }
        }

        internal static string mobile_forcedUpdate_description
        {
            get { return ResourceManager.GetString("mobile_forcedUpdate_description", resourceCulture); }
        }

        internal static string mobile_forcedUpdate_store_button_android
        {
            get { return ResourceManager.GetString("mobile_forcedUpdate_store_button_android", resourceCulture); }
        }

        internal static string mobile_forcedUpdate_store_button_ios
        {
            get { return ResourceManager.GetString("mobile_forcedUpdate_store_button_ios", resourceCulture); }
        }

        internal static string mobile_forcedUpdate_title
        {
            get { return ResourceManager.GetString("mobile_forcedUpdate_title", resourceCulture); }
        }

        internal static string moreOptions_tooltip
        {
            get { return ResourceManager.GetString("moreOptions_tooltip", resourceCulture); }
        }

        internal static string name_label
        {
            get { return ResourceManager.GetString("name_label", resourceCulture); }
        }

        internal static string newCall_empty_text
        {
            get { return ResourceManager.GetString("newCall_empty_text", resourceCulture); }
        }

        internal static string newCall_hint
        {
            get { return ResourceManager.GetString("newCall_hint", resourceCulture); }
        }

        internal static string newCall_noContacts_placeholder_text
        {
            get { return ResourceManager.GetString("newCall_noContacts_placeholder_text", resourceCulture); }
        }

        internal static string newCall_title
        {
            get { return ResourceManager.GetString("newCall_title", resourceCulture); }
        }

        internal static string newChat_empty_text
        {
            get { return ResourceManager.GetString("newChat_empty_text", resourceCulture); }
        }

        internal static string newChat_empty_text_crossOrg
        {
            get { return ResourceManager.GetString("newChat_empty_text_crossOrg", resourceCulture); }
        }

        internal static string newChat_hint
        {
            get { return ResourceManager.GetString("newChat_hint", resourceCulture); }
        }

        internal static string newChat_hint_crossOrg
        {
            get { return ResourceManager.GetString("newChat_hint_crossOrg", resourceCulture); }
        }

        internal static string newChat_peopleInYourOrganization_title
        {
            get { return ResourceManager.GetString("newChat_peopleInYourOrganization_title", resourceCulture); }
        }

        internal static string newChat_title
        {
            get { return ResourceManager.GetString("newChat_title", resourceCulture); }
        }

        internal static string newGroup_addPeople
        {
            get { return ResourceManager.GetString("newGroup_addPeople", resourceCulture); }
        }

        internal static string newGroup_button
        {
            get { return ResourceManager.GetString("newGroup_button", resourceCulture); }
        }

        internal static string newGroup_create_button
        {
            get { return ResourceManager.GetString("newGroup_create_button", resourceCulture); }
        }

        internal static string newGroup_description_hint
        {
            get { return ResourceManager.GetString("newGroup_description_hint", resourceCulture); }
        }

        internal static string newGroup_name_hint
        {
            get { return ResourceManager.GetString("newGroup_name_hint", resourceCulture); }
        }

        internal static string newGroup_privacy
        {
            get { return ResourceManager.GetString("newGroup_privacy", resourceCulture); }
        }

        internal static string newGroup_privacy_private
        {
            get { return ResourceManager.GetString("newGroup_privacy_private", resourceCulture); }
        }

        internal static string newGroup_privacy_public
        {
            get { return ResourceManager.GetString("newGroup_privacy_public", resourceCulture); }
        }

        internal static string newGroup_title
        {
            get { return ResourceManager.GetString("newGroup_title", resourceCulture); }
        }

        internal static string newGroupAddPeople_button
        {
            get { return ResourceManager.GetString("newGroupAddPeople_button", resourceCulture); }
        }

        internal static string newGroupAddPeople_empty_text
        {
            get { return ResourceManager.GetString("newGroupAddPeople_empty_text", resourceCulture); }
        }

        internal static string newGroupAddPeople_hint
        {
            get { return ResourceManager.GetString("newGroupAddPeople_hint", resourceCulture); }
        }

        internal static string newGroupAddPeople_title
        {
            get { return ResourceManager.GetString("newGroupAddPeople_title", resourceCulture); }
        }

        internal static string newMenu_arrow
        {
            get { return ResourceManager.GetString("newMenu_arrow", resourceCulture); }
        }

        internal static string newMenu_arrow_desktop
        {
            get { return ResourceManager.GetString("newMenu_arrow_desktop", resourceCulture); }
        }

        internal static string newMenu_call
        {
            get { return ResourceManager.GetString("newMenu_call", resourceCulture); }
        }

        internal static string newMenu_chat
        {
            get { return ResourceManager.GetString("newMenu_chat", resourceCulture); }
        }

        internal static string newMenu_group
        {
            get { return ResourceManager.GetString("newMenu_group", resourceCulture); }
        }

        internal static string newMenu_inviteToCyviVex
        {
            get { return ResourceManager.GetString("newMenu_inviteToCyviVex", resourceCulture); }
        }

        internal static string newMenu_joinPublicGroup
        {
            get { return ResourceManager.GetString("newMenu_joinPublicGroup", resourceCulture); }
        }

        internal static string newMenu_meeting
        {
            get { return ResourceManager.GetString("newMenu_meeting", resourceCulture); }
        }

        internal static string noThanks_button
        {
            get { return ResourceManager.GetString("noThanks_button", resourceCulture); }
        }

        internal static string notification_call_missed
        {
            get { return ResourceManager.GetString("notification_call_missed", resourceCulture); }
        }

        internal static string notification_call_missed_single
        {
            get { return ResourceManager.GetString("notification_call_missed_single", resourceCulture); }
        }

        internal static string notification_call_missed_title
        {
            get { return ResourceManager.GetString("notification_call_missed_title", resourceCulture); }
        }

        internal static string notification_call_missed_unlockDevice_android
        {
            get { return ResourceManager.GetString("notification_call_missed_unlockDevice_android", resourceCulture); }
        }

        internal static string notification_call_ongoing_audio
        {
            get { return ResourceManager.GetString("notification_call_ongoing_audio", resourceCulture); }
        }

        internal static string notification_call_ongoing_audio_timed
        {
            get { return ResourceManager.GetString("notification_call_ongoing_audio_timed", resourceCulture); }
        }

        internal static string notification_call_ongoing_conference
        {
            get { return ResourceManager.GetString("notification_call_ongoing_conference", resourceCulture); }
        }

        internal static string notification_call_ongoing_conference_timed
        {
            get { return ResourceManager.GetString("notification_call_ongoing_conference_timed", resourceCulture); }
        }

        internal static string notification_call_ongoing_video
        {
            get { return ResourceManager.GetString("notification_call_ongoing_video", resourceCulture); }
        }

        internal static string notification_call_ongoing_video_timed
        {
            get { return ResourceManager.GetString("notification_call_ongoing_video_timed", resourceCulture); }
        }
    }
}
