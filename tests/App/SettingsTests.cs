/*
 * Drives the settings screens against the fixture's engine. Each test builds a view model or a
 * settings interface on the fixture's client, makes a change, then reads the engine's state or a
 * stored setting back to check that it arrived. Where a view model is involved, the fresh state is
 * also fed back through ConsumeState to check what the screen would show. Timer-driven view models
 * are advanced by calling their private tick handlers through reflection. Asynchronous engine work
 * is awaited by polling with Until rather than by fixed delays.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Toolbar;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;
using static CyviVex.Tests.App.AppFixture;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Section G of the jobs, the settings: devices, virtual background, proxy, do-not-disturb,
    /// backgrounds and the speed test. Devices, the virtual background, do-not-disturb and the
    /// speed test start at their view models; the others at the Ecapi*Interface their view model
    /// calls (see jobs-testsD.md for why).
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// A fresh fixture per test, since xUnit constructs the class anew for each test method.
        /// </summary>
        private readonly AppFixture e = new AppFixture();

        [Fact]
        public async Task ChoosingASpeakerAndMicLevelReachTheEngine()
        {
            var av = new AVSettingsViewModel(e.Client);
            // The view model is primed with the engine's current state so its speaker list holds
            // the devices to pick from.
            await av.ConsumeState(await e.State());
            // Single throws unless exactly one speaker carries this id, so the engine's device
            // list must list it once.
            await Run(av.Speakers.Devices.Single(d => d.Id == "communications-out").SelectCommand);
            // The gain goes in as the double 40.0 and is expected back from the engine as 40.
            await Run(av.SetMicGainCommand, 40.0);

            var state = await e.State();
            // Current is an index into the speaker devices, so the chosen id is found by looking
            // it up there.
            Assert.Equal("communications-out", state.DeviceSelection.Speakers.Devices[state.DeviceSelection.Speakers.Current].Id);
            Assert.Equal(40, state.Audio.MicGain);
            // Feeding the state back checks the round trip: the view model's selection and gain
            // must follow what the engine now holds.
            await av.ConsumeState(state);
            Assert.Equal(("communications-out", 40), (av.Speakers.Selected.Id, av.MicGain));
        }

        /// <summary>
        /// Runs a tick of one of the view model's timers: Mono's dispatcher runs no timers.
        /// </summary>
        private static void Tick(object viewModel, string handler) =>
            viewModel.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, new object[] { null, EventArgs.Empty });

        [Fact]
        public async Task VirtualBackgroundImageIsRestoredThenBlurredRememberedAndTurnedOff()
        {
            await UiThread.Enter();
            // An image chosen in an earlier run (SetBackgroundCommand's file dialog can't open here)
            // was copied into the store and remembered.
            var settings = new EcapiSettingsInterface(e.Client);
            // Copying returns the path inside the store, which is what the saved setting must
            // point at; the copy must exist on disk.
            var stored = await new EcapiDeviceInterface(e.Client).VirtualBackgroundCopyToStore(Path.GetTempFileName());
            Assert.True(File.Exists(stored));
            await settings.SetSetting(ECAPISettingKey.VirtualBackgroundConfig,
                new VirtualBackgroundSavedSettings { Mode = VirtualBackgroundMode.Image, Path = stored, RememberSettings = true });

            // MainController readies the adjunct, whose status the view model then polls. (Each
            // change of mode ends in analytics that read the WPF App's call controller: not here.)
            var vb = new VirtualBackgroundViewModel(e.Client);
            // Blur cannot be chosen while the adjunct is not yet ready.
            Assert.False(vb.SetBlurCommand.CanExecute(null));
            vb.AdjunctReady = true;
            // One poll tick with the adjunct ready starts the fetch of the saved settings, and
            // Until waits for that fetch to finish instead of sleeping.
            Tick(vb, "PollStatus");
            await Until(() => Task.FromResult(vb.HaveFetchedKVStoreSettings));
            // The remembered image setting is restored, so the background runs in image mode with
            // the stored path.
            Assert.True(vb.Running);
            Assert.Equal((VirtualBackgroundMode.Image, stored), (vb.Mode, vb.BackgroundPath));

            vb.SetBlurCommand.Execute(null);
            // Saving is deferred to a timer; ticking it by hand writes the blur mode to the
            // setting, and Until waits until the setting shows it.
            Tick(vb, "SaveTimerTick");
            await Until(async () => (await settings.GetSetting<VirtualBackgroundSavedSettings>(ECAPISettingKey.VirtualBackgroundConfig)).Mode == VirtualBackgroundMode.Blur);
            // Switching to blur keeps the stored image path in the saved setting.
            Assert.Equal(stored, (await settings.GetSetting<VirtualBackgroundSavedSettings>(ECAPISettingKey.VirtualBackgroundConfig)).Path);
            // Disabling takes effect on the view model at once, with no tick needed.
            vb.DisableCommand.Execute(null);
            Assert.False(vb.Running);
        }

        [Fact]
        public async Task VirtualBackgroundAnalyticsNeedAContextUnlessDisabledAndAModeWhenEnabled()
        {
            var device = new EcapiDeviceInterface(e.Client);
            // A disabled status is accepted with no context.
            await device.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Disabled);
            await device.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Allowed, VirtualBackgroundContext.Startup);
            // An allowed status without a context throws ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => device.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Allowed));
            // An enabled status with a context but no mode argument also throws.
            await Assert.ThrowsAsync<ArgumentException>(() =>
                device.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Enabled, VirtualBackgroundContext.PreMeeting));
        }

        [Fact]
        public async Task SavingAManualProxyWithBasicAuthSetsTheEnginesProxy()
        {
            // ProxyViewModel.SaveCommand's request. Its ProxySettingsViewModel (the form and its
            // checks) is built when the WPF window loads and reads the native keystore: not here.
            // The form sends the address as a URL. A proxy that answers on this machine:
            var listener = System.Net.Sockets.TcpListener.Create(0);
            listener.Start();
            // Port 0 asks the system for a free port; the real port is only known from
            // LocalEndpoint after Start.
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            // Basic auth with the credentials id that the proxy view model uses.
            await new EcapiSettingsInterface(e.Client).SetProxy(true, "http://localhost", port, ProxyViewModel.CbreezeCredentials, ProxyAuthType.Basic);
            var proxy = (await e.State()).Setup.Proxy.Settings;
            Assert.True(proxy.Enabled);
            Assert.Equal(("http://localhost", port, ProxyAuthType.Basic, ProxyViewModel.CbreezeCredentials),
                (proxy.Url, proxy.Port, proxy.AuthType, proxy.CredentialsId));
            // The engine checks the proxy asynchronously and its status stays Pending until that
            // check ends; with a listener accepting on the port, it must end as Working.
            await Until(async () => (await e.State()).Setup.Proxy.Status.Result != ECAPIProxyStatus.Pending);
            Assert.Equal(ECAPIProxyStatus.Working, (await e.State()).Setup.Proxy.Status.Result);
            listener.Stop();
        }

        [Fact]
        public async Task TimedDndRunsUntilItsEndAndFinishEndsIt()
        {
            await e.SignIn();
            var dnd = new DNDViewModel(e.Client, e.Sink);
            // The argument 30 is read as minutes. The end time checked below must be 29 to 31
            // minutes (1740 to 1860 seconds) after now, which leaves a minute of slack either way.
            await Run(dnd.SetDNDCommand, 30L);
            var state = await e.State();
            Assert.True(state.Account.DND.Enabled);
            Assert.InRange(state.Account.DND.EndTime.Value - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 29 * 60, 31 * 60);
            // The placard shows once the view model sees DND enabled in the state.
            await dnd.ConsumeState(state);
            Assert.True(dnd.ShowPlacard);

            await Run(dnd.FinishDNDCommand);
            await dnd.ConsumeState(await e.State());
            // Finishing clears both the enabled flag and the placard.
            Assert.False(dnd.Enabled || dnd.ShowPlacard);
        }

        [Fact]
        public void DndEndShowsAsTodayTomorrowAWeekdayOrADate()
        {
            var dnd = new DNDViewModel(e.Client, e.Sink);
            // Offsets of 12 hours, 36 hours, 3 days and 9 days give today, tomorrow, a weekday and
            // a full date. Select is lazy, so the renders run only when Assert.Equal enumerates
            // the keys, and the 9-day render is the last one.
            var keys = new[] { 0.5, 1.5, 3, 9 }.Select(days => DNDViewModel.RenderDNDEndTime(dnd, DateTime.Today.AddDays(days)));
            Assert.Equal(new[] { "presence_dnd_until_today", "presence_dnd_until_tomorrow", "presence_dnd_until_day", "presence_dnd_until_date" }, keys);
            // The date key is filled from that last render, so the expected text holds the ninth
            // day's date and time in the short formats.
            Assert.Equal($"Do Not Disturb until {DateTime.Today.AddDays(9):d} at {DateTime.Today.AddDays(9):t}", dnd.L10nise("presence_dnd_until_date"));
        }

        [Fact]
        public async Task DndPlacardShowsOnlyWhenDndIsSupportedOnAndOnline()
        {
            await e.SignIn();
            // DND is off right after sign-in, so no placard shows.
            Assert.False(DNDViewModel.ShouldShowPlacard(await e.State()));
            // A timed DND one hour ahead turns it on.
            await new EcapiNotificationsInterface(e.Client).TimedDND(DateTime.UtcNow.AddHours(1));
            var state = await e.State();
            Assert.True(DNDViewModel.ShouldShowPlacard(state));
            // The state copy is edited in place. Setting EvsipConnected to false, turning DND
            // support off, or removing the DND record altogether each hides the placard.
            state.Setup.EvsipConnected = false;
            Assert.False(DNDViewModel.ShouldShowPlacard(state));
            state.Setup.EvsipConnected = true;
            state.Account.DND.Supported = false;
            Assert.False(DNDViewModel.ShouldShowPlacard(state));
            state.Account.DND = null;
            Assert.False(DNDViewModel.ShouldShowPlacard(state));
        }

        [Fact]
        public async Task ChatWallpaperAndHomeBackgroundAreKeptAndTheHomeBackgroundCanBeRemoved()
        {
            var settings = new EcapiSettingsInterface(e.Client);
            // The wallpaper is stored as an int and read back as a nullable int.
            await settings.SetSetting(ECAPISettingKey.ChatWallpaper, 3);
            Assert.Equal(3, await settings.GetSetting<int?>(ECAPISettingKey.ChatWallpaper));

            // HomeBackgroundViewModel shows the returned copy, and at its next start what the setting holds.
            var stored = await new EcapiAccountInterface(e.Client).SetHomeBackground(Path.GetTempFileName());
            Assert.True(File.Exists(stored));
            // The setting holds the stored copy's path, not the temporary source path.
            Assert.Equal(stored, await settings.GetSetting<string>(ECAPISettingKey.HomeTabCustomBackground));
            await settings.UnsetSetting(ECAPISettingKey.HomeTabCustomBackground);
            // Once unset, the string setting reads as null.
            Assert.Null(await settings.GetSetting<string>(ECAPISettingKey.HomeTabCustomBackground));
        }

        [Fact]
        public async Task SpeedTestStartsTheEnginesBandwidthTestAndShowsWhatItMeasured()
        {
            await e.SignIn();
            var speed = new SpeedTestViewModel(e.Client, e.Sink);
            await Run(speed.RunTestCommand);
            var state = await e.State();
            // Starting the test marks it running, with media availability Measuring, before any
            // result exists.
            Assert.Equal((true, MediaAvailability.Measuring), (state.Options.Network.TestRunning, state.Options.Network.MediaAvailability));
            await speed.ConsumeState(state);
            Assert.True(speed.TestRunning && speed.ShowSpinner);

            // Waits for the engine to finish the bandwidth test before the results are read.
            await Until(async () => !(await e.State()).Options.Network.TestRunning);
            state = await e.State();
            var network = state.Options.Network;
            Assert.True(network.SendBandwidth > 0 && network.ReceiveBandwidth > 0);
            Assert.NotEqual(MediaAvailability.Failed, network.MediaAvailability);
            await speed.ConsumeState(state);
            Assert.True(speed.ShowSpeeds);
            // The summary key must have moved off the single-space value.
            Assert.NotEqual(" ", speed.MediaSummaryKey);
            // Both speeds are labelled in megabits here.
            Assert.Equal(("speedtest_Mbits", "speedtest_Mbits"), (speed.SendUnitKey, speed.ReceiveUnitKey));
        }
    }
}
