// Stand-in for the calling engine (CyviVexc.exe), which is not part of this project and can't be
// had. It keeps one engine state in 004's own classes and answers the app's ECAPI requests by
// changing it: sign-in, chats, calls, devices, settings and the account. It has no network, media
// or cloud behind it: billing and sign-in are not rebuilt (the account is unpaid and every
// sign-in is accepted), and links to account and billing pages point at this machine. Its one
// camera is the video adjunct stand-in's (stubs/Adjunct), and its speed test times a transfer over
// a connection on this machine.
// This file: the request dispatch, the state and its long poll, and the setup, account, device,
// settings and debug requests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProvisioningActiveReason = CyviVex.ECAPI.ProvisioningActiveReason;
using ProvisioningStatus = CyviVex.ECAPI.ProvisioningStatus;

namespace CyviVex.Engine
{
    /// <summary>
    /// Error codes of the engine's own; conversation errors use 004's ImResponseErrorCode.
    /// </summary>
    public enum EngineError
    {
        BadRequest = 100,
        UnknownAction,
        WrongPage,
        NoSuchCall,
        NoSuchDevice,
        NoSuchMeeting,
        NotSupported,
        Failed,
    }

    public class EcapiException : Exception
    {
        public int Code { get; }

        public EcapiException(EngineError code, string message) : base(message) => Code = (int)code;

        public EcapiException(ImResponseErrorCode code, string message) : base(message) => Code = (int)code;
    }

    /// <summary>
    /// Turns one ECAPI request (the JSON text the app sends) into the reply text: a full State for
    /// "state", the bare JSON of the type the caller reads for typed requests, null for requests
    /// without a body and an Error object otherwise. Safe to call from several connections at
    /// once; only "state" waits, until the state's counter passes the one asked for.
    /// </summary>
    public partial class EcapiHandler
    {
        /// <summary>
        /// Where account, billing and meeting pages point: this machine.
        /// </summary>
        public const string PagesBase = "http://localhost/cyvivex/";

        private readonly object _lock = new object();
        private readonly Dictionary<string, Func<JObject, object>> _actions = new Dictionary<string, Func<JObject, object>>();
        private readonly Dictionary<ECAPISettingKey, JToken> _settings = new Dictionary<ECAPISettingKey, JToken>();
        private readonly State _state;
        private readonly string _storeDir;
        private readonly string _settingsFile;
        private readonly string _defaultConfigServer;
        private TaskCompletionSource<bool> _changed = Signal();
        private readonly TaskCompletionSource<int> _shutdown = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// The exit code a crash on request ends the engine with.
        /// </summary>
        public const int CrashExitCode = 1;

        /// <summary>
        /// Completes, with the engine's exit code, once "shutdown" (0) or a crash on request has
        /// been answered.
        /// </summary>
        public Task<int> ShutdownRequested => _shutdown.Task;

        /// <summary>
        /// How long a "state" request waits for a change before it is answered with the state as
        /// it is, so that the app asks again.
        /// </summary>
        public TimeSpan StateWait { get; set; } = TimeSpan.FromSeconds(20);

        /// <param name="baseDir">Folder for the files the engine keeps (attachments, pictures,
        /// feedback, settings); settings stay in memory when it is null.</param>
        /// <param name="defaultConfigServer">The config server named on the command line.</param>
        public EcapiHandler(string baseDir = null, string defaultConfigServer = null)
        {
            _storeDir = Path.Combine(baseDir ?? Path.GetTempPath(), "CyviVexc");
            _settingsFile = baseDir == null ? null : Path.Combine(_storeDir, "settings.json");
            _defaultConfigServer = defaultConfigServer ?? "";
            if (_settingsFile != null && File.Exists(_settingsFile))
            {
                _settings = JsonConvert.DeserializeObject<Dictionary<ECAPISettingKey, JToken>>(File.ReadAllText(_settingsFile));
            }
            _state = NewState();
            AddSetupActions();
            AddSignInActions();
            AddChatActions();
            AddCallActions();
        }

