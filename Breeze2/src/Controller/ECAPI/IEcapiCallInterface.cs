using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiCallInterface {
        /// <summary>
        /// Answer an incoming call offer.
        /// </summary>
        /// <param name="callId">The <c>callId</c> from the <see cref="CallOffered">CallOffered</see> event.</param>
        Task Answer(string callId);

        Task Ignore(string callId);

        Task Reject(string callId);

        Task Hold(string callId);

        Task Resume(string callId);

        /// <summary>
        /// email is optional and defaults to null.
        /// </summary>
        Task PreMeetingJoin(string callId, bool phoneAudioMode, string displayName, string email = null);

        /// <summary>
        /// hide defaults to false.
        /// </summary>
        Task Hangup(string callId, bool hide = false);
        Task HangupAndAnswer(string toAnswer);

        /// <summary>
        /// A null muted toggles the current state. true or false sets it outright.
        /// </summary>
        Task ToggleAudioMute(bool? muted = null);

        /// <summary>
        /// A null muted toggles the current video state. true or false sets it outright.
        /// </summary>
        Task ToggleVideoMute(bool? muted = null);
        Task SelectCamera(string id);
        Task SelectMicrophone(string id);
        Task SelectSpeaker(string id);

        /// <summary>
        /// Dial a call by phone number, sip? or ECMN?
        /// </summary>
        /// <param name="number">An ECAPINumber with Number, Desc and Type</param>
        /// <param name="hangupAll">Determines if other calls should be hung up
        /// </param>
        /// <returns>null, currently</returns>
        Task<int?> DialNumber(ECAPINumber number, CallType type, bool hangupAll = false);
        /// <summary>
        /// Like DialNumber but by user uid. Passing hangupAll as true ends the other calls first.
        /// </summary>
        Task<int?> DialUserUid(string userUid, CallType type, bool hangupAll = false);
        Task<int?> DialUri(string uri, bool hangupAll = false);

        /// <summary>
        /// Dial a call by meeting GUID
        /// </summary>
        /// <param name="hangupAll">Determines if other calls should be hung up
        /// </param>
        /// <returns>Will return null if hangupAll is true.
        /// Otherwise, return conversation index in the entity list, or 0 if the call was a conference or does not have a corresponding conversation.</returns>
        Task<int?> DialConference(string id, CallType type, bool hangupAll = false);
        Task<int?> DialConferenceDN(string dn, CallType type, bool hangupAll = false);
        Task DialDigits(string digits);


        /// <summary>
        /// index picks a member within the conversation given by convId.
        /// </summary>
        Task<int?> DialMember(string convId, int index, CallType type, bool hangupAll = false);
        Task<int?> DialVVM();
        Task ChangeMailboxGreeting();

        Task ShareScreen();
        /// <summary>
        /// Shares one window, or one monitor by its handle, in the call. share_pc turns the
        /// sharing on and off, so StopContentSharing sends it again while sharing.
        /// </summary>
        Task ShareWindowHandle(string callId, System.IntPtr handle);
        Task ShareScreenId(string callId, System.IntPtr id);
        Task StopContentSharing(string callId);
        Task StartRecording(string callId);
        Task StopRecording(string callId);

        Task StartTransfer(string callId);
        Task CompleteTransfer(string callId);
        Task CreateConference(string callId);
        Task AddToConference(string callId);
        Task AddNewParticipant(string callId);
        Task MuteParticipant(string callId, long partId);
        Task UnmuteParticipant(string callId, long partId);
        Task KickParticipant(string callId, long partId);
        Task LockConference(string callId, bool locked);
        Task EndConference(string callId);

        Task PromoteParticipant(string callId, long partId);
        Task DemoteParticipant(string callId, long partId);

        /// <summary>
        /// Mute/unmute all conference participants
        /// </summary>
        Task MuteAll(string callId, bool mute);

        /// <summary>
        /// Change the layout of a meeting
        /// </summary>
        Task ChangeLayout(ConferenceLayoutEVSIP layout);

        Task<ConferenceDialInfo> ConferenceDialInfo(string callId);
        Task ConferenceEnsureDialInfo(string callId);
        Task SetPhoneAudioMode(string callId, bool phoneAudioMode);
        Task RaiseHand(string callId);
        /// <summary>
        /// partId is nullable. Leaving it null lowers the hand without naming a participant.
        /// </summary>
        Task LowerHand(string callId, long? partId = null);
        Task<ConferenceInviteOptions> ConferenceInviteOptions(string callId);
        /// <summary>
        /// quality is the user's rating of the call, as an int.
        /// </summary>
        Task QualityFeedback(string callId, int quality);

        Task ReportScreensInfo(int width, int height);
        Task InternalLayout(string display);
        Task<EcapiResponse<string>> LookupMeeting(string target);
        Task DialLookupMeeting(string blob, bool hangupAll = false);
        Task<List<StreamStats>> GetStats();

        Task RecoupHostLicenceRequest(string callId);

        // For rare cases where it is useful to control whether we share audio from our media player
        Task SetPCAudioSharing(bool enabled);

        /// <summary>
        /// changeSeq asks only for changes after that sequence number.
        /// </summary>
        Task<ParticipantChangeResponse> ParticipantChanges(string callId, long changeSeq);
    }
}
