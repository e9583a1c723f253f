/*
 * Declares the integer enumerations the ECAPI client uses for audio devices, authentication
 * outcomes, contacts, attachments, calls and conferences. A member without an explicit value takes
 * its number from declaration order, starting at 0. Reordering or inserting members therefore
 * changes the integer of every member after them. Many enums end in Max, which then equals the
 * number of members before it. Several [Flags] mask enums have a companion bit-index enum whose
 * member n matches the mask value 1 << n.
 */
using System;
namespace CyviVex.ECAPI.Enums
{
	public enum AudioOutputDevice
	{
		/// <summary>
		/// AudioOutputDeviceNull is 0, so a default-initialised field of this type reads as Null.
		/// The devices run from BuiltIn 1 to Controller 5.
		/// </summary>
		AudioOutputDeviceNull,
		AudioOutputDeviceBuiltIn,
		AudioOutputDeviceLineOut,
		AudioOutputDeviceHdmi,
		AudioOutputDeviceUsb,
		AudioOutputDeviceController,
	}

	public enum AudioInputDevice
	{
		/// <summary>
		/// Same layout as AudioOutputDevice: Null is 0, then BuiltIn 1, LineIn 2,
		/// CyvivexMicrophones 3, Usb 4 and Controller 5.
		/// </summary>
		AudioInputDeviceNull,
		AudioInputDeviceBuiltIn,
		AudioInputDeviceLineIn,
		AudioInputDeviceCyvivexMicrophones,
		AudioInputDeviceUsb,
		AudioInputDeviceController,
	}

	// AuthStatus
	public enum AuthStatus
	{
		/// <summary>
		/// None is 0 and Max is 24, one past AllowedAsXorg at 23. Allowing outcomes such as Success
		/// 3, AllowedByNonce 4 and AllowedByDn 22 are interleaved with refusals, so they cannot be
		/// picked out by a numeric range.
		/// </summary>
		None,
		ChallengePassword,
		ChallengePin,
		Success,
		AllowedByNonce,
		AllowedImplicitly,
		MissingAuthId,
		NotConfigured,
		BadActivationNonce,
		BadAuthenticationId,
		BadChallengeResponse,
		ChallengeTimeout,
		ForcedLogout,
		NotPermittedOnThisInterface,
		InconsistentCredentials,
		FirmwareOutOfDate,
		EvsipVersionIncompatible,
		SystemBusy,
		TooManyDevicesAttached,
		ChallengePending,
		DeviceDisabled,
		BadToken,
		AllowedByDn,
		AllowedAsXorg,
		Max,
	}

	/// <summary>
	/// Four layouts, SpeakerWithStrip 0 to SpeakerOnly 3, with Max 4 as the count.
	/// </summary>
	public enum ConferenceLayoutEVSIP
	{
		SpeakerWithStrip,
		EqualPanes,
		LargeSpeaker,
		SpeakerOnly,
		Max,
	}

	// ContactAvatarType
	public enum ContactAvatarType
	{
		Default,
		SlUploaded,
	}

	// ContactType
	public enum ContactType
	{
		None,
		Global,
		Personal,
		Recent,
		Favourite,
		Omni,
		RecentEmail,
		ImConversation,
		ImDuologue,
		ImGroupWithActiveMembership,
		ImGroupWithInactiveMembership,
		ImJoinableGroup,
		GlobalImCapable,
		GlobalMeetingRoom,
		GlobalNotImCapable,
		Dialstring,
		Favourited,
		NotFavourited,
		/// <summary>
		/// ImUnused1 holds value 18. Removing it would shift GlobalPermanentConference and every
		/// later member down by one.
		/// </summary>
		ImUnused1,
		GlobalPermanentConference,
		ImMember,
		ImString,
		ImArchivedConversation,
		ImNotArchivedConversation,
		ImDuologueWithActiveUser,
		ImDuologueWithInactiveUser,
		ImDuologueWithPossiblyImCapable,
		ImDuologueWithNotImCapable,
		ImBlockedConversation,
		ImNotBlockedConversation,
		ImConversationCanSendMessages,
		ImConversationCanNotSendMessages,
		/// <summary>
		/// Max equals 32, the number of members before it.
		/// </summary>
		Max,
	}

