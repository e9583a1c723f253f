using System;
using Serilog;
using CyviVex.Controls.L10n;

namespace Breeze2.Utils
{
    public static class Exceptions
    {
        /// <summary>
        /// Logs an exception that was caught and dealt with, after the message that says what
        /// failed; the exception's text is marked as sensitive.
        /// </summary>
        public static void PrintException(this Exception e, string message)
        {
            Log.Error(message + ": " + L10n.Sanitise(e));
        }
    }
}
