namespace CyviVex.ECAPI.Enums
{
    public enum ECAPISetupStatus : int
    {
        /// <summary>
        /// AllGood is 0, so zero means no setup problem.
        /// </summary>
        AllGood,
        Unknown,
        Settings,
        ConfiguringNetwork,
        NetworkConfigurationFailed,
        NoNetworkConnectivity,
        NoLink,
        ConnectingToGroupTelepresence,
        RecoveringGroupTelepresence,
        GroupTelepresenceProgress,
        FailedToRecoverGroupTelepresence,
        RecoveredGroupTelepresence,
        GroupTelepresenceNotFound,
        PhoneAutoDuplexMismatch,
        PhoneAutoDuplexMismatchExplanation,
        RemoteAutoDuplexMismatch,
        RemoteAutoDuplexMismatchExplanation,
        LinkNotPossible,
        DuplicateIpAddress,
        InvalidGateway,
        WaitingForDhcp,
        FailedToObtainDhcpLease,
        InvalidDhcpInvalidIp,
        InvalidDhcpInvalidVlan,
        DhcpOption,
        Restarting,
        NoDhcpOptionsReceived,
        FailedToResolveProvisioningServer,
        HttpPostFailed,
        BadProvisioningResponse,
        TunnelInitFailed,
        TunnelConnectionFailed,
        Starting,
        /// <summary>
        /// This member is 33.
        /// </summary>
        RetryIn, /* Value of question is the delay */
        InvalidPbxReply,
        HttpRequestFailed,
        InvalidEvtftpReply,
        NewPbxToContact,
        InvalidRetryReply,
        PbxBusy,
        DeviceNotSupported,
        NoFirmware,
        OverProvisioned,
        UnknownHttpReply,
        FailedToStart,
        FailedToStartRecoveryImage,
        DelayDownload, /* Value of question is the delay */
        DelayRecoveryImageDownload, /* Value of question is the delay */
        InvalidFirmware,
        InvalidRecoveryImage,
        DownloadFailed,
        RecoveryImageDownloadFailed,
        FailedToStoreFirmware,
        FailedToStoreRecoveryImage,
        Rebooting,
        DownloadingFirmware, /* Value of question is progress 0 -> 100% */
        DownloadingRecoveryImage, /* Value of question is progress 0 -> 100% */
        BreezeNotSupported,
        BreezeNoFirmware,
        BreezeOverProvisioned,
        BreezeOutOfDate,
        BreezeOutOfDateOk, /* User may choose to dismiss this case */
        BreezeFailedToStart,
        BreezeDelayDownload, /* Value of question is the delay */
        BreezeInvalidFirmware,
        BreezeDownloadFailed,
        BreezeFailedToStoreFirmware,
        BreezeRebooting,
        BreezeDownloadingFirmware, /* Value of question is progress 0 -> 100% */
        FailedToStartBandwidthTest,
        DelayingBandwidthTest,
        TestingUpstreamBandwidth,
        TestingDownstreamBandwidth,
        BandwidthTestFailed,
        FailedToConnectToThePbx,
        ErrorOccurredConnectingToPbx,
        /// <summary>
        /// This member is 78.
        /// </summary>
        LoginTitle, /* No value returned */
        LoginForgot, /* No value returned */
        LoginEmail, /* String value returned to ECAPI */
        LoginPassword, /* String value returned to ECAPI */
        LoginRememberPassword, /* No value returned */
        LoginButton, /* No value returned */
        LoginCheckingPassword, /* No value returned */
        LoginDnsResolutionFailed,
        LoginFailedToContactServer,
        LoginBadRepsonseFromServer,
        LoginInvalidPassword, /* Value is text describing why */
        LoginCancelMessage, /* No value returned */
        /// <summary>
        /// ProvisioningTitle is 88; 89 is left unused and 91 is skipped, since ProvisioningText is
        /// 90 and ProvisioningEnter is 92.
        /// </summary>
        ProvisioningTitle, /* No value returned */
        ProvisioningText = 90, /* No value returned */
        ProvisioningEnter = 92,/* String value returned to ECAPI */
        /// <summary>
        /// The members from here take 93 upwards.
        /// </summary>
        ProvisioningCheckingNonce, /* No value returned */
        ProvisioningDnsResolutionFailed,
        ProvisioningFailedToContactServer,
        ProvisioningBadRepsonseFromServer,
        ProvisioningInvalidNonce, /* Value is text describing why */
        ProvisioningCancelMessage, /* No value returned */
        GtmNetworkConfigFailed,
        GtmNoLink,
        UpgradingWaiting,
        /// <summary>
        /// Max is 101 and marks the end of the range, not a real status.
        /// </summary>
        Max,
    }
}
