/*
 * A round button that opens a menu popup, with dependency properties for its look and size. The
 * button's command is OpenPopupCommand, which opens MenuPopup. Clicking either menu button closes
 * the popup, and StaysOpen being false closes it on a click outside. Popup_Placement computes a
 * position that right-aligns a popup just below its target. None of the properties has a change
 * callback, so they act only through what binds to them.
 */
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Serilog.Filters;
using CyviVex.Common;

namespace Breeze2.Views.Account
{
    /// <summary>
    /// Interaction logic for ChangeAvatarButton.xaml
    /// </summary>
    public partial class ChangeAvatarButton : UserControl
    {
        public static readonly DependencyProperty WhiteProperty =
            DependencyProperty.Register(
                "White", typeof(bool),
                typeof(ChangeAvatarButton),
                new FrameworkPropertyMetadata(false));
        
        public static readonly DependencyProperty CanUnsetProperty =
            DependencyProperty.Register(
                "CanUnset", typeof(bool),
                typeof(ChangeAvatarButton),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// ImageSize defaults to 16 and ButtonSize to 32, and both are whole numbers.
        /// </summary>
        public static readonly DependencyProperty ImageSizeProperty =
            DependencyProperty.Register(
                "ImageSize", 
                typeof(int),
                typeof(ChangeAvatarButton),
                new FrameworkPropertyMetadata(16));
        
        public static readonly DependencyProperty ButtonSizeProperty =
            DependencyProperty.Register(
                "ButtonSize", 
                typeof(int),
                typeof(ChangeAvatarButton),
                new FrameworkPropertyMetadata(32));


        /// <summary>
        /// No default is given, so Colour is null until it is set.
        /// </summary>
        public static readonly DependencyProperty ColourProperty =
            DependencyProperty.Register(
                "Colour",
                typeof(Brush),
                typeof(ChangeAvatarButton),
                new FrameworkPropertyMetadata());

        public bool White { get => (bool) this.GetValue(WhiteProperty); set => this.SetValue(WhiteProperty, value); }
        
        public bool CanUnset { get => (bool) this.GetValue(CanUnsetProperty); set => this.SetValue(CanUnsetProperty, value); }
        
        public int ImageSize { get => (int) this.GetValue(ImageSizeProperty); set => this.SetValue(ImageSizeProperty, value); }
        
        public int ButtonSize { get => (int) this.GetValue(ButtonSizeProperty); set => this.SetValue(ButtonSizeProperty, value); }

        public Brush Colour { get => (Brush) this.GetValue(ColourProperty); set => this.SetValue(ColourProperty, value); }

        public ChangeAvatarButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places the popup's right edge on the target's right edge and its top at the target's
        /// bottom, and ignores offset. For example, a 32x32 target with a 120-wide popup gives the
        /// point (-88, 32). The vertical primary axis tells WPF to move the popup vertically if it
        /// overlaps a screen edge.
        /// </summary>
        CustomPopupPlacement[] Popup_Placement(Size popupSize, Size targetSize, Point offset)
        {
            var point = new Point(targetSize.Width - popupSize.Width, targetSize.Height);
            var placement = new CustomPopupPlacement( point, PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { placement };
        }

        /// <summary>
        /// A new BasicCommand is built on every read of this property, and its parameter is
        /// ignored.
        /// </summary>
        public ICommand OpenPopupCommand => new BasicCommand(_ =>
        {
            MenuPopup.IsOpen = true;
        });

        /// <summary>
        /// Both menu buttons share this handler, so the menu closes after either choice.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MenuPopup.IsOpen = false;
        }
    }
}
