/*
 * Connection sub-types numbered 0 to 22, with Unknown as the default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum PhoneConnectionSubType : int
    {
        Unknown,
        Gprs,
        Edge,
        Wcdma,
        Hsdpa,
        Hsupa,
        Cdma1x,
        Cdmaevdor0,
        Cdmaevdora,
        Cdmaevdorb,
        Ehrpd,
        Lte,
        Eth10mb,
        Eth100mb,
        Eth1000mb,
        Wifi11b,
        Wifi11g,
        Wifi11n,
        /// <summary>
        /// Hspap is 18, after the Wi-Fi entries, and Wifi11a and Wifi11ac follow at 19 and 20.
        /// </summary>
        Hspap,
        Wifi11a,
        Wifi11ac,
        NotAvailable,
        Max,
    }
}
