/*
 * Five int-backed alignments; Center is 0, so unset values read Center.
 */
namespace CyviVex.Controls
{
    public enum SLPopupAlignment : int
    {
        Center,
        LeftEdge,
        RightEdge,
        TopEdge,
        BottomEdge
    }
}
