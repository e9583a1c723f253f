/*
 * Wraps one ConferenceV2 record for display in a meeting list. Most properties pass straight
 * through to the record, a few flags are derived from its variety and state, and TimeRange holds
 * formatted text tied to the day the item was listed under. The join, share and select commands
 * are assigned after construction, and each settable property raises a change notification only
 * when its value differs. The time text changes only when Refresh is called again.
 */
using System;
using System.Windows.Input;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Conference
{
    /// <summary>
    /// Wraps one meeting for display; time text is relative to the day it was listed under.
    /// </summary>
    public class ConferenceV2ViewModel : ViewModel
    {
        /// <summary>
        /// Set once in the constructor and never changed, so every Refresh formats against the same
        /// listed day.
        /// </summary>
        private readonly DateTime _selectedDate;

        public ConferenceV2ViewModel(ConferenceV2 conference, DateTime selectedDate)
        {
            _l10n = new L10n(false);
            Conference = conference;
            SetL10nValues("meetings_meetingID", Conference.MeetingDN);
            // Only the date part is kept, so a meeting spanning days is formatted relative to that
            // day.
            _selectedDate = selectedDate.Date;
            // Runs last because the formatter reads both Conference and _selectedDate, so
            // TimeRange already has a value once the constructor returns.
            Refresh();
        }

        /// <summary>
        /// Re-runs the formatter; called on a timer so relative text stays current.
        /// </summary>
        public void Refresh()
        {
            TimeRange = ConferenceTimeFormatter.FormatConferenceTimeRelativeToDay(Conference, _selectedDate);
        }

        public ConferenceV2 Conference { get; }
        public string Id => Conference.Id;
        public string MeetingDN => Conference.MeetingDN;

        public string Name => Conference.Title;
        public DateTime Start => Conference.Start;
        public DateTime End => Conference.End;

        public ScheduledConfState State => Conference.State;

        public ECAPIConferenceVariety Variety => Conference.Variety;
        public bool CanEdit => Conference.CanEdit;
        public bool GroupMeetNow => Conference.IsGroupMeetNow;

        /// <summary>
        /// Each of the three flags tests Variety against a different value, so at most one is true;
        /// a variety outside these three leaves all of them false.
        /// </summary>
        public bool IsCyviVex => Variety == ECAPIConferenceVariety.VideoCyvivex;
        public bool MultiJoin => Variety == ECAPIConferenceVariety.VideoNonCyvivex;
        public bool NonVideo => Variety == ECAPIConferenceVariety.NonVideo;

        public bool OverriddenOccurance => Conference.IsOverriden;
        public bool IsSpotlight => Conference.IsSpotlight;
        /// <summary>
        /// Reads the same IsOverriden value as OverriddenOccurance, so the two properties always
        /// agree.
        /// </summary>
        public bool IsModified => Conference.IsOverriden;
        public bool IsRepeating => Conference.IsRepeating;

        /// <summary>
        /// Only the Now, NowQuiet and Soon states allow joining; every other state gives false.
        /// </summary>
        public bool CanJoin => (State == ScheduledConfState.Now) ||
                               (State == ScheduledConfState.NowQuiet) ||
                               (State == ScheduledConfState.Soon);

        /// <summary>
        /// All-day meetings count as now for any date they cover; others compare against the
        /// current time inclusively.
        /// </summary>
        public bool Now => Conference.IsAllDay ?
            Start.Date <= DateTime.Today && End.Date >= DateTime.Today :
            Start <= DateTime.Now && DateTime.Now <= End;

        private ICommand _joinCommand;
        public ICommand JoinCommand
        {
            get { return _joinCommand; }
            set
            {
                if (Equals(_joinCommand, value)) return;
                _joinCommand = value;
                Changed(nameof(JoinCommand));
            }
        }

        private ICommand _shareCommand;
        public ICommand ShareCommand
        {
            get { return _shareCommand; }
            set
            {
                if (Equals(_shareCommand, value)) return;
                _shareCommand = value;
                Changed(nameof(ShareCommand));
            }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value) return;
                _selected = value;
                Changed(nameof(Selected));
            }
        }

        private ICommand _selectedCommand;
        public ICommand SelectedCommand
        {
            get { return _selectedCommand; }
            set
            {
                if (Equals(_selectedCommand, value)) return;
                _selectedCommand = value;
                Changed(nameof(SelectedCommand));
            }
        }

        private string _timeRange;

        public string TimeRange
        {
            get { return _timeRange; }
            private set
            {
                // The ordinal comparison skips the notification when a timer-driven Refresh yields
                // identical text, so bindings update only when the shown range actually changes.
                if (string.Equals(_timeRange, value, StringComparison.Ordinal)) return;
                _timeRange = value;
                Changed(nameof(TimeRange));
            }
        }
    }
}
