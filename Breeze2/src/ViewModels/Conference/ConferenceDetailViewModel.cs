/*
 * Presents one scheduled conference occurrence for a detail view, wrapping a ConferenceViewModel
 * and exposing its title, description, date lines, participants split into rooms and audience,
 * owner, repetition text and time zone as change-notifying properties. Update is the entry point:
 * it swaps in the new ConferenceViewModel and calls LoadDetails when the detail sequence grows,
 * the occurrence id changes or a reload is forced. LoadDetails fetches occurrence details from the
 * conference ECAPI and either fills the properties from them or, when there are none, falls back
 * to the bare Conference and clears the rest. A timer subscribed in the constructor recomputes the
 * date lines and repetition text on each tick, using whatever Details is current. Several
 * properties and commands return fixed values or null commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Breeze2.Support;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.Controls.L10n;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;

namespace Breeze2.ViewModels.Conference
{
    public partial class ConferenceDetailViewModel : ViewModel
    {
        private readonly IEcapiConferenceInterface _conferenceEcapi;
        private readonly IActionReceiver _actionReceiver;

        /// <summary>
        /// Only subscribes to the timer; nothing is fetched here, so the detail properties keep
        /// their defaults until Update or LoadDetails runs.
        /// </summary>
        public ConferenceDetailViewModel(IActionReceiver actionReceiver, IEcapiConferenceInterface conferenceEcapi, ConferenceViewModel confVM)
        {
            _l10n = new L10n(false);
            _actionReceiver = actionReceiver;
            _conferenceEcapi = conferenceEcapi;
            ConferenceViewModel = confVM;

            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
        }

        /// <summary>
        /// Conference must be set by the time this fires, since it is dereferenced without a null
        /// check; repetition text is only refreshed once Details exists because it reads
        /// Details.Settings.Repetition.
        /// </summary>
        private void UpdateTimer_Elapsed(object sender, DateTime now)
        {
            UpdateTimeStrings(Conference.Start, Conference.End);
            if (Details != null)
            {
                RepetitionString = ConferenceHelpers.UpdateRepetitionString(Details.Settings.Repetition, Modified, Timezone);
            }
        }

        private ConferenceViewModel _conferenceViewModel;
        public ConferenceViewModel ConferenceViewModel
        {
            get => _conferenceViewModel;
            // Conference and its derived flags have no backing fields, so every one that depends
            // on the wrapped ConferenceViewModel is re-notified here; a new Conference-derived
            // property needs its own entry.
            set
            {
                if (Equals(_conferenceViewModel, value)) return;
                _conferenceViewModel = value;
                Changed(nameof(Conference));
                Changed(nameof(DialNumber));
                Changed(nameof(IsExternal));
                Changed(nameof(IsCyviVex));
                Changed(nameof(IsSpotlight));
                Changed(nameof(IsMeetNow));
                Changed(nameof(CanEdit));
                Changed(nameof(Modified));
                Changed();
            }
        }

        /// <summary>
        /// Null when no ConferenceViewModel is set; DialNumber guards against that, but
        /// IsSpotlight, IsMeetNow, CanEdit and Modified dereference Conference directly.
        /// </summary>
        public CyviVex.ECAPI.Conference Conference => ConferenceViewModel?.Conference;

        public string DialNumber => Conference?.DNFormatted ?? "";
        public ICommand OpenHelpLinkCommand => BasicCommand.NullCommand;

        public string DialAddress => null;
        public bool ShowAddress => false;
        public bool IsCyviVex => !IsExternal;
        public bool MeetingIsMultijoin => false;
        public bool MeetingIsNonVideo => false;

        private bool _loaded;
        public bool Loaded
        {
            get => _loaded;
            set
            {
                if (_loaded == value) return;
                _loaded = value;
                Changed();
            }
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                Changed();
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                Changed();
            }
        }

        private bool _singleWrappingDateField;
        public bool SingleWrappingDateField
        {
            get => _singleWrappingDateField;
            set
            {
                if (_singleWrappingDateField == value) return;
                _singleWrappingDateField = value;
                Changed();
            }
        }

        private string _topDateLine;
        public string TopDateLine
        {
            get => _topDateLine;
            set
            {
                if (string.Equals(_topDateLine, value, StringComparison.Ordinal)) return;
                _topDateLine = value;
                Changed();
            }
        }

        private string _bottomDateLine;
        public string BottomDateLine
        {
            get => _bottomDateLine;
            set
            {
                if (string.Equals(_bottomDateLine, value, StringComparison.Ordinal)) return;
                _bottomDateLine = value;
                Changed();
            }
        }

        private ObservableCollection<ConferenceParticipantViewModel> _participants = new ObservableCollection<ConferenceParticipantViewModel>();
        public ObservableCollection<ConferenceParticipantViewModel> Participants
        {
            get => _participants;
            set
            {
                // Comparison is by reference, so refilling the same collection in place does not
                // raise these notifications; LoadDetails raises them itself after the Clear().
                if (Equals(Participants, value)) return;
                _participants = value;
                Changed(nameof(Rooms));
                Changed(nameof(RoomsDisplay));
                Changed(nameof(Audience));
                Changed(nameof(NoAudience));
                Changed(nameof(Participants));
            }
        }

        /// <summary>
        /// Rooms and Audience build a fresh filtered copy on each read, so bindings only see
        /// changes to Participants when these names are re-notified.
        /// </summary>
        public ObservableCollection<ConferenceParticipantViewModel> Rooms => new ObservableCollection<ConferenceParticipantViewModel>(Participants.Where(p => p.MeetingRoom));
        public ObservableCollection<ConferenceParticipantViewModel> Audience => new ObservableCollection<ConferenceParticipantViewModel>(Participants.Where(p => !p.MeetingRoom));

        private ConferenceParticipantViewModel _owner;
        public ConferenceParticipantViewModel Owner
        {
            get => _owner;
            set
            {
                if (Equals(_owner, value)) return;
                _owner = value;
                Changed();
            }
        }

        /// <summary>
        /// For rooms named A and B this yields "A, B"; it is empty when no participant is a meeting
        /// room.
        /// </summary>
        public string RoomsDisplay => string.Join(", ", Rooms.Select(p => p.Name));

        public bool NoAudience => Audience.Count == 0;
        public bool IsSpotlight => Conference.Mode == CyviVex.ECAPI.Enums.ScheduledConfMode.Spotlight;
        public bool IsMeetNow => (Conference.Flags & CyviVex.ECAPI.Enums.ScheduledConfFlags.MeetNow) != 0;
        public bool CanEdit => Conference.CanEdit;
        /// <summary>
        /// True when the OverriddenOccurrence flag bit is set; this value is passed into the
        /// repetition text so an overridden occurrence can be rendered differently.
        /// </summary>
        public bool Modified => (Conference.Flags & CyviVex.ECAPI.Enums.ScheduledConfFlags.OverriddenOccurrence) != 0;

        private string _repetitionString;
        public string RepetitionString
        {
            get => _repetitionString;
            set
            {
                if (string.Equals(_repetitionString, value, StringComparison.Ordinal)) return;
                _repetitionString = value;
                Changed();
            }
        }

        private string _timezone;
        public string Timezone
        {
            get => _timezone;
            set
            {
                if (string.Equals(_timezone, value, StringComparison.Ordinal)) return;
                _timezone = value;
                Changed();
            }
        }

        private ConferenceOccurrenceDetail _details;
        public ConferenceOccurrenceDetail Details
        {
            get => _details;
            set
            {
                if (Equals(_details, value)) return;
                _details = value;
                Changed(nameof(ExternallyManaged));
                Changed(nameof(Details));
            }
        }

        /// <summary>
        /// Defaults to false while Details or its Settings is null.
        /// </summary>
        public bool ExternallyManaged => Details?.Settings?.ExternallyManaged ?? false;

        /// <summary>
        /// Update: oldConf is captured before the swap so the reload test compares against the
        /// previous conference; for example, DetailChangeSequence 4 to 5 reloads, while the same
        /// sequence and OccurId reload only with force. oldConf is dereferenced, so a conference
        /// must already be set.
        /// </summary>
        public async Task Update(ConferenceViewModel vm, bool force = false)
        {
            var oldConf = Conference;
            if (vm.Conference != Conference)
            {
                ConferenceViewModel = vm;
            }
            if (vm.Conference.DetailChangeSequence > oldConf.DetailChangeSequence || vm.Conference.OccurId != oldConf.OccurId || force)
            {
                await LoadDetails();
            }
        }

        /// <summary>
        /// Chooses between a multi-day and a same-day layout by comparing calendar dates; the
        /// multi-day branch passes the "m" month-day pattern plus short times to "meeting_multiDay"
        /// and leaves TopDateLine at its previous value.
        /// </summary>
        private void UpdateTimeStrings(long startTs, long endTs)
        {
            var start = TimingHelpers.FromTimestamp(startTs);
            var end = TimingHelpers.FromTimestamp(endTs);
            // Only the day name uses the L10n locale; ToString("m"), ToShortDateString and
            // ToShortTimeString format with the current thread culture.
            var culture = L10n.Locale.DateTimeFormat;
            if (start.Date != end.Date)
            {
                SingleWrappingDateField = true;
                var startDate = start.ToString("m");
                var endDate = end.ToString("m");
                SetL10nValues("meeting_multiDay", startDate, start.ToShortTimeString(), endDate, end.ToShortTimeString());
            }
            else
            {
                SingleWrappingDateField = false;
                // For a meeting running 09:00 to 10:30 on one day, the top line is the localized
                // weekday name, a space, then the short date.
                var topDate = culture.GetDayName(start.DayOfWeek) + " " + start.ToShortDateString();
                TopDateLine = topDate;
                SetL10nValues("meeting_timeRange", start.ToShortTimeString(), end.ToShortTimeString());
            }
        }

        /// <summary>
        /// LoadDetails: can be called directly or from Update; Conference must be set, since the
        /// no-details branch reads its name and times.
        /// </summary>
        public async Task LoadDetails()
        {
            // Only conferences that are not external and have a UID are fetched from the server;
            // otherwise Details is cleared.
            if (!IsExternal && !string.IsNullOrEmpty(Conference?.Uid))
            {
                // The fetch is gated on Uid but keyed by Conference.Id.
                Details = await _conferenceEcapi.ConferenceDetailOccurrence(Conference.Id);
            }
            else
            {
                Details = null;
            }

            if (Details == null)
            {
                // Without details, only Meet Now and external conferences count as loaded; any
                // other conference stays unloaded.
                Loaded = IsMeetNow || IsExternal;
                Title = Conference.Name;
                Description = null;
                // The existing collection is cleared in place rather than replaced, so Rooms,
                // Audience and NoAudience are re-notified explicitly here.
                Participants.Clear();
                Changed(nameof(Rooms));
                Changed(nameof(RoomsDisplay));
                Changed(nameof(Audience));
                Changed(nameof(NoAudience));
                Owner = null;
                UpdateTimeStrings(Conference.Start, Conference.End);
                RepetitionString = null;
                Timezone = null;
            }
            else
            {
                Loaded = true;
                Title = Details.Settings.Title;
                Description = Details.Settings.Description;
                UpdateTimeStrings(Conference.Start, Conference.End);
                // A new collection is assigned instead of refilling in place, so the Participants
                // setter raises the Rooms, Audience and NoAudience notifications.
                Participants = new ObservableCollection<ConferenceParticipantViewModel>(Details.Settings.Participants.Select(p => new ConferenceParticipantViewModel(p)));
                Owner = new ConferenceParticipantViewModel(Details.Owner);
                // Timezone is set before RepetitionString because the repetition text is built
                // from it.
                Timezone = Details.Settings.Timezone;
                RepetitionString = ConferenceHelpers.UpdateRepetitionString(Details.Settings.Repetition, Modified, Timezone);
            }
        }

        /// <summary>
        /// Copies only the selected text of the TextBox given as the command parameter; any other
        /// parameter is ignored.
        /// </summary>
        public ICommand CopyCommand => new BasicCommand(sender =>
        {
            if (!(sender is TextBox tb)) return;
            ClipboardHelpers.SetText(tb.SelectedText);
        });

        /// <summary>
        /// Posts an edit request for the current conference's Id; a new command object is created
        /// on each read.
        /// </summary>
        public ICommand EditConference => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new EditConferenceAction
            {
                ConfId = Conference.Id
            });
        }); 
        public bool MeetingInviteCopyEnabled => false;
        public bool ShowShareConferenceInviteButton => false;
        public string AppUrlWithoutScheme => "";
        public ICommand ShareConferenceInviteCommand => BasicCommand.NullCommand;
        public ICommand CopyDialNumber => BasicCommand.NullCommand;
        public ICommand CopyAppUrl => BasicCommand.NullCommand;
    }

    /// <summary>
    /// Read-only wrapper exposing a participant's display name, meeting-room flag and reply state
    /// for binding.
    /// </summary>
    public class ConferenceParticipantViewModel
    {
        private readonly ConferenceParticipant _participant;

        public ConferenceParticipantViewModel(ConferenceParticipant participant)
        {
            _participant = participant;
        }

        public string Name => _participant.DisplayName;
        public bool MeetingRoom => _participant.MeetingRoom;
        public ConferenceReply Reply => _participant.Reply;
    }
}
