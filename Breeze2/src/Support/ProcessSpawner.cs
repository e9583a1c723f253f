using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Serilog;
using CyviVex.Controls.L10n;

namespace Breeze2.Support
{
    /// <summary>
    /// Hands links, mail and files to the programs that Windows has registered for them.
    /// </summary>
    public static class ProcessSpawner
    {
        private const int ERROR_NO_ASSOCIATION = 1155;

        /// <summary>
        /// Opens a link in its registered program; reason only names the link in the log. With
        /// dismissFocus, keyboard focus leaves the control that was used. Returns whether the link
        /// was opened. The fourth argument, which some callers pass as false, has no effect here.
        /// </summary>
        public static async Task<bool> OpenLink(string reason, string url, bool dismissFocus = false, bool unused = true)
        {
            Log.Information($"Opening {reason} link {L10n.Sanitise(url)}");
            if (dismissFocus)
            {
                Keyboard.ClearFocus();
            }
            return await Start(url) == 0;
        }

        /// <summary>
        /// Opens a mail in the user's mail program; mailto is a whole mailto: link.
        /// </summary>
        public static async Task<bool> SendEmail(string mailto)
        {
            Log.Information("Opening a mail");
            return await Start(mailto) == 0;
        }

        /// <summary>
        /// Opens a new mail to address (which may be empty). Subject and body go into the link as
        /// they are given, so a caller escapes what needs escaping.
        /// </summary>
        public static Task<bool> SendEmail(string address, string subject, string body)
        {
            return SendEmail($"mailto:{address}?subject={subject}&body={body}");
        }

        /// <summary>
        /// Opens a downloaded file. Returns 0 when it opened, 2 when no program is registered for
        /// that kind of file and 1 for any other failure.
        /// </summary>
        public static Task<int> OpenAttachment(string path)
        {
            Log.Information($"Opening attachment {L10n.Sanitise(path)}");
            return Start(path);
        }

        private static Task<int> Start(string target)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (Process.Start(new ProcessStartInfo(target) { UseShellExecute = true }))
                    {
                    }
                    return 0;
                }
                catch (Win32Exception e)
                {
                    Log.Warning($"Could not open {L10n.Sanitise(target)}: {e.Message}");
                    return e.NativeErrorCode == ERROR_NO_ASSOCIATION ? 2 : 1;
                }
                catch (Exception e) when (e is InvalidOperationException || e is System.IO.FileNotFoundException)
                {
                    Log.Warning($"Could not open {L10n.Sanitise(target)}: {e.Message}");
                    return 1;
                }
            });
        }
    }
}
