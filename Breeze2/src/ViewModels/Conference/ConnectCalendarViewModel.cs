/*
 * Drives the connect-calendar popup. It registers with PopupController for the main window, turns
 * ChangePopupAction requests into its Visible and OpenedFrom state, and exposes one status view
 * model each for Microsoft and Google. Capability changes toggle each provider's Enabled flag.
 * Account state updates refresh connection status and the shown username, but only when the state
 * counter is newer. Connecting opens the provider's integration link and reports analytics tagged
 * with where the popup was opened from; closing reports a cancellation only when nothing is
 * connected and no connect was tried.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Threading.Tasks;

namespace Breeze2.ViewModels.Conference
{
    public class ConnectCalendarViewModel : EcapiViewModel<AccountStateSection>, IModalObjectAccept
    {
        public Breeze2Popup Popup => Breeze2Popup.ConnectCalendar;

        private int _zIndex;
        public int ZIndex
        {
            get => _zIndex;
            set
            {
                if (_zIndex == value)
                    return;
                _zIndex = value;
                Changed(nameof(ZIndex));
            }
        }

        IActionReceiver _actionReceiver;
        IEcapiConferenceInterface _ecapiConferenceInterface;

        /// <summary>
        /// OpenedFrom changes only when the parameter is a ConnectCalendarFrom; a request without
        /// one, such as a plain hide, keeps the previous origin. The request is always accepted.
        /// </summary>
        public Task<bool> Accept(ChangePopupAction action)
        {
            if (action.Parameter is ConnectCalendarFrom openedFrom)
            {
                OpenedFrom = openedFrom;
            }
            Visible = action.Visible;
            return Task.FromResult(true);
        }
        public ConnectCalendarViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            PopupController.Register(this, AppWindowType.Main);

            _actionReceiver = actionReceiver;

            _ecapiConferenceInterface = new EcapiConferenceInterface(client);

            // Both providers get this view model's connect command, and the button's parameter
            // tells it which provider to use.
            PrivateMicrosoftIntegration = new IntegrationStatusViewModel
            {
                Provider = ECAPIIntegration.Microsoft,
                ConnectCalendarCommand = ConnectCalendarCommand
            };
            PrivateGoogleIntegration = new IntegrationStatusViewModel
            {
                Provider = ECAPIIntegration.Google,
                ConnectCalendarCommand = ConnectCalendarCommand
            };

            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;

        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            // Each provider is gated by its own capability, so one can be shown while the other is
            // disabled.
            PrivateMicrosoftIntegration.Enabled = e.Get(ECAPIEndpointCapability.EnableConnectCalendarV1);
            PrivateGoogleIntegration.Enabled = e.Get(ECAPIEndpointCapability.EnableAppConnectCalendarV2Google);
        }

        private bool _visible;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                // OnVisibleChanged runs before Visible is raised. Hiding clears
                // HaveTriedToConnect, so each opening of the popup starts without a connect
                // attempt.
                OnVisibleChanged();
                Changed(nameof(Visible));
            }
        }

        public void OnVisibleChanged()
        {
            if (!Visible)
            {
                HaveTriedToConnect = false;
            }
        }

        bool _haveTriedToConnect;
        public bool HaveTriedToConnect
        {
            get => _haveTriedToConnect;
            private set
            {
                if (_haveTriedToConnect == value)
                    return;
                _haveTriedToConnect = value;
                Changed(nameof(HaveTriedToConnect));
            }
        }

        ConnectCalendarFrom _openedFrom;
        public ConnectCalendarFrom OpenedFrom
        {
            get => _openedFrom;
            set
            {
                if (_openedFrom == value)
                    return;
                _openedFrom = value;
                Changed(nameof(OpenedFrom));
            }
        }

        private IntegrationStatusViewModel PrivateMicrosoftIntegration { get; }
        private IntegrationStatusViewModel PrivateGoogleIntegration { get; }
        public IntegrationStatusViewModel MicrosoftIntegration => PrivateMicrosoftIntegration;
        public IntegrationStatusViewModel GoogleIntegration => PrivateGoogleIntegration;

        public AsyncCommand ConnectCalendarCommand => new AsyncCommand(async (param) =>
        {
            // The command parameter must be an ECAPIIntegration; anything else is logged and
            // ignored.
            if (!(param is ECAPIIntegration provider))
            {
                Log.Warning($"Cannot connect to unknown integration provider {param}");
                return;
            }
            // This is set before the link opens, so closing afterwards is not reported as a
            // cancellation.
            HaveTriedToConnect = true;
            var link = await _ecapiConferenceInterface.IntegrationLink(provider);
            await ProcessSpawner.OpenLink($"connect calendar ({provider})", link);

            ConnectCalendarResult result;
            switch (provider)
            {
                case ECAPIIntegration.Microsoft:
                    result = ConnectCalendarResult.Microsoft;
                    break;
                // Any provider other than Microsoft is reported as a Google result.
                default:
                    result = ConnectCalendarResult.Google;
                    break;
            }

            await _ecapiConferenceInterface.IntegrationAnalytics(_openedFrom, result);
            // After a connect attempt, the connect-calendar suggestion is dismissed.
            await ConnectCalendarSuggestionViewModel.DismissSuggestion(true);
        });

        public AsyncCommand CloseDialogCommand => new AsyncCommand(async _ =>
        {
            if (!Visible)
            {
                return;
            }
            // The flag is read before the hide is posted because setting Visible to false resets
            // it.
            var haveTriedToConnect = HaveTriedToConnect;
            await _actionReceiver.Post(new ChangePopupAction { Popup = Popup, Visible = false });
            if (!PrivateMicrosoftIntegration.Connected && !PrivateGoogleIntegration.Connected && !haveTriedToConnect)
            {
                await _ecapiConferenceInterface.IntegrationAnalytics(_openedFrom, ConnectCalendarResult.Cancelled);
            }
        });

        protected override async Task ConsumeStateImpl(AccountStateSection state)
        {
            // Stale or repeated state is skipped: with Counter at 7, a state with counter 7 is
            // ignored, while 8 is applied and becomes the new Counter.
            if (state.Counter > Counter)
            {
                var integrations = state.Integrations;
                // When Integrations is null, both provider statuses keep their previous values,
                // but the username is still updated.
                if (integrations != null)
                {
                    await PrivateMicrosoftIntegration.Update(integrations.Microsoft);
                    await PrivateGoogleIntegration.Update(integrations.Google);
                }
                PrivateMicrosoftIntegration.ConnectedEmailAddress = state.Username;
                PrivateGoogleIntegration.ConnectedEmailAddress = state.Username;
                Counter = state.Counter;
            }
        }
    }
}
