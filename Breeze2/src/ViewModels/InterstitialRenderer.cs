/*
 * Turns member and call interstitial messages into localised text. It builds a string-table key
 * from the message type or call outcome, and from whether the subject or object member is the
 * current user. It then looks the key up through L10n, passing display names, titles, numbers or
 * durations as arguments. Member messages have a short preview form and a full form. RenderPreview
 * handles the types it knows with keys ending in _short and hands any other type to Render, which
 * returns an empty string for types it does not handle. Call messages are built the same way from
 * direction, outcome, media and external-number parts, with durations formatted by
 * PrettyPrintDuration.
 */
using System;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Controls.L10n;

namespace Breeze2.ViewModels
{
    /// <summary>
    /// This class takes bits of member interstitial message objects and
    /// turns them into strings.
    /// </summary>
    public static class InterstitialRenderer
    {
        /// <summary>
        /// Translate the supplied key, with the i18n prefix if it's
        /// specific to member interstitials
        /// </summary>
        private static string L(string t, params string[] v)
        {
            // Every interstitial key lives under this prefix, so L("joined_you", name) looks up
            // messages_interst_joined_you. Keys passed straight to L10n elsewhere in this class do
            // not get the prefix.
            var key = "messages_interst_"+t;
            return L10n.L10niseDirectly(key, v);
        }

        /// <summary>
        /// Format the member's name or lack thereof, nicely.
        /// </summary>
        private static string DisplayName(ImMemberBase imb)
        {
            // Members from another organisation have their name wrapped by the external-user
            // string. The == true check makes a null member fall through to the plain path.
            if (imb?.FromAnotherOrg == true)
            {
                return L10n.L10niseDirectly("messages_name_userExternal_append", imb.Name);
            }

            // A null member or a null name yields an empty string rather than null, so callers can
            // always pass the result as a format argument.
            return imb?.Name ?? "";
        }

        /// <summary>
        /// Return the user-facing text for the supplied interstitial
        /// </summary>
        public static string RenderPreview(MemberInterstitialMessage message,
            ImMemberBase subjectMember, ImMemberBase objectMember)
        {
            // Self flags are computed null-safely, so a missing member counts as not the current
            // user.
            var isSubjectSelf = subjectMember?.IsSelf == true;
            var isObjectSelf = objectMember?.IsSelf == true;
            // The _you suffix picks the first-person variant; for example, MemberJoined by the
            // current user becomes joined_you_short.
            var append = isSubjectSelf ? "_you" : "";
            var displayName = DisplayName(subjectMember);
            var otherDisplayName = DisplayName(objectMember);

            switch (message.Type)
            {
                case ImMessageType.MemberAdded:
                    // The actor being the current user is checked before the target, so if both
                    // are self the you_added form wins.
                    if (isSubjectSelf) return L("you_added_short", otherDisplayName);
                    if (isObjectSelf) return L("added_you_short", displayName);
                    return L("added_short", displayName, otherDisplayName);
                case ImMessageType.MemberJoined:
                    return L("joined" + append + "_short", displayName);
                case ImMessageType.MemberRemoved:
                    if (isSubjectSelf) return L("you_removed_short", otherDisplayName);
                    if (isObjectSelf) return L("removed_you_short", displayName);
                    return L("removed_short", displayName, otherDisplayName);
                case ImMessageType.MemberLeft:
                    return L("left" + append + "_short", displayName);
                // The old committed form takes no name argument, while ConversationCommitted below
                // passes the creator's name to the same key.
                case ImMessageType.ConversationCommittedOld:
                    return L("groupCreated" + append + "_short");
                case ImMessageType.ConversationCommitted:
                    return L("groupCreated" + append + "_short", displayName);
                case ImMessageType.TitleChanged:
                    return L("groupRenamed" + append + "_short", displayName);
                case ImMessageType.MakingPublic:
                    return L("madePublic_short");
                case ImMessageType.MakingPrivate:
                    return L("madePrivate_short");
                // Here the self check chooses between two unrelated keys rather than adding a
                // suffix, and neither short form takes an argument.
                case ImMessageType.GuestSignedIn:
                    if (isSubjectSelf) return L("inviteeJoined_short");
                    return L("invited_you_short");
                case ImMessageType.AlreadySignedUp:
                    if (isSubjectSelf) return L("inviteeExists_short");
                    return L("invitationForExistingInvitee_short");
                case ImMessageType.AvatarChanged:
                    if (isSubjectSelf)
                        return L("group_avatarChanged_you_short");
                    else
                        return L("group_avatarChanged_short", displayName);
                case ImMessageType.NewUserJoinedOrg:
                    if (isSubjectSelf) return L("userSignedUp_short");
                    return L("duologueCreatedOnSignUp_short");
                case ImMessageType.MakingAdminOnlyBroadcast:
                    return L("groupBroadcastOn_short");
                case ImMessageType.RemovingAdminOnlyBroadcast:
                    return L("groupBroadcastOff_short");
            }
            // Types with no short form here, such as MeetNow, get the full text from Render
            // instead.
            return Render(message, subjectMember, objectMember);
        }

