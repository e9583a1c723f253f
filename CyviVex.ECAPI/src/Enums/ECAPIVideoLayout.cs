namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// The layout which should be used for video, from @link doc/api/ecapi.h @endlink where
    /// it is not writeable.
    /// </summary>
    public enum ECAPIVideoLayout : int
    {
        /// <summary>
        /// Video is 0, the default layout.
        /// </summary>
        Video,
        LocalPc,
        SharedPc,
    }
}
