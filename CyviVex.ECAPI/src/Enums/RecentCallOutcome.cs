/*
 * Outcomes of a recent call, split into incoming and outgoing cases; Null is 0, the default, and
 * Max is 7, the count of the members before it.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum RecentCallOutcome
    {
        Null,
        IncomingUnanswered,
        IncomingAnsweredHere,
        IncomingAnsweredElsewhere,
        OutgoingNotConnected,
        OutgoingUnanswered,
        OutgoingAnswered,
        Max
    }
}
