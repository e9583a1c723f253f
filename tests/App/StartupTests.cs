/*
 * Exercises startup and exit without the WPF window: command-line parsing into CommandLineOptions,
 * the call-link helpers on CallUri, the controller that hands a link to an already running engine,
 * and the exit command. The controller's type is internal, so it is found and built through
 * reflection. Where MainController would pass a posted action on to the engine, the test sends the
 * matching request itself.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels.Login;
using Mono.Options;
using Xunit;
using static Breeze2.Utils.CallUri.CallUriIntendedAction;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Job 4 (a call link on the command line), job 6 (quit), the options and the call links.
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void CallLinkOnTheCommandLineIsHandedToTheEngine()
        {
            // A unique temporary base directory keeps the written arguments file apart from other
            // runs; it is deleted at the end.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cyvivex-tests-" + Guid.NewGuid().ToString("N"))).FullName;
            var options = new CommandLineOptions();
            options.Parse(new[] { "--attach", "--base-dir=" + dir, "--pipe-suffix=t", "cyvivex://join/123456789" });

            // As MainController builds it (the class is internal); --attach writes the engine's
            // arguments for a running engine instead of starting one.
            var cbreeze = typeof(MainController).Assembly.GetType("Breeze2.Controller.CbreezeController");
            ((IDisposable)Activator.CreateInstance(cbreeze, options)).Dispose();

            var args = File.ReadAllLines(Path.Combine(dir, "cbreeze-args.txt"));
            // The link must follow --dial-uri, wrapped in double quotes.
            Assert.Equal("\"cyvivex://join/123456789\"", args[Array.IndexOf(args, "--dial-uri") + 1]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void OptionsReadSwitchesValuesAndTheLink()
        {
            var o = new CommandLineOptions();
            // --debug takes its value as the next argument while the others use the = form; the
            // trailing bare argument is the link.
            o.Parse(new[] { "--launcher", "--start-minimised", "--pipe-suffix=p1", "--debug", "all", "--base-dir=/srv/other", "cyvivex://join/1" });
            Assert.True(o.Launcher && o.StartMinimised && !o.Attach);
            Assert.Equal("p1", o.PipeSuffix);
            Assert.Equal("all", o.DebugLevels);
            Assert.Equal("cyvivex://join/1", o.CallUri);
            Assert.Equal(Call, o.CallUriIntendedAction);
            Assert.True(o.NonDefaultBaseDir);

            var plain = new CommandLineOptions();
            // Giving the default base dir explicitly still counts as default. With no link, the
            // intended action is to bring the app forward, and a pipe suffix is filled in although
            // none was given.
            plain.Parse(new[] { "--base-dir=" + CommandLineOptions.DefaultBaseDir });
            Assert.False(plain.NonDefaultBaseDir);
            Assert.Equal(ForegroundApp, plain.CallUriIntendedAction);
            Assert.False(string.IsNullOrEmpty(plain.PipeSuffix));

            // A value-taking option given with no value throws OptionException.
            Assert.Throws<OptionException>(() => new CommandLineOptions().Parse(new[] { "--pipe-suffix" }));
        }

        [Fact]
        public void CallLinksLoseQuotesAndBlanksAndOnlyALinkMeansCall()
        {
            // Surrounding blanks and quotes are both removed.
            Assert.Equal("cyvivex://join/1", CallUri.Strip(" \"cyvivex://join/1\" "));
            Assert.Equal(Call, CallUri.ParseIntendedAction("\"cyvivex://join/1\""));
            // Quotes around nothing, or null, mean no call.
            Assert.Equal(ForegroundApp, CallUri.ParseIntendedAction(" \"\" "));
            Assert.Equal(ForegroundApp, CallUri.ParseIntendedAction(null));
        }

        [Fact]
        public async Task QuitAsksTheEngineToShutDown()
        {
            var e = new AppFixture();
            await AppFixture.Run(new PastaViewModel(e.Client, e.Sink).ExitCommand);
            // Exit posts a ShutdownAction with no exit code.
            Assert.Null(e.Posted<ShutdownAction>().ExitCode);

            // What MainController.Post(ShutdownAction) (a WPF window, not buildable here) sends.
            await new EcapiDeviceInterface(e.Client).Shutdown();
            // ShutdownRequested is a task that completes once the engine receives the shutdown
            // request.
            Assert.True(e.Engine.ShutdownRequested.IsCompleted);
        }
    }
}
