/*
 * Wraps one scheduled conference for display. It exposes the conference's fields with timestamps
 * converted to DateTime, state and flag tests, and command slots that the owning list fills in.
 * The localized meeting-id and time-range strings are set once in the constructor from the times
 * at that moment. Refresh only re-raises Start and End.
 */
using System;
using System.Windows.Input;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Breeze2.Support;

namespace Breeze2.ViewModels.Conference
{
    public class ConferenceViewModel : ViewModel
    {
        public ConferenceViewModel(CyviVex.ECAPI.Conference conference)
        {
            _l10n = new CyviVex.Controls.L10n.L10n(false);
            Conference = conference;
            SetL10nValues("meetings_meetingID", Conference.MeetingDN);
            SetL10nValues("meeting_timeRange", Start.ToShortTimeString(), End.ToShortTimeString());
            SetL10nValues("meetings_started_times", Start.ToShortTimeString(), End.ToShortTimeString());
        }

        public void Refresh()
        {
            Changed("Start");
            Changed("End");
        }

        public string Id => Conference.Id;
        public string MeetingDN => Conference.MeetingDN;
        public string Name => Conference.Name;
        public DateTime Start => Conference.Start.FromTimestamp();
        public DateTime End => Conference.End.FromTimestamp();
        public ScheduledConfState State => Conference.State;
        public CyviVex.ECAPI.Conference Conference { get; }

        public bool IsSpotlight => Conference.Mode == ScheduledConfMode.Spotlight;
        /// <summary>
        /// Flags is a bit set and each test checks a single bit, so one occurrence can be both
        /// modified and repeating.
        /// </summary>
        public bool IsModified => (Conference.Flags & ScheduledConfFlags.OverriddenOccurrence) != 0;
        public bool IsRepeating => (Conference.Flags & ScheduledConfFlags.Repeating) != 0;

        /// <summary>
        /// Joining is allowed only in the Soon, Now and NowQuiet states; every other state disables
        /// it.
        /// </summary>
        public bool CanJoin => State == ScheduledConfState.NowQuiet ||
                               State == ScheduledConfState.Now ||
                               State == ScheduledConfState.Soon;

        /// <summary>
        /// Computed from the local clock on every read and inclusive at both ends. For example,
        /// with Start 10:00, End 11:00 and the time now 11:00, the result is true.
        /// </summary>
        public bool Now => DateTime.Now >= Start && DateTime.Now <= End;

        private ICommand _joinCommand;
        public ICommand JoinCommand { get => _joinCommand; set { if (Equals(_joinCommand, value)) return; _joinCommand = value; Changed("JoinCommand"); } }

        private ICommand _shareCommand;
        public ICommand ShareCommand { get => _shareCommand; set { if (Equals(_shareCommand, value)) return; _shareCommand = value; Changed("ShareCommand"); } }

        private bool _selected;
        public bool Selected
        {
            get => _selected;
            set { if (_selected == value) return; _selected = value; Changed("Selected"); }
        }

        private ICommand _selectedCommand;
        public ICommand SelectedCommand
        {
            get => _selectedCommand;
            set { if (Equals(_selectedCommand, value)) return; _selectedCommand = value; Changed("SelectedCommand"); }
        }
    }
}
