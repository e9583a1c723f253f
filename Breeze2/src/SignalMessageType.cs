/*
 * Internal message kinds, paired as a request and a response, for asking for a process id and for
 * a signal.
 */
using System.Windows;
using CyviVex;

using Microsoft.Win32.SafeHandles;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Pipes;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using Serilog;

namespace Breeze2 {
    namespace Support {
        /// <summary>
        /// Values are 0 to 3 in declaration order: RequestProcId, ResponseProcId, RequestSignal,
        /// ResponseSignal.
        /// </summary>
        internal enum SignalMessageType { RequestProcId, ResponseProcId, RequestSignal, ResponseSignal };

    }
}
