/*
 * Describes a batch of notifications plus unread and missed-call counters, and a single
 * notification. NotificationsUpdate derives from Results<Notification>, so the list itself arrives
 * under the required "results" key, with the two counters also required. Each Notification has a
 * required change sequence and type and optional sections such as generic, call, conference, IM
 * and attachment. LogString summaries list the change sequences in a batch or the sequence and
 * type of one entry.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using CyviVex.ECAPI.Converters;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    public class NotificationsUpdate: Results<Notification>
    {
        [JsonProperty("unread_im", Required = Required.Always)]
        public long UnreadIm { get; set; }
        [JsonProperty("missed_calls", Required = Required.Always)]
        public long MissedCalls { get; set; }

        public override string LogString
        {
            get
            {
                // Collects the change sequence of every notification in list order. Change
                // sequences 5 and 9 with 2 unread IMs and 1 missed call log as "unread_im: 2,
                // missed_calls: 1, change_seqs: [5,9]", and an empty list gives "[]".
                IEnumerable<long> changeSeqs = this.Values.Select(note => note.ChangeSeq);
                string changeSeqString = string.Join(",", changeSeqs);
                return string.Format("unread_im: {0}, missed_calls: {1}, change_seqs: [{2}]", this.UnreadIm, this.MissedCalls, changeSeqString);
            }
        }
    }

    public class Notification: LogDifferently
    {
        [JsonProperty("change_seq", Required = Required.Always)]
        public long ChangeSeq { get; set; }

        /// <summary>
        /// Read through TolerantEnumConverter rather than Json.NET's default enum handling.
        /// </summary>
        [JsonProperty("type", Required = Required.Always)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public ECAPINotificationType Type { get; set; }

        /// <summary>
        /// Each section is optional and stays null when its key is absent.
        /// </summary>
        [JsonProperty("generic")]
        public NotificationGeneric Generic { get; set; }

        [JsonProperty("call")]
        public NotificationCall Call { get; set; }

        [JsonProperty("conference")]
        public NotificationConference Conference { get; set; }

        [JsonProperty("im")]
        public NotificationIm Im { get; set; }

        [JsonProperty("attachment")]
        public NotificationAttachment Attachment { get; set; }

        public override string LogString
        {
            get
            {
                return string.Format("change_seq: {0}, type: {1}", this.ChangeSeq, this.Type);
            }
        }

    }

    /// <summary>
    /// Both title and body are required, so a generic section missing either fails deserialization.
    /// </summary>
    public class NotificationGeneric
    {
        [JsonProperty("title", Required = Required.Always)]
        public string Title { get; set; }

        [JsonProperty("body", Required = Required.Always)]
        public string Body { get; set; }
    }
}
