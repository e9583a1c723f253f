/*
 * Port speed settings 0 to 5, with SpeedAuto as the default and Disable last.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIPortSpeed : int
    {
        SpeedAuto,
        Speed10Half,
        Speed10Full,
        Speed100Half,
        Speed100Full,
        Disable,
    }
}
