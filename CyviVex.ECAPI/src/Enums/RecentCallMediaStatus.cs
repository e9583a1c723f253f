/*
 * Recent call media states where the zero default is AudioOnly, not Unknown.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum RecentCallMediaStatus : int
    {
        AudioOnly,
        Video,
        Unknown,
    }
}
