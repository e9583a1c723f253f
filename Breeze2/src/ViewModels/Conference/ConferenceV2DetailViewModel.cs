/*
 * Presents one conference occurrence for a detail view. It wraps a ConferenceV2ViewModel and,
 * unless the meeting is a group meet-now, fetches occurrence details for the conference id through
 * the conference interface. Most display properties are computed on read from Conference or
 * Details. For that reason the setters of ConferenceViewModel, Details and Participants raise
 * change notifications for the properties that depend on them. Update swaps in a newer view model
 * and calls LoadDetails only when needed; LoadDetails then refreshes the date lines and rebuilds
 * Participants. A timer keeps the date lines and repetition text current, and the commands copy
 * values, open links or post popup and notification actions.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels.Notifications;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Breeze2.ViewModels.Conference
{
    public class ConferenceV2DetailViewModel : ViewModel
    {
        private readonly IEcapiConferenceInterface _ecapiConferenceInterface;
        private readonly IActionReceiver _actionReceiver;

        public ConferenceV2DetailViewModel(IEcapiConferenceInterface conferenceEcapi, ConferenceV2ViewModel confVM, IActionReceiver actionReceiver)
        {
            _ecapiConferenceInterface = conferenceEcapi;
            _actionReceiver = actionReceiver;

            this.ConferenceViewModel = confVM;

            // Details has not been loaded at construction, so the provider passed here is null;
            // LoadDetails sets the value again once details arrive.
            SetL10nValues("meeting_viewMeeting_3rdPartyRoomHelp", Details?.Settings.ConfProvider);

            _l10n = new L10n(false);

            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            // The setter of MeetingInviteCopyEnabled also raises ShowShareConferenceInviteButton,
            // so the share button follows the capability flag without a reload.
            MeetingInviteCopyEnabled = e.Get(ECAPIEndpointCapability.EnableAppMeetingInviteCopy);
        }

        /// <summary>
        /// On each tick the date lines are recomputed. RepetitionString has no backing field, so it
        /// is re-raised to make bindings read it again.
        /// </summary>
        private void UpdateTimer_Elapsed(object sender, DateTime now)
        {
            UpdateTimeStrings();
            Changed(nameof(RepetitionString));
        }

        ConferenceV2ViewModel _conferenceViewModel;
        public ConferenceV2ViewModel ConferenceViewModel
        {
            get => _conferenceViewModel;
            // The same-instance check skips notifications. Otherwise it raises the properties
            // computed from Conference or ConferenceViewModel, so a new property derived from them
            // needs a line here.
            private set
            {
                if (Equals(_conferenceViewModel, value))
                    return;
                _conferenceViewModel = value;
                Changed(nameof(Conference));
                Changed(nameof(DialNumber));
                Changed(nameof(Modified));
                Changed(nameof(RepetitionString));
                Changed(nameof(MeetingIsMultijoin));
                Changed(nameof(ShowAddress));
                Changed(nameof(MeetingIsNonVideo));
                Changed(nameof(Title));
                Changed(nameof(IsSpotlight));
                Changed(nameof(IsMeetNow));
                Changed(nameof(Loaded));
                Changed(nameof(CanEdit));
                Changed(nameof(IsCyviVex));
                Changed(nameof(ShowShareConferenceInviteButton));
                Changed(nameof(ConferenceViewModel));
            }
        }

        /// <summary>
        /// Conference is null when there is no conference view model. Modified, IsSpotlight,
        /// IsMeetNow and CanEdit read Conference without a null check, so they need one to be set.
        /// </summary>
        public ConferenceV2 Conference => ConferenceViewModel?.Conference;
        public string DialNumber => Conference?.FormattedDN;
        public string DialAddress => Details?.Settings.Uri;
        private string AppUrl => Details?.DialInfo?.AppUrl;

        /// <summary>
        /// The address is shown only for meetings of the VideoNonCyvivex variety that have a
        /// non-empty settings URI.
        /// </summary>
        public bool ShowAddress => MeetingIsMultijoin && !string.IsNullOrEmpty(DialAddress);

        bool _meetingInviteCopyEnabled;
        public bool MeetingInviteCopyEnabled
        {
            get => _meetingInviteCopyEnabled;
            private set
            {
                if (_meetingInviteCopyEnabled == value)
                    return;
                _meetingInviteCopyEnabled = value;
                Changed(nameof(ShowShareConferenceInviteButton));
                Changed(nameof(MeetingInviteCopyEnabled));
            }
        }
        /// <summary>
        /// The share button needs the capability, a CyviVex meeting and non-empty invite text.
        /// </summary>
        public bool ShowShareConferenceInviteButton => MeetingInviteCopyEnabled && IsCyviVex && !string.IsNullOrEmpty(Details?.DialInfo?.InviteText);

        public string AppUrlWithoutScheme => string.IsNullOrEmpty(AppUrl) ? null : new Uri(AppUrl).GetComponents(UriComponents.Host | UriComponents.Path, UriFormat.Unescaped);

        /// <summary>
        /// While Details is null, ConfInOrg falls back to true and IsExternal is false; it is true
        /// only when details say ConfInOrg is false.
        /// </summary>
        public bool IsExternal => !(Details?.ConfInOrg ?? true);
        public bool Modified => Conference.IsOverriden;
        /// <summary>
        /// With no conference view model the meeting is treated as CyviVex.
        /// </summary>
        public bool IsCyviVex => ConferenceViewModel?.IsCyviVex ?? true;
        public bool MeetingIsMultijoin => Conference?.Variety == ECAPIConferenceVariety.VideoNonCyvivex;
        public bool MeetingIsNonVideo => Conference?.Variety == ECAPIConferenceVariety.NonVideo;
        /// <summary>
        /// Meet-now meetings never fetch details, so they count as loaded without them.
        /// </summary>
        public bool Loaded => (Details != null || IsMeetNow);
        /// <summary>
        /// The title from the loaded details wins; the conference's own title is used until details
        /// arrive.
        /// </summary>
        public string Title => Details?.Settings.Title ?? Conference.Title;
        public string Description => Details?.Settings.Description;
        /// <summary>
        /// This is true when the formatter returns no bottom line, so the whole date text sits in
        /// TopDateLine.
        /// </summary>
        bool _singleWrappingDateField;
        public bool SingleWrappingDateField
        {
            get => _singleWrappingDateField;
            private set
            {
                if (_singleWrappingDateField == value)
                    return;
                _singleWrappingDateField = value;
                Changed(nameof(SingleWrappingDateField));
            }
        }

        string _topDateLine;
        public string TopDateLine
        {
            get => _topDateLine;
            private set
            {
                if (string.Equals(_topDateLine, value))
                    return;
                _topDateLine = value;
                Changed(nameof(TopDateLine));
            }
        }

        string _bottomDateLine;
        public string BottomDateLine
        {
            get => _bottomDateLine;
            private set
            {
                if (string.Equals(_bottomDateLine, value))
                    return;
                _bottomDateLine = value;
                Changed(nameof(BottomDateLine));
            }
        }

        public ICommand OpenHelpLinkCommand => new AsyncCommand(async _ =>
        {
            // The help URL comes from a localisation key rather than from the conference details.
            var link = L10niseDirectly("meeting_viewMeeting_3rdPartyRoomHelp_link_url");
            await ProcessSpawner.OpenLink("external meeting help", link);
        });

        public string Provider => Details?.Settings?.ConfProvider;

        /// <summary>
        /// This starts as an empty collection so RoomsDisplay, NoAudience and Audience work before
        /// any details load.
        /// </summary>
        ObservableCollection<ConferenceParticipantViewModel> _participants = new ObservableCollection<ConferenceParticipantViewModel>();
        public ObservableCollection<ConferenceParticipantViewModel> Participants
        {
            get => _participants;
            private set
            {
                // ObservableCollection compares by reference here. Because LoadDetails assigns a
                // new collection whenever details exist, these notifications fire on every such
                // load.
                if (Equals(Participants, value))
                    return;
                _participants = value;
                Changed(nameof(RoomsDisplay));
                Changed(nameof(NoAudience));
                Changed(nameof(Audience));
                Changed(nameof(Participants));
            }
        }

        ConferenceOccurrenceDetail _details;
        public ConferenceOccurrenceDetail Details
        {
            get => _details;
            private set
            {
                // Assigning details raises every property read from Details, including
                // RepetitionString and Owner, which build new values on each read.
                if (Equals(_details, value))
                    return;
                _details = value;
                Changed(nameof(DialAddress));
                Changed(nameof(ShowAddress));
                Changed(nameof(AppUrl));
                Changed(nameof(AppUrlWithoutScheme));
                Changed(nameof(ShowShareConferenceInviteButton));
                Changed(nameof(IsExternal));
                Changed(nameof(Loaded));
                Changed(nameof(Title));
                Changed(nameof(Description));
                Changed(nameof(Provider));
                Changed(nameof(Owner));
                Changed(nameof(RepetitionString));
                Changed(nameof(Timezone));
                Changed(nameof(ExternallyManaged));
                Changed(nameof(Details));
            }
        }

        /// <summary>
        /// A new participant view model is created on every read of Owner.
        /// </summary>
        public ConferenceParticipantViewModel Owner => Details != null
            ? new ConferenceParticipantViewModel(Details.Owner)
            : null;

        /// <summary>
        /// For participants A (room), B (person) and C (room), this gives "A, C"; NoAudience is
        /// false because of B, and Audience holds only B, in a new collection on each read.
        /// </summary>
        public string RoomsDisplay => string.Join(", ", Participants.Where((p) => p.MeetingRoom).Select((p) => p.Name));
        public bool NoAudience => !Participants.Any((p) => !p.MeetingRoom);
        public ObservableCollection<ConferenceParticipantViewModel> Audience => new ObservableCollection<ConferenceParticipantViewModel>(Participants.Where((p) => !p.MeetingRoom));
        public bool IsSpotlight => Conference.IsSpotlight;
        public bool IsMeetNow => Conference.IsGroupMeetNow;
        public bool CanEdit => Conference.CanEdit;
        /// <summary>
        /// Modified and Timezone are passed along so the repetition text reflects overridden
        /// occurrences and the meeting's own zone.
        /// </summary>
        public string RepetitionString => Details != null
            ? ConferenceHelpers.UpdateRepetitionString(Details.Settings.Repetition, Modified, Timezone)
            : null;
        public string Timezone => Details?.Settings.Timezone;
        public bool ExternallyManaged => Details?.Settings?.ExternallyManaged ?? false;
        /// <summary>
        /// The fetch from ECAPI happens only through LoadDetails; this method decides whether to
        /// call it.
        /// </summary>
        public async Task Update(ConferenceV2ViewModel vm, bool force = false)
        {
            // This is true only when both sequences are non-null and the new one is larger: 4 then
            // 5 gives true, while 5 then 5 or a null on either side gives false. It must be
            // computed before the view model is replaced below, or it would compare the new
            // conference with itself.
            var newModificationSequence = vm.Conference.ModificationSequence > Conference?.ModificationSequence &&
                                          vm.Conference.ModificationSequence != null &&
                                          Conference?.ModificationSequence != null;

            // The view model is replaced only when its conference differs, so the setter's
            // notifications fire only on a real change.
            if (vm.Conference != Conference)
            {
                ConferenceViewModel = vm;
            }

            // in the event we are not repeating, *and* the conference updated has different content, we don't need to hit ECAPI to get more detail; it isn't going to change.

            if (newModificationSequence || vm.Conference.IsRepeating || force)
            {
                await LoadDetails();
            }
        }

        // this is called from timer to keep date strings up-to-date
        private void UpdateTimeStrings()
        {
            // The formatter fills both lines from the conference times; an empty bottom line
            // switches the view to a single wrapping field.
            ConferenceTimeFormatter.GetConferenceDetailsTimeStrings(Conference, out var topLine, out var bottomLine);
            TopDateLine = topLine;
            BottomDateLine = bottomLine;
            SingleWrappingDateField = string.IsNullOrEmpty(bottomLine);
        }


        public async Task LoadDetails()
        {
            if (!IsMeetNow)
            {
                // If the service returns null, Details becomes null, and the participants are
                // cleared below.
                Details = await _ecapiConferenceInterface.ConferenceListDetail(Conference.Id);
                // The localised help text is refreshed now that the real provider is known.
                SetL10nValues("meeting_viewMeeting_3rdPartyRoomHelp", Details?.Settings.ConfProvider);
            }
            // Date lines are set here too, not only from the timer, so they show as soon as
            // details load.
            UpdateTimeStrings();

            // With no details the existing collection is cleared in place and RoomsDisplay,
            // NoAudience and Audience are raised here; otherwise a new collection is assigned so the
            // setter raises them.
            if (Details == null)
            {
                Participants.Clear();
                Changed(nameof(RoomsDisplay));
                Changed(nameof(NoAudience));
                Changed(nameof(Audience));
            }
            else
            {
                var parts = Details.Settings.Participants.Select((p) => new ConferenceParticipantViewModel(p));
                Participants = new ObservableCollection<ConferenceParticipantViewModel>(parts);
            }
        }

        public ICommand CopyCommand => new BasicCommand((sender) =>
        {
            // This acts only when the command parameter is a TextBox, and copies just its selected
            // text.
            if (!(sender is System.Windows.Controls.TextBox control)) return;
            ClipboardHelpers.SetText(control.SelectedText);
        });

        public ICommand CopyDialNumber => new AsyncCommand(async _ =>
        {
            // Spaces are stripped before copying, so "12 34 56" is placed on the clipboard as
            // "123456".
            ClipboardHelpers.SetText(DialNumber.Replace(" ", ""));
            await _actionReceiver.Post(new InAppNotificationAction() { Type = InAppNotificationType.CopyMeetingDialNumber });

        });

        public ICommand CopyAppUrl => new AsyncCommand(async _ =>
        {
            ClipboardHelpers.SetText(AppUrl);
            await _actionReceiver.Post(new InAppNotificationAction() { Type = InAppNotificationType.CopyMeetingAppUrl });

        });

        public ICommand EditConference => new AsyncCommand(async _ =>
        {
            // The edit URL is requested from the service for this conference id and then opened
            // externally.
            var url = await _ecapiConferenceInterface.EditConferenceURL(Conference.Id);
            await ProcessSpawner.OpenLink("edit conference", url);
        });

        public ICommand ShareConferenceInviteCommand => new AsyncCommand(async _ =>
        {
            // The popup receives the current Conference and Details, so it works from whatever was
            // last loaded.
            await _actionReceiver.Post(new ChangePopupAction()
            {
                Popup = Breeze2Popup.ShareConferenceInvite,
                Visible = true,
                Parameter = new ShareConferenceInvitePopupOptions()
                {
                    Conference = Conference,
                    Details = Details
                }
            });
        });
    }
}
