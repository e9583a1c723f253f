/*
 * Conference data exchanged as JSON through Newtonsoft.Json: dial-in numbers, invite links,
 * participants, an occurrence's settings and repetition rule, and saved virtual background
 * settings. ConferenceOccurrenceDetail is the root that ties them together, holding the settings
 * (with their repetition and participant list), the edit parameters, dial information and owner.
 * Keys marked Required.Always make deserialization throw when absent or null, and the rest fall
 * back to null, false or zero. The LogString members summarise objects by counts or by whether a
 * value is present, not by links or names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using CyviVex.ECAPI.Converters;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    public class PSTNNumber
    {
        [JsonProperty("country_code")]
        public string CountryCode { get; set; }
        [JsonProperty("e164")]
        public string E164 { get; set; }
        [JsonProperty("string")]
        public string String { get; set; }
    }

    public class ConferenceDialInfo : ILogDifferently
    {
        [JsonProperty("meeting_pstn_numbers")]
        public List<PSTNNumber> MeetingPSTNNumbers { get; set; }
        /// <summary>
        /// Gives only the count, so two entries log as "2 numbers" and an empty list as "0
        /// numbers", while a null list logs as "null", which keeps a missing key apart from an
        /// empty list.
        /// </summary>
        public string LogString => MeetingPSTNNumbers != null ? $"{MeetingPSTNNumbers.Count} numbers" : "null";
    }

    
    public class ConferenceInviteOptions : ILogDifferently
    {
        [JsonProperty("in_app_invite_email_link", Required = Required.Always)]
        public string EmailLink { get; set; }
        
        [JsonProperty("app_url", Required = Required.Always)]
        public string Url { get; set; }
        
        /// <summary>
        /// Names each field that holds a non-empty value but masks it with "...". With both set the
        /// result is InviteOptions { in_app_invite_email_link = ..., app_url = ... }, and with
        /// neither it is InviteOptions {  }. String here means System.String, since this class has
        /// no member of that name.
        /// </summary>
        public string LogString {
            get {
                var parts = new List<string>();
                if (!String.IsNullOrEmpty(EmailLink)) {
                    parts.Add("in_app_invite_email_link = ...");
                }
                if (!String.IsNullOrEmpty(Url)) {
                    parts.Add("app_url = ...");
                }
                var retval = String.Join(", ", parts);
                return "InviteOptions { " + retval + " }";
            }
        }
    }

    public class ConferenceParticipant
    {
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("firstname")]
        public string FirstName { get; set; }
        [JsonProperty("lastname")]
        public string LastName { get; set; }
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }
        /// <summary>
        /// StringEnumConverter writes Reply as the enum member name and reads it back from that
        /// name; a missing key leaves the enum's default value.
        /// </summary>
        [JsonProperty("reply")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ConferenceReply Reply { get; set; }
        /// <summary>
        /// An absent key leaves MeetingRoom false.
        /// </summary>
        [JsonProperty("meeting_room")]
        public bool MeetingRoom { get; set; }
    }

    public class ConferenceEditParams
    {
        [JsonProperty("page")]
        public string Page { get; set; }
        [JsonProperty("cid")]
        public string Cid { get; set; }
    }

    public class ConferenceEditSection
    {
        [JsonProperty("params")]
        public ConferenceEditParams Params { get; set; }
    }

    /// <summary>
    /// This information is contained within a ConferenceOccurrenceDetail object received in, 
    /// for example, the conference_occurrence_detail_received event.
    /// It contains all of the existing details of a conference.
    /// The event can only be received for conferences created by the current user.
    /// </summary>
    public class ConferenceOccurrenceDialInfo
    {
        [JsonProperty("dial_info")]
        public string DialInfo { get; set; }

        [JsonProperty("app_url")]
        public string AppUrl { get; set; }

        [JsonProperty("custom_invite_plain_text")]
        public string InviteText { get; set; }

        [DontLogThis]
        [JsonProperty("dial_cyvivex")]
        public string CyviVexDialString { get; set; }

        [DontLogThis]
        [JsonProperty("in_app_invite_email_link")]
        public string EmailLink { get; set; }
    }

    /// <summary>
    /// A occurrence settings object. It is a subset of a conference definition.
    /// This information should be the same as the details you would get from calling 
    /// occurrenceList with occurrenceId.
    /// </summary>
    public class ConferenceOccurrenceSettings
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("uri")]
        public string Uri { get; set; }

        /// <summary>
        /// Start and End have no custom converter and no Required flag, so they use Newtonsoft's
        /// default date handling, and a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("start")]
        public DateTime Start { get; set; }
        [JsonProperty("end")]
        public DateTime End { get; set; }
        [JsonProperty("timezone")]
        public string Timezone { get; set; }


        /// <summary>
        /// Repetition is null when the key is absent; when it is present, its frequency and
        /// interval are required.
        /// </summary>
        [JsonProperty("repetition")]
        public ConferenceRepetition Repetition { get; set; }
        [JsonProperty("layout")]
        public string Layout { get; set; }
        [JsonProperty("participants")]
        public List<ConferenceParticipant> Participants { get; set; }
        /// <summary>
        /// A missing modification_seq leaves zero.
        /// </summary>
        [JsonProperty("modification_seq")]
        public int ModificationSeq { get; set; }

        /// <summary>
        /// Each of these flags is false when its key is absent.
        /// </summary>
        [JsonProperty("dummy")]
        public bool Dummy { get; set; }
        [JsonProperty("permanent")]
        public bool Permanent { get; set; }
        [JsonProperty("private")]
        public bool Private { get; set; }
        [JsonProperty("recording")]
        public bool Recording { get; set; }
        [JsonProperty("require_owner")]
        public bool RequireOwner { get; set; }
        [JsonProperty("externally_managed")]
        public bool ExternallyManaged { get; set; }

        [JsonProperty("conf_provider")]
        public string ConfProvider { get; set; }
        [JsonProperty("conf_kind")]
        public string ConfKind { get; set; }
        [JsonProperty("conference_mode")]
        public string ConfMode { get; set; }
    }


    /// <summary>
    /// Conference details that the current user has, returned in conferenceStart
    /// </summary>
    public class ConferenceOccurrenceDetail : ILogDifferently
    {
        /// <summary>
        /// Settings and Owner are required, so a payload missing either cannot be read as a detail,
        /// while Edit and DialInfo may be null.
        /// </summary>
        [JsonProperty("settings", Required = Required.Always)]
        public ConferenceOccurrenceSettings Settings { get; set; }

        [JsonProperty("conference_edit")]
        public ConferenceEditSection Edit { get; set; }

        [JsonProperty("dial_info")]
        public ConferenceOccurrenceDialInfo DialInfo { get; set; }

        [JsonProperty("owner", Required = Required.Always)]
        public ConferenceParticipant Owner { get; set; }

        [JsonProperty("conf_in_org")]
        public bool ConfInOrg { get; set; }

        /// <summary>
        /// The summary is the fixed text OccurrenceDetail, so no settings, participants or dial
        /// details reach the log through it.
        /// </summary>
        public string LogString => "OccurrenceDetail";
    }

    public class ConferenceRepetition
    {
        /// <summary>
        /// Frequency and interval are required, and every other rule field is nullable, so an
        /// absent key stays null instead of becoming zero.
        /// </summary>
        [JsonProperty("frequency", Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public RepetitionFrequency Frequency { get; set; }

        [JsonProperty("interval", Required = Required.Always)]
        public int Interval { get; set; }

        [JsonProperty("count")]
        public int? Count { get; set; }

        [JsonProperty("until")]
        public DateTime? Until { get; set; }

        /// <summary>
        /// The three masks are kept as raw integers, and nothing here checks or interprets their
        /// bits.
        /// </summary>
        [JsonProperty("days_of_week_mask")]
        public int? DaysOfWeekMask { get; set; }

        [JsonProperty("days_of_month_mask")]
        public int? DaysOfMonthMask { get; set; }

        [JsonProperty("months_of_year_mask")]
        public int? MonthsOfYearMask { get; set; }

        /// <summary>
        /// Unlike Frequency, these two enums have no StringEnumConverter on the property.
        /// </summary>
        [JsonProperty("month_day_what")]
        public RepetitionDayWhat? MonthDayWhat { get; set; }

        [JsonProperty("month_day_which")]
        public RepetitionDayWhich? MonthDayWhich { get; set; }
    }


    public class VirtualBackgroundSavedSettings : ILogDifferently
    {
        [JsonProperty("running")]
        public bool Running { get; set; }
        [JsonProperty("mode")]
        public VirtualBackgroundMode Mode { get; set; }
        [JsonProperty("blur")]
        public int Blur { get; set; }
        [JsonProperty("image")]
        public string Path { get; set; }
        [JsonProperty("remember_settings")]
        public bool RememberSettings { get; set; }

        /// <summary>
        /// Leaves out Running and Blur and never prints the image path, only whether one is set.
        /// With mode M, RememberSettings true and a path, it returns mode: M, remember: True,
        /// image: present; with a null or empty path, the image part is dropped.
        /// </summary>
        [DontLogThis]
        public string LogString {
            get {
                var image = string.IsNullOrEmpty(Path) ? "" : ", image: present";
                return $"mode: {Mode}, remember: {RememberSettings}{image}";
            }
        }
    }
}