	// ContactEntityType
	public enum ContactEntityType
	{
		User,
		Pstn,
		Room,
		ImGroup,
		Other,
		Unknown,
		Directory,
		DialhintPstn,
		DialhintOther,
		PersonalContact,
		Conference,
		DialhintConference,
		Unregistered,
		DialhintDuologue,
		UserAnonymousOrg,
		UserDisabledOrDeleted,
		/// <summary>
		/// Max is 16, one past UserDisabledOrDeleted at 15.
		/// </summary>
		Max,
	}

	// ContactField
	public enum ContactField
	{
		/// <summary>
		/// ContactField shares names with ContactMatchReasonBits but not their numbers: Name is 7
		/// here and 1 there. Convert between the two by name, not by casting.
		/// </summary>
		ImConversationDescriptionTrunc,
		ImConversationDescription,
		ImMessagePreview,
		ImUnreadMessageCount,
		ImConversationTitle,
		ImLastActivity,
		ImFavouriteStatus,
		Name,
		CompanyName,
		Email,
		Cloud,
		NumberInternal,
		NumberExternal,
		NumberHome,
		NumberWork,
		NumberMobile,
		Visibility,
		Presence,
		Miscellaneous,
		NumberPreferred,
		ImOwnState,
		Max,
	}

	// ContactAdminStatus
	public enum ContactAdminStatus
	{
		ContactIsNotOrgAdmin,
		ContactIsOrgAdmin,
	}

	// ContactLicenceType
	public enum ContactLicenceType
	{
		NamedHost,
		FloatingHost,
		NoneInHostOrg,
		NoneInNonHostOrg,
	}

	// ContactMatchReason
	[Flags]
		public enum ContactMatchReason : Int32
	{
		/// <summary>
		/// Each member is a single bit whose position equals the same-named member of
		/// ContactMatchReasonBits: None is bit 0 (0x01), Name bit 1 (0x02), ImConversationTitle bit
		/// 10 (0x400) and Max bit 11 (0x800). Because None is 0x01 rather than 0, a value with no
		/// bits set has no named member.
		/// </summary>
		None                = 0x01,
		Name                = 0x02,
		CompanyName         = 0x04,
		Email               = 0x08,
		Cloud               = 0x10,
		NumberInternal      = 0x20,
		NumberExternal      = 0x40,
		NumberHome          = 0x80,
		NumberWork          = 0x100,
		NumberMobile        = 0x200,
		ImConversationTitle = 0x400,
		Max                 = 0x800,
	}

	// ContactMatchReasonBits
	public enum ContactMatchReasonBits
	{
		/// <summary>
		/// Bit indexes for ContactMatchReason, for example 1 &lt;&lt; (int)Name gives 0x02 and 1
		/// &lt;&lt; (int)NumberWork gives 0x100.
		/// </summary>
		None,
		Name,
		CompanyName,
		Email,
		Cloud,
		NumberInternal,
		NumberExternal,
		NumberHome,
		NumberWork,
		NumberMobile,
		ImConversationTitle,
		Max,
	}

	// ContactsSortOrder
	public enum ContactsSortOrder
	{
		None,
		FirstLast,
		LastFirst,
		MostRecentFirst,
		Alphabetical,
		Max,
	}

	// ECAPIAddToGroupError
	public enum ECAPIAddToGroupError
	{
		Success,
		NotFederated,
		MaxActiveMemberCountReached,
		MaxMemberCountReached,
		Generic,
	}

	// ECAPIAdjuctUpgradeType
	public enum ECAPIAdjuctUpgradeType
	{
		None,
		/// <summary>
		/// Values are not consecutive: None 0, UpgradingRoomSystem 3, UpgradingIrwell 4 by implicit
		/// increment, and UpgradingRsiab 7. A member inserted after UpgradingRoomSystem would
		/// change UpgradingIrwell's value.
		/// </summary>
		UpgradingRoomSystem = 3,
		UpgradingIrwell,
		UpgradingRsiab = 7,
	}

	// ECAPIAdjuctUpgradeStatus
	public enum ECAPIAdjuctUpgradeStatus
	{
		None,
		Upgrading,
		Delay,
		Restarting,
		Error,
	}

