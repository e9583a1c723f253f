/*
 * Connection flag bits paired with their bit positions in PhoneConnectionFlagBit.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum PhoneConnectionFlags : int
    {
        /// <summary>
        /// Each shift matches the same-named PhoneConnectionFlagBit value, so TlsSessionResumed is
        /// 1 &lt;&lt; 2 = 4.
        /// </summary>
        DidFastSignin = 1 << 0,
        DidFastOpen = 1 << 1,
        TlsSessionResumed = 1 << 2,
        IsFirstConnection = 1 << 3,
        ViaHttpConnectProxy = 1 << 4,
    }

    public enum PhoneConnectionFlagBit : int
    {
        PhoneConnectionFlagBitDidFastSignin = 0,
        PhoneConnectionFlagBitDidFastOpen,
        PhoneConnectionFlagBitTlsSessionResumed,
        PhoneConnectionFlagBitIsFirstConnection,
        PhoneConnectionFlagBitViaHttpConnectProxy,
        /// <summary>
        /// Value 5, the number of flag bits defined.
        /// </summary>
        PhoneConnectionFlagBitMax,
    }
}
