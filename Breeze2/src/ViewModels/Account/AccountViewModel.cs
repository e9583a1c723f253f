/*
 * Backs the account tab: it turns each pushed ECAPI state into change-notifying account properties
 * and exposes commands that open windows and popups, post app actions or call the account service.
 * ConsumeStateImpl is the only place that writes most properties, and it ends by passing the same
 * state to the speed test view model. Proxy and calendar visibility come from capability change
 * events rather than state. Setting an avatar is a chain: a file dialog, then a crop popup that is
 * handed UploadAvatarCommand, then an upload through the account interface.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.Creation;
using Breeze2.ViewModels.Toolbar;
using Microsoft.Win32;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Breeze2.ViewModels.Account
{
    public class AccountViewModel : ControllerBase<CyviVex.ECAPI.State>
    {
        /// <summary>
        /// Built once from the constructor's client and shared by the manage-account URL lookup and
        /// the three avatar commands.
        /// </summary>
        private readonly IEcapiAccountInterface _ecapiAccountInterface;

        public AccountViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client, actionReceiver)
        {
            _ecapiAccountInterface = new EcapiAccountInterface(client);

            Numbers = new ObservableCollection<ECAPINumber>();

            // Both child view models receive this instance as their owner; SpeedTestViewModel also
            // gets every state forwarded at the end of ConsumeStateImpl.
            WallpaperViewModel = new WallpaperViewModel(client, this);
            SpeedTestViewModel = new SpeedTestViewModel(client, this);

            // Static event subscription, so ShowProxySettings and ShowCalendarIntegrations stay
            // false until the first capability change arrives.
            Breeze2.Utils.Capabilities.CapabilitiesChanged += CapabilitiesChanged;
        }

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                // Every setter in this class returns early on an equal value, so repeated state
                // pushes with unchanged data raise no notifications.
                if (_visible == value) return;
                _visible = value;
                Changed(nameof(Visible));
            }
        }

        void CapabilitiesChanged(object sender, Utils.ExtendedCapabilities capabilities)
        {
            // Proxy is read as a property while calendar support is looked up by endpoint
            // capability; both feed private setters so the view only sees the result.
            ShowProxySettings = capabilities.Proxy;
            ShowCalendarIntegrations = capabilities.Get(ECAPIEndpointCapability.EnableConnectCalendarV1);
        }

        public WallpaperViewModel WallpaperViewModel { get; }
        public SpeedTestViewModel SpeedTestViewModel { get; }

        private bool _showDebugScreenButton;
        public bool ShowDebugScreenButton
        {
            get { return _showDebugScreenButton; }
            set
            {
                if (_showDebugScreenButton == value) return;
                _showDebugScreenButton = value;
                Changed(nameof(ShowDebugScreenButton));
            }
        }

        public bool ShowTestingWindowButton { get; }

        private bool _anonOrg;
        public bool AnonOrg
        {
            get { return _anonOrg; }
            private set
            {
                if (_anonOrg == value) return;
                _anonOrg = value;
                Changed(nameof(AnonOrg));
            }
        }

        private int _userCount;
        public int UserCount
        {
            get { return _userCount; }
            private set
            {
                if (_userCount == value) return;
                _userCount = value;
                // OneUser has no setter of its own, so it is notified here whenever its source
                // changes; UserCount 1 gives true, while 0 or 5 give false.
                Changed(nameof(OneUser));
                Changed(nameof(UserCount));
            }
        }
        public bool OneUser => UserCount == 1;

        /// <summary>
        /// Each command property is expression-bodied, so every read builds a new command instance.
        /// </summary>
        public ICommand OpenDeviceSelectionCommand => new AsyncCommand(async _ =>
        {
            var window = new AppWindowAction
            {
                Window = AppWindowType.AVSettings,
                RelativeTo = AppWindowType.Main,
                Parameter = AVSettingsTab.AVSettings,
                Show = true
            };

            // Goes through the base class's Post, not DefaultRoute.Post as most popup commands
            // here do.
            await Post(window);
        });

        public ICommand OpenInvitationCommand => new AsyncCommand(async _ =>
        {
            var changePopup = new ChangePopupAction
            {
                Popup = Breeze2Popup.Invitation,
                Visible = true,
                Parameter = "account-tab"
            };
            await DefaultRoute.Post(changePopup);
        });

        public ICommand OpenSpeedTestCommand => new AsyncCommand(async _ =>
        {
            var changePopup = new ChangePopupAction
            {
                Popup = Breeze2Popup.SpeedTest,
                Visible = true
            };
            await DefaultRoute.Post(changePopup);
        });

        public ICommand OpenProxySettingsCommand => new AsyncCommand(async _ =>
        {
            await DefaultRoute.Post(new AppWindowAction { Window = AppWindowType.ProxySettings, Show = true });
        });

        public ICommand ChangeMailboxGreetingCommand => new AsyncCommand(async _ =>
        {
            // A fresh call interface is made per invocation from the base class's Client.
            var call = new EcapiCallInterface(Client);
            await call.ChangeMailboxGreeting();
        });

        public ICommand DialVoicemailCommand => new AsyncCommand(async _ =>
        {
            await Post(new DialVVMAction());
        });

        public ICommand ShowHighResCommand => new AsyncCommand(async _ =>
        {
            // Hands the current AvatarViewModel to the popup, which is null until the first state
            // has been consumed.
            var changePopup = new ChangePopupAction
            {
                Popup = Breeze2Popup.HighResAvatar,
                Visible = true,
                Parameter = AvatarViewModel
            };
            await DefaultRoute.Post(changePopup);
        });

        public ICommand AskLogoutCommand => new AsyncCommand(async _ =>
        {
            var changePopup = new ChangePopupAction
            {
                Popup = Breeze2Popup.ConfirmLogout,
                Visible = true,
            };
            await DefaultRoute.Post(changePopup);
        });

        public ICommand OpenCalendarIntegrationsCommand => new AsyncCommand(async _ =>
        {
            var changePopup = new ChangePopupAction
            {
                Popup = Breeze2Popup.ConnectCalendar,
                Visible = true,
                Parameter = ConnectCalendarFrom.AccountTab
            };
            await DefaultRoute.Post(changePopup);
        });

        public ICommand SupportCommand => new AsyncCommand(async _ =>
        {
            // The support address comes from a localisation key, so it can differ per language.
            var url = L10niseDirectly("support_url_windows");
            await ProcessSpawner.OpenLink("support page", url, true, false);
        });

        public ICommand QuitCommand => new AsyncCommand(async _ =>
        {
            await DefaultRoute.Post(new ShutdownAction());
        });

        public ICommand ManageAccountCommand => new AsyncCommand(async _ =>
        {
            // The URL is requested from the account interface on every invocation rather than
            // cached.
            var url = await _ecapiAccountInterface.GetManageAccountURL();
            await ProcessSpawner.OpenLink("manage account", url, true, false);
        });

        public ICommand SendFeedbackCommand => new AsyncCommand(async _ =>
        {
            // Uri holds state.Account.Username, so the feedback is tagged with the account's
            // username.
            await Post(new SendFeedbackAction { Username = Uri });
        });

        /// <summary>
        /// Synchronous command because the file dialog is modal; ShowDialog returns bool?, and a
        /// null result is treated like a cancel. The Post below is not awaited.
        /// </summary>
        public ICommand SetAvatarCommand => new BasicCommand(_ =>
        {
            var ofd = new OpenFileDialog();
            ofd.Filter = "JPEG|*.jpeg;*.jpg";
            if (ofd.ShowDialog() ?? false)
            {
                DefaultRoute.Post(new ChangePopupAction
                {
                    Popup = Breeze2Popup.CropAvatar,
                    Parameter = new CropAvatarParameters
                    {
                        Path = ofd.FileName,
                        ProcessAvatarCommand = UploadAvatarCommand,
                        Square = false // it's better to keep it rectangular as then EC version of the avatar auto-crops to 256x256 image
                    },
                    Visible = true
                });
            }
        });

        /// <summary>
        /// Called back by the crop popup; a null parameter or one that is not a CroppedAvatar is
        /// ignored without error.
        /// </summary>
        public ICommand UploadAvatarCommand => new AsyncCommand(async v =>
        {
            var avatar = v as CroppedAvatar;
            if (avatar == null)
            {
                return;
            }

            await _ecapiAccountInterface.SetAvatar(avatar.Path, avatar.Crop);
        });

        public ICommand UnsetAvatarCommand => new AsyncCommand(async _ =>
        {
            await _ecapiAccountInterface.UnsetAvatar();
        });

        /// <summary>
        /// True only when an avatar view model exists and it has a custom image; refreshed both by
        /// the AvatarViewModel setter and by that model's CustomImage changes.
        /// </summary>
        public bool CanUnset => AvatarViewModel?.CustomImage != null;

        private string _name;
        public string Name
        {
            get { return _name; }
            private set
            {
                if (string.Equals(_name, value)) return;
                _name = value;
                Changed(nameof(Name));
            }
        }

        private string _uri;
        public string Uri
        {
            get { return _uri; }
            private set
            {
                if (string.Equals(_uri, value)) return;
                _uri = value;
                Changed(nameof(Uri));
            }
        }

        private ECAPIImPresence _imPresence;
        public ECAPIImPresence ImPresence
        {
            get { return _imPresence; }
            private set
            {
                if (_imPresence == value) return;
                _imPresence = value;
                Changed(nameof(ImPresence));
            }
        }

        private AvatarViewModel _avatarViewModel;
        public AvatarViewModel AvatarViewModel
        {
            get { return _avatarViewModel; }
            private set
            {
                // The static Equals is used so a null old or new value needs no special case.
                if (Equals(_avatarViewModel, value)) return;
                // The previous instance is kept so its PropertyChanged handler can be detached
                // after the field is overwritten.
                var oldValue = AvatarViewModel;
                _avatarViewModel = value;
                // CanUnset is notified before AvatarViewModel because it depends on the new
                // value's CustomImage.
                Changed(nameof(CanUnset));
                OnAvatarViewModelChanged(oldValue, AvatarViewModel);
                Changed(nameof(AvatarViewModel));
            }
        }
        /// <summary>
        /// Detaches from the old avatar model and attaches to the new one, so only the current
        /// model can raise CanUnset; null on either side is skipped.
        /// </summary>
        public void OnAvatarViewModelChanged(object oldObj, object newObj)
        {
            if ((oldObj as AvatarViewModel) != null)
            {
                (oldObj as AvatarViewModel).PropertyChanged -= AvatarViewModel_PropertyChanged;
            }
            if ((newObj as AvatarViewModel) != null)
            {
                (newObj as AvatarViewModel).PropertyChanged += AvatarViewModel_PropertyChanged;
            }
        }

        private void AvatarViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only CustomImage affects CanUnset; other avatar property changes are ignored.
            if (e.PropertyName == nameof(AvatarViewModel.CustomImage))
            {
                Changed(nameof(CanUnset));
            }
        }

        private bool _showingDNDPlacard;

        public bool ShowingDNDPlacard
        {
            get { return _showingDNDPlacard; }
            private set
            {
                if (_showingDNDPlacard == value) return;
                _showingDNDPlacard = value;
                Changed(nameof(ShowingDNDPlacard));
            }
        }

        private bool _showingWaitingForNetwork;
        public bool ShowingWaitingForNetwork
        {
            get { return _showingWaitingForNetwork; }
            private set
            {
                if(_showingWaitingForNetwork == value) return;
                _showingWaitingForNetwork = value;
                Changed(nameof(ShowingWaitingForNetwork));
            }
        }

        private bool _showProxySettings;
        public bool ShowProxySettings
        {
            get { return _showProxySettings; }
            private set
            {
                if (_showProxySettings == value) return;
                _showProxySettings = value;
                Changed(nameof(ShowProxySettings));
            }
        }

        private bool _showCalendarIntegrations;
        public bool ShowCalendarIntegrations
        {
            get { return _showCalendarIntegrations; }
            private set
            {
                if (_showCalendarIntegrations == value) return;
                _showCalendarIntegrations = value;
                Changed(nameof(ShowCalendarIntegrations));
            }
        }

        private bool _canRecordVoicemailGreeting;
        public bool CanRecordVoicemailGreeting
        {
            get { return _canRecordVoicemailGreeting; }
            private set
            {
                if (_canRecordVoicemailGreeting == value) return;
                _canRecordVoicemailGreeting = value;
                Changed(nameof(CanRecordVoicemailGreeting));
            }
        }

        public ObservableCollection<ECAPINumber> Numbers { get; }

        /// <summary>
        /// A null list leaves the existing numbers untouched, while an empty list clears them;
        /// otherwise the collection is replaced in place so bound views keep the same instance.
        /// </summary>
        private void UpdateContactDetails(List<ECAPINumber> numbers)
        {
            if (numbers == null)
            {
                return;
            }

            Numbers.Clear();
            // Sorted by Type ascending; OrderBy is stable, so numbers sharing a Type keep the
            // order the state delivered.
            foreach (var number in numbers.OrderBy(n => n.Type))
            {
                Numbers.Add(number);
            }
        }

        public ICommand OpenDebugWindowCommand => new AsyncCommand(async _ =>
        {
            await Post(new DebugScreenAction());
        });

        public ICommand ShowTestingWindowCommand => new AsyncCommand(async _ =>
        {
            await Post(new DebugScreenAction { TestingWindow = true });
        });

        private string _version;
        /// <summary>
        /// Private, yet it still raises notifications and drives the localised version strings.
        /// </summary>
        private string Version
        {
            get { return _version; }
            set
            {
                if (string.Equals(_version, value)) return;
                _version = value;
                // The localised strings are refreshed before the Version notification, so
                // listeners already see the updated text.
                OnVersionChanged();
                Changed(nameof(Version));
            }
        }
        public void OnVersionChanged()
        {
            // Uses whatever Revision is currently held; during ConsumeStateImpl that is still the
            // previous revision, and OnRevisionChanged corrects it when Revision is set next.
            SetL10nValues("about_version", Version, Revision);
            SetL10nValues("about_version_short", Version);
        }

        private string _revision;
        public string Revision
        {
            get { return _revision; }
            set
            {
                if (string.Equals(_revision, value)) return;
                _revision = value;
                OnRevisionChanged();
                Changed(nameof(Revision));
            }
        }
        public void OnRevisionChanged()
        {
            // Only the long form includes the revision, so the short string is left alone here.
            SetL10nValues("about_version", Version, Revision);
        }

        /// <summary>
        /// Invoked with each new state; it overwrites every account property from that state.
        /// </summary>
        protected override async Task ConsumeStateImpl(CyviVex.ECAPI.State state)
        {
            // Without an Org, UserCount and AnonOrg keep their previous values; a missing
            // UserCount also keeps the previous count.
            if (state.Account.Org != null)
            {
                if (state.Account.Org.UserCount.HasValue)
                {
                    UserCount = state.Account.Org.UserCount.Value;
                }

                AnonOrg = state.Account.Org.IsGuest;
            }

            Name = state.Account.DisplayName;
            Uri = state.Account.Username;
            ImPresence = state.Account.ImPresence;
            // The mapped avatar model goes through the setter, which moves the CustomImage
            // subscription and refreshes CanUnset; the same instance returned again changes
            // nothing.
            AvatarViewModel = Breeze2.Controller.AvatarController.Get(state.Account.Avatar);
            ShowingDNDPlacard = DNDViewModel.ShouldShowPlacard(state);
            // Set to true whenever the application controller reports no connection for this
            // state.
            ShowingWaitingForNetwork = !ApplicationController.IsConnected(state);
            CanRecordVoicemailGreeting = state.Account.CanRecordVoicemailGreeting;
            // Passes the state's list directly, so a state with no numbers keeps the ones already
            // shown.
            UpdateContactDetails(state.Account.Numbers);
            // Version is set before Revision, so about_version is built twice when both change and
            // ends with the new pair.
            Version = state.Version.Version;

            Revision = state.Version.Revision;

            // The speed test sees the same state after the account fields are updated; awaiting it
            // means this method completes only after the speed test has consumed it.
            await this.SpeedTestViewModel.ConsumeState(state);
        }
    }
}
