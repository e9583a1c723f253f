/*
 * Chooses the tab shown at startup and sends the app back to the home tab after a long absence
 * from the foreground. On the first state update it reads the stored last-foreground time. If that
 * time is at least Interval old, the home tab is shown. Otherwise a one-shot timer is armed for
 * the remaining time and the stored last tab is restored. Focus changes that enter or leave the
 * main window save a fresh timestamp and start or stop the timer, and when the timer fires it
 * posts a switch to home on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Serilog;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Controller {
    public class CurrentTabController : ControllerBase<CyviVex.ECAPI.State>, IDisposable {
        private readonly IEcapiSettingsInterface _ecapiSettingsInterface;

        /// <summary>
        /// The focus seen at the previous change, compared with the new one to tell whether the
        /// main window was entered or left.
        /// </summary>
        private AppWindowType _lastFocused;

        private System.Timers.Timer _timer;

        /// <summary>
        /// Three days (3 * 24 hours).
        /// </summary>
        readonly TimeSpan Interval = new TimeSpan(3 * 24, 0, 0);

        public CurrentTabController(IEcapiClient client, Actions.IActionReceiver actionReceiver) : base(client, actionReceiver) {
            _ecapiSettingsInterface = new EcapiSettingsInterface(client);

            _timer = new Timer();
            _timer.Elapsed += _timer_Elapsed;
            // One-shot: after firing, the timer stays stopped until the startup check or a focus
            // change arms it again.
            _timer.AutoReset = false;


            // A weak subscription through the event manager, so BreezeWindowController.Base must
            // already exist; Dispose removes it.
            PropertyChangedEventManager.AddHandler(BreezeWindowController.Base, FocusedTypeChanged, nameof(BreezeWindowController.FocusedType));
        }

        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            Log.Information($"Switching to home tab as it has been {Interval} since the app was in the foreground");
            // Elapsed fires on a timer thread, so the post runs through the dispatcher.
            Application.Current.Dispatcher.Invoke(async () => {
                await Post(new SwitchViewAction { View = ControllerView.Home });
            });
        }

        private bool _hadAStateUpdate = false;
        protected override async Task ConsumeStateImpl(CyviVex.ECAPI.State state) {
            // Later state updates are ignored, so the tab is only chosen once at startup.
            if (!_hadAStateUpdate) {
                // only want to look at tab on first state update
                _hadAStateUpdate = true;
                await GetInitialTab();
            }
        }

        private bool DateTimeTooOld(DateTime d) => (DateTime.UtcNow - d) >= Interval;

        private async Task<bool> CheckLastForegroundTime() {

            // When no value is stored, the epoch stays and is older than Interval, so a missing
            // timestamp sends the user home.
            var lastForegroundTime = new DateTime(1970, 1, 1);
            var ts = await _ecapiSettingsInterface.GetSetting<long?>(ECAPISettingKey.LastForegroundTime);
            if (ts != null) {
                try {
                    // The value is stored as seconds since 1970 UTC. A value beyond DateTime's
                    // range throws, and the check then ends without switching.
                    lastForegroundTime = lastForegroundTime.AddSeconds(ts.Value);
                    Log.Debug($"Loaded last foreground time from kv store as {lastForegroundTime}");
                } catch (ArgumentOutOfRangeException) {
                    Log.Warning($"Failed to create last foreground timestamp ts = {ts}");
                    return false;
                }
            } else {
                Log.Debug($"No last foreground time in kv store");
            }

            // The last foreground time is in the future so don't make any tab switch
            // and assume something has gone wrong and we will get the correct time next time
            if (lastForegroundTime > DateTime.UtcNow) {
                Log.Warning($"Last foreground time is in the future");
                return false;
            }

            // it was greater than ~3 days so always go to home page
            if (DateTimeTooOld(lastForegroundTime)) {
                Log.Debug($"Switching to home tab due to last foreground time");
                await Post(new SwitchViewAction { View = ControllerView.Home });
                // Returning true tells GetInitialTab the tab is already chosen, so the stored last
                // tab is not restored.
                return true;
            }

            _timer.Stop();
            // Arms the timer for the time left. Example: a last foreground time 1 day ago gives 2
            // days until the timer fires.
            _timer.Interval = (lastForegroundTime + Interval - DateTime.UtcNow).TotalMilliseconds;
            _timer.Start();
            return false;
        }

        public async Task GetInitialTab() {

            if ( await CheckLastForegroundTime()) {
                return;
            }

            var lastTab = await _ecapiSettingsInterface.GetSetting<long?>(ECAPISettingKey.LastOpenTab);
            if (lastTab != null) {
                // Enum.ToObject accepts any numeric value, including one with no named member.
                var tab = (ECAPIUITab) Enum.ToObject(typeof(ECAPIUITab), lastTab.Value);
                await Post(new SwitchViewAction { View = ControllerViewUtils.FromEcapiUITab(tab) });
            }
            else {
                // we shouldn't have a null tab so this should only happen once
                await Post(new SwitchViewAction { View = ControllerView.Home });
                // Storing Home means later starts find a saved tab.
                await SetLastOpenTab(ControllerView.Home);
            }
        }

        /// <summary>
        /// An async void event handler, so exceptions from its awaits are not seen by whoever
        /// raised the event.
        /// </summary>
        private async void FocusedTypeChanged(object sender, PropertyChangedEventArgs e) {
            var oldFocused = _lastFocused;
            _lastFocused = BreezeWindowController.Base.FocusedType;

            // Switching between two non-main windows counts as neither entering nor leaving the
            // foreground.
            if (oldFocused != AppWindowType.Main && BreezeWindowController.Base.FocusedType != AppWindowType.Main) {
                return;
            }

            // The timestamp is saved both on entering and on leaving the main window.
            await SaveLastForegroundTime();

            // Dispose may have run during the await above and left _timer null.
            if (_timer == null) {
                Log.Warning("Trying to process a focus type change on CurrentTabController when we are disposed");
                return;
            }

            // Leaving the main window starts the full Interval countdown, and returning to it
            // stops the countdown.
            if (BreezeWindowController.Base.FocusedType != AppWindowType.Main && oldFocused == AppWindowType.Main) {
                _timer.Stop();
                _timer.Interval = Interval.TotalMilliseconds;
                _timer.Start();
            }
            else if (BreezeWindowController.Base.FocusedType == AppWindowType.Main) {
                _timer.Stop();
            }
        }

        private async Task SaveLastForegroundTime() {
            var now = DateTime.UtcNow;
            // Stored as seconds since 1970 UTC, the same form CheckLastForegroundTime reads back.
            await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.LastForegroundTime, (int)(now - new DateTime(1970, 1, 1)).TotalSeconds);
        }

        public async Task SetLastOpenTab(ControllerView view) {
            var tab = ControllerViewUtils.ToEcapiUITab(view);
            await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.LastOpenTab, tab);
        }

        public void Dispose() {
            PropertyChangedEventManager.RemoveHandler(BreezeWindowController.Base, FocusedTypeChanged, nameof(BreezeWindowController.FocusedType));
            _timer.Dispose();
            // Set to null so a focus handler still in flight sees that the controller was
            // disposed.
            _timer = null;
        }
    }
}
