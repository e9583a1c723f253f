/*
 * Drives the Home screen. The constructor creates the child view models and shares the client and
 * itself as their action receiver. It also makes itself the receiver for every CardViewModel.
 * Capability changes set the feature flags, and the future-meetings flag selects which of the two
 * conference providers the view binds to and which one is visible. Each incoming State updates the
 * organisation values and feeds the matching sections to the child models concurrently.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.ChatList;
using Breeze2.ViewModels.Search;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Serilog;


namespace Breeze2.ViewModels.Home
{
    public class HomeViewModel : ControllerBase<State>
    {
        public HomeViewModel(IEcapiClient client, IActionReceiver actionReceiver)
            : base(client, actionReceiver)
        {
            HomeBackgroundViewModel = new HomeBackgroundViewModel(client, this);
            HomeBannerViewModel = new HomeBannerViewModel(client);
            ShareIntoMeetingPopupViewModel = new ShareIntoMeetingPopupViewModel(client, this);
            SuggestedContactsListViewModel = new SuggestedContactsListViewModel(client, this, SuggestedContactClickedLocation.TodayTab);
            HomeConferencesViewModel = new HomeConferencesViewModel(client, this);
            HomeConferencesV2ViewModel = new HomeConferencesV2ViewModel(client, this);

            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
            // Static assignment, so every card posts through the most recently constructed
            // HomeViewModel.
            CardViewModel.ActionReceiver = this;
        }

        public HomeBackgroundViewModel HomeBackgroundViewModel { get; }
        public HomeBannerViewModel HomeBannerViewModel { get; }
        public ShareIntoMeetingPopupViewModel ShareIntoMeetingPopupViewModel { get; }
        public SuggestedContactsListViewModel SuggestedContactsListViewModel { get; }
        public HomeConferencesViewModel HomeConferencesViewModel { get; }
        public HomeConferencesV2ViewModel HomeConferencesV2ViewModel { get; }

        /// <summary>
        /// The V2 provider is used while future meetings are enabled, and the older one otherwise.
        /// </summary>
        public IHomeConferenceProvider ConferencesViewModel =>
            ShowFutureMeetingsEnabled ? (IHomeConferenceProvider)HomeConferencesV2ViewModel
                                      : HomeConferencesViewModel;

        public Task MakeVisible(bool visible) => ConferencesViewModel.MakeVisible(visible);

        /// <summary>
        /// Each popup command is a new instance per read. It posts an action that opens the named
        /// popup.
        /// </summary>
        public ICommand JoinConferenceCommand =>
            new AsyncCommand(async _ =>
                await Post(new ChangePopupAction { Popup = Breeze2Popup.JoinConference, Visible = true })
            );

        public ICommand CreateNewChatCommand =>
            new AsyncCommand(async _ =>
                await Post(new ChangePopupAction { Popup = Breeze2Popup.NewChat, Visible = true })
            );

        public ICommand StartMeetNowCommand =>
            new AsyncCommand(async _ =>
                await Post(new DialAction { MeetNow = true })
            );

        public ICommand ScheduleMeetingCommand =>
            new AsyncCommand(async _ =>
                await Post(new NewConferenceAction())
            );

        public ICommand ShareCommand =>
            new AsyncCommand(async _ =>
                await Post(new ChangePopupAction { Popup = Breeze2Popup.ShareIntoMeeting, Visible = true })
            );

        /// <summary>
        /// The "today-tab" parameter tells the invitation popup where it was opened from.
        /// </summary>
        public ICommand InviteCommand =>
            new AsyncCommand(async _ =>
                await Post(new ChangePopupAction { Popup = Breeze2Popup.Invitation, Visible = true, Parameter = "today-tab" })
            );

        private bool m_anonOrg;
        public bool AnonOrg
        {
            get => m_anonOrg;
            private set
            {
                if (m_anonOrg == value) return;
                m_anonOrg = value;
                Changed(nameof(AnonOrg));
            }
        }

        private int m_userCount;

        public int UserCount
        {
            get => m_userCount;
            // Raises OneUser together with UserCount, because OneUser is derived from it and is
            // true only for a count of 1.
            private set
            {
                if (m_userCount == value) return;
                m_userCount = value;
                Changed(nameof(OneUser));
                Changed(nameof(UserCount));
            }
        }

        public bool OneUser => UserCount == 1;

        private bool m_shareIntoMeetingEnabled;
        public bool ShareIntoMeetingEnabled
        {
            get => m_shareIntoMeetingEnabled;
            private set
            {
                if (m_shareIntoMeetingEnabled == value) return;
                m_shareIntoMeetingEnabled = value;
                Changed(nameof(ShareIntoMeetingEnabled));
            }
        }

        private bool m_appInviteEnabled;
        public bool AppInviteEnabled
        {
            get => m_appInviteEnabled;
            private set
            {
                if (m_appInviteEnabled == value) return;
                m_appInviteEnabled = value;
                Changed(nameof(AppInviteEnabled));
            }
        }

        private bool m_showFutureMeetingsEnabled;
        public bool ShowFutureMeetingsEnabled
        {
            get => m_showFutureMeetingsEnabled;
            // Order: the provider binding is switched first, then the visibility swap starts, then
            // the flag change is raised.
            private set
            {
                if (m_showFutureMeetingsEnabled == value) return;
                m_showFutureMeetingsEnabled = value;
                Changed(nameof(ConferencesViewModel));
                OnShowFutureMeetingsEnabledChanged();
                Changed(nameof(ShowFutureMeetingsEnabled));
            }
        }

        public bool ShowNewChatButton => true;

        /// <summary>
        /// Async void, so setters can start it without awaiting. It hides the provider being
        /// replaced before showing the one now selected.
        /// </summary>
        public async void OnShowFutureMeetingsEnabledChanged()
        {
            await HomeConferencesViewModel.MakeVisible(!ShowFutureMeetingsEnabled);
            await HomeConferencesV2ViewModel.MakeVisible(ShowFutureMeetingsEnabled);
        }

        /// <summary>
        /// Each capability change sets all three flags; a setter raises changes only when its value
        /// actually differs.
        /// </summary>
        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            ShareIntoMeetingEnabled = capabilities.Get(ECAPIEndpointCapability.AppShareContentIntoMeetings);
            AppInviteEnabled = capabilities.Get(ECAPIEndpointCapability.EnableAppInviteEmailsV2);
            ShowFutureMeetingsEnabled = capabilities.Get(ECAPIEndpointCapability.AppShowFutureMeetingsV1);
        }

        protected override async Task ConsumeStateImpl(State state)
        {
            // When Org is null, AnonOrg and UserCount keep their previous values. UserCount also
            // keeps its value when the organisation reports no count.
            var org = state.Account.Org;
            if (org != null)
            {
                AnonOrg = org.IsGuest;
                if (org.UserCount.HasValue)
                {
                    UserCount = org.UserCount.Value;
                }
            }

            // The children consume their sections concurrently. HomeConferencesV2ViewModel and
            // HomeBackgroundViewModel get no state from here.
            await Task.WhenAll(
                HomeBannerViewModel.ConsumeState(state.Account),
                HomeConferencesViewModel.ConsumeState(state.Conferences),
                ShareIntoMeetingPopupViewModel.ConsumeState(state.Conferences),
                SuggestedContactsListViewModel.ConsumeState(state.SuggestedContacts)
            );
        }
    }
}
