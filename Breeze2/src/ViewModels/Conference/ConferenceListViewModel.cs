/*
 * Keeps the meetings list in step with conference state sections from the client and tracks which
 * conference is selected and shown in detail. ConsumeStateImpl rebuilds the item view models only
 * when the state counter has advanced, keeps the earlier selection by id, and then falls back to
 * SelectFirstConference. Every selection goes through SelectedCommand, which drops the old
 * conference's detail subscription and creates a new detail view model. MakeVisible refreshes or
 * unsubscribes that detail view as the list is shown or hidden. A timer tick re-splits the items
 * into today and future and refreshes each item's times.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Conference
{
    public class ConferenceListViewModel : ControllerBase<ConferencesStateSection>, IConferenceList
    {
        /// <summary>
        /// Items are keyed by conference id, so state updates and selection can find existing
        /// entries by id.
        /// </summary>
        private readonly IndexedCollection<ConferenceViewModel, string> _items
            = new IndexedCollection<ConferenceViewModel, string>(c => c.Id);
        private readonly IEcapiClient _client;
        private readonly IEcapiConferenceInterface _ecapiConference;

        public ConferenceListViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client, actionReceiver)
        {
            _client = client;
            _ecapiConference = new EcapiConferenceInterface(client);

            // Timer ticks are needed because the today/future grouping depends on the current
            // date, not only on incoming state.
            UpdateTimer.Elapsed += HandleUpdateElapsed;

            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        private bool _visible;
        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed("Visible");
            }
        }

        public async Task MakeVisible(bool visible)
        {
            // Visible is always assigned, but the detail work below runs only when the value
            // actually flipped. A repeated call with the same value does nothing more.
            var changed = !(Visible == visible);
            Visible = visible;
            if (!changed) {
                return;
            }
            if (SelectedConferenceDetailViewModel == null) {
                return;
            }
            // On show, the selected item is passed to the existing detail view model. On hide, the
            // detail subscription for its conference is dropped.
            if (Visible) {
                var vm = _items.FirstOrDefault(a => a.Selected);
                if (vm != null) {
                    await SelectedConferenceDetailViewModel.Update(vm, true);
                }
            } else {
                await _ecapiConference.DetailUnsubscribe(SelectedConferenceDetailViewModel.Conference.Id);
            }
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            ShareIntoMeetingEnabled = capabilities.Get(ECAPIEndpointCapability.AppShareContentIntoMeetings);
        }

        /// <summary>
        /// Both lists are rebuilt as new collections on every read, so bindings pick up fresh
        /// contents when the Changed notifications in ConsumeStateImpl and HandleUpdateElapsed
        /// fire.
        /// </summary>
        public ObservableCollection<ConferenceViewModel> TodayItems => new ObservableCollection<ConferenceViewModel>(_items.Where(StartsToday));
        public ObservableCollection<ConferenceViewModel> FutureItems => new ObservableCollection<ConferenceViewModel>(_items.Where(StartsInFuture));
        public ObservableCollection<ConferenceViewModel> Items => _items;

        private bool _shareIntoMeetingEnabled;
        public bool ShareIntoMeetingEnabled
        {
            get => _shareIntoMeetingEnabled;
            set { if (_shareIntoMeetingEnabled == value) return; _shareIntoMeetingEnabled = value; Changed("ShareIntoMeetingEnabled"); }
        }

        /// <summary>
        /// Derived value. The setters of NoTodayItems and NoFutureItems raise its change
        /// notification.
        /// </summary>
        public bool NoItems => NoTodayItems && NoFutureItems;

        private bool _noTodayItems;
        public bool NoTodayItems
        {
            get => _noTodayItems;
            private set { if (_noTodayItems == value) return; _noTodayItems = value; Changed("NoItems"); Changed("NoTodayItems"); }
        }

        private bool _noFutureItems;
        public bool NoFutureItems
        {
            get => _noFutureItems;
            private set { if (_noFutureItems == value) return; _noFutureItems = value; Changed("NoItems"); Changed("NoFutureItems"); }
        }

        public AsyncCommand SelectedCommand => new AsyncCommand(async vm =>
        {
            // Ignores arguments that are not conferences and re-selection of the conference
            // already in detail, so a repeated click does not unsubscribe and rebuild the detail
            // view.
            if (!(vm is ConferenceViewModel conf) || conf.Id == SelectedConferenceDetailViewModel?.Conference.Id) {
                return;
            }

            // Only one item carries Selected at a time: the previous one is cleared before the new
            // one is set.
            var oldSelected = _items.FirstOrDefault(c => c.Selected);
            if (oldSelected != null) {
                oldSelected.Selected = false;
            }
            conf.Selected = true;

            if (SelectedConferenceDetailViewModel != null) {
                await _ecapiConference.DetailUnsubscribe(SelectedConferenceDetailViewModel.Conference.Id);
            }

            // Each selection gets a fresh detail view model with its own conference interface.
            // Details load here only when the list is visible; otherwise they wait until
            // MakeVisible shows it.
            SelectedConferenceDetailViewModel = new ConferenceDetailViewModel(this, new EcapiConferenceInterface(_client), conf);
            if (Visible) {
                await SelectedConferenceDetailViewModel.LoadDetails();
            }
        });

        private ConferenceDetailViewModel _selectedConferenceDetailViewModel;
        public ConferenceDetailViewModel SelectedConferenceDetailViewModel
        {
            get => _selectedConferenceDetailViewModel;
            set { if (Equals(_selectedConferenceDetailViewModel, value)) return; _selectedConferenceDetailViewModel = value; Changed("HaveConferenceSelected"); Changed("SelectedConferenceDetailViewModel");  }
        }

        public bool HaveConferenceSelected => SelectedConferenceDetailViewModel != null;

        /// <summary>
        /// Grouping compares start dates only. For example, a conference that started at 23:00
        /// yesterday counts as today, because yesterday's date is less than or equal to today.
        /// </summary>
        private bool StartsToday(ConferenceViewModel c) => c.Start.Date <= DateTime.Today;
        private bool StartsInFuture(ConferenceViewModel c) => c.Start.Date > DateTime.Today;

        protected override async Task ConsumeStateImpl(ConferencesStateSection state)
        {
            // The counter makes this skip stale or repeated sections. If counter 5 has already
            // been consumed, a section with counter 5 is ignored entirely.
            if (state.Counter > Counter) {

                // The selection is remembered by id because new item objects are built below.
                var selected = _items.FirstOrDefault(c => c.Selected);
                var selectedId = selected?.Id;

                // New view models are ordered by start time, newest first. Each gets its own Join
                // and Share commands that post a DialAction for its conference id, with Share
                // marked content-only. All of them use this list's SelectedCommand.
                var toAdd = state.Conferences
                    .OrderByDescending(c => c.Start)
                    .Select(c => new ConferenceViewModel(c) {
                        JoinCommand = new AsyncCommand(async _ =>
                        {
                            await Post(new DialAction {
                                ConferenceId = c.Id,
                            });
                        }),
                        ShareCommand = new AsyncCommand(async _ =>
                        {
                            await Post(new DialAction {
                                ConferenceId = c.Id,
                                Type = CallType.ContentOnly
                            });
                        }),
                        SelectedCommand = SelectedCommand,
                        Selected = c.Id == selectedId,
                    });

                _items.UpdateMoveToTop(toAdd, state.Conferences.Count);

                // After the merge, the stored item for the old id is marked selected again. It is
                // passed to the detail pane when that pane exists and the list is visible. If the
                // id is gone, this block is skipped and SelectFirstConference below picks a
                // replacement.
                if (selectedId != null && _items.ContainsKey(selectedId)) {
                    var vm = _items.Lookup(selectedId);
                    vm.Selected = true;
                    if (SelectedConferenceDetailViewModel != null && Visible) {
                        await SelectedConferenceDetailViewModel.Update(vm);
                    }
                }

                Changed("Items");
                Changed("TodayItems");
                Changed("FutureItems");

                Counter = state.Counter;

                NoTodayItems = !_items.Any(StartsToday);
                NoFutureItems = !_items.Any(StartsInFuture);

                await SelectFirstConference();
            }
        }

        /// <summary>
        /// Does nothing while any item is selected. Otherwise it prefers the first today item, then
        /// the first future item. With no items at all, it drops the detail subscription and clears
        /// the pane, so HaveConferenceSelected becomes false.
        /// </summary>
        public async Task SelectFirstConference()
        {
            if (_items.FirstOrDefault(vm => vm.Selected) == null)
            {
                if (TodayItems.Count > 0) {
                    await SelectedCommand.ExecuteAsync(TodayItems[0]);
                } else if (FutureItems.Count > 0) {
                    await SelectedCommand.ExecuteAsync(FutureItems[0]);
                } else if (SelectedConferenceDetailViewModel != null) {
                    await _ecapiConference.DetailUnsubscribe(SelectedConferenceDetailViewModel.Conference.Id);
                    SelectedConferenceDetailViewModel = null;
                }
            }
        }

        /// <summary>
        /// The match is by id only, and unknown ids are logged and ignored. A known id goes through
        /// SelectedCommand, so picking the conference already in detail changes nothing.
        /// </summary>
        public async Task SelectConferenceById(string confId, DateTime? date)
        {
            var vm = _items.FirstOrDefault(c => c.Id == confId);
            if (vm == null) {
                Log.Warning("Tried to select a conference that didn't exist");
                return;
            }
            await SelectedCommand.ExecuteAsync(vm);
        }

        /// <summary>
        /// Each of these commands only posts one action, and a new command instance is built on
        /// each property read.
        /// </summary>
        public ICommand JoinConferenceCommand => new AsyncCommand(async _ =>
        {
            await Post(new ChangePopupAction {
                Popup = Breeze2Popup.JoinConference,
                Visible = true,
            });
        });

        public ICommand ManageConferencesCommand => new AsyncCommand(async _ =>
        {
            await Post(new ManageConferencesAction());
        });

        public ICommand ScheduleConferenceCommand => new AsyncCommand(async _ =>
        {
            await Post(new NewConferenceAction());
        });

        public ICommand StartMeetNowCommand => new AsyncCommand(async _ =>
        {
            await Post(new DialAction { MeetNow = true });
        });

        /// <summary>
        /// On each tick, the today/future lists and their empty flags are raised again. Each item
        /// also re-raises Start and End so bindings that depend on time update.
        /// </summary>
        private void HandleUpdateElapsed(object sender, DateTime now)
        {
            Changed("TodayItems");
            Changed("FutureItems");
            NoTodayItems = !_items.Any(StartsToday);
            NoFutureItems = !_items.Any(StartsInFuture);

            foreach (var item in Items) {
                item.Refresh();
            }
        }
    }
}
