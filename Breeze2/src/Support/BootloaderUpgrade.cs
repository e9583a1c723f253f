/*
 * Runs an in-place upgrade of the CyviVex.exe bootloader in the app's base directory, using a
 * bootloader.exe shipped next to this program as the new version. UpgradeBootloader first asks the
 * installed bootloader, run with --upgradeable, whether it upgrades itself, and stops if so.
 * Otherwise it stages a copy, kills the parent bootloader (found through WMI, or by executable
 * path), swaps the files with the Win32 ReplaceFile call and relaunches the bootloader with this
 * process's id. CleanupBootloaderLogs separately deletes bootloader logs whose file-name date is
 * more than three days old.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Management;
using System.Security;
using System.Text;
using System.Windows;
using CyviVex.Controls.L10n;

namespace Breeze2.Support
{
    class BootloaderUpgrade
    {
        [Flags]
        enum ReplaceFileFlags : uint
        {
            REPLACEFILE_WRITE_THROUGH = 0x00000001,
            REPLACEFILE_IGNORE_MERGE_ERRORS = 0x00000002
        }

        /// <summary>
        /// SetLastError lets the Win32 failure code be read with Marshal.GetLastWin32Error after a
        /// false return; CharSet.Auto selects the Unicode entry point on current Windows.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool ReplaceFile(
              string lpReplacedFileName,
              string lpReplacementFileName,
              string lpBackupFileName,
              ReplaceFileFlags dwReplaceFlags,
              IntPtr lpExclude,
              IntPtr lpReserved
            );

        public static void UpgradeBootloader()
        {
            string BaseDir = (Application.Current as App).BaseDir;
            string exePath = Path.Combine(BaseDir, "CyviVex.exe");
            // The source bootloader comes from this assembly's own directory, while the target
            // lives under App.BaseDir, so the two paths can differ.
            var newBootloaderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bootloader.exe");

            if (!File.Exists(newBootloaderPath))
            {
                Log.Debug("No bootloader.exe in current directory to upgrade");
                return;
            }

            var bootloaderProc = new Process();
            bootloaderProc.StartInfo.CreateNoWindow = true;
            bootloaderProc.StartInfo.FileName = exePath;
            bootloaderProc.StartInfo.Arguments = "--upgradeable";
            bootloaderProc.Start();
            bootloaderProc.WaitForExit();

            // The --upgradeable probe runs synchronously, and only its exit code is examined: 50
            // ends the method, and any other code continues with the file swap.
            if (bootloaderProc.ExitCode == 50)
            {
                Log.Debug("Bootloader can upgrade itself");
                return;
            }

            Log.Debug("Copying new bootloader from fw dir to base dir");
            var tmpBootloaderPath = Path.Combine(BaseDir, "new_bootloader.exe");
            // Staging the copy beside the target means ReplaceFile works on two files in the same
            // directory; the overwrite flag lets a leftover new_bootloader.exe from an earlier run
            // be replaced.
            File.Copy(newBootloaderPath, tmpBootloaderPath, true);

            // Kill the parent process (the previous bootloader). We can't replace the EXE without killing it.
            var parentKilled = KillParent();

            Log.Debug("Switching to new bootloader");
            var newBootloaderObsolete = Path.Combine(BaseDir, "backup_bootloader.exe");
            // ReplaceFile puts the staged file's contents at exePath and keeps the previous exe as
            // backup_bootloader.exe; flags 0 requests neither write-through nor ignoring merge
            // errors.
            if (!ReplaceFile(exePath, tmpBootloaderPath, newBootloaderObsolete, 0, IntPtr.Zero, IntPtr.Zero))
            {
                Log.Warning("Failed to switch bootloader");
            }

            // The relaunch depends only on whether a kill succeeded, not on ReplaceFile's result.
            if (!parentKilled)
            {
                Log.Information("Not starting a bootloader to watch us because we couldn't kill our parent");
                return;
            }

            Log.Debug("Switched bootloader successfully, starting bootloader with own pid");
            bootloaderProc = new Process();

            bootloaderProc.StartInfo.CreateNoWindow = true;
            bootloaderProc.StartInfo.FileName = exePath;
            bootloaderProc.StartInfo.WorkingDirectory = BaseDir;
            int currentProcessId = Process.GetCurrentProcess().Id;
            // The relaunched bootloader receives this process's id as --child-pid and runs with
            // BaseDir as its working directory; a failed start is only logged.
            bootloaderProc.StartInfo.Arguments = String.Format("--child-pid {0}", currentProcessId);

            try
            {
                bootloaderProc.Start();
            }
            catch (Exception e)
            {
                Log.Warning(String.Format("Could not start bootloader: {0}", e));
            }
        }

        public static void CleanupBootloaderLogs()
        {
            string baseDir = (Application.Current as App).BaseDir;
            DateTime now = DateTime.Now;
            var xDaysAgo = now.Subtract(TimeSpan.FromDays(3));
            // The cutoff is midnight at the start of the day three days back. For example, if it
            // is now day D at 15:00, files dated D−3 are kept and files dated D−4 or earlier are
            // deleted.
            var filterDate = new DateTime(xDaysAgo.Year, xDaysAgo.Month, xDaysAgo.Day, 0, 0, 00, 0);

            var logsPath = Path.Combine(baseDir, "Logs");
            // Directory.GetFiles throws if the Logs folder does not exist, and that exception is
            // not caught here.
            foreach (string path in Directory.GetFiles(logsPath))
            {
                var filename = Path.GetFileName(path);
                var tokens = filename.Split(new[] { '-' });

                // A matching name has the form bootloader_log-<yyyyMMdd>-<rest>. Splitting on '-'
                // must give at least three parts, and the second part is parsed as the date.
                if (!filename.StartsWith("bootloader_log") || tokens.Length < 3)
                {
                    continue;
                }

                DateTime fileDate = new DateTime(0);
                try
                {
                    fileDate = DateTime.ParseExact(tokens[1], "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    Log.Warning("Failed to delete bootloader log file at " + L10n.Sanitise(path) + ": Could not parse date");
                    continue;
                }

                // A file dated exactly on the cutoff day compares equal and is kept.
                if (fileDate >= filterDate)
                {
                    continue;
                }

                try
                {
                    File.Delete(path);
                }
                catch (Exception e)
                {
                    Log.Warning("Failed to delete old bootloader log file at " + L10n.Sanitise(path) + ": " + e.Message);
                }
            }
        }

        // Kills the parent process (the previous bootloader). If it cannot be found through WMI, running copies
        // of the bootloader are looked up by their executable path instead.
        private static bool KillParent()
        {
            Log.Debug("Killing parent bootloader");
            try
            {
                // Try to get the parent pid from WMI
                var parent = GetParentProcess();
                // GetProcessById throws ArgumentException when the parent id no longer belongs to
                // a running process, and WMI failures raise ManagementException; both are handled
                // below.
                parent.Kill();
                return true;
            }
            catch (ArgumentException)
            {
                Log.Warning("Parent process no longer running (needs to be killed for bootloader upgrade)");
            }
            catch (ManagementException)
            {
                Log.Warning("WMI not running (needed to kill parent process in bootloader upgrade)");
            }
            catch (Exception e)
            {
                Log.Warning("Failed to kill parent in bootloader upgrade: " + L10n.Sanitise(e));
            }

            // Fall back to guessing by executable path. Look for running copies of CyviVex.exe in a
            // CyviVex\CyviVex directory.
            var us = false;
            try
            {
                // Every running process whose image path ends in CyviVex\CyviVex\CyviVex.exe is
                // killed, not just the first one. Each Process object is disposed after it is
                // checked.
                foreach (Process proc in Process.GetProcesses())
                using (proc)
                {
                    // Processes whose handle cannot be opened yield an empty string, so they never
                    // match the suffix and are skipped.
                    string moduleName = GetMainModuleFileName(proc);
                    if (!moduleName.EndsWith(@"CyviVex\CyviVex\CyviVex.exe"))
                    {
                        continue;
                    }
                    Log.Debug("Found bootloader (path " + L10n.Sanitise(moduleName) + "). Killing");
                    proc.Kill();
                    us = true;
                }
                // Returns true if at least one process was killed. If an exception interrupts the
                // loop, the flag still reflects any kills made before it.
                return us;
            }
            catch (Exception e)
            {
                Log.Debug("Failed to kill parent in bootloader upgrade: " + L10n.Sanitise(e));
            }

            return us;
        }

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool QueryFullProcessImageName(
            [In] IntPtr hProcess,
            [In] int dwFlags,
            [Out] StringBuilder lpExeName, ref int lpdwSize);


        /// <summary> 
        /// Gets the name of the process executable, or an empty string on error 
        /// </summary> 
        /// <param name="buffer"> Length of the name buffer in characters. Must be at least 1. 
        /// </param> 
        static private string GetMainModuleFileName(Process process, int buffer = 1024)
        {
            var fileNameBuilder = new StringBuilder(buffer);
            uint bufferLength = (uint)fileNameBuilder.Capacity + 1;
            try
            {
                // process.Handle throws Win32Exception for processes this account may not open.
                // Flags 0 asks for a Win32-style path, and buffer is the capacity in characters.
                return QueryFullProcessImageName(process.Handle, 0, fileNameBuilder, ref buffer) ?
                    fileNameBuilder.ToString() :
                    "";
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // ignore privileged processes = "Can't tell"
                return "";
            }
        }

        static private Process GetParentProcess()
        {
            int myId = Process.GetCurrentProcess().Id;
            // Queries WMI's Win32_Process class for this process's own entry and reads its
            // ParentProcessId, which WMI exposes as an unsigned 32-bit value.
            string query = string.Format("SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {0}", myId);
            using (ManagementObjectSearcher search = new ManagementObjectSearcher("root\\CIMV2", query))
            using (ManagementObjectCollection results = search.Get())
            using (var enumerator = results.GetEnumerator())
            {
                // The first row of the result is taken as this process's entry.
                enumerator.MoveNext();
                ManagementBaseObject current = enumerator.Current;
                var parentId = (uint)current["ParentProcessId"];
                return Process.GetProcessById((int)parentId);
            }
        }
    }
}
