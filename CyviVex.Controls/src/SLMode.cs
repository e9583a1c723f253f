/*
 * Three int-backed modes; Default is 0, so unset values read Default.
 */
namespace CyviVex.Controls
{
    public enum SLMode : int
    {
        Default,
        Next30Days,
        OnlyFuture
    }
}
