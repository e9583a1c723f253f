using System;

namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// Bit positions used to build ImFederationState; Max (2) is the count of bits.
    /// </summary>
    public enum ImFederationStateBit : int
    {
        ImFederationStateBitOutbound = 0,
        ImFederationStateBitInbound,
        ImFederationStateBitMax,
    }

    /// <summary>
    /// Represents the federation state - ability to accept incoming or send outgoing federated IMs
    /// </summary>
    [Flags]
    public enum ImFederationState : int
    {
        /// <summary>
        /// Outbound is 1, Inbound 2 and both is 3. Max is 4, one past the valid bits, and is not a
        /// state.
        /// </summary>
        Empty = 0,
        Outbound = 1 << (int)ImFederationStateBit.ImFederationStateBitOutbound,
        Inbound = 1 << (int)ImFederationStateBit.ImFederationStateBitInbound,
        Max = 1 << (int)ImFederationStateBit.ImFederationStateBitMax,
    }
}
