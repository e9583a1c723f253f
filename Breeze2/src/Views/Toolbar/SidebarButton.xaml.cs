/*
 * A sidebar toolbar button with label key, icon, unread count, fill brush and command properties
 * for its XAML template. A click that arrives while Active is true raises a navigate event saying
 * the button was clicked whilst active, and the click is marked handled. While the button is
 * inactive, the click passes on untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CyviVex.Controls.L10n;

namespace Breeze2.Views.Toolbar
{
    public partial class SidebarButton : UserControl
    {
        public static readonly DependencyProperty OverlayProperty = DependencyProperty.Register("Overlay", typeof(object), typeof(SidebarButton));
        public object Overlay
        {
            get { return GetValue(OverlayProperty); }
            set { SetValue(OverlayProperty, value); }
        }

        /// <summary>
        /// Falls back to error_sidebar_default when no key is given.
        /// </summary>
        public static readonly DependencyProperty L10nKeyProperty = DependencyProperty.Register("L10nKey", typeof(string), typeof(SidebarButton), new FrameworkPropertyMetadata("error_sidebar_default"));
        public string L10nKey
        {
            get { return (string)GetValue(L10nKeyProperty); }
            set { SetValue(L10nKeyProperty, value); }
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(SidebarButton));
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly DependencyProperty ActiveProperty = DependencyProperty.Register("Active", typeof(bool), typeof(SidebarButton));
        public bool Active
        {
            get { return (bool)GetValue(ActiveProperty); }
            set { SetValue(ActiveProperty, value); }
        }

        public static readonly DependencyProperty UnreadCountProperty = DependencyProperty.Register("UnreadCount", typeof(long), typeof(SidebarButton));
        public long UnreadCount
        {
            get { return (long)GetValue(UnreadCountProperty); }
            set { SetValue(UnreadCountProperty, value); }
        }

        /// <summary>
        /// Defaults to a solid brush built from fixed RGB values. That one default instance is
        /// shared by every button that does not set Fill.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(SidebarButton), new FrameworkPropertyMetadata((Brush)new SolidColorBrush(Color.FromRgb(238, 17, 0))));
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(SidebarButton));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public SidebarButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only clicks whose sender is a Button are acted on. While Active, the navigate event is
        /// raised from this control and e.Handled stops the click from routing further, so
        /// listeners above see the re-click only as the navigate event. While inactive, nothing is
        /// done here and the click continues normally.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button clicked = sender as Button;

            if (clicked == null)
            {
                return;
            }

            if (Active)
            {
                // The second argument is passed as null; the event kind alone says what happened.
                RaiseEvent(new SLNavigateEventArgs(SLNavigateEvents.SidebarButtonClickedWhilstActive, null));
                e.Handled = true;
            }
        }
    }
}