	// ECAPIAppBanner
	public enum ECAPIAppBanner
	{
		/// <summary>
		/// Values are explicit and consecutive from 0, so Max 5 is also the member count.
		/// </summary>
		None = 0,
		MobileAdvertisement = 1,
		InternalFeedbackForm = 2,
		ExternalReview = 3,
		Upgrade = 4,
		Max = 5
	}

	// ECAPIAttachmentState
		public enum ECAPIAttachmentState : Int32
	{
		/// <summary>
		/// Upload states occupy 0 to 7 and download states 8 to 13. UploadCopying 14 and
		/// DownloadVirusScanning to DownloadInfected (15 to 17) follow them, so neither direction
		/// forms a single numeric range.
		/// </summary>
		UploadPending,
		UploadInProgress,
		UploadCancelled,
		UploadCompleted,
		UploadQuotaExceeded,
		UploadForbidden,
		UploadFileTooLarge,
		UploadFileNotFound,
		DownloadAvailable,
		DownloadPending,
		DownloadInProgress,
		DownloadCompleted,
		DownloadDeleted,
		DownloadForbidden,
		UploadCopying,
		DownloadVirusScanning,
		DownloadBlockedByPolicy,
		DownloadInfected,
	}

	// ECAPIAudioError
	public enum ECAPIAudioError
	{
		None,
		NoMic,
		NoSpk,
		FailedToOpenMic,
		FailedToOpenSpk,
		FailedToOpen,
		MicMuted,
		SpkMuted,
		MicGainTooHigh,
		MicClipping,
		SpeakingWhileMuted,
		MicPermissionDenied,
		MicPermissionDeniedKaspersky,
	}

	// ECAPIAudioRecordingState
	public enum ECAPIAudioRecordingState
	{
		Idle,
		Recording,
		Gathering,
		Uploading,
		Disabled,
	}

	// ECAPICallClassification
	public enum ECAPICallClassification
	{
		Regular,
		Conference,
		ConsultationConference,
		ConsultationTransfer,
		ConferenceTownHall,
	}

	// ECAPICallEndedReason
	public enum ECAPICallEndedReason
	{
		None,
		Normal,
		LocalDisconnect,
		RemoteDisconnect,
		Denied,
		Unavailable,
		Busy,
		Rejected,
		NoAnswer,
		NoMedia,
		NeverConnected,
		LaunchFailed,
		MeetNowError,
		FreemiumTimeout,
		SharingTokenLost,
		CantStartShare,
		MeetingEnded,
		HostRecoupedLicence,
	}

	// ECAPICallHangupPolicy
	public enum ECAPICallHangupPolicy
	{
		CallHangupPolicyHangup,
		CallHangupPolicyOfferEndMeeting,
		CallHangupPolicyOfferEndMeetingHostOrg,
	}

	// ECAPICallLobby
	public enum ECAPICallLobby
	{
		CallLobbyNone,
		CallLobbyWait,
		CallLobbyWaitOrganiser,
		CallLobbyWaitPresenter,
		CallLobbyLocked,
		CallLobbyOverageHost,
		CallLobbyOverageOrg,
		CallLobbyOverageUser,
		CallLobbyRecoupingHostLicence,
		CallLobbyFull,
	}

	// ECAPICallState
		public enum ECAPICallState
	{
		/// <summary>
		/// Ended is 6. StateReceiverAsync counts a call as alive whenever its state is anything
		/// other than Ended.
		/// </summary>
		Inactive,
		Dialling,
		Waiting,
		Ringing,
		InCall,
		OnHold,
		Ended,
		WaitingToConnect,
		PreMeeting,
		PreMeetingJoining,
		FeedbackRequested,
		FeedbackDone,
		Lobby,
		WaitingToShare,
		Reconnecting,
	}

	// ECAPIChatWallpaper
	public enum ECAPIChatWallpaper
	{
		None,
		Cyvivex,
	}

	// ECAPICobClientState
	public enum ECAPICobClientState
	{
		Unknown,
		NoDongle,
		DongleInitialising,
		HostDisconnected,
		HostUpgrading,
		HostAttached,
		HostRunning,
	}

	// ECAPIConferenceListMode
	public enum ECAPIConferenceListMode
	{
		TodayTab,
		MeetingsTab,
	}

	// AttachedDeviceLocation
		public enum AttachedDeviceLocation : Int32
	{
		AttachedDeviceLocationPhone,
		AttachedDeviceLocationAdjunct,
	}

