using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The engine as CallEngine joins it, with L10n set up as the app's start-up does and Sink, the
    /// receiver that stands for the app's controllers above a view model (MainController and
    /// ApplicationController can't be built under Mono: a WPF window, the native adjunct).
    /// </summary>
    public class AppFixture : CallEngine
    {
        public readonly ActionSink Sink = new ActionSink();

        static AppFixture()
        {
            L10n.ForcedLocale = L10n.English;
            L10n.SetResourceManagerFromType(typeof(UnhandledActionReceiver).Assembly.GetType("Breeze2.Strings.CyviVex"));
        }

        public static Task Run(ICommand command, object arg = null) => ((AsyncCommand)command).ExecuteAsync(arg);

        public T Posted<T>() => Sink.Last<T>();

        /// <summary>
        /// A dial action as MainController hands it on: to the CallController.
        /// </summary>
        public Task Dial(DialAction action) => Controller.Post(action);

        /// <summary>
        /// Waits, at most five seconds, for the condition.
        /// </summary>
        public static async Task Until(Func<Task<bool>> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(5);
            while (!await condition())
            {
                Assert.True(DateTime.UtcNow < until, "timed out");
                await Task.Delay(20);
            }
        }
    }
}
