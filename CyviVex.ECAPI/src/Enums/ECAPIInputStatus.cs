/*
 * Input status values 0 to 3; Disconnected is the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIInputStatus : int
    {
        Disconnected,
        Active,
        Asleep,
        Invalid,
    }
}
