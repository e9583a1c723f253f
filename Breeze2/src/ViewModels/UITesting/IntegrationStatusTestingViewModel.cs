/*
 * Holds editable integration settings for one provider and turns them into an
 * IntegrationStatusViewModel on demand. Provider, status, network status and the can-connect
 * switch are set through bindings; AsVM copies them into a fresh view model and then awaits its
 * Update with the status pair. The update and clear commands are settable rather than computed, so
 * the owner hands in its commands when it builds the instance.
 */
using System.Threading.Tasks;
using Breeze2.ViewModels.Conference;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    public class IntegrationStatusTestingViewModel : ViewModel {
        private ECAPIIntegration provider;
        public ECAPIIntegration Provider {
            get => provider;
            set {
                if (provider == value) return;
                provider = value;
                Changed(nameof(Provider));
            }
        }

        private ECAPIIntegrationStatus status;
        public ECAPIIntegrationStatus Status {
            get => status;
            set {
                if (status == value) return;
                status = value;
                Changed(nameof(Status));
            }
        }

        private ECAPIIntegrationNetworkStatus networkStatus;
        public ECAPIIntegrationNetworkStatus NetworkStatus {
            get => networkStatus;
            set {
                if (networkStatus == value) return;
                networkStatus = value;
                Changed(nameof(NetworkStatus));
            }
        }
        
        /// <summary>
        /// Defaults to true, while the enum properties start at their zero values.
        /// </summary>
        private bool canConnect = true;
        public bool CanConnect {
            get => canConnect;
            set {
                if (canConnect == value) return;
                canConnect = value;
                Changed(nameof(CanConnect));
            }
        }

        /// <summary>
        /// Each call builds a new view model, marks it enabled with a fixed email literal, and
        /// returns it only after Update has completed with the current Status and NetworkStatus, so
        /// the caller receives it with the status already applied.
        /// </summary>
        public async Task<IntegrationStatusViewModel> AsVM() {
            var vm = new IntegrationStatusViewModel {
                Provider = Provider,
                Enabled = true,
                CanConnect = CanConnect,
                ConnectedEmailAddress = "fake email address here"
            };
            await vm.Update(new IntegrationStatus {
                Status = Status,
                NetworkStatus = NetworkStatus
            });
            return vm;
        }

        private AsyncCommand updateVMCommand;
        private BasicCommand clearVMCommand;
        
        /// <summary>
        /// Compared with object Equals, so assigning the same command instance again makes no
        /// Changed call.
        /// </summary>
        public AsyncCommand UpdateVMCommand {
            get => updateVMCommand;
            set {
                if (Equals(updateVMCommand, value)) return;
                updateVMCommand = value;
                Changed(nameof(UpdateVMCommand));
            }
        }
        public BasicCommand ClearVMCommand {
            get => clearVMCommand;
            set {
                if (Equals(clearVMCommand, value)) return;
                clearVMCommand = value;
                Changed(nameof(ClearVMCommand));
            }
        }
    }
}
