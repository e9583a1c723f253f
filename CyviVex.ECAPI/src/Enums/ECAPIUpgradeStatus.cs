/*
 * Upgrade progress states 0 to 5, starting from Idle.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIUpgradeStatus : int
    {
        Idle,
        Starting,
        Downloading,
        WaitingForRetry,
        Unpacking,
        Restarting,
    }
}