        public async Task<string> HandleAsync(string request)
        {
            JObject req;
            try
            {
                req = JObject.Parse(request);
            }
            catch (JsonReaderException e)
            {
                return ErrorReply((int)EngineError.BadRequest, e.Message);
            }
            var action = (string)req["action"] ?? "";
            // A search the app has not typed into yet comes without its text: it searches for all.
            if (action.StartsWith("search_") && req["search"] == null)
            {
                req["search"] = "";
            }
            if (action == new StateRequest().Action)
            {
                return await StateReply(req.ToObject<StateRequest>());
            }
            lock (_lock)
            {
                if (!_actions.TryGetValue(action, out var handle))
                {
                    return ErrorReply((int)EngineError.UnknownAction, $"Unknown action '{action}'");
                }
                try
                {
                    return Wire.Serialize(handle(req));
                }
                catch (Exception e)
                {
                    var code = e is EcapiException ecapi ? ecapi.Code : (int)(e is JsonException ? EngineError.BadRequest : EngineError.Failed);
                    return ErrorReply(code, e.Message);
                }
            }
        }

        private static string ErrorReply(int code, string message) => Wire.Serialize(new Error { Code = code, Message = message });

        private async Task<string> StateReply(StateRequest req)
        {
            Task changed;
            lock (_lock)
            {
                ListTodaysMeetings();
                if (req.Counter == null || _state.Counter > req.Counter)
                {
                    return Wire.Serialize(_state);
                }
                changed = _changed.Task;
            }
            await Task.WhenAny(changed, Task.Delay(StateWait));
            lock (_lock)
            {
                ListTodaysMeetings();
                return Wire.Serialize(_state);
            }
        }

        private static TaskCompletionSource<bool> Signal() =>
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Moves the state's counter on, stamps it on the sections that changed and wakes the
        /// waiting "state" requests. Called with the lock held.
        /// </summary>
        private void Changed(params StateSection[] sections)
        {
            _state.Counter++;
            foreach (var section in sections)
            {
                section.Counter = _state.Counter;
            }
            var changed = _changed;
            _changed = Signal();
            changed.SetResult(true);
        }

        /// <summary>
        /// Runs a change later (a timer of the engine's own, such as the end of do-not-disturb),
        /// under the lock like a request.
        /// </summary>
        private void Later(TimeSpan delay, Action change)
        {
            if (delay.TotalMilliseconds > int.MaxValue)
            {
                return;
            }
            Task.Delay(delay < TimeSpan.Zero ? TimeSpan.Zero : delay).ContinueWith(_ =>
            {
                lock (_lock)
                {
                    change();
                }
            });
        }

        /// <summary>
        /// A request whose reply is the returned object (written as the caller's type).
        /// </summary>
        private void On<T>(Func<T, object> handle) where T : EcapiRequest, new() =>
            _actions[new T().Action] = j => handle(j.ToObject<T>());

        /// <summary>
        /// A request without a reply body: answered with null.
        /// </summary>
        private void Do<T>(Action<T> handle) where T : EcapiRequest, new() =>
            On<T>(r =>
            {
                handle(r);
                return null;
            });

