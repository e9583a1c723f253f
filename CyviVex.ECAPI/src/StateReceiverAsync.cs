using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Receives state and passes it to the registered listeners.
    /// Listeners can react to anything in the state,
    /// not just the aspect that caused an event
    /// </summary>
    public class StateReceiverAsync
    {
        /// <summary>
        /// Client through which every state request is sent, together with a per-call Guid token.
        /// </summary>
        private readonly JsonEcapiClient _client;
        /// <summary>
        /// Listeners notified on each successful poll. Add and Remove change it directly, and
        /// Notify reads it by index.
        /// </summary>
        private readonly List<IStateConsumer<State>> _listeners;
        /// <summary>
        /// Previous snapshot that PrintStateDiff compares against. It is set in the constructor and
        /// on every RunOnce path, so it is never null.
        /// </summary>
        private State _lastState;

        /// <summary>
        /// Only hides the error log in State. A failed response still yields a null State, and
        /// RunOnce still resets.
        /// </summary>
        public bool SupressErrors { get; set; } = false;

        /// <summary>
        /// Each get builds a new State in which every section is non-null, but Im.Searches is left
        /// empty. Callers must add an entry per ImCannedSearchType, because PrintStateDiff indexes
        /// All, Favourites and RecentCalls directly and a missing key throws KeyNotFoundException.
        /// </summary>
        private State EmptyState
        {
            get
            {
                return new State
                {
                    Im = new ImStateSection
                    {
                        Searches = new Dictionary<ImCannedSearchType, ImStateSectionSummary>(),
                        Avatars = new ImAvatarsSection(),
                    },
                    Calls = new CallStateSection(),
                    Setup = new SetupStateSection(),
                    Provisioning = new ProvisioningStateSection(),
                    Account = new AccountStateSection(),
                    Endpoint = new EndpointStateSection(),
                    DeviceSelection = new DeviceSelectionStateSection(),
                    Conferences = new ConferencesStateSection(),
                    Audio = new AudioStateSection(),
                    Video = new VideoStateSection(),
                    Version = new VersionStateSection(),
                    Notifications = new NotificationsStateSection(),
                    Options = new OptionsStateSection(),
                    Debug = new DebugStateSection(),
                };
            }
        }

        /// <summary>
        /// -1 means no previous snapshot. State sends a counter only when it is above 0, so both -1
        /// and 0 produce a request without one.
        /// </summary>
        private long _lastCounter = -1;

        public StateReceiverAsync(JsonEcapiClient client)
        {
            _client = client;
            _listeners = new List<IStateConsumer<State>>();

            _lastState = EmptyState;
            // Fills Searches with one blank summary per ImCannedSearchType, which satisfies the
            // keys PrintStateDiff looks up on the first poll.
            foreach (ImCannedSearchType s in Enum.GetValues(typeof(ImCannedSearchType)))
            {
                _lastState.Im.Searches.Add(s, new ImStateSectionSummary());
            }
        }

        public void AddListener(IStateConsumer<State> listener)
        {
            // List.Add accepts duplicates, so a listener added twice is notified twice per poll.
            _listeners.Add(listener);
        }

        public void RemoveListener(IStateConsumer<State> listener)
        {
            // List.Remove removes only the first matching entry and does nothing if the listener
            // is absent.
            _listeners.Remove(listener);
        }

        /// <summary>
        /// Performs one poll and returns false when a snapshot arrived, or true when the response
        /// was null and the stored state was reset. The stored counter and state change only after
        /// every listener has finished.
        /// </summary>
        public async Task<bool> RunOnce()
        {
            var token = Guid.NewGuid();
            // Guid.ToString uses the hyphenated format, so these 8 characters are the hex digits
            // before the first hyphen. They prefix every log line of this poll.
            string shortToken = token.ToString().Substring(0, 8);

            var state = await State(_lastCounter, token);

            if (state != null)
            {
                // Must run before _lastState is replaced, since the diff is measured against it.
                PrintStateDiff(state, shortToken);

                // If any listener throws, the awaited Task.WhenAll rethrows out of RunOnce before
                // the two assignments below. The next call then repeats with the old counter and
                // baseline.
                await Notify(state);

                _lastCounter = state.Counter;
                _lastState = state;

                return false;
            }

            // After a null response the next request carries no counter, and the next diff
            // compares against zeroed section counters.
            _lastCounter = -1;
            _lastState = EmptyState;
            // Same seeding as in the constructor. EmptyState leaves Searches empty, and
            // PrintStateDiff would throw on the next successful poll without it.
            foreach (ImCannedSearchType s in Enum.GetValues(typeof(ImCannedSearchType)))
            {
                _lastState.Im.Searches.Add(s, new ImStateSectionSummary());
            }
            return true;
        }

        /// <summary>
        /// Builds one debug line listing each section whose Counter differs from the previous
        /// snapshot, joined with ", ". For example, with 2 calls of which 1 ended, the calls part
        /// reads "calls -&gt; 5/2 calls (Layout)/1 alive".
        /// </summary>
        private void PrintStateDiff(State state, string token)
        {
            var changed = new List<string>();

            if (state.Im.Counter != _lastState.Im.Counter)
            {
                var desc = new System.Text.StringBuilder();
                desc.Append(string.Format("IM -> {0}/{1}", state.Im.Counter, state.Im.SearchSequence));

                if (_lastState.Im.Avatars.ChangeSeq != state.Im.Avatars.ChangeSeq)
                {
                    desc.Append(string.Format(" (avatars -> {0})", state.Im.Avatars.ChangeSeq));
                }

                var newSearches = state.Im.Searches;
                var oldSearches = _lastState.Im.Searches;

                // Both the new and old Searches dictionaries must contain All, Favourites and
                // RecentCalls. An absent key throws KeyNotFoundException.
                if (newSearches[ImCannedSearchType.All].SearchSequence != 
                    oldSearches[ImCannedSearchType.All].SearchSequence)
                {
                    desc.Append(
                        string.Format(" (all -> {0})", 
                        newSearches[ImCannedSearchType.All].SearchSequence));
                }
                if (newSearches[ImCannedSearchType.Favourites].SearchSequence != 
                    oldSearches[ImCannedSearchType.Favourites].SearchSequence)
                {
                    desc.Append(
                        string.Format(" (favourites -> {0})",
                        newSearches[ImCannedSearchType.Favourites].SearchSequence));
                }
                if (newSearches[ImCannedSearchType.RecentCalls].SearchSequence !=
                    oldSearches[ImCannedSearchType.RecentCalls].SearchSequence)
                {
                    desc.Append(
                        string.Format(" (calls -> {0})",
                        newSearches[ImCannedSearchType.RecentCalls].SearchSequence));
                }

                changed.Add(desc.ToString());
            }

            if (state.Calls.Counter != _lastState.Calls.Counter)
            {
                var desc = new System.Text.StringBuilder();
                desc.Append(string.Format("calls -> {0}", state.Calls.Counter));

                var all = state.Calls.Calls.Count;
                // Singular only for exactly 1, so 0 calls and 2 calls both print "calls".
                desc.Append(string.Format("/{0} call{1}", all, all == 1 ? "" : "s"));
                if (all > 0) {
                    // Only the first call's Layout is printed, and only when at least one call
                    // exists.
                    desc.Append(string.Format(" ({0})", state.Calls.Calls[0].Layout));
                }
                // The alive count is appended only when some calls are Ended. For example, 3 calls
                // with 1 Ended adds "/2 alive".
                var alive = state.Calls.Calls.FindAll(s => s.State != Enums.ECAPICallState.Ended).Count;
                if (alive != all)
                {
                    desc.Append(string.Format("/{0} alive", alive));
                }

                changed.Add(desc.ToString());
            }

            if (state.Setup.Counter != _lastState.Setup.Counter)
            {
                var setup = state.Setup;
                var desc = new System.Text.StringBuilder();
                desc.Append(string.Format("setup -> {0}/EVSIP {1}", setup.Counter, setup.EvsipConnected));
                if (setup.UpgradeProgress.HasValue)
                {
                    desc.Append(string.Format("/upgrade {0}", setup.UpgradeProgress.Value));
                }
                var proxy = setup.Proxy;
                // True only when Proxy is non-null and Supported is true.
                if (proxy?.Supported == true)
                {
                    // A null Settings is reported as disabled.
                    var proxyState = (proxy.Settings?.Enabled ?? false) ? "enabled" : "disabled";
                    desc.Append("/proxy " + proxyState);

                    // The pattern matches only when Result holds a non-null ECAPIProxyStatus, so a
                    // null status adds nothing.
                    if (proxy.Status?.Result is Enums.ECAPIProxyStatus proxyStatus)
                    {
                        desc.Append(string.Format(" {0}", proxyStatus));
                    }
                }
                changed.Add(desc.ToString());
            }

            if (state.Provisioning.Counter != _lastState.Provisioning.Counter)
            {
                var prov = state.Provisioning;
                var pasta = prov.Pasta;
                changed.Add(string.Format("provisioning -> {0}/{1}/state {2}/active {3}/error {4}",
                    prov.Counter, pasta.Page, pasta.State, prov.ActiveReason, prov.Error));
            }

            if (state.Account.Counter != _lastState.Account.Counter)
            {
                changed.Add(string.Format("account -> {0}", state.Account.Counter));
            }

            if (state.Endpoint.Counter != _lastState.Endpoint.Counter)
            {
                changed.Add(string.Format("endpoint -> {0}", state.Endpoint.Counter));
            }
            if (state.DeviceSelection.Counter != _lastState.DeviceSelection.Counter)
            {
                var sel = state.DeviceSelection;
                // Counts of microphones, speakers and cameras joined by hyphens, for example
                // "2-1-3".
                var devs = $"{sel.Microphones.Devices.Count}-{sel.Speakers.Devices.Count}-{sel.Cameras.Devices.Count}";
                changed.Add(string.Format("device selection -> {0}/{1}", state.DeviceSelection.Counter, devs));
            }

            if (state.Conferences.Counter != _lastState.Conferences.Counter)
            {
                var desc = new System.Text.StringBuilder();
                desc.Append(string.Format("conferences -> {0}", state.Conferences.Counter));
                var all = state.Conferences.Conferences.Count;
                var plural = all == 1 ? "" : "s";
                desc.Append(string.Format("/{0} conf{1}", all, plural));
                // The list segment is appended only when ConfList is a non-null ConferenceList.
                if (state.Conferences.ConfList is ConferenceList list)
                {
                    desc.Append(string.Format("/list seq {0}, status {1}", list.ChangeSequence, list.Status));
                }

                changed.Add(desc.ToString());
            }

            if (state.Audio.Counter != _lastState.Audio.Counter)
            {
                changed.Add(string.Format("audio -> {0}", state.Audio.Counter));
            }

            if (state.Video.Counter != _lastState.Video.Counter)
            {
                changed.Add(string.Format("video -> {0}", state.Video.Counter));
            }

            if (state.Version.Counter != _lastState.Version.Counter)
            {
                changed.Add(string.Format("version -> {0}/{1}", state.Version.Counter, state.Version.Version));
            }

            if (state.Notifications.Counter != _lastState.Notifications.Counter)
            {
                changed.Add(string.Format("notifications -> {0}/{1}", state.Notifications.Counter, state.Notifications.ChangeSeq));
            }

            if (state.Options.Counter != _lastState.Options.Counter)
            {
                changed.Add(string.Format("options -> {0}", state.Options.Counter));
            }

            if (state.Debug.Counter != _lastState.Debug.Counter)
            {
                changed.Add(string.Format("debug -> {0}", state.Debug.Counter));
            }

            // "none?" appears when no section counter moved since the previous snapshot.
            var description = (changed.Count > 0 ? string.Join(", ", changed) : "none?");
            Log.Debug(string.Format("{0:l} State changes: {1}", token, description));
        }

        // Requests the current state from the endpoint
        private async Task<State> State(long counter, Guid token)
        {
            // Logged as a short prefix, while the full token is passed to the client.
            var shortToken = token.ToString().Substring(0, 8);

            // The filter is one comma-joined string, "im,calls,setup,…,time", naming the sections
            // to return.
            var request = new StateRequest
            {
                Filter = string.Join(
                    ",", "im", "calls", "setup", "provisioning", "account",
                    "device_selection", "scheduled_conferences", "audio", "video",
                    "version", "notifications", "cloud_contacts", "endpoint", "options", "debug", "time")
            };

            // Only a positive counter is sent, so the -1 reset value and 0 both request without
            // one.
            if (counter > 0)
            {
                request.Counter = counter;
            }

            Log.Information(string.Format("{0:l} Fetching state ({1})", shortToken, counter));

            // Loggable false is passed to the client with every state request.
            var ecapiOptions = new EcapiRequestOptions
            {
                Loggable = false,
            };

            var response = await _client.Request<State>(request, ecapiOptions, token);
            // Only logs. response.Response is returned either way, and RunOnce treats a null
            // result as failure.
            if (response.Error != null && !SupressErrors)
            {
                Log.Error(string.Format("{0:l} Error deserializing state: {1}", shortToken, response.Error.Message));
            }

            return response.Response;
        }

        private async Task Notify(State state)
        {
            // Every listener's ConsumeState is started before any is awaited, so listeners run
            // concurrently and all receive the same State instance.
            var tasks = new List<Task>();
            for (var i = 0; i < _listeners.Count; ++i)
            {
                tasks.Add(_listeners[i].ConsumeState(state));
            }
            // Completes when all listeners finish and faults if any faulted. With no listeners it
            // completes at once.
            await Task.WhenAll(tasks);
        }
    }
}
