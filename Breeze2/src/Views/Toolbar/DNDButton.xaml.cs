/*
 * Code-behind for a do-not-disturb toolbar button. Its command opens a menu popup, a click on any
 * menu item closes it, and a custom placement callback positions the popup. DNDTimeButton is a
 * menu button that carries a label and a duration.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Breeze2.ViewModels.Notifications;
using CyviVex.Common;

namespace Breeze2.Views.Toolbar
{
    public partial class DNDButton : UserControl
    {
        public DNDButton()
        {
            InitializeComponent();
        }

        public ICommand OpenPopupCommand { get { return new BasicCommand(_ => { MenuPopup.IsOpen = true; }); } }

        /// <summary>
        /// Closes the menu whichever item was clicked; the sender is not inspected.
        /// </summary>
        private void DNDMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuPopup.IsOpen = false;
        }

        /// <summary>
        /// Puts the popup's left edge at the target's right edge with their bottoms aligned. For
        /// example, a 40x40 target and a popup 200 high give the point (40, -160).
        /// </summary>
        private CustomPopupPlacement[] Popup_Placement(Size popupSize, Size targetSize, Point offset)
        {
            Point locationFromScreen = new Point(targetSize.Width, targetSize.Height - popupSize.Height);

            CustomPopupPlacement placement1 = new CustomPopupPlacement(locationFromScreen, PopupPrimaryAxis.Vertical);
            CustomPopupPlacement[] ttplaces = new[] { placement1 };
            return ttplaces;
        }
    }

    public class DNDTimeButton : Button
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(DNDTimeButton));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(long), typeof(DNDTimeButton));
        public long Duration { get { return (long)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }
    }
}
