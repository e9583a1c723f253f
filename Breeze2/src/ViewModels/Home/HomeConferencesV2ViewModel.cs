/*
 * Builds the today-tab list of conference cards from conference list updates and keeps detail
 * subscriptions for at most three joinable conferences. ConferenceListUpdate filters each event
 * and hands the list to UpdateConferences. UpdateConferences rebuilds Conferences, drops detail
 * view models that fell out of the subscribed set, creates or refreshes the rest, and replaces
 * Cards. MakeVisible shares _detailViewModels with that path: hiding unsubscribes every detail and
 * showing refreshes them. WaitingForConferences turns true when an update arrives without an
 * active list and false once an update completes, and HaveMeetingsToday depends on both it and
 * Conferences.
 */
using Breeze2.Controller.ECAPI;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Conference;

namespace Breeze2.ViewModels.Home {
	public class HomeConferencesV2ViewModel : ViewModel, IHomeConferenceProvider {
		/// <summary>
		/// Upper bound on how many conferences get a detail view model and its subscription at the
		/// same time.
		/// </summary>
		public const int MAX_SUBSCRIPTIONS = 3;

		private readonly IEcapiConferenceInterface _ecapiConferenceInterface;
		private readonly IActionReceiver _actionReceiver;
		private bool _visible = false;
		bool _showConnectCalendarSuggestion = false;
		private bool _waitingForConferences = false;
		private List<ConferenceV2ViewModel> _conferences = new List<ConferenceV2ViewModel>();

		public ObservableCollection<IConferenceCard> Cards { get; } = new ObservableCollection<IConferenceCard>();

        /// <summary>
        /// Detail view models for the currently subscribed conferences, kept across updates so a
        /// conference that stays in the subscribed set keeps its existing detail object.
        /// </summary>
        private readonly List<ConferenceV2DetailViewModel> _detailViewModels = new List<ConferenceV2DetailViewModel>();

		public HomeConferencesV2ViewModel(IEcapiClient client, IActionReceiver actionReceiver) {
			_ecapiConferenceInterface = new EcapiConferenceInterface(client);
			_actionReceiver = actionReceiver;

			ConferenceListSubscriptionViewModel.ConferenceListUpdate += ConferenceListUpdate;
			ConnectCalendarSuggestionViewModel.ShowSuggestion += CalendarSuggestionChanged;
		}

		public bool Visible {
			get{ return _visible; }
			set {
				if(_visible == value) {
					return;
				}

				_visible = value;
				Changed("Visible");
			}
		}

		public bool ShowConnectCalendarSuggestion {
			get => _showConnectCalendarSuggestion;
			private set {
				if(_showConnectCalendarSuggestion == value) {
					return;
				}

				_showConnectCalendarSuggestion = value;
				Changed("ShowConnectCalendarSuggestion");
			}
		}

		private void CalendarSuggestionChanged(object sender, bool e) {
			ShowConnectCalendarSuggestion = e;
		}

		private async void ConferenceListUpdate(object sender, ConferenceListUpdateArgs e) {
			if(e.Mode != ECAPIConferenceListMode.TodayTab) return;

			// An inactive status or a missing list leaves the current cards in place and only
			// marks the view as waiting, which also makes HaveMeetingsToday false.
			if(e.Status != ECAPIConferenceListStatus.Active || e.Conferences == null) {
				// Reference implementation does not show error
				WaitingForConferences = true;
				return;
			}

			await UpdateConferences(e.Conferences);
		}

