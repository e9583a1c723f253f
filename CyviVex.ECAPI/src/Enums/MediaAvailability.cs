namespace CyviVex.ECAPI.Enums
{
    public enum MediaAvailability : int
    {
        /// <summary>
        /// Unknown is the 0 initial value. Max is 14 and counts the states before it.
        /// </summary>
        Unknown, /* Community has no idea. Initial value */
        NoVideoDevice, /* This can still be the availability for endpoints with HD content input. */
        AudioOnly,
        VideoPoorNoPcSharing,
        VideoMedium,
        VideoGood,
        VideoExcellent,
        VideoOverrideLimit,
        Measuring, /* Taking bandwidth measurements */
        MeasuringWaiting, /* Waiting to start taking bandwidth measurements */
        MobileNetworkDependant,
        VideoAndContentExcellent,
        VideoCpuLimited, /* Audio and HD content, but not video, due to CPU limits */
        VideoAndContentFullHd,
        Max,
        Failed, /* The bandwidth test failed */
    }
}
