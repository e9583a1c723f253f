/*
 * Abstract, serializable set of startup options. A concrete subclass fills the properties from
 * command-line arguments in Parse, and other code reads them back, as InitialiseCefSharp does with
 * HTMLDebug and ChromeDebug.
 */
using System;
using System.Windows;
using Breeze2.Support;
using Breeze2.Utils;
using Mono.Options;

namespace Breeze2.Support
{
    [Serializable]
    public abstract class Options
    {
        public abstract bool StartMinimised { get; set; }
        public abstract bool VirtualBackgroundsInsane { get; set; }
        public abstract bool Attach { get; set; }
        /// <summary>
        /// Read by InitialiseCefSharp: HTMLDebug opens CEF's remote debugging port, and ChromeDebug
        /// raises CEF logging to Verbose.
        /// </summary>
        public abstract bool HTMLDebug { get; set; }
        public abstract bool ChromeDebug { get; set; }
        public abstract string CallUri { get; set; }
        public abstract CallUri.CallUriIntendedAction CallUriIntendedAction { get; set; }
        public abstract bool Upgradeable { get; set; }
        public abstract bool SkipUpgrade { get; set; }
        public abstract string DefaultConfigServer { get; set; }
        public abstract string BootloaderIdentifier { get; set; }
        public abstract bool Launcher { get; set; }
        public abstract string StartupToast { get; set; }
        public abstract bool RestoreWindowState { get; set; }
        public abstract bool NoBootloader { get; set; }
        public abstract string BaseDir { get; set; }
        public abstract string SLInstance { get; set; }
        public abstract bool NonDefaultBaseDir { get; set; }
        public abstract string PipeSuffix { get; set; }
        public abstract string DebugLevels { get; set; }

        /// <summary>
        /// Implementations set the properties above from the given args.
        /// </summary>
        public abstract void Parse(string[] args);
    }
}
