/*
 * Conversation types with explicit values: Duologue 0, Group 1 and Channel 2.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ImConversationType : int
    {
        Duologue = 0,
        Group = 1,
        Channel = 2,
    }
}
