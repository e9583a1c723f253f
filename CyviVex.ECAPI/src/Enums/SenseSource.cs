/*
 * Sense sources; Bluetooth is 0 and Pronto is 1, so SenseSourceMax is 2.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum SenseSource
    {
        SenseSourceBluetooth,
        SenseSourcePronto,
        SenseSourceMax
    }
}
