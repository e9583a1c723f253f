/*
 * Delegate type for callbacks receiving updated ExtendedCapabilities.
 */
namespace Breeze2.Utils
{
    public delegate void CapabilitiesChangedDelegate(ExtendedCapabilities capabilities);
}