	// CODEC_CAPABILITY
	[Flags]
		public enum CODEC_CAPABILITY : Int32
	{
		/// <summary>
		/// CodecCapabilityNull has no initializer and is first, so it is 0, the empty mask. Every
		/// other member is 1 &lt;&lt; n for n from 0 to 7.
		/// </summary>
		CodecCapabilityNull,
		CodecCapabilityVideoH264EncodeRequireNonInterleaved     = 1 << 0,
		CodecCapabilityAudioRequireSymmetricalCodecs            = 1 << 1,
		CodecCapabilityNoSimultaneousVideoAndContentSend        = 1 << 2,
		CodecCapabilityAudioDtmfInEvsip                         = 1 << 3,
		CodecCapabilityEncoderSupportsCroppingRectangles        = 1 << 4,
		CodecCapabilityAes256Gcm                                = 1 << 5,
		CodecCapabilityDecoderSupportsIntraRefresh              = 1 << 6,
		CodecCapabilityDecoderSupportsVideoShowErroneousFrames  = 1 << 7,
	}

	public enum CodecCapabilityBit
	{
		/// <summary>
		/// Shift counts for CODEC_CAPABILITY: Aes256Gcm is 5, and 1 &lt;&lt; 5 = 0x20 equals
		/// CodecCapabilityAes256Gcm.
		/// </summary>
		CodecCapabilityBitVideoH264EncodeRequireNonInterleaved      = 0,
		CodecCapabilityBitAudioRequireSymmetricalCodecs             = 1,
		CodecCapabilityBitNoSimultaneousVideoAndContentSend         = 2,
		CodecCapabilityBitAudioDtmfInEvsip                          = 3,
		CodecCapabilityBitEncoderSupportsCroppingRectangles         = 4,
		CodecCapabilityBitAes256Gcm                                 = 5,
		CodecCapabilityBitDecoderSupportsIntraRefresh               = 6,
		CodecCapabilityBitDecoderSupportsVideoShowErroneousFrames   = 7,
	}

	// CallConfState
		public enum CallConfState : Int32
	{
		/// <summary>
		/// Null 0 and None 1 are distinct members, and a default-initialised value is Null. Max is
		/// 14.
		/// </summary>
		Null,
		None,
		Conference,
		Muted,
		Left,
		Transfer,
		ConferenceWaitOrganiser,
		ConferenceWaitPresenter,
		ConferenceWait,
		ConferenceLocked,
		ConferenceOverageOrg,
		ConferenceOverageUser,
		ConferenceOverageHost,
		ConferenceFull,
		Max,
	}

	// CallDialRequestSource
		public enum CallDialRequestSource : Int32
	{
		CallDialRequestSourceUnknown,
		CallDialRequestSourceHomeScreen,
		CallDialRequestSourceMeetingDetails,
		CallDialRequestSourceSkinnyLauncher,
		CallDialRequestSourceSigninMeetingId,
		CallDialRequestSourceManuallyTyped,
		CallDialRequestSourceDeepLink,
		CallDialRequestSourceLinkMom,
		CallDialRequestSourceLinkSignedIn,
		CallDialRequestSourceMeetingIdMom,
		CallDialRequestSourceMeetingIdSignedIn,
		CallDialRequestSourceReconnectAfterDisconnect,
		CallDialRequestSourceMax,
	}

	// CallFeatureAvailability
		public enum CallFeatureAvailability : Int32
	{
		AvailabilityUnknown,
		NotAvailable,
		Available,
		Enabled,
		Likely,
		Hidden,
		Enabling,
		Max,
	}

	// CallLayout
		public enum CallLayout : Int32
	{
		CallLayoutVideo,
		CallLayoutRemoteContent,
		CallLayoutLocalContent,
		CallLayoutMax,
	}

	// CallLocalRendering
	[Flags]
		public enum CallLocalRendering : Int32
	{
		/// <summary>
		/// Null 0 is the empty mask. Mute, Recording and PolicingState are bits 0 to 2, and Max
		/// 0x08 is bit 3, matching CallLocalRenderingBitMax at 3.
		/// </summary>
		Null        = 0x00,
		Mute        = 0x01,
		Recording   = 0x02,
		PolicingState = 0x04,
		Max         = 0x08,
	}

