namespace CyviVex.ECAPI.Enums
{
    public enum ImCallOutcome : int
    {
        /// <summary>
        /// NotConnected is 0. Busy, Rejected, Unanswered and Answered only describe calls that were
        /// attempted.
        /// </summary>
        NotConnected, /* No call was made */
        Busy, /* Ended because of a busy substate or line-busy */
        Rejected, /* An incoming call was intentionally terminated */
        Unanswered, /* Ended normally while ringing without answer */
        Answered, /* Ended normally while connected */
        VvmMsg, /* Used for showing a voicemail in the UI */
    }
}
