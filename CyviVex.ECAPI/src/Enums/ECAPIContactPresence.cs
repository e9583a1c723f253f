/*
 * Contact presence states numbered 0 to 6, with Unknown as the default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIContactPresence : int
    {
        Unknown,
        Available,
        InCall,
        DoNotDisturb,
        Forwarded,
        NotAvailable,
        Mobile,
    }
}
