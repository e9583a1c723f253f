/*
 * Action bundling the inputs for a dial: an ECAPI number, uri, conference id and DN, digits,
 * conversation id, optional member index, user uid and call type, plus flags for meet-now,
 * consultation call and hang-up-all.
 */
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Controller.Actions
{
    public class DialAction : ActionBase
    {
        public bool MeetNow { get; set; }

        public ECAPINumber Number { get; set; }

        public bool IsConsultationCall { get; set; }

        public string Uri { get; set; }

        public string ConferenceId { get; set; }

        public string ConferenceDN { get; set; }

        public string Digits { get; set; }

        public string ConversationId { get; set; }

        public int? MemberIndex { get; set; }

        public string UserUid { get; set; }

        public CallType Type { get; set; }
        public bool HangupAll { get; set; }
        public string LookupMeetingBlob { get; set; }
    }
}
