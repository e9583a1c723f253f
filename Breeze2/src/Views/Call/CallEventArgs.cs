/*
 * Routed event arguments bound to the CallWindow call-control and call-UI routed events, each
 * carrying an event enum value and an optional parameter.
 */
using System.Windows;

namespace Breeze2.Views.Call
{
    public class CallControlEventArgs : RoutedEventArgs
    {
        public CallControlEvents Event { get; }

        public object Parameter { get; }

        public CallControlEventArgs(CallControlEvents e, object param = null)
            : base(CallWindow.CallControlRoutedEvent)
        {
            Event = e;
            Parameter = param;
        }
    }

    public class CallUIEventArgs : RoutedEventArgs
    {
        public CallUIEvents Event { get; }

        /// <summary>
        /// Sent as true by the toolbar commands and the fullscreen toggle, and as false for
        /// PipMoved.
        /// </summary>
        public bool Open { get; }

        public object Parameter { get; }

        public CallUIEventArgs(CallUIEvents e, bool open, object param = null)
            : base(CallWindow.CallUIRoutedEvent)
        {
            Event = e;
            Open = open;
            Parameter = param;
        }
    }
}
