/*
 * Sets up the embedded Chromium browser and looks after its log files. InitialiseCefSharp builds
 * CefSettings from the parsed Options, registers the custom scheme handler, and then initialises
 * CEF, throwing if that fails. CurrentDomain_AssemblyResolve loads CefSharp assemblies from an x64
 * or x86 subfolder of the application base, chosen by the process bitness. RemoveOldCefLogs prunes
 * the per-day CEF log files that InitialiseCefSharp names, keeping the newest three.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using Breeze2.ViewModels.Chat.HTML;
using CefSharp;
using CefSharp.Wpf;
using Serilog;

namespace Breeze2.Support
{
    internal class CefSharpManager
    {
        /// <summary>
        /// NoInlining keeps this method its own JIT unit, so the CefSharp types it uses are only
        /// resolved when it is first called, which lets a resolver registered earlier supply those
        /// assemblies. Application.Current must be the App, because BaseDir is read from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitialiseCefSharp(Options opts)
        {
            var app = Application.Current as App;
            // The log name carries today's date as eight digits in year-month-day order, giving
            // one CEF log per day; RemoveOldCefLogs depends on this format.
            var dateString = DateTime.Today.ToString("yyyyMMdd");
            var cefLogPath = Path.Combine(app.BaseDir, "Logs", "cef_log." + dateString + ".txt");

            var bspPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "CefSharp.BrowserSubprocess.exe");

            var settings = new CefSettings
            {
                UserAgent = "CyviVexApp",
                LogFile = cefLogPath,
                LogSeverity = LogSeverity.Info,
                BrowserSubprocessPath = bspPath,
                CachePath = null
            };
            // Each debug option changes one setting: HTMLDebug opens a remote debugging port, and
            // ChromeDebug raises CEF logging from Info to Verbose.
            if (opts.HTMLDebug)
            {
                settings.RemoteDebuggingPort = 12347;
            }
            if (opts.ChromeDebug)
            {
                settings.LogSeverity = LogSeverity.Verbose;
            }
            settings.CefCommandLineArgs.Add("enable-media-stream", "0");
            settings.CefCommandLineArgs.Add("disable-gpu", "1");
            settings.CefCommandLineArgs.Add("disable-gpu-compositing", "1");
            settings.CefCommandLineArgs.Add("enable-begin-frame-scheduling", "1");

            //The custom scheme handler must be registered prior to calling Cef.Initialize.
            CefSchemeHandlerFactory.Register(settings);

            // This must run before any browser is created; the second argument turns off
            // CefSharp's dependency check.
            var success = Cef.Initialize(settings, false);
            if (!success)
            {
                throw new ArgumentException("CEF initialisation failed!");
            }

            Cef.EnableHighDPISupport();
        }

        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("CefSharp"))
            {
                // Assembly names look like "Name, Version=..., Culture=..."; splitting at the
                // first comma keeps the simple name, so CefSharp.Core becomes CefSharp.Core.dll.
                var assemblyName = args.Name.Split(new[] {','}, 2)[0] + ".dll";
                var archSpecificPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
                    Environment.Is64BitProcess ? "x64" : "x86",
                    assemblyName);

                // Returning null leaves the request unresolved, so the load goes on as if this
                // handler did not exist.
                return File.Exists(archSpecificPath)
                    ? Assembly.LoadFile(archSpecificPath)
                    : null;
            }
            return null;
        }

        public static void RemoveOldCefLogs()
        {
            var root = (Application.Current as App).BaseDir;
            var rx = new Regex("cef_log.([0-9]+).txt");
            var logDir = Path.Combine(root, "Logs");
            string[] files;
            try
            {
                files = Directory.GetFiles(logDir);
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is PathTooLongException ||
                                      e is DirectoryNotFoundException || e is IOException)
            {
                Log.Warning("Failed to get files in log directory: " + e);
                return;
            }
            // Descending order puts newer dates first, because eight-digit year-month-day text
            // sorts the same way as time does; all paths share one directory, so only the file
            // names decide the order.
            Array.Sort(files, (s1, s2) => -s1.CompareTo(s2));

            int seen = 0;
            foreach (var filename in files)
            {
                var truncated = Path.GetFileName(filename);
                var match = rx.Match(truncated);
                if (!match.Success)
                {
                    continue;
                }
                try
                {
                    // Files whose captured digits are not a valid date are skipped and never
                    // deleted.
                    DateTime.ParseExact(match.Groups[1].Value, "yyyyMMdd", CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    continue;
                }

                // Only well-formed log files are counted: the three newest are kept and every
                // later one is deleted, so with five daily logs the two oldest go.
                if (++seen <= 3)
                {
                    continue;
                }

                // A failed delete is logged, and the loop moves on to the next file.
                try
                {
                    File.Delete(filename);
                }
                catch (Exception e) when (e is DirectoryNotFoundException || e is IOException ||
                                          e is PathTooLongException || e is UnauthorizedAccessException)
                {
                    Log.Warning(string.Format("Failed to remove {0}: {1}", truncated, e));
                }
            }
        }
    }
}
