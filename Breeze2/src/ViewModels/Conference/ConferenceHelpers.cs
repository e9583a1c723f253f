/*
 * Builds a localized, readable sentence from a conference repetition rule, and supplies a
 * collection-view filter that hides meeting-room participants. UpdateRepetitionString is the entry
 * point. It takes the "every N units" phrase from FrequencyString and adds a pattern phrase for
 * the frequency: days of the week, days or a position in the month, or months of the year. It then
 * adds an end clause from Count or Until. The translation key grows by suffixes in step with an
 * argument list, so each suffix must match the arguments its key expects. EnabledFlags decodes the
 * bit masks into zero-based bit positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CyviVex.Common;
using NodaTime;
using CyviVex.ECAPI;
using Breeze2.Utils;
using CyviVex.Controls.L10n;
using static CyviVex.Controls.L10n.L10n;


namespace Breeze2.ViewModels.Conference
{
    public static class ConferenceHelpers
    {
        /// <summary>
        /// Filter handler for a CollectionViewSource: it rejects only items that are
        /// ConferenceParticipantViewModel with MeetingRoom true, so other item types and null items
        /// are accepted.
        /// </summary>
        public static void FilterAudience(object sender, FilterEventArgs args)
        {
            args.Accepted = !((args.Item as ConferenceParticipantViewModel)?.MeetingRoom ?? false);
        }

        /// <summary>
        /// Monday-first order, unlike the DayOfWeek enum where Sunday is 0, so bit 0 of a
        /// days-of-week mask means Monday and bit 6 means Sunday.
        /// </summary>
        private static readonly DayOfWeek[] DaysOfWeek = {
            DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday,
            DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday
        };

        /// <summary>
        /// Day names come from SystemLocale and are computed once, when the class is initialised.
        /// </summary>
        private static readonly string[] DaysOfWeekStrings = DaysOfWeek
            .Select(d => SystemLocale.DateTimeFormat.GetDayName(d)).ToArray();

        /// <summary>
        /// Builds the "every N units" phrase. Plural wording is used only when Interval is above 1;
        /// for example weekly with Interval 3 looks up the "week_plural" unit and passes 3 and that
        /// unit to the plural key.
        /// </summary>
        private static string FrequencyString(ConferenceRepetition repetition)
        {
            var plural = repetition.Interval > 1;
            var unit = "";
            switch (repetition.Frequency)
            {
                case RepetitionFrequency.Daily:
                    unit = "day";
                    break;
                case RepetitionFrequency.Weekly:
                    unit = "week";
                    break;
                case RepetitionFrequency.Monthly:
                    unit = "month";
                    break;
                case RepetitionFrequency.Yearly:
                    unit = "year";
                    break;
            }
            var unitTranslation = L10niseDirectly("meeting_frequencyUnit_" + unit + (plural ? "_plural" : ""));
            if (plural)
            {
                return L10niseDirectly("meeting_repeatFrequency_every_frequencyUnit_plural", repetition.Interval, unitTranslation);
            }
            else
            {
                return L10niseDirectly("meeting_repeatFrequency_every_frequencyUnit", unitTranslation);
            }    
        }

        /// <summary>
        /// Returns the zero-based positions of the set bits, lowest first. Example: mask 10 (binary
        /// 1010) gives positions 1 and 3. A mask of zero or below yields an empty list, because the
        /// loop test fails at once.
        /// </summary>
        private static List<long> EnabledFlags(long mask)
        {
            var res = new List<long>();
            // The loop stops once the next bit value exceeds the mask, since no higher bit can
            // then be set.
            for (var i = 0; (1L << i) <= mask; i++)
            {
                if ((mask & (1L << i)) != 0)
                {
                    res.Add(i);
                }
            }
            return res;
        }

        /// <summary>
        /// Maps each set bit position to the element at that index. With DaysOfWeekStrings, mask 5
        /// gives the names for Monday and Wednesday.
        /// </summary>
        private static List<T> MapFlags<T>(int mask, T[] source)
        {
            return EnabledFlags(mask).Select(n => source[n]).ToList();
        }

        /// <summary>
        /// The three group values get their own translations; any other value is used as an index
        /// into the Monday-first day names.
        /// </summary>
        private static string WhatToString(RepetitionDayWhat what)
        {
            switch (what)
            {
                case RepetitionDayWhat.Weekday:
                    return L10niseDirectly("meeting_dayName_option_week_day");
                case RepetitionDayWhat.Weekend:
                    return L10niseDirectly("meeting_dayName_option_weekend_day");
                case RepetitionDayWhat.Day:
                    return L10niseDirectly("meeting_dayName_option_day");
                default:
                    return DaysOfWeekStrings[(int)what];
            }
        }

        /// <summary>
        /// Returns an empty string for a null rule. Example: weekly, Interval 2, DaysOfWeekMask 5,
        /// Count 4 gives the key "meeting_repeatFrequency_repetitionPattern_n_times" with the
        /// arguments [frequency phrase, Monday/Wednesday list phrase, 4].
        /// </summary>
        public static string UpdateRepetitionString(ConferenceRepetition repetition, bool modified, string timezone)
        {
            if (repetition == null)
            {
                return "";
            }
            var freqString = FrequencyString(repetition);
            // Base key. "_repetitionPattern" is appended only when a pattern argument is added,
            // and an end suffix may follow it.
            var translationKey = "meeting_repeatFrequency";
            var arguments = new List<object> { freqString };
            switch (repetition.Frequency)
            {
                case RepetitionFrequency.Daily:
                    break;
                case RepetitionFrequency.Weekly:
                    // A null mask, or a mask with no bits set, leaves the plain key, so the
                    // sentence has no day list.
                    if (repetition.DaysOfWeekMask is { } daysWeekMask)
                    {
                        var days = MapFlags(daysWeekMask, DaysOfWeekStrings);
                        if (days.Count != 0)
                        {
                            translationKey += "_repetitionPattern";
                            var daysString = string.Join(", ", days);
                            arguments.Add(L10niseDirectly("meeting_repetitionPattern_week_onDayList", daysString));
                        }
                    }
                    break;
                case RepetitionFrequency.Monthly:
                    if (repetition.DaysOfMonthMask is { } daysOfMonthMask)
                    {
                        // Bit n maps to the ordinal key n+1, so mask 5 gives the ordinals for days
                        // 1 and 3.
                        var daysOfMonth = EnabledFlags(daysOfMonthMask).Select(n => L10niseDirectly(
                                String.Format("meeting_day_ordinal_{0}", n + 1)));
                        if (daysOfMonth.Count() != 0)
                        {
                            translationKey += "_repetitionPattern";
                            var daysOfMonthString = string.Join(", ", daysOfMonth);
                            arguments.Add(
                                L10niseDirectly("meeting_repetitionPattern_month_onDaysOfMonth", daysOfMonthString));
                        }
                    }
                    else if (repetition.MonthDayWhat is {} dayWhat && repetition.MonthDayWhich is {} dayWhich)
                    {
                        // This branch runs only when DaysOfMonthMask is null and both MonthDayWhat
                        // and MonthDayWhich are set. The phrase combines the lowercased
                        // MonthDayWhich name with the WhatToString text.
                        translationKey += "_repetitionPattern";
                        var translation = "meeting_repetitionPattern_month_onDefinedDayOfMonth";
                        var args = new object[2];
                        args[0] = dayWhich.ToString().ToLower();
                        args[1] = WhatToString(repetition.MonthDayWhat ?? RepetitionDayWhat.Day);
                        var patternDescription = L10niseDirectly(translation, args);
                        arguments.Add(patternDescription);
                    }
                    break;
                case RepetitionFrequency.Yearly:
                    // Bit n selects the locale month name at index n, so bit 0 is the first month.
                    if (repetition.MonthsOfYearMask is { } monthsOfYearMask)
                    {
                        var months = Locale.DateTimeFormat.MonthNames;
                        var monthsNames = EnabledFlags(monthsOfYearMask).Select(n => months[n]);
                        // When no month bit is set, the sentence keeps no pattern suffix and no
                        // pattern argument.
                        if (monthsNames.Count() == 0)
                        {
                            break;
                        }
                        translationKey += "_repetitionPattern";
                        // A day position within the listed months is added only when both
                        // MonthDayWhat and MonthDayWhich are present; otherwise only the month
                        // list is shown.
                        if (repetition.MonthDayWhat is { } yearDayWhat && repetition.MonthDayWhich is { } yearDayWhich)
                        {
                            var translation = "meeting_repetitionPattern_year_inMonthList_onDefinedDayOfMonth";
                            var args = new object[3];
                            args[0] = string.Join(", ", monthsNames);
                            args[1] = yearDayWhich.ToString().ToLower();
                            args[2] = WhatToString(repetition.MonthDayWhat ?? RepetitionDayWhat.Day);
                            var patternDescription = L10niseDirectly(translation, args);
                            arguments.Add(patternDescription);
                        }
                        else
                        {
                            var inMonthListString = L10niseDirectly("meeting_repetitionPattern_year_inMonthList", string.Join(", ", monthsNames));
                            arguments.Add(inMonthListString);
                        }
                    }
                    break;
            }
            // Count takes precedence over Until. A count of 1 uses its own key with no number
            // argument; other counts append the count.
            if (repetition.Count is { } count)
            {
                if (count == 1)
                {
                    translationKey += "_1_time";
                }
                else
                {
                    translationKey += "_n_times";
                    arguments.Add(repetition.Count);
                }
            }
            else if (repetition.Until is { } until && timezone != null)
            {
                // Until is read as a local date-time in the named zone and resolved leniently.
                // Only its short date, in the current culture, is shown. The clause is skipped
                // when timezone is null.
                translationKey += "_until_date";
                var tzone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(timezone);
                var localUntil = LocalDateTime.FromDateTime(until);
                var zonedUntil = tzone.AtLeniently(localUntil);
                arguments.Add(zonedUntil.LocalDateTime.ToDateTimeUnspecified().ToShortDateString());
            }
            var description = L10niseArrayDirectly(translationKey, arguments.ToArray());
            // A modified occurrence gets the "occurrence modified" text prefixed, separated by a
            // space.
            if (modified)
            {
                return L10niseDirectly("meeting_viewMeeting_occurrenceModified") + " " + description;
            }
            return description;
        }

    }
}
