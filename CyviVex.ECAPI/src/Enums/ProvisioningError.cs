namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningError : int
    {
        /// <summary>
        /// Success is 0; 1 is unused because DnsResolutionFailed is pinned to 2.
        /// </summary>
        Success,
        DnsResolutionFailed = 2, /* This is a code from SIP */
        FailedToContactServer,
        BadResponse,
        Incorrect,
        NoValidStbcs,
        EvsipAuth,
        Unknown,
    }
}
