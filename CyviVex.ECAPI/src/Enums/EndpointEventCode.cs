/*
 * Endpoint event codes numbered implicitly from 0 in declaration order.
 */
namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This name list corresponds to endpoint_event_code_t and must not be modified.
    /// </remarks>
    /// <seealso cref="endpoint_common.v110/endpoint_event.h"/>
    public enum EndpointEventCode : int
    {
        /// <summary>
        /// The first member is 0 and each one after adds 1, so
        /// EndpointEventCodeSuggestedContactsClicked is 19; removing or reordering any member
        /// renumbers all later codes.
        /// </summary>
        EndpointEventCallQualityFeedback,
        EndpointEventSystemInfo,
        EndpointEventAndroidStats,
        EndpointEventABTesting,
        EndpointEventEmailPrompt,
        EndpointEventEmailSuccess,
        EndpointEventABTestingSuccess,
        /// <summary>
        /// The name prefix gains Code here, but numbering runs on unbroken at 7.
        /// </summary>
        EndpointEventCodeInviteAnalytics,
        EndpointEventCodeVirtualBackgroundAnalytics,
        EndpointEventCodeVirtualBackgroundHw,
        EndpointEventCodeContentSharingAnalytics,
        EndpointEventCodeAppPromptShown,
        EndpointEventCodeAppPromptReviewEnjoying,
        EndpointEventCodeAppPromptDismissed,
        EndpointEventCodeProxyAnalytics,
        EndpointEventCodeConnectCalendarAnalytics,
        EndpointEventCodeOutlookContactsStats,
        EndpointEventCodeEndOfCallAnalytics,
        EndpointEventCodeSuggestedContactsRecv,
        EndpointEventCodeSuggestedContactsClicked,
    }
}
