using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Toolbar;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Section G of the jobs, the settings: devices, virtual background, proxy, do-not-disturb,
    /// backgrounds and the speed test. Each test starts at the Ecapi*Interface the chain calls (the
    /// view models can't be built under Mono, see jobs-testsD.md).
    /// </summary>
    public class SettingsTests
    {
        private readonly EngineFixture f = new EngineFixture();

        [Fact]
        public async Task ChoosingASpeakerAndMicLevelReachTheEngine()
        {
            await new EcapiCallInterface(f.Client).SelectSpeaker("communications-out");
            await new EcapiDeviceInterface(f.Client).SetMicGain(40);
            var state = await f.State();
            Assert.Equal("communications-out", state.DeviceSelection.Speakers.Devices[state.DeviceSelection.Speakers.Current].Id);
            Assert.Equal(40, state.Audio.MicGain);
        }

        [Fact]
        public async Task VirtualBackgroundImageIsCopiedToTheStoreAndRemembered()
        {
            var picture = Path.GetTempFileName();
            var device = new EcapiDeviceInterface(f.Client);
            var settings = new EcapiSettingsInterface(f.Client);
            var stored = await device.VirtualBackgroundCopyToStore(picture);
            Assert.True(File.Exists(stored) && stored != picture);
            await settings.SetSetting(ECAPISettingKey.VirtualBackgroundConfig,
                new VirtualBackgroundSavedSettings { Mode = VirtualBackgroundMode.Image, Path = stored, RememberSettings = true });
            Assert.Equal(stored, (await settings.GetSetting<VirtualBackgroundSavedSettings>(ECAPISettingKey.VirtualBackgroundConfig)).Path);
        }

        [Fact]
        public async Task VirtualBackgroundAnalyticsNeedAContextUnlessDisabledAndAModeWhenEnabled()
        {
            var device = new EcapiDeviceInterface(f.Client);
            await device.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Disabled);
            await device.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Allowed, VirtualBackgroundContext.Startup);
            await Assert.ThrowsAsync<ArgumentException>(() => device.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Allowed));
            await Assert.ThrowsAsync<ArgumentException>(() =>
                device.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Enabled, VirtualBackgroundContext.PreMeeting));
        }

        [Fact]
        public async Task SavingAManualProxyWithBasicAuthSetsTheEnginesProxy()
        {
            await new EcapiSettingsInterface(f.Client).SetProxy(true, "localhost", 3128, ProxyViewModel.CbreezeCredentials, ProxyAuthType.Basic);
            var proxy = (await f.State()).Setup.Proxy.Settings;
            Assert.True(proxy.Enabled);
            Assert.Equal(("localhost", 3128, ProxyAuthType.Basic, ProxyViewModel.CbreezeCredentials),
                (proxy.Url, proxy.Port, proxy.AuthType, proxy.CredentialsId));
        }

        [Fact]
        public async Task TimedDndRunsUntilItsEndAndFinishEndsIt()
        {
            var notifications = new EcapiNotificationsInterface(f.Client);
            var end = new DateTime(2030, 1, 1, 12, 30, 0, DateTimeKind.Utc);
            await notifications.TimedDND(end);
            var dnd = (await f.State()).Account.DND;
            Assert.True(dnd.Enabled);
            Assert.Equal(new DateTimeOffset(end).ToUnixTimeSeconds(), dnd.EndTime);
            await notifications.FinishDND();
            Assert.False((await f.State()).Account.DND.Enabled);
        }

        [Fact]
        public async Task DndPlacardShowsOnlyWhenDndIsSupportedOnAndOnline()
        {
            await Accounts.SignIn(f);
            Assert.False(DNDViewModel.ShouldShowPlacard(await f.State()));
            await new EcapiNotificationsInterface(f.Client).TimedDND(DateTime.UtcNow.AddHours(1));
            var state = await f.State();
            Assert.True(DNDViewModel.ShouldShowPlacard(state));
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
            var settings = new EcapiSettingsInterface(f.Client);
            await settings.SetSetting(ECAPISettingKey.ChatWallpaper, 3);
            Assert.Equal(3, await settings.GetSetting<int?>(ECAPISettingKey.ChatWallpaper));

            // HomeBackgroundViewModel shows the returned copy, and at its next start what the setting holds.
            var stored = await new EcapiAccountInterface(f.Client).SetHomeBackground(Path.GetTempFileName());
            Assert.True(File.Exists(stored));
            Assert.Equal(stored, await settings.GetSetting<string>(ECAPISettingKey.HomeTabCustomBackground));
            await settings.UnsetSetting(ECAPISettingKey.HomeTabCustomBackground);
            Assert.Null(await settings.GetSetting<string>(ECAPISettingKey.HomeTabCustomBackground));
        }

        [Fact]
        public async Task SpeedTestStartsTheEnginesBandwidthTest()
        {
            await new EcapiAccountInterface(f.Client).RunBandwidthTest();
            var network = (await f.State()).Options.Network;
            Assert.True(network.TestRunning);
            Assert.Equal(MediaAvailability.Measuring, network.MediaAvailability);
        }
    }
}
