/*
 * Kinds of scheduled conference; ScheduledConfTypeNull is 0, the default, and ScheduledConfTypeMax
 * is 7, the count of the members before it.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ScheduledConfType
    {
        ScheduledConfTypeNull,
        ScheduledConfTypeRoomBooking,
        ScheduledConfTypeCyvivex,
        ScheduledConfTypeLync,
        ScheduledConfTypeTeams,
        ScheduledConfTypeBluetooth,
        ScheduledConfTypePronto,
        ScheduledConfTypeMax
    }
}
