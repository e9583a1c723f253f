namespace Breeze2.Strings {
    internal partial class CyviVex {
        
        internal static string error_phone_offline_flight_mode {
            get {
                return ResourceManager.GetString("error_phone_offline_flight_mode", resourceCulture);
            }
        }
        
        internal static string error_phone_offline_flight_mode_connect_button {
            get {
                return ResourceManager.GetString("error_phone_offline_flight_mode_connect_button", resourceCulture);
            }
        }
        
        internal static string error_phone_offline_flight_mode_title {
            get {
                return ResourceManager.GetString("error_phone_offline_flight_mode_title", resourceCulture);
            }
        }
        
        internal static string error_required_label {
            get {
                return ResourceManager.GetString("error_required_label", resourceCulture);
            }
        }
        
        internal static string error_unknownLinkURL_text {
            get {
                return ResourceManager.GetString("error_unknownLinkURL_text", resourceCulture);
            }
        }
        
        internal static string error_unknownLinkURL_title {
            get {
                return ResourceManager.GetString("error_unknownLinkURL_title", resourceCulture);
            }
        }
        
        internal static string favorites_addTo_tooltip {
            get {
                return ResourceManager.GetString("favorites_addTo_tooltip", resourceCulture);
            }
        }
        
        internal static string favorites_empty_text {
            get {
                return ResourceManager.GetString("favorites_empty_text", resourceCulture);
            }
        }
        
        internal static string favorites_empty_title {
            get {
                return ResourceManager.GetString("favorites_empty_title", resourceCulture);
            }
        }
        
        internal static string favorites_removeFrom_tooltip {
            get {
                return ResourceManager.GetString("favorites_removeFrom_tooltip", resourceCulture);
            }
        }
        
        internal static string favorites_title {
            get {
                return ResourceManager.GetString("favorites_title", resourceCulture);
            }
        }
        
        internal static string feedback_mail_subject {
            get {
                return ResourceManager.GetString("feedback_mail_subject", resourceCulture);
            }
        }
        
        internal static string feedback_mail_text {
            get {
                return ResourceManager.GetString("feedback_mail_text", resourceCulture);
            }
        }
        
        internal static string fileSize_B {
            get {
                return ResourceManager.GetString("fileSize_B", resourceCulture);
            }
        }
        
        internal static string fileSize_GB {
            get {
                return ResourceManager.GetString("fileSize_GB", resourceCulture);
            }
        }
        
        internal static string fileSize_KB {
            get {
                return ResourceManager.GetString("fileSize_KB", resourceCulture);
            }
        }
        
        internal static string fileSize_MB {
            get {
                return ResourceManager.GetString("fileSize_MB", resourceCulture);
            }
        }
        
        internal static string fileSize_TB {
            get {
                return ResourceManager.GetString("fileSize_TB", resourceCulture);
            }
        }
        
        internal static string group_accessToExternalGroupsRevoked_description {
            get {
                return ResourceManager.GetString("group_accessToExternalGroupsRevoked_description", resourceCulture);
            }
        }
        
        internal static string group_accessToGroupForExternalMembersRevoked_description {
            get {
                return ResourceManager.GetString("group_accessToGroupForExternalMembersRevoked_description", resourceCulture);
            }
        }
        
        internal static string group_accessToGroupForExternalMembersRevoked_noOrgName_description {
            get {
                return ResourceManager.GetString("group_accessToGroupForExternalMembersRevoked_noOrgName_description", resourceCulture);
            }
        }
        
        internal static string group_addedToExternalWarning_description {
            get {
                return ResourceManager.GetString("group_addedToExternalWarning_description", resourceCulture);
            }
        }
        
        internal static string group_addedToExternalWarning_leaveArchive_button {
            get {
                return ResourceManager.GetString("group_addedToExternalWarning_leaveArchive_button", resourceCulture);
            }
        }
        
        internal static string group_addedToExternalWarning_originator_description {
            get {
                return ResourceManager.GetString("group_addedToExternalWarning_originator_description", resourceCulture);
            }
        }
        
        internal static string group_addedToExternalWarning_startMessaging_button {
            get {
                return ResourceManager.GetString("group_addedToExternalWarning_startMessaging_button", resourceCulture);
            }
        }
        
        internal static string group_addedToExternalWarning_title {
            get {
                return ResourceManager.GetString("group_addedToExternalWarning_title", resourceCulture);
            }
        }
        
        internal static string group_addExternal_add_button {
            get {
                return ResourceManager.GetString("group_addExternal_add_button", resourceCulture);
            }
        }
        
        internal static string group_addExternal_description {
            get {
                return ResourceManager.GetString("group_addExternal_description", resourceCulture);
            }
        }
        
        internal static string group_addExternal_disabled_description {
            get {
                return ResourceManager.GetString("group_addExternal_disabled_description", resourceCulture);
            }
        }
        
        internal static string group_addExternal_disabled_title {
            get {
                return ResourceManager.GetString("group_addExternal_disabled_title", resourceCulture);
            }
        }
        
        internal static string group_addExternal_doesNotExist_confirmation_description {
            get {
                return ResourceManager.GetString("group_addExternal_doesNotExist_confirmation_description", resourceCulture);
            }
        }
        
        internal static string group_addExternal_doesNotExist_confirmation_title {
            get {
                return ResourceManager.GetString("group_addExternal_doesNotExist_confirmation_title", resourceCulture);
            }
        }
        
        internal static string group_addExternal_doesNotExist_description {
            get {
                return ResourceManager.GetString("group_addExternal_doesNotExist_description", resourceCulture);
            }
        }
        
        internal static string group_addExternal_doesNotExist_title {
            get {
                return ResourceManager.GetString("group_addExternal_doesNotExist_title", resourceCulture);
            }
        }
        
        internal static string group_addExternal_doesNotExistInvited_description {
            get {
                return ResourceManager.GetString("group_addExternal_doesNotExistInvited_description", resourceCulture);
            }
        }
        
        internal static string group_addExternal_doesNotExistInvited_title {
            get {
                return ResourceManager.GetString("group_addExternal_doesNotExistInvited_title", resourceCulture);
            }
        }
        
        internal static string group_addExternal_title {
            get {
                return ResourceManager.GetString("group_addExternal_title", resourceCulture);
            }
        }
        
        internal static string group_addMember {
            get {
                return ResourceManager.GetString("group_addMember", resourceCulture);
            }
        }
        
        internal static string group_addMemberFailed_text {
            get {
                return ResourceManager.GetString("group_addMemberFailed_text", resourceCulture);
            }
        }
        
        internal static string group_addMemberFailed_title {
            get {
                return ResourceManager.GetString("group_addMemberFailed_title", resourceCulture);
            }
        }
        
        internal static string group_edit_description {
            get {
                return ResourceManager.GetString("group_edit_description", resourceCulture);
            }
        }
        
        internal static string group_edit_description_ios {
            get {
                return ResourceManager.GetString("group_edit_description_ios", resourceCulture);
            }
        }
        
        internal static string group_edit_name {
            get {
                return ResourceManager.GetString("group_edit_name", resourceCulture);
            }
        }
        
        internal static string group_edit_name_ios {
            get {
                return ResourceManager.GetString("group_edit_name_ios", resourceCulture);
            }
        }
        
        internal static string group_edit_save_button {
            get {
                return ResourceManager.GetString("group_edit_save_button", resourceCulture);
            }
        }
        
        internal static string group_edit_title {
            get {
                return ResourceManager.GetString("group_edit_title", resourceCulture);
            }
        }
        
        internal static string group_label {
            get {
                return ResourceManager.GetString("group_label", resourceCulture);
            }
        }
        
        internal static string group_lastMemberLeavingWarning_accept_button {
            get {
                return ResourceManager.GetString("group_lastMemberLeavingWarning_accept_button", resourceCulture);
            }
        }
        
        internal static string group_lastMemberLeavingWarning_description {
            get {
                return ResourceManager.GetString("group_lastMemberLeavingWarning_description", resourceCulture);
            }
        }
        
        internal static string group_lastMemberLeavingWarning_title {
            get {
                return ResourceManager.GetString("group_lastMemberLeavingWarning_title", resourceCulture);
            }
        }
        
        internal static string group_leave_button {
            get {
                return ResourceManager.GetString("group_leave_button", resourceCulture);
            }
        }
        
        internal static string group_leave_private_text {
            get {
                return ResourceManager.GetString("group_leave_private_text", resourceCulture);
            }
        }
        
        internal static string group_leave_public_externalUser_text {
            get {
                return ResourceManager.GetString("group_leave_public_externalUser_text", resourceCulture);
            }
        }
        
        internal static string group_leave_public_text {
            get {
                return ResourceManager.GetString("group_leave_public_text", resourceCulture);
            }
        }
        
        internal static string group_leave_title {
            get {
                return ResourceManager.GetString("group_leave_title", resourceCulture);
            }
        }
        
        internal static string group_maxActiveMemberCountReached_description {
            get {
                return ResourceManager.GetString("group_maxActiveMemberCountReached_description", resourceCulture);
            }
        }
        
        internal static string group_maxActiveMemberCountReached_noCount_description {
            get {
                return ResourceManager.GetString("group_maxActiveMemberCountReached_noCount_description", resourceCulture);
            }
        }
        
        internal static string group_maxActiveMemberCountReached_title {
            get {
                return ResourceManager.GetString("group_maxActiveMemberCountReached_title", resourceCulture);
            }
        }
        
        internal static string group_maxHistoricMemberCountReached_description {
            get {
                return ResourceManager.GetString("group_maxHistoricMemberCountReached_description", resourceCulture);
            }
        }
        
        internal static string group_maxHistoricMemberCountReached_title {
            get {
                return ResourceManager.GetString("group_maxHistoricMemberCountReached_title", resourceCulture);
            }
        }
        
        internal static string group_meet_button {
            get {
                return ResourceManager.GetString("group_meet_button", resourceCulture);
            }
        }
        
        internal static string group_member_admin {
            get {
                return ResourceManager.GetString("group_member_admin", resourceCulture);
            }
        }
        
        internal static string group_member_text {
            get {
                return ResourceManager.GetString("group_member_text", resourceCulture);
            }
        }
        
        internal static string group_memberList_pendingApprovalByMember_description {
            get {
                return ResourceManager.GetString("group_memberList_pendingApprovalByMember_description", resourceCulture);
            }
        }
        
        internal static string group_members_0 {
            get {
                return ResourceManager.GetString("group_members_0", resourceCulture);
            }
        }
        
        internal static string group_members_1 {
            get {
                return ResourceManager.GetString("group_members_1", resourceCulture);
            }
        }
        
        internal static string group_members_1_external {
            get {
                return ResourceManager.GetString("group_members_1_external", resourceCulture);
            }
        }
        
        internal static string group_members_1_internal {
            get {
                return ResourceManager.GetString("group_members_1_internal", resourceCulture);
            }
        }
        
        internal static string group_members_n {
            get {
                return ResourceManager.GetString("group_members_n", resourceCulture);
            }
        }
        
        internal static string group_members_n_external_1 {
            get {
                return ResourceManager.GetString("group_members_n_external_1", resourceCulture);
            }
        }
        
        internal static string group_members_n_externals {
            get {
                return ResourceManager.GetString("group_members_n_externals", resourceCulture);
            }
        }
        
        internal static string group_members_n_externals_n {
            get {
                return ResourceManager.GetString("group_members_n_externals_n", resourceCulture);
            }
        }
        
        internal static string group_members_n_internals {
            get {
                return ResourceManager.GetString("group_members_n_internals", resourceCulture);
            }
        }
        
        internal static string group_members_named_1 {
            get {
                return ResourceManager.GetString("group_members_named_1", resourceCulture);
            }
        }
        
        internal static string group_members_named_2 {
            get {
                return ResourceManager.GetString("group_members_named_2", resourceCulture);
            }
        }
        
        internal static string group_members_named_3 {
            get {
                return ResourceManager.GetString("group_members_named_3", resourceCulture);
            }
        }
        
        internal static string group_members_onlyYou {
            get {
                return ResourceManager.GetString("group_members_onlyYou", resourceCulture);
            }
        }
        
        internal static string group_members_title {
            get {
                return ResourceManager.GetString("group_members_title", resourceCulture);
            }
        }
        
        internal static string group_members_youPlus1 {
            get {
                return ResourceManager.GetString("group_members_youPlus1", resourceCulture);
            }
        }
        
        internal static string group_members_youPlus2 {
            get {
                return ResourceManager.GetString("group_members_youPlus2", resourceCulture);
            }
        }
        
        internal static string group_menu_info {
            get {
                return ResourceManager.GetString("group_menu_info", resourceCulture);
            }
        }
        
        internal static string group_menu_makeAdmin {
            get {
                return ResourceManager.GetString("group_menu_makeAdmin", resourceCulture);
            }
        }
        
        internal static string group_menu_message {
            get {
                return ResourceManager.GetString("group_menu_message", resourceCulture);
            }
        }
        
        internal static string group_menu_remove {
            get {
                return ResourceManager.GetString("group_menu_remove", resourceCulture);
            }
        }
        
        internal static string group_menu_removeAdminRights {
            get {
                return ResourceManager.GetString("group_menu_removeAdminRights", resourceCulture);
            }
        }
        
        internal static string group_message_button {
            get {
                return ResourceManager.GetString("group_message_button", resourceCulture);
            }
        }
        
        internal static string group_mute {
            get {
                return ResourceManager.GetString("group_mute", resourceCulture);
            }
        }
        
        internal static string group_privacy_link {
            get {
                return ResourceManager.GetString("group_privacy_link", resourceCulture);
            }
        }
        
        internal static string group_privacy_private {
            get {
                return ResourceManager.GetString("group_privacy_private", resourceCulture);
            }
        }
        
        internal static string group_privacy_private_label {
            get {
                return ResourceManager.GetString("group_privacy_private_label", resourceCulture);
            }
        }
        
        internal static string group_privacy_private_text {
            get {
                return ResourceManager.GetString("group_privacy_private_text", resourceCulture);
            }
        }
        
        internal static string group_privacy_public {
            get {
                return ResourceManager.GetString("group_privacy_public", resourceCulture);
            }
        }
        
        internal static string group_privacy_public_label {
            get {
                return ResourceManager.GetString("group_privacy_public_label", resourceCulture);
            }
        }
        
        internal static string group_privacy_public_text {
            get {
                return ResourceManager.GetString("group_privacy_public_text", resourceCulture);
            }
        }
        
        internal static string group_privacy_title {
            get {
                return ResourceManager.GetString("group_privacy_title", resourceCulture);
            }
        }
        
        internal static string group_remove_confirm_title {
            get {
                return ResourceManager.GetString("group_remove_confirm_title", resourceCulture);
            }
        }
        
        internal static string group_setting_sendMessages_description {
            get {
                return ResourceManager.GetString("group_setting_sendMessages_description", resourceCulture);
            }
        }
        
        internal static string group_setting_sendMessages_label {
            get {
                return ResourceManager.GetString("group_setting_sendMessages_label", resourceCulture);
            }
        }
        
        internal static string group_setting_sendMessages_option_adminsOnly {
            get {
                return ResourceManager.GetString("group_setting_sendMessages_option_adminsOnly", resourceCulture);
            }
        }
        
        internal static string group_setting_sendMessages_option_allMembers {
            get {
                return ResourceManager.GetString("group_setting_sendMessages_option_allMembers", resourceCulture);
            }
        }
        
        internal static string group_setting_sendMessages_short_label {
            get {
                return ResourceManager.GetString("group_setting_sendMessages_short_label", resourceCulture);
            }
        }
        
        internal static string group_type_private_label {
            get {
                return ResourceManager.GetString("group_type_private_label", resourceCulture);
            }
        }
        
        internal static string group_videoMeeting_tooltip {
            get {
                return ResourceManager.GetString("group_videoMeeting_tooltip", resourceCulture);
            }
        }
        
        internal static string groupAddMember_crossOrg_hint {
            get {
                return ResourceManager.GetString("groupAddMember_crossOrg_hint", resourceCulture);
            }
        }
        
        internal static string groupAddMember_hint {
            get {
                return ResourceManager.GetString("groupAddMember_hint", resourceCulture);
            }
        }
        
        internal static string groupAddMember_title {
            get {
                return ResourceManager.GetString("groupAddMember_title", resourceCulture);
            }
        }
        
        internal static string home_change_wallpaper_tooltip {
            get {
                return ResourceManager.GetString("home_change_wallpaper_tooltip", resourceCulture);
            }
        }
        
        internal static string home_connectCalendar_description {
            get {
                return ResourceManager.GetString("home_connectCalendar_description", resourceCulture);
            }
        }
        
        internal static string home_connectPlugin_description {
            get {
                return ResourceManager.GetString("home_connectPlugin_description", resourceCulture);
            }
        }
        
        internal static string home_externalOrganizer_label {
            get {
                return ResourceManager.GetString("home_externalOrganizer_label", resourceCulture);
            }
        }
        
        internal static string home_getMobileApp_link {
            get {
                return ResourceManager.GetString("home_getMobileApp_link", resourceCulture);
            }
        }
        
        internal static string home_getMobileApp_text {
            get {
                return ResourceManager.GetString("home_getMobileApp_text", resourceCulture);
            }
        }
        
        internal static string home_groupOrganizer_label {
            get {
                return ResourceManager.GetString("home_groupOrganizer_label", resourceCulture);
            }
        }
        
        internal static string home_meetingList_title {
            get {
                return ResourceManager.GetString("home_meetingList_title", resourceCulture);
            }
        }
        
        internal static string home_meetNow_button {
            get {
                return ResourceManager.GetString("home_meetNow_button", resourceCulture);
            }
        }
        
        internal static string home_multipleMeetingsLater_description {
            get {
                return ResourceManager.GetString("home_multipleMeetingsLater_description", resourceCulture);
            }
        }
        
        internal static string home_multipleMeetingsSoon_description {
            get {
                return ResourceManager.GetString("home_multipleMeetingsSoon_description", resourceCulture);
            }
        }
        
        internal static string home_multipleMoreMeetings_description {
            get {
                return ResourceManager.GetString("home_multipleMoreMeetings_description", resourceCulture);
            }
        }
        
        internal static string home_multipleMoreMeetingsSoon_description {
            get {
                return ResourceManager.GetString("home_multipleMoreMeetingsSoon_description", resourceCulture);
            }
        }
        
        internal static string home_multipleMoreMeetingsStarted_description {
            get {
                return ResourceManager.GetString("home_multipleMoreMeetingsStarted_description", resourceCulture);
            }
        }
        
        internal static string home_noOtherMeetingsToday_description {
            get {
                return ResourceManager.GetString("home_noOtherMeetingsToday_description", resourceCulture);
            }
        }
        
        internal static string home_noScheduledMeetingsToday_description {
            get {
                return ResourceManager.GetString("home_noScheduledMeetingsToday_description", resourceCulture);
            }
        }
        
        internal static string home_otherMeetingsLaterToday_description {
            get {
                return ResourceManager.GetString("home_otherMeetingsLaterToday_description", resourceCulture);
            }
        }
        
        internal static string home_rejoinMeeting_button {
            get {
                return ResourceManager.GetString("home_rejoinMeeting_button", resourceCulture);
            }
        }
        
        internal static string home_sendCyviVexFeedback_text {
            get {
                return ResourceManager.GetString("home_sendCyviVexFeedback_text", resourceCulture);
            }
        }
        
        internal static string home_show_button {
            get {
                return ResourceManager.GetString("home_show_button", resourceCulture);
            }
        }
        
        internal static string home_suggestedContacts_title {
            get {
                return ResourceManager.GetString("home_suggestedContacts_title", resourceCulture);
            }
        }
        
        internal static string home_title {
            get {
                return ResourceManager.GetString("home_title", resourceCulture);
            }
        }
        
        internal static string home_wallpaper_menu_restoreDefault {
            get {
                return ResourceManager.GetString("home_wallpaper_menu_restoreDefault", resourceCulture);
            }
        }
        
        internal static string home_wallpaper_menu_title {
            get {
                return ResourceManager.GetString("home_wallpaper_menu_title", resourceCulture);
            }
        }
        
        internal static string home_wallpaperTooSmall_description {
            get {
                return ResourceManager.GetString("home_wallpaperTooSmall_description", resourceCulture);
            }
        }
        
        internal static string home_wallpaperTooSmall_title {
            get {
                return ResourceManager.GetString("home_wallpaperTooSmall_title", resourceCulture);
            }
        }
        
        internal static string imported_country_code_001 {
            get {
                return ResourceManager.GetString("imported_country_code_001", resourceCulture);
            }
        }
        
        internal static string imported_country_code_002 {
            get {
                return ResourceManager.GetString("imported_country_code_002", resourceCulture);
            }
        }
        
        internal static string imported_country_code_003 {
            get {
                return ResourceManager.GetString("imported_country_code_003", resourceCulture);
            }
        }
        
        internal static string imported_country_code_005 {
            get {
                return ResourceManager.GetString("imported_country_code_005", resourceCulture);
            }
        }
        
        internal static string imported_country_code_009 {
            get {
                return ResourceManager.GetString("imported_country_code_009", resourceCulture);
            }
        }
        
        internal static string imported_country_code_011 {
            get {
                return ResourceManager.GetString("imported_country_code_011", resourceCulture);
            }
        }
        
        internal static string imported_country_code_013 {
            get {
                return ResourceManager.GetString("imported_country_code_013", resourceCulture);
            }
        }
        
        internal static string imported_country_code_014 {
            get {
                return ResourceManager.GetString("imported_country_code_014", resourceCulture);
            }
        }
        
        internal static string imported_country_code_015 {
            get {
                return ResourceManager.GetString("imported_country_code_015", resourceCulture);
            }
        }
        
        internal static string imported_country_code_017 {
            get {
                return ResourceManager.GetString("imported_country_code_017", resourceCulture);
            }
        }
        
        internal static string imported_country_code_018 {
            get {
                return ResourceManager.GetString("imported_country_code_018", resourceCulture);
            }
        }
        
        internal static string imported_country_code_019 {
            get {
                return ResourceManager.GetString("imported_country_code_019", resourceCulture);
            }
        }
        
        internal static string imported_country_code_021 {
            get {
                return ResourceManager.GetString("imported_country_code_021", resourceCulture);
            }
        }
        
        internal static string imported_country_code_029 {
            get {
                return ResourceManager.GetString("imported_country_code_029", resourceCulture);
            }
        }
        
        internal static string imported_country_code_030 {
            get {
                return ResourceManager.GetString("imported_country_code_030", resourceCulture);
            }
        }
        
        internal static string imported_country_code_034 {
            get {
                return ResourceManager.GetString("imported_country_code_034", resourceCulture);
            }
        }
        
        internal static string imported_country_code_035 {
            get {
                return ResourceManager.GetString("imported_country_code_035", resourceCulture);
            }
        }
        
        internal static string imported_country_code_039 {
            get {
                return ResourceManager.GetString("imported_country_code_039", resourceCulture);
            }
        }
        
        internal static string imported_country_code_053 {
            get {
                return ResourceManager.GetString("imported_country_code_053", resourceCulture);
            }
        }
        
        internal static string imported_country_code_054 {
            get {
                return ResourceManager.GetString("imported_country_code_054", resourceCulture);
            }
        }
        
        internal static string imported_country_code_057 {
            get {
                return ResourceManager.GetString("imported_country_code_057", resourceCulture);
            }
        }
        
        internal static string imported_country_code_061 {
            get {
                return ResourceManager.GetString("imported_country_code_061", resourceCulture);
            }
        }
        
        internal static string imported_country_code_142 {
            get {
                return ResourceManager.GetString("imported_country_code_142", resourceCulture);
            }
        }
        
        internal static string imported_country_code_143 {
            get {
                return ResourceManager.GetString("imported_country_code_143", resourceCulture);
            }
        }
        
        internal static string imported_country_code_145 {
            get {
                return ResourceManager.GetString("imported_country_code_145", resourceCulture);
            }
        }
        
        internal static string imported_country_code_150 {
            get {
                return ResourceManager.GetString("imported_country_code_150", resourceCulture);
            }
        }
        
        internal static string imported_country_code_151 {
            get {
                return ResourceManager.GetString("imported_country_code_151", resourceCulture);
            }
        }
        
        internal static string imported_country_code_154 {
            get {
                return ResourceManager.GetString("imported_country_code_154", resourceCulture);
            }
        }
        
        internal static string imported_country_code_155 {
            get {
                return ResourceManager.GetString("imported_country_code_155", resourceCulture);
            }
        }
        
        internal static string imported_country_code_202 {
            get {
                return ResourceManager.GetString("imported_country_code_202", resourceCulture);
            }
        }
        
        internal static string imported_country_code_419 {
            get {
                return ResourceManager.GetString("imported_country_code_419", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AC {
            get {
                return ResourceManager.GetString("imported_country_code_AC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AD {
            get {
                return ResourceManager.GetString("imported_country_code_AD", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AE {
            get {
                return ResourceManager.GetString("imported_country_code_AE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AF {
            get {
                return ResourceManager.GetString("imported_country_code_AF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AG {
            get {
                return ResourceManager.GetString("imported_country_code_AG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AI {
            get {
                return ResourceManager.GetString("imported_country_code_AI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AL {
            get {
                return ResourceManager.GetString("imported_country_code_AL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AM {
            get {
                return ResourceManager.GetString("imported_country_code_AM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AO {
            get {
                return ResourceManager.GetString("imported_country_code_AO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AQ {
            get {
                return ResourceManager.GetString("imported_country_code_AQ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AR {
            get {
                return ResourceManager.GetString("imported_country_code_AR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AS {
            get {
                return ResourceManager.GetString("imported_country_code_AS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AT {
            get {
                return ResourceManager.GetString("imported_country_code_AT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AU {
            get {
                return ResourceManager.GetString("imported_country_code_AU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AW {
            get {
                return ResourceManager.GetString("imported_country_code_AW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AX {
            get {
                return ResourceManager.GetString("imported_country_code_AX", resourceCulture);
            }
        }
        
        internal static string imported_country_code_AZ {
            get {
                return ResourceManager.GetString("imported_country_code_AZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BA {
            get {
                return ResourceManager.GetString("imported_country_code_BA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BB {
            get {
                return ResourceManager.GetString("imported_country_code_BB", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BD {
            get {
                return ResourceManager.GetString("imported_country_code_BD", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BE {
            get {
                return ResourceManager.GetString("imported_country_code_BE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BF {
            get {
                return ResourceManager.GetString("imported_country_code_BF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BG {
            get {
                return ResourceManager.GetString("imported_country_code_BG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BH {
            get {
                return ResourceManager.GetString("imported_country_code_BH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BI {
            get {
                return ResourceManager.GetString("imported_country_code_BI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BJ {
            get {
                return ResourceManager.GetString("imported_country_code_BJ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BL {
            get {
                return ResourceManager.GetString("imported_country_code_BL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BM {
            get {
                return ResourceManager.GetString("imported_country_code_BM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BN {
            get {
                return ResourceManager.GetString("imported_country_code_BN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BO {
            get {
                return ResourceManager.GetString("imported_country_code_BO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BQ {
            get {
                return ResourceManager.GetString("imported_country_code_BQ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BR {
            get {
                return ResourceManager.GetString("imported_country_code_BR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BS {
            get {
                return ResourceManager.GetString("imported_country_code_BS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BT {
            get {
                return ResourceManager.GetString("imported_country_code_BT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BV {
            get {
                return ResourceManager.GetString("imported_country_code_BV", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BW {
            get {
                return ResourceManager.GetString("imported_country_code_BW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BY {
            get {
                return ResourceManager.GetString("imported_country_code_BY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_BZ {
            get {
                return ResourceManager.GetString("imported_country_code_BZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CA {
            get {
                return ResourceManager.GetString("imported_country_code_CA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CC {
            get {
                return ResourceManager.GetString("imported_country_code_CC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CD {
            get {
                return ResourceManager.GetString("imported_country_code_CD", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CF {
            get {
                return ResourceManager.GetString("imported_country_code_CF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CG {
            get {
                return ResourceManager.GetString("imported_country_code_CG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CH {
            get {
                return ResourceManager.GetString("imported_country_code_CH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CI {
            get {
                return ResourceManager.GetString("imported_country_code_CI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CK {
            get {
                return ResourceManager.GetString("imported_country_code_CK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CL {
            get {
                return ResourceManager.GetString("imported_country_code_CL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CM {
            get {
                return ResourceManager.GetString("imported_country_code_CM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CN {
            get {
                return ResourceManager.GetString("imported_country_code_CN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CO {
            get {
                return ResourceManager.GetString("imported_country_code_CO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CP {
            get {
                return ResourceManager.GetString("imported_country_code_CP", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CR {
            get {
                return ResourceManager.GetString("imported_country_code_CR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CU {
            get {
                return ResourceManager.GetString("imported_country_code_CU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CV {
            get {
                return ResourceManager.GetString("imported_country_code_CV", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CW {
            get {
                return ResourceManager.GetString("imported_country_code_CW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CX {
            get {
                return ResourceManager.GetString("imported_country_code_CX", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CY {
            get {
                return ResourceManager.GetString("imported_country_code_CY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_CZ {
            get {
                return ResourceManager.GetString("imported_country_code_CZ", resourceCulture);
            }
        }
    }
}
