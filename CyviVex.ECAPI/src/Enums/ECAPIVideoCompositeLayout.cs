namespace CyviVex.ECAPI.Enums
{
    /// <summary>
    /// The composite video layout options
    /// <para>
    /// *Strip* suffix denotes a layout with a strip containing the remaining items,
    /// of this type of item, which are not displayed on screen.
    /// -And-Names denotes an option showing the user names for items in the strip
    /// </para>
    /// </summary>
    public enum ECAPIVideoCompositeLayout : int
    {
        /// <summary>
        /// Members are numbered 0 to 6 in declaration order.
        /// </summary>
        Content,
        ContentStrip,
        ContentEqual,
        Video,
        VideoStrip,
        VideoEqual,
        VideoContentStrip,
    }
}
