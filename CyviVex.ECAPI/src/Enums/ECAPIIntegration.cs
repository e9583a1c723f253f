/*
 * Two integration targets: Google is 0 and Microsoft is 1.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIIntegration : int
    {
        Google,
        Microsoft,
    }
}
