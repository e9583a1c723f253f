using Newtonsoft.Json;

/**
 * Data classes for the server state flows.
 */

namespace CyviVex.Remoting
{
    /**
     * Possible flow message types.
     */
    public enum FlowMessageType
    {
        Report = 0, Start = 1
    }

    /**
     * Possible flow types.
     */
    public enum Flows
    {
        Toast = 0,
        SignalApp = 1,
        SignalLauncher = 2
    }

    /**
     * Information server may receive after the connection is set-up.
     */
    public class InitialFlowMessage
    {
        [JsonProperty(Required = Required.Always)]
        public FlowMessageType Type { get; set; }
        public string Message { get; set; }
    }

    /**
     * Information the client sends at the beginning of the connection.
     */
    public class FlowStartMessage
    {
        [JsonProperty(Required = Required.Always)]
        public Flows Flow { get; set; }
        public string Args { get; set; }
    }

    /**
     * Information the launcher sends to the flows after the protocol handshake
     */
    public class LauncherSignalMessage
    {
        public bool Successful { get; set; }
    }
}
