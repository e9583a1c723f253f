/*
 * Flags for a scheduled conference that can be combined, each a single bit placed at the position
 * ScheduledConfFlagBit gives.
 */
using System;

namespace CyviVex.ECAPI.Enums
{
    [Flags]
    public enum ScheduledConfFlags
    {
        Empty = 0,
        /// <summary>
        /// Shifting 1 by each position gives OutsideOrg 1, Repeating 2, OverriddenOccurrence 4,
        /// Private 8 and MeetNow 16.
        /// </summary>
        OutsideOrg = (1 << (int)ScheduledConfFlagBit.ScheduledConfFlagBitOutsideOrg),
        Repeating = (1 << (int)ScheduledConfFlagBit.ScheduledConfFlagBitRepeating),
        OverriddenOccurrence = (1 << (int)ScheduledConfFlagBit.ScheduledConfFlagBitOverriddenOccurrence),
        Private = (1 << (int)ScheduledConfFlagBit.ScheduledConfFlagBitPrivate),
        MeetNow = (1 << (int)ScheduledConfFlagBit.ScheduledConfFlagBitMeetNow)
    }
}
