using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using Serilog;
using CyviVex.Controls.L10n;

namespace Breeze2.Support
{
    /// <summary>
    /// The Start menu, startup (run at sign-in) and pinned taskbar shortcuts. Each starts the
    /// bootloader in the base directory and carries the app's AppUserModelID, which Windows needs
    /// to show the app's toasts and to group its windows with the pinned shortcut.
    /// </summary>
    public static class Shortcuts
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINNOACTIVE = 7;
        private const string Name = "CyviVex.lnk";

        private static string BaseDir => ((App)Application.Current).BaseDir;

        private static string StartMenuShortcut =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), Name);

        private static string StartupShortcut =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), Name);

        private static string TaskbarShortcut =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar", Name);

        public static bool StartupShortcutExists => File.Exists(StartupShortcut);

        /// <summary>
        /// Starts the app when the user signs in to Windows, minimised.
        /// </summary>
        public static void CreateStartupShortuct()
        {
            Write(StartupShortcut, SW_SHOWMINNOACTIVE);
        }

        public static void DeleteStartupShortcut()
        {
            try
            {
                File.Delete(StartupShortcut);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Log.Warning("Could not delete the startup shortcut: " + e.Message);
            }
        }

        public static void FixupStartMenuShortcut()
        {
            Write(StartMenuShortcut, SW_SHOWNORMAL);
        }

        public static void FixupStartupShortcut()
        {
            if (StartupShortcutExists)
            {
                Write(StartupShortcut, SW_SHOWMINNOACTIVE);
            }
        }

        public static void FixupTaskbarShortcut()
        {
            if (File.Exists(TaskbarShortcut))
            {
                Write(TaskbarShortcut, SW_SHOWNORMAL);
            }
        }

        /// <summary>
        /// Writes the shortcut afresh, pointing at the bootloader; a failure is only logged.
        /// </summary>
        private static void Write(string path, int showCmd)
        {
            var target = Path.Combine(BaseDir, "CyviVex.exe");
            var link = (IShellLinkW)new ShellLink();
            try
            {
                link.SetPath(target);
                link.SetWorkingDirectory(BaseDir);
                link.SetShowCmd(showCmd);
                ShellHelper.SetString((ShellHelper.IPropertyStore)link, ShellHelper.PropertyId.AppUserModelId, App.AppUserModelId);
                ((IPersistFile)link).Save(path, true);
            }
            catch (Exception e) when (e is COMException || e is UnauthorizedAccessException || e is IOException)
            {
                Log.Warning($"Could not write {L10n.Sanitise(path)}: {e.Message}");
            }
            finally
            {
                Marshal.ReleaseComObject(link);
            }
        }

        [ComImport]
        [Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLink
        {
        }

        [ComImport]
        [Guid("000214F9-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder file, int size, IntPtr findData, uint flags);
            void GetIDList(out IntPtr idList);
            void SetIDList(IntPtr idList);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int size);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string name);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder dir, int size);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string dir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder args, int size);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string args);
            void GetHotkey(out short hotkey);
            void SetHotkey(short hotkey);
            void GetShowCmd(out int showCmd);
            void SetShowCmd(int showCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder iconPath, int size, out int icon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string iconPath, int icon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string relativePath, uint reserved);
            void Resolve(IntPtr hwnd, uint flags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string file);
        }
    }
}
