/*
 * Drives the toolbar's menu buttons: each command posts a popup, view-switch or new-conference
 * action to the action receiver. Whether archive and blocked-chat items apply combines capability
 * flags from the static Capabilities.CapabilitiesChanged event with search totals from state
 * objects consumed in ConsumeStateImpl, which skips stale states by Counter and stale search
 * results by search sequence. The plus-menu hint comes from a stored setting read once after
 * construction through the dispatcher. ShowPlusMenuHint needs both that setting and Visible, so
 * the setters of either raise its change notification.
 */
namespace Breeze2.ViewModels.Toolbar
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Breeze2.Controller;
    using Breeze2.Controller.Actions;
    using Breeze2.Controller.ECAPI;
    using Breeze2.Utils;
    using Breeze2.ViewModels.Search;
    using CyviVex.Common;
    using CyviVex.ECAPI;
    using CyviVex.ECAPI.Enums;

    /// <summary>
    /// The ViewModel for the buttons that are displayed
    /// in Breeze on the left side of the contact search
    /// when the user is not already performing a search
    /// </summary>
    public class ToolbarViewModel : EcapiViewModel<State>
    {
        private readonly IEcapiSettingsInterface _ecapiSettingsInterface;
        private readonly IActionReceiver _actionReceiver;

        private bool _visible;
        private bool _archivingEnabled;
        private bool _blockingEnabled;
        private bool _haveArchivedChats;
        private bool _haveBlockedChats;
        private bool _shouldShowPlusMenuHint;

        /// <summary>
        /// Both sequence counters start at -1 so that the first search result seen, even with
        /// sequence 0, is accepted.
        /// </summary>
        private long _archivedSearchCounter = -1;
        private long _blockedSearchCounter = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolbarViewModel"/> class.
        /// </summary>
        /// <param name="client">
        /// The client.
        /// </param>
        /// <param name="actionReceiver">
        /// The action Receiver.
        /// </param>
        public ToolbarViewModel(IEcapiClient client, IActionReceiver actionReceiver) 
            : base (client)
        {
            _ecapiSettingsInterface = new EcapiSettingsInterface(client);
            _actionReceiver = actionReceiver;
            OmniViewModel = new OmniViewModel(new EcapiContactInterface(client), actionReceiver, SearchReason.MainOmnisearch, ECAPISearchType.Omni, 20, false);
            // ArchivingEnabled and BlockingEnabled are only set by this handler, so both stay
            // false until the event first fires.
            Breeze2.Utils.Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
            // The setting read is queued on the dispatcher instead of awaited in the constructor;
            // until it completes, ShouldShowPlusMenuHint stays false and the hint is hidden.
            Application.Current.Dispatcher.InvokeAsync(DeterminePlusMenuHintShouldBeVisible);
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }

            set
            {
                if (_visible == value)
                {
                    return;
                }

                _visible = value;
                // ShowPlusMenuHint is derived from Visible, so bindings on it must be told as
                // well.
                Changed("ShowPlusMenuHint");
                Changed("Visible");
            }
        }

        public bool ArchivingEnabled
        {
            get
            {
                return _archivingEnabled;
            }

            private set
            {
                if (_archivingEnabled == value)
                {
                    return;
                }

                _archivingEnabled = value;
                Changed("ArchivingEnabled");
            }
        }

        private bool BlockingEnabled
        {
            get
            {
                return _blockingEnabled;
            }

            set
            {
                if (_blockingEnabled == value)
                {
                    return;
                }

                _blockingEnabled = value;
                // ShowBlockedChatsMenuItem is derived from this flag and HaveBlockedChats, so each
                // of the two setters raises it.
                Changed("ShowBlockedChatsMenuItem");
                Changed("BlockingEnabled");
            }
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            ArchivingEnabled = e.Get(ECAPIEndpointCapability.EnableSupportArchivingOfChats);
            BlockingEnabled = e.Get(ECAPIEndpointCapability.EnableBlockIndividualUserImsV1);
        }

        public bool HaveArchivedChats
        {
            get
            {
                return _haveArchivedChats;
            }

            private set
            {
                if (_haveArchivedChats == value)
                {
                    return;
                }

                _haveArchivedChats = value;
                Changed("HaveArchivedChats");
            }
        }

        private bool HaveBlockedChats
        {
            get
            {
                return _haveBlockedChats;
            }

            set
            {
                if (_haveBlockedChats == value)
                {
                    return;
                }

                _haveBlockedChats = value;
                Changed("ShowBlockedChatsMenuItem");
                Changed("HaveBlockedChats");
            }
        }

        /// <summary>
        /// Both must hold: blocking must be enabled by capability and the last blocked search must
        /// have had at least one entry.
        /// </summary>
        public bool ShowBlockedChatsMenuItem => BlockingEnabled && HaveBlockedChats;

        public OmniViewModel OmniViewModel { get; }

        public async Task DeterminePlusMenuHintShouldBeVisible()
        {
            // A null result means the setting has never been stored.
            var suppress = await _ecapiSettingsInterface.GetSetting<bool?>(ECAPISettingKey.SuppressPlusMenuHint);
            if (!suppress.HasValue)
            {
                // On first run the hint is shown and false is stored, so later runs read false and
                // keep showing the hint until HidePlusMenuHint stores true.
                ShouldShowPlusMenuHint = true;
                await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.SuppressPlusMenuHint, false);
                return;
            }

            ShouldShowPlusMenuHint = !suppress.Value;
        }

        public async Task HidePlusMenuHint()
        {
            // The setting is written before the hint is hidden, so if SetSetting throws, the hint
            // stays visible and the next start still shows it.
            await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.SuppressPlusMenuHint, true);
            ShouldShowPlusMenuHint = false;
        }

        private bool ShouldShowPlusMenuHint
        {
            get
            {
                return _shouldShowPlusMenuHint;
            }

            set
            {
                if (_shouldShowPlusMenuHint == value)
                {
                    return;
                }

                _shouldShowPlusMenuHint = value;
                Changed("ShowPlusMenuHint");
                Changed("ShouldShowPlusMenuHint");
            }
        }

        /// <summary>
        /// The hint appears only while the toolbar is visible, even when the stored setting asks
        /// for it.
        /// </summary>
        public bool ShowPlusMenuHint => ShouldShowPlusMenuHint && Visible;

        public ICommand CreateGroupCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new ChangePopupAction
                    {
                        Popup = Breeze2Popup.NewGroup,
                        Visible = true
                    }));
            }
        }

        public ICommand CreateDuologueCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new ChangePopupAction
                    {
                        Popup = Breeze2Popup.NewChat,
                        Visible = true
                    }));
            }
        }

        public ICommand CreateMeetingCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new NewConferenceAction()));
            }
        }

        public ICommand JoinGroupCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new ChangePopupAction
                    {
                        Popup = Breeze2Popup.JoinGroup,
                        Visible = true
                    }));
            }
        }

        public ICommand ShowArchivedChatsCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new SwitchViewAction
                    {
                        View = ControllerView.ArchivedChats
                    }));
            }
        }

        public ICommand ShowBlockedChatsCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new SwitchViewAction
                    {
                        View = ControllerView.BlockedChats
                    }));
            }
        }

        protected override async Task ConsumeStateImpl(State state)
        {
            // Counter is the last state counter this view model processed; equal or older states
            // are skipped whole.
            if (state.Counter <= Counter)
            {
                // we already processed this state object, don't do anything.
                return;
            }

            if (state.Im.Searches.TryGetValue(ImCannedSearchType.Archived, out var archived))
            {
                // A search result is applied only when its sequence is newer. For example, with
                // _archivedSearchCounter at -1, a result with sequence 0 and 3 entries sets
                // HaveArchivedChats to true and the counter to 0; a later state still carrying
                // sequence 0 leaves it unchanged.
                if (archived.SearchSequence > _archivedSearchCounter)
                {
                    HaveArchivedChats = archived.TotalEntries > 0;
                    _archivedSearchCounter = archived.SearchSequence;
                }
            }

            if (state.Im.Searches.TryGetValue(ImCannedSearchType.Blocked, out var blocked))
            {
                // Same sequence check as for archived chats, tracked by its own counter so that
                // the two searches update independently.
                if (blocked.SearchSequence > _blockedSearchCounter)
                {
                    HaveBlockedChats = blocked.TotalEntries > 0;
                    _blockedSearchCounter = blocked.SearchSequence;
                }
            }

            // Counter is advanced only after both searches are checked, so a state that reaches
            // this point is never processed twice.
            Counter = state.Counter;
        }
    }
}
