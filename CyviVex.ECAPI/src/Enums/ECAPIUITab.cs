/*
 * UI tab identifiers 0 to 5, Favourites first and Today last.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIUITab : int
    {
        Favourites,
        Chats,
        Meetings,
        Calls,
        Account,
        Today,
    }
}
