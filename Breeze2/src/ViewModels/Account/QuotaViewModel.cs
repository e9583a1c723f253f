/*
 * Builds the account and quota panel from AccountStateSection snapshots and exposes flags, the
 * plan name, the organisation name and formatted storage figures for binding. ConsumeStateImpl
 * applies a snapshot only when its counter is newer than the last one applied. It forwards that
 * snapshot to the nested UpgradeOfferViewModel first and then derives every flag and text.
 * Sign-out posts a SignoutAction to the action receiver. Manage billing asks the account interface
 * for a URL and opens it. Every private setter raises its change notification only when the value
 * actually differs.
 */
using System;
using System.Windows.Input;
using Breeze2.Controller.Actions;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Account
{
    public class QuotaViewModel : EcapiViewModel<AccountStateSection>
    {
        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiAccountInterface _ecapiAccountInterface;



        public QuotaViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            // The account interface is created per instance from the injected client rather than
            // being passed in.
            _ecapiAccountInterface = new EcapiAccountInterface(client);
            _actionReceiver = actionReceiver;
            UpgradeOfferViewModel = new UpgradeOfferViewModel(client);
        }

        #region Commands

        public ICommand SignOutCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new SignoutAction());
                });
            }
        }
        #endregion

        private bool _havePlanInfo;
        public bool HavePlanInfo
        {
            get => _havePlanInfo;
            private set
            {
                if (_havePlanInfo == value) return;
                _havePlanInfo = value;
                Changed(nameof(HavePlanInfo));
            }
        }

        private bool _haveOrgInfo;
        public bool HaveOrgInfo
        {
            get => _haveOrgInfo;
            private set
            {
                if (_haveOrgInfo == value) return;
                _haveOrgInfo = value;
                Changed(nameof(HaveOrgInfo));
            }
        }

        private bool _haveLinks;
        public bool HaveLinks
        {
            get => _haveLinks;
            private set
            {
                if (_haveLinks == value) return;
                _haveLinks = value;
                Changed(nameof(HaveLinks));
            }
        }

        private bool _haveStorageInfo;
        public bool HaveStorageInfo
        {
            get => _haveStorageInfo;
            private set
            {
                if (_haveStorageInfo == value) return;
                _haveStorageInfo = value;
                Changed(nameof(HaveStorageInfo));
            }
        }

        private bool _isGuest;
        public bool IsGuest
        {
            get => _isGuest;
            private set
            {
                if (_isGuest == value) return;
                _isGuest = value;
                Changed(nameof(IsGuest));
            }
        }

        private string _orgName;
        public string OrgName
        {
            get => _orgName;
            private set
            {
                // Ordinal comparison treats null as equal to null, so a null that stays null
                // raises no notification.
                if (string.Equals(_orgName, value, StringComparison.Ordinal)) return;
                _orgName = value;
                Changed(nameof(OrgName));
            }
        }

        private string _planName;
        public string PlanName
        {
            get => _planName;
            private set
            {
                if (string.Equals(_planName, value, StringComparison.Ordinal)) return;
                _planName = value;
                Changed(nameof(PlanName));
            }
        }

        private bool _storagePlanIsUser;
        public bool StoragePlanIsUser
        {
            get => _storagePlanIsUser;
            private set
            {
                if (_storagePlanIsUser == value) return;
                _storagePlanIsUser = value;
                // StoragePlanTitleKey is computed from this flag, so its notification must be
                // raised here or the bound title would not refresh.
                Changed(nameof(StoragePlanTitleKey));
                Changed(nameof(StoragePlanIsUser));
            }
        }
        /// <summary>
        /// Yields a localisation key, not display text, and the view is expected to translate it.
        /// </summary>
        public string StoragePlanTitleKey => StoragePlanIsUser
            ? "account_storage_personal_storage_title"
            : "account_storage_org_storage_title";

        private string _totalBytes;
        public string TotalBytes
        {
            get => _totalBytes;
            private set
            {
                if (string.Equals(_totalBytes, value, StringComparison.Ordinal)) return;
                _totalBytes = value;
                Changed(nameof(TotalBytes));
            }
        }

        private string _availableBytes;
        public string AvailableBytes
        {
            get => _availableBytes;
            private set
            {
                if (string.Equals(_availableBytes, value, StringComparison.Ordinal)) return;
                _availableBytes = value;
                Changed(nameof(AvailableBytes));
            }
        }

        private string _usedBytes;
        public string UsedBytes
        {
            get => _usedBytes;
            private set
            {
                if (string.Equals(_usedBytes, value, StringComparison.Ordinal)) return;
                _usedBytes = value;
                Changed(nameof(UsedBytes));
            }
        }

        private bool _unlimitedStorage;
        public bool UnlimitedStorage
        {
            get => _unlimitedStorage;
            private set
            {
                if (_unlimitedStorage == value) return;
                _unlimitedStorage = value;
                Changed(nameof(UnlimitedStorage));
            }
        }

        private bool _isHost;
        public bool IsHost
        {
            get => _isHost;
            private set
            {
                if (_isHost == value) return;
                _isHost = value;
                Changed(nameof(IsHost));
            }
        }

        private bool _canManageBilling;
        public bool CanManageBilling
        {
            get => _canManageBilling;
            private set
            {
                if (_canManageBilling == value) return;
                _canManageBilling = value;
                Changed(nameof(CanManageBilling));
            }
        }

        private bool _displayYourLicense;
        public bool DisplayYourLicense
        {
            get => _displayYourLicense;
            private set
            {
                if (_displayYourLicense == value) return;
                _displayYourLicense = value;
                Changed(nameof(DisplayYourLicense));
            }
        }

        public UpgradeOfferViewModel UpgradeOfferViewModel { get; }

        public ICommand ManageBillingCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // The URL is fetched and awaited before the link opens, and any failure from
                    // the fetch stops the command before anything is opened.
                    var url = await _ecapiAccountInterface.GetManageBillingURL();
                    await ProcessSpawner.OpenLink("manage billing", url);
                });
            }
        }

        #region API State and Notifications

        protected override async Task ConsumeStateImpl(AccountStateSection state) {
            // Snapshots with an equal or lower counter are ignored. Counter is assigned only at
            // the end, so an exception partway through leaves it unchanged and the same snapshot
            // can be applied again.
            if (state.Counter > Counter)
            {
                // The nested model receives the snapshot before this model advances its own
                // Counter, and it keeps a separate counter of its own.
                await UpgradeOfferViewModel.ConsumeState(state);
                HavePlanInfo = state.Plan != null;
                HaveOrgInfo = state.Org != null;
                HaveLinks = state.Links != null;
                // This is true only when Plan and Storage both exist and at least one of User or
                // Org storage is present, which the later dereferences rely on.
                HaveStorageInfo = state.Plan?.Storage != null && (state.Plan.Storage.User != null || state.Plan.Storage.Org != null);

                CanManageBilling = state.Plan?.CanManageBilling ?? false;
                IsHost = state.Plan?.IsHost ?? false;

                // A plan named "billingManaged" shows the billing name from the server exactly as
                // given and always displays the licence section.
                if (state.Plan?.Name == "billingManaged")
                {
                    // DisplayYourLicense is only ever set to true in this method, so no later
                    // snapshot switches it back off.
                    DisplayYourLicense = true;
                    PlanName = state.Plan?.PlanBillingName;
                }
                else
                {
                    // For example, Name "pro" gives the key "account_plan_planName_pro". If
                    // localisation returns that key unchanged, the raw name "pro" is shown. A null
                    // Plan gives the bare prefix as the key and PlanName ends up null.
                    var planNameL10N = "account_plan_planName_" + state.Plan?.Name;
                    PlanName = L10niseDirectly(planNameL10N);
                    if (PlanName == planNameL10N)
                    {
                        PlanName = state.Plan?.Name;
                    }

                    if (state.Plan?.Host?.LicenceType == ECAPIHostLicenceType.Licensed)
                    {
                        DisplayYourLicense = true;
                    }
                }

                IsGuest = state.Org?.IsGuest ?? false;
                OrgName = state.Org?.Name;
                // Without storage info the storage properties are left as they were, keeping the
                // values from an earlier snapshot.
                if (HaveStorageInfo)
                {
                    // User storage takes precedence when both user and organisation storage are
                    // present.
                    StoragePlanIsUser = state.Plan.Storage.User != null;

                    // HaveStorageInfo requires user or organisation storage, so storageInfo is
                    // never null here.
                    var storageInfo = StoragePlanIsUser ? state.Plan.Storage.User : state.Plan.Storage.Org;

                    // A Total of zero means unlimited storage. TotalBytes then shows localised
                    // unlimited text while AvailableBytes is still formatted from its number.
                    UnlimitedStorage = storageInfo.Total == 0;

                    TotalBytes = UnlimitedStorage ? L10niseDirectly("account_storage_total_unlimited") : L10niseBytes(storageInfo.Total);
                    AvailableBytes = L10niseBytes(storageInfo.Available);
                    // The used figure always comes from UserUsed, even when the organisation
                    // storage was chosen for the total and available figures.
                    UsedBytes = L10niseBytes(state.Plan.Storage.UserUsed);
                }

                Counter = state.Counter;
            }
        }
        #endregion //API State and Notification
    }

    /// <summary>
    /// A plain data holder with two string values and a double divisor.
    /// </summary>
    internal class SpeedTestFormat
    {
        public string Value { get; set; }
        public string Key { get; set; }
        public double Div { get; set; }
    }
}
