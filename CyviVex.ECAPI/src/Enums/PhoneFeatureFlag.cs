using System;

namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// Max is 1 &lt;&lt; 6 (64), one bit past the last real flag.
    /// </summary>
    [Flags]
    public enum PHONE_FEATURE_FLAG : int
    {
        PhoneFeatureFlagNull = 0, /* Just flags, no data */
        PhoneFeatureFlagCloudControlledSelfview = 1 << 0, /* Remote endpoints control SV state */
        PhoneFeatureFlag2IncomingCalls = 1 << 1, /* Endpoint will beep on overlapping incoming call */
        PhoneFeatureFlagFirmwareBackgroundDownload = 1 << 2, /* Firmware can be downloaded while busy */
        PhoneFeatureFlagAudioFec = 1 << 3, /* Audio streams are sending FEC */
        PhoneFeatureFlagCongestionAvoidance = 1 << 4, /* Video streams are congestion avoiding */
        PhoneFeatureFlagSupportsDuologueHint = 1 << 5, /* Remote endpoints can be hinted to duologue to us */
        PhoneFeatureFlagMax = 1 << 6,
    }

    /// <summary>
    /// Positions match the masks above; for example AudioFec is bit 3, giving 8.
    /// </summary>
    public enum PhoneFeatureFlagBit : int
    {
        PhoneFeatureFlagBitCloudControlledSelfview = 0,
        PhoneFeatureFlagBit2IncomingCalls,
        PhoneFeatureFlagBitFirmwareBackgroundDownload,
        PhoneFeatureFlagBitAudioFec,
        PhoneFeatureFlagBitCongestionAvoidance,
        PhoneFeatureFlagBitSupportsDuologueHint,
        PhoneFeatureFlagBitMax,
    }
}
