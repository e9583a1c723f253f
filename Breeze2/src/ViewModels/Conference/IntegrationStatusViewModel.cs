/*
 * Holds one calendar integration's state for display. Update swaps in a new status object, from
 * which Status, NetworkStatus and Connected are derived. If that update moves the integration from
 * not connected to connected, it calls the static dismissal on the calendar suggestion view model,
 * which acts on its most recently constructed instance. The other properties are plain settable
 * values that raise change notifications.
 */
using System;
using System.Threading.Tasks;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Conference {
    public class IntegrationStatusViewModel : ViewModel {
        private IntegrationStatus _backing;

        private IntegrationStatus Backing {
            get => _backing;
            set {
                if (Equals(_backing, value)) return;
                _backing = value;
                // Status, Connected and NetworkStatus have no setters of their own, so this setter
                // is the only place their changes are announced.
                Changed(nameof(Status));
                Changed(nameof(Connected));
                Changed(nameof(NetworkStatus));
                Changed(nameof(Backing));
            }
        }

        /// <summary>
        /// A null status counts as disconnected, so Connected is false before the first update.
        /// </summary>
        public ECAPIIntegrationStatus Status => Backing?.Status ?? ECAPIIntegrationStatus.NotAuthorised;
        /// <summary>
        /// A null status also reads as network Inactive.
        /// </summary>
        public ECAPIIntegrationNetworkStatus NetworkStatus => Backing?.NetworkStatus ?? ECAPIIntegrationNetworkStatus.Inactive;

        public bool Connected => Status == ECAPIIntegrationStatus.Authorised;

        private bool _enabled;
        public bool Enabled {
            get => _enabled;
            set {
                if (_enabled == value) return;
                _enabled = value;
                Changed(nameof(Enabled));
            }
        }

        private ECAPIIntegration _provider;
        public ECAPIIntegration Provider {
            get => _provider;
            set {
                if (_provider == value) return;
                _provider = value;
                Changed(nameof(Provider));
            }
        }
        
        /// <summary>
        /// Starts true, so connecting is offered until something sets it false.
        /// </summary>
        private bool _canConnect = true;
        public bool CanConnect {
            get => _canConnect;
            set {
                if (_canConnect == value) return;
                _canConnect = value;
                Changed(nameof(CanConnect));
            }
        }
        
        private AsyncCommand _connectCalendarCommand;
        public AsyncCommand ConnectCalendarCommand {
            get => _connectCalendarCommand;
            set {
                if (Equals(_connectCalendarCommand, value)) return;
                _connectCalendarCommand = value;
                Changed(nameof(ConnectCalendarCommand));
            }
        }
        
        public async Task Update(IntegrationStatus status) {
            // Read before Backing is replaced. For example, going from NotAuthorised to Authorised
            // gives wasConnected false and Connected true, so the dismissal runs.
            var wasConnected = Connected;
            Backing = status;

            // Only a change from not connected to connected dismisses the calendar suggestion, so
            // later updates while still connected do not store it again.
            if (Connected && !wasConnected) {
                await ConnectCalendarSuggestionViewModel.DismissSuggestion();
            }
        }
        
        private string _connectedEmailAddress;
        public string ConnectedEmailAddress {
            get => _connectedEmailAddress;
            set {
                // Ordinal comparison, so addresses that differ only in letter case count as a
                // change and notify.
                if (string.Equals(_connectedEmailAddress, value, StringComparison.Ordinal)) return;
                _connectedEmailAddress = value;
                Changed(nameof(ConnectedEmailAddress));
            }
        }
    }
}
