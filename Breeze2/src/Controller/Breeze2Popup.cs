/*
 * Enumerates the popups the app can show; IModal implementations report one of these through their
 * Popup property, with ZIndex ordering several open instances.
 */
namespace Breeze2.Controller {
    public enum Breeze2Popup {
        /// <summary>
        /// Values are implicit, starting at 0 for Invitation, so inserting or reordering members
        /// renumbers every later one.
        /// </summary>
        Invitation,
        ConfirmLogout,
        NewChat,
        NewGroup,
        CropAvatar,
        JoinGroup,
        GenericAttachmentError,
        SpecificAttachmentError,
        DNDTimePicker,
        WallpaperChooser,
        JoinConference,
        SpeedTest,
        HighResAvatar,
        InvalidHomeBackgroundImage,
        ShareEnded,
        ShareIntoMeeting,
        CallReplace,
        JoinConferenceError,
        ForwardMessage,
        ConnectCalendar,
        ConnectCalendarTip,
        WindowsUpgradeWarning,
        AddXOrgGroupMember,
        AddXOrgGroupMemberError,
        InviteXOrgGroupMember,
        AlreadyInvitedXOrgGroupMember,
        ShareConferenceInvite,
        LeaveGroup,
        BlockUser,
        FreemiumMeetingTimedOutUpgradeOffer
    }
}
