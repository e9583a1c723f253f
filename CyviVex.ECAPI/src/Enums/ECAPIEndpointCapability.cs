/*
 * Endpoint capability identifiers as sparse integer values rather than bit flags.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIEndpointCapability : int
    {
        Im, /* Instant messaging */
        Attachments,
        /// <summary>
        /// ManageConferences is fixed at 3, so no member has value 2; casting 2 yields an unnamed
        /// value.
        /// </summary>
        ManageConferences = 3,
        /// <summary>
        /// Jumps to 9, leaving 4 to 8 unnamed; CyvivexSense after it becomes 10.
        /// </summary>
        EnhancedDesktopSharingWindows = 9,
        CyvivexSense,
        /// <summary>
        /// Fixed at 13, so 11 and 12 are unnamed.
        /// </summary>
        AppShareContentIntoMeetings = 13,
        /// <summary>
        /// Fixed at 17; every later member counts up from here, ending with
        /// PCAudioSharingNotSupported at 46, so inserting a member shifts all that follow.
        /// </summary>
        ShareIntoRoom = 17,
        InMeetingChatV2,
        IncludeAudioInContent,
        MobileAppParticipantManagement,
        VirtualBackgrounds,
        EnableAppInviteEmailsV2,
        InAppMeetingScheduling,
        MessageReplies,
        MessageForwarding,
        AppShowFutureMeetingsV1,
        AppMarkChatUnreadV1,
        EnableConnectCalendarV1,
        EnableSupportArchivingOfChats,
        EnableCyvivexUserFeedbackV1,
        EnableAppReviewPromptV1,
        EnableCrossOrgInvitesV1,
        EnableAppConnectCalendarV2Google,
        EnableAppMobileDeviceRotateHintV1,
        EnableCrossOrgGroupsV1,
        EnableDisplayContactsInApp,
        EnableAppMeetingInviteCopy,
        EnableDisplaySuggestedContactsOnTodayTabV1,
        EnableBlockIndividualUserImsV1,
        EnableAppDisplayUpgradeLicenceMessageV1,
        EnableAppAutoDownloadMediaV1,
        EnableTalkingWhilstMutedWarningV1,
        EnableBroadcastingSettingsForChatGroupsV1,
        EnableIosEditProfileV1,
        EnableAppStartChatsFromInMeetingV1,
        PCAudioSharingNotSupported,
    }
}
