/*
 * Connection types 0 to 6, with Max at 6 after NotAvailable.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum PhoneConnectionType : int
    {
        Unknown,
        Ethernet,
        Wifi,
        Mobile,
        Bluetooth,
        NotAvailable,
        Max,
    }
}