	// CallLocalRenderingBit
		public enum CallLocalRenderingBit : Int32
	{
		CallLocalRenderingBitMute,
		CallLocalRenderingBitRecording,
		CallLocalRenderingBitPolicingState,
		CallLocalRenderingBitMax,
	}

	// CallMode
		public enum CallMode : Int32
	{
		Unknown,
		AudioOnly,
		RoomContentReceiver,
		ContentReceiver,
		ContentSharer,
		Video,
	}

	// CallPermittedActionBit
		public enum CallPermittedActionBit : Int32
	{
		ActionBitForwardToVvm,
		ActionBitHold,
		ActionBitTransfer,
		ActionBitParticipateInConference,
		ActionBitStartContentSharing,
		ActionBitCreateNewCall,
		ActionBitAddParticipant,
		ActionBitMuteParticipants,
		ActionBitKickParticipants,
		ActionBitMakePresenters,
		ActionBitRaiseAndLowerHand,
		ActionBitLowerOtherHands,
		ActionBitMax,
	}

	// CallPermittedActions
	[Flags]
		public enum CallPermittedActions : Int32
	{
		/// <summary>
		/// Bit n of this mask matches member n of CallPermittedActionBit. For example, Hold is 1
		/// &lt;&lt; 1 = 0x0002 and LowerOtherHands is 1 &lt;&lt; 11 = 0x0800. ActionBitMax, 12, has
		/// no mask member.
		/// </summary>
		NoPermittedActions              = 0x0000,
		ForwardToVvm                    = 0x0001,
		Hold                            = 0x0002,
		Transfer                        = 0x0004,
		ParticipateInConference         = 0x0008,
		StartContentSharing             = 0x0010,
		CreateNewCall                   = 0x0020,
		AddParticipant                  = 0x0040,
		MuteParticipants                = 0x0080,
		KickParticipants                = 0x0100,
		MakePresenters                  = 0x0200,
		RaiseAndLowerHand               = 0x0400,
		LowerOtherHands                 = 0x0800,
	}

	// CallRole
		public enum CallRole : Int32
	{
		/// <summary>
		/// As in CallConfState, Null 0 and None 1 are separate members. Max is 4.
		/// </summary>
		Null,
		None,
		Presenter,
		Attendee,
		Max,
	}

	// CallStack
	public enum CallStack {
		None,
		Lync,
		Teams,
		Max,
	}

	// CallState
		public enum CallState : Int32
	{
		/// <summary>
		/// Null 0 is the default. The members from Failedd 8 through FailedKickedByUser 19 form one
		/// contiguous block before Max 20.
		/// </summary>
		Null,
		Offhook,
		Dialing,
		Waiting,
		Incall,
		Held,
		Ringing,
		Joining,
		Failedd,
		Failedu,
		Failedb,
		Failedr,
		Faileddis,
		FailedNoAnswer,
		FailedNoMedia,
		FailedPolicing,
		FailedSharingTokenLost,
		FailedHostRecoupedLicence,
		FailedEndedByUser,
		FailedKickedByUser,
		Max,
	}

	// CallType
		public enum CallType : Int32
	{
		Default,
		AudioOnly,
		ContentOnly,
		AudioAndContent,
		ContentRecvOnly,
		Max,
	}

	// ConferenceButtonId
		public enum ConferenceButtonId : Int32
	{
		ConferenceButtonLock,
		ConferenceButtonEnd,
		ConferenceButtonChimes,
		ConferenceButtonMuteAll,
		ConferenceButtonLayout,
		ConferenceButtonMax,
	}

	// ConferenceControlSet
		public enum ConferenceControlSet : Int32
	{
		None,
		ScheduledFull,
		ScheduledFullNoChimes,
		AdhocFull,
		LocalOnly,
		P2p,
		Max,
		/// <summary>
		/// PermanentOpen is declared after Max, so it takes 7 while Max is 6.
		/// </summary>
		PermanentOpen,
	}

	// DerwentRemoteControlOperation
		public enum DerwentRemoteControlOperation : Int32
	{
		Screenshot,
		Click,
		PageUp,
		PageDown,
		ScreenshotBmp,
	}

	// DiallingMode
		public enum DiallingMode : Int32
	{
		DiallingModeNumber,
		DiallingModeH323Ip,
	}

}
