namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This name list corresponds to phone_conf_scheduler_type_t and must not be modified.
    /// </remarks>
    /// <seealso cref="diallingplan_common.v125/diallingplancommon.h"/>
    public enum PhoneConfSchedulerType : int
    {
        /// <summary>
        /// Any is 0, the unfiltered choice; the values must follow the native order.
        /// </summary>
        PhoneConfSchedulerAny,
        PhoneConfSchedulerO365,
        PhoneConfSchedulerOutlookExchange,
        PhoneConfSchedulerGoogle,
    }
}