        private State NewState()
        {
            return new State
            {
                Counter = 1,
                SuggestedContacts = new SuggestedContactsStateSection(),
                Im = new ImStateSection
                {
                    Conversations = new List<ConversationState>(),
                    Avatars = new ImAvatarsSection(),
                    Searches = Enum.GetValues(typeof(ImCannedSearchType)).Cast<ImCannedSearchType>()
                        .ToDictionary(t => t, t => new ImStateSectionSummary { Initialised = true, TotalEntries = 0 }),
                },
                Calls = new CallStateSection { Calls = new List<Call>() },
                Setup = new SetupStateSection
                {
                    Status = (int)ECAPISetupStatus.AllGood,
                    Upgrade = ECAPIUpgrade.None,
                    UpgradeStatus = ECAPIUpgradeStatus.Idle,
                    Proxy = new ProxyContextSection
                    {
                        Supported = true,
                        Settings = new ProxySettingsSection { AuthType = ProxyAuthType.None },
                        Status = new ProxyStatusSection { Result = ECAPIProxyStatus.Working, BasicAuthSupported = true },
                    },
                },
                Provisioning = new ProvisioningStateSection
                {
                    Status = ProvisioningStatus.AwaitingEmail,
                    ActiveReason = ProvisioningActiveReason.PastaSignup,
                    Pasta = new PastaState
                    {
                        Page = ProvisioningPastaPage.Email,
                        UserError = new PastaUserErrorSection { ErrorCode = ProvisioningPastaError.Success },
                        State = ProvisioningPastaNetworkStatus.None,
                        LaunchStatus = ProvisioningLaunchStatus.None,
                    },
                },
                Account = new AccountStateSection
                {
                    DND = new DNDStateSection { Supported = true },
                    ImPresence = ECAPIImPresence.Unknown,
                    AppPrompt = ECAPIAppBanner.None,
                },
                Endpoint = new EndpointStateSection
                {
                    // The app takes the capabilities only once the section's counter moves past 0.
                    Counter = 1,
                    Capabilities = Enum.GetValues(typeof(ECAPIEndpointCapability)).Cast<ECAPIEndpointCapability>()
                        .ToDictionary(c => c, c => Capabilities.Contains(c)),
                },
                DeviceSelection = new DeviceSelectionStateSection
                {
                    Microphones = new DeviceSection { Devices = AudioDevices(true) },
                    Speakers = new DeviceSection { Devices = AudioDevices(false) },
                    // The video adjunct stand-in's camera.
                    Cameras = new DeviceSection { Current = 0, Devices = new List<Device> { new Device { Id = "camera-0", Name = "Camera" } } },
                },
                Conferences = new ConferencesStateSection
                {
                    Conferences = new List<Conference>(),
                    ConfList = new ConferenceList { Status = ECAPIConferenceListStatus.Inactive },
                },
                Audio = new AudioStateSection { AudioError = ECAPIAudioError.None, MicGain = 100 },
                Video = new VideoStateSection { PcShareStatus = ECAPIPCShareStatus.None },
                Version = new VersionStateSection
                {
                    Version = typeof(EcapiHandler).Assembly.GetName().Version.ToString(),
                    BuildStamp = "",
                },
                Notifications = new NotificationsStateSection(),
                Options = new OptionsStateSection
                {
                    Network = new Network { MediaAvailability = MediaAvailability.Unknown },
                    Debug = new ConfigServerDebug { FQDN = _defaultConfigServer, VerifyTLS = true },
                },
                Debug = new DebugStateSection
                {
                    AudioRecordingState = ECAPIAudioRecordingState.Idle,
                    EconName = "",
                    AudioEffects = new AudioEffects { RxDenoise = true, TxDenoise = true, TxAgc = true, Aec = true },
                },
            };
        }

        /// <summary>
        /// The features this engine carries out.
        /// </summary>
        private static readonly ECAPIEndpointCapability[] Capabilities =
        {
            ECAPIEndpointCapability.Im,
            ECAPIEndpointCapability.Attachments,
            ECAPIEndpointCapability.ManageConferences,
            ECAPIEndpointCapability.AppShareContentIntoMeetings,
            ECAPIEndpointCapability.InMeetingChatV2,
            ECAPIEndpointCapability.IncludeAudioInContent,
            ECAPIEndpointCapability.VirtualBackgrounds,
            ECAPIEndpointCapability.EnableAppInviteEmailsV2,
            ECAPIEndpointCapability.MessageReplies,
            ECAPIEndpointCapability.MessageForwarding,
            ECAPIEndpointCapability.AppShowFutureMeetingsV1,
            ECAPIEndpointCapability.AppMarkChatUnreadV1,
            ECAPIEndpointCapability.EnableConnectCalendarV1,
            ECAPIEndpointCapability.EnableSupportArchivingOfChats,
            ECAPIEndpointCapability.EnableCyvivexUserFeedbackV1,
            ECAPIEndpointCapability.EnableAppConnectCalendarV2Google,
            ECAPIEndpointCapability.EnableAppMeetingInviteCopy,
            ECAPIEndpointCapability.EnableDisplaySuggestedContactsOnTodayTabV1,
            ECAPIEndpointCapability.EnableBlockIndividualUserImsV1,
            ECAPIEndpointCapability.EnableBroadcastingSettingsForChatGroupsV1,
            ECAPIEndpointCapability.EnableCrossOrgInvitesV1,
            ECAPIEndpointCapability.EnableCrossOrgGroupsV1,
        };

        /// <summary>
        /// The fastest speed the speed test shows (bits per second); above it, it shows "more than".
        /// </summary>
        private const long SpeedShownUpTo = 60000000;

