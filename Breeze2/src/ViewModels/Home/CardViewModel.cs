/*
 * Presents one conference as a home-screen card. It shows name, time and dial number from a
 * ConferenceViewModel, and organiser and rooms only when built from a ConferenceDetailViewModel.
 * Clicks go through the static ActionReceiver, which HomeViewModel's constructor assigns, so it
 * must be set before any command runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Conference;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using static CyviVex.Controls.L10n.L10n;

namespace Breeze2.ViewModels.Home
{
    public class CardViewModel : ViewModel, IConferenceCard
    {
        public static IActionReceiver ActionReceiver;

        private ConferenceViewModel ConferenceVM { get; }

        public bool Active => ConferenceVM.CanJoin;

        /// <summary>
        /// Detailed only while the conference can be joined and a detail model was supplied.
        /// </summary>
        public bool IsDetailed => Active && _detailViewModel != null;

        private readonly ConferenceDetailViewModel _detailViewModel;

        public CardViewModel(ConferenceViewModel conferenceVM)
        {
            ConferenceVM = conferenceVM;
        }

        public CardViewModel(ConferenceDetailViewModel detail)
        {
            ConferenceVM = detail.ConferenceViewModel;
            _detailViewModel = detail;
            
            // The empty property name subscribes to every change on the detail model, through the
            // weak event manager.
            PropertyChangedEventManager.AddHandler(_detailViewModel, _detailViewModel_PropertyChanged, "");
        }

        /// <summary>
        /// Any detail change re-raises the three properties that depend on the detail model,
        /// whichever property actually changed.
        /// </summary>
        private void _detailViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Changed(nameof(Rooms));
            Changed(nameof(Organiser));
            Changed(nameof(IsDetailed));
        }

        public string Name => ConferenceVM.Name ?? "";

        /// <summary>
        /// Precedence: a meet-now meeting shows the group label, then an external meeting shows the
        /// external label, then the owner's name, and otherwise an empty string.
        /// </summary>
        public string Organiser
        {
            get
            {
                if (_detailViewModel?.IsMeetNow ?? false)
                    return L10niseDirectly("home_groupOrganizer_label");
                if (_detailViewModel?.IsExternal ?? false)
                    return L10niseDirectly("home_externalOrganizer_label");
                return _detailViewModel?.Owner?.Name ?? "";
            }
        }

        public string Time
        {
            get
            {
                // While the meeting is in the Now or NowQuiet state, the "started" wording is
                // used; otherwise the plain time range.
                var timeTranslationKey = ConferenceVM.State == ScheduledConfState.Now || ConferenceVM.State == ScheduledConfState.NowQuiet ? "meetings_started_times" : "meeting_timeRange";
                return L10niseDirectly(timeTranslationKey, ConferenceVM.Start.ToShortTimeString(),
                    ConferenceVM.End.ToShortTimeString());
            }
        }

        public string DN => ConferenceVM.Conference.DNFormatted;

        public string Rooms => _detailViewModel?.RoomsDisplay ?? "";

        /// <summary>
        /// Each read returns a new command. It posts a selection of this conference by its
        /// Conference.Id.
        /// </summary>
        public ICommand ClickCommand =>
            new AsyncCommand(async _ =>
            {
                string confId = ConferenceVM.Conference.Id;
                await ActionReceiver.Post(new SelectMeetingAction { ConfId = confId });
            });

        /// <summary>
        /// Posts a dial action for this conference's Id.
        /// </summary>
        public ICommand ButtonCommand =>
            new AsyncCommand(async _ =>
            {
                await ActionReceiver.Post(new DialAction { ConferenceId = ConferenceVM.Id });
            });

        /// <summary>
        /// Snapshot of the card's current values under fixed keys, rebuilt on each read.
        /// </summary>
        protected override Dictionary<string, object> ItemStatusValues =>
            new Dictionary<string, object>
            {
                {"conference", ConferenceVM.Conference},
                {"name", Name},
                {"dn", DN},
                {"organiser", Organiser},
                {"rooms", Rooms},
                {"active", Active},
                {"detailed", IsDetailed}
            };
    }
}
