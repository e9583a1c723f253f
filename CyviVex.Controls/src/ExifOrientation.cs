/*
 * Eight orientation values, numbered 0 to 7 in declaration order.
 */
namespace CyviVex.Controls
{
    public enum ExifOrientation
    {
        Default,
        FlipHorizontal,
        Rotate180,
        FlipVertical,
        Transpose,
        Rotate90,
        Transverse,
        Rotate270
    }
}