        /// <summary>
        /// Return the user-facing text for the supplied interstitial
        /// </summary>
        public static string Render(MemberInterstitialMessage message,
            ImMemberBase subjectMember, ImMemberBase objectMember)
        {
            var isSubjectSelf = subjectMember?.IsSelf == true;
            var isObjectSelf = objectMember?.IsSelf == true;
            // An empty or null title makes the title-based messages fall back to their short keys.
            var hasTitle = !string.IsNullOrEmpty(message.Title);
            var append = isSubjectSelf ? "_you" : "";
            var displayName = DisplayName(subjectMember);
            var otherDisplayName = DisplayName(objectMember);

            switch (message.Type)
            {
                case ImMessageType.MemberAdded:
                    if (isSubjectSelf) return L("you_added", otherDisplayName);
                    if (isObjectSelf) return L("added_you", displayName);
                    return L("added", displayName, otherDisplayName);
                case ImMessageType.MemberJoined:
                    return L("joined" + append, displayName);
                case ImMessageType.MemberRemoved:
                    if (isSubjectSelf) return L("you_removed", otherDisplayName);
                    if (isObjectSelf) return L("removed_you", displayName);
                    return L("removed", displayName, otherDisplayName);
                case ImMessageType.MemberLeft:
                    return L("left" + append, displayName);
                case ImMessageType.ConversationCommittedOld:
                    // Without a title this reuses the short preview key, for example
                    // groupCreated_you_short for the current user.
                    if (!hasTitle)
                        return L("groupCreated"+append+"_short");
                    if (isSubjectSelf)
                        return L("groupCreated_you", message.Title);
                    return L("groupCreated", displayName, message.Title);
                case ImMessageType.MeetNow:
                    return L("meet" + append, displayName);
                case ImMessageType.ConversationCommitted:
                    // Only bit value 4 of Flags is consulted: Flags 5 gives public and Flags 3
                    // gives private. The key therefore becomes groupCreated_public or
                    // groupCreated_private, plus _you for the current user.
                    var visibility = (message.Flags & 4u) == 0u ? "private" : "public";
                    if (isSubjectSelf)
                        return L("groupCreated_" + visibility + "_you", message.Title);
                    return L("groupCreated_" + visibility, displayName, message.Title);
                case ImMessageType.TitleChanged:
                    if (!hasTitle)
                        return L("groupRenamed" + append + "_short");
                    if (isSubjectSelf)
                        return L("groupRenamed_you", message.Title);
                    return L("groupRenamed", displayName, message.Title);
                case ImMessageType.MakingPublic:
                    return L("madePublic" + append, displayName);
                case ImMessageType.MakingPrivate:
                    return L("madePrivate" + append, displayName);
                case ImMessageType.GuestSignedIn:
                    // For the current user the text names the object member; otherwise it names
                    // the subject.
                    if (isSubjectSelf) return L("inviteeJoined", otherDisplayName);
                    return L("invited_you", displayName);
                case ImMessageType.AlreadySignedUp:
                    if (isSubjectSelf) return L("inviteeExists", otherDisplayName, otherDisplayName);
                    return L("invitationForExistingInvitee", displayName);
                case ImMessageType.AvatarChanged:
                    if (isSubjectSelf)
                        return L("group_avatarChanged_you");
                    else
                        return L("group_avatarChanged", displayName);
                case ImMessageType.NewUserJoinedOrg:
                    if (isSubjectSelf) return L("userSignedUp", otherDisplayName);
                    return L("duologueCreatedOnSignUp", displayName);
                case ImMessageType.MakingAdminOnlyBroadcast:
                    return L("groupBroadcastOn");
                case ImMessageType.RemovingAdminOnlyBroadcast:
                    return L("groupBroadcastOff");
            }
            // Any message type not listed above renders as empty text.
            return string.Empty;
        }

