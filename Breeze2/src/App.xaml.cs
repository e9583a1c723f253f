using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.Controller;
using Breeze2.Support;
using CyviVex.Controls.L10n;
using CyviVex.Remoting;
using Serilog;
using static CyviVex.Remoting.SignallingNamedPipes;

namespace Breeze2
{
    /// <summary>
    /// The program's entry point. It reads the command line and starts the log; a second start
    /// hands its call link to the instance already running and exits. Otherwise it sets up the
    /// embedded browser, looks after the bootloader, builds the MainController (which starts the
    /// engine and creates the main window) and runs its state loop.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The taskbar identity shared by the process, its windows and its shortcuts.
        /// </summary>
        public const string AppUserModelId = "CyviVex.CyviVex";

        /// <summary>
        /// Set by --lite: no embedded browser, so no chat view and no application controller.
        /// </summary>
        public static bool LiteMode { get; private set; }

        /// <summary>
        /// Touch rather than mouse, as the toast helper reports it.
        /// </summary>
        public static bool TabletMode { get; set; }

        private CommandLineOptions _options;
        private NewSignalling _signalling;

        public MainController Controller { get; private set; }

        public string PipeSuffix => _options.PipeSuffix;

        public string BaseDir => _options.BaseDir;

        public bool NonDefaultBaseDir => _options.NonDefaultBaseDir;

        /// <summary>
        /// A copy run from another base directory names that folder, so the two can be told apart
        /// (kept short: it is also the tray icon's tooltip, which takes at most 63 characters).
        /// </summary>
        public string WindowTitle =>
            NonDefaultBaseDir ? "CyviVex (" + Path.GetFileName(BaseDir.TrimEnd('\\', '/')) + ")" : "CyviVex";

        public App()
        {
            EarlyStartup.OnCtor();
        }

        /// <summary>
        /// Tells the launcher that started this instance that the start worked.
        /// </summary>
        public static Task SignalLauncher()
        {
            return ((App)Current)._options.Launcher ? NewSignalling.SignalLauncher() : Task.CompletedTask;
        }

        /// <summary>
        /// Closes the log file so that the engine can upload all of it, then opens it again.
        /// </summary>
        public void PrepareForLogUpload()
        {
            Log.CloseAndFlush();
            StartLogging();
        }

        private void StartLogging()
        {
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.File(Path.Combine(BaseDir, "Logs", "ui_log-.txt"), rollingInterval: RollingInterval.Day, shared: true)
                .CreateLogger();
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _options = new CommandLineOptions();
            _options.Parse(e.Args);
            LiteMode = _options.LiteMode;
            StartLogging();
            SignallingNamedPipes.LogHandler = Log.Debug;
            Log.Information("Starting CyviVex" + (LiteMode ? " in lite mode" : "") + " from " + L10n.Sanitise(AppDomain.CurrentDomain.BaseDirectory));

            var openExisting = new OpenExistingArgs
            {
                CallUri = _options.CallUri,
                BootloaderIdentifier = _options.BootloaderIdentifier,
                Launcher = _options.Launcher
            };
            if (await NewSignalling.SignalApp(openExisting))
            {
                Log.Information("CyviVex is already running and has taken the request; exiting");
                Shutdown();
                return;
            }

            EarlyStartup.OnStartup();

            if (!LiteMode)
            {
                AppDomain.CurrentDomain.AssemblyResolve += CefSharpManager.CurrentDomain_AssemblyResolve;
                CefSharpManager.RemoveOldCefLogs();
                CefSharpManager.InitialiseCefSharp(_options);
            }

            if (!_options.NoBootloader)
            {
                var upgradeable = _options.Upgradeable;
                _ = Task.Run(() => MaintainBootloader(upgradeable));
            }

            Controller = new MainController(new UnhandledActionReceiver(), _options);
            _signalling = new NewSignalling(PipeSuffix, BreezeWindowController.ForegroundCurrentWindow,
                Controller.CallController.CallWindowController.HandleCallUri);
            await Controller.Run();
        }

        /// <summary>
        /// A bootloader that says it is --upgradeable replaces itself, so only its old logs are
        /// cleaned up.
        /// </summary>
        private static void MaintainBootloader(bool upgradeable)
        {
            try
            {
                if (!upgradeable)
                {
                    BootloaderUpgrade.UpgradeBootloader();
                }
                BootloaderUpgrade.CleanupBootloaderLogs();
            }
            catch (Exception e)
            {
                Log.Warning("Bootloader maintenance failed: " + L10n.Sanitise(e));
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _signalling?.Dispose();
            Controller?.Dispose();
            Log.Information("Exiting with code " + e.ApplicationExitCode);
            Log.CloseAndFlush();
            base.OnExit(e);
        }
    }
}
