using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Root of a full state update. Every section marked Always must be present or the whole parse
    /// fails. Notifications is the only optional section.
    /// </summary>
    public class State
    {
        /// <summary>
        /// This is a field, not a property, but JsonProperty still binds it.
        /// </summary>
        [JsonProperty("cloud_contacts", Required = Required.Always)]
        public SuggestedContactsStateSection SuggestedContacts;

        /// <summary>
        /// Top-level counter for the whole state. Each section also carries its own counter through
        /// StateSection.
        /// </summary>
        [JsonProperty("counter", Required = Required.Always)]
        public long Counter { get; set; }

        [JsonProperty("im", Required = Required.Always)]
        public ImStateSection Im { get; set; }

        [JsonProperty("calls", Required = Required.Always)]
        public CallStateSection Calls { get; set; }

        [JsonProperty("setup", Required = Required.Always)]
        public SetupStateSection Setup { get; set; }

        [JsonProperty("provisioning", Required = Required.Always)]
        public ProvisioningStateSection Provisioning { get; set; }

        [JsonProperty("account", Required = Required.Always)]
        public AccountStateSection Account { get; set; }

        [JsonProperty("endpoint", Required = Required.Always)]
        public EndpointStateSection Endpoint { get; set; }

        [JsonProperty("device_selection", Required = Required.Always)]
        public DeviceSelectionStateSection DeviceSelection { get; set; }

        [JsonProperty("scheduled_conferences", Required = Required.Always)]
        public ConferencesStateSection Conferences { get; set; }

        [JsonProperty("audio", Required = Required.Always)]
        public AudioStateSection Audio { get; set; }

        [JsonProperty("video", Required = Required.Always)]
        public VideoStateSection Video { get; set; }

        [JsonProperty("version", Required = Required.Always)]
        public VersionStateSection Version { get; set; }

        [JsonProperty("notifications")]
        public NotificationsStateSection Notifications { get; set; }

        [JsonProperty("options", Required = Required.Always)]
        public OptionsStateSection Options { get; set; }

        [JsonProperty("debug", Required = Required.Always)]
        public DebugStateSection Debug { get; set; }
    }

    // Common base for all state updates
    public class StateSection : LogDifferently
    {
        /// <summary>
        /// Per-section counter, so a client can tell whether a single section has changed since it
        /// last saw it.
        /// </summary>
        [JsonProperty("counter")]
        public long Counter { get; set; }

        public override string LogString => $"counter: {Counter}";
    }

    public class ImStateSectionSummary
    {
        /// <summary>
        ///     Search sequence of the latest update for the search of this entry type.
        /// </summary>
        [JsonProperty("search_sequence")]
        public long SearchSequence { get; set; }

        /// <summary>
        ///     Badge count (unread conversations or unacklowledged notifications)
        ///     for this entry type. We provide the count here even though technically we could
        ///     work it out from the search result, so that if clients want to save bandwidth by
        ///     not having to retrieve searches frequently then they can still efficiently update
        ///     alerts (this only needs to change when the badge count needs to change).
        /// </summary>
        [JsonProperty("badge_count")]
        public long BadgeCount { get; set; }

        /// <summary>
        ///     Is this stateless summary actually initialised
        /// </summary>
        [JsonProperty("initialised")]
        public bool Initialised { get; set; }

        /// <summary>
        ///     Whether or not the search results are fully retrieved and know the total
        /// </summary>
        [JsonProperty("total_entries")]
        public int? TotalEntries { get; set; }
    }

    /// <summary>
    /// The log string holds only the count of results, never their contents. For example,
    /// "searchSeq: 7, 12 results, not initialised".
    /// </summary>
    public class ImSearchResultsWrapper<T> : ImStateSectionSummary, ILogDifferently
    {
        /// <summary>
        /// Virtual so that subclasses can attach a typed converter to the same "results" key.
        /// </summary>
        [JsonProperty("results", Required = Required.Always)] public virtual List<T> Results { get; set; }
        public string LogString =>
            $"searchSeq: {SearchSequence}, {Results?.Count.ToString() ?? "null"} results{(Initialised ? "" : ", not initialised")}";
    }

    public class ImCannedSearchResult : ImSearchResultsWrapper<ConversationSearchItem>
    {
        /// <summary>
        /// The attributes are restated on the override so the converter applies. Required is
        /// repeated so a missing results list still fails.
        /// </summary>
        [JsonProperty("results", Required = Required.Always)]
        [JsonConverter(typeof(Converters.TypedSearchItemConverter<ConversationSearchItem>))]
        public override List<ConversationSearchItem> Results { get; set; }
    }

    public class ImRecentCallsSearchResult : ImSearchResultsWrapper<RecentCallSearchItem>
    {
        [JsonProperty("results", Required = Required.Always)]
        [JsonConverter(typeof(Converters.TypedSearchItemConverter<RecentCallSearchItem>))]
        public override List<RecentCallSearchItem> Results { get; set; }
    }

    public class ImAvatarsSection : ILogDifferently
    {
        /// <summary>
        ///     An incrementing version stamp.
        ///     When this changes the device needs to re-download the Avatars file.
        /// </summary>
        [JsonProperty("change_sequence")]
        public long ChangeSeq { get; set; }

        public string LogString => $"avatars: {ChangeSeq}";
    }

    public class ImStateSection : StateSection
    {
        [JsonProperty("search_sequence", Required = Required.Always)]
        public long SearchSequence { get; set; }

        /// <summary>
        ///     Summary and recent message history for active chat Conversations.
        /// </summary>
        [JsonProperty("conversations", Required = Required.Always)]
        public List<ConversationState> Conversations { get; set; }

        /// <summary>
        ///     Avatar information. When present, get the Avatars file from Config or "past" Console.
        ///     This won't be present in the very first update of a fresh signin, or when explicitly unavailable.
        /// </summary>
        [JsonProperty("avatars")]
        public ImAvatarsSection Avatars { get; set; }

        /// <summary>
        ///     Results of all "canned searches" appear here.
        /// </summary>
        [JsonProperty("searches")]
        [JsonConverter(typeof(ImStateSectionSummaryConverter))]
        public Dictionary<ImCannedSearchType, ImStateSectionSummary> Searches { get; set; }

        /// <summary>
        /// Conversations is required, so Count is safe after a successful parse. Avatars is
        /// optional and is logged only when present.
        /// </summary>
        public override string LogString => $"search_sequence: {SearchSequence}, counter: {Counter}, {Conversations.Count} conversations{(Avatars != null ? $", {Avatars.LogString}" : "")}";
    }

    public class CallStateSection : StateSection
    {
        [JsonProperty("active_call")]
        public string Active { get; set; }

        [JsonProperty("list", Required = Required.Always)]
        public List<Call> Calls { get; set; }

        /// <summary>
        /// Calls is required, so Count is never read from a null list after deserialisation.
        /// </summary>
        public override string LogString => $"counter: {Counter}, {Calls.Count} calls";
    }

    /// <summary>
    ///     Parameters for proxy service.
    /// </summary>
    public class ProxySettingsSection
    {
        /// <summary>
        ///     Whether a proxy should be used. If this is false, a proxy service may be discovered anyway.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        ///     Host to connect to as a proxy.
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        ///     Port to connect to as a proxy.
        /// </summary>
        [JsonProperty("port")]
        public int Port { get; set; }

        /// <summary>
        ///     Whether basic or NTLM authentication should be performed.
        /// </summary>
        [JsonProperty("auth_type")]
        public ProxyAuthType AuthType { get; set; }

        /// <summary>
        ///     Key identifying credentials to store in the keychain/keystore.
        /// </summary>
        [JsonProperty("credentials_id")]
        public string CredentialsId { get; set; }
    }

    /// <summary>
    ///     Status of proxy connection.
    /// </summary>
    public class ProxyStatusSection
    {
        [JsonProperty("result")]
        public Enums.ECAPIProxyStatus Result { get; set; }

        /// <summary>
        ///     Whether the detected service supports basic authentication.
        /// </summary>
        [JsonProperty("basic_auth_supported")]
        public bool BasicAuthSupported { get; set; }

        /// <summary>
        ///     Whether the detected service supports NTLM authentication.
        /// </summary>
        [JsonProperty("ntlm_auth_supported")]
        public bool NtlmAuthSupported { get; set; }

        [JsonProperty("broken_proxy_configured")]
        public bool BrokenProxyConfigured { get; set; }

        [JsonProperty("ignoring_configured_proxy")]
        public bool IgnoringConfiguredProxy { get; set; }
    }

    /// <summary>
    ///     Proxy settings for access to remote systems.
    /// </summary>
    public class ProxyContextSection
    {
        /// <summary>
        ///     Whether this platform supports proxies.
        /// </summary>
        [JsonProperty("supported")]
        public bool Supported { get; set; }

        [JsonProperty("settings")]
        public ProxySettingsSection Settings { get; set; }

        [JsonProperty("status")]
        public ProxyStatusSection Status { get; set; }
    }

    /// <summary>
    ///     Setup context section.
    /// </summary>
    public class SetupStateSection : StateSection
    {
        /// <summary>
        ///     Upgrade variant to retrieve.
        /// </summary>
        [JsonProperty("upgrade")] public Enums.ECAPIUpgrade Upgrade;

        /// <summary>
        /// Upgrade and UpgradeStatus are fields, and they fall back to the enum default when
        /// absent.
        /// </summary>
        [JsonProperty("upgrade_status")] public Enums.ECAPIUpgradeStatus UpgradeStatus;

        /// <summary>
        ///     True if the app has connected to EVSIP directly (through the provisioning process).
        /// </summary>
        [JsonProperty("evsip_connected", Required = Required.Always)]
        public bool EvsipConnected { get; set; }

        /// <summary>
        ///     Setup status in the upgrade flow.
        /// </summary>
        [JsonProperty("status", Required = Required.Always)]
        public int Status { get; set; }

        /// <summary>
        ///     Progress of an ongoing upgrade, as a signed 8.8 integer.
        /// </summary>
        [JsonProperty("upgrade_progress")]
        public int? UpgradeProgress { get; set; }

        /// <summary>
        ///     Proxy settings and status.
        /// </summary>
        [JsonProperty("proxy")]
        public ProxyContextSection Proxy { get; set; }

        /// <summary>
        ///     An error message passed back from Host Agent (mostly for Android, where writing to the keyring is async).
        /// </summary>
        [JsonProperty("keychain_error")]
        public string KeychainError { get; set; }
    }

    public class PastaUserErrorSection : StateSection
    {
        [JsonProperty("error")]
        public Enums.ProvisioningPastaError ErrorCode { get; set; }
    }

    public class PastaState : LogDifferently
    {
        [JsonProperty("page")]
        public Enums.ProvisioningPastaPage Page { get; set; }

        [JsonProperty("user_error")]
        public PastaUserErrorSection UserError { get; set; }

        [JsonProperty("network_status")]
        public Enums.ProvisioningPastaNetworkStatus State { get; set; }

        [JsonProperty("phone_number_required")]
        public bool PhoneNumberRequired { get; set; }

        /// <summary>
        /// Logs only codes and flags, leaving out names, the phone number and the email held below.
        /// UserError is optional, so the code is left empty when it is absent.
        /// </summary>
        public override string LogString =>
            $"page: {Page}, code: {UserError?.ErrorCode}, state: {State}, mobile: {PhoneNumberRequired}";

        /// <summary>
        ///     Last previously used values, for clever Android autofill
        /// </summary>
        [JsonProperty("old_first_name")]
        public string OldFirstName { get; set; }

        [JsonProperty("old_second_name")]
        public string OldSecondName { get; set; }

        [JsonProperty("old_phone_number")]
        public string OldPhoneNumber { get; set; }

        [JsonProperty("old_org_name")]
        public string OldOrgName { get; set; }

        /// <summary>
        ///     Whether we have a MOM username to rejoin an existing org (devices only currently)
        /// </summary>
        [JsonProperty("can_rejoin_mom")]
        public bool CanRejoinMom { get; set; }

        /// <summary>
        ///     Whether the user can actually launch the app, or if it's just downloadable.
        ///     Only ever useful on web, iOS & android will always be set to LAUNCHABLE
        ///     Older Hosts don't provide this field, and none of the "non-web" clients need it.
        /// </summary>
        [JsonProperty("launch_status")]
        public Enums.ProvisioningLaunchStatus LaunchStatus { get; set; }
        
        /// <summary>
        /// A b test that we are running for sign up for quick win #1018
        /// </summary>
        [JsonProperty("a_b_test")]
        public ABSignUpTest ABTest { get; set; }

        /// <summary>
        /// The email we prompt to for a slick user
        /// </summary>
        [JsonProperty("prompted_email")]
        public string PromptedEmail { get; set; }

        /// <summary>
        /// A suggested org name to use in the SUG modal without us having to parse an email
        /// </summary>
        [JsonProperty("suggested_org_name")]
        public string SuggestedOrgName { get; set; }
    }

    /// <summary>
    /// Contains which test slot the user is on, and what arm of that they take
    /// </summary>
    public class ABSignUpTest : PastaState
    {
        [JsonProperty("test")]
        public int Test { get; set; }

        [JsonProperty("variant")]
        public int Variant { get; set; }

        /// <summary>
        /// Should we ask them for an email address?
        /// </summary>
        [JsonProperty("prompt_for_email")]
        public bool PromptForEmail { get; set; }
    }

    /// <summary>
    ///     Provisioning context section.
    /// </summary>
    public class ProvisioningStateSection : StateSection
    {
        /// <summary>
        ///     Provisioning specific state
        /// </summary>
        [JsonProperty("pasta", Required = Required.Always)]
        public PastaState Pasta { get; set; }

        /// <summary>
        ///     Current provisioning status (what it's doing right now).
        /// </summary>
        [JsonProperty("status", Required = Required.Always)]
        public ProvisioningStatus Status { get; set; }

        /// <summary>
        ///     Why the provisioning is starting
        /// </summary>
        [JsonProperty("active_reason", DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(ProvisioningActiveReason.Unknown)]
        public ProvisioningActiveReason ActiveReason { get; set; }

        /// <summary>
        ///     The username being provisioned.
        /// </summary>
        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        ///     The username currently provisioned (probably gone by now).
        /// </summary>
        [JsonProperty("old_username")]
        public string OldUsername { get; set; }

        /// <summary>
        ///     The org name for the username
        /// </summary>
        [JsonProperty("org_name")]
        public string OrgName { get; set; }

        /// <summary>
        ///     Any error response from provisioning.
        /// </summary>
        [JsonProperty("error")]
        public Enums.ProvisioningError Error { get; set; }
    }

    /// <summary>
    /// Both values are required, so a quota object missing either one fails the parse.
    /// </summary>
    public class StorageQuota
    {
        [JsonProperty("total", Required = Required.Always)]
        public long Total { get; set; }

        [JsonProperty("available", Required = Required.Always)]
        public long Available { get; set; }
    }

    public class StorageDetails
    {
        /// <summary>
        ///     Information about the used/total quota in the org
        /// </summary>
        [JsonProperty("org")]
        public StorageQuota Org { get; set; }

        /// <summary>
        ///     Information about the used/total quota for the user
        /// </summary>
        [JsonProperty("user")]
        public StorageQuota User { get; set; }

        /// <summary>
        ///     How much space the user has actually used
        /// </summary>
        [JsonProperty("user_used")]
        public long UserUsed { get; set; }
    }

    public class HostDetails
    {
        /// <summary>
        ///     What licence does the host have
        /// </summary>
        [JsonProperty("licence_type")]
        public Enums.ECAPIHostLicenceType LicenceType { get; set; }

        /// <summary>
        ///     Does this host have a management email that is set?
        /// </summary>
        [JsonProperty("has_management_email")]
        public bool HasManagementEmail { get; set; }

        /// <summary>
        ///     Incase we have a management email, what is it?
        /// </summary>
        [JsonProperty("management_email")]
        public string ManagementEmail { get; set; }
    }

    public class StoragePlan
    {
        /// <summary>
        ///     The name of the whole plan the user is on
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        ///     The details of the storage qualities of the plan the user is on
        /// </summary>
        [JsonProperty("storage")]
        public StorageDetails Storage { get; set; }

        /// <summary>
        ///     Users who have reservations on a host are all on a host storage
        ///     planw hereby each reservation is worth a certain quota
        /// </summary>
        [JsonProperty("is_host")]
        public bool IsHost { get; set; }

        [JsonProperty("host")]
        public HostDetails Host { get; set; }

        /// <summary>
        ///     Billing might override this to false if for instance they are already engaged with a paying org
        /// </summary>
        [JsonProperty("offer_upgrade")]
        public bool OfferUpgrade { get; set; }

        /// <summary>
        ///     What the user should see in the billing portal
        /// </summary>
        [JsonProperty("billing_name")]
        public string PlanBillingName { get; set; }

        /// <summary>
        ///     Can the user change their plan and details through the BSP or does the client have to just show it?
        /// </summary>
        [JsonProperty("can_manage_billing")]
        public bool CanManageBilling { get; set; }

        /// <summary>
        ///     If the user's plan isn't managed at all, can they upgrade to a plan that allows access to the BSP?
        /// </summary>
        [JsonProperty("can_upgrade_billing")]
        public bool CanUpgradeBilling { get; set; }

        [JsonProperty("show_basic_lozenge")]
        public bool ShowBasicLozenge { get; set; }
    }

    public class OrgDetails
    {
        /// <summary>
        ///     Name of the org the user is in
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        ///     If this user is a guest they don't get access to AA portals that actually manage thier org (plans match etc)
        /// </summary>
        [JsonProperty("guest")]
        public bool IsGuest { get; set; }

        /// <summary>
        ///     The amount of provisioned users in the org
        /// </summary>
        [JsonProperty("user_count")]
        public int? UserCount { get; set; }
    }

    public class QuotaLinks
    {
        /// <summary>
        ///     Link to the billing portal with the user's plan list page on if they can manage
        ///     their billing, else link to the website's person page
        /// </summary>
        [JsonProperty("plans")]
        public string Plans { get; set; }

        /// <summary>
        ///     Link to the billing portal with the user's upgrade page on if they can upgrade
        ///     to one that'll let them manage billing, else link to the website's person page
        /// </summary>
        [JsonProperty("upgrade")]
        public string Upgrade { get; set; }
    }

    public class DNDStateSection
    {
        [JsonProperty("supported", Required = Required.Always)]
        public bool Supported { get; set; }

        /// <summary>
        /// Whether DND is turned on. False if not supported.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// When DND is enabled this specifies the end of the current session
        /// as a UTC timestamp, or null if no end date.
        /// </summary>
        [JsonProperty("end")]
        public long? EndTime { get; set; }
    }

    public class IntegrationStatus
    {
        /// <summary>
        /// If the MOM user is linked to an integration account through:
        /// - Console web
        /// - an integration app
        /// 
        /// This will be "LINKED", else NOT_LINKED, else UNKNOWN if the status hasn't been determined yet.
        /// </summary>
        [JsonProperty("status")]
        public Enums.ECAPIIntegrationStatus Status { get; set; }

        /// <summary>
        /// Any error response relating to the Status field. 
        /// Will eventually use this field to return get calendar list failures.
        /// </summary>
        [JsonProperty("network_status")]
        public Enums.ECAPIIntegrationNetworkStatus NetworkStatus { get; set; }
    }

    public class Integrations
    {
        [JsonProperty("google")]
        public IntegrationStatus Google { get; set; }

        [JsonProperty("microsoft")]
        public IntegrationStatus Microsoft { get; set; }
    }

    /// <summary>
    ///     Account context section.
    /// </summary>
    public class AccountStateSection : StateSection
    {
        /// <summary>
        ///     Username, on user's report. Empty if not provisioned.
        /// </summary>
        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        ///     Stateless UID within Network, zero if not provisioned.
        /// </summary>
        [JsonProperty("user_uid")]
        public string UserUid { get; set; }

        /// <summary>
        ///     Current user avatar on main account, or empty if no avatar is available.
        /// </summary>
        [JsonProperty("avatar")]
        public ImAvatar Avatar { get; set; }

        /// <summary>
        ///     Display name of the currently logged in user.
        /// </summary>
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// If their org has the conference scheduling feature turned off
        /// then this will be false. In this case, the user will not see the
        /// conference branding at the top of the chat page or the
        /// scheduled conferences tab from the conferences page.
        /// </summary>
        [JsonProperty("can_manage_conferences")]
        public bool CanManageConferences { get; set; }

        [JsonProperty("numbers")]
        public List<ECAPINumber> Numbers { get; set; }

        [JsonProperty("org")]
        public OrgDetails Org { get; set; }

        [JsonProperty("plan")]
        public StoragePlan Plan { get; set; }

        [JsonProperty("links")]
        public QuotaLinks Links { get; set; }

        /// <summary>
        ///     Whether DND is coming from the cloud (account) or locally (endpoint).
        /// </summary>
        [JsonProperty("dnd")]
        public DNDStateSection DND { get; set; }

        [JsonProperty("user_active")]
        public Enums.PhoneStatus UserActive { get; set; }

        [JsonProperty("im_presence")]
        public Enums.ECAPIImPresence ImPresence { get; set; }

        /// <summary>
        /// Set to false was planned to hide the web UI until the app was released (args)
        /// Left in as it might be useful in the future
        /// </summary>
        [JsonProperty("can_record_voicemail_greeting")]
        public bool CanRecordVoicemailGreeting { get; set; }

        [JsonProperty("integrations")]
        public Integrations Integrations { get; set; }

        /// <summary>
        /// Which app banner should we show to a non-mobile user right now? One that they haven't
        /// responded to. If this message is not present use the VMT-default.
        /// </summary>
        [JsonProperty("app_prompt")]
        public Enums.ECAPIAppBanner AppPrompt { get; set; }
    }
}
