/*
 * Bit positions 0 to 4 that ScheduledConfFlags shifts into its masks, so reordering these members
 * changes every mask value.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ScheduledConfFlagBit
    {
        ScheduledConfFlagBitOutsideOrg,
        ScheduledConfFlagBitRepeating,
        ScheduledConfFlagBitOverriddenOccurrence,
        ScheduledConfFlagBitPrivate,
        ScheduledConfFlagBitMeetNow,
    }
}
