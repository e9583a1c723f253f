namespace Breeze2.ViewModels.Home
{
    /// <summary>
    /// Tracks the answer of an external party to a review prompt.
    /// </summary>
    public enum ExternalReviewSequence
    {
        None, /* This watcher is not used, no sequence of events has occured - mid sequence */
        AnsweredYes, /* External entity said "yes" - either prompted or just watched */
        AnsweredNo, /* External entity said "no" - either prompted or just watched */
    }
}
