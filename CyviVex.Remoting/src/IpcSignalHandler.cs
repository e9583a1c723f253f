/*
 * Remotable object that passes each Signal call to the callback given at construction;
 * Remoting.GetServer publishes it at a port.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;

namespace CyviVex.Remoting
{
    public class IpcSignalHandler : MarshalByRefObject
    {
        private readonly Action<SignalArgs> _callback;

        public IpcSignalHandler(Action<SignalArgs> callback)
        {
            _callback = callback;
        }

        [OneWay]
        public void Signal(SignalArgs args)
        {
            _callback(args);
        }

        /// <summary>
        /// Returning null gives an infinite lease, so the published object stays reachable while
        /// idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
