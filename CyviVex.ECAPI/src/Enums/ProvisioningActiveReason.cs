namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// RetrievingProxySettings is 0; there is no None member.
    /// </summary>
    public enum ProvisioningActiveReason : int
    {
        RetrievingProxySettings,
        ResolvingConfigServer,
        WaitingForResponse,
        ResolvingBorderController,
        DownloadingWhiteLabel,
        Restarting,
        Error, /* Just to represent a brief transition to the ecapiProvisionError status */
        Other,
        Startup,
        SavingWhiteLabel,
        Pasta,
        PastaSso,
    }
}
