/*
 * Runs process-wide setup in two stages. OnCtor sets the Windows AppUserModelID and points
 * localisation at the CyviVex string resources. OnStartup repairs shortcuts, logs a hash of each
 * binary in the install folder, logs whether that folder lies under Local or Roaming AppData,
 * touches an internal WPF pen-input field, calls ScreenController.Update, and routes WPF
 * data-binding warnings to Serilog through a shared LogTraceListener.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;
using Breeze2.Controller;
using Breeze2.Strings;
using CyviVex.Controls.L10n;

namespace Breeze2.Support
{
    internal static class EarlyStartup
    {
        /// <summary>
        /// One listener instance serves the whole process; OnStartup adds it to the data-binding
        /// trace source.
        /// </summary>
        private static readonly LogTraceListener _listener = new LogTraceListener();

        /// <summary>
        /// File names, compared exactly against the file-name part of each path, whose product
        /// version is added to the hash log line.
        /// </summary>
        private static readonly string[] ExtendedInfoDLLS =
        {
            @"CefSharp.Core.dll",
        };

        /// <summary>
        /// Returns an HRESULT; the ID lets Windows group this process's taskbar entries under
        /// App.AppUserModelId.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        private static extern uint SetCurrentProcessExplicitAppUserModelID(
            [MarshalAs(UnmanagedType.LPWStr)] string AppID);

        public static void OnCtor()
        {
            SetAppUserModelId();
            L10n.SetResourceManagerFromType(typeof(Breeze2.Strings.CyviVex));
        }

        public static void OnStartup()
        {
            FixUpShortcuts();
            LogDLLs();
            LogAppDataLocation();
            PreventPimcManagerDeadlock();

            ScreenController.Update("App startup");

            // Only binding warnings and errors reach the listener, which writes each completed
            // line to Serilog as a warning.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Warning;
            PresentationTraceSources.DataBindingSource.Listeners.Add(_listener);
        }

        private static void LogAppDataLocation()
        {
            var breezeRoot = AppDomain.CurrentDomain.BaseDirectory;
            var location = "unknown";
            // The base directory is tested by substring with backslashes; Local is checked first,
            // and any other path is logged as unknown.
            if (breezeRoot.Contains("AppData\\Local"))
            {
                location = "Local";
            }
            else if (breezeRoot.Contains("AppData\\Roaming"))
            {
                location = "Roaming";
            }
            Serilog.Log.Information("CyviVex directory is in " + location);
        }

        private static void SetAppUserModelId()
        {
            var err = SetCurrentProcessExplicitAppUserModelID(App.AppUserModelId);
        }

        private static void FixUpShortcuts()
        {
            Shortcuts.FixupStartMenuShortcut();
            Shortcuts.FixupStartupShortcut();
            Shortcuts.FixupTaskbarShortcut();
        }

        private static void PreventPimcManagerDeadlock()
        {
            // https://stackoverflow.com/questions/5695630/why-does-this-deadlock
            try
            {
                // Everything here is reflection on WPF internals, and any exception is swallowed
                // so that startup continues.
                var asm = typeof(Timeline).Assembly;
                // The lookup ignores case and returns null instead of throwing, so a WPF build
                // without this type or field is simply left alone.
                var type = asm.GetType("MS.Win32.Penimc.UnsafeNativeMethods", false, true);
                if (type == null) return;
                var field = type.GetField("_pimcManager", BindingFlags.Static | BindingFlags.NonPublic);
                if (field == null) return;
                //  Touch reference to avoid destructor to be called before itself
                field.GetValue(null);
            }
            catch
            {
            }
        }

        private static void LogDLLs()
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            // The two-letter code of the assembly's locale names the satellite resource folder
            // checked below.
            var locale = L10n.AssemblyLocale.TwoLetterISOLanguageName;
            // A single hash instance is reused for every file and disposed once all files are
            // done.
            using (var algorithm = Hashing.GetAlgorithm())
            {
                foreach (var dllPath in Directory.GetFiles(path))
                {
                    var ext = Path.GetExtension(dllPath);
                    // The extension test is case-sensitive, so only lowercase .dll and .exe names
                    // are hashed.
                    if (ext == ".dll" || ext == ".exe")
                    {
                        LogDLL(algorithm, dllPath);
                    }
                }
                var localeDllPath = Path.Combine(path, locale, "CyviVex.resources.dll");
                if (File.Exists(localeDllPath))
                {
                    // The locale prefix, such as "fr/", sets the satellite assembly's log line
                    // apart from the main assembly's.
                    LogDLL(algorithm, Path.Combine(path, localeDllPath), locale + "/");
                }
            }
        }

        private static string GetVersionInfo(string path)
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(path);
            return versionInfo.ProductVersion;
        }

        private static void LogDLL(System.Security.Cryptography.HashAlgorithm algorithm, string path, string dir = "")
        {
            try
            {
                // FileShare.Read lets other readers keep the file open. Any failure, such as a
                // locked or vanished file, is logged as a warning, so the remaining files are
                // still hashed.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var hash = Hashing.GetHash(algorithm, stream);
                    var extra = "";
                    if (ExtendedInfoDLLS.Contains(Path.GetFileName(path)))
                    {
                        extra = ". Has version " + GetVersionInfo(path);
                    }
                    Serilog.Log.Debug(Hashing.AlgorithmName + " of " + dir + Path.GetFileName(path) + " is " + hash + extra);
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Warning("Could not get " + Hashing.AlgorithmName + " of " + dir + Path.GetFileName(path) + ": " + e.Message);
            }
        }
    }
}
