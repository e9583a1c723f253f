namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This name list corresponds to im_response_status_t and must not be modified.
    /// </remarks>
    /// <seealso cref="im_api.v126/im_events.h"/>
    public enum ImResponseStatus : int
    {
        /// <summary>
        /// Success is 0, so zero means the request succeeded.
        /// </summary>
        Success,
        Failure,
        Retry,
    }
}
