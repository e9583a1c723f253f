/*
 * Declares the contracts between the ECAPI client and its callers, together with enums shared
 * across the library. IEcapiTransport and IEcapiRawTransport carry requests keyed by a Guid token:
 * the first returns typed EcapiResponse<T> results, the second raw strings. IEcapiClient works
 * with EcapiRequest objects, and IStateConsumer<T> is the callback that StateReceiverAsync invokes
 * with each snapshot.
 */
using System.Threading.Tasks;
using System;
using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Has the same single ConsumeState member as IStateConsumer&lt;T&gt;. StateReceiverAsync
    /// accepts only IStateConsumer&lt;State&gt;.
    /// </summary>
    public interface IStateReceiver<T>
    {
        /// <summary>
        /// Handle a state change. 
        /// </summary>
        Task ConsumeState(T state);
    }

    public enum ECAPILayout
    {
        Off,
        SelfView,
        Video,
        LocalPc,
        SharedPc,
        NoRemoteVideo,
        NoRemotePC,
        Debug,
        Filler,
        RemoteMute,
        NoRemoteBoth,
        ScheduledConference,
        ScheduledConferenceNow,
        Hidden,
        ConferenceVideo,
        Sleep,
    }

    public enum ECAPISearchType
    {
        Stub,
        Omni,
        Groups,
        IMableContacts,
        Callable,
        DirectoryCallable,
        ContentShareableTo,
        AttachmentShareableTo,
        IMableContactsAndCrossOrgHint,
        IMableContactsDirectory,
    }

    public interface IEcapiTransport
    {
        /// <summary>
        /// Start an asynchronous request.
        /// </summary>
        Task<EcapiResponse<T>> RequestAsync<T>(Guid token, object request, EcapiRequestOptions options = null);

        /// <summary>
        /// Takes a tag and a request string and returns a string result.
        /// </summary>
        Task<string> CefRequest(string tag, string request);
    }

    public interface IEcapiRawTransport
    {
        Task<string> RequestAsync(Guid token, string request);
    }

    /// <summary>
    /// The generic interface for an ECAPI client.
    /// </summary>
    public interface IEcapiClient
    {
        // no return message
        Task<Error> Request(EcapiRequest req, EcapiRequestOptions options = null, Guid? token = null);
        /// <summary>
        /// StateReceiverAsync reads Error and Response from the result and treats a null Response
        /// as a failed poll.
        /// </summary>
        Task<EcapiResponse<T>> Request<T>(EcapiRequest req, EcapiRequestOptions options = null, Guid? token = null);
    }

    public interface IStateConsumer<T>
    {
        /// <summary>
        /// Called concurrently with the other listeners, and RunOnce does not advance its stored
        /// state until every returned task completes.
        /// </summary>
        Task ConsumeState(T state);
    }

    public enum NumberType
    {
        /// <summary>
        /// Email is -1, so Unknown is 0 and Internal to Home run 1 to 5.
        /// </summary>
        Email = -1,
        Unknown,
        Internal,
        Cloud,
        Mobile,
        Work,
        Home,
    }

    /// <summary>
    /// StateReceiverAsync seeds one empty summary per member through Enum.GetValues, so a member
    /// added here is seeded automatically.
    /// </summary>
    public enum ImCannedSearchType
    {
        All,
        Favourites,
        NonFavourites,
        RecentCalls,
        Archived,
        Blocked,
    }

    public enum ProvisioningStatus
    {
        /// <summary>
        /// Values are explicit, and 2 has no member.
        /// </summary>
        Unknown = -1,
        Inactive = 0,
        Active = 1,
        Finished = 3,
        Quiesced = 4,
        AwaitingEmail = 5,
        AwaitingActivationCode = 6,
        AwaitingUserDetails = 7,
        AwaitingOrgDetails = 8,
    }

    public enum ProvisioningActiveReason
    {
        /// <summary>
        /// Unknown is -1 and RetrievingProxySettings is 0. The rest follow implicitly, ending with
        /// PastaSendingNewUserDetails at 15.
        /// </summary>
        Unknown = -1,
        RetrievingProxySettings = 0,
        ResolvingConfigServer,
        WaitingForResponse,
        ResolvingBorderController,
        DownloadingWhiteLabel,
        Restarting,
        Error,
        Other,
        Startup,
        Whitelabel,
        PastaStarting,
        PastaUsingCachedCredentials,
        PastaSignup,
        PastaResendingEmail,
        PastaActivating,
        PastaSendingNewUserDetails,
    }

    public enum VirtualBackgroundStatus
    {
        NotAllowed,
        Allowed,
        Enabled,
        Disabled,
        SanityCheckFailed
    }

    public enum VirtualBackgroundMode
    {
        Disabled,
        Blur,
        Image
    }

    public enum VirtualBackgroundContext
    {
        Startup,
        PreMeeting,
        DuringCall,
        OutsideCall,
        ShownFramerateWarning
    }

    public enum ConferenceReply
    {
        /// <summary>
        /// Declaration order gives Declined 0, None 1, Tentative 2 and Accepted 3.
        /// </summary>
        [JsonProperty("declined")]
        Declined,
        [JsonProperty("none")]
        None,
        [JsonProperty("tentative")]
        Tentative,
        [JsonProperty("accepted")]
        Accepted
    }

    public enum RepetitionDayWhat
    {
        /// <summary>
        /// Monday 0 to Sunday 6, then Weekday 7, Weekend 8 and Day 9.
        /// </summary>
        Monday = 0, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday, Weekday, Weekend, Day
    }

    public enum RepetitionDayWhich
    {
        /// <summary>
        /// First 0 to Fourth 3, then Last 4.
        /// </summary>
        First = 0, Second, Third, Fourth, Last
    }

    public enum RepetitionFrequency
    {
        [JsonProperty("daily")]
        Daily = 0,
        [JsonProperty("weekly")]
        Weekly = 1,
        [JsonProperty("monthly")]
        Monthly = 2,
        [JsonProperty("yearly")]
        Yearly = 3
    }

    public enum ProxyAuthType
    {
        None,
        Basic,
        Ntlm
    }
}
