using System;
using System.Runtime.InteropServices;

namespace Breeze2.Support
{
    /// <summary>
    /// Starts a process through CreateProcess, for the creation flags that Process.Start can't
    /// pass (no window, out of this process's job).
    /// </summary>
    public static class Win32Process
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct StartupInfo
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ProcessInformation
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("kernel32.dll", EntryPoint = "CreateProcessW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessW(string applicationName, string commandLine,
            IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags,
            IntPtr environment, string currentDirectory, ref StartupInfo startupInfo,
            out ProcessInformation processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// CreateProcess with startupInfo's size filled in. On failure it returns false and
        /// Marshal.GetLastWin32Error tells why. The caller owns the returned handles.
        /// </summary>
        public static bool CreateProcess(string applicationName, string commandLine,
            IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags,
            IntPtr environment, string currentDirectory, ref StartupInfo startupInfo,
            out ProcessInformation processInformation)
        {
            startupInfo.cb = Marshal.SizeOf(typeof(StartupInfo));
            return CreateProcessW(applicationName, commandLine, processAttributes, threadAttributes, inheritHandles,
                creationFlags, environment, currentDirectory, ref startupInfo, out processInformation);
        }
    }
}
