// Part of the stand-in for the calling engine (CyviVexc.exe): calls and meetings. There is no
// media and no network behind it: a call is answered as soon as it is dialled (a meeting is
// joined at once, with only the people the user brings in) and lasts until it is hung up. Calls
// that come in and the calendar: EcapiHandler.Others.
using System;
using System.Collections.Generic;
using System.Linq;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace CyviVex.Engine
{
    public partial class EcapiHandler
    {
        private class CallRecord
        {
            public Call Call;
            public readonly List<CallParticipant> Others = new List<CallParticipant>();
            public readonly List<long> Removed = new List<long>();
            public DateTime Started = DateTime.UtcNow;
            public ECAPINumber Target;
            public ImMember Person;
        }

        private readonly Dictionary<string, CallRecord> _calls = new Dictionary<string, CallRecord>();
        private readonly List<RecentCallSearchItem> _recentCalls = new List<RecentCallSearchItem>();
        private int _nextCallId;
        private long _raisedHands;

        /// <summary>
        /// The call a consultation was started on (start_transfer, add_new_participant or
        /// create_conference) and its kind: the next call dialled is that consultation.
        /// </summary>
        private (string Parent, ECAPICallClassification Kind)? _consultOn;

        private static bool Live(Call call) =>
            call.State != ECAPICallState.Ended && call.State != ECAPICallState.FeedbackRequested && call.State != ECAPICallState.FeedbackDone;

        private CallRecord CallById(string id) =>
            id != null && _calls.TryGetValue(id, out var record) && _state.Calls.Calls.Contains(record.Call)
                ? record
                : throw new EcapiException(EngineError.NoSuchCall, $"No call {id}");

        /// <summary>
        /// The call a request without a call id is about: the active one.
        /// </summary>
        private CallRecord ActiveCall() => CallById(_state.Calls.Active);

        private void CallChanged(CallRecord record, bool participants = false)
        {
            if (participants)
            {
                record.Call.ParticipantsChangeSeq++;
                record.Call.ParticipantCount = 1 + record.Others.Count;
                record.Call.CanUnmuteAll = record.Call.UserIsOrganiser && record.Others.Any(p => p.AudioMuted);
            }
            Changed(_state.Calls);
        }

        /// <summary>
        /// Starts a call (to a person or number) or joins a meeting (when meetingId is given) and
        /// gives the new call's number.
        /// </summary>
        private int StartCall(string title, CallType type, bool hangupAll, ECAPINumber target = null, ImMember person = null,
                              Chat chat = null, string meetingId = null, bool organiser = false)
        {
            _state.Calls.Calls.RemoveAll(c => !Live(c));
            if (hangupAll)
            {
                foreach (var live in _state.Calls.Calls.ToList())
                {
                    EndCall(_calls[live.Id], ECAPICallEndedReason.LocalDisconnect);
                }
            }
            var id = ++_nextCallId;
            var meeting = meetingId != null;
            var sharing = type == CallType.ContentOnly || type == CallType.ContentRecvOnly;
            var self = _self;
            var record = new CallRecord { Target = target, Person = person };
            record.Call = new Call
            {
                Id = id.ToString(),
                State = !sharing && meeting && self == null ? ECAPICallState.PreMeeting : ECAPICallState.InCall,
                Classification = meeting ? ECAPICallClassification.Conference : ECAPICallClassification.Regular,
                Type = type,
                Mode = type == CallType.AudioOnly ? CallMode.AudioOnly : sharing ? CallMode.ContentSharer : CallMode.Video,
                EndedReason = ECAPICallEndedReason.None,
                PcAvailability = CallFeatureAvailability.Available,
                VideoAvailability = CallFeatureAvailability.Available,
                PermittedActions = CallPermittedActions.Hold | CallPermittedActions.StartContentSharing | CallPermittedActions.AddParticipant
                                   | (meeting ? CallPermittedActions.RaiseAndLowerHand : CallPermittedActions.Transfer)
                                   | (organiser ? CallPermittedActions.MuteParticipants | CallPermittedActions.KickParticipants
                                                  | CallPermittedActions.MakePresenters | CallPermittedActions.LowerOtherHands
                                                : CallPermittedActions.NoPermittedActions),
                RecordAvailability = organiser ? ECAPIRecordingState.Disabled : ECAPIRecordingState.Unavailable,
                ConferenceControlSet = meeting ? (organiser ? ConferenceControlSet.AdhocFull : ConferenceControlSet.LocalOnly) : ConferenceControlSet.P2p,
                ConferenceState = meeting ? CallConfState.Conference : CallConfState.None,
                Layout = ConferenceLayoutEVSIP.SpeakerWithStrip,
                HangupPolicy = organiser ? ECAPICallHangupPolicy.CallHangupPolicyOfferEndMeeting : ECAPICallHangupPolicy.CallHangupPolicyHangup,
                LobbyState = ECAPICallLobby.CallLobbyNone,
                Title = title,
                TargetName = title,
                TargetLabel = target?.DisplayNumber,
                ConferenceId = meetingId,
                ConferenceDN = meetingId,
                ConferenceDNFormatted = meetingId,
                HasDialInfo = meeting,
                CanInviteParticipant = meeting,
                UserIsOrganiser = organiser,
                CanMuteAll = organiser,
                IsAdHocMeetNow = organiser,
                SupportsChat = chat != null || meeting,
                Conversation = chat == null ? null : new CallConversation { ConversationId = chat.Detail.Id, Type = chat.Detail.Type },
                ParticipantsChangeSeq = 1,
                ParticipantCount = 1,
                SelfParticipant = new CallParticipant
                {
                    State = ECAPICallState.InCall,
                    Name = self?.Name ?? "Guest",
                    Number = _state.Account.Username ?? "",
                    Label = "",
                    UserUid = self?.UserUid,
                    Avatar = self?.Avatar,
                    IsSelf = true,
                    CanToggleAudioMute = true,
                    AudioMuted = _state.Audio.Mute,
                    VideoMuted = _state.Video.Mute,
                    CallRole = organiser ? CallRole.Presenter : CallRole.Attendee,
                    ConferenceState = meeting ? CallConfState.Conference : CallConfState.None,
                },
            };
            if (!meeting)
            {
                AddParticipant(record, title, target?.DisplayNumber ?? "", person);
            }
            if (_consultOn is { } consult && !hangupAll && _state.Calls.Calls.Any(c => c.Id == consult.Parent && Live(c)))
            {
                record.Call.ParentId = consult.Parent;
                record.Call.Classification = consult.Kind;
            }
            _consultOn = null;
            _calls[record.Call.Id] = record;
            _state.Calls.Calls.Insert(0, record.Call);
            _state.Calls.Active = record.Call.Id;
            CallChanged(record);
            // A content-only call is dialled once the user has picked what to share: it shares.
            if (sharing)
            {
                Share(record.Call, true);
            }
            Presence();
            return id;
        }

        private void AddParticipant(CallRecord record, string name, string number, ImMember person)
        {
            var index = record.Others.Count + record.Removed.Count + 1;
            record.Others.Add(new CallParticipant
            {
                Id = index,
                StorageIndex = index,
                JoinOrder = index,
                State = ECAPICallState.InCall,
                Name = name,
                Number = number,
                Label = "",
                UserUid = person?.UserUid,
                Avatar = person?.Avatar,
                CanToggleAudioMute = true,
                CallRole = CallRole.Attendee,
            });
            CallChanged(record, true);
        }

        private CallParticipant Participant(CallRecord record, long id) =>
            record.Others.FirstOrDefault(p => p.Id == id)
            ?? throw new EcapiException(EngineError.NoSuchCall, $"No participant {id} in call {record.Call.Id}");

        /// <summary>
        /// Starts or stops sharing this machine's screen into the call: the engine's share status
        /// and the call's presentation availability both show it.
        /// </summary>
        private void Share(Call call, bool on)
        {
            _state.Video.PcShareStatus = on ? ECAPIPCShareStatus.Local : ECAPIPCShareStatus.None;
            call.PcAvailability = on ? CallFeatureAvailability.Enabled : CallFeatureAvailability.Available;
            Changed(_state.Video, _state.Calls);
        }

        /// <summary>
        /// Ends a call; the call stays in the list, ended, until it is rated, hidden or a new call
        /// starts, save a consultation, which leaves it. A call with a person or number goes into
        /// the recent calls. A share into the call stops, and a chat's meeting ends with it. A
        /// meeting-only call can be rejoined from the sign-in pages.
        /// </summary>
        private void EndCall(CallRecord record, ECAPICallEndedReason reason)
        {
            var call = record.Call;
            if (!Live(call))
            {
                return;
            }
            call.State = ECAPICallState.Ended;
            call.EndedReason = reason;
            if (call.PcAvailability == CallFeatureAvailability.Enabled)
            {
                Share(call, false);
            }
            if (call.ParentId != null)
            {
                _state.Calls.Calls.Remove(call);
            }
            if (call.IsMomCall)
            {
                _momMeeting = call.ConferenceId;
                Pasta.CanRejoinMom = true;
                Changed(_state.Provisioning);
            }
            var chat = _chats.FirstOrDefault(c => c.Detail.Conference != null && c.Detail.Conference.Id == call.ConferenceId);
            if (chat != null)
            {
                chat.Detail.Conference = null;
                ChatChanged(chat);
            }
            if (_state.Calls.Active == call.Id)
            {
                _state.Calls.Active = _state.Calls.Calls.FirstOrDefault(c => Live(c))?.Id;
            }
            if (call.Classification == ECAPICallClassification.Regular && record.Target != null)
            {
                _recentCalls.Insert(0, new RecentCallSearchItem
                {
                    Id = "recent-" + call.Id,
                    ResultType = ContactType.Recent,
                    Count = 1,
                    Timestamp = new DateTimeOffset(record.Started).ToUnixTimeSeconds(),
                    Duration = DateTime.UtcNow - record.Started,
                    Outcome = Outcome(call),
                    MediaStatus = call.Type == CallType.AudioOnly ? RecentCallMediaStatus.AudioOnly : RecentCallMediaStatus.Video,
                    Number = record.Target,
                    DisplayName = call.Title,
                    UserUid = record.Person?.UserUid,
                    Avatar = record.Person?.Avatar ?? Avatar(ContactEntityType.Pstn, record.Target.Number, call.Title),
                    DuologueId = _chats.FirstOrDefault(c => c.Other != null && c.Other.UserUid == record.Person?.UserUid)?.Detail.Id,
                });
                for (var i = 0; i < _recentCalls.Count; i++)
                {
                    _recentCalls[i].Index = i;
                }
                ChatsChanged();
            }
            Changed(_state.Calls);
            Presence();
        }

        private void RemoveCall(CallRecord record)
        {
            EndCall(record, ECAPICallEndedReason.LocalDisconnect);
            _state.Calls.Calls.Remove(record.Call);
            Changed(_state.Calls);
        }

        private void SetCallState(string callId, ECAPICallState state)
        {
            var record = CallById(callId);
            record.Call.State = state;
            CallChanged(record);
        }

        /// <summary>
        /// The meeting a link or typed meeting id names: the last part of a link, or the digits.
        /// </summary>
        private static string MeetingId(string text)
        {
            text = (text ?? "").Trim().TrimEnd('/');
            if (text.EndsWith("/app"))
            {
                text = text.Substring(0, text.Length - "/app".Length);
            }
            var id = text.Contains("/") ? text.Substring(text.LastIndexOf('/') + 1) : new string(text.Where(char.IsDigit).ToArray());
            return id != "" ? id : throw new EcapiException(EngineError.NoSuchMeeting, "target_not_found");
        }

        private int CallPerson(ImMember person, CallType type, bool hangupAll, Chat chat = null) =>
            StartCall(person.Name, type, hangupAll, person.Numbers.First(), person,
                      chat ?? _chats.FirstOrDefault(c => c.Other?.UserUid == person.UserUid));

        private int CallNumber(ECAPINumber number, CallType type, bool hangupAll)
        {
            var person = _people.FirstOrDefault(p => p.Numbers.Any(n => n.Number == number.Number));
            return person != null
                ? CallPerson(person, type, hangupAll)
                : StartCall(number.DisplayNumber ?? number.Number, type, hangupAll, number);
        }

        private void Mute(MuteRequest r, bool audio)
        {
            var mute = r.On || (!r.Off && !(audio ? _state.Audio.Mute : _state.Video.Mute));
            if (audio)
            {
                _state.Audio.Mute = mute;
            }
            else
            {
                _state.Video.Mute = mute;
            }
            foreach (var call in _state.Calls.Calls)
            {
                if (audio)
                {
                    call.SelfParticipant.AudioMuted = mute;
                }
                else
                {
                    call.SelfParticipant.VideoMuted = mute;
                }
            }
            Changed(_state.Calls, audio ? (StateSection)_state.Audio : _state.Video);
        }

        private void ParticipantChange(CallActionRequest r, long partId, Action<CallParticipant> change)
        {
            var record = CallById(r.CallId);
            change(Participant(record, partId));
            CallChanged(record, true);
        }

        private void AddCallActions()
        {
            _actions[new DialNumberRequest().Action] = j =>
            {
                var type = j["call_type"]?.ToObject<CallType>() ?? CallType.Default;
                var hangupAll = (bool?)j["hangup_all"] ?? false;
                if (j["user_uid"] != null)
                {
                    return CallPerson(PersonByUid((string)j["user_uid"]), type, hangupAll);
                }
                if (j["scheduled_conference"] != null || j["scheduled_conference_dn"] != null)
                {
                    return JoinMeeting(MeetingId((string)j["scheduled_conference"] ?? (string)j["scheduled_conference_dn"]), type, hangupAll);
                }
                var number = j["number"]?.ToObject<ECAPINumber>() ?? throw new EcapiException(EngineError.BadRequest, "Nothing to dial");
                return CallNumber(number, type, hangupAll);
            };
            On<DialUriRequest>(r => DialUri(r.Uri, r.Type, r.HangupAll));
            On<DialMemberRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                var member = chat.Members.ElementAtOrDefault(r.MemberIndex)
                             ?? throw new EcapiException(ImResponseErrorCode.UserNotMemberOfConversation, $"No member {r.MemberIndex} in {r.ConvId}");
                return CallPerson(PersonByUid(member.UserUid), r.Type, r.HangupAll, chat.Detail.Type == ImConversationType.Duologue ? chat : null);
            });
            On<DialVVMRequest>(r => StartCall("Voicemail", CallType.AudioOnly, false));
            Do<ChangeMailboxGreetingRequest>(r => StartCall("Voicemail greeting", CallType.AudioOnly, false));
            On<LookupMeetingRequest>(r => MeetingId(r.Target));
            Do<DialLookupMeetingRequest>(r => JoinMeeting(MeetingId(r.Blob), r.Type, r.HangupAll));
            Do<ConferenceMeetNow>(r => JoinMeeting((100000000 + _nextCallId + 1).ToString(), CallType.Default, r.HangupAll, organiser: true));
            Do<ImMeetNowRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.MeetNow);
                var meetingId = (100000000 + _nextCallId + 1).ToString();
                JoinMeeting(meetingId, CallType.Default, false, chat, true);
                // The chat's meeting, for its members to join; it has no set end.
                var now = DateTime.UtcNow;
                chat.Detail.Conference = new NotificationConference
                {
                    Id = meetingId, DN = meetingId, Label = chat.Detail.Title, StartTime = now, EndTime = now, State = ScheduledConfState.Now,
                };
                Interstitial(chat, ImMessageType.MeetNow, 0);
            });

            Do<HangupRequest>(r =>
            {
                var record = CallById(r.CallId);
                if (r.Hide)
                {
                    RemoveCall(record);
                }
                else
                {
                    EndCall(record, ECAPICallEndedReason.LocalDisconnect);
                }
            });
            Do<EndConferenceRequest>(r => EndCall(CallById(r.CallId), ECAPICallEndedReason.MeetingEnded));
            Do<HangupAndAnswerRequest>(r =>
            {
                var answer = CallById(r.ToAnswer);
                foreach (var other in _calls.Values.Where(c => c != answer).ToList())
                {
                    EndCall(other, ECAPICallEndedReason.LocalDisconnect);
                }
                Answer(r.ToAnswer);
            });
            Do<AnswerRequest>(r => Answer(r.CallId));
            Do<RejectRequest>(r => Reject(CallById(r.CallId)));
            Do<IgnoreRequest>(r =>
            {
                var record = CallById(r.CallId);
                record.Call.Ignored = true;
                CallChanged(record);
            });
            Do<HoldRequest>(r => SetCallState(r.CallId, ECAPICallState.OnHold));
            Do<ResumeRequest>(r => SetCallState(r.CallId, ECAPICallState.InCall));
            Do<QualityFeedbackRequest>(r =>
            {
                var record = CallById(r.CallId);
                record.Call.FeedbackStars = r.Quality;
                _state.Calls.Calls.Remove(record.Call);
                Changed(_state.Calls);
            });
            Do<PreMeetingJoinRequest>(r =>
            {
                var record = CallById(r.CallId);
                record.Call.SelfParticipant.Name = string.IsNullOrWhiteSpace(r.DisplayName) ? record.Call.SelfParticipant.Name : r.DisplayName;
                record.Call.PromptedEmail = r.Email;
                record.Call.PhoneAudioMode = r.PhoneAudioMode;
                record.Call.State = ECAPICallState.InCall;
                CallChanged(record);
            });
            Do<SetPhoneAudioMode>(r =>
            {
                var record = CallById(r.CallId);
                record.Call.PhoneAudioMode = r.PhoneAudioMode;
                CallChanged(record);
            });
            // No licence server stands behind this engine: a licence is never recouped.
            Do<RecoupHostLicenceRequest>(r =>
            {
                CallById(r.CallId);
                throw new EcapiException(EngineError.Failed, "No licence can be recouped");
            });

            // Media and sharing
            Do<MuteAudioRequest>(r => Mute(r, true));
            Do<MuteVideoRequest>(r => Mute(r, false));
            Do<DialDigitsRequest>(r => ActiveCall());
            Do<SharePcRequest>(r =>
            {
                var call = ActiveCall().Call;
                Share(call, call.PcAvailability != CallFeatureAvailability.Enabled);
            });
            Do<ChangeLayoutRequest>(r =>
            {
                var record = ActiveCall();
                record.Call.Layout = r.Layout;
                CallChanged(record);
            });
            Do<InternalLayoutRequest>(r => { });
            Do<ReportScreensRequest>(r => { });
            On<CallStatsRequest>(r => new StatsResponse { AudioStatsValid = false, VideoStatsValid = false });

            // Meeting controls
            Do<RaiseHandRequest>(r =>
            {
                var record = CallById(r.CallId);
                record.Call.SelfParticipant.RaiseHandSeq = ++_raisedHands;
                record.Call.RaisedHandSeq = _raisedHands;
                record.Call.ParticipantRaisedHandCount++;
                CallChanged(record);
            });
            Do<LowerHandRequest>(r =>
            {
                var record = CallById(r.CallId);
                var participant = r.PartId == null ? record.Call.SelfParticipant : Participant(record, r.PartId.Value);
                if (participant.RaiseHandSeq != null)
                {
                    participant.RaiseHandSeq = null;
                    record.Call.ParticipantRaisedHandCount--;
                }
                record.Call.RaisedHandSeq = record.Call.SelfParticipant.RaiseHandSeq;
                CallChanged(record, r.PartId != null);
            });
            Do<MuteParticipantRequest>(r => ParticipantChange(r, r.PartId, p => p.AudioMuted = p.RemoteMuted = true));
            Do<UnmuteParticipantRequest>(r => ParticipantChange(r, r.PartId, p => p.AudioMuted = p.RemoteMuted = false));
            Do<PromoteParticipantRequest>(r => ParticipantChange(r, r.PartId, p => p.CallRole = CallRole.Presenter));
            Do<DemoteParticipantRequest>(r => ParticipantChange(r, r.PartId, p => p.CallRole = CallRole.Attendee));
            Do<KickParticipantRequest>(r =>
            {
                var record = CallById(r.CallId);
                var participant = Participant(record, r.PartId);
                record.Others.Remove(participant);
                record.Removed.Add(participant.StorageIndex);
                CallChanged(record, true);
            });
            Do<MuteAllRequest>(r => MuteAll(r, true));
            Do<UnmuteAllRequest>(r => MuteAll(r, false));
            Do<LockConferenceRequest>(r => Lock(r, true));
            Do<UnlockConferenceRequest>(r => Lock(r, false));
            Do<StartRecordingRequest>(r => Record(r, true));
            Do<StopRecordingRequest>(r => Record(r, false));
            On<ParticipantChangesRequest>(r =>
            {
                var record = CallById(r.CallId);
                return new ParticipantChangeResponse
                {
                    ChangeSeq = record.Call.ParticipantsChangeSeq,
                    Results = record.Others.Select(p => new ParticipantChange { StorageIndex = p.StorageIndex, Participant = p })
                        .Concat(record.Removed.Select(index => new ParticipantChange { Removed = true, StorageIndex = index })).ToList(),
                };
            });

            // Consultation and transfer: the next call dialled consults on this one. Completing a
            // transfer leaves both calls; adding to the conference brings the consulted person in.
            Do<AddNewParticipantRequest>(r => Consult(r, ECAPICallClassification.ConsultationConference));
            Do<StartTransferRequest>(r => Consult(r, ECAPICallClassification.ConsultationTransfer));
            Do<CompleteTransferRequest>(r =>
            {
                var record = CallById(r.CallId);
                EndCall(record, ECAPICallEndedReason.Normal);
                if (record.Call.ParentId != null)
                {
                    EndCall(_calls[record.Call.ParentId], ECAPICallEndedReason.Normal);
                }
            });
            Do<CreateConferenceRequest>(r =>
            {
                var record = Consult(r, ECAPICallClassification.ConsultationConference);
                record.Call.Classification = ECAPICallClassification.Conference;
                CallChanged(record);
            });
            Do<AddToConferenceRequest>(r =>
            {
                var record = CallById(r.CallId);
                if (record.Call.ParentId != null)
                {
                    AddParticipant(_calls[record.Call.ParentId], record.Call.Title, record.Target?.DisplayNumber ?? "", record.Person);
                    EndCall(record, ECAPICallEndedReason.Normal);
                }
            });

            // Meeting details and the calendar
            On<ConferenceDialInfoRequest>(r =>
            {
                CallById(r.CallId);
                return new ConferenceDialInfo { MeetingPSTNNumbers = DialIn.ToList() };
            });
            Do<ConferenceEnsureDialInfoRequest>(r => CallById(r.CallId));
            On<ConferenceInviteOptionsRequest>(r =>
            {
                var call = CallById(r.CallId).Call;
                var link = PagesBase + "join/" + (call.ConferenceId ?? throw new EcapiException(EngineError.NoSuchMeeting, $"Call {r.CallId} is no meeting"));
                return new ConferenceInviteOptions
                {
                    Url = link,
                    EmailLink = "mailto:?subject=" + Uri.EscapeDataString(call.Title) + "&body=" + Uri.EscapeDataString(link),
                };
            });
            On<ConferenceListRequest>(r => new ConferenceListResponse { Conferences = Calendar() });
            Do<ConferenceListSubscribe>(r =>
            {
                var list = _state.Conferences.ConfList;
                list.Status = ECAPIConferenceListStatus.Active;
                list.Subscription = new SubscriptionBoundary { Start = r.Start, End = r.End };
                list.ChangeSequence++;
                Changed(_state.Conferences);
            });
            Do<ConferenceListUnsubscribe>(r =>
            {
                _state.Conferences.ConfList.Status = ECAPIConferenceListStatus.Inactive;
                _state.Conferences.ConfList.Subscription = null;
                Changed(_state.Conferences);
            });
            On<ConferenceListDetails>(r => MeetingDetails(r.Id));
            On<ConferenceDetailOccurrence>(r => MeetingDetails(r.ConfId));
            Do<ConferenceDetailUnsubscribeRequest>(r => { });
            Do<ImSearchClearCalls>(r =>
            {
                _missedCalls = 0;
                ChatsChanged();
            });
        }

        /// <summary>
        /// The --dial-uri of the command line, or a link the app opens: a meeting link joins the
        /// meeting, an address or number is called.
        /// </summary>
        public int DialUri(string uri, CallType type = CallType.Default, bool hangupAll = false)
        {
            lock (_lock)
            {
                var address = Address(uri);
                return address != null ? CallNumber(address, type, hangupAll) : JoinMeeting(MeetingId(uri), type, hangupAll);
            }
        }

        private CallRecord Consult(CallActionRequest r, ECAPICallClassification kind)
        {
            var record = CallById(r.CallId);
            _consultOn = (record.Call.Id, kind);
            return record;
        }

        private void MuteAll(CallActionRequest r, bool mute)
        {
            var record = r.CallId == null ? ActiveCall() : CallById(r.CallId);
            record.Call.AllMuted = mute;
            foreach (var p in record.Others)
            {
                p.AudioMuted = p.RemoteMuted = mute;
            }
            CallChanged(record, true);
        }

        private void Lock(CallActionRequest r, bool locked)
        {
            var record = CallById(r.CallId);
            record.Call.ConferenceLocked = locked;
            CallChanged(record);
        }

        private void Record(CallActionRequest r, bool on)
        {
            var record = CallById(r.CallId);
            if (record.Call.RecordAvailability == ECAPIRecordingState.Unavailable)
            {
                throw new EcapiException(EngineError.NotSupported, $"Call {r.CallId} can't be recorded");
            }
            record.Call.RecordingActive = on;
            record.Call.RecordAvailability = on ? ECAPIRecordingState.Enabled : ECAPIRecordingState.Disabled;
            CallChanged(record);
        }
    }
}