        /// <summary>
        /// Formats a duration as hours and minutes when it is at least an hour, otherwise as whole
        /// minutes, or as whole seconds under a minute. For example, 1h30m gives the one-hour text,
        /// a comma, then duration_minutes with 30. 1h0m45s gives only the one-hour text, since
        /// seconds are dropped in that branch. 2 days 3 hours counts as 51 hours.
        /// </summary>
        private static string PrettyPrintDuration(TimeSpan dur)
        {
            if (dur.TotalHours >= 1)
            {
                var hrs = dur.Days * 24 + dur.Hours;
                var mins = dur.Minutes;
                string prefix;
                if (hrs > 1)
                {
                    prefix = L10n.L10niseDirectly("duration_hours", hrs);
                }
                else
                {
                    prefix = L10n.L10niseDirectly("duration_one_hour");
                }
                if (mins == 0)
                {
                    return prefix;
                }
                string postfix;
                if (mins > 1)
                {
                    postfix = L10n.L10niseDirectly("duration_minutes", mins);
                }
                else
                {
                    postfix = L10n.L10niseDirectly("duration_one_minute");
                }
                return prefix + ", " + postfix;
            }
            // The cast truncates, so 119 seconds gives 1 minute and the one-minute text.
            var minutes = (int)dur.TotalMinutes;
            if (minutes > 1)
                return L10n.L10niseDirectly("duration_minutes", minutes);
            if (minutes == 1)
                return L10n.L10niseDirectly("duration_one_minute");
            // Under a minute, 45 seconds gives duration_seconds with 45, while 1 second, zero or a
            // negative value all reach the one-second text.
            var seconds = (int)dur.TotalSeconds;
            if (seconds > 1)
                return L10n.L10niseDirectly("duration_seconds", seconds);
            return L10n.L10niseDirectly("duration_one_second");

        }

