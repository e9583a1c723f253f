/*
 * A chat list row with a terse mode and with context-menu and mark-unread flags. Its context menu
 * is given the row's name scope so named elements resolve inside it. Opening the menu is blocked
 * when AllowContextMenu is false; otherwise the row's view model runs its selected command first.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.ChatList
{
    public partial class ChatListItem
    {
        /// <summary>
        /// Resource key string exposed for lookup from markup or other code.
        /// </summary>
        public static readonly string ContextMenuKey = "ChatListItemContextMenuKey";

        public static readonly DependencyProperty TerseProperty = DependencyProperty.Register("Terse", typeof(bool), typeof(ChatListItem), new FrameworkPropertyMetadata(false));
        public bool Terse
        {
            get { return (bool)GetValue(TerseProperty); }
            set { SetValue(TerseProperty, value); }
        }
        
        public static readonly DependencyProperty AllowContextMenuProperty = DependencyProperty.Register("AllowContextMenu", typeof(bool), typeof(ChatListItem));
        public bool AllowContextMenu
        {
            get { return (bool)GetValue(AllowContextMenuProperty); }
            set { SetValue(AllowContextMenuProperty, value); }
        }

        /// <summary>
        /// GenericItemListView adds itself as an owner of this property.
        /// </summary>
        public static readonly DependencyProperty MarkUnreadEnabledProperty = DependencyProperty.Register("MarkUnreadEnabled", typeof(bool), typeof(ChatListItem));
        public bool MarkUnreadEnabled
        {
            get { return (bool)GetValue(MarkUnreadEnabledProperty); }
            set { SetValue(MarkUnreadEnabledProperty, value); }
        }

        public ChatListItem()
        {
            InitializeComponent();
            // A ContextMenu is not in the row's visual tree, so without a shared name scope, named
            // lookups inside it cannot reach this row's elements. This must run after
            // InitializeComponent has created the menu.
            NameScope.SetNameScope(ContextMenu, NameScope.GetNameScope(this));
        }

        private void ChatListItemRoot_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // AllowContextMenu defaults to false, so the menu is suppressed unless it is enabled
            // or bound.
            if (!AllowContextMenu)
            {
                e.Handled = true;
            }
            else if (DataContext is ViewModels.ChatList.ChatItemViewModel vm)
            {
                // The view model's SelectedCommand runs with the view model itself as the
                // parameter, before the menu opens.
                vm.SelectedCommand.Execute(vm);
            }
        }
    }
}
