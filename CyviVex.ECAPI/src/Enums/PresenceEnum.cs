/*
 * Presence bits, each a single-bit value, plus masks combining them.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum Presence : int
    {
        Unknown = 0,
        Idle = 1 << 0,
        Dnd = 1 << 1,
        CallForward = 1 << 2,
        Incall = 1 << 3,
        Disconnected = 1 << 4,
        Notifiable = 1 << 5,
        ImAvailable = 1 << 6,
        ImNotifiable = 1 << 7,
        ImOnline = 1 << 8,
        ImActive = 1 << 9,
        /// <summary>
        /// Binary 1111011111 is 991: every bit from Idle to ImActive except Notifiable at bit 5.
        /// </summary>
        ImMask = 0b1111011111,
        /// <summary>
        /// 0xFFFF sets the low 16 bits, more than the ten defined.
        /// </summary>
        MaskAll = 0xFFFF,
    }

    /// <summary>
    /// Bit positions for Presence; PresenceBitIncall is 3, matching Incall = 1 &lt;&lt; 3 = 8.
    /// </summary>
    public enum PresenceEnumBit : int
    {
        PresenceBitIdle,
        PresenceBitDnd,
        PresenceBitCallForward,
        PresenceBitIncall,
        PresenceBitDisconnected,
        PresenceBitNotifiable,
        PresenceBitImAvailable,
        PresenceBitImNotifiable,
        PresenceBitImOnline,
        PresenceBitImActive,
    }
}
