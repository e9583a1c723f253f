using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    /// <summary>
    /// The conversation's own flags and permissions, read from Details; with no Details each is
    /// false.
    /// </summary>
    public partial class DuologueDetailViewModel
    {
        public bool IsFavourite => Details?.Flags.HasFlag(ImConversationFlags.Favourite) == true;

        public bool MuteNotifications => Details?.Flags.HasFlag(ImConversationFlags.Muted) == true;

        public bool CanChat => Details?.PermittedActions.HasFlag(ImPermittedActions.SendMessage) == true;
    }
}
