/*
 * Drives the sign-in and account setup screens by turning incoming state snapshots into bindable
 * properties, and by turning user commands into requests. ConsumeStateImpl is the inbound path:
 * when a provisioning, setup or account counter has advanced, it copies the snapshot into
 * properties whose setters raise Changed and cascade into dependent flags, localized strings and
 * the child PastaWindowsUpgradeViewModel. The outbound path is the ICommand properties, which call
 * _ecapiEndpointInterface or post actions to _actionReceiver. These requests do not change the
 * page locally; the result comes back as a later snapshot. Page is the shared value most derived
 * flags read, and a DispatcherTimer moves past the Welcome page about two seconds after it
 * appears.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Converters;
using Breeze2.Utils;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.Chat;
using Breeze2.Support;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Login
{
    /// <summary>
    /// Most setters here compare, store and raise Changed for their own name and for the names of
    /// properties derived from them. A binding to a derived property such as Finished or
    /// CanProceedOnPhonePage refreshes only because the source setter raises that name as well, so
    /// any new derived property must be added to its source setter's list.
    /// </summary>
    public class PastaViewModel : ControllerBase<State>
    {
        /// <summary>
        /// Link target used by both LearnMoreCommand and OpenHomepageCommand.
        /// </summary>
        private static readonly string _cyvivexURL = "https://www.cyvivex.example";

        /// <summary>
        /// Built from the client in the constructor. Every Pasta* request and error clear goes
        /// through it. No shown call reads a reply, so each request's effect arrives through a
        /// later state snapshot in ConsumeStateImpl.
        /// </summary>
        private readonly IEcapiEndpointInterface _ecapiEndpointInterface;
        /// <summary>
        /// Receives application-level actions that are not part of the endpoint protocol, such as
        /// the debug screen, feedback and shutdown actions.
        /// </summary>
        private readonly IActionReceiver _actionReceiver;
        /// <summary>
        /// Counter of the last user error adopted from state. It starts at 0 and an error is taken
        /// only when its Counter is strictly greater, so an error carrying Counter 0 is not
        /// applied, and the same error repeated in later snapshots is not re-applied.
        /// </summary>
        private long _errorCounter;
        /// <summary>
        /// Becomes true on the first PastaEmailCommand. Until then, network error changes update
        /// NetworkError but do not open the popup.
        /// </summary>
        private bool _anyUserInteractions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _showProxySettings;
        /// <summary>
        /// Kept in step with the Proxy capability by Capabilities_CapabilitiesChanged; the setter
        /// is private, so nothing outside this class changes it.
        /// </summary>
        public bool ShowProxySettings
        {
            get { return this._showProxySettings; }
            private set
            {
                if (this._showProxySettings != value) { this._showProxySettings = value; this.Changed("ShowProxySettings"); }
            }
        }

        /// <summary>
        /// Subscribed in the constructor; every capabilities update overwrites ShowProxySettings
        /// with its Proxy flag.
        /// </summary>
        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            ShowProxySettings = e.Proxy;
        }

        /// <summary>
        /// Receives Page through OnPageChanged and has DismissedSignupWarning reset by OnMomChanged
        /// and OnFinishedChanged.
        /// </summary>
        public PastaWindowsUpgradeViewModel PastaWindowsUpgradeViewModel { get; }

        /// <summary>
        /// Earliest UTC time at which PastaResendEmailCommand may send again. It starts at
        /// construction time, so the first resend is never held back.
        /// </summary>
        private DateTime _nextSendEmailAllowed = DateTime.UtcNow;

        /// <summary>
        /// Both counters start at -1 so that the first snapshot passes the strictly-greater checks
        /// in ConsumeStateImpl, for example Setup.Counter 0 &gt; -1.
        /// </summary>
        private long _setupCounter = -1;
        private long _accountCounter = -1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _showDebugScreenButton;
        public bool ShowDebugScreenButton
        {
            get { return this._showDebugScreenButton; }
            set
            {
                if (this._showDebugScreenButton != value) { this._showDebugScreenButton = value; this.Changed("ShowDebugScreenButton"); }
            }
        }
        public bool ShowTestingWindowButton { get; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _oldUsername;
        /// <summary>
        /// Filled from prov.OldUsername, or from PromptedEmail on non-Email pages. ConsumeStateImpl
        /// uses it to refill Username when Username is empty.
        /// </summary>
        public string OldUsername
        {
            get { return this._oldUsername; }
            private set
            {
                if (string.Equals(this._oldUsername, value, StringComparison.Ordinal) == false) { this._oldUsername = value; this.Changed("OldUsername"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _promptedEmail;
        /// <summary>
        /// Taken from each snapshot. On the Starting page ConsumeStateImpl overwrites it with the
        /// current Username.
        /// </summary>
        public string PromptedEmail
        {
            get { return this._promptedEmail; }
            private set
            {
                if (string.Equals(this._promptedEmail, value, StringComparison.Ordinal) == false) { this._promptedEmail = value; this.Changed("PromptedEmail"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _username = "";
        /// <summary>
        /// OnUsernameChanged runs before Changed, so the activation code is already cleared and the
        /// username-based texts refreshed when bindings re-read Username.
        /// </summary>
        public string Username
        {
            get { return this._username; }
            set
            {
                if (string.Equals(this._username, value, StringComparison.Ordinal) == false) { this._username = value; this.OnUsernameChanged(); this.Changed("Username"); }
            }
        }
        /// <summary>
        /// Clearing ActivationCode runs OnActivationCodeChanged, which clears an IncorrectCode
        /// error but cannot auto-activate because the length is 0. If ActivationCode is already
        /// empty, the setter does nothing. Both prompts embed the username, so they are
        /// re-formatted here.
        /// </summary>
        public void OnUsernameChanged()
        {
            ActivationCode = string.Empty;
            SetL10nValues("login_enterCode_prompt", new object[] { Username });
            SetL10nValues("login_missingEmail_checkAddress_text", new object[] { Username });
        }

        /// <summary>
        /// Each get returns a new command that posts a DebugScreenAction without the testing window
        /// flag.
        /// </summary>
        public ICommand ShowDebugScreenCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new DebugScreenAction());
                });
            }
        }
        /// <summary>
        /// Same action as ShowDebugScreenCommand, but with TestingWindow set.
        /// </summary>
        public ICommand ShowTestingWindowCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new DebugScreenAction { TestingWindow = true });
                });
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _firstName;
        public string FirstName
        {
            get { return this._firstName; }
            set
            {
                // Any edit to the first name runs OnFirstNameChanged, which clears an
                // InvalidUserDetails error if that error is current.
                if (string.Equals(this._firstName, value, StringComparison.Ordinal) == false) { this._firstName = value; this.OnFirstNameChanged(); this.Changed("FirstName"); }
            }
        }

        /// <summary>
        /// Declared async void because it is started from a property setter, which cannot await.
        /// The setter returns before the clear request finishes.
        /// </summary>
        public async void OnFirstNameChanged()
        {
            await ResetError(ProvisioningPastaError.InvalidUserDetails);
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _secondName;
        public string SecondName
        {
            get { return this._secondName; }
            set
            {
                // SecondName follows the same rule as FirstName: an edit clears a current
                // InvalidUserDetails error.
                if (string.Equals(this._secondName, value, StringComparison.Ordinal) == false) { this._secondName = value; this.OnSecondNameChanged(); this.Changed("SecondName"); }
            }
        }

        public async void OnSecondNameChanged()
        {
            await ResetError(ProvisioningPastaError.InvalidUserDetails);
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _fullName;
        /// <summary>
        /// Set only from state.Account.DisplayName in ConsumeStateImpl.
        /// </summary>
        public string FullName
        {
            get { return this._fullName; }
            private set
            {
                if (string.Equals(this._fullName, value, StringComparison.Ordinal) == false) { this._fullName = value; this.Changed("FullName"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _phoneNumber;
        public string PhoneNumber
        {
            get { return this._phoneNumber; }
            set
            {
                // CanProceedOnPhonePage reads PhoneNumber, so its name is raised here as well.
                if (string.Equals(this._phoneNumber, value, StringComparison.Ordinal) == false) {
                    this._phoneNumber = value; this.Changed("CanProceedOnPhonePage"); this.Changed("PhoneNumber"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _orgName;
        public string OrgName
        {
            get { return this._orgName; }
            set
            {
                // Editing OrgName clears a DuplicateOrgName error and refreshes every text that
                // embeds the organization name.
                if (string.Equals(this._orgName, value, StringComparison.Ordinal) == false) { this._orgName = value; this.OnOrgNameChanged(); this.Changed("OrgName"); }
            }
        }

        /// <summary>
        /// The invite footer combines OrgName and OrgDomain, so OnOrgDomainChanged refreshes it
        /// too. Whichever of the two changes last determines the text shown.
        /// </summary>
        public async void OnOrgNameChanged()
        {
            await ResetError(ProvisioningPastaError.DuplicateOrgName);
            SetL10nValues("login_invite_header", new object[] { OrgName });
            SetL10nValues("login_invite_footer", new object[] { OrgName, OrgDomain });
            SetL10nValues("login_done_newOrganization_text", new object[] { OrgName });
            SetL10nValues("login_done_joinedOrganization_text", new object[] { OrgName });
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _orgDomain;
        public string OrgDomain
        {
            get { return this._orgDomain; }
            set
            {
                if (string.Equals(this._orgDomain, value, StringComparison.Ordinal) == false) { this._orgDomain = value; this.OnOrgDomainChanged(); this.Changed("OrgDomain"); }
            }
        }
        /// <summary>
        /// Refreshes the three texts that embed the domain. OrgDomain comes from UpdateOrgDomain or
        /// from a binding.
        /// </summary>
        public void OnOrgDomainChanged()
        {
            SetL10nValues("login_invite_hint", new object[] { OrgDomain });
            SetL10nValues("login_invite_footer", new object[] { OrgName, OrgDomain });
            SetL10nValues("login_restrictedWarning_text", new object[] { OrgDomain });
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _upgradeProgress;
        public int UpgradeProgress
        {
            get { return this._upgradeProgress; }
            private set
            {
                // OnUpgradeProgressChanged runs before Changed, so ProgressValue is already
                // updated when bindings re-read UpgradeProgress.
                if (this._upgradeProgress != value) { this._upgradeProgress = value; this.OnUpgradeProgressChanged(); this.Changed("UpgradeProgress"); }
            }
        }
        /// <summary>
        /// Copies UpgradeProgress to ProgressValue only when it lies in 0..101 inclusive. For
        /// example, 50 is copied, while -1 or 150 leaves ProgressValue at its previous value.
        /// ConsumeStateImpl passes a missing progress in as 0.
        /// </summary>
        public void OnUpgradeProgressChanged()
        {
            if ((0 <= this.UpgradeProgress) && (this.UpgradeProgress <= 101))
            {
                this.ProgressValue = this.UpgradeProgress;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _progressValue;
        public int ProgressValue
        {
            get { return this._progressValue; }
            private set
            {
                if (this._progressValue != value) { this._progressValue = value; this.Changed("ProgressValue"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ECAPIUpgradeStatus _upgradeStatus;
        public ECAPIUpgradeStatus UpgradeStatus
        {
            get { return this._upgradeStatus; }
            private set
            {
                // ProgressIsIndeterminate depends only on UpgradeStatus, so its name is raised
                // here.
                if (this._upgradeStatus != value) { this._upgradeStatus = value; this.Changed("ProgressIsIndeterminate"); this.Changed("UpgradeStatus"); }
            }
        }
        /// <summary>
        /// The bar is shown without a value while the upgrade is Starting or Restarting, because no
        /// meaningful percentage exists in those states.
        /// </summary>
        public bool ProgressIsIndeterminate
        {
            get { return this.UpgradeStatus == ECAPIUpgradeStatus.Starting || this.UpgradeStatus == ECAPIUpgradeStatus.Restarting; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AvatarViewModel _avatarViewModel;
        public AvatarViewModel AvatarViewModel
        {
            get { return this._avatarViewModel; }
            private set
            {
                // The avatar is replaced only when the account counter advances and
                // AvatarController returns an object that is not equal to the current one.
                if (object.Equals(this._avatarViewModel, value) == false) { this._avatarViewModel = value; this.Changed("AvatarViewModel"); }
            }
        }
        /// <summary>
        /// Holds validated invite addresses added by AddUserToList. It is cleared when
        /// ConsumeStateImpl sees the Email or Starting page, and copied into a new list when the
        /// invites are sent.
        /// </summary>
        public ObservableCollection<string> Emails { get; } = new ObservableCollection<string>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _statusL10nKey = string.Empty;
        public string StatusL10nKey
        {
            get { return this._statusL10nKey; }
            private set
            {
                // Set only while the page is Incompatible, chosen from the upgrade status. On
                // other pages it keeps its last value.
                if (string.Equals(this._statusL10nKey, value, StringComparison.Ordinal) == false) { this._statusL10nKey = value; this.Changed("StatusL10nKey"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _descriptionL10nKey = string.Empty;
        public string DescriptionL10nKey
        {
            get { return this._descriptionL10nKey; }
            private set
            {
                if (string.Equals(this._descriptionL10nKey, value, StringComparison.Ordinal) == false) { this._descriptionL10nKey = value; this.Changed("DescriptionL10nKey"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _invitees;
        public string Invitees
        {
            get { return this._invitees; }
            set
            {
                // Changed("AddUserToList") makes bindings fetch a fresh command instance each time
                // the pending text changes.
                if (string.Equals(this._invitees, value, StringComparison.Ordinal) == false) {
                    this._invitees = value; this.Changed("AddUserToList"); this.Changed("Invitees"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _version;
        public string Version
        {
            get { return this._version; }
            private set
            {
                if (string.Equals(this._version, value, StringComparison.Ordinal) == false) { this._version = value; this.Changed("Version"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _phoneNumberRequired;
        public bool PhoneNumberRequired
        {
            get { return this._phoneNumberRequired; }
            private set
            {
                // CanProceedOnPhonePage depends on this flag, so its name is raised here too.
                if (this._phoneNumberRequired != value) { this._phoneNumberRequired = value; this.Changed("CanProceedOnPhonePage"); this.Changed("PhoneNumberRequired"); }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _showABSignupPage;
        /// <summary>
        /// Computed in CheckIfABLoginPage. The setter resizes the main window through
        /// OnShowABSignupPageChanged and raises ShowABSignupPage, WhiteOptionsIcon and
        /// WhiteTermsText, which all derive from this value.
        /// </summary>
        public bool PrivateShowABSignupPage
        {
            get { return this._showABSignupPage; }
            private set
            {
                if (this._showABSignupPage != value) { this._showABSignupPage = value; this.OnShowABSignupPageChanged(); this.Changed("ShowABSignupPage"); this.Changed("WhiteOptionsIcon"); this.Changed("WhiteTermsText"); this.Changed("PrivateShowABSignupPage"); }
            }
        }
        public bool ForcedHideABSignupPage
        {
            get { return false; }
        }
        public bool ShowABSignupPage
        {
            get { return this.PrivateShowABSignupPage; }
        }
        /// <summary>
        /// While the AB signup page shows, the main window is fixed at 1067 by 696 and cannot be
        /// resized; otherwise the size requests are cleared to null. If no main window is found,
        /// only the flag changes.
        /// </summary>
        public void OnShowABSignupPageChanged()
        {
            var window = BreezeWindowController.GetWindow(AppWindowType.Main);
            if (window != null)
            {
                window.IsResizeable = !this.ShowABSignupPage;
                if (this.ShowABSignupPage)
                {
                    window.RequestedWidth = 1067;
                    window.RequestedHeight = 696;
                }
                else
                {
                    window.RequestedWidth = window.RequestedHeight = null;
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _variant;
        public int PrivateVariant
        {
            get { return this._variant; }
            private set
            {
                // Variant and ImageSourceABLogin derive from this value, so both names are raised.
                if (this._variant != value) { this._variant = value; this.Changed("Variant"); this.Changed("ImageSourceABLogin"); this.Changed("PrivateVariant"); }
            }
        }
        public int Variant
        {
            get { return this.PrivateVariant; }
        }

        /// <summary>
        /// Builds the signup image path from TestNumber and Variant. For example, with TestNumber 3
        /// and Variant 2 the path is "/Resources/signup/3-2.png".
        /// </summary>
        public string ImageSourceABLogin
        {
            get { return string.Format("/Resources/signup/{0}-{1}.png", this.TestNumber, this.Variant); }
        }

        /// <summary>
        /// When a phone number is not required, the page can always be left. Otherwise
        /// IsValidMobileNumberConverter decides from the current PhoneNumber.
        /// </summary>
        public bool CanProceedOnPhonePage
        {
            get { return !this.PhoneNumberRequired || IsValidMobileNumberConverter.Convert(this.PhoneNumber); }
        }

        /// <summary>
        /// First number of the ImageSourceABLogin path.
        /// </summary>
        private readonly int TestNumber = 3;

        /// <summary>
        /// Evaluated once, at construction, from the locale name, so "en" and "en-GB" both pass. It
        /// gates the AB signup page and the constructor's test request, and later locale changes do
        /// not affect it.
        /// </summary>
        private readonly bool _languageAllowABSignupScreen = L10n.Locale.Name.StartsWith("en");

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _showEmailHelp;
        public bool ShowEmailHelp
        {
            get { return this._showEmailHelp; }
            set
            {
                if (this._showEmailHelp != value) { this._showEmailHelp = value; this.Changed("ShowEmailHelp"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _warningGuest;
        /// <summary>
        /// Set when the state page is GuestWarning. That page is displayed as the Email page with
        /// this flag raised.
        /// </summary>
        public bool WarningGuest
        {
            get { return this._warningGuest; }
            set
            {
                if (this._warningGuest != value) { this._warningGuest = value; this.Changed("WarningGuest"); }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProvisioningPastaPage _page = default(ProvisioningPastaPage);
        public ProvisioningPastaPage Page
        {
            get { return this._page; }
            set
            {
                // The Page setter raises every page-derived flag. OnFinishedChanged, OnMomChanged
                // and OnPageChanged run before their own names are raised, so the child view model
                // is updated before bindings see the new Page.
                if (this._page != value) { this._page = value; this.Changed("ShowEmailForm"); this.Changed("PastaDone"); this.OnFinishedChanged(); this.Changed("Finished"); this.Changed("DefinitelySignedOut"); this.Changed("ShowWelcomeBackground"); this.OnMomChanged(); this.Changed("Mom"); this.OnPageChanged(); this.Changed("Page"); }
            }
        }

        public void OnPageChanged()
        {
            // Keeps the upgrade child's page identical to this one; nothing else in this class
            // assigns that page.
            this.PastaWindowsUpgradeViewModel.Page = this.Page;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProvisioningPastaError _userError;
        /// <summary>
        /// Changed only in ConsumeStateImpl. The setter raises every error flag that derives from
        /// it, plus CanUseEmail.
        /// </summary>
        private ProvisioningPastaError PrivateUserError
        {
            get { return this._userError; }
            set
            {
                if (this._userError != value) { this._userError = value; this.Changed("UserError"); this.Changed("BreezeDisabled"); this.Changed("AuthenticationTimedOut"); this.Changed("InternalError"); this.Changed("CodeIsWrong"); this.Changed("DuplicateOrg"); this.Changed("InvalidUserDetails"); this.Changed("InvalidEmail"); this.Changed("CanUseEmail"); this.Changed("PrivateUserError"); }
            }
        }
        public ProvisioningPastaError UserError
        {
            get { return this.PrivateUserError; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _keychainError;
        /// <summary>
        /// Holds localized text that embeds the setup keychain error, or null when setup reports no
        /// error.
        /// </summary>
        public string KeychainError
        {
            get { return this._keychainError; }
            set
            {
                if (string.Equals(this._keychainError, value, StringComparison.Ordinal) == false) { this._keychainError = value; this.Changed("KeychainError"); }
            }
        }
        public bool ShowEmailForm
        {
            get { return this.Page == ProvisioningPastaPage.Email; }
        }
        public bool PastaDone
        {
            get { return this.Page == ProvisioningPastaPage.Done; }
        }
        public bool DefinitelySignedOut
        {
            get { return this.Page == ProvisioningPastaPage.Starting; }
        }
        public bool ShowWelcomeBackground
        {
            get { return this.Page == ProvisioningPastaPage.Welcome || this.Page == ProvisioningPastaPage.Welcome || this.Page == ProvisioningPastaPage.Welcome || this.Page == ProvisioningPastaPage.Welcome; }
        }
        public bool WhiteOptionsIcon
        {
            get { return !this.ShowABSignupPage; }
        }
        public bool WhiteTermsText
        {
            get { return !this.ShowABSignupPage; }
        }
        public bool ContinueButtonMentionsSecurity
        {
            get { return false; }
        }
        public bool Mom
        {
            // Three pages count as Mom, which drives OnMomChanged.
            get { return this.Page == ProvisioningPastaPage.Mom || this.Page == ProvisioningPastaPage.MomTimeout || this.Page == ProvisioningPastaPage.MomLaunching; }
        }

        /// <summary>
        /// Runs on every Page change, not only when Mom flips, so moving between two Mom pages
        /// resets DismissedSignupWarning again.
        /// </summary>
        public void OnMomChanged()
        {
            if (this.Mom == true)
            {
                this.PastaWindowsUpgradeViewModel.DismissedSignupWarning = false;
            }
        }

        /// <summary>
        /// True on the Done page or when ShowWelcomeBackground holds.
        /// </summary>
        public bool Finished
        {
            get { return this.PastaDone || this.ShowWelcomeBackground; }
        }

        /// <summary>
        /// Like OnMomChanged, this runs on every Page change and resets the child's
        /// DismissedSignupWarning whenever the new page counts as finished.
        /// </summary>
        public void OnFinishedChanged()
        {
            if (this.Finished == true)
            {
                this.PastaWindowsUpgradeViewModel.DismissedSignupWarning = false;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _pastaActive;
        /// <summary>
        /// DoActivate sets it to true before sending, and the next snapshot overwrites it from
        /// pasta.State.
        /// </summary>
        public bool PastaActive
        {
            get { return this._pastaActive; }
            private set
            {
                if (this._pastaActive != value) { this._pastaActive = value; this.Changed("PastaActive"); }
            }
        }

        public bool NetworkError
        {
            get { return this.PrivateNetworkError; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _privateNetworkError;
        /// <summary>
        /// Set from pasta.State in each processed snapshot. A change may open or close the popup
        /// through OnPrivateNetworkErrorChanged.
        /// </summary>
        private bool PrivateNetworkError
        {
            get { return this._privateNetworkError; }
            set
            {
                if (this._privateNetworkError != value) { this._privateNetworkError = value; this.Changed("NetworkError"); this.OnPrivateNetworkErrorChanged(); this.Changed("PrivateNetworkError"); }
            }
        }
        /// <summary>
        /// Once the user has pressed the email command, the popup follows NetworkError in both
        /// directions: it opens when an error starts and closes when the error ends. Before that
        /// press, state changes leave the popup alone.
        /// </summary>
        public void OnPrivateNetworkErrorChanged()
        {
            if (this._anyUserInteractions)
            {
                this.ShowNetworkErrorPopup = this.NetworkError;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _showNetworkErrorPopup;
        /// <summary>
        /// The setter is public so the view can close the popup.
        /// </summary>
        public bool ShowNetworkErrorPopup
        {
            get { return this._showNetworkErrorPopup; }
            set
            {
                if (this._showNetworkErrorPopup != value) { this._showNetworkErrorPopup = value; this.Changed("ShowNetworkErrorPopup"); }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _activationCode;
        public string ActivationCode
        {
            get { return this._activationCode; }
            set
            {
                // OnActivationCodeChanged runs before Changed and may start an activation request.
                if (string.Equals(this._activationCode, value, StringComparison.Ordinal) == false) { this._activationCode = value; this.OnActivationCodeChanged(); this.Changed("ActivationCode"); }
            }
        }
        /// <summary>
        /// First clears a current IncorrectCode error, then submits automatically once exactly six
        /// characters are present. For example, typing the fifth character does nothing, and the
        /// sixth starts DoActivate.
        /// </summary>
        public async void OnActivationCodeChanged()
        {
            await ResetError(ProvisioningPastaError.IncorrectCode);
            if (this.ActivationCode.Length == 6)
            {
                await DoActivate(this.ActivationCode);
            }
        }
        /// <summary>
        /// Latched true by CheckIfABLoginPage when state reports CanRejoinMom, and cleared when the
        /// page is Done or Welcome.
        /// </summary>
        private bool _postMomCall = false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _canRejoinMom;
        public bool CanRejoinMom
        {
            get { return this._canRejoinMom; }
            set
            {
                if (this._canRejoinMom != value) { this._canRejoinMom = value; this.Changed("CanRejoinMom"); }
            }
        }

        /// <summary>
        /// Sends a clear request only when the given error is the current one. PrivateUserError
        /// itself is not changed here; it changes only in ConsumeStateImpl.
        /// </summary>
        async Task ResetError(ProvisioningPastaError error)
        {
            if (this.PrivateUserError == error)
            {
                await this._ecapiEndpointInterface.PastaClearError(this.Page, error, true);
            }
        }

        public JoinConferenceViewModel JoinConferenceViewModel { get; }
        public JoinConferenceErrorViewModel JoinConferenceErrorViewModel { get; }

        /// <summary>
        /// Creates the endpoint wrapper and the child view models before subscribing to events. The
        /// AB signup test request is queued on the current dispatcher, so it runs after the
        /// constructor returns, and only for English locales.
        /// </summary>
        public PastaViewModel(CyviVex.ECAPI.IEcapiClient client, Controller.Actions.IActionReceiver actionReceiver) : base(client, actionReceiver)
        {
            this._ecapiEndpointInterface = new EcapiEndpointInterface(client);
            this._actionReceiver = actionReceiver;


            this.JoinConferenceViewModel = new JoinConferenceViewModel(client, this);
            this.JoinConferenceErrorViewModel = new JoinConferenceErrorViewModel(this);
            this.PastaWindowsUpgradeViewModel = new PastaWindowsUpgradeViewModel(actionReceiver);

            // Keeps ShowProxySettings in step with capability updates for the life of this object.
            Capabilities.CapabilitiesChanged += this.Capabilities_CapabilitiesChanged;

            // The tick handler is attached once here. Starting and stopping the timer is left to
            // ShouldDismissWelcomeBanner.
            _timer.Tick += WelcomeTimerTick;

            if(this._languageAllowABSignupScreen)
            {
                Dispatcher.CurrentDispatcher.InvokeAsync(() => { return this.EcapiCompatabilityInitialisation(); });
            }
        }

        /// <summary>
        /// Fires about two seconds after ConsumeStateImpl arms the timer on the Welcome page. It
        /// asks to move past Welcome only if that page is still current. Setting the flag to false
        /// stops the timer, so each arming produces one tick.
        /// </summary>
        private async void WelcomeTimerTick(object sender, EventArgs e)
        {
            if (this.Page == ProvisioningPastaPage.Welcome)
            {
                await this._ecapiEndpointInterface.PastaNextPage(ProvisioningPastaPage.Welcome);
            }
            this.ShouldDismissWelcomeBanner = false;
        }

        /// <summary>
        /// These flags each compare UserError with one code and are re-read when PrivateUserError
        /// raises their names.
        /// </summary>
        public bool BreezeDisabled
        {
            get { return this.UserError == ProvisioningPastaError.BreezeDisabled; }
        }

        public bool AuthenticationTimedOut
        {
            get { return this.UserError == ProvisioningPastaError.AuthTimeout; }
        }

        public bool InternalError
        {
            get { return this.UserError == ProvisioningPastaError.Internal; }
        }

        public bool CodeIsWrong
        {
            get { return this.UserError == ProvisioningPastaError.IncorrectCode; }
        }

        public bool DuplicateOrg
        {
            get { return this.UserError == ProvisioningPastaError.DuplicateOrgName; }
        }

        public bool InvalidUserDetails
        {
            get { return this.UserError == ProvisioningPastaError.InvalidUserDetails; }
        }

        public bool InvalidEmail
        {
            get { return this.UserError == ProvisioningPastaError.InvalidEmail; }
        }

        // does the user need to enter a different email?
        public bool CanUseEmail
        {
            // False for the BreezeDisabled and Internal codes, and true for every other code.
            get { return this.UserError != ProvisioningPastaError.BreezeDisabled && this.UserError != ProvisioningPastaError.Internal; }
        }

        private void UpdateOrgDomain()
        {
            if (string.IsNullOrEmpty(this.Username))
            {
                return;
            }
            string[] emailSplit = this.Username.Split('@');
            string orgDomain = emailSplit[emailSplit.Length - 1];
            this.OrgDomain = orgDomain.ToLower();
        }

        public ICommand SendFeedbackCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new SendFeedbackAction());
                });
            }
        }

        /// <summary>
        /// Posts a ShutdownAction; this class does no other cleanup.
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new ShutdownAction());
                });
            }
        }

        /// <summary>
        /// Marks the first user interaction, so later network error changes can show the popup.
        /// With a network error present, it shows the popup and sends nothing. Otherwise it sends
        /// Username, derives OrgDomain from it and clears any old code.
        /// </summary>
        public ICommand PastaEmailCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    this._anyUserInteractions = true;
                    if (this.PrivateNetworkError == true)
                    {
                        this.ShowNetworkErrorPopup = true;
                        return;
                    }
                    await this._ecapiEndpointInterface.PastaEmail(this.Username);
                    UpdateOrgDomain();
                    this.ActivationCode = string.Empty;
                });
            }
        }

        public ICommand PastaResendEmailCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // The time is recorded before the request is awaited, so a failed send still
                    // blocks the next attempt. For example, a press at 0s sends, a press at 4s is
                    // ignored silently, and a press at 10s is allowed because now equals the
                    // limit.
                    DateTime now = DateTime.UtcNow;
                    if (now < this._nextSendEmailAllowed)
                    {
                        return;
                    }
                    this._nextSendEmailAllowed = now + new TimeSpan(0, 0, 10);        // only allow to send an email every ten seconds

                    await this._ecapiEndpointInterface.PastaResendEmail();
                    this.ActivationCode = string.Empty;
                    this.ShowEmailHelp = false;
                });
            }
        }

        /// <summary>
        /// Shared by automatic six-character submission and PastaActivateCommand. The network error
        /// check matches the other request commands.
        /// </summary>
        private async Task DoActivate(string arg)
        {
            if (this.PrivateNetworkError == true)
            {
                this.ShowNetworkErrorPopup = true;
                return;
            }
            this.PastaActive = true;

            await this._ecapiEndpointInterface.PastaActivate(arg);
        }

        /// <summary>
        /// Expects a TextBox as parameter and activates with its Text, not with ActivationCode; any
        /// other parameter type makes the cast throw.
        /// </summary>
        public ICommand PastaActivateCommand
        {
            get
            {
                return new AsyncCommand(async arg =>
                {
                    var code = (TextBox)arg;
                    await DoActivate(code.Text);
                });
            }
        }

        /// <summary>
        /// Sends both names trimmed of surrounding whitespace.
        /// </summary>
        public ICommand PastaNewUserCommand
        {
            get
            {
                return new AsyncCommand(async arg =>
                {
                    if (this.PrivateNetworkError == true)
                    {
                        this.ShowNetworkErrorPopup = true;
                        return;
                    }
                    await this._ecapiEndpointInterface.PastaNewUser(this.FirstName.Trim(), this.SecondName.Trim());
                });
            }
        }

        /// <summary>
        /// Trims the organization name but sends OrgDomain as stored, which UpdateOrgDomain
        /// lowercases.
        /// </summary>
        public ICommand PastaNewOrgCommand
        {
            get
            {
                return new AsyncCommand(async arg =>
                {
                    if (this.PrivateNetworkError == true)
                    {
                        this.ShowNetworkErrorPopup = true;
                        return;
                    }
                    await this._ecapiEndpointInterface.PastaNewOrg(this.OrgName.Trim(), this.OrgDomain);
                });
            }
        }

        /// <summary>
        /// Sends the trimmed phone number, without checking CanProceedOnPhonePage.
        /// </summary>
        public ICommand PastaSetPhoneNumberCommand
        {
            get
            {
                return new AsyncCommand(async arg =>
                {
                    if (this.PrivateNetworkError == true)
                    {
                        this.ShowNetworkErrorPopup = true;
                        return;
                    }
                    await this._ecapiEndpointInterface.PastaSetPhoneNumber(this.PhoneNumber.Trim());
                });
            }
        }

        /// <summary>
        /// Runs AddUserToList first, so a valid address still in the text box is sent too. A copy
        /// of Emails is sent, so later list edits do not affect the request.
        /// </summary>
        public ICommand PastaInviteCommand
        {
            get
            {
                return new AsyncCommand(async arg =>
                {
                    //auto add the user left in the textbox if a valid email
                    this.AddUserToList.Execute(null);
                    await this._ecapiEndpointInterface.PastaInviteUsers(new List<string>(Emails));
                });
            }
        }

        /// <summary>
        /// Asks the endpoint to reset the flow; the page change arrives with the next snapshot.
        /// </summary>
        public ICommand PastaForgetEmailCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await this._ecapiEndpointInterface.PastaReset();
                });
            }
        }

        /// <summary>
        /// The command parameter must be a bool, because the unboxing cast throws on anything else.
        /// </summary>
        public ICommand PastaShowEmailHelpCommand
        {
            get
            {
                return new BasicCommand(arg =>
                {
                    bool show = (bool)arg;
                    this.ShowEmailHelp = show;
                });
            }
        }

        public ICommand AddUserToList
        {   
            get
            {
                return new BasicCommand(_ =>
                {
                    string email = this.Invitees?.Trim();
                    if (string.IsNullOrEmpty(email))
                    {
                        return;
                    }
                    if (this.Emails.Contains(email) == true)
                    {
                        //received duplicate - don't add, but reset
                        this.Invitees = "";
                        return;
                    }

                    string[] atCharacter = email.Split('@');
                    if (atCharacter.Length != 2)
                    {
                        return;
                    }
                    string[] dotCharacter = atCharacter[1].Split('.');
                    if (dotCharacter.Length < 2)
                    {
                        return;
                    }

                    this.Emails.Add(email);
                    this.Invitees = "";
                });
            }
        }

        /// <summary>
        /// Removes the address given as parameter. An address not in the list leaves it unchanged.
        /// </summary>
        public ICommand RemoveUserFromList
        {
            get
            {
                return new BasicCommand(email =>
                {
                    this.Emails.Remove((string)email);
                });
            }
        }

        /// <summary>
        /// Advances from GuestWarning explicitly, because the local Page shows Email while the
        /// guest warning is displayed.
        /// </summary>
        public ICommand PastaConfirmGuestUserCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await this._ecapiEndpointInterface.PastaNextPage(ProvisioningPastaPage.GuestWarning);
                });
            }
        }

        /// <summary>
        /// Passes the current page so the endpoint knows which step to leave, and hides the email
        /// help.
        /// </summary>
        public ICommand PastaNextPageCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await this._ecapiEndpointInterface.PastaNextPage(this.Page);
                    this.ShowEmailHelp = false;
                });
            }
        }

        /// <summary>
        /// Same pattern as the next-page command, in the backward direction.
        /// </summary>
        public ICommand PastaBackCommand
        {
            get
            {
                return new AsyncCommand(async arg =>
                {
                    await this._ecapiEndpointInterface.PastaBack(this.Page);
                    this.ShowEmailHelp = false;
                });
            }
        }

        /// <summary>
        /// The parameter must be a ProvisioningPastaError. Dismissing BreezeDisabled empties
        /// Username, which also clears the code through OnUsernameChanged. Dismissing IncorrectCode
        /// empties the code, which runs OnActivationCodeChanged before the explicit clear request
        /// below.
        /// </summary>
        public ICommand PastaDismissErrorCommand
        {
            get
            {
                return new AsyncCommand(async error =>
                {
                    ProvisioningPastaError perror = (ProvisioningPastaError)error;
                    if (perror == ProvisioningPastaError.BreezeDisabled)
                    {
                        this.Username = string.Empty;
                    }
                    if (perror == ProvisioningPastaError.IncorrectCode)
                    {
                        this.ActivationCode = string.Empty;
                    }
                    await this._ecapiEndpointInterface.PastaClearError(this.Page, perror, true);  // remove error for current page
                });
            }
        }

        /// <summary>
        /// Asks the endpoint to clear the keychain error. The text disappears when a snapshot
        /// arrives with an empty KeychainError.
        /// </summary>
        public ICommand PastaDismissKeychainErrorCommand
        {
            get
            {
                return new AsyncCommand(async error =>
                {
                    await this._ecapiEndpointInterface.KeychainErrorClear();
                });
            }
        }

        /// <summary>
        /// Asks to rejoin. CanRejoinMom is refreshed from the next snapshot.
        /// </summary>
        public ICommand PastaRejoinMom
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await this._ecapiEndpointInterface.PastaRejoinMom();
                });
            }
        }

        /// <summary>
        /// Opens the shared link.
        /// </summary>
        public ICommand LearnMoreCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await ProcessSpawner.OpenLink("PASTA learn more", PastaViewModel._cyvivexURL, true, false);
                });
            }
        }

        /// <summary>
        /// Opens the proxy settings window through an AppWindowAction; the button is bound to
        /// ShowProxySettings.
        /// </summary>
        public ICommand ShowProxySettingsCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await this.Post(new AppWindowAction { Window = AppWindowType.ProxySettings, Show = true });
                });
            }
        }

    /// <summary>
    /// Two-second delay before the Welcome page is advanced. It is started and stopped only through
    /// ShouldDismissWelcomeBanner.
    /// </summary>
    private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
    
    /// <summary>
    /// Called at the start of ConsumeStateImpl, before Page takes the new snapshot's value, so the
    /// Done and Welcome checks see the previous page. For example, a snapshot with CanRejoinMom
    /// true on the Email page latches _postMomCall and, in English, shows the AB page, and a later
    /// Done page clears the latch.
    /// </summary>
    private void CheckIfABLoginPage(PastaState pasta)
    {
        if(pasta.CanRejoinMom == true) this._postMomCall = true;
        if(this.Page == ProvisioningPastaPage.Done || this.Page == ProvisioningPastaPage.Welcome) this._postMomCall = false;

        this.PrivateShowABSignupPage = this._languageAllowABSignupScreen == true && this._postMomCall == true && this.Page != ProvisioningPastaPage.Done && this.Page != ProvisioningPastaPage.Welcome;

        // The variant changes only when the snapshot carries an ABTest; otherwise the previous
        // variant remains.
        if (pasta.ABTest != null)
        {
            this.PrivateVariant = pasta.ABTest.Variant;
        }
    }

        /// <summary>
        /// Requests the AB signup test from the endpoint. Its variant comes back in pasta.ABTest
        /// and is read in CheckIfABLoginPage.
        /// </summary>
        private async Task EcapiCompatabilityInitialisation()
        {
            await _ecapiEndpointInterface.PastaABSignUpTest();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _shouldDismissWelcomeBanner;
        /// <summary>
        /// True arms the timer and false stops it. Because the setter ignores equal values,
        /// repeated Welcome snapshots do not restart the two-second delay.
        /// </summary>
        private bool ShouldDismissWelcomeBanner
        {
            get { return this._shouldDismissWelcomeBanner; }
            set
            {
                if (this._shouldDismissWelcomeBanner != value) { this._shouldDismissWelcomeBanner = value; this.OnShouldDismissWelcomeBannerChanged(); this.Changed("ShouldDismissWelcomeBanner"); }
            }
        }
        /// <summary>
        /// Maps the flag directly onto the timer's running state.
        /// </summary>
        public void OnShouldDismissWelcomeBannerChanged()
        {
            if (this.ShouldDismissWelcomeBanner == true)
            {
                this._timer.Start();
            }
            else
            {
                this._timer.Stop();
            }
        }

        /// <summary>
        /// Processes the provisioning and setup parts only when a counter has advanced, and the
        /// account part only when the account counter has advanced. The Version is copied on every
        /// call. Within the first block the order matters: saved values are restored, the page is
        /// set, the page-specific resets run, and server values override last.
        /// </summary>
        protected override async Task ConsumeStateImpl(State state)
        {
            var prov = state.Provisioning;
            // Either counter advancing is enough to reprocess the whole block. For example,
            // prov.Counter 5 with Counter 5 but Setup.Counter 3 against _setupCounter 2 still runs
            // everything.
            if (prov.Counter > this.Counter || state.Setup.Counter > this._setupCounter)
            {
                CheckIfABLoginPage(state.Provisioning.Pasta);

                // A missing progress becomes 0, which OnUpgradeProgressChanged copies into
                // ProgressValue.
                UpgradeProgress = state.Setup.UpgradeProgress.GetValueOrDefault();
                UpgradeStatus = state.Setup.UpgradeStatus;

                var pasta = prov.Pasta;

                PromptedEmail = pasta.PromptedEmail;
                OldUsername = prov.OldUsername;

                // This test uses the Page from the previous snapshot. On Starting, the local
                // Username is written back into PromptedEmail. On other non-Email pages, the
                // prompted address becomes both Username and OldUsername. On the Email page the
                // user's typing is left alone.
                if (string.IsNullOrEmpty(PromptedEmail) == false)
                {
                    if (this.Page != ProvisioningPastaPage.Email)
                    {
                        if (this.Page == ProvisioningPastaPage.Starting)
                        {
                            this.PromptedEmail = this.Username;
                        }
                        else
                        {
                            this.Username = PromptedEmail;
                            OldUsername = PromptedEmail;
                        }
                    }
                }
                // Each restore from a saved value fills a field only when it is empty, so text the
                // user has already entered is not overwritten.
                if (string.IsNullOrEmpty(OldUsername) == false && string.IsNullOrEmpty(Username))
                {
                    Username = OldUsername;
                }
                if (string.IsNullOrEmpty(pasta.OldFirstName) == false && string.IsNullOrEmpty(FirstName))
                {
                    FirstName = pasta.OldFirstName;
                }
                if (string.IsNullOrEmpty(pasta.OldSecondName) == false && string.IsNullOrEmpty(SecondName))
                {
                    SecondName = pasta.OldSecondName;
                }

                if (string.IsNullOrEmpty(pasta.OldPhoneNumber) == false && string.IsNullOrEmpty(PhoneNumber))
                {
                    PhoneNumber = pasta.OldPhoneNumber;
                }

                // An empty organization name prefers the previously entered name over the
                // suggested one.
                if (string.IsNullOrEmpty(this.OrgName))
                {
                    if (string.IsNullOrEmpty(pasta.OldOrgName) == false)
                    {
                        this.OrgName = pasta.OldOrgName;
                    }
                    else if (string.IsNullOrEmpty(pasta.SuggestedOrgName) == false)
                    {
                        this.OrgName = pasta.SuggestedOrgName;
                    }
                }

                // GuestWarning is shown as the Email page with WarningGuest set, which is why
                // PastaConfirmGuestUserCommand names GuestWarning explicitly.
                if (pasta.Page == ProvisioningPastaPage.GuestWarning)
                {
                    Page = ProvisioningPastaPage.Email;
                    WarningGuest = true;
                }
                else
                {
                    Page = pasta.Page;
                    WarningGuest = false;
                }

                // A null UserError leaves the current error in place. Only a newer counter
                // replaces it.
                if (pasta.UserError != null && pasta.UserError.Counter > this._errorCounter)
                {
                    PrivateUserError = pasta.UserError.ErrorCode;
                    this._errorCounter = pasta.UserError.Counter;
                }

                // Both flags come from the same status, so at most one of them is true.
                PastaActive = (pasta.State == ProvisioningPastaNetworkStatus.Active);
                PrivateNetworkError = (pasta.State == ProvisioningPastaNetworkStatus.Error);

                PhoneNumberRequired = pasta.PhoneNumberRequired;

                CanRejoinMom = pasta.CanRejoinMom;

                // Runs after Page is set and after the restores above, so on the Email and
                // Starting pages every form field restored from state is wiped again. Clearing the
                // names and the organization name also runs their error-reset handlers.
                switch (Page)
                {
                    case ProvisioningPastaPage.Email:
                    case ProvisioningPastaPage.Starting:
                        this.FirstName = string.Empty;
                        this.SecondName = string.Empty;
                        this.OrgName = string.Empty;
                        this.PhoneNumber = string.Empty;
                        this.Invitees = string.Empty;
                        this.Emails.Clear();
                        break;
                    // Arms the two-second timer that advances past Welcome.
                    case ProvisioningPastaPage.Welcome:
                        this.ShouldDismissWelcomeBanner = true;
                        break;
                    case ProvisioningPastaPage.Incompatible:
                        // Downloading and Starting share the upgrading texts, Restarting has no
                        // description, and any other status clears both keys.
                        switch (state.Setup.UpgradeStatus)
                        {
                            case ECAPIUpgradeStatus.Downloading:
                            case ECAPIUpgradeStatus.Starting:
                                this.StatusL10nKey = "login_incompatibleVersion_upgrading";
                                this.DescriptionL10nKey = "login_incompatibleVersion_upgrading_description";
                                break;
                            case ECAPIUpgradeStatus.Restarting:
                                this.StatusL10nKey = "login_incompatibleVersion_restarting";
                                this.DescriptionL10nKey = string.Empty;
                                break;
                            case ECAPIUpgradeStatus.WaitingForRetry:
                                this.StatusL10nKey = "login_incompatibleVersion_upgradeWaiting";
                                this.DescriptionL10nKey = "login_incompatibleVersion_upgradeWaiting_description";
                                break;
                            default:
                                this.StatusL10nKey = string.Empty;
                                this.DescriptionL10nKey = string.Empty;
                                break;
                        }
                        break;
                }

                // Outside the Email page the server's username wins over local text, and the
                // domain is derived from it. On the Email page, the user's edit is kept.
                if (this.Page != ProvisioningPastaPage.Email)
                {
                    if (string.IsNullOrEmpty(prov.Username) == false)
                    {
                        this.Username = prov.Username;
                        UpdateOrgDomain();
                    }
                }

                // A server organization name overrides everything above, including the clear on
                // the Email and Starting pages.
                if (string.IsNullOrEmpty(prov.OrgName) == false)
                {
                    this.OrgName = prov.OrgName;
                }

                if (string.IsNullOrEmpty(state.Setup.KeychainError) == false)
                {
                    this.KeychainError = L10niseDirectly("desktop_cannotRetrieveCredentials_text", new object[] { state.Setup.KeychainError });
                }
                else
                {
                    this.KeychainError = null;
                }

                // The counters are stored only after the whole block has been applied, so a
                // snapshot that throws part way will be processed again.
                Counter = prov.Counter;
                this._setupCounter = state.Setup.Counter;
            }

            // Account data has its own counter and is handled independently of the provisioning
            // checks above.
            if (state.Account.Counter > this._accountCounter)
            {
                AvatarViewModel = AvatarController.Get(state.Account.Avatar);
                FullName = state.Account.DisplayName;

                this._accountCounter = state.Account.Counter;
            }

            // Copied on every call, whether or not any counter advanced.
            Version = state.Version.Version;
        }

        /// <summary>
        /// Opens the same link as LearnMoreCommand, under a different label.
        /// </summary>
        public ICommand OpenHomepageCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await ProcessSpawner.OpenLink("SL homepage", PastaViewModel._cyvivexURL, true, false);
                });
            }
        }

        /// <summary>
        /// Shows the join conference popup through a ChangePopupAction.
        /// </summary>
        public ICommand OpenJoinConferencePopupCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await this.Post(new ChangePopupAction { Popup = Breeze2Popup.JoinConference, Visible = true });
                });
            }
        }

        /// <summary>
        /// Copies only the selected text of the TextBox passed as parameter. Any other parameter is
        /// ignored.
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                return new BasicCommand(sender =>
                {
                    var textBox = sender as TextBox;
                    if (textBox == null)
                    {
                        return;
                    }
                    ClipboardHelpers.SetText(textBox.SelectedText);
                });
            }
        }
    }
}
