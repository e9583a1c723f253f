/*
 * Builds the home list of conference cards from the conferences state section and keeps detail
 * view models for up to three joinable conferences. ConsumeStateImpl runs only for a state whose
 * Counter is newer than the stored one. It filters and orders the conferences, releases details
 * that left the subscribed set, creates or refreshes the remaining ones, and replaces Cards.
 * MakeVisible uses the same _detailViewModels, unsubscribing all of them when hidden and
 * refreshing them when shown. The calendar suggestion and waiting flags are fixed at false here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.ViewModels.Conference;
using CyviVex.ECAPI;
using CyviVex.Common;

namespace Breeze2.ViewModels.Home {
	public class HomeConferencesViewModel : Controller.ControllerBase<ConferencesStateSection>, IHomeConferenceProvider {
		public const int MAX_SUBSCRIPTIONS = 3;

		private readonly IEcapiConferenceInterface _ecapiConferenceInterface;
		private bool _visible;

		private List<ConferenceViewModel> _conferences = new List<ConferenceViewModel>();

		public ObservableCollection<IConferenceCard> Cards { get; } = new ObservableCollection<IConferenceCard>();

		private readonly List<ConferenceDetailViewModel> _detailViewModels = new List<ConferenceDetailViewModel>();

		public HomeConferencesViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client, actionReceiver) {
			_ecapiConferenceInterface = new EcapiConferenceInterface(client);
		}

		public bool Visible {
			get { return _visible; }
			set {
				if(_visible == value) {
					return;
				}

				_visible = value;
				Changed("Visible");
			}
		}

		public async Task MakeVisible(bool visible) {
			if(Visible == visible) {
				return;
			}
			Visible = visible;

			var tasks = new List<Task>();

			foreach(var detailVM in _detailViewModels) {
				var id = detailVM.Conference.Id;

				// Details stay in the list while hidden, so the next show can refresh them against
				// the current Conferences.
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

		/// <summary>
		/// Compares calendar dates only, so a conference starting on an earlier day also passes,
		/// while one starting tomorrow does not.
		/// </summary>
		private static bool StartsToday(CyviVex.ECAPI.Conference c) {
			return TimingHelpers.FromTimestamp(c.Start).Date <= DateTime.Today;
		}

		private List<ConferenceViewModel> Conferences {
			get { return _conferences; }
			set {
				if(Equals(Conferences, value)) {
					return;
				}

				_conferences = value;

				Changed("HaveMeetingsToday");
				Changed("Conferences");
			}
		}

		public bool ShowConnectCalendarSuggestion => false;

		public bool WaitingForConferences => false;

		public bool HaveMeetingsToday => Conferences.Count > 0;

		protected override async Task ConsumeStateImpl(ConferencesStateSection state) {
			// Older or repeated counters are ignored, and the counter is stored before any await.
			if(state.Counter > Counter) {
				Counter = state.Counter;

				// Keeps conferences starting today or earlier, newest first; each join command
				// posts a DialAction with the conference Id.
				Conferences = state.Conferences
					.Where(c => StartsToday(c))
					.OrderByDescending(c => c.Start)
					.Select(conference => new ConferenceViewModel(conference) {
						JoinCommand = new AsyncCommand(async _ => {
							await Post(new DialAction { ConferenceId = conference.Id });
						}),
					}).ToList();

				var tasks = new List<Task>();

				// Takes the earliest joinable conferences first, up to MAX_SUBSCRIPTIONS.
				var conferencesToSubscribeTo = Conferences
					.Where(c => c.CanJoin)
					.OrderBy(c => c.Start)
					.Take(MAX_SUBSCRIPTIONS)
					.ToList();

				// The backwards walk keeps indices valid while removing, and unsubscribes are
				// awaited before new detail loads begin.
				for(int i = _detailViewModels.Count - 1; i >= 0; --i) {
					var detail = _detailViewModels[i];
					var id = detail.Conference.Id;

					var conference = conferencesToSubscribeTo.FirstOrDefault(c => c.Id == id);
					if(conference == null) {
						_detailViewModels.RemoveAt(i);
						tasks.Add(_ecapiConferenceInterface.DetailUnsubscribe(id));
					}
				}

				if(tasks.Count > 0) {
					await Task.WhenAll(tasks); tasks.Clear();
				}

				foreach(var vm in Conferences) {
					if(conferencesToSubscribeTo.Contains(vm)) {
						var detail = _detailViewModels.FirstOrDefault(b => b.Conference.Id == vm.Id);
						if(detail == null) {
							// Each new detail gets its own EcapiConferenceInterface built from
							// Client rather than the shared _ecapiConferenceInterface.
							detail = new ConferenceDetailViewModel(this, new EcapiConferenceInterface(Client), vm);
							if(Visible) {
								tasks.Add(detail.LoadDetails());
							}
							_detailViewModels.Add(detail);
						} else if(Visible) {
							tasks.Add(detail.Update(vm, false));
						}

						// Front insertion over the newest-first list leaves the new cards
						// earliest-first; the loop below then trims the old cards from the end.
						Cards.Insert(0, new CardViewModel(detail));
					} else {
						Cards.Insert(0, new CardViewModel(vm));
					}

				}

				while(Cards.Count > Conferences.Count) {
					Cards.RemoveAt(Cards.Count - 1);
				}

				Changed("Cards");

				await Task.WhenAll(tasks);
			}
		}
	}
}
