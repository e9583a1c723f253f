using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using CyviVex.ECAPI.Converters;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Response holding a list of conferences.
    /// </summary>
    public class ConferenceListResponse : ILogDifferently
    {
        /// <summary>
        /// Logging string. 
        /// </summary>
        public string LogString => ($"{Conferences.Count} confs");

        /// <summary>
        /// Conferences in the response
        /// </summary>
        [JsonProperty("conferences")]
        public System.Collections.Generic.List<ConferenceV2> Conferences { get; set; }
    }

    /// <summary>
    /// State of a single conference.
    /// </summary>
    public class ConferenceV2 : ILogDifferently
    {
        /// <summary>
        /// Logging string. Very useful for monitoring key information for a conference!
        /// </summary>
        public string LogString => ($"conf {Id}/{State}");

        /// <summary>
        /// Identifier for sorting purposes
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }

        /// <summary>
        /// Start time.
        /// </summary>
        [JsonProperty("start", Required = Required.Always)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime Start { get; set; }

        /// <summary>
        /// End time.
        /// </summary>
        [JsonProperty("end", Required = Required.Always)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime End { get; set; }

        /// <summary>
        /// Title of the conference.
        /// </summary>
        [JsonProperty("title", Required = Required.Always)]
        public string Title { get; set; }

        /// <summary>
        /// Whether it is a meetnow
        /// </summary>
        [JsonProperty("is_group_meet_now")]
        public bool IsGroupMeetNow { get; set; }

        /// <summary>
        /// Whether it is a repeating conference
        /// </summary>
        [JsonProperty("is_repeating")]
        public bool IsRepeating { get; set; }

        /// <summary>
        /// Whether this conference is an overridden occurrence
        /// </summary>
        [JsonProperty("is_overridden_occurrence")]
        public bool IsOverriden { get; set; }

        /// <summary>
        /// Meeting DN for this conference.
        /// </summary>
        [JsonProperty("dn")]
        public string MeetingDN { get; set; }

        /// <summary>
        /// Formatted Meeting DN version.
        /// </summary>
        [JsonProperty("formatted_dn")]
        public string FormattedDN { get; set; }

        /// <summary>
        /// State.
        /// </summary>
        [JsonProperty("state", Required = Required.Always)]
        public ScheduledConfState State { get; set; }

        /// <summary>
        /// Whether it is a spotlight
        /// </summary>
        [JsonProperty("is_spotlight")]
        public bool IsSpotlight { get; set; }

        /// <summary>
        /// Whether it is an all-day booking
        /// </summary>
        [JsonProperty("is_all_day")]
        public bool IsAllDay { get; set; }

        /// <summary>
        /// Whether the user can edit the conference
        /// </summary>
        [JsonProperty("can_edit")]
        public bool CanEdit { get; set; }

        /// <summary>
        /// Per-reference modification sequence number, if present.
        /// </summary>
        [JsonProperty("modification_seq")]
        public int? ModificationSequence { get; set; }

        /// <summary>
        /// Conference variety
        /// </summary>
        [JsonProperty("variety")]
        public ECAPIConferenceVariety Variety { get; set; }

        /// <summary>
        /// Special de-serialization handling to convert all-day events to local time.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // All-day bookings are treated as whole dates, not instants, so both ends are rebuilt
            // as local midnights; timed conferences keep the converted values as they are.
            if (IsAllDay)
            {
                // The calendar day is taken from the UTC form, so a local offset cannot shift the
                // booking onto the previous or next day.
                var utcStart = Start.ToUniversalTime();
                var utcEnd = End.ToUniversalTime();
                // The end is exclusive, at midnight after the last day; stepping back one second
                // moves it onto the last day itself. For example, a one-day booking with a UTC
                // start of 2024-03-05 00:00 and a UTC end of 2024-03-06 00:00 gives an end of
                // 2024-03-05 23:59:59, so the end date is the 5th, not the 6th.
                var endDateButLessASecond = utcEnd.AddSeconds(-1);
                // Only the year, month and day are kept, with the kind set to Local, so later
                // display or comparison in local time shows the same date the booking names.
                this.Start = new DateTime(utcStart.Year, utcStart.Month, utcStart.Day, 0, 0, 0, DateTimeKind.Local);
                // Because the one-second step happens before truncation, Start and End fall on the
                // same date for a single-day booking. For a booking spanning several days, End is
                // the date of the last day.
                this.End = new DateTime(endDateButLessASecond.Year, endDateButLessASecond.Month, endDateButLessASecond.Day,
                                        0, 0, 0, DateTimeKind.Local);
            }
        }
    }
}
