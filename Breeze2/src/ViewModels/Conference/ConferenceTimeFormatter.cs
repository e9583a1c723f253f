/*
 * Builds localised date and time strings for a conference, either relative to a day selected in a
 * list or as absolute start and end values, and treats all-day and multi-day conferences
 * separately.
 */
using System;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Conference {
    static class ConferenceTimeFormatter {
        /// <summary>
        /// Compares calendar dates only, so 23:00 to 01:00 the next day counts as multi-day; a null
        /// conference gives false.
        /// </summary>
        public static bool IsMultiDay(ConferenceV2 conference) {
            return conference != null && conference.Start.Date != conference.End.Date;
        }

        /// <summary>
        /// How to time category a conference relative to selected day
        /// </summary>
        /// <param name="conference">The conference to time-categorise</param>
        /// <param name="selectedDate">The date that is selected which this list is being viewed in the context of</param>
        public static string FormatConferenceTimeRelativeToDay(ConferenceV2 conference, DateTime selectedDate) {
            if (conference == null) {
                return "";
            }

            // Start.Date is a midnight value, so selectedDate only matches if it carries no time
            // of day.
            var startsDuringSelected = conference.Start.Date == selectedDate;
            var endsDuringSelected = conference.End.Date == selectedDate;

            var start = conference.Start.ToShortTimeString();
            var end = conference.End.ToShortTimeString();

            // A conference that covers the selected day without starting or ending on it shows as
            // all day, for example Mon 22:00 to Wed 02:00 viewed on Tuesday.
            if (conference.IsAllDay || (!startsDuringSelected && !endsDuringSelected)) {
                return L10n.L10niseDirectly("meeting_allDay");
            }

            if (startsDuringSelected && !endsDuringSelected) {
                return L10n.L10niseDirectly("meeting_multiDay_StartingDay", start);
            }
            
            // Mon 22:00 to Tue 02:00 viewed on Tuesday ends up here and shows only the end time.
            if (!startsDuringSelected & endsDuringSelected) {
                return L10n.L10niseDirectly("meeting_multiDay_LastDay", end);
            }
            return L10n.L10niseDirectly("meeting_timeRange", start, end);
        }

        public static string FormatConferenceAbsoluteStartAndEnd(ConferenceV2 conference) {
            if (conference == null) {
                return null;
            }

            var isAllDay = conference.IsAllDay;
            // "m" is the month-day pattern, so these dates carry no year.
            var start = conference.Start.ToString("m");
            var startTime = conference.Start.ToShortTimeString();
            var end = conference.End.ToString("m");
            var endTime = conference.End.ToShortTimeString();

            if (isAllDay) {
                // An all-day conference on a single day returns just its month and day.
                return IsMultiDay(conference) ? L10n.L10niseDirectly("meeting_multiDay_allDay", start, end) : start;
            }

            if (IsMultiDay(conference)) {
                return L10n.L10niseDirectly("meeting_multiDay", start, startTime, end, endTime);
            }

            return L10n.L10niseDirectly("meeting_date_timeRange", start, startTime, endTime);
        }

        public static void GetConferenceDetailsTimeStrings(ConferenceV2 conference, out string topLine,
                                                           out string bottomLine) {
            // bottomLine stays null except for a timed single-day conference, which gets the
            // weekday and short date on top and the time range below.
            bottomLine = null;
            if (conference == null) {
                topLine = "";
            } else if (!conference.IsAllDay && !IsMultiDay(conference)) {
                var confStart = conference.Start;
                var confEnd = conference.End;
                
                var startStr = confStart.ToShortTimeString();
                var endStr = confEnd.ToShortTimeString();

                topLine = $"{L10n.SystemLocale.DateTimeFormat.GetDayName(confStart.DayOfWeek)} {confStart.ToShortDateString()}";
                bottomLine = L10n.L10niseDirectly("meeting_timeRange", startStr, endStr);
            } else {
                topLine = FormatConferenceAbsoluteStartAndEnd(conference);
            }
        }
    }
}
