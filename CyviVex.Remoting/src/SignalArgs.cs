using System;

namespace CyviVex.Remoting
{
    /**
     * Information sent when a call is prompted via this signal.
     */
    [Serializable]
    public class SignalArgs
    {
        public string CallUri { get; set; }
        public bool Launcher { get; set; }
    }

}
