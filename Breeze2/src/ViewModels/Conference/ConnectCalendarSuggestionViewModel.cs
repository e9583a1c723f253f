/*
 * Decides whether the connect-calendar suggestion should be shown by combining a server capability
 * flag with a stored dismissed setting, and broadcasts the answer on a static weak event. The
 * newest instance is kept in _lastVM, and the static commands and helpers work through it. When no
 * instance exists they log a warning and do nothing. Dismissing or resetting first changes the
 * local flag and then writes or removes the setting.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using JetBrains.Annotations;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using WeakEvent;
using Application = System.Windows.Application;

namespace Breeze2.ViewModels.Conference {
    [UsedImplicitly]
    public class ConnectCalendarSuggestionViewModel : ViewModel, IModal {
        public Breeze2Popup Popup => Breeze2Popup.ConnectCalendarTip;

        private int _zIndex;
        [UsedImplicitly] public int ZIndex {
            get => _zIndex;
            set {
                if (_zIndex == value) return;
                _zIndex = value;
                Changed(nameof(ZIndex));
            }
        }

        #region Static Utilities

        private static readonly WeakEventSource<bool> _eventSource = new WeakEventSource<bool>();

        public static event EventHandler<bool> ShowSuggestion {
            add {
                // A new subscriber is called at once with the current answer, or false when no
                // instance exists, so it does not wait for the next change.
                value?.Invoke(_lastVM, _lastVM?.ShouldShowSuggestion ?? false);
                _eventSource.Subscribe(value);
            }
            remove => _eventSource.Unsubscribe(value);
        }

        #endregion

        private readonly IEcapiSettingsInterface _ecapiSettingsInterface;
        private readonly IActionReceiver _actionReceiver;

        /// <summary>
        /// Each constructor overwrites this, so only the newest instance serves the static members.
        /// </summary>
        private static ConnectCalendarSuggestionViewModel _lastVM;

        private bool? _bannerDismissed;
        private bool _connectCalendarEnabled;

        public ConnectCalendarSuggestionViewModel(IEcapiClient client, IActionReceiver actionReceiver) {
            PopupController.Register(this, AppWindowType.Main);

            _lastVM = this;
            _ecapiSettingsInterface = new EcapiSettingsInterface(client);
            _actionReceiver = actionReceiver;

            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
            // The stored setting loads asynchronously on the application dispatcher. Until it
            // arrives, BannerDismissed is null, and ShouldShowSuggestion treats null as not
            // dismissed.
            Application.Current.Dispatcher.InvokeAsync(async () => {
                BannerDismissed = await _ecapiSettingsInterface.GetSetting<bool?>(ECAPISettingKey.DismissedCalendarBanner);
            });
        }

        /// <summary>
        /// Whether the banner was seen + dismissed
        /// </summary>
        public bool? BannerDismissed {
            get => _bannerDismissed;
            private set {
                // The event is raised before the property notifications, and only when the value
                // actually changes.
                if (Equals(BannerDismissed, value)) return;
                _bannerDismissed = value;
                OnShouldShowSuggestionChanged();
                Changed(nameof(ShouldShowSuggestion));
                Changed(nameof(BannerDismissed));
            }
        }

        public bool ConnectCalendarEnabled {
            get => _connectCalendarEnabled;
            private set {
                if (_connectCalendarEnabled == value) return;
                _connectCalendarEnabled = value;
                OnShouldShowSuggestionChanged();
                Changed(nameof(ShouldShowSuggestion));
                Changed(nameof(ConnectCalendarEnabled));
            }
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e) {
            // Set on every capability change, but listeners only hear about it when the flag
            // flips.
            ConnectCalendarEnabled = e.Get(ECAPIEndpointCapability.EnableConnectCalendarV1);
        }
        
        /// <summary>
        /// Whether the banner should be shown to the user (the logic)
        /// </summary>
        public bool ShouldShowSuggestion => ConnectCalendarEnabled && !(BannerDismissed ?? false);

        public void OnShouldShowSuggestionChanged() {
            _eventSource.Raise(this, ShouldShowSuggestion);
        }

        private bool _visible;
        public bool Visible {
            get => _visible;
            set {
                if (_visible == value) return;
                _visible = value;
                Changed(nameof(Visible));
            }
        }

        #region Commands

        /// <summary>
        /// Each read of these static properties builds a new command instance.
        /// </summary>
        [UsedImplicitly]
        public static AsyncCommand ShowCalendarTipPopupCommand => new AsyncCommand(async _ => {
            if (_lastVM == null) {
                Log.Warning("Cannot show tip popup as no ConnectCalendarSuggestionViewModel");
                return;
            }
            await _lastVM._actionReceiver.Post(new ChangePopupAction {Popup = Breeze2Popup.ConnectCalendarTip, Visible = true});
        });
        
        [UsedImplicitly]
        public static AsyncCommand DismissPopupCommand => new AsyncCommand(async _ => {
            if (_lastVM == null) {
                Log.Warning("Cannot dismiss popup as no ConnectCalendarSuggestionViewModel");
                return;
            }
            // Hides the current popup without naming it, then records the dismissal.
            await _lastVM._actionReceiver.Post(new ChangePopupAction {Visible = false});
            await DismissSuggestion();
        });
        
        [UsedImplicitly]
        public static AsyncCommand OpenConnectCalendarPopupCommand => new AsyncCommand(async from => {
            // The command parameter must be a ConnectCalendarFrom; any other type throws on the
            // cast.
            await OpenConnectCalendar((ConnectCalendarFrom)from);
        });
        
        public static AsyncCommand ResetCalendarSuggestionCommand => new AsyncCommand(
            async _ => {
                // Passing false clears the dismissal, so the suggestion can show again if the
                // capability is enabled.
                await DismissSuggestion(false);
            });

        public static async Task OpenConnectCalendar(ConnectCalendarFrom from) {
            if (_lastVM == null) {
                Log.Warning("Cannot open connect-calendar as no ConnectCalendarSuggestionViewModel");
                return;
            }

            await _lastVM._actionReceiver.Post(new ChangePopupAction {Popup = Breeze2Popup.ConnectCalendar, Parameter = from, Visible = true});
        }

        public static async Task DismissSuggestion(bool dismissed = true) {
            if (_lastVM == null) {
                Log.Warning("Cannot dismiss calendar suggestion as no ConnectCalendarSuggestionViewModel");
                return;
            }

            // Listeners see the new value before the setting is written; if the write fails, the
            // local value stays changed.
            _lastVM.BannerDismissed = dismissed;
            if (dismissed) {
                await _lastVM._ecapiSettingsInterface.SetSetting(ECAPISettingKey.DismissedCalendarBanner, true);
            } else {
                await _lastVM._ecapiSettingsInterface.UnsetSetting(ECAPISettingKey.DismissedCalendarBanner);
            }
        }

        #endregion
    }
}
