/*
 * Peripheral device types 0 to 6, starting with Microphone.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum PeripheralDeviceType : int
    {
        Microphone,
        Speaker,
        Camera,
        HdmiCamera,
        ContentInput,
        BarcoButton,
        VideoOutput,
    }
}
