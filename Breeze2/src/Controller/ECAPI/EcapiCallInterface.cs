/*
 * Maps call-control actions onto an ECAPI client: each public method builds one request from its
 * arguments, sends it through the injected client and logs any error instead of throwing it.
 * Actions that return nothing go through the private Generic overloads, which differ only in how
 * the request is built: ready-made, parameterless, from a mute flag or from a call id. Methods
 * that need a result call the typed Request<T> overload, log its Error and return Response, or the
 * whole response in LookupMeeting's case. Window and monitor sharing first pass a capture target
 * to a native library and only then send the share request, so those two steps must stay in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Controls.L10n;

namespace Breeze2.Controller.ECAPI
{
    public class EcapiCallInterface : IEcapiCallInterface
    {
        /// <summary>
        /// Every request in this class goes through this one client; it is set once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly IEcapiClient _ecapiClient;

        public EcapiCallInterface(IEcapiClient client)
        {
            _ecapiClient = client;
        }

        /// <summary>
        /// Base path for requests the caller has already filled in. Whatever the untyped Request
        /// returns is logged only when it is not null, and nothing is returned to the caller.
        /// </summary>
        private async Task Generic(EcapiRequest req)
        {
            var res = await _ecapiClient.Request(req);
            res?.Log();
        }

        /// <summary>
        /// For requests that carry no data: a fresh T is created with its parameterless constructor
        /// and sent unchanged.
        /// </summary>
        private async Task Generic<T>() where T : EcapiRequest, new()
        {
            var res = await _ecapiClient.Request(new T());
            res?.Log();
        }

        /// <summary>
        /// Turns a three-state flag into the request's two switches: true sets only On, false sets
        /// only Off, and null sets neither. For example, ToggleAudioMute(null) sends a
        /// MuteAudioRequest with both switches left at their defaults.
        /// </summary>
        private async Task Generic<T>(bool? muted) where T : MuteRequest, new()
        {
            var req = new T();
            if (muted != null)
            {
                if (muted.Value)
                {
                    req.On = true;
                }
                else
                {
                    req.Off = true;
                }
            }

            var res = await _ecapiClient.Request(req);
            res?.Log();
        }

        /// <summary>
        /// Shared by every per-call action whose only argument is the call id, such as Answer, Hold
        /// and StartRecording.
        /// </summary>
        private async Task Generic<T>(string callId) where T : CallActionRequest, new()
        {
            var res = await _ecapiClient.Request(new T()
            {
                CallId = callId
            });
            res?.Log();
        }

        public async Task Answer(string callId)
        {
            await Generic<AnswerRequest>(callId);
        }

        public async Task Ignore(string callId)
        {
            await Generic<IgnoreRequest>(callId);
        }

        public async Task Reject(string callId)
        {
            await Generic<RejectRequest>(callId);
        }

        public async Task Hold(string callId)
        {
            await Generic<HoldRequest>(callId);
        }

        public async Task Resume(string callId)
        {
            await Generic<ResumeRequest>(callId);
        }

        /// <summary>
        /// Builds the request inline because, besides the call id, it carries the Hide flag, which
        /// defaults to false.
        /// </summary>
        public async Task Hangup(string callId, bool hide = false)
        {
            var req = new HangupRequest
            {
                CallId = callId,
                Hide = hide
            };
            var res = await _ecapiClient.Request(req);
            res?.Log();
        }

        /// <summary>
        /// Only the call to answer is sent; the request names no call to hang up.
        /// </summary>
        public async Task HangupAndAnswer(string toAnswer)
        {
            var req = new HangupAndAnswerRequest()
            {
                ToAnswer = toAnswer
            };
            var res = await _ecapiClient.Request(req);
            res?.Log();
        }

        /// <summary>
        /// Email defaults to null and is passed through as is, so callers that have no address can
        /// leave it out.
        /// </summary>
        public async Task PreMeetingJoin(string callId, bool phoneAudioMode, string displayName, string email = null)
        {
            var req = new PreMeetingJoinRequest()
            {
                CallId = callId,
                PhoneAudioMode = phoneAudioMode,
                DisplayName = displayName,
                Email = email
            };
            var res = await _ecapiClient.Request(req);
            res?.Log();
        }

        public async Task ToggleAudioMute(bool? muted)
        {
            await Generic<MuteAudioRequest>(muted);
        }

        public async Task ToggleVideoMute(bool? muted)
        {
            await Generic<MuteVideoRequest>(muted);
        }

        public async Task SelectCamera(string id)
        {
            await Generic(new SelectCameraRequest()
            {
                Id = id
            });
        }

        public async Task SelectMicrophone(string id)
        {
            await Generic(new SelectMicrophoneRequest()
            {
                Id = id
            });
        }

        public async Task SelectSpeaker(string id)
        {
            await Generic(new SelectSpeakerRequest()
            {
                Id = id
            });
        }

        /// <summary>
        /// The error, if any, is only logged and Response is returned either way. The return type
        /// is int?, so callers must be ready for a null result. The other Dial methods that return
        /// int? follow the same pattern.
        /// </summary>
        public async Task<int?> DialNumber(ECAPINumber number, CallType type, bool hangupAll = false)
        {
            var res = await _ecapiClient.Request<int?>(new DialNumberRequest()
            {
                Number = number,
                Type = type,
                HangupAll = hangupAll
            });
            res.Error?.Log();
            return res.Response;
        }

        public async Task<int?> DialUserUid(string userUid, CallType type, bool hangupAll = false)
        {
            var res = await _ecapiClient.Request<int?>(new DialUserUidRequest()
            {
                UserUid = userUid,
                Type = type,
                HangupAll = hangupAll
            });
            res.Error?.Log();
            return res.Response;
        }

        /// <summary>
        /// Unlike the other Dial methods, this request carries no CallType.
        /// </summary>
        public async Task<int?> DialUri(string uri, bool hangupAll = false)
        {
            var res = await _ecapiClient.Request<int?>(new DialUriRequest()
            {
                Uri = uri,
                HangupAll = hangupAll
            });
            res.Error?.Log();
            return res.Response;
        }

        public async Task<int?> DialConference(string id, CallType type, bool hangupAll = false)
        {
            var res = await _ecapiClient.Request<int?>(new DialConferenceRequest()
            {
                ConferenceId = id,
                Type = type,
                HangupAll = hangupAll
            });
            res.Error?.Log();
            return res.Response;
        }

        public async Task<int?> DialConferenceDN(string dn, CallType type, bool hangupAll = false)
        {
            var res = await _ecapiClient.Request<int?>(new DialConferenceDNRequest()
            {
                ConferenceDN = dn,
                Type = type,
                HangupAll = hangupAll
            });
            res.Error?.Log();
            return res.Response;
        }

        public async Task DialDigits(string digits)
        {
            await Generic(new DialDigitsRequest()
            {
                Digits = digits
            });
        }

        /// <summary>
        /// The member is given by conversation id plus its index in that conversation, not by a
        /// user id.
        /// </summary>
        public async Task<int?> DialMember(string convId, int index, CallType type, bool hangupAll = false)
        {
            var res = await _ecapiClient.Request<int?>(new DialMemberRequest()
            {
                ConvId = convId,
                MemberIndex = index,
                Type = type,
                HangupAll = hangupAll
            });
            res.Error?.Log();
            return res.Response;
        }

        /// <summary>
        /// Takes no arguments; the request is sent with all default values.
        /// </summary>
        public async Task<int?> DialVVM()
        {
            var res = await _ecapiClient.Request<int?>(new DialVVMRequest());
            res.Error?.Log();
            return res.Response;
        }

        public async Task ChangeMailboxGreeting()
        {
            await Generic(new ChangeMailboxGreetingRequest());
        }

        public async Task ShareScreen()
        {
            await Generic<SharePcRequest>();
        }

        /// <summary>
        /// Native entry point with the C calling convention. It receives a single text parameter
        /// string and returns nothing, so the result of the native call cannot be checked here.
        /// </summary>
        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_set_screen_share_params", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetScreenShareParams(string param);

        /// <summary>
        /// The capture target goes to the adjunct in the same form as ScreenShareViewModel's,
        /// then the engine is asked to share.
        /// </summary>
        public async Task ShareWindowHandle(string callId, IntPtr handle)
        {
            // The handle is written as uppercase hexadecimal with no prefix. For example, a handle
            // of 0x1A2B produces "window=1A2B:enhanced_enabled=1". The native call runs
            // synchronously before the request is sent.
            SetScreenShareParams($"window={handle.ToInt64():X}:enhanced_enabled=1");
            await ShareScreen();
        }

        public async Task ShareScreenId(string callId, IntPtr id)
        {
            // Same format as the window case, but the key is "monitor". For example, an id of 255
            // produces "monitor=FF:enhanced_enabled=1".
            SetScreenShareParams($"monitor={id.ToInt64():X}:enhanced_enabled=1");
            await ShareScreen();
        }

        public async Task StopContentSharing(string callId)
        {
            // Sends the same SharePcRequest as ShareScreen, but without first setting a capture
            // target.
            await ShareScreen();
        }

        public async Task StartRecording(string callId)
        {
            await Generic<StartRecordingRequest>(callId);
        }

        public async Task StopRecording(string callId)
        {
            await Generic<StopRecordingRequest>(callId);
        }

        public async Task StartTransfer(string callId)
        {
            await Generic<StartTransferRequest>(callId);
        }

        public async Task CompleteTransfer(string callId)
        {
            await Generic<CompleteTransferRequest>(callId);
        }

        public async Task CreateConference(string callId)
        {
            await Generic<CreateConferenceRequest>(callId);
        }

        public async Task AddToConference(string callId)
        {
            await Generic<AddToConferenceRequest>(callId);
        }

        public async Task AddNewParticipant(string callId)
        {
            await Generic<AddNewParticipantRequest>(callId);
        }

        public async Task MuteParticipant(string callId, long partId)
        {
            await Generic(new MuteParticipantRequest()
            {
                CallId = callId,
                PartId = partId
            });
        }

        public async Task UnmuteParticipant(string callId, long partId)
        {
            await Generic(new UnmuteParticipantRequest()
            {
                CallId = callId,
                PartId = partId
            });
        }

        public async Task KickParticipant(string callId, long partId)
        {
            await Generic(new KickParticipantRequest()
            {
                CallId = callId,
                PartId = partId
            });
        }

        public async Task LockConference(string callId, bool locked)
        {
            // The flag picks one of two request types instead of being sent as a field, so the
            // request carries only the call id.
            if (locked)
            {
                await Generic<LockConferenceRequest>(callId);
            }
            else
            {
                await Generic<UnlockConferenceRequest>(callId);
            }
        }

        public async Task EndConference(string callId)
        {
            await Generic<EndConferenceRequest>(callId);
        }

        public async Task PromoteParticipant(string callId, long partId)
        {
            await Generic(new PromoteParticipantRequest()
            {
                CallId = callId,
                PartId = partId
            });
        }

        public async Task DemoteParticipant(string callId, long partId)
        {
            await Generic(new DemoteParticipantRequest()
            {
                CallId = callId,
                PartId = partId
            });
        }

        public async Task MuteAll(string callId, bool mute)
        {
            // Like LockConference, the flag picks between two parameterless request types; these
            // requests carry no call id.
            if (mute)
            {
                await Generic<MuteAllRequest>();
            }
            else
            {
                await Generic<UnmuteAllRequest>();
            }
        }

        public async Task ChangeLayout(ConferenceLayoutEVSIP layout)
        {
            await Generic(new ChangeLayoutRequest()
            {
                Layout = layout
            });
        }

        public async Task<ConferenceDialInfo> ConferenceDialInfo(string callId)
        {
            // Returns Response even when Error is set, so a null result is possible and callers
            // need to check for it.
            var res = await _ecapiClient.Request<ConferenceDialInfo>(new ConferenceDialInfoRequest()
            {
                CallId = callId
            });
            res.Error?.Log();
            return res.Response;
        }

        public async Task ConferenceEnsureDialInfo(string callId)
        {
            await Generic(new ConferenceEnsureDialInfoRequest()
            {
                CallId = callId
            });
        }

        public async Task SetPhoneAudioMode(string callId, bool phoneAudioMode)
        {
            var res = await _ecapiClient.Request(new SetPhoneAudioMode()
            {
                CallId = callId,
                PhoneAudioMode = phoneAudioMode
            });
            res?.Log();
        }

        public async Task RaiseHand(string callId)
        {
            await Generic(new RaiseHandRequest()
            {
                CallId = callId
            });
        }

        /// <summary>
        /// partId is nullable and is passed through unchanged, so a null value goes out in the
        /// request as is.
        /// </summary>
        public async Task LowerHand(string callId, long? partId)
        {
            await Generic(new LowerHandRequest()
            {
                CallId = callId,
                PartId = partId
            });
        }

        public async Task<ConferenceInviteOptions> ConferenceInviteOptions(string callId)
        {
            // The request carries the locale name from L10n.SystemLocale, so the options that come
            // back can depend on the machine's locale settings.
            var res = await _ecapiClient.Request<ConferenceInviteOptions>(new ConferenceInviteOptionsRequest()
            {
                CallId = callId,
                Locale = L10n.SystemLocale.Name
            });
            res.Error?.Log();
            return res.Response;
        }

        public async Task QualityFeedback(string callId, int quality)
        {
            await Generic(new QualityFeedbackRequest()
            {
                CallId = callId,
                Quality = quality
            });
        }

        public async Task ReportScreensInfo(int width, int height)
        {
            // Always reports exactly one attached screen and fills in only the first resolution
            // pair, whatever the real monitor setup is.
            await Generic(new ReportScreensRequest()
            {
                ScreensAttached = 1,
                Resolution1Width = width,
                Resolution1Height = height
            });
        }

        public async Task InternalLayout(string display)
        {
            await Generic(new InternalLayoutRequest()
            {
                Display = display
            });
        }

        public async Task<EcapiResponse<string>> LookupMeeting(string target)
        {
            // LogResponseAs gives the client a fixed placeholder to use in logs in place of the
            // response body.
            var opts = new EcapiRequestOptions
            {
                LogResponseAs = "<blob>"
            };
            var res = await _ecapiClient.Request<string>(new LookupMeetingRequest()
            {
                Target = target
            }, opts);
            res.Error?.Log();
            // Returns the whole response rather than just Response, so the caller can inspect
            // Error as well as the result.
            return res;
        }

        public async Task<List<StreamStats>> GetStats()
        {
            var statsList = new List<StreamStats>();
            // Loggable = false is passed with this request, which is sent each time the stats are
            // fetched.
            var opts = new EcapiRequestOptions
            {
                Loggable = false
            };
            var res = await _ecapiClient.Request<StatsResponse>(new CallStatsRequest(), opts);
            res.Error?.Log();
            // The five entries are added in a fixed order: Audio Recv, Audio Send, Video Recv,
            // Video Send, Content. A missing audio or video section, or a failed request, simply
            // leaves its entries out; an empty list is returned if nothing arrived.
            var aus = res.Response?.Audio;
            if (aus != null)
            {
                AddStreamStats(aus.Receive, "Audio Recv", statsList);
                AddStreamStats(aus.Transmit, "Audio Send", statsList);
            }

            var vs = res.Response?.Video;
            if (vs != null)
            {
                AddStreamStats(vs.Receive, "Video Recv", statsList);
                AddStreamStats(vs.Transmit, "Video Send", statsList);
                AddStreamStats(vs.PC, "Content", statsList);
            }

            return statsList;
        }

        /// <summary>
        /// Gives the stats object its display name in place and adds it to the list; a null stream
        /// is skipped. The object in the returned list is therefore the same one that came from the
        /// response.
        /// </summary>
        private void AddStreamStats(StreamStats mode, string name, List<StreamStats> s)
        {
            if (mode != null)
            {
                mode.Name = name;
                s.Add(mode);
            }
        }

        public async Task DialLookupMeeting(string blob, bool hangupAll = false)
        {
            // Sends the text obtained from LookupMeeting back to the engine, together with the
            // HangupAll flag.
            await Generic(new DialLookupMeetingRequest()
            {
                Blob = blob,
                HangupAll = hangupAll
            });
        }

        public async Task RecoupHostLicenceRequest(string callId)
        {
            await Generic(new RecoupHostLicenceRequest()
            {
                CallId = callId
            });
        }

        public async Task SetPCAudioSharing(bool enabled)
        {
            await Generic(new PCAudioSharingRequest()
            {
                Enabled = enabled
            });
        }

        public async Task<ParticipantChangeResponse> ParticipantChanges(string callId, long changeSeq)
        {
            // changeSeq is passed straight through to the request. The response, or null, is
            // returned with no checks on it.
            var res = await _ecapiClient.Request<ParticipantChangeResponse>(new ParticipantChangesRequest()
            {
                CallId = callId,
                ChangeSeq = changeSeq
            });
            res.Error?.Log();
            return res.Response;
        }

        /// <summary>
        /// Response shape for the call list. Required.Always makes JSON deserialization fail if
        /// "calls" is missing, so Calls is not null after a successful parse.
        /// </summary>
        public class CallState : LogDifferently
        {
            [JsonProperty("calls", Required = Required.Always)]
            public CallStateSection Calls { get; set; }

            /// <summary>
            /// Overrides the logged text with a short summary of the counter and the number of
            /// calls. It reads Calls.Calls.Count, so it depends on the inner list being set.
            /// </summary>
            public override string LogString => $"counter: {Calls.Counter}, {Calls.Calls.Count} calls";
        }
    }
}
