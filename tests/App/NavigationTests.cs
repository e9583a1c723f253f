using System.Reflection;
using System.Threading.Tasks;
using Breeze2;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using CyviVex.Notifications;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Job 5 (switching tabs) and job 7 (acting on a desktop notification).
    /// </summary>
    public class NavigationTests
    {
        [Fact]
        public async Task SwitchedTabIsRememberedForTheNextStart()
        {
            // What CurrentTabController.SetLastOpenTab stores on a switch and GetInitialTab reads
            // back on the next start (the controller is a view model, not buildable under Mono).
            var f = new EngineFixture();
            var settings = new EcapiSettingsInterface(f.Client);
            await settings.SetSetting(ECAPISettingKey.LastOpenTab, ControllerViewUtils.ToEcapiUITab(ControllerView.Meetings));

            var tab = await settings.GetSetting<long?>(ECAPISettingKey.LastOpenTab);
            Assert.Equal(ControllerView.Meetings, ControllerViewUtils.FromEcapiUITab((ECAPIUITab)tab.Value));
        }

        [Fact]
        public async Task ClickOnADesktopNotificationRunsItsCommandOnce()
        {
            // The helper's click reaches ToastCallback through HandleFlow and MessageCallback, which
            // Mono can't compile (no Dispatcher.Invoke(Action)); the click is handed to it directly.
            var uwp = new UwpController(new UnhandledActionReceiver(), "tests", new CommandLineOptions());
            var opened = 0;
            var bread = new Bread
            {
                Group = Groups.Messages,
                ConversationId = "c1",
                Activated = new AsyncCommand(_ => { opened++; return Task.CompletedTask; })
            };
            var sent = uwp.SendToast(bread);

            var click = Bread.FromJson(bread.ToJson());
            click.Action = NotificationAction.Activated;
            var toastCallback = typeof(UwpController).GetMethod("ToastCallback", BindingFlags.NonPublic | BindingFlags.Instance);
            await (Task)toastCallback.Invoke(uwp, new object[] { click.ToJson() });
            await (Task)toastCallback.Invoke(uwp, new object[] { click.ToJson() });
            await sent;

            Assert.Equal(1, opened);
        }
    }
}
