using System.Threading.Tasks;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.ExtendedNotifyPropertyChanged;

namespace Breeze2.ViewModels.Conference {
    public class IntegrationStatusViewModel : ViewModel {
        private IntegrationStatus _backing;

        private IntegrationStatus Backing {
            get => _backing;
            set {
                if (Equals(_backing, value)) return;
                _backing = value;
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
        public ECAPIIntegrationNetworkStatus NetworkStatus => Backing?.NetworkStatus ?? ECAPIIntegrationNetworkStatus.Inactive;

        public bool Connected => Status == ECAPIIntegrationStatus.Authorised;

        [Notified]
        public bool Enabled { get; set; }

        [Notified]
        public ECAPIIntegration Provider { get; set; }
        
        [Notified]
        public bool CanConnect { get; set; } = true;
        
        [Notified]
        public AsyncCommand ConnectCalendarCommand { get; set; }
        
        public async Task Update(IntegrationStatus status) {
            var wasConnected = Connected;
            Backing = status;

            // Only a change from not connected to connected dismisses the calendar suggestion, so
            // later updates while still connected do not store it again.
            if (Connected && !wasConnected) {
                await ConnectCalendarSuggestionViewModel.DismissSuggestion();
            }
        }
        
        [Notified]
        public string ConnectedEmailAddress { get; set; }
    }
}
