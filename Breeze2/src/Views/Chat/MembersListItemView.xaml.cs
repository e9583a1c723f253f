/*
 * Shows one entry of a member list and opens an actions popup for it by setting PopupIsOpen on its
 * MemberViewModel data context. The popup is refused for a member still pending acceptance unless
 * SupportsAdminActions is true. Clicking the drop-down sets PopupIsOpen back to false. A custom
 * placement callback puts the popup directly above the item, right-aligned with it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;

namespace Breeze2.Views.Chat
{
    /// <summary>
    /// Interaction logic for MembersListItemView.xaml
    /// </summary>
    public partial class MembersListItemView : UserControl
    {
        public static readonly DependencyProperty SupportsAdminActionsProperty =
            DependencyProperty.Register("SupportsAdminActions", typeof(bool), typeof(MembersListItemView));

        public MembersListItemView()
        {
            InitializeComponent();
        }

        public ICommand OpenPopupCommand
        {
            get
            {
                return new BasicCommand(_ =>
                {
                    MemberViewModel vm = this.DataContext as MemberViewModel;
                    if (vm == null) return;

                    // For example, a pending member with SupportsAdminActions false gets no popup.
                    // Once SupportsAdminActions is true, that member's popup opens like any other.
                    if (vm.PendingAcceptance && (!SupportsAdminActions))
                    {
                        // Can't perform actions on pending member
                        return;
                    }

                    vm.PopupIsOpen = true;
                });
            }
        }

        private void DropDown_OnClick(object sender, RoutedEventArgs e)
        {
            MemberViewModel vm = this.DataContext as MemberViewModel;
            vm.PopupIsOpen = false;
        }

        //This places the popup above the 'Member' element.
        private CustomPopupPlacement[] Popup_Placement(Size popupSize, Size targetSize, Point offset)
        {
            // The x offset lines up the popup's right edge with the item's right edge, and the
            // negative y lifts the popup by its full height. For example, a 300-wide item and a
            // 120x80 popup give (180, -80).
            Point pos = new Point(targetSize.Width - popupSize.Width, -popupSize.Height);
            CustomPopupPlacement placement1 = new CustomPopupPlacement(pos, PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { placement1 };
        }

        public bool SupportsAdminActions
        {
            get => (bool)GetValue(SupportsAdminActionsProperty);
            set => SetValue(SupportsAdminActionsProperty, value);
        }
    }
}
