/*
 * Video input kinds; Analog is 0, so it is the default value.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum VideoInputType
    {
        Analog,
        Digital,
        BarcoButton
    }
}