        /// <summary>
        /// What a link carries below each speed (bits per second, the slower way of the two).
        /// </summary>
        private static readonly (long Below, MediaAvailability Availability)[] SpeedClasses =
        {
            (256000, MediaAvailability.AudioOnly),
            (512000, MediaAvailability.VideoPoorNoPcSharing),
            (1000000, MediaAvailability.VideoMedium),
            (2000000, MediaAvailability.VideoGood),
            (4000000, MediaAvailability.VideoExcellent),
            (long.MaxValue, MediaAvailability.VideoAndContentExcellent),
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WaveCaps
        {
            public ushort Mid, Pid;
            public uint DriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string Name;
            public uint Formats;
            public ushort Channels, Reserved;
            public uint Support;
        }

        [DllImport("winmm.dll")] private static extern uint waveInGetNumDevs();
        [DllImport("winmm.dll")] private static extern uint waveOutGetNumDevs();
        [DllImport("winmm.dll", CharSet = CharSet.Unicode)] private static extern uint waveInGetDevCaps(UIntPtr id, out WaveCaps caps, uint size);
        [DllImport("winmm.dll", CharSet = CharSet.Unicode)] private static extern uint waveOutGetDevCaps(UIntPtr id, out WaveCaps caps, uint size);

        /// <summary>
        /// The system's two default audio devices (for everything, and for calls), then the
        /// machine's own devices where Windows' multimedia library is there to list them.
        /// </summary>
        private static List<Device> AudioDevices(bool input)
        {
            var kind = input ? "in" : "out";
            var devices = new List<Device>
            {
                new Device { Id = "default-" + kind, Name = "System default" },
                new Device { Id = "communications-" + kind, Name = "Default communications device" },
            };
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return devices;
            }
            var size = (uint)Marshal.SizeOf<WaveCaps>();
            var count = input ? waveInGetNumDevs() : waveOutGetNumDevs();
            for (uint i = 0; i < count; i++)
            {
                var id = new UIntPtr(i);
                var ok = (input ? waveInGetDevCaps(id, out var caps, size) : waveOutGetDevCaps(id, out caps, size)) == 0;
                if (ok)
                {
                    devices.Add(new Device { Id = $"wave{kind}-{i}", Name = caps.Name });
                }
            }
            return devices;
        }

        private void Select(DeviceSection section, string id)
        {
            var index = section.Devices.FindIndex(d => d.Id == id);
            if (index < 0)
            {
                throw new EcapiException(EngineError.NoSuchDevice, $"No device '{id}'");
            }
            section.Current = index;
            Changed(_state.DeviceSelection);
        }

        /// <summary>
        /// Copies a file the app hands over into the engine's own store and gives the copy's path.
        /// </summary>
        private string Store(string path, string folder)
        {
            var dir = Path.Combine(_storeDir, folder);
            Directory.CreateDirectory(dir);
            var copy = Path.Combine(dir, Guid.NewGuid().ToString("N").Substring(0, 8) + "-" + Path.GetFileName(path));
            File.Copy(path, copy);
            return copy;
        }

        private void SaveSettings()
        {
            if (_settingsFile != null)
            {
                Directory.CreateDirectory(_storeDir);
                File.WriteAllText(_settingsFile, JsonConvert.SerializeObject(_settings));
            }
        }

