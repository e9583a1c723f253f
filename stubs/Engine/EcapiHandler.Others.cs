// Part of the stand-in for the calling engine (CyviVexc.exe): what only another person or a
// server starts. Nobody else stands behind this engine, so it is told of these on its standard
// input (Listen), and the tests call Ring, Message and Schedule: a call rings from an address, a
// message arrives from one, the calendar server puts a meeting of the user's in the calendar. The
// calendar also holds the meetings started here with Meet Now. Every meeting has the same dial-in
// numbers, one a country, from the ranges set aside for fiction.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace CyviVex.Engine
{
    public partial class EcapiHandler
    {
        private class HeldMeeting
        {
            public ConferenceV2 Conference;
            public ImMember Owner;
        }

        /// <summary>
        /// How long a call rings before the caller gives up.
        /// </summary>
        private static readonly TimeSpan RingTime = TimeSpan.FromSeconds(60);

        private static readonly PSTNNumber[] DialIn =
        {
            new PSTNNumber { CountryCode = "AU", E164 = "+61255501234", String = "+61 2 5550 1234" },
            new PSTNNumber { CountryCode = "FR", E164 = "+33199001234", String = "+33 1 99 00 12 34" },
            new PSTNNumber { CountryCode = "GB", E164 = "+442079460123", String = "+44 20 7946 0123" },
            new PSTNNumber { CountryCode = "US", E164 = "+12025550123", String = "+1 202 555 0123" },
        };

        /// <summary>
        /// The calls that came in, by call id, and whether each was answered.
        /// </summary>
        private readonly Dictionary<string, bool> _incoming = new Dictionary<string, bool>();
        private readonly List<Notification> _notifications = new List<Notification>();
        private readonly List<HeldMeeting> _meetings = new List<HeldMeeting>();
        private int _missedCalls;

        /// <summary>
        /// The meetings told of, with the state (Soon, then Now) told last.
        /// </summary>
        private readonly Dictionary<string, ScheduledConfState> _told = new Dictionary<string, ScheduledConfState>();

        /// <summary>
        /// Reads what others do, a line at a time, until the input ends:
        /// <c>ring ADDRESS</c>, <c>message ADDRESS TEXT</c> and <c>meeting YYYY-MM-DD HH:MM TITLE</c>.
        /// </summary>
        public void Listen(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (words.FirstOrDefault())
                    {
                        case "ring" when words.Length == 2:
                            Console.WriteLine($"Call {Ring(words[1])} rings");
                            break;
                        case "message" when words.Length >= 3:
                            Console.WriteLine($"Message in {Message(words[1], string.Join(" ", words.Skip(2)))}");
                            break;
                        case "meeting" when words.Length == 4:
                            var start = DateTime.ParseExact(words[1] + " " + words[2], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                            Console.WriteLine($"Meeting {Schedule(DateTime.SpecifyKind(start, DateTimeKind.Local), words[3])} in the calendar");
                            break;
                        default:
                            Console.WriteLine("Lines: ring ADDRESS | message ADDRESS TEXT | meeting YYYY-MM-DD HH:MM TITLE");
                            break;
                    }
                }
                catch (Exception e) when (e is EcapiException || e is FormatException)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private ImMember Caller(string address)
        {
            _ = SignedInUser;
            var person = Person(Address(address) ?? throw new EcapiException(EngineError.BadRequest, $"'{address}' is no address"));
            // Someone without an account who rings or writes has one now.
            if (_withoutAccount.Remove(person.UserUid))
            {
                ChatChanged(_chats.First(c => c.Other?.UserUid == person.UserUid));
            }
            return person;
        }

        /// <summary>
        /// The person with this address calls the signed-in user: a call rings until it is
        /// answered, rejected or, after RingTime, missed. Gives the call's number.
        /// </summary>
        public int Ring(string address)
        {
            lock (_lock)
            {
                var person = Caller(address);
                var active = _state.Calls.Active;
                var id = CallPerson(person, CallType.Default, false);
                var record = _calls[id.ToString()];
                record.Call.State = ECAPICallState.Ringing;
                _state.Calls.Active = active;
                _incoming[record.Call.Id] = false;
                CallChanged(record);
                Later(RingTime, () =>
                {
                    if (record.Call.State == ECAPICallState.Ringing)
                    {
                        _missedCalls++;
                        StopRinging(record, ECAPICallEndedReason.RemoteDisconnect);
                        Notify(new Notification
                        {
                            Type = ECAPINotificationType.CallNewMissed,
                            Call = new NotificationCall
                            {
                                StartTime = record.Started,
                                Participant = new NotificationCallParticipant
                                {
                                    CallId = id,
                                    Name = person.Name,
                                    Label = "",
                                    Number = record.Target.DisplayNumber,
                                    UserUid = person.UserUid,
                                },
                            },
                        });
                    }
                });
                return id;
            }
        }

        /// <summary>
        /// Takes a call; the user's other calls in progress go on hold.
        /// </summary>
        private void Answer(string callId)
        {
            var record = CallById(callId);
            foreach (var other in _state.Calls.Calls.Where(c => c != record.Call && c.State == ECAPICallState.InCall))
            {
                other.State = ECAPICallState.OnHold;
            }
            if (_incoming.ContainsKey(callId))
            {
                _incoming[callId] = true;
            }
            record.Call.State = ECAPICallState.InCall;
            _state.Calls.Active = callId;
            CallChanged(record);
        }

        /// <summary>
        /// A ringing call that is declined leaves the list, as the user never took it; any other
        /// ends as rejected.
        /// </summary>
        private void Reject(CallRecord record)
        {
            if (record.Call.State == ECAPICallState.Ringing)
            {
                StopRinging(record, ECAPICallEndedReason.Rejected);
            }
            else
            {
                EndCall(record, ECAPICallEndedReason.Rejected);
            }
        }

        private void StopRinging(CallRecord record, ECAPICallEndedReason reason)
        {
            EndCall(record, reason);
            _state.Calls.Calls.Remove(record.Call);
            Changed(_state.Calls);
        }

        private RecentCallOutcome Outcome(Call call) =>
            !_incoming.TryGetValue(call.Id, out var answered) ? RecentCallOutcome.OutgoingAnswered
            : answered ? RecentCallOutcome.IncomingAnsweredHere : RecentCallOutcome.IncomingUnanswered;

        /// <summary>
        /// The person with this address writes to the signed-in user: the message goes into the
        /// 1:1 chat with them (made if new), unread, with a notification unless the chat is muted
        /// or do-not-disturb is on. Nothing arrives from someone the user has blocked. Gives the
        /// chat's id.
        /// </summary>
        public string Message(string address, string text)
        {
            lock (_lock)
            {
                var chat = Duologue(Caller(address), false);
                if (Has(chat.Self, ImMemberFlags.BlockedOther))
                {
                    return chat.Detail.Id;
                }
                var message = new PlaintextMessage { Type = ImMessageType.String, Origin = chat.Other.Index, String = text, Index = chat.Messages.Count, Timestamp = chat.LastActivity = Now() };
                chat.Messages.Add(message);
                ChatChanged(chat);
                if (!Has(chat, ImConversationFlags.Muted) && !_state.Account.DND.Enabled)
                {
                    var d = chat.Detail;
                    Notify(new Notification
                    {
                        Type = ECAPINotificationType.ImNewMessage,
                        Im = new NotificationIm
                        {
                            Conversation = new NotificationConversation { Id = d.Id, Type = d.Type, Title = d.Title, UnreadMessages = UnreadCount(chat), Avatar = d.Avatar, Flags = d.Flags },
                            MemberList = chat.Members.Cast<ImMemberBase>().ToList(),
                            Message = message,
                        },
                    });
                }
                return chat.Detail.Id;
            }
        }

        private void Notify(Notification note)
        {
            note.ChangeSeq = _state.Counter + 1;
            _notifications.Add(note);
            _state.Notifications.ChangeSeq = note.ChangeSeq;
            Changed(_state.Notifications);
        }

        /// <summary>
        /// The notifications after the change sequence given, the first that many.
        /// </summary>
        private List<Notification> Notifications(NotificationsRequest r) =>
            _notifications.Where(n => n.ChangeSeq > (r.ChangeSeq ?? 0)).Take((int)r.Count).ToList();

        /// <summary>
        /// The calendar server tells of a meeting the signed-in user has scheduled, for an hour
        /// from its start. Gives its id.
        /// </summary>
        public string Schedule(DateTime start, string title)
        {
            lock (_lock)
            {
                return Hold((200000000 + _meetings.Count + 1).ToString(), title, start, SignedInUser, false).Conference.Id;
            }
        }

        private HeldMeeting Hold(string id, string title, DateTime start, ImMember owner, bool fromChat)
        {
            var meeting = new HeldMeeting
            {
                Owner = owner,
                Conference = new ConferenceV2
                {
                    Id = id,
                    Title = title,
                    Start = start,
                    End = start.AddHours(1),
                    IsGroupMeetNow = fromChat,
                    MeetingDN = id,
                    FormattedDN = string.Join(" ", Enumerable.Range(0, (id.Length + 2) / 3).Select(i => id.Substring(i * 3, Math.Min(3, id.Length - i * 3)))),
                    Variety = ECAPIConferenceVariety.VideoCyvivex,
                    CanEdit = !fromChat,
                    ModificationSequence = 1,
                },
            };
            _meetings.Add(meeting);
            _state.Conferences.ConfList.ChangeSequence++;
            Changed(_state.Conferences);
            return meeting;
        }

        /// <summary>
        /// Joins a meeting. A meeting the calendar holds keeps its title, and its owner hosts it;
        /// a Meet Now of a signed-in user goes into the calendar, as the chat's meeting when it
        /// starts from a chat. Signed out, the call is a meeting-only one that asks the guest's
        /// name and e-mail address.
        /// </summary>
        private int JoinMeeting(string meetingId, CallType type, bool hangupAll, Chat chat = null, bool organiser = false)
        {
            var held = _meetings.FirstOrDefault(m => m.Conference.Id == meetingId)
                       ?? (organiser && _self != null ? Hold(meetingId, chat?.Detail.Title ?? "Meeting " + meetingId, DateTime.Now, _self, chat != null) : null);
            var id = StartCall(held?.Conference.Title ?? "Meeting " + meetingId, type, hangupAll, chat: chat, meetingId: meetingId,
                               organiser: organiser || (_self != null && held?.Owner == _self));
            var call = _calls[id.ToString()].Call;
            call.IsMomCall = call.PromptForEmail = _self == null;
            return id;
        }

        private static long Seconds(DateTime time) => new DateTimeOffset(time).ToUnixTimeSeconds();

        private static ScheduledConfState StateAt(ConferenceV2 c, DateTime now) =>
            now > c.End ? ScheduledConfState.Ended
            : now >= c.Start ? ScheduledConfState.Now
            : now >= c.Start.AddMinutes(-15) ? ScheduledConfState.Soon
            : ScheduledConfState.Normal;

        /// <summary>
        /// The held meetings of the subscribed days, each in its state by the clock.
        /// </summary>
        private List<ConferenceV2> Calendar()
        {
            var days = _state.Conferences.ConfList.Subscription;
            var now = DateTime.Now;
            var listed = _meetings.Select(m => m.Conference)
                .Where(c => days != null && Seconds(c.End) > days.Start && Seconds(c.Start) <= days.End).ToList();
            foreach (var c in listed)
            {
                c.State = StateAt(c, now);
            }
            return listed;
        }

        /// <summary>
        /// Puts the held meetings of today, each in its state by the clock, into the state's list,
        /// moving the section on when the list changes, and tells once, with a notification, of
        /// each that is about to start, and once more when it starts. Run, with the lock held,
        /// whenever the state is read.
        /// </summary>
        private void ListTodaysMeetings()
        {
            var now = DateTime.Now;
            var today = _meetings.Select(m => m.Conference).Where(c => c.End > now.Date && c.Start < now.Date.AddDays(1))
                .Select(c => new Conference
                {
                    Id = c.Id,
                    State = StateAt(c, now),
                    Name = c.Title,
                    Start = Seconds(c.Start),
                    End = Seconds(c.End),
                    Visible = true,
                    MeetingDN = c.MeetingDN,
                    DNFormatted = c.FormattedDN,
                    CanEdit = c.CanEdit,
                    DetailChangeSequence = c.ModificationSequence ?? 1,
                }).ToList();
            foreach (var c in _meetings.Select(m => m.Conference))
            {
                var state = StateAt(c, now);
                _told.TryGetValue(c.Id, out var told);
                if (state == ScheduledConfState.Soon && told == ScheduledConfState.Null || state == ScheduledConfState.Now && told == ScheduledConfState.Soon)
                {
                    _told[c.Id] = state;
                    Notify(new Notification
                    {
                        Type = ECAPINotificationType.Conference,
                        Conference = new NotificationConference { Id = c.Id, Label = c.Title, StartTime = c.Start, EndTime = c.End, State = state, DN = c.MeetingDN },
                    });
                }
            }
            if (!today.Select(c => (c.Id, c.State)).SequenceEqual(_state.Conferences.Conferences.Select(c => (c.Id, c.State))))
            {
                _state.Conferences.Conferences = today;
                Changed(_state.Conferences);
            }
        }

        private ConferenceOccurrenceDetail MeetingDetails(string id)
        {
            var held = _meetings.FirstOrDefault(m => m.Conference.Id == id)
                       ?? throw new EcapiException(EngineError.NoSuchMeeting, $"No meeting {id} in the calendar");
            var c = held.Conference;
            var link = PagesBase + "join/" + c.Id;
            var numbers = string.Join("\n", DialIn.Select(n => n.CountryCode + " " + n.String));
            var invite = $"Join the meeting: {link}\nMeeting ID: {c.FormattedDN}\nDial in:\n{numbers}";
            var names = held.Owner.Name.Split(new[] { ' ' }, 2);
            return new ConferenceOccurrenceDetail
            {
                Settings = new ConferenceOccurrenceSettings
                {
                    Title = c.Title,
                    Description = "",
                    Start = c.Start,
                    End = c.End,
                    Timezone = TimeZoneInfo.Local.Id,
                    Participants = new List<ConferenceParticipant>(),
                    ModificationSeq = c.ModificationSequence ?? 1,
                },
                Owner = new ConferenceParticipant
                {
                    Email = held.Owner.Email,
                    FirstName = names[0],
                    LastName = names.Length > 1 ? names[1] : "",
                    DisplayName = held.Owner.Name,
                    Reply = ConferenceReply.Accepted,
                },
                DialInfo = new ConferenceOccurrenceDialInfo
                {
                    DialInfo = numbers,
                    AppUrl = link,
                    InviteText = invite,
                    CyviVexDialString = c.MeetingDN,
                    EmailLink = "mailto:?subject=" + Uri.EscapeDataString(c.Title) + "&body=" + Uri.EscapeDataString(invite),
                },
                ConfInOrg = true,
            };
        }

        /// <summary>
        /// What others did for the user who signs out.
        /// </summary>
        private void ForgetOthers()
        {
            _incoming.Clear();
            _notifications.Clear();
            _meetings.Clear();
            _told.Clear();
            _missedCalls = 0;
            _state.Conferences.ConfList.ChangeSequence++;
            Changed(_state.Conferences);
        }
    }
}
