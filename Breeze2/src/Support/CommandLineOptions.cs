using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Breeze2.Utils;
using Mono.Options;

namespace Breeze2.Support
{
    /// <summary>
    /// Reads the command line: one switch for each setting, and the call link as the free
    /// argument, e.g. <c>CyviVex.exe --launcher --pipe-suffix=x cyvivex://join/123</c>.
    /// </summary>
    [Serializable]
    public class CommandLineOptions : Options
    {
        public override bool StartMinimised { get; set; }
        public override bool VirtualBackgroundsInsane { get; set; }
        public override bool Attach { get; set; }
        public override bool HTMLDebug { get; set; }
        public override bool ChromeDebug { get; set; }
        public override string CallUri { get; set; }
        public override CallUri.CallUriIntendedAction CallUriIntendedAction { get; set; }
        public override bool Upgradeable { get; set; }
        public override bool SkipUpgrade { get; set; }
        public override string DefaultConfigServer { get; set; }
        public override string BootloaderIdentifier { get; set; }
        public override bool Launcher { get; set; }
        public override string StartupToast { get; set; }
        public override bool RestoreWindowState { get; set; }
        public override bool NoBootloader { get; set; }
        public override string BaseDir { get; set; }
        public override string SLInstance { get; set; }
        public override bool NonDefaultBaseDir { get; set; }
        public override string PipeSuffix { get; set; }
        public override string DebugLevels { get; set; }

        /// <summary>
        /// Runs without the embedded browser, and so without chat (App.LiteMode).
        /// </summary>
        public bool LiteMode { get; set; }

        /// <summary>
        /// The per-user folder that holds the logs and the bootloader when no --base-dir is given.
        /// </summary>
        public static string DefaultBaseDir =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyviVex", "CyviVex");

        /// <summary>
        /// Throws OptionException when a switch that takes a value has none. Without
        /// --pipe-suffix, the suffix is the Windows session's number, so every start on the same
        /// desktop finds the same running instance.
        /// </summary>
        public override void Parse(string[] args)
        {
            var set = new OptionSet
            {
                { "start-minimised", v => StartMinimised = v != null },
                { "virtual-backgrounds-insane", v => VirtualBackgroundsInsane = v != null },
                { "attach", v => Attach = v != null },
                { "html-debug", v => HTMLDebug = v != null },
                { "chrome-debug", v => ChromeDebug = v != null },
                { "upgradeable", v => Upgradeable = v != null },
                { "skip-upgrade", v => SkipUpgrade = v != null },
                { "default-config-server=", v => DefaultConfigServer = v },
                { "bootloader-identifier=", v => BootloaderIdentifier = v },
                { "launcher", v => Launcher = v != null },
                { "startup-toast=", v => StartupToast = v },
                { "restore-window-state", v => RestoreWindowState = v != null },
                { "no-bootloader", v => NoBootloader = v != null },
                { "base-dir=", v => BaseDir = v },
                { "slinstance=", v => SLInstance = v },
                { "pipe-suffix=", v => PipeSuffix = v },
                { "debug=", v => DebugLevels = v },
                { "lite", v => LiteMode = v != null },
            };
            var rest = set.Parse(args);
            CallUri = rest.FirstOrDefault(a => !a.StartsWith("-"));
            CallUriIntendedAction = Utils.CallUri.ParseIntendedAction(CallUri);

            NonDefaultBaseDir = BaseDir != null &&
                !string.Equals(Path.GetFullPath(BaseDir).TrimEnd('\\'), DefaultBaseDir, StringComparison.OrdinalIgnoreCase);
            BaseDir = BaseDir ?? DefaultBaseDir;
            PipeSuffix = PipeSuffix ?? Process.GetCurrentProcess().SessionId.ToString();
        }
    }
}