        private void AddSetupActions()
        {
            Do<ShutdownRequest>(r => _shutdown.TrySetResult(0));

            // Settings
            // A setting never set reads as null: nothing saved.
            On<SettingsGetRequest>(r => _settings.TryGetValue(r.Key, out var value) ? value : null);
            Do<SettingsSetRequest>(r =>
            {
                _settings[r.Key] = r.Value == null ? JValue.CreateNull() : JToken.FromObject(r.Value);
                SaveSettings();
            });
            Do<SettingsUnsetRequest>(r =>
            {
                _settings.Remove(r.Key);
                SaveSettings();
            });
            Do<SettingsClearRequest>(r =>
            {
                _settings.Clear();
                SaveSettings();
            });

            // Proxy: the status says whether the proxy answers on its port.
            Do<SetProxyRequest>(r =>
            {
                var proxy = _state.Setup.Proxy;
                proxy.Settings = new ProxySettingsSection
                {
                    Enabled = r.Enabled,
                    Url = r.ProxyUrl,
                    Port = r.Port,
                    AuthType = r.AuthType,
                    CredentialsId = r.CredentialsID,
                };
                proxy.Status.Result = r.Enabled ? ECAPIProxyStatus.Pending : ECAPIProxyStatus.Working;
                Changed(_state.Setup);
                if (r.Enabled)
                {
                    var settings = proxy.Settings;
                    var client = new TcpClient();
                    // The app sends the address as a URL (http://host, or http://host:port); the
                    // port field, when given, names the port.
                    var connect = Uri.TryCreate(r.ProxyUrl.Contains("://") ? r.ProxyUrl : "http://" + r.ProxyUrl, UriKind.Absolute, out var url)
                        ? client.ConnectAsync(url.DnsSafeHost, r.Port != 0 ? r.Port : url.Port)
                        : Task.FromException(new UriFormatException(r.ProxyUrl));
                    Task.WhenAny(connect, Task.Delay(TimeSpan.FromSeconds(5))).ContinueWith(_ =>
                    {
                        lock (_lock)
                        {
                            if (proxy.Settings == settings)
                            {
                                proxy.Status.Result = connect.Status == TaskStatus.RanToCompletion
                                    ? ECAPIProxyStatus.Working
                                    : ECAPIProxyStatus.NoResponse;
                                Changed(_state.Setup);
                            }
                        }
                        client.Dispose();
                    });
                }
            });
            Do<DismissProxyErrorRequest>(r =>
            {
                if (_state.Setup.Proxy.Status.Result == r.Error)
                {
                    _state.Setup.Proxy.Status.Result = ECAPIProxyStatus.Pending;
                    Changed(_state.Setup);
                }
            });
            Do<LogProxyUrlRequest>(r => Console.WriteLine("Proxy URL: " + r.ProxyUrl));
            Do<KeychainErrorClear>(r =>
            {
                _state.Setup.KeychainError = null;
                Changed(_state.Setup);
            });

            // Devices and audio
            Do<SelectMicrophoneRequest>(r => Select(_state.DeviceSelection.Microphones, r.Id));
            Do<SelectSpeakerRequest>(r => Select(_state.DeviceSelection.Speakers, r.Id));
            Do<SelectCameraRequest>(r => Select(_state.DeviceSelection.Cameras, r.Id));
            Do<RefreshAudioDevicesRequest>(r =>
            {
                var ds = _state.DeviceSelection;
                ds.Microphones = new DeviceSection { Devices = AudioDevices(true) };
                ds.Speakers = new DeviceSection { Devices = AudioDevices(false) };
                Changed(ds);
            });
            Do<SetMicGainRequest>(r =>
            {
                _state.Audio.MicGain = r.Gain;
                Changed(_state.Audio);
            });
            Do<SystemMicMuteRequest>(r =>
            {
                _state.Audio.AudioError = r.Muted ? ECAPIAudioError.MicMuted : ECAPIAudioError.None;
                Changed(_state.Audio);
            });
            Do<SystemSpeakerMuteRequest>(r =>
            {
                _state.Audio.AudioError = r.Muted ? ECAPIAudioError.SpkMuted : ECAPIAudioError.None;
                Changed(_state.Audio);
            });
            Do<PCAudioSharingRequest>(r =>
            {
                _state.Audio.PCAudioSharingEnabled = r.Enabled;
                _state.Audio.PCAudioSharingState = r.Enabled ? ECAPIPCAudioSharing.PcAudioSharingOn : ECAPIPCAudioSharing.PcAudioSharingOff;
                Changed(_state.Audio);
            });
            Do<ForceAudioOpenRequest>(r => { });
            Do<PlayShortTestTone>(r => { });

            // Account
            Do<AccountSetAvatarRequest>(r => SetAvatar(_state.Account.UserUid, r.Path));
            Do<AccountUnsetAvatarRequest>(r => SetAvatar(_state.Account.UserUid, null));
            // The copy is also the Home background the app reads back at its next start.
            On<SetHomeBackgroundRequest>(r =>
            {
                var copy = Store(r.Path, "backgrounds");
                _settings[ECAPISettingKey.HomeTabCustomBackground] = copy;
                SaveSettings();
                return copy;
            });
            On<SetVirtualBackgroundImageRequest>(r => Store(r.Path, "virtual-backgrounds"));
            On<ManageAccountRequest>(r => PagesBase + "account");
            On<ManageBillingRequest>(r => PagesBase + "billing");
            On<UpgradeBillingRequest>(r => PagesBase + "billing/upgrade");
            On<ManageConferencesRequest>(r => PagesBase + "meetings");
            On<NewConferenceRequest>(r => PagesBase + "meetings/new");
            _actions[new EditConferenceURL().Action] = j => PagesBase + "meetings/" + ((string)j["id"] ?? (string)j["conf_id"]) + "/edit";
            On<IntegrationLinkRequest>(r => PagesBase + "integrations/" + r.Integration.ToString().ToLowerInvariant());
            Do<IntegrationSubscribeRequest>(r =>
            {
                _state.Account.Integrations = new Integrations
                {
                    Google = new IntegrationStatus { Status = ECAPIIntegrationStatus.NotAuthorised, NetworkStatus = ECAPIIntegrationNetworkStatus.Connected },
                    Microsoft = new IntegrationStatus { Status = ECAPIIntegrationStatus.NotAuthorised, NetworkStatus = ECAPIIntegrationNetworkStatus.Connected },
                };
                Changed(_state.Account);
            });
            Do<IntegrationUnsubscribeRequest>(r =>
            {
                _state.Account.Integrations = null;
                Changed(_state.Account);
            });
            Do<TimedDNDRequest>(r =>
            {
                var dnd = _state.Account.DND;
                var end = new DateTimeOffset(r.EndTime).ToUnixTimeSeconds();
                dnd.Enabled = true;
                dnd.EndTime = end;
                Presence();
                Later(r.EndTime.ToUniversalTime() - DateTime.UtcNow, () =>
                {
                    if (dnd.Enabled && dnd.EndTime == end)
                    {
                        dnd.Enabled = false;
                        dnd.EndTime = null;
                        Presence();
                    }
                });
            });
            Do<FinishDNDRequest>(r =>
            {
                _state.Account.DND.Enabled = false;
                _state.Account.DND.EndTime = null;
                Presence();
            });
            Do<SetStatusRequest>(r =>
            {
                _state.Account.UserActive = r.Status;
                Changed(_state.Account);
            });
            Do<DismissAppPromptRequest>(r =>
            {
                if (_state.Account.AppPrompt == r.Prompt)
                {
                    _state.Account.AppPrompt = ECAPIAppBanner.None;
                    Changed(_state.Account);
                }
            });
            Do<BandwidthTest>(r =>
            {
                var network = _state.Options.Network;
                network.TestRunning = true;
                network.MediaAvailability = MediaAvailability.Measuring;
                Changed(_state.Options);
                MeasureBandwidth().ContinueWith(measured =>
                {
                    lock (_lock)
                    {
                        network.TestRunning = false;
                        network.MediaAvailability = MediaAvailability.Failed;
                        if (measured.Status == TaskStatus.RanToCompletion)
                        {
                            var (send, receive) = measured.Result;
                            network.SendBandwidth = send;
                            network.ReceiveBandwidth = receive;
                            network.SendBandwidthMaxDisplay = network.ReceiveBandwidthMaxDisplay = SpeedShownUpTo;
                            network.MediaAvailability = SpeedClasses.First(c => Math.Min(send, receive) < c.Below).Availability;
                        }
                        Changed(_state.Options);
                    }
                });
            });
            On<SendFeedbackRequest>(r =>
            {
                // The logs go into a numbered folder of the store instead of to a support desk.
                var id = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss");
                var logs = Path.Combine(Path.GetDirectoryName(_storeDir), "Logs");
                var dir = Path.Combine(_storeDir, "feedback", id);
                Directory.CreateDirectory(dir);
                if (Directory.Exists(logs))
                {
                    foreach (var file in Directory.GetFiles(logs))
                    {
                        File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
                    }
                }
                return new SendFeedbackResponse { OcrId = id };
            });

            // Analytics go nowhere.
            Do<InviteAnalyticsRequest>(r => { });
            Do<ConnectCalendarAnalyticsRequest>(r => { });
            Do<VirtualBackgroundsAnalyticsRequest>(r => { });
            Do<AppPromptShownAnalyticsRequest>(r => { });
            Do<ReviewPromptEnjoyingAnalyticsRequest>(r => { });
            Do<SuggestedContactClickedAnalyticsRequest>(r => { });

            // Debugging
            Do<ChangeEconLibraryRequest>(r =>
            {
                _state.Debug.EconName = r.Name;
                Changed(_state.Debug);
            });
            Do<AdjustAudioEffectsRequest>(r =>
            {
                var fx = _state.Debug.AudioEffects;
                fx.RxDenoise = r.RxDenoise ?? fx.RxDenoise;
                fx.TxDenoise = r.TxDenoise ?? fx.TxDenoise;
                fx.TxAgc = r.TxAgc ?? fx.TxAgc;
                fx.RxAgc = r.RxAgc ?? fx.RxAgc;
                fx.HwAgc = r.HwAgc ?? fx.HwAgc;
                fx.Aec = r.Aec ?? fx.Aec;
                Changed(_state.Debug);
            });
            Do<AdjustMicMutedThresholdRequest>(r => { });
            Do<StartAudioRecordingDebugRequest>(r => Recording(ECAPIAudioRecordingState.Recording));
            Do<UploadAudioRecordingDebugRequest>(r => Recording(ECAPIAudioRecordingState.Idle));
            Do<DiscardAudioRecordingDebugRequest>(r => Recording(ECAPIAudioRecordingState.Idle));
            Do<SetConfigServerRequest>(r => ConfigServer(r.ConfigServerUrl, r.VerifyTLS));
            Do<ClearConfigServerRequest>(r => ConfigServer(_defaultConfigServer, true));
            Do<EvsipDisconnectRequest>(r =>
            {
                _state.Setup.EvsipConnected = false;
                Changed(_state.Setup);
                Later(TimeSpan.FromSeconds(r.Seconds), () =>
                {
                    _state.Setup.EvsipConnected = _state.Provisioning.Pasta.Page == ProvisioningPastaPage.Done;
                    Changed(_state.Setup);
                });
            });
            // The engine ends once the reply is written, as a crash would end it.
            Do<CrashCrashCrashDebugRequest>(r => _shutdown.TrySetResult(CrashExitCode));
        }