        /// <summary>
        /// Return the user-facing text for the supplied interstitial
        /// </summary>
        public static string Render(CallInterstitialMessage message,
            ImMemberBase subject, CallInterstitialDetail subjectDetails,
            CallInterstitialDetail objectDetails, CallInterstitialDetail originalTarget,
            out string content2)
        {
            var isSubjectSelf = subject?.IsSelf == true;
            // Direction comes from the subject: the current user as subject means an outgoing
            // call.
            var incomingOutgoingPart = isSubjectSelf ? "outgoingCall_" : "incomingCall_";
            string videoPart;
            switch (message.MediaStatus)
            {
                case RecentCallMediaStatus.Video:
                    videoPart = "_video";
                    break;
                case RecentCallMediaStatus.AudioOnly:
                    videoPart = "_voice";
                    break;
                default:
                    videoPart = string.Empty;
                    break;
            }

            // The number shown belongs to the other party: the object when the current user placed
            // the call, otherwise the subject.
            var displayNumber = isSubjectSelf ?
                objectDetails?.DisplayNumber :
                subjectDetails?.DisplayNumber;
            var hasDisplayNumber = !string.IsNullOrEmpty(displayNumber);
            // A non-empty number adds _external to the key, and that key variant takes the number
            // as its first argument.
            var externalPart = hasDisplayNumber ? "_external" : "";

            var targetName = "";
            CallInterstitialDetail details;
            // The redirect target is named by its display name, falling back to its number when
            // the name is empty. With no target, the name is empty.
            if (null != (details = originalTarget))
            {
                targetName = !string.IsNullOrEmpty(details.DisplayName) ? details.DisplayName : details.DisplayNumber;
            }

            string reasonPart;
            switch (message.RedirectReason)
            {
                case RedirectReason.Forward:
                    reasonPart = L("forwarded", targetName);
                    break;
                case RedirectReason.Transfer:
                    reasonPart = L("transferred", targetName);
                    break;
                case RedirectReason.HuntGroup:
                    reasonPart = L("hunt", targetName);
                    break;
                default:
                    reasonPart = string.Empty;
                    break;
            }
            // The redirect text is handed out separately through content2. It is set before the
            // outcome check, so it is filled even when the method returns empty for an unknown
            // outcome.
            content2 = reasonPart;

            string flagPart;
            switch (message.Outcome)
            {
                case ImCallOutcome.NotConnected:
                    flagPart = "notConnected";
                    break;
                case ImCallOutcome.Busy:
                    flagPart = "busy";
                    break;
                case ImCallOutcome.Rejected:
                    flagPart = "rejected";
                    break;
                case ImCallOutcome.Unanswered:
                    flagPart = "unanswered";
                    break;
                case ImCallOutcome.Answered:
                    flagPart = "answered";
                    break;
                case ImCallOutcome.VvmMsg:
                    flagPart = "vvmMsg";
                    break;
                default:
                    return "";
            }

            // A missing duration counts as zero, which PrettyPrintDuration renders as one second.
            var durationText = PrettyPrintDuration(message.Duration ?? TimeSpan.FromSeconds(0));
            // Answered calls with no number take only the duration, as in
            // incomingCall_answered_video. Every other case passes the number first, as in
            // outgoingCall_busy_voice_external with number and duration. A key without _external
            // still receives the null or empty number as its first argument.
            if (message.Outcome == ImCallOutcome.Answered && !hasDisplayNumber)
            {
                return L(incomingOutgoingPart+flagPart+videoPart, durationText);
            }
            return L(incomingOutgoingPart+flagPart+videoPart+externalPart, displayNumber, durationText);
        }

        /// <summary>
        /// Return the user-facing text for the supplied interstitial
        /// </summary>
        public static string RenderPreview(CallInterstitialMessage message,
            ImMemberBase subject, CallInterstitialDetail subjectDetails,
            CallInterstitialDetail objectDetails, CallInterstitialDetail originalTarget)
        {
            // The preview uses only direction and outcome, as in outgoingCall_unanswered_short.
            // Media, number, redirect and duration are ignored, and an unknown outcome gives empty
            // text.
            var isSubjectSelf = subject?.IsSelf == true;
            var incomingOutgoingPart = isSubjectSelf ? "outgoingCall_" : "incomingCall_";

            string flagPart;
            switch (message.Outcome)
            {
                case ImCallOutcome.NotConnected:
                    flagPart = "notConnected";
                    break;
                case ImCallOutcome.Busy:
                    flagPart = "busy";
                    break;
                case ImCallOutcome.Rejected:
                    flagPart = "rejected";
                    break;
                case ImCallOutcome.Unanswered:
                    flagPart = "unanswered";
                    break;
                case ImCallOutcome.Answered:
                    flagPart = "answered";
                    break;
                case ImCallOutcome.VvmMsg:
                    flagPart = "vvmMsg";
                    break;
                default:
                    return "";
            }

            return L(incomingOutgoingPart + flagPart + "_short");
        }
    }
}
