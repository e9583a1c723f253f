/*
 * Derives the upgrade offer from AccountStateSection and decides what the upgrade button does. The
 * options in priority order are opening a billing upgrade URL, composing an email to the
 * management address, or opening a pricing page. DisplayLearnMoreButton and UpgradeButtonL10nKey
 * are computed from HasManagementEmail and CanUpgradeBilling, so the setters of those two raise
 * notifications for both derived properties. The popup and quota view models each own an instance
 * and feed it the snapshots they receive.
 */
using System;
using System.Windows.Input;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using CyviVex.Common;
using CyviVex.ECAPI;
using System.Threading.Tasks;

namespace Breeze2.ViewModels.Account
{
    public class UpgradeOfferViewModel : EcapiViewModel<AccountStateSection>
    {
        private readonly IEcapiAccountInterface _ecapiAccountInterface;

        public UpgradeOfferViewModel(IEcapiClient client) : base(client)
        {
            _ecapiAccountInterface = new EcapiAccountInterface(client);
        }

        private bool _hasManagementEmail;
        public bool HasManagementEmail
        {
            get => _hasManagementEmail;
            private set
            {
                if (_hasManagementEmail == value) return;
                _hasManagementEmail = value;
                Changed(nameof(DisplayLearnMoreButton));
                Changed(nameof(UpgradeButtonL10nKey));
                Changed(nameof(HasManagementEmail));
            }
        }

        private string _managementEmail;
        public string ManagementEmail
        {
            get => _managementEmail;
            private set
            {
                if (string.Equals(_managementEmail, value, StringComparison.Ordinal)) return;
                _managementEmail = value;
                Changed(nameof(ManagementEmail));
            }
        }

        private string _email;
        public string Email
        {
            get => _email;
            private set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;
                _email = value;
                Changed(nameof(Email));
            }
        }

        private bool _canUpgradeBilling;
        public bool CanUpgradeBilling
        {
            get => _canUpgradeBilling;
            private set
            {
                if (_canUpgradeBilling == value) return;
                _canUpgradeBilling = value;
                Changed(nameof(DisplayLearnMoreButton));
                Changed(nameof(UpgradeButtonL10nKey));
                Changed(nameof(CanUpgradeBilling));
            }
        }

        private bool _offerUpgrade;
        public bool OfferUpgrade
        {
            get => _offerUpgrade;
            private set
            {
                if (_offerUpgrade == value) return;
                _offerUpgrade = value;
                Changed(nameof(OfferUpgrade));
            }
        }

        /// <summary>
        /// The button is shown when either an upgrade path or a management address exists, and
        /// hidden only when neither is present.
        /// </summary>
        public bool DisplayLearnMoreButton => HasManagementEmail || CanUpgradeBilling;

        /// <summary>
        /// The request wording appears only when a management email exists and billing cannot be
        /// upgraded. For example, true and false give "upgradeNowRequest_button", and every other
        /// combination gives "upgradeNow_button".
        /// </summary>
        public string UpgradeButtonL10nKey => HasManagementEmail && !CanUpgradeBilling
            ? "upgradeNowRequest_button"
            : "upgradeNow_button";

        public ICommand UpgradeNowCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // Billing upgrade wins over the management email, which in turn wins over the
                    // pricing page.
                    if (CanUpgradeBilling)
                    {
                        var url = await _ecapiAccountInterface.GetUpgradeBillingURL();
                        await ProcessSpawner.OpenLink("upgrade now", url);
                    }
                    else if (HasManagementEmail)
                    {
                        // Subject and body are localised at the moment of sending, so they follow
                        // the current language.
                        var subject = L10niseDirectly("upgradeNow_email_subject");
                        var body = L10niseDirectly("upgradeNow_email_body");
                        await ProcessSpawner.SendEmail(ManagementEmail, subject, body);
                    }
                    else
                    {
                        // ICommand.Execute returns void, so this branch does not wait for the link
                        // to open.
                        LearnMoreCommand.Execute(null);
                    }
                });
            }
        }

        public ICommand LearnMoreCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    const string baseLearnMoreUrl = "https://www.vendor.example/pricing";
                    const string utmParameters = "utm_source=cyvivex&utm_medium=app&utm_content=upgrade";
                    // A null Email yields a bare "email=" parameter because concatenation turns
                    // null into an empty string.
                    var emailParameter = "email=" + Email;
                    var url = $"{baseLearnMoreUrl}?{utmParameters}&{emailParameter}";
                    await ProcessSpawner.OpenLink("learn more", url);
                });
            }
        }

        #region API State and Notifications

        protected override async Task ConsumeStateImpl(AccountStateSection state)
        {
            // As in the other models, stale or repeated snapshots are skipped and Counter advances
            // only after every field is set.
            if (state.Counter > Counter)
            {
                // The account username is what ends up as the email parameter of the pricing link.
                Email = state.Username;

                CanUpgradeBilling = state.Plan?.CanUpgradeBilling ?? false;
                OfferUpgrade = state.Plan?.OfferUpgrade ?? false;

                ManagementEmail = state.Plan?.Host?.ManagementEmail;
                // ManagementEmail and its flag come from separate fields, so the flag is not
                // derived from whether the address is empty.
                HasManagementEmail = state.Plan?.Host?.HasManagementEmail ?? false;

                Counter = state.Counter;
            }
        }
        #endregion //API State and Notification
    }
}