        /// <summary>
        /// Times a transfer each way over a TCP connection on this machine, as there is no media
        /// server to measure against, and gives the bits per second of each: sent, then received.
        /// </summary>
        private static async Task<(long Send, long Receive)> MeasureBandwidth()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var client = new TcpClient())
                {
                    var accept = listener.AcceptTcpClientAsync();
                    await client.ConnectAsync(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using (var server = await accept)
                    {
                        var send = await Transfer(client.GetStream(), server.GetStream());
                        return (send, await Transfer(server.GetStream(), client.GetStream()));
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        private static async Task<long> Transfer(Stream from, Stream to)
        {
            const int size = 8 << 20, block = 64 << 10;
            var clock = Stopwatch.StartNew();
            var receiving = Task.Run(async () =>
            {
                var buffer = new byte[block];
                int count;
                for (var left = size; left > 0; left -= count)
                {
                    if ((count = await to.ReadAsync(buffer, 0, block)) == 0)
                    {
                        throw new EndOfStreamException();
                    }
                }
            });
            var data = new byte[block];
            for (var sent = 0; sent < size; sent += block)
            {
                await from.WriteAsync(data, 0, block);
            }
            await receiving;
            return (long)(size * 8L / clock.Elapsed.TotalSeconds);
        }

        private void Presence()
        {
            var account = _state.Account;
            account.ImPresence = account.DND.Enabled ? ECAPIImPresence.Dnd
                : _state.Calls.Calls.Any(c => Live(c)) ? ECAPIImPresence.Incall
                : account.UserUid != null ? ECAPIImPresence.Online : ECAPIImPresence.Unknown;
            Changed(account);
        }

        private void Recording(ECAPIAudioRecordingState state)
        {
            _state.Debug.AudioRecordingState = state;
            Changed(_state.Debug);
        }

        private void ConfigServer(string fqdn, bool verify)
        {
            _state.Options.Debug = new ConfigServerDebug { FQDN = fqdn, VerifyTLS = verify };
            Changed(_state.Options);
        }
    }
}
