using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Breeze2;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.ViewModels.Notifications;
using Breeze2.ViewModels.Toolbar;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using CyviVex.NamedPipes;
using CyviVex.Notifications;
using Xunit;
using static Breeze2.Controller.ControllerView;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Job 5 (switching tabs) and job 7 (acting on a desktop notification).
    /// </summary>
    public class NavigationTests
    {
        private readonly AppFixture e = new AppFixture();

        private Task Set(ECAPISettingKey key, object value) => new EcapiSettingsInterface(e.Client).SetSetting(key, value);

        private Task LastForeground(double daysAgo) =>
            Set(ECAPISettingKey.LastForegroundTime, (int)DateTimeOffset.UtcNow.AddDays(-daysAgo).ToUnixTimeSeconds());

        /// <summary>
        /// The view a new start's CurrentTabController switches to on the first state, if any.
        /// </summary>
        private async Task<ControllerView?> Start()
        {
            var sink = new ActionSink();
            await new CurrentTabController(e.Client, sink).ConsumeState(await e.State());
            return sink.Last<SwitchViewAction>()?.View;
        }

        [Fact]
        public async Task SwitchedTabIsRememberedForTheNextStart()
        {
            await AppFixture.Run(new SidebarViewModel(e.Client, e.Sink).MeetingsButtonVM.SelectViewCommand);
            // ApplicationController (not buildable here) takes the switch and stores the view
            // through its CurrentTabController.
            await new CurrentTabController(e.Client, e.Sink).SetLastOpenTab(e.Posted<SwitchViewAction>().View);
            await LastForeground(1);

            Assert.Equal(Meetings, await Start());
        }

        [Fact]
        public async Task AStartAfterThreeDaysAwayOrWithNoTabStoredGoesHome()
        {
            await Set(ECAPISettingKey.LastOpenTab, ControllerViewUtils.ToEcapiUITab(Meetings));
            await LastForeground(3.1);
            Assert.Equal(Home, await Start());
            // A time in the future is taken as wrong, not as a long absence.
            await LastForeground(-1);
            Assert.Equal(Meetings, await Start());

            await new EcapiSettingsInterface(e.Client).UnsetSetting(ECAPISettingKey.LastOpenTab);
            await LastForeground(0);
            Assert.Equal(Home, await Start());
            Assert.Equal(ECAPIUITab.Today, (ECAPIUITab)await new EcapiSettingsInterface(e.Client).GetSetting<long?>(ECAPISettingKey.LastOpenTab));
        }

        [Fact]
        public async Task ClickOnADesktopNotificationRunsItsCommandOnce()
        {
            // A message from Ann comes in; the renderer that NotificationsViewModel hands it to makes
            // the toast (Filter, which it asks first, reads the WPF App) and, in Windows 10's toast
            // format, posts it for MainController to send through UwpController.SendToast. That
            // format is set for the renderer alone: in it UwpController would start the helper.
            await e.SignIn();
            var chat = e.Engine.Message("ann@example.com", "Hello");
            var format = typeof(ToastRack).GetField("_format", BindingFlags.NonPublic | BindingFlags.Static);
            var machine = format.GetValue(null);
            format.SetValue(null, ToastFormat.Windows10);
            var renderer = new ToastNotificationRenderer(e.Sink, new EcapiSettingsInterface(e.Client));
            format.SetValue(null, machine);
            renderer.RenderMessage((await new EcapiNotificationsInterface(e.Client).Notifications(null)).Values.Single());
            var bread = e.Posted<ToastAction>().Bread;
            Assert.Equal(("ann", "Hello", chat), (bread.Heading, bread.Body, bread.ConversationId));
            // Its own command opens the chat through the WPF dispatcher, which can't run here.
            var opened = 0;
            bread.Activated = new AsyncCommand(_ => { opened++; return Task.CompletedTask; });
            // A click on a toast of an earlier run starts the app with its summary.
            var options = new CommandLineOptions();
            options.Parse(new[] { "--startup-toast=" + bread.AppStartupSummary });
            var uwp = new UwpController(e.Sink, "tests", options);
            var sent = uwp.SendToast(bread);

            // The helper's pipe (HandleFlow) needs Windows' message-mode pipes: its messages are
            // handed to MessageCallback, which HandleFlow calls for each.
            var click = Bread.FromJson(bread.ToJson());
            click.Action = NotificationAction.Activated;
            var message = typeof(UwpController).GetMethod("MessageCallback", BindingFlags.NonPublic | BindingFlags.Instance);
            var instruction = new Instruction { Action = InstructionAction.Toast, Argument = click.ToJson() };
            message.Invoke(uwp, new object[] { instruction });
            message.Invoke(uwp, new object[] { instruction });
            await sent;

            Assert.Equal(1, opened);

            // What MainController does on each state once the app shows (a WPF window, not
            // buildable here).
            await uwp.OpenStartupToast();
            await uwp.OpenStartupToast();
            Assert.Equal((chat, ControllerView.Recents), (e.Posted<SelectChatAction>().ConversationId, e.Posted<SelectChatAction>().View));
            Assert.Single(e.Sink.Posted.OfType<SelectChatAction>());
        }
    }
}
