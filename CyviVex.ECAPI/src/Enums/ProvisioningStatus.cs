namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningStatus : int
    {
        /* Nothing in progress, idle */
        Inactive,
        /* Asynchronous operation is in progress, such as resolving config server or applying config */
        Active,
        /* Provisioning is complete "until next time", such as therebeing no config change */
        Finished = 3,
        Quiesced, /* Nothing is happening now but will start for certain */
        PastaAwaitingInput,
        AwaitingActivationCode,
    }
}
