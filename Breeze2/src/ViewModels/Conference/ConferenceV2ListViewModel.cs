/*
 * Keeps a day's meeting list and the selected meeting's detail view in sync with conference list
 * updates and the user's date choice. The constructor hooks events on UpdateTimer, Capabilities,
 * ConferenceListSubscriptionViewModel and ConnectCalendarSuggestionViewModel. ConferenceListUpdate
 * filters updates and merges them into Items. PrioritySelect then picks a selection, which goes
 * through SelectedCommand and creates the detail view model. Changing SelectedDate posts a new
 * ConferenceListAction while visible. Hiding the view starts a delayed reset of the date to today,
 * and showing it again cancels that reset.
 */
using System;
using System.Linq;
using System.Threading;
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
    public class ConferenceV2ListViewModel : ViewModel, IConferenceList
    {
        /// <summary>
        /// _ecapiConference is used only to unsubscribe details of a replaced detail view model,
        /// while _ecapiClient builds a fresh EcapiConferenceInterface for each new detail view
        /// model.
        /// </summary>
        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiConferenceInterface _ecapiConference;
        private readonly IEcapiClient _ecapiClient;

        private bool _showConnectCalendarSuggestion;
        public bool ShowConnectCalendarSuggestion
        {
            get { return _showConnectCalendarSuggestion; }
            private set
            {
                if (_showConnectCalendarSuggestion == value) return;
                _showConnectCalendarSuggestion = value;
                Changed(nameof(ShowConnectCalendarSuggestion));
            }
        }
        private void CalendarSuggestionChanged(object sender, bool e)
        {
            ShowConnectCalendarSuggestion = e;
        }

        /// <summary>
        /// Keyed by conference Id, so PrioritySelect can find an item with TryLookup without
        /// scanning the list.
        /// </summary>
        public IndexedCollection<ConferenceV2ViewModel, string> Items
        {
            get;
        } = new IndexedCollection<ConferenceV2ViewModel, string>(c => c.Id);

        private CancellationTokenSource _revertDateCts;
        /// <summary>
        /// Replacing the source cancels the previous one's pending date reset and, if the new value
        /// is non-null, starts a new one; assigning the same instance does nothing.
        /// </summary>
        private CancellationTokenSource RevertDateCts
        {
            get { return _revertDateCts; }
            set
            {
                if (Equals(_revertDateCts, value)) return;
                var oldValue = RevertDateCts;
                _revertDateCts = value;
                OnRevertDateCtsChanged(oldValue, RevertDateCts);
                Changed(nameof(RevertDateCts));
            }
        }
        /// <summary>
        /// The token is read before the delay, so cancelling this source while the delay runs stops
        /// the reset. For example, if the view is hidden, a new source is assigned; showing it
        /// again sets null, which cancels the source and leaves SelectedDate unchanged.
        /// </summary>
        public async void OnRevertDateCtsChanged(object oldObj, object newObj)
        {
            var oldCts = oldObj as CancellationTokenSource;
            if (oldCts != null)
            {
                oldCts.Cancel();
            }

            var cts = newObj as CancellationTokenSource;
            if (cts == null) return;
            var token = cts.Token;
            await Task.Delay(ConferenceListSubscriptionViewModel.ForgetConferencesDelay);
            if (token.IsCancellationRequested)
            {
                return;
            }

            // Reset SelectedDate to today
            SelectedDate = DateTime.Today;
        }

        private void ResetConferences()
        {
            // Clearing the selection also clears the detail view model through
            // OnSelectedConferenceViewModelChanged, which unsubscribes the old details.
            Items.Clear();
            SelectedConferenceViewModel = null;
        }

        /// <summary>
        /// Updates pass through filters in order: wrong mode is ignored, the status is always
        /// recorded, then anything not Active or not for the displayed day stops here.
        /// </summary>
        private async void ConferenceListUpdate(object sender, ConferenceListUpdateArgs e)
        {
            if (e.Mode != ECAPIConferenceListMode.MeetingsTab) return;

            Status = e.Status;

            if (e.Status != ECAPIConferenceListStatus.Active)
            {
                return;
            }

            // A null SubscriptionDate compares unequal, so such updates are dropped like those for
            // another day.
            if (e.SubscriptionDate?.Date != SelectedDate.Date) return;

            // A null conference list on an Active update means loading is still under way, so the
            // list is emptied and the spinner is shown.
            WaitingForConferences = e.Conferences == null;
            if (WaitingForConferences)
            {
                ResetConferences();
                return;
            }

            // Captured before the merge so that the earlier selection can be restored by
            // PrioritySelect afterwards.
            var selectedId = SelectedConferenceDetailViewModel?.ConferenceViewModel.Id;

            // Ordered by latest start first, with ties broken by title descending. Each item gets
            // Join and Share commands that post a DialAction for its MeetingDN; Share adds the
            // ContentOnly call type.
            var toAdd = e.Conferences
                .OrderByDescending(c => c.Start)
                .ThenByDescending(c => c.Title)
                .Select(c => new ConferenceV2ViewModel(c, SelectedDate)
                {
                    JoinCommand = new AsyncCommand(async _ =>
                    {
                        await _actionReceiver.Post(new DialAction
                        {
                            ConferenceDN = c.MeetingDN
                        });
                    }),
                    ShareCommand = new AsyncCommand(async _ =>
                    {
                        await _actionReceiver.Post(new DialAction
                        {
                            ConferenceDN = c.MeetingDN,
                            Type = CallType.ContentOnly
                        });
                    }),
                    SelectedCommand = SelectedCommand
                });

            Items.UpdateMoveToTop(toAdd, e.Conferences.Count);

            if(Items.Count > 0)
            {
                var now = DateTime.Now;

                // Picks the first item in Items order that is in progress or not yet started. If
                // all are over, it falls back to the first item.
                var next = Items.FirstOrDefault(vm => vm.Now || vm.Start >= now) ?? Items[0];

                // The candidates are tried in priority order: a pending id from
                // SelectConferenceById, then the prior selection, then the next meeting.
                await PrioritySelect(_intendedSelectedId, selectedId, next?.Id);
            }
            else
            {
                SelectedConferenceViewModel = null;
            }

            // The detail view is re-pointed at the rebuilt item with the same Id so it shows the
            // updated data.
            if (SelectedConferenceDetailViewModel != null)
            {
                var newSelected = Items.FirstOrDefault(c => c.Id == SelectedConferenceDetailViewModel.Conference.Id);
                if (newSelected != null)
                {
                    await SelectedConferenceDetailViewModel.Update(newSelected, false);
                }
            }

            Changed(nameof(NoConferences));
            // A pending id is discarded after any update that reaches this point, whether or not
            // it was found.
            _intendedSelectedId = null;
        }

        /// <summary>
        /// Null ids and ids not in Items are skipped, and only the first match is selected. If none
        /// match, the selection is left as it is.
        /// </summary>
        private async Task PrioritySelect(params string[] ids)
        {
            foreach (var id in ids)
            {
                if (id == null) continue;
                ConferenceV2ViewModel vm;
                if(!Items.TryLookup(id, out vm))
                {
                    continue;
                }

                await SelectedCommand.ExecuteAsync(vm);
                break;
            }
        }

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed(nameof(Visible));
            }
        }
        /// <summary>
        /// Returns early when the state is unchanged, so repeated calls do not restart or cancel
        /// the date reset.
        /// </summary>
        public async Task MakeVisible(bool visible)
        {
            if (Visible == visible)
            {
                return;
            }

            Visible = visible;

            if (Visible)
            {
                // Cancels any pending reset to today started when the view was hidden.
                RevertDateCts = null;

                var detailVM = SelectedConferenceDetailViewModel;
                if (detailVM != null)
                {
                    // Reloads the current detail with the flag set to true, unlike list updates,
                    // which pass false.
                    await SelectedConferenceDetailViewModel.Update(detailVM.ConferenceViewModel, true);
                }
            }
            else
            {
                RevertDateCts = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Event hooks are attached last, after the fields they rely on are set.
        /// </summary>
        public ConferenceV2ListViewModel(IEcapiClient client, IActionReceiver actionReceiver)
        {
            _actionReceiver = actionReceiver;
            _ecapiClient = client;
            _ecapiConference = new EcapiConferenceInterface(client);

            UpdateTimer.Elapsed += HandleUpdateElapsed;
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
            ConferenceListSubscriptionViewModel.ConferenceListUpdate += ConferenceListUpdate;
            ConnectCalendarSuggestionViewModel.ShowSuggestion += CalendarSuggestionChanged;
        }

        private bool _shareIntoMeetingEnabled;

        public bool ShareIntoMeetingEnabled
        {
            get { return _shareIntoMeetingEnabled; }
            private set
            {
                if (_shareIntoMeetingEnabled == value) return;
                _shareIntoMeetingEnabled = value;
                Changed(nameof(ShareIntoMeetingEnabled));
            }
        }
        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            // Share into meetings follows the endpoint's AppShareContentIntoMeetings capability on
            // every capability change.
            ShareIntoMeetingEnabled = capabilities.Get(ECAPIEndpointCapability.AppShareContentIntoMeetings);
        }

        private bool _waitingForConferences;
        public bool WaitingForConferences
        {
            get
            {
                return _waitingForConferences;
            }
            // Each change also calls OnShowSpinnerChanged. When the value becomes true, that
            // method sets it to true again, which stops at the equality check, and then clears the
            // list.
            private set
            {
                if (_waitingForConferences == value) return;
                _waitingForConferences = value;
                Changed(nameof(NoConferences));
                OnShowSpinnerChanged();
                Changed(nameof(ShowSpinner));
                Changed(nameof(WaitingForConferences));
            }

        }

        /// <summary>
        /// True only once loading has finished and the merged list is empty, so the empty state
        /// never shows alongside the spinner.
        /// </summary>
        public bool NoConferences
        {
            get { return !WaitingForConferences && Items.Count == 0; }
        }

        private ECAPIConferenceListStatus _status;

        /// <summary>
        /// Any status other than Active turns ShowSpinner on. Through OnShowSpinnerChanged this
        /// sets WaitingForConferences and clears the list, so leaving Active always discards the
        /// shown meetings.
        /// </summary>
        private ECAPIConferenceListStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value) return;
                _status = value;
                OnShowSpinnerChanged();
                Changed(nameof(ShowSpinner));
                Changed(nameof(Status));
            }
        }
        public bool ShowSpinner => Status != ECAPIConferenceListStatus.Active || WaitingForConferences;

        /// <summary>
        /// Only acts when the spinner should show. Calling it repeatedly is harmless because the
        /// WaitingForConferences setter ignores an unchanged value.
        /// </summary>
        public void OnShowSpinnerChanged()
        {
            if (!ShowSpinner) return;
            WaitingForConferences = true;
            ResetConferences();
        }

        private DateTime _selectedDate = DateTime.Today;
        /// <summary>
        /// The stored value is always local midnight. The equality check compares the raw value,
        /// though. Setting today at 10:30 while today's midnight is stored passes the check and
        /// stores midnight again. OnSelectedDateChanged then sees equal dates and posts nothing,
        /// but change notifications still fire.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                if (Equals(_selectedDate, value)) return;
                var oldValue = SelectedDate;
                _selectedDate = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, DateTimeKind.Local);
                Changed(nameof(CanBrowseToPreviousDay));
                Changed(nameof(NextDayCommand));
                Changed(nameof(PreviousDayCommand));
                OnSelectedDateChanged(oldValue, SelectedDate);
                Changed(nameof(SelectedDate));
            }
        }

        /// <summary>
        /// The only checked way to change the date. It ignores the current date and any day before
        /// today.
        /// </summary>
        public void AdjustSelectedDate(DateTime newDate)
        {
            if (newDate == SelectedDate)
            {
                return;
            }

            if (!ValidateNewSelectedDate(newDate)) return;

            SelectedDate = newDate;
        }
        /// <summary>
        /// Drives the previous-day button. PreviousDayCommand itself does not check this, but
        /// AdjustSelectedDate rejects the move anyway.
        /// </summary>
        public bool CanBrowseToPreviousDay
        {
            get { return SelectedDate > DateTime.Today; }
        }

        private bool ValidateNewSelectedDate(DateTime newDate)
        {
            // Compares against today's midnight, so any time on today passes and yesterday fails.
            return newDate >= DateTime.Today;
        }

        /// <summary>
        /// A hidden view posts nothing, so the subscription keeps the old day until another date
        /// change happens while visible.
        /// </summary>
        public async void OnSelectedDateChanged(object oldObj, object newObj)
        {
            var oldDate = (DateTime)oldObj;
            var newDate = (DateTime)newObj;

            if (!newDate.Equals(oldDate) && Visible)
            {
                // Only post new ConferenceListAction if it's different to the current subscription
                await _actionReceiver.Post(new ConferenceListAction
                {
                    Mode = ECAPIConferenceListMode.MeetingsTab,
                    Date = newDate
                });
            }
        }

        /// <summary>
        /// Each get builds a new command, and each item view model stores the instance it got when
        /// created. Parameters that are not ConferenceV2ViewModel are ignored. A new detail view
        /// model is made only when the Id differs from the current detail, and details load only
        /// while visible.
        /// </summary>
        public AsyncCommand SelectedCommand
        {
            get
            {
                return new AsyncCommand(async vm =>
                {
                    var conf = vm as ConferenceV2ViewModel;
                    if (conf == null)
                    {
                        return;
                    }

                    SelectedConferenceViewModel = conf;
                    if (conf.Id != SelectedConferenceDetailViewModel?.Conference.Id)
                    {
                        SelectedConferenceDetailViewModel = new ConferenceV2DetailViewModel(new EcapiConferenceInterface(_ecapiClient), conf, _actionReceiver);
                    }

                    if (Visible)
                    {
                        await SelectedConferenceDetailViewModel.LoadDetails();
                    }
                });
            }
        }
        private ConferenceV2ViewModel _selectedConferenceViewModel;

        private ConferenceV2ViewModel SelectedConferenceViewModel
        {
            get { return _selectedConferenceViewModel; }
            set
            {
                if (Equals(_selectedConferenceViewModel, value)) return;
                var oldValue = SelectedConferenceViewModel;
                _selectedConferenceViewModel = value;
                Changed(nameof(HaveConferenceSelected));
                OnSelectedConferenceViewModelChanged(oldValue, SelectedConferenceViewModel);
                Changed(nameof(SelectedConferenceViewModel));
            }
        }
        /// <summary>
        /// Keeps the Selected flag on exactly the old and new items. Clearing the selection also
        /// drops the detail view model.
        /// </summary>
        public void OnSelectedConferenceViewModelChanged(object oldObj, object newObj)
        {
            var oldVM = oldObj as ConferenceV2ViewModel;
            if (oldVM != null)
            {
                oldVM.Selected = false;
            }

            var newVM = newObj as ConferenceV2ViewModel;
            if (newVM != null)
            {
                newVM.Selected = true;
            }
            else
            {
                SelectedConferenceDetailViewModel = null;
            }
        }

        private ConferenceV2DetailViewModel _selectedConferenceDetailViewModel;
        public ConferenceV2DetailViewModel SelectedConferenceDetailViewModel
        {
            get { return _selectedConferenceDetailViewModel; }
            private set
            {
                if (Equals(_selectedConferenceDetailViewModel, value)) return;
                var oldValue = SelectedConferenceDetailViewModel;
                _selectedConferenceDetailViewModel = value;
                OnSelectedConferenceDetailViewModelChanged(oldValue, SelectedConferenceDetailViewModel);
                Changed(nameof(SelectedConferenceDetailViewModel));
            }
        }
        /// <summary>
        /// Only the replaced detail is unsubscribed. The new detail subscribes when SelectedCommand
        /// calls LoadDetails.
        /// </summary>
        public async void OnSelectedConferenceDetailViewModelChanged(object oldObj, object newObj)
        {
            var oldVM = oldObj as ConferenceV2DetailViewModel;
            if (oldVM != null)
            {
                await _ecapiConference.DetailUnsubscribe(oldVM.Conference.Id);
            }
        }

        public bool HaveConferenceSelected
        {
            get { return SelectedConferenceViewModel != null; }
        }

        /// <summary>
        /// Set when a selection request arrives before its list is available, and consumed by the
        /// next accepted list update.
        /// </summary>
        private string _intendedSelectedId;

        /// <summary> Selects the conference that has Id confId.
        /// If the conference with that id hasn't been loaded yet, it selects it once it loads.
        /// </summary>
        public async Task SelectConferenceById(string confId, DateTime? date)
        {
            // Only a request for today switches days. For example, with tomorrow shown, a request
            // for today moves the date back and stores the id so the next update for today selects
            // it. Requests for other dates fall through to the current list.
            if (date != null && date == DateTime.Today && date.Value != SelectedDate)
            {
                AdjustSelectedDate(date.Value);
                _intendedSelectedId = confId;
                return;
            }

            // While loading, the id is kept for the pending update instead of searching an empty
            // list.
            if (WaitingForConferences)
            {
                _intendedSelectedId = confId;
                return;
            }

            var vm = Items.FirstOrDefault(c => c.Id == confId);
            if (vm == null)
            {
                Log.Warning("Tried to select a conference that didn't exist");
                return;
            }

            await SelectedCommand.ExecuteAsync(vm);
        }

        /// <summary>
        /// Like the other command properties, this returns a new command on every get.
        /// </summary>
        public ICommand JoinConferenceCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new ChangePopupAction { Popup = Breeze2Popup.JoinConference, Visible = true });
                });
            }
        }

        public ICommand ManageConferencesCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new ManageConferencesAction());
                });
            }
        }
        public ICommand ScheduleConferenceCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new NewConferenceAction());
                });
            }
        }

        public ICommand StartMeetNowCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new DialAction { MeetNow = true });
                });
            }
        }

        public ICommand NextDayCommand
        {
            get
            {
                return new CyviVex.Common.BasicCommand(parameter =>
                {
                    // No upper limit applies, so the user can step forward indefinitely.
                    AdjustSelectedDate(SelectedDate.AddDays(1));
                });
            }
        }

        public ICommand PreviousDayCommand
        {
            get
            {
                return new CyviVex.Common.BasicCommand(parameter =>
                {
                    AdjustSelectedDate(SelectedDate.AddDays(-1));
                });
            }
        }

        /// <summary>
        /// On each tick, if the clock has passed midnight while an earlier day is shown, the view
        /// moves to the new day. Every item is refreshed too, so time-dependent state such as Now
        /// can change.
        /// </summary>
        private void HandleUpdateElapsed(object sender, DateTime now)
        {
            if (SelectedDate.Date < now.Date)
            {
                AdjustSelectedDate(now.Date);
            }

            foreach (var vm in Items)
            {
                vm.Refresh();
            }
        }
    }
}
