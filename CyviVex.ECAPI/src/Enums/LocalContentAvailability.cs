namespace CyviVex.ECAPI.Enums
{
    public enum LocalContentAvailability : int
    {
        /// <summary>
        /// None is 0, the state with no input.
        /// </summary>
        None, /* No input detected */
        Active, /* Active input */
        Asleep, /* Video asleep but connected */
    }
}