		private async Task UpdateConferences(List<ConferenceV2> conferences) {
			if(conferences == null) {
				throw new ArgumentNullException(nameof(conferences));
			}

			var selectedDate = DateTime.Today;

			// Sorted newest start first, with ties broken by title descending; each card's join
			// and select commands post actions carrying that conference's own MeetingDN or Id.
			this.Conferences = conferences
				.OrderByDescending(c => c.Start)
				.ThenByDescending(c => c.Title)
				.Select(conf => new ConferenceV2ViewModel(conf, selectedDate)
					{
						JoinCommand = new AsyncCommand(async _ => {
							await _actionReceiver.Post(new DialAction { ConferenceDN = conf.MeetingDN });
						}),
						SelectedCommand = new AsyncCommand(async _ => {
							await _actionReceiver.Post(new SelectMeetingAction { ConfId = conf.Id });
						}),
					}
				).ToList();

			// Conferences is newest-first, so reversing before Take picks the earliest joinable
			// ones; with five joinable meetings at 9, 10, 11, 12 and 13 this keeps 9, 10 and 11.
			var conferencesToSubscribeTo = Conferences
				.Where(c => c.CanJoin)
				.Reverse()
				.Take(MAX_SUBSCRIPTIONS)
				.ToList();

			var tasks = new List<Task>();

			// Walks backwards so RemoveAt does not shift entries not yet visited; details whose
			// conference left the subscribed set are dropped and unsubscribed.
			for(int i = _detailViewModels.Count - 1; i >= 0; --i) {
				var detail = _detailViewModels[i];
				var id = detail.Conference.Id;

				var conference = conferencesToSubscribeTo.FirstOrDefault(c => c.Id == id);
				if(conference == null) {
					_detailViewModels.RemoveAt(i);
					tasks.Add(_ecapiConferenceInterface.DetailUnsubscribe(id));
				}
			}

			// Unsubscriptions finish before any new detail loads start, and the list is cleared so
			// the final WhenAll waits only on loads and updates.
			if(tasks.Count > 0) {
				await Task.WhenAll(tasks); tasks.Clear();
			}

			foreach(var vm in Conferences) {
				if(conferencesToSubscribeTo.Contains(vm)) {
					var detail = _detailViewModels.FirstOrDefault(b => b.Conference.Id == vm.Id);
					if(detail == null) {
						// A new detail is loaded only while visible; otherwise it waits for
						// MakeVisible to refresh it.
						detail = new ConferenceV2DetailViewModel(_ecapiConferenceInterface, vm, _actionReceiver);
						if(Visible) {
							tasks.Add(detail.LoadDetails());
						}
						_detailViewModels.Add(detail);
					} else if(Visible) {
						tasks.Add(detail.Update(vm, false));
					}

					// Inserting at the front while walking the newest-first list leaves the new
					// cards earliest-first at the top, with the old cards pushed behind them.
					Cards.Insert(0, new CardV2ViewModel(detail, _actionReceiver));
				} else {
					Cards.Insert(0, new CardV2ViewModel(vm, _actionReceiver));
				}
			}

			// Trims the old cards: with four old cards and three conferences, seven cards shrink
			// back to the three just inserted.
			while(Cards.Count > Conferences.Count) {
				Cards.RemoveAt(Cards.Count - 1);
			}

			await Task.WhenAll(tasks);

			WaitingForConferences = false;

			Changed("HaveMeetingsToday");
		}

		public async Task MakeVisible(bool visible) {
			if(Visible == visible) {
				return;
			}
			Visible = visible;

			List<Task> tasks = new List<Task>();

			foreach(var detailVM in _detailViewModels) {
				var id = detailVM.Conference.Id;

				// Hiding unsubscribes but keeps the detail objects, so showing again can refresh
				// each one with Update(vm, true); details with no matching conference are skipped.
				if(!Visible) {
					tasks.Add(_ecapiConferenceInterface.DetailUnsubscribe(id));
				} else {
					var vm = Conferences.FirstOrDefault(conf => conf.Id == id);
					if(vm != null) {
						tasks.Add(detailVM.Update(vm, true));
					}
				}
			}

			await Task.WhenAll(tasks);
		}

        public bool WaitingForConferences {
			get { return _waitingForConferences; }
			private set {
				if(_waitingForConferences == value) {
					return;
				}

				_waitingForConferences = value;

				Changed("HaveMeetingsToday");
				Changed("WaitingForConferences");
			}
		}

        public bool HaveMeetingsToday => !WaitingForConferences && Conferences.Count > 0;

        private List<ConferenceV2ViewModel> Conferences {
			get { return _conferences; }
			set {
				// A List only equals itself, and UpdateConferences always builds a new one, so
				// every update passes this check.
				if(Equals(Conferences, value)) {
					return;
				}

				_conferences = value;

				Changed("HaveMeetingsToday");
				Changed("Conferences");
			}
		}
	}
}
