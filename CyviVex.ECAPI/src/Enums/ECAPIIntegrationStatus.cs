/*
 * Integration authorisation states 0 to 2, with Unknown as the default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIIntegrationStatus : int
    {
        Unknown,
        NotAuthorised,
        Authorised,
    }
}
