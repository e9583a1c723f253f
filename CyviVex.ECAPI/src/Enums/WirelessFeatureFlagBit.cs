/*
 * Bit positions 0 to 2 for wireless features; WirelessFeatureFlagBitMax is 3, their count.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum WirelessFeatureFlagBit
    {
        WirelessFeatureFlagBitAirplay,
        WirelessFeatureFlagBitChromecast,
        WirelessFeatureFlagBitMiracast,
        WirelessFeatureFlagBitMax
    }
}
