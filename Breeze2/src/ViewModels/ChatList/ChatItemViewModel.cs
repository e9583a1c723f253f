using System;
using System.Collections.Generic;
using System.Windows.Input;
using CyviVex.ECAPI.Enums;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Search;

namespace Breeze2.ViewModels.ChatList
{
    /// <summary>
    /// Chat list row for one conversation. Apart from Selected, the commands and AvatarViewModel,
    /// every value is read live from the wrapped search item; only Refresh raises a change for
    /// LastActivity, and no other property raises one here.
    /// </summary>
    public class ChatItemViewModel : ViewModel, IPrimaryContentItem
    {
        private ConversationSearchItem CSI { get; }
        public int InitialIndex => CSI.Index;

        public ChatItemViewModel(ConversationSearchItem conversationSearchItem)
        {
            CSI = conversationSearchItem;
            AvatarViewModel = CSI.AvatarViewModel;
        }

        /// <summary>
        /// Selected is included in these values, so the Selected setter also raises a change for
        /// ItemStatusValues.
        /// </summary>
        protected override Dictionary<string, object> ItemStatusValues => new Dictionary<string, object>
        { {"id", Id}, {"selected", Selected}};

        public string Id => CSI.Id;

        public ImConversationType Type => CSI.Type;

        public bool Typing => CSI.Typing;

        public string Title => CSI.Title;

        public string Description => CSI.Description;

        /// <summary>
        /// Only a conversation that is not a placeholder, and that this member has joined and not
        /// left, can take messages.
        /// </summary>
        public bool IMable => !CSI.Flags.HasFlag(ImConversationFlags.MessagingDisabled)
            && CSI.MemberFlags.HasFlag(ImMemberFlags.Active)
            && !CSI.MemberFlags.HasFlag(ImMemberFlags.Disabled);

        public ECAPIImPresence ImPresence => CSI.ImPresence;

        public int UnreadCount => CSI.UnreadCount;

        public bool HasUnread => UnreadCount > 0;

        public bool MarkedUnread => CSI.MemberFlags.HasFlag(ImMemberFlags.Unread);

        /// <summary>
        /// A badge shows for a real unread count or a manual unread mark. With a mark and a count
        /// of 0, HideTextInBadge keeps the badge but hides its number.
        /// </summary>
        public bool ShowBadge => MarkedUnread || HasUnread;

        public bool HideTextInBadge => UnreadCount == 0;

        public bool HaveMissedCall => (CSI.Flags & ImConversationFlags.MissedCall) != 0;
        public bool Muted => (CSI.Flags & ImConversationFlags.Muted) != 0;

        public AvatarViewModel AvatarViewModel { get; }

        public string Subtitle => CSI.PreviewText;
        public bool SelfIsActive => (CSI.MemberFlags & ImMemberFlags.Active) != 0;
        public bool Archived => (CSI.MemberFlags & ImMemberFlags.Archived) != 0;
        public DateTime LastActivity => CSI.LastActivity;

        private bool _selected;

        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected == value) return;
                _selected = value;
                Changed(nameof(ItemStatusValues));
                Changed();
            }
        }

        private ICommand _selectedCommand;

        public ICommand SelectedCommand
        {
            get => _selectedCommand;
            set
            {
                if (Equals(_selectedCommand, value)) return;
                _selectedCommand = value;
                Changed();
            }
        }

        private ICommand _archiveCommand;

        public ICommand ArchiveCommand
        {
            get => _archiveCommand;
            set
            {
                if (Equals(_archiveCommand, value)) return;
                _archiveCommand = value;
                Changed();
            }
        }

        private ICommand _markUnreadCommand;

        public ICommand MarkUnreadCommand
        {
            get => _markUnreadCommand;
            set
            {
                if (Equals(_markUnreadCommand, value)) return;
                _markUnreadCommand = value;
                Changed();
            }
        }

        private ICommand _muteCommand;

        public ICommand MuteCommand
        {
            get => _muteCommand;
            set
            {
                if (Equals(_muteCommand, value)) return;
                _muteCommand = value;
                Changed();
            }
        }

        public void Refresh()
        {
            // LastActivity is computed from the wrapped item, so nothing else raises a change for
            // it; callers must call Refresh after the conversation's activity time changes.
            Changed(nameof(LastActivity));
        }
    }
}
