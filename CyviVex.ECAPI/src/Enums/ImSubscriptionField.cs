namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This name list corresponds to im_subscription_field_t and must not be modified.
    /// </remarks>
    /// <seealso cref="im_common.v126/im_subscription.h"/>
    public enum ImSubscriptionField : int
    {
        /// <summary>
        /// Max is 2 and counts the real fields before it.
        /// </summary>
        ImSubscriptionFieldMiscellaneous,
        ImSubscriptionFieldPresence,
        ImSubscriptionFieldMax,
    }
}
