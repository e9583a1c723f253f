/*
 * Builds the command-line arguments for the ECAPI process from Options. It then either launches
 * that process or, when attaching to one already running, writes the arguments to disk instead. A
 * launched process is created without a window, added to a job object and watched through its
 * Exited event. If the process exits after AwaitEcapiClosed has set the closing flag, the exit
 * only completes a task. Any other exit is logged, writes a minidump for exit codes outside a
 * known set, and shuts the app down with the child's exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Newtonsoft.Json.Linq;
using Serilog;
using Win32Process = Breeze2.Support.Win32Process;
using CyviVex.Controls.L10n;

namespace Breeze2.Controller {
    internal class CbreezeController : IDisposable {
        /// <summary>
        /// When this is true no process is started, so _ecapi and _jobObject stay null and Dispose
        /// has nothing to release.
        /// </summary>
        private readonly bool _attachingToExternalProcess;
        private Process _ecapi;
        private JobObject _jobObject;
        /// <summary>
        /// Set by AwaitEcapiClosed so that HandleEcapiExit treats the next exit as expected.
        /// </summary>
        private bool _ecapiClosing;

        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_write_minidump", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WriteMinidump();

        /// <summary>
        /// Completed only by HandleEcapiExit, and only when the exit was expected.
        /// </summary>
        private readonly TaskCompletionSource<object> _ecapiClosedTCS = new TaskCompletionSource<object>();

        public CbreezeController(Options options) {
            _attachingToExternalProcess = options.Attach;

            var cmdlineArgs = GetCbreezeArguments(options);
            if (options.Attach) {
                WriteCbreezeArguments(options, cmdlineArgs);
            } else {
                SetupEcapi(options, cmdlineArgs);
            }
        }

        /// <summary>
        /// Wraps the value in quotes without escaping anything inside it, unlike QuoteArgument.
        /// </summary>
        private static string Quote(string s) => '"' + s + '"';

        /// <summary>
        /// Quotes by the Windows command-line parsing rules. Backslashes are literal unless they
        /// precede a quote, so a run of them before a quote is doubled and one more is added to
        /// escape the quote. A trailing run is doubled so it doesn't escape the closing quote.
        /// Examples: a\"b becomes "a\\\"b", C:\dir\ becomes "C:\dir\\", and null gives "".
        /// </summary>
        internal static string QuoteArgument(string s) {
            var sb = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in s ?? string.Empty) {
                if (c == '\\') {
                    backslashes++;
                    // Backslashes are held back until the next character decides how many to emit.
                    continue;
                }

                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }

            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        private List<string> GetCbreezeArguments(Options options) {
            var cmdlineArgs = new List<string>(10);
            // Mirrors cmdlineArgs for the log. Values appear unquoted or plainly quoted, and the
            // dial URI is passed through L10n.Sanitise first.
            var logLine = new List<string>(10);

            // The pipe suffix is always passed; the other flags are added only when set, in this
            // order.
            cmdlineArgs.AddRange(new [] { "--win32-named-pipe-suffix", Quote(options.PipeSuffix) });
            logLine.Add("--win32-named-pipe-suffix " + options.PipeSuffix);

            if (options.SLInstance != null) {
                cmdlineArgs.AddRange(new [] { "--slinstance", Quote(options.SLInstance) });
                logLine.Add("--slinstance \"" + options.SLInstance +"\"");
            }

            if (options.NonDefaultBaseDir) {
                cmdlineArgs.AddRange(new [] { "--base-dir", QuoteArgument(options.BaseDir) });
                logLine.Add("--base-dir \"" + options.BaseDir + "\"");
            }

            if (options.SkipUpgrade) {
                cmdlineArgs.Add("--skip-upgrade");
                logLine.Add("--skip-upgrade");
            }

            if (!string.IsNullOrEmpty(options.DefaultConfigServer)) {
                cmdlineArgs.AddRange(new[] { "--default-config-server", Quote(options.DefaultConfigServer) });
                logLine.Add("--default-config-server " + options.DefaultConfigServer);
            }

            if (options.CallUriIntendedAction == CallUri.CallUriIntendedAction.Call) {
                var uri = options.CallUri;
                cmdlineArgs.AddRange(new [] { "--dial-uri", QuoteArgument(uri) });
                logLine.Add("--dial-uri " + L10n.Sanitise(uri));
            }

            if (!string.IsNullOrEmpty(options.DebugLevels)) {
                cmdlineArgs.AddRange(new [] { "--debug", Quote(options.DebugLevels) });
                logLine.Add("--debug \"" + options.DebugLevels + "\"");
            }

            var logString = string.Join(" ", logLine);
            Log.Information("ECAPI arguments: " + logString);

            return cmdlineArgs;
        }

        private void WriteCbreezeArgumentsIntoDirectory(string directory, List<string> cmdlineArgs) {
            var cbreezeArgsFile = Path.Combine(directory, "cbreeze-args.txt");
            // Writes one argument per line, already quoted as it would appear on a command line.
            File.WriteAllLines(cbreezeArgsFile, cmdlineArgs);
        }

        private void WriteCbreezeArguments(Options options, List<string> cmdlineArgs) {
            Log.Information("Attaching to existing ecapi - writing cmdline arguments to disk");

            // write out where we would want CyviVexc.exe to pick up the arguments
            WriteCbreezeArgumentsIntoDirectory(AppDomain.CurrentDomain.BaseDirectory, cmdlineArgs);
            // The same file is written to both the application directory and the configured base
            // directory.
            WriteCbreezeArgumentsIntoDirectory(options.BaseDir, cmdlineArgs);
        }

        private void SetupEcapi(Options options, List<string> cmdlineArgs) {
            var ecapiExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyviVexc.exe");
            // The child receives the whole command-line string, so the quoted executable path goes
            // first as its first token.
            var escapedExePath = $"\"{ecapiExe}\"";

            var commandLine = new List<string>() {escapedExePath};
            commandLine.AddRange(cmdlineArgs);

            var startupInfo = default(Win32Process.StartupInfo);
            // Handles are not inherited, and the working directory is the current one.
            bool success = Win32Process.CreateProcess(
                ecapiExe, string.Join(" ", commandLine),
                IntPtr.Zero, IntPtr.Zero, false,
                /* CREATE_NO_WINDOW */ 0x08000000 | /* CREATE_BREAKAWAY_FROM_JOB */ 0x01000000,
                IntPtr.Zero, ".", ref startupInfo, out var ecapiProcess);


            // A failed launch logs the Win32 error in hex and shuts the application down with exit
            // code -1.
            if (!success) {
                Log.Error($"Failed to create CyviVexc.exe process, err: {Marshal.GetLastWin32Error():X}");
                Application.Current.Shutdown(-1);
                return;
            }

            // A managed Process is opened by id so its Exited event can be used. Exited only fires
            // when EnableRaisingEvents is true.
            _ecapi = Process.GetProcessById(ecapiProcess.dwProcessId);
            _ecapi.EnableRaisingEvents = true;
            _ecapi.Exited += HandleEcapiExit;

            Log.Information("Started CyviVexc.exe");

            _jobObject = new JobObject();
            // A failed job assignment is only logged, and startup continues.
            if (!_jobObject.AddProcess(ecapiProcess.hProcess)) {
                Log.Error($"Failed to add CyviVexc.exe to job, err: {Marshal.GetLastWin32Error():X}");
            }

            // The native handles from CreateProcess are closed here; from now on the process is
            // tracked through _ecapi.
            Win32Process.CloseHandle(ecapiProcess.hThread);
            Win32Process.CloseHandle(ecapiProcess.hProcess);
        }

        public async Task AwaitEcapiClosed() {
            // The task completes only after an expected exit, so this branch is hit on a call made
            // after the child has already gone.
            if (_ecapiClosedTCS.Task.IsCompleted) {
                Log.Information("ecapi already blew away");
                return;
            }

            // This flag must be set before the exit arrives; otherwise HandleEcapiExit takes the
            // crash path and shuts the app down.
            _ecapiClosing = true;
            // Waits at most one second, and a timeout is only logged as a warning.
            await Task.WhenAny(_ecapiClosedTCS.Task, Task.Delay(1000));

            if (_ecapiClosedTCS.Task.IsCompleted) {
                Log.Information("ecapi closed gracefully");
            } else {
                Log.Warning("ecapi closed gracefully (probably)");
            }
        }

        /// <summary>
        /// The set of exit codes HandleEcapiExit only logs; any other code also writes a minidump.
        /// </summary>
        private static int EcapiCrashCode = 0;
        private static int EcapiCrashCode2 = 42;
        private static int EcapiCrashCode3 = 43;
        private static int EcapiCrashCode4 = 0x40010004;

        private void HandleEcapiExit(object sender, EventArgs args) {
            // An expected exit only completes the wait, skipping the crash handling and shutdown
            // below.
            if (_ecapiClosing) {
                _ecapiClosedTCS.TrySetResult(null);
                return;
            }

            var rv = _ecapi.ExitCode;
            if (rv == EcapiCrashCode ||
                rv == EcapiCrashCode2 ||
                rv == EcapiCrashCode3 ||
                rv == EcapiCrashCode4) {
                // crash we don't mind about, may be caused by an unclean shutdown of cbreeze
                Log.Information($"Oh no! ecapi was blown away! Exit code 0x{rv:X}");
            } else {
                Log.Information($"Oh no! ecapi was blown away! Exit code 0x{rv:X}, writing UI minidump");
                WriteMinidump();
            }

            // Exited is raised off the UI thread, so the shutdown is marshalled to the dispatcher
            // and passes on the child's exit code.
            Application.Current.Dispatcher.Invoke(() => { BreezeWindowController.Shutdown(rv); });
        }

        public void Dispose() {
            if (_ecapi != null) {
                // Unsubscribing first keeps a late Exited event from running the shutdown path on
                // a disposed controller.
                _ecapi.Exited -= HandleEcapiExit;
                _ecapi.Dispose();
            }

            _jobObject?.Dispose();
        }
    }
}
