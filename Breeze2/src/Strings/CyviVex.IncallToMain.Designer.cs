namespace Breeze2.Strings {
    internal partial class CyviVex {
        
        internal static string incall_stats_loss_value_single {
            get {
                return ResourceManager.GetString("incall_stats_loss_value_single", resourceCulture);
            }
        }
        
        internal static string incall_stats_receive {
            get {
                return ResourceManager.GetString("incall_stats_receive", resourceCulture);
            }
        }
        
        internal static string incall_stats_resolution {
            get {
                return ResourceManager.GetString("incall_stats_resolution", resourceCulture);
            }
        }
        
        internal static string incall_stats_title {
            get {
                return ResourceManager.GetString("incall_stats_title", resourceCulture);
            }
        }
        
        internal static string incall_stats_transmit {
            get {
                return ResourceManager.GetString("incall_stats_transmit", resourceCulture);
            }
        }
        
        internal static string incall_stats_valueNone {
            get {
                return ResourceManager.GetString("incall_stats_valueNone", resourceCulture);
            }
        }
        
        internal static string incall_stats_video {
            get {
                return ResourceManager.GetString("incall_stats_video", resourceCulture);
            }
        }
        
        internal static string invite_anonymousOrg_button {
            get {
                return ResourceManager.GetString("invite_anonymousOrg_button", resourceCulture);
            }
        }
        
        internal static string invite_anonymousOrg_text {
            get {
                return ResourceManager.GetString("invite_anonymousOrg_text", resourceCulture);
            }
        }
        
        internal static string invite_anonymousOrg_title {
            get {
                return ResourceManager.GetString("invite_anonymousOrg_title", resourceCulture);
            }
        }
        
        internal static string invite_downloadLink {
            get {
                return ResourceManager.GetString("invite_downloadLink", resourceCulture);
            }
        }
        
        internal static string invite_downloadLink_anonOrg {
            get {
                return ResourceManager.GetString("invite_downloadLink_anonOrg", resourceCulture);
            }
        }
        
        internal static string invite_downloadLink_org {
            get {
                return ResourceManager.GetString("invite_downloadLink_org", resourceCulture);
            }
        }
        
        internal static string invite_messageBody {
            get {
                return ResourceManager.GetString("invite_messageBody", resourceCulture);
            }
        }
        
        internal static string invite_messageSubject {
            get {
                return ResourceManager.GetString("invite_messageSubject", resourceCulture);
            }
        }
        
        internal static string invite_shareLink_button {
            get {
                return ResourceManager.GetString("invite_shareLink_button", resourceCulture);
            }
        }
        
        internal static string invite_shareViaEmail_button {
            get {
                return ResourceManager.GetString("invite_shareViaEmail_button", resourceCulture);
            }
        }
        
        internal static string invite_usersMultiple_button {
            get {
                return ResourceManager.GetString("invite_usersMultiple_button", resourceCulture);
            }
        }
        
        internal static string invite_usersMultiple_text {
            get {
                return ResourceManager.GetString("invite_usersMultiple_text", resourceCulture);
            }
        }
        
        internal static string invite_usersMultiple_title {
            get {
                return ResourceManager.GetString("invite_usersMultiple_title", resourceCulture);
            }
        }
        
        internal static string invite_usersSingle_button {
            get {
                return ResourceManager.GetString("invite_usersSingle_button", resourceCulture);
            }
        }
        
        internal static string invite_usersSingle_text {
            get {
                return ResourceManager.GetString("invite_usersSingle_text", resourceCulture);
            }
        }
        
        internal static string invite_usersSingle_title {
            get {
                return ResourceManager.GetString("invite_usersSingle_title", resourceCulture);
            }
        }
        
        internal static string inviteEmail_copyLink_tooltip {
            get {
                return ResourceManager.GetString("inviteEmail_copyLink_tooltip", resourceCulture);
            }
        }
        
        internal static string ios_attachments_menu_camera {
            get {
                return ResourceManager.GetString("ios_attachments_menu_camera", resourceCulture);
            }
        }
        
        internal static string ios_attachments_menu_files {
            get {
                return ResourceManager.GetString("ios_attachments_menu_files", resourceCulture);
            }
        }
        
        internal static string ios_attachments_menu_photos {
            get {
                return ResourceManager.GetString("ios_attachments_menu_photos", resourceCulture);
            }
        }
        
        internal static string ios_login_permissions_continue {
            get {
                return ResourceManager.GetString("ios_login_permissions_continue", resourceCulture);
            }
        }
        
        internal static string ios_login_permissions_description {
            get {
                return ResourceManager.GetString("ios_login_permissions_description", resourceCulture);
            }
        }
        
        internal static string ios_login_permissions_description_restricted {
            get {
                return ResourceManager.GetString("ios_login_permissions_description_restricted", resourceCulture);
            }
        }
        
        internal static string ios_login_permissions_title {
            get {
                return ResourceManager.GetString("ios_login_permissions_title", resourceCulture);
            }
        }
        
        internal static string ios_login_permissions_title_restricted {
            get {
                return ResourceManager.GetString("ios_login_permissions_title_restricted", resourceCulture);
            }
        }
        
        internal static string ios_messages_meetingBar_more_button {
            get {
                return ResourceManager.GetString("ios_messages_meetingBar_more_button", resourceCulture);
            }
        }
        
        internal static string ios_messages_menu_copy {
            get {
                return ResourceManager.GetString("ios_messages_menu_copy", resourceCulture);
            }
        }
        
        internal static string ios_messages_share_title {
            get {
                return ResourceManager.GetString("ios_messages_share_title", resourceCulture);
            }
        }
        
        internal static string ios_messages_urlMenu_copy {
            get {
                return ResourceManager.GetString("ios_messages_urlMenu_copy", resourceCulture);
            }
        }
        
        internal static string ios_messages_urlMenu_open {
            get {
                return ResourceManager.GetString("ios_messages_urlMenu_open", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_bluetooth {
            get {
                return ResourceManager.GetString("ios_plist_usage_bluetooth", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_camera {
            get {
                return ResourceManager.GetString("ios_plist_usage_camera", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_camera_incomingCallRejected_text {
            get {
                return ResourceManager.GetString("ios_plist_usage_camera_incomingCallRejected_text", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_camera_rejected_text {
            get {
                return ResourceManager.GetString("ios_plist_usage_camera_rejected_text", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_contacts {
            get {
                return ResourceManager.GetString("ios_plist_usage_contacts", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_media {
            get {
                return ResourceManager.GetString("ios_plist_usage_media", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_mic {
            get {
                return ResourceManager.GetString("ios_plist_usage_mic", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_mic_incomingCallRejected_text {
            get {
                return ResourceManager.GetString("ios_plist_usage_mic_incomingCallRejected_text", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_mic_rejected_text {
            get {
                return ResourceManager.GetString("ios_plist_usage_mic_rejected_text", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_photos {
            get {
                return ResourceManager.GetString("ios_plist_usage_photos", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_photos_rejected_text {
            get {
                return ResourceManager.GetString("ios_plist_usage_photos_rejected_text", resourceCulture);
            }
        }
        
        internal static string ios_plist_usage_rejected_settings_button {
            get {
                return ResourceManager.GetString("ios_plist_usage_rejected_settings_button", resourceCulture);
            }
        }
        
        internal static string joinGroup_confirm_ios {
            get {
                return ResourceManager.GetString("joinGroup_confirm_ios", resourceCulture);
            }
        }
        
        internal static string joinGroup_empty_text {
            get {
                return ResourceManager.GetString("joinGroup_empty_text", resourceCulture);
            }
        }
        
        internal static string joinGroup_hint {
            get {
                return ResourceManager.GetString("joinGroup_hint", resourceCulture);
            }
        }
        
        internal static string joinGroup_join_ios {
            get {
                return ResourceManager.GetString("joinGroup_join_ios", resourceCulture);
            }
        }
        
        internal static string joinGroup_results_active {
            get {
                return ResourceManager.GetString("joinGroup_results_active", resourceCulture);
            }
        }
        
        internal static string joinGroup_results_public {
            get {
                return ResourceManager.GetString("joinGroup_results_public", resourceCulture);
            }
        }
        
        internal static string joinGroup_title {
            get {
                return ResourceManager.GetString("joinGroup_title", resourceCulture);
            }
        }
        
        internal static string joinInfo_copy_button {
            get {
                return ResourceManager.GetString("joinInfo_copy_button", resourceCulture);
            }
        }
        
        internal static string joinInfo_copy_tooltip {
            get {
                return ResourceManager.GetString("joinInfo_copy_tooltip", resourceCulture);
            }
        }
        
        internal static string joinInfo_instruction_mobile {
            get {
                return ResourceManager.GetString("joinInfo_instruction_mobile", resourceCulture);
            }
        }
        
        internal static string joinInfo_notification_meetingLink_title {
            get {
                return ResourceManager.GetString("joinInfo_notification_meetingLink_title", resourceCulture);
            }
        }
        
        internal static string joinInfo_notification_text {
            get {
                return ResourceManager.GetString("joinInfo_notification_text", resourceCulture);
            }
        }
        
        internal static string joinInfo_notification_title {
            get {
                return ResourceManager.GetString("joinInfo_notification_title", resourceCulture);
            }
        }
        
        internal static string kb_backgroundToggle_windows {
            get {
                return ResourceManager.GetString("kb_backgroundToggle_windows", resourceCulture);
            }
        }
        
        internal static string kb_cameraToggle_mac {
            get {
                return ResourceManager.GetString("kb_cameraToggle_mac", resourceCulture);
            }
        }
        
        internal static string kb_cameraToggle_windows {
            get {
                return ResourceManager.GetString("kb_cameraToggle_windows", resourceCulture);
            }
        }
        
        internal static string kb_chat_archive_mac {
            get {
                return ResourceManager.GetString("kb_chat_archive_mac", resourceCulture);
            }
        }
        
        internal static string kb_chat_archive_windows {
            get {
                return ResourceManager.GetString("kb_chat_archive_windows", resourceCulture);
            }
        }
        
        internal static string kb_chat_markUnread_mac {
            get {
                return ResourceManager.GetString("kb_chat_markUnread_mac", resourceCulture);
            }
        }
        
        internal static string kb_chat_markUnread_windows {
            get {
                return ResourceManager.GetString("kb_chat_markUnread_windows", resourceCulture);
            }
        }
        
        internal static string kb_microphoneToggle_mac {
            get {
                return ResourceManager.GetString("kb_microphoneToggle_mac", resourceCulture);
            }
        }
        
        internal static string kb_microphoneToggle_windows {
            get {
                return ResourceManager.GetString("kb_microphoneToggle_windows", resourceCulture);
            }
        }
        
        internal static string kb_search_windows {
            get {
                return ResourceManager.GetString("kb_search_windows", resourceCulture);
            }
        }
        
        internal static string kb_stringWithShortcut {
            get {
                return ResourceManager.GetString("kb_stringWithShortcut", resourceCulture);
            }
        }
        
        internal static string learnMore_button {
            get {
                return ResourceManager.GetString("learnMore_button", resourceCulture);
            }
        }
        
        internal static string login_continue {
            get {
                return ResourceManager.GetString("login_continue", resourceCulture);
            }
        }
        
        internal static string login_continue_mom {
            get {
                return ResourceManager.GetString("login_continue_mom", resourceCulture);
            }
        }
        
        internal static string login_continueWithEmail_button {
            get {
                return ResourceManager.GetString("login_continueWithEmail_button", resourceCulture);
            }
        }
        
        internal static string login_continueWithGoogle_button {
            get {
                return ResourceManager.GetString("login_continueWithGoogle_button", resourceCulture);
            }
        }
        
        internal static string login_continueWithMicrosoft_button {
            get {
                return ResourceManager.GetString("login_continueWithMicrosoft_button", resourceCulture);
            }
        }
        
        internal static string login_dismiss_button {
            get {
                return ResourceManager.GetString("login_dismiss_button", resourceCulture);
            }
        }
        
        internal static string login_done_button {
            get {
                return ResourceManager.GetString("login_done_button", resourceCulture);
            }
        }
        
        internal static string login_done_joinedOrganization_text {
            get {
                return ResourceManager.GetString("login_done_joinedOrganization_text", resourceCulture);
            }
        }
        
        internal static string login_done_joinedOrganization_title {
            get {
                return ResourceManager.GetString("login_done_joinedOrganization_title", resourceCulture);
            }
        }
        
        internal static string login_done_newOrganization_text {
            get {
                return ResourceManager.GetString("login_done_newOrganization_text", resourceCulture);
            }
        }
        
        internal static string login_done_newOrganization_title {
            get {
                return ResourceManager.GetString("login_done_newOrganization_title", resourceCulture);
            }
        }
        
        internal static string login_done_restricted_text {
            get {
                return ResourceManager.GetString("login_done_restricted_text", resourceCulture);
            }
        }
        
        internal static string login_done_restricted_title {
            get {
                return ResourceManager.GetString("login_done_restricted_title", resourceCulture);
            }
        }
        
        internal static string login_done_welcome {
            get {
                return ResourceManager.GetString("login_done_welcome", resourceCulture);
            }
        }
        
        internal static string login_email_hint {
            get {
                return ResourceManager.GetString("login_email_hint", resourceCulture);
            }
        }
        
        internal static string login_emailField_label {
            get {
                return ResourceManager.GetString("login_emailField_label", resourceCulture);
            }
        }
        
        internal static string login_enterCode_missing {
            get {
                return ResourceManager.GetString("login_enterCode_missing", resourceCulture);
            }
        }
        
        internal static string login_enterCode_prompt {
            get {
                return ResourceManager.GetString("login_enterCode_prompt", resourceCulture);
            }
        }
        
        internal static string login_enterCode_title {
            get {
                return ResourceManager.GetString("login_enterCode_title", resourceCulture);
            }
        }
        
        internal static string login_error_auth_timeout_text {
            get {
                return ResourceManager.GetString("login_error_auth_timeout_text", resourceCulture);
            }
        }
        
        internal static string login_error_auth_timeout_title {
            get {
                return ResourceManager.GetString("login_error_auth_timeout_title", resourceCulture);
            }
        }
        
        internal static string login_error_breeze_disabled_text {
            get {
                return ResourceManager.GetString("login_error_breeze_disabled_text", resourceCulture);
            }
        }
        
        internal static string login_error_breeze_disabled_title {
            get {
                return ResourceManager.GetString("login_error_breeze_disabled_title", resourceCulture);
            }
        }
        
        internal static string login_error_duplicate_org_name_text {
            get {
                return ResourceManager.GetString("login_error_duplicate_org_name_text", resourceCulture);
            }
        }
        
        internal static string login_error_duplicate_org_name_title {
            get {
                return ResourceManager.GetString("login_error_duplicate_org_name_title", resourceCulture);
            }
        }
        
        internal static string login_error_email_meetingID_action {
            get {
                return ResourceManager.GetString("login_error_email_meetingID_action", resourceCulture);
            }
        }
        
        internal static string login_error_email_meetingID_text {
            get {
                return ResourceManager.GetString("login_error_email_meetingID_text", resourceCulture);
            }
        }
        
        internal static string login_error_email_meetingID_title {
            get {
                return ResourceManager.GetString("login_error_email_meetingID_title", resourceCulture);
            }
        }
        
        internal static string login_error_incorrect_code_text {
            get {
                return ResourceManager.GetString("login_error_incorrect_code_text", resourceCulture);
            }
        }
        
        internal static string login_error_incorrect_code_title {
            get {
                return ResourceManager.GetString("login_error_incorrect_code_title", resourceCulture);
            }
        }
        
        internal static string login_error_internal_error_text {
            get {
                return ResourceManager.GetString("login_error_internal_error_text", resourceCulture);
            }
        }
        
        internal static string login_error_internal_error_title {
            get {
                return ResourceManager.GetString("login_error_internal_error_title", resourceCulture);
            }
        }
        
        internal static string login_error_invalid_user_details_text {
            get {
                return ResourceManager.GetString("login_error_invalid_user_details_text", resourceCulture);
            }
        }
        
        internal static string login_error_invalid_user_details_title {
            get {
                return ResourceManager.GetString("login_error_invalid_user_details_title", resourceCulture);
            }
        }
        
        internal static string login_error_requestCode_button {
            get {
                return ResourceManager.GetString("login_error_requestCode_button", resourceCulture);
            }
        }
        
        internal static string login_error_unavailable_text {
            get {
                return ResourceManager.GetString("login_error_unavailable_text", resourceCulture);
            }
        }
        
        internal static string login_error_unavailable_title {
            get {
                return ResourceManager.GetString("login_error_unavailable_title", resourceCulture);
            }
        }
        
        internal static string login_getStarted {
            get {
                return ResourceManager.GetString("login_getStarted", resourceCulture);
            }
        }
        
        internal static string login_header {
            get {
                return ResourceManager.GetString("login_header", resourceCulture);
            }
        }
        
        internal static string login_header_mobile {
            get {
                return ResourceManager.GetString("login_header_mobile", resourceCulture);
            }
        }
        
        internal static string login_header_mobile_mom {
            get {
                return ResourceManager.GetString("login_header_mobile_mom", resourceCulture);
            }
        }
        
        internal static string login_header_mom {
            get {
                return ResourceManager.GetString("login_header_mom", resourceCulture);
            }
        }
        
        internal static string login_incompatibleVersion_restarting {
            get {
                return ResourceManager.GetString("login_incompatibleVersion_restarting", resourceCulture);
            }
        }
        
        internal static string login_incompatibleVersion_upgradeWaiting {
            get {
                return ResourceManager.GetString("login_incompatibleVersion_upgradeWaiting", resourceCulture);
            }
        }
        
        internal static string login_incompatibleVersion_upgradeWaiting_description {
            get {
                return ResourceManager.GetString("login_incompatibleVersion_upgradeWaiting_description", resourceCulture);
            }
        }
        
        internal static string login_incompatibleVersion_upgrading {
            get {
                return ResourceManager.GetString("login_incompatibleVersion_upgrading", resourceCulture);
            }
        }
        
        internal static string login_incompatibleVersion_upgrading_description {
            get {
                return ResourceManager.GetString("login_incompatibleVersion_upgrading_description", resourceCulture);
            }
        }
        
        internal static string login_invalid_email_text {
            get {
                return ResourceManager.GetString("login_invalid_email_text", resourceCulture);
            }
        }
        
        internal static string login_invalid_email_title {
            get {
                return ResourceManager.GetString("login_invalid_email_title", resourceCulture);
            }
        }
        
        internal static string login_invite_button {
            get {
                return ResourceManager.GetString("login_invite_button", resourceCulture);
            }
        }
        
        internal static string login_invite_footer {
            get {
                return ResourceManager.GetString("login_invite_footer", resourceCulture);
            }
        }
        
        internal static string login_invite_header {
            get {
                return ResourceManager.GetString("login_invite_header", resourceCulture);
            }
        }
        
        internal static string login_invite_hint {
            get {
                return ResourceManager.GetString("login_invite_hint", resourceCulture);
            }
        }
        
        internal static string login_invite_title {
            get {
                return ResourceManager.GetString("login_invite_title", resourceCulture);
            }
        }
        
        internal static string login_inviteConfirm_button {
            get {
                return ResourceManager.GetString("login_inviteConfirm_button", resourceCulture);
            }
        }
        
        internal static string login_inviteSkip_button {
            get {
                return ResourceManager.GetString("login_inviteSkip_button", resourceCulture);
            }
        }
        
        internal static string login_joinMeeting_button {
            get {
                return ResourceManager.GetString("login_joinMeeting_button", resourceCulture);
            }
        }
        
        internal static string login_joinMeeting_mom_button {
            get {
                return ResourceManager.GetString("login_joinMeeting_mom_button", resourceCulture);
            }
        }
        
        internal static string login_lead_text {
            get {
                return ResourceManager.GetString("login_lead_text", resourceCulture);
            }
        }
        
        internal static string login_lead_text_mobile {
            get {
                return ResourceManager.GetString("login_lead_text_mobile", resourceCulture);
            }
        }
        
        internal static string login_lead_text_mom {
            get {
                return ResourceManager.GetString("login_lead_text_mom", resourceCulture);
            }
        }
        
        internal static string login_lead_text_mom_mobile {
            get {
                return ResourceManager.GetString("login_lead_text_mom_mobile", resourceCulture);
            }
        }
        
        internal static string login_meetings {
            get {
                return ResourceManager.GetString("login_meetings", resourceCulture);
            }
        }
        
        internal static string login_messaging {
            get {
                return ResourceManager.GetString("login_messaging", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_checkAddress_button {
            get {
                return ResourceManager.GetString("login_missingEmail_checkAddress_button", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_checkAddress_text {
            get {
                return ResourceManager.GetString("login_missingEmail_checkAddress_text", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_checkAddress_title {
            get {
                return ResourceManager.GetString("login_missingEmail_checkAddress_title", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_mailboxFull_description {
            get {
                return ResourceManager.GetString("login_missingEmail_mailboxFull_description", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_mailboxFull_title {
            get {
                return ResourceManager.GetString("login_missingEmail_mailboxFull_title", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_resend_button {
            get {
                return ResourceManager.GetString("login_missingEmail_resend_button", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_resend_text {
            get {
                return ResourceManager.GetString("login_missingEmail_resend_text", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_resend_title {
            get {
                return ResourceManager.GetString("login_missingEmail_resend_title", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_spam_text {
            get {
                return ResourceManager.GetString("login_missingEmail_spam_text", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_spam_title {
            get {
                return ResourceManager.GetString("login_missingEmail_spam_title", resourceCulture);
            }
        }
        
        internal static string login_missingEmail_title {
            get {
                return ResourceManager.GetString("login_missingEmail_title", resourceCulture);
            }
        }
        
        internal static string login_mobileNumber_hint {
            get {
                return ResourceManager.GetString("login_mobileNumber_hint", resourceCulture);
            }
        }
        
        internal static string login_mobileNumber_next_button {
            get {
                return ResourceManager.GetString("login_mobileNumber_next_button", resourceCulture);
            }
        }
        
        internal static string login_mobileNumber_text {
            get {
                return ResourceManager.GetString("login_mobileNumber_text", resourceCulture);
            }
        }
        
        internal static string login_mobileNumber_title {
            get {
                return ResourceManager.GetString("login_mobileNumber_title", resourceCulture);
            }
        }
        
        internal static string login_name_button {
            get {
                return ResourceManager.GetString("login_name_button", resourceCulture);
            }
        }
        
        internal static string login_name_description {
            get {
                return ResourceManager.GetString("login_name_description", resourceCulture);
            }
        }
        
        internal static string login_name_familyName_prompt {
            get {
                return ResourceManager.GetString("login_name_familyName_prompt", resourceCulture);
            }
        }
        
        internal static string login_name_firstName_prompt {
            get {
                return ResourceManager.GetString("login_name_firstName_prompt", resourceCulture);
            }
        }
        
        internal static string login_name_prompt {
            get {
                return ResourceManager.GetString("login_name_prompt", resourceCulture);
            }
        }
        
        internal static string login_name_title {
            get {
                return ResourceManager.GetString("login_name_title", resourceCulture);
            }
        }
        
        internal static string login_orContinueWithEmail_label {
            get {
                return ResourceManager.GetString("login_orContinueWithEmail_label", resourceCulture);
            }
        }
        
        internal static string login_organisation_button {
            get {
                return ResourceManager.GetString("login_organisation_button", resourceCulture);
            }
        }
        
        internal static string login_organisation_hint {
            get {
                return ResourceManager.GetString("login_organisation_hint", resourceCulture);
            }
        }
        
        internal static string login_organisation_prompt {
            get {
                return ResourceManager.GetString("login_organisation_prompt", resourceCulture);
            }
        }
        
        internal static string login_organisation_title {
            get {
                return ResourceManager.GetString("login_organisation_title", resourceCulture);
            }
        }
        
        internal static string login_privacyPolicy_link {
            get {
                return ResourceManager.GetString("login_privacyPolicy_link", resourceCulture);
            }
        }
        
        internal static string login_rejoin_button {
            get {
                return ResourceManager.GetString("login_rejoin_button", resourceCulture);
            }
        }
        
        internal static string login_rejoinMeeting_button {
            get {
                return ResourceManager.GetString("login_rejoinMeeting_button", resourceCulture);
            }
        }
        
        internal static string login_rejoinMeeting_title {
            get {
                return ResourceManager.GetString("login_rejoinMeeting_title", resourceCulture);
            }
        }
        
        internal static string login_restrictedWarning_changeEmail_button {
            get {
                return ResourceManager.GetString("login_restrictedWarning_changeEmail_button", resourceCulture);
            }
        }
        
        internal static string login_restrictedWarning_continue_button {
            get {
                return ResourceManager.GetString("login_restrictedWarning_continue_button", resourceCulture);
            }
        }
        
        internal static string login_restrictedWarning_text {
            get {
                return ResourceManager.GetString("login_restrictedWarning_text", resourceCulture);
            }
        }
        
        internal static string login_restrictedWarning_title {
            get {
                return ResourceManager.GetString("login_restrictedWarning_title", resourceCulture);
            }
        }
        
        internal static string login_slogan_desktop {
            get {
                return ResourceManager.GetString("login_slogan_desktop", resourceCulture);
            }
        }
        
        internal static string login_splash {
            get {
                return ResourceManager.GetString("login_splash", resourceCulture);
            }
        }
        
        internal static string login_terms {
            get {
                return ResourceManager.GetString("login_terms", resourceCulture);
            }
        }
        
        internal static string login_terms_link {
            get {
                return ResourceManager.GetString("login_terms_link", resourceCulture);
            }
        }
        
        internal static string login_termsAndPrivacy_description {
            get {
                return ResourceManager.GetString("login_termsAndPrivacy_description", resourceCulture);
            }
        }
        
        internal static string login_tooManyAttempts_sendCode_button {
            get {
                return ResourceManager.GetString("login_tooManyAttempts_sendCode_button", resourceCulture);
            }
        }
        
        internal static string login_tooManyAttempts_text {
            get {
                return ResourceManager.GetString("login_tooManyAttempts_text", resourceCulture);
            }
        }
        
        internal static string login_tooManyAttempts_title {
            get {
                return ResourceManager.GetString("login_tooManyAttempts_title", resourceCulture);
            }
        }
        
        internal static string login_video {
            get {
                return ResourceManager.GetString("login_video", resourceCulture);
            }
        }
        
        internal static string macos_32bit_reinstallWarning_description {
            get {
                return ResourceManager.GetString("macos_32bit_reinstallWarning_description", resourceCulture);
            }
        }
        
        internal static string macos_32bit_reinstallWarning_download_button {
            get {
                return ResourceManager.GetString("macos_32bit_reinstallWarning_download_button", resourceCulture);
            }
        }
        
        internal static string macos_32bit_reinstallWarning_later_button {
            get {
                return ResourceManager.GetString("macos_32bit_reinstallWarning_later_button", resourceCulture);
            }
        }
        
        internal static string macos_32bit_reinstallWarning_title {
            get {
                return ResourceManager.GetString("macos_32bit_reinstallWarning_title", resourceCulture);
            }
        }
        
        internal static string macos_keychainAccess_description {
            get {
                return ResourceManager.GetString("macos_keychainAccess_description", resourceCulture);
            }
        }
        
        internal static string macos_keychainAccess_title {
            get {
                return ResourceManager.GetString("macos_keychainAccess_title", resourceCulture);
            }
        }
        
        internal static string macos_login_permissions_description {
            get {
                return ResourceManager.GetString("macos_login_permissions_description", resourceCulture);
            }
        }
        
        internal static string macos_login_permissions_title {
            get {
                return ResourceManager.GetString("macos_login_permissions_title", resourceCulture);
            }
        }
        
        internal static string macOS_nonSupportedOSVersion {
            get {
                return ResourceManager.GetString("macOS_nonSupportedOSVersion", resourceCulture);
            }
        }
        
        internal static string macOS_nonSupportedOSVersion_title {
            get {
                return ResourceManager.GetString("macOS_nonSupportedOSVersion_title", resourceCulture);
            }
        }
        
        internal static string macOS_nonSupportedOSVersionWarning {
            get {
                return ResourceManager.GetString("macOS_nonSupportedOSVersionWarning", resourceCulture);
            }
        }
        
        internal static string macOS_nonSupportedOSVersionWarning_title {
            get {
                return ResourceManager.GetString("macOS_nonSupportedOSVersionWarning_title", resourceCulture);
            }
        }
        
        internal static string macOS_notifications_hidden {
            get {
                return ResourceManager.GetString("macOS_notifications_hidden", resourceCulture);
            }
        }
        
        internal static string macos_permissions_AV_button {
            get {
                return ResourceManager.GetString("macos_permissions_AV_button", resourceCulture);
            }
        }
        
        internal static string macos_permissions_call_reject_message {
            get {
                return ResourceManager.GetString("macos_permissions_call_reject_message", resourceCulture);
            }
        }
        
        internal static string macos_permissions_call_reject_title {
            get {
                return ResourceManager.GetString("macos_permissions_call_reject_title", resourceCulture);
            }
        }
        
        internal static string macos_permissions_camera_warning_message {
            get {
                return ResourceManager.GetString("macos_permissions_camera_warning_message", resourceCulture);
            }
        }
        
        internal static string macos_permissions_camera_warning_title {
            get {
                return ResourceManager.GetString("macos_permissions_camera_warning_title", resourceCulture);
            }
        }
        
        internal static string macos_permissions_deny_button {
            get {
                return ResourceManager.GetString("macos_permissions_deny_button", resourceCulture);
            }
        }
        
        internal static string macos_permissions_mic_warning_message {
            get {
                return ResourceManager.GetString("macos_permissions_mic_warning_message", resourceCulture);
            }
        }
        
        internal static string macos_permissions_mic_warning_title {
            get {
                return ResourceManager.GetString("macos_permissions_mic_warning_title", resourceCulture);
            }
        }
        
        internal static string macos_permissions_openSystemPreferences_button {
            get {
                return ResourceManager.GetString("macos_permissions_openSystemPreferences_button", resourceCulture);
            }
        }
        
        internal static string macos_permissions_screenRecording_description {
            get {
                return ResourceManager.GetString("macos_permissions_screenRecording_description", resourceCulture);
            }
        }
        
        internal static string macos_permissions_screenRecording_introText {
            get {
                return ResourceManager.GetString("macos_permissions_screenRecording_introText", resourceCulture);
            }
        }
        
        internal static string macos_permissions_screenRecording_introText_inCall {
            get {
                return ResourceManager.GetString("macos_permissions_screenRecording_introText_inCall", resourceCulture);
            }
        }
        
        internal static string macos_permissions_screenRecording_skip_button {
            get {
                return ResourceManager.GetString("macos_permissions_screenRecording_skip_button", resourceCulture);
            }
        }
        
        internal static string macos_permissions_screenRecording_start_button {
            get {
                return ResourceManager.GetString("macos_permissions_screenRecording_start_button", resourceCulture);
            }
        }
        
        internal static string macos_permissions_screenRecording_title {
            get {
                return ResourceManager.GetString("macos_permissions_screenRecording_title", resourceCulture);
            }
        }
        
        internal static string macos_permissions_settings_button {
            get {
                return ResourceManager.GetString("macos_permissions_settings_button", resourceCulture);
            }
        }
        
        internal static string main_recents_empty_text {
            get {
                return ResourceManager.GetString("main_recents_empty_text", resourceCulture);
            }
        }
        
        internal static string main_recents_empty_title {
            get {
                return ResourceManager.GetString("main_recents_empty_title", resourceCulture);
            }
        }
        
        internal static string main_recents_title {
            get {
                return ResourceManager.GetString("main_recents_title", resourceCulture);
            }
        }
        
        internal static string main_waiting_for_network {
            get {
                return ResourceManager.GetString("main_waiting_for_network", resourceCulture);
            }
        }
    }
}
