namespace Breeze2.Strings {
    internal partial class CyviVex {
        
        internal static string meeting_activeUserCount_plural_tooltip {
            get {
                return ResourceManager.GetString("meeting_activeUserCount_plural_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_activeUserCount_tooltip {
            get {
                return ResourceManager.GetString("meeting_activeUserCount_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_advanced_button {
            get {
                return ResourceManager.GetString("meeting_advanced_button", resourceCulture);
            }
        }
        
        internal static string meeting_allDay {
            get {
                return ResourceManager.GetString("meeting_allDay", resourceCulture);
            }
        }
        
        internal static string meeting_allTimeOptions_button {
            get {
                return ResourceManager.GetString("meeting_allTimeOptions_button", resourceCulture);
            }
        }
        
        internal static string meeting_calendar_googleCalendar_label {
            get {
                return ResourceManager.GetString("meeting_calendar_googleCalendar_label", resourceCulture);
            }
        }
        
        internal static string meeting_calendar_msOutlook365_label {
            get {
                return ResourceManager.GetString("meeting_calendar_msOutlook365_label", resourceCulture);
            }
        }
        
        internal static string meeting_calendarConnect_button {
            get {
                return ResourceManager.GetString("meeting_calendarConnect_button", resourceCulture);
            }
        }
        
        internal static string meeting_calendarDisconnect_button {
            get {
                return ResourceManager.GetString("meeting_calendarDisconnect_button", resourceCulture);
            }
        }
        
        internal static string meeting_connectCalendar_description {
            get {
                return ResourceManager.GetString("meeting_connectCalendar_description", resourceCulture);
            }
        }
        
        internal static string meeting_connectCalendar_recommended_label {
            get {
                return ResourceManager.GetString("meeting_connectCalendar_recommended_label", resourceCulture);
            }
        }
        
        internal static string meeting_connectCalendarSettingsTip_description {
            get {
                return ResourceManager.GetString("meeting_connectCalendarSettingsTip_description", resourceCulture);
            }
        }
        
        internal static string meeting_connectCalendarSettingsTip_title {
            get {
                return ResourceManager.GetString("meeting_connectCalendarSettingsTip_title", resourceCulture);
            }
        }
        
        internal static string meeting_connectPlugin_description {
            get {
                return ResourceManager.GetString("meeting_connectPlugin_description", resourceCulture);
            }
        }
        
        internal static string meeting_createMeeting_button_desktop {
            get {
                return ResourceManager.GetString("meeting_createMeeting_button_desktop", resourceCulture);
            }
        }
        
        internal static string meeting_createMeeting_button_mobile {
            get {
                return ResourceManager.GetString("meeting_createMeeting_button_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_date_timeRange {
            get {
                return ResourceManager.GetString("meeting_date_timeRange", resourceCulture);
            }
        }
        
        internal static string meeting_dateTimeRange {
            get {
                return ResourceManager.GetString("meeting_dateTimeRange", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_1 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_1", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_10 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_10", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_11 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_11", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_12 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_12", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_13 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_13", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_14 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_14", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_15 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_15", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_16 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_16", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_17 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_17", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_18 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_18", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_19 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_19", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_2 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_2", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_20 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_20", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_21 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_21", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_22 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_22", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_23 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_23", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_24 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_24", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_25 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_25", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_26 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_26", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_27 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_27", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_28 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_28", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_29 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_29", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_3 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_3", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_30 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_30", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_31 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_31", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_4 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_4", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_5 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_5", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_6 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_6", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_7 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_7", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_8 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_8", resourceCulture);
            }
        }
        
        internal static string meeting_day_ordinal_9 {
            get {
                return ResourceManager.GetString("meeting_day_ordinal_9", resourceCulture);
            }
        }
        
        internal static string meeting_dayName_option_day {
            get {
                return ResourceManager.GetString("meeting_dayName_option_day", resourceCulture);
            }
        }
        
        internal static string meeting_dayName_option_week_day {
            get {
                return ResourceManager.GetString("meeting_dayName_option_week_day", resourceCulture);
            }
        }
        
        internal static string meeting_dayName_option_weekend_day {
            get {
                return ResourceManager.GetString("meeting_dayName_option_weekend_day", resourceCulture);
            }
        }
        
        internal static string meeting_daySelection_option_first {
            get {
                return ResourceManager.GetString("meeting_daySelection_option_first", resourceCulture);
            }
        }
        
        internal static string meeting_daySelection_option_fourth {
            get {
                return ResourceManager.GetString("meeting_daySelection_option_fourth", resourceCulture);
            }
        }
        
        internal static string meeting_daySelection_option_last {
            get {
                return ResourceManager.GetString("meeting_daySelection_option_last", resourceCulture);
            }
        }
        
        internal static string meeting_daySelection_option_second {
            get {
                return ResourceManager.GetString("meeting_daySelection_option_second", resourceCulture);
            }
        }
        
        internal static string meeting_daySelection_option_third {
            get {
                return ResourceManager.GetString("meeting_daySelection_option_third", resourceCulture);
            }
        }
        
        internal static string meeting_deleteConfirmation_title {
            get {
                return ResourceManager.GetString("meeting_deleteConfirmation_title", resourceCulture);
            }
        }
        
        internal static string meeting_description_placeholder {
            get {
                return ResourceManager.GetString("meeting_description_placeholder", resourceCulture);
            }
        }
        
        internal static string meeting_disconnectService_description {
            get {
                return ResourceManager.GetString("meeting_disconnectService_description", resourceCulture);
            }
        }
        
        internal static string meeting_disconnectService_title {
            get {
                return ResourceManager.GetString("meeting_disconnectService_title", resourceCulture);
            }
        }
        
        internal static string meeting_edit_endTimePassed_text {
            get {
                return ResourceManager.GetString("meeting_edit_endTimePassed_text", resourceCulture);
            }
        }
        
        internal static string meeting_edit_endTimePassed_title {
            get {
                return ResourceManager.GetString("meeting_edit_endTimePassed_title", resourceCulture);
            }
        }
        
        internal static string meeting_edit_meetingRepeating_note {
            get {
                return ResourceManager.GetString("meeting_edit_meetingRepeating_note", resourceCulture);
            }
        }
        
        internal static string meeting_edit_startTime_endTime_separator {
            get {
                return ResourceManager.GetString("meeting_edit_startTime_endTime_separator", resourceCulture);
            }
        }
        
        internal static string meeting_editOccurrence_button {
            get {
                return ResourceManager.GetString("meeting_editOccurrence_button", resourceCulture);
            }
        }
        
        internal static string meeting_editOccurrence_title_mobile {
            get {
                return ResourceManager.GetString("meeting_editOccurrence_title_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_editSeries_button {
            get {
                return ResourceManager.GetString("meeting_editSeries_button", resourceCulture);
            }
        }
        
        internal static string meeting_end_label {
            get {
                return ResourceManager.GetString("meeting_end_label", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_afterOccurrence_label {
            get {
                return ResourceManager.GetString("meeting_endRepeat_afterOccurrence_label", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_afterOccurrence_plural_label {
            get {
                return ResourceManager.GetString("meeting_endRepeat_afterOccurrence_plural_label", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_label {
            get {
                return ResourceManager.GetString("meeting_endRepeat_label", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_label_android_after_date {
            get {
                return ResourceManager.GetString("meeting_endRepeat_label_android_after_date", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_label_android_after_occurrence {
            get {
                return ResourceManager.GetString("meeting_endRepeat_label_android_after_occurrence", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_label_android_after_occurrence_plural {
            get {
                return ResourceManager.GetString("meeting_endRepeat_label_android_after_occurrence_plural", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_label_android_never {
            get {
                return ResourceManager.GetString("meeting_endRepeat_label_android_never", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_option_after_date {
            get {
                return ResourceManager.GetString("meeting_endRepeat_option_after_date", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_option_after_occurrences {
            get {
                return ResourceManager.GetString("meeting_endRepeat_option_after_occurrences", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_option_after_occurrences_mobile {
            get {
                return ResourceManager.GetString("meeting_endRepeat_option_after_occurrences_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_endRepeat_option_never {
            get {
                return ResourceManager.GetString("meeting_endRepeat_option_never", resourceCulture);
            }
        }
        
        internal static string meeting_frequencyUnit_day {
            get {
                return ResourceManager.GetString("meeting_frequencyUnit_day", resourceCulture);
            }
        }
        
        internal static string meeting_frequencyUnit_day_plural {
            get {
                return ResourceManager.GetString("meeting_frequencyUnit_day_plural", resourceCulture);
            }
        }
        
        internal static string meeting_frequencyUnit_month {
            get {
                return ResourceManager.GetString("meeting_frequencyUnit_month", resourceCulture);
            }
        }
        
        internal static string meeting_frequencyUnit_month_plural {
            get {
                return ResourceManager.GetString("meeting_frequencyUnit_month_plural", resourceCulture);
            }
        }
        
        internal static string meeting_frequencyUnit_week {
            get {
                return ResourceManager.GetString("meeting_frequencyUnit_week", resourceCulture);
            }
        }
        
        internal static string meeting_frequencyUnit_week_plural {
            get {
                return ResourceManager.GetString("meeting_frequencyUnit_week_plural", resourceCulture);
            }
        }
        
        internal static string meeting_frequencyUnit_year {
            get {
                return ResourceManager.GetString("meeting_frequencyUnit_year", resourceCulture);
            }
        }
        
        internal static string meeting_frequencyUnit_year_plural {
            get {
                return ResourceManager.GetString("meeting_frequencyUnit_year_plural", resourceCulture);
            }
        }
        
        internal static string meeting_install_googleChromePlugin_button {
            get {
                return ResourceManager.GetString("meeting_install_googleChromePlugin_button", resourceCulture);
            }
        }
        
        internal static string meeting_install_outlookPlugin_button {
            get {
                return ResourceManager.GetString("meeting_install_outlookPlugin_button", resourceCulture);
            }
        }
        
        internal static string meeting_invitationResponse_accepted_tooltip {
            get {
                return ResourceManager.GetString("meeting_invitationResponse_accepted_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_invitationResponse_declined_tooltip {
            get {
                return ResourceManager.GetString("meeting_invitationResponse_declined_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_invitationResponse_none_tooltip {
            get {
                return ResourceManager.GetString("meeting_invitationResponse_none_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_invitationResponse_tentative_tooltip {
            get {
                return ResourceManager.GetString("meeting_invitationResponse_tentative_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_invitees_label {
            get {
                return ResourceManager.GetString("meeting_invitees_label", resourceCulture);
            }
        }
        
        internal static string meeting_keep_on_hold_until_label {
            get {
                return ResourceManager.GetString("meeting_keep_on_hold_until_label", resourceCulture);
            }
        }
        
        internal static string meeting_keep_on_hold_until_meeting_owner_option {
            get {
                return ResourceManager.GetString("meeting_keep_on_hold_until_meeting_owner_option", resourceCulture);
            }
        }
        
        internal static string meeting_keep_on_hold_until_second_person_option {
            get {
                return ResourceManager.GetString("meeting_keep_on_hold_until_second_person_option", resourceCulture);
            }
        }
        
        internal static string meeting_list_dayNext_tooltip {
            get {
                return ResourceManager.GetString("meeting_list_dayNext_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_list_dayPrevious_tooltip {
            get {
                return ResourceManager.GetString("meeting_list_dayPrevious_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_list_daySelect_tooltip {
            get {
                return ResourceManager.GetString("meeting_list_daySelect_tooltip", resourceCulture);
            }
        }
        
        internal static string meeting_list_empty_placeholder {
            get {
                return ResourceManager.GetString("meeting_list_empty_placeholder", resourceCulture);
            }
        }
        
        internal static string meeting_meeting_id_label {
            get {
                return ResourceManager.GetString("meeting_meeting_id_label", resourceCulture);
            }
        }
        
        internal static string meeting_meetingRooms_label {
            get {
                return ResourceManager.GetString("meeting_meetingRooms_label", resourceCulture);
            }
        }
        
        internal static string meeting_meetingRooms_multiple_android {
            get {
                return ResourceManager.GetString("meeting_meetingRooms_multiple_android", resourceCulture);
            }
        }
        
        internal static string meeting_meetingRooms_none_placeholder_android {
            get {
                return ResourceManager.GetString("meeting_meetingRooms_none_placeholder_android", resourceCulture);
            }
        }
        
        internal static string meeting_meetingRooms_none_placeholder_ios {
            get {
                return ResourceManager.GetString("meeting_meetingRooms_none_placeholder_ios", resourceCulture);
            }
        }
        
        internal static string meeting_meetingRooms_search_placeholder {
            get {
                return ResourceManager.GetString("meeting_meetingRooms_search_placeholder", resourceCulture);
            }
        }
        
        internal static string meeting_meetingRooms_search_result_placeholder {
            get {
                return ResourceManager.GetString("meeting_meetingRooms_search_result_placeholder", resourceCulture);
            }
        }
        
        internal static string meeting_multiDay {
            get {
                return ResourceManager.GetString("meeting_multiDay", resourceCulture);
            }
        }
        
        internal static string meeting_multiDay_allDay {
            get {
                return ResourceManager.GetString("meeting_multiDay_allDay", resourceCulture);
            }
        }
        
        internal static string meeting_multiDay_LastDay {
            get {
                return ResourceManager.GetString("meeting_multiDay_LastDay", resourceCulture);
            }
        }
        
        internal static string meeting_multiDay_MiddleDay {
            get {
                return ResourceManager.GetString("meeting_multiDay_MiddleDay", resourceCulture);
            }
        }
        
        internal static string meeting_multiDay_StartingDay {
            get {
                return ResourceManager.GetString("meeting_multiDay_StartingDay", resourceCulture);
            }
        }
        
        internal static string meeting_organizer_label {
            get {
                return ResourceManager.GetString("meeting_organizer_label", resourceCulture);
            }
        }
        
        internal static string meeting_participants_label {
            get {
                return ResourceManager.GetString("meeting_participants_label", resourceCulture);
            }
        }
        
        internal static string meeting_participants_multiple_android {
            get {
                return ResourceManager.GetString("meeting_participants_multiple_android", resourceCulture);
            }
        }
        
        internal static string meeting_participants_none_placeholder_android {
            get {
                return ResourceManager.GetString("meeting_participants_none_placeholder_android", resourceCulture);
            }
        }
        
        internal static string meeting_participants_none_placeholder_ios {
            get {
                return ResourceManager.GetString("meeting_participants_none_placeholder_ios", resourceCulture);
            }
        }
        
        internal static string meeting_participants_search_placeholder {
            get {
                return ResourceManager.GetString("meeting_participants_search_placeholder", resourceCulture);
            }
        }
        
        internal static string meeting_participants_search_result_placeholder {
            get {
                return ResourceManager.GetString("meeting_participants_search_result_placeholder", resourceCulture);
            }
        }
        
        internal static string meeting_privateMeeting_checkbox {
            get {
                return ResourceManager.GetString("meeting_privateMeeting_checkbox", resourceCulture);
            }
        }
        
        internal static string meeting_record_checkbox {
            get {
                return ResourceManager.GetString("meeting_record_checkbox", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_custom_every_countFrequency_label {
            get {
                return ResourceManager.GetString("meeting_repeat_custom_every_countFrequency_label", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_custom_title_mobile {
            get {
                return ResourceManager.GetString("meeting_repeat_custom_title_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_label {
            get {
                return ResourceManager.GetString("meeting_repeat_label", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_never_label_mobile {
            get {
                return ResourceManager.GetString("meeting_repeat_never_label_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_option_custom {
            get {
                return ResourceManager.GetString("meeting_repeat_option_custom", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_option_daily {
            get {
                return ResourceManager.GetString("meeting_repeat_option_daily", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_option_monthly {
            get {
                return ResourceManager.GetString("meeting_repeat_option_monthly", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_option_never {
            get {
                return ResourceManager.GetString("meeting_repeat_option_never", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_option_weekly {
            get {
                return ResourceManager.GetString("meeting_repeat_option_weekly", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_option_yearly {
            get {
                return ResourceManager.GetString("meeting_repeat_option_yearly", resourceCulture);
            }
        }
        
        internal static string meeting_repeat_options_title_mobile {
            get {
                return ResourceManager.GetString("meeting_repeat_options_title_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_1_time {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_1_time", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_every_frequencyUnit {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_every_frequencyUnit", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_every_frequencyUnit_plural {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_every_frequencyUnit_plural", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_n_times {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_n_times", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_repetitionPattern {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_repetitionPattern", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_repetitionPattern_1_time {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_repetitionPattern_1_time", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_repetitionPattern_n_times {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_repetitionPattern_n_times", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_repetitionPattern_shortNoEndTime {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_repetitionPattern_shortNoEndTime", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_repetitionPattern_until_date {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_repetitionPattern_until_date", resourceCulture);
            }
        }
        
        internal static string meeting_repeatFrequency_until_date {
            get {
                return ResourceManager.GetString("meeting_repeatFrequency_until_date", resourceCulture);
            }
        }
        
        internal static string meeting_repeating_meeting_deleteAll_button {
            get {
                return ResourceManager.GetString("meeting_repeating_meeting_deleteAll_button", resourceCulture);
            }
        }
        
        internal static string meeting_repeating_meeting_deleteAll_text {
            get {
                return ResourceManager.GetString("meeting_repeating_meeting_deleteAll_text", resourceCulture);
            }
        }
        
        internal static string meeting_repeating_meeting_deleteAll_title {
            get {
                return ResourceManager.GetString("meeting_repeating_meeting_deleteAll_title", resourceCulture);
            }
        }
        
        internal static string meeting_repeating_meeting_deleteAllConfirm_button_mobile {
            get {
                return ResourceManager.GetString("meeting_repeating_meeting_deleteAllConfirm_button_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_repeating_meeting_title_mobile {
            get {
                return ResourceManager.GetString("meeting_repeating_meeting_title_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_month_eachSelectedDay_label {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_month_eachSelectedDay_label", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_month_onDaysOfMonth {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_month_onDaysOfMonth", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_month_onDefinedDayOfMonth {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_month_onDefinedDayOfMonth", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_month_onDefinedDayOfMonth_label {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_month_onDefinedDayOfMonth_label", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_week_onDayList {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_week_onDayList", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_week_onSelectedDays_label {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_week_onSelectedDays_label", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_year_inMonthList {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_year_inMonthList", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_year_inMonthList_onDefinedDayOfMonth {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_year_inMonthList_onDefinedDayOfMonth", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_year_inSelectedMonths_label {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_year_inSelectedMonths_label", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_year_onDefinedDayOfMonth_checkbox {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_year_onDefinedDayOfMonth_checkbox", resourceCulture);
            }
        }
        
        internal static string meeting_repetitionPattern_year_onDefinedDayOfMonth_label_ios {
            get {
                return ResourceManager.GetString("meeting_repetitionPattern_year_onDefinedDayOfMonth_label_ios", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_cancel_button {
            get {
                return ResourceManager.GetString("meeting_roomConflict_cancel_button", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_cancel_button_mobile {
            get {
                return ResourceManager.GetString("meeting_roomConflict_cancel_button_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_continue_button {
            get {
                return ResourceManager.GetString("meeting_roomConflict_continue_button", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_continue_button_mobile {
            get {
                return ResourceManager.GetString("meeting_roomConflict_continue_button_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_meetingInfo {
            get {
                return ResourceManager.GetString("meeting_roomConflict_meetingInfo", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_meetingTime {
            get {
                return ResourceManager.GetString("meeting_roomConflict_meetingTime", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_meetingTime_multiDate {
            get {
                return ResourceManager.GetString("meeting_roomConflict_meetingTime_multiDate", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_meetingTime_sameDates {
            get {
                return ResourceManager.GetString("meeting_roomConflict_meetingTime_sameDates", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_title {
            get {
                return ResourceManager.GetString("meeting_roomConflict_title", resourceCulture);
            }
        }
        
        internal static string meeting_roomConflict_title_plural {
            get {
                return ResourceManager.GetString("meeting_roomConflict_title_plural", resourceCulture);
            }
        }
        
        internal static string meeting_scheduleMeeting_title_mobile {
            get {
                return ResourceManager.GetString("meeting_scheduleMeeting_title_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_start_label {
            get {
                return ResourceManager.GetString("meeting_start_label", resourceCulture);
            }
        }
        
        internal static string meeting_timeLimitWarning_desktop {
            get {
                return ResourceManager.GetString("meeting_timeLimitWarning_desktop", resourceCulture);
            }
        }
        
        internal static string meeting_timeLimitWarning_endingSoon {
            get {
                return ResourceManager.GetString("meeting_timeLimitWarning_endingSoon", resourceCulture);
            }
        }
        
        internal static string meeting_timeLimitWarning_endingSoon_host_desktop {
            get {
                return ResourceManager.GetString("meeting_timeLimitWarning_endingSoon_host_desktop", resourceCulture);
            }
        }
        
        internal static string meeting_timeLimitWarning_endingSoon_host_mobile {
            get {
                return ResourceManager.GetString("meeting_timeLimitWarning_endingSoon_host_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_timeLimitWarning_host_desktop {
            get {
                return ResourceManager.GetString("meeting_timeLimitWarning_host_desktop", resourceCulture);
            }
        }
        
        internal static string meeting_timeLimitWarning_host_mobile {
            get {
                return ResourceManager.GetString("meeting_timeLimitWarning_host_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_timeLimitWarning_host_upgrade_button {
            get {
                return ResourceManager.GetString("meeting_timeLimitWarning_host_upgrade_button", resourceCulture);
            }
        }
        
        internal static string meeting_timeLimitWarning_mobile {
            get {
                return ResourceManager.GetString("meeting_timeLimitWarning_mobile", resourceCulture);
            }
        }
        
        internal static string meeting_timeRange {
            get {
                return ResourceManager.GetString("meeting_timeRange", resourceCulture);
            }
        }
        
        internal static string meeting_timeZone_all_title {
            get {
                return ResourceManager.GetString("meeting_timeZone_all_title", resourceCulture);
            }
        }
        
        internal static string meeting_timeZone_default_title {
            get {
                return ResourceManager.GetString("meeting_timeZone_default_title", resourceCulture);
            }
        }
        
        internal static string meeting_timeZone_label {
            get {
                return ResourceManager.GetString("meeting_timeZone_label", resourceCulture);
            }
        }
        
        internal static string meeting_timeZone_search_placeholder {
            get {
                return ResourceManager.GetString("meeting_timeZone_search_placeholder", resourceCulture);
            }
        }
        
        internal static string meeting_title_placeholder {
            get {
                return ResourceManager.GetString("meeting_title_placeholder", resourceCulture);
            }
        }
        
        internal static string meeting_updateMeeting_button_desktop {
            get {
                return ResourceManager.GetString("meeting_updateMeeting_button_desktop", resourceCulture);
            }
        }
    }
}
