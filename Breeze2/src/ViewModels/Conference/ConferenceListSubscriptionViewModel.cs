/*
 * Keeps one server subscription to a conference list, either for today or for a chosen date, and
 * passes the results on through a static weak event. ExpressInterestIn moves the subscription
 * between modes and dates. ConsumeStateImpl reacts to incoming state sections: when the change
 * sequence moves, it fetches the list and routes it through UpdateCache into a per-date cache or a
 * single today cache, and each cache raises the event. A cached list is dropped after
 * ForgetConferencesDelay once it stops being current, and dropping all interest schedules an
 * unsubscribe after the same delay. Both delays are cancelled through CancellationTokenSource
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using JetBrains.Annotations;
using Serilog;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using WeakEvent;

namespace Breeze2.ViewModels.Conference {
    [UsedImplicitly]
    public class ConferenceListSubscriptionViewModel : ControllerBase<ConferencesStateSection>, IDisposable {
        /// <summary>
        /// Handlers are kept by a WeakEventSource, so a listener that has been garbage-collected
        /// stops receiving updates even if it never unsubscribed.
        /// </summary>
        public static event EventHandler<ConferenceListUpdateArgs> ConferenceListUpdate {
            add => _eventSource.Subscribe(value);
            remove => _eventSource.Unsubscribe(value);
        }

        private static readonly WeakEventSource<ConferenceListUpdateArgs> _eventSource = new WeakEventSource<ConferenceListUpdateArgs>();
        /// <summary>
        /// Holds one token source per cached date; cancelling it stops that date's pending timed
        /// removal.
        /// </summary>
        private readonly Dictionary<DateTime, CancellationTokenSource> _dateCts = new Dictionary<DateTime, CancellationTokenSource>();
        /// <summary>
        /// Keys are midnight values, because UpdateCache and SetTimedInvalidationForDate apply
        /// DateTime.Date before using them.
        /// </summary>
        private readonly Dictionary<DateTime, List<ConferenceV2>> _dateCache = new Dictionary<DateTime, List<ConferenceV2>>();
        private readonly IEcapiConferenceInterface _ecapiConferenceInterface;
        private static readonly bool _debug = false;

        public static TimeSpan ForgetConferencesDelay { get; } = TimeSpan.FromMinutes(10);

        private ECAPIConferenceListStatus _status;
        private ECAPIConferenceListMode? _mode;
        private DateTime? _lastSubscribedDate;
        /// <summary>
        /// Holds the ChangeSequence of the last list fetched successfully; a state carrying the
        /// same value triggers no new fetch.
        /// </summary>
        private long _changeSeq;
        private CancellationTokenSource _todayCts;
        /// <summary>
        /// Holds the latest list for today, or null when none is known or after it has been
        /// forgotten.
        /// </summary>
        private List<ConferenceV2> _todayCache;

        public ConferenceListSubscriptionViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client, actionReceiver) {
            _ecapiConferenceInterface = new EcapiConferenceInterface(client);
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
        }

        /// <summary>
        /// Resubscribes when the day rolls over while the today tab is active. If today was
        /// subscribed on day D and the timer reports a time on D+1, e.Date differs from
        /// _lastSubscribedDate and the subscription moves to the new DateTime.Today.
        /// </summary>
        private async void UpdateTimer_Elapsed(object sender, DateTime e) {
            if (_mode == ECAPIConferenceListMode.TodayTab && _lastSubscribedDate != e.Date) { 
                await ExpressInterestIn(ECAPIConferenceListMode.TodayTab);
            }
        }

        public ECAPIConferenceListStatus Status {
            get => _status;
            private set {
                if (_status != value) {
                    _status = value;
                    Changed(nameof(Status));
                }
            }
        }

        private void Debug(string msg) {
            if (_debug) {
                Log.Debug("rdl conflist: " + msg);
            }
        }

        /// <summary>
        /// Sends the cached list for the date, or null Conferences when nothing is cached, so
        /// listeners also learn when a date has been cleared.
        /// </summary>
        private void RaiseConferencesOnDate(DateTime date) {
            if (!_dateCache.TryGetValue(date, out var result)) {
                result = null;
            }
            Debug($"raise MeetingsTab for {date} - {result?.Count.ToString() ?? "null"} confs");
            _eventSource.Raise(this, new ConferenceListUpdateArgs {
                Status = ECAPIConferenceListStatus.Active,
                SubscriptionDate = date,
                Mode = ECAPIConferenceListMode.MeetingsTab,
                Conferences = result
            });
        }

        /// <summary>
        /// New data or a clear for the date cancels any pending timed removal for it; passing null
        /// removes the entry and still raises the event.
        /// </summary>
        private void UpdateDateCache(DateTime date, List<ConferenceV2> confs) {
            if (_dateCts.TryGetValue(date, out var cts)) {
                cts.Cancel();
            }
            if (confs == null) {
                _dateCache.Remove(date);
            } else {
                _dateCache[date] = confs;
            }
            RaiseConferencesOnDate(date);
        }

        private void RaiseConferencesToday() {
            Debug($"raise TodayTab - {_todayCache?.Count.ToString() ?? "null"} confs");
            _eventSource.Raise(this, new ConferenceListUpdateArgs {
                Status = ECAPIConferenceListStatus.Active,
                Mode = ECAPIConferenceListMode.TodayTab,
                Conferences = _todayCache
            });
        }

        /// <summary>
        /// Cancels the pending timed removal of today's list, stores the new value (null clears it)
        /// and raises the event.
        /// </summary>
        private void UpdateTodayCache(List<ConferenceV2> confs) {
            _todayCts?.Cancel();
            _todayCache = confs;
            RaiseConferencesToday();
        }

        /// <summary>
        /// Truncating to the calendar date makes cache keys match whatever the time of day; the
        /// date is not used for TodayTab.
        /// </summary>
        private void UpdateCache(ECAPIConferenceListMode mode, DateTime date, List<ConferenceV2> confs) {
            date = date.Date;
            switch (mode) {
                case ECAPIConferenceListMode.MeetingsTab:
                    UpdateDateCache(date, confs);
                    break;
                case ECAPIConferenceListMode.TodayTab:
                    UpdateTodayCache(confs);
                    break;
            }
        }

        private void SetTimedInvalidationForDate(DateTime date) {
            date = date.Date;

            if (_dateCts.TryGetValue(date, out var previousCts)) {
                previousCts.Cancel();
            }

            // Replaces any earlier schedule for the date, and the old one has just been cancelled.
            var cts = _dateCts[date] = new CancellationTokenSource();
            var token = cts.Token;

#pragma warning disable 4014
            // The delay runs on the calling thread's dispatcher. The captured token lets
            // UpdateDateCache or a newer schedule cancel the removal before it happens.
            Dispatcher.CurrentDispatcher.InvokeAsync(async () => {
                await Task.Delay(ForgetConferencesDelay);
                if (token.IsCancellationRequested) {
                    return;
                }
                UpdateDateCache(date, null);
            });
#pragma warning restore 4014
        }

        private void SetTimedInvalidationForToday() {
            _todayCts?.Cancel();
            _todayCts = new CancellationTokenSource();
            var token = _todayCts.Token;

#pragma warning disable 4014
            Dispatcher.CurrentDispatcher.InvokeAsync(async () => {
                await Task.Delay(ForgetConferencesDelay);
                if (token.IsCancellationRequested) {
                    return;
                }
                UpdateTodayCache(null);
            });
#pragma warning restore 4014
        }

        /// <summary>
        /// MeetingsTab needs the date to find its cache entry and throws ArgumentNullException
        /// without one; TodayTab does not use the date.
        /// </summary>
        private void SetTimedInvalidation(ECAPIConferenceListMode mode, DateTime? date = null) {
            switch (mode) {
                case ECAPIConferenceListMode.MeetingsTab:
                    if (date == null) {
                        throw new ArgumentNullException(nameof(date));
                    }
                    SetTimedInvalidationForDate((DateTime)date);
                    break;
                case ECAPIConferenceListMode.TodayTab:
                    SetTimedInvalidationForToday();
                    break;
            }
        }

        private CancellationTokenSource _unsubscribeCts;
        /// <summary>
        /// Each new value goes to OnUnsubscribeCtsChanged, which cancels the previous source, so
        /// assigning null cancels any pending unsubscribe.
        /// </summary>
        private CancellationTokenSource UnsubscribeCts {
            get => _unsubscribeCts;
            set {
                if (Equals(_unsubscribeCts, value)) return;
                // The inner assignment stores value first and then passes it as the new argument.
                OnUnsubscribeCtsChanged(_unsubscribeCts, _unsubscribeCts = value);
                Changed(nameof(UnsubscribeCts));
            }
        }

        [UsedImplicitly]
        public async void OnUnsubscribeCtsChanged(object oldObj, object newObj) {
            if (oldObj is CancellationTokenSource oldCts) {
                oldCts.Cancel();
            }
            if (!(newObj is CancellationTokenSource cts)) return;
            var token = cts.Token;
            await Task.Delay(ForgetConferencesDelay);
            if (token.IsCancellationRequested) {
                return;
            }
            await Unsubscribe();
        }

        /// <summary>
        /// A null mode drops interest. TodayTab always uses DateTime.Today and ignores dateIn.
        /// </summary>
        public async Task ExpressInterestIn(ECAPIConferenceListMode? mode, DateTime? dateIn = null) {
            var date = dateIn ?? DateTime.Today;
            if (mode == ECAPIConferenceListMode.TodayTab) {
                date = DateTime.Today;
            }
            if (date.Kind != DateTimeKind.Local) {
                Log.Warning($"Expressed interest in a date of kind '{date.Kind}' - {date}");
            }

            var previousSubscribedDate = _lastSubscribedDate;
            // On a mode change the old mode's cache starts its forget timer, because it will no
            // longer be refreshed.
            if (_mode != null && _mode != mode) {
                SetTimedInvalidation((ECAPIConferenceListMode)_mode, _lastSubscribedDate);
            }
            // After a move to a different date in MeetingsTab, the previous date's list stays
            // cached only until its timer runs out.
            if (previousSubscribedDate != null && previousSubscribedDate != date && mode == ECAPIConferenceListMode.MeetingsTab) {
                SetTimedInvalidationForDate(((DateTime)previousSubscribedDate));
            }

            // Going from some mode to none starts the delayed unsubscribe instead of dropping the
            // subscription at once.
            if (_mode != null && mode == null) {
                UnsubscribeCts = new CancellationTokenSource();
            }
            _mode = mode;
            if (mode != null) {
                UnsubscribeCts = null;
                await _ecapiConferenceInterface.ConferenceListSubscribeToDate(date);
                if (mode == ECAPIConferenceListMode.MeetingsTab) {
                    // Shows the cached data for the date at once, if there is any, while the fresh
                    // list arrives later through ConsumeStateImpl.
                    RaiseConferencesOnDate(date);
                }
                // Recorded only after the subscribe call has completed.
                _lastSubscribedDate = date;
            }
        }

        /// <summary>
        /// Acts only when no mode is active. It unsubscribes at once and clears both caches,
        /// raising events with null lists.
        /// </summary>
        public async Task ForceDisconnect() {
            if (_mode != null) {
                Log.Debug($"Ignoring request to force conference_list unsubscribe whilst mode is {_mode}");
                return;
            }
            // Captured first, because Unsubscribe clears _lastSubscribedDate.
            var date = _lastSubscribedDate;
            await Unsubscribe();
            UpdateTodayCache(null);
            if (date != null) {
                UpdateDateCache((DateTime)date, null);
            }
        }

        private async Task Unsubscribe() {
            // Clearing the date before the await makes a second call do nothing, so the server is
            // asked only once.
            if (_lastSubscribedDate != null) {
                _lastSubscribedDate = null;
                await _ecapiConferenceInterface.ConferenceListUnsubscribe();
            }
        }

        protected override async Task ConsumeStateImpl(ConferencesStateSection state) {
            // Ignores stale or repeated states; with Counter at 5, a state whose Counter is 5 or
            // lower returns here.
            if (state.Counter <= Counter) {
                return;
            }
            Status = state.ConfList.Status;
            var changed = _changeSeq != state.ConfList.ChangeSequence;
            // Status has already been published even when no list needs fetching.
            if (!changed || _mode == null) {
                return;
            }

            var mode = (ECAPIConferenceListMode)_mode;
            var resp = await _ecapiConferenceInterface.GetConferenceList(mode);
            // A failed fetch leaves _changeSeq and Counter unchanged, so a later state with the
            // same sequence fetches again.
            if (resp == null) {
                return;
            }

            _changeSeq = state.ConfList.ChangeSequence;
            var status = state.ConfList.Status;
            DateTime? subscriptionDate = null;
            var sb = state.ConfList.Subscription;
            if (sb != null) subscriptionDate = sb.Start.FromTimestamp().Date;

            if (status == ECAPIConferenceListStatus.Inactive) {
                // Inactive means the server has not acted on the subscription. It is retried only
                // for today or later dates, and any pending unsubscribe is cancelled first.
                if (_mode != null && _lastSubscribedDate != null && _lastSubscribedDate >= DateTime.Today) {
                    var retryDate = (DateTime)_lastSubscribedDate;
                    Log.Warning("Conference subscription request not actioned, retrying");
                    UnsubscribeCts = null;
                    await _ecapiConferenceInterface.ConferenceListSubscribeToDate(retryDate);
                }
            } else if (status == ECAPIConferenceListStatus.Active) {
                if (subscriptionDate != null) {
                    UpdateCache(mode, (DateTime)subscriptionDate, resp.Conferences);
                }
            } else {
                // Any other status is passed on with no conference list.
                Debug($"raise {mode} - status {status}");
                _eventSource.Raise(this, new ConferenceListUpdateArgs { Status = status, Mode = mode });
            }

            // Counter moves forward only after a list has been fetched; the early returns above
            // leave it unchanged.
            Counter = state.Counter;
        }

        #region IDisposable

        private bool _disposed;

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only once. Because the method is async void, callers do not wait for Unsubscribe to
        /// finish.
        /// </summary>
        protected async void Dispose(bool disposing) {
            if (_disposed) return;

            _disposed = true;

            await Unsubscribe();
        }

        #endregion
    }
}
