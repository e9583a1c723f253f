/*
 * Avatar-changing control whose behaviour lives in its markup. The code-behind only registers
 * three dependency properties that a parent can set or bind: the AvatarViewModel to show, whether
 * a plain background is used, and the button size. AvatarViewModel has no metadata, so it defaults
 * to null. PlainBackground defaults to false and ButtonSize defaults to 32. No change callbacks
 * are registered, so setting any of these only updates the stored value for bindings to pick up.
 */
namespace Breeze2.Views.Creation
{
    using System.Windows;
    using System.Windows.Controls;
    using ViewModels.Chat;

    /// <summary>
    /// Interaction logic for ChangeAvatarView.xaml
    /// </summary>
    public partial class ChangeAvatarView : UserControl
    {
        public static readonly DependencyProperty AvatarViewModelProperty;
        public static readonly DependencyProperty PlainBackgroundProperty;
        /// <summary>
        /// Typed as int, so bindings must supply whole numbers.
        /// </summary>
        public static readonly DependencyProperty ButtonSizeProperty;

        static ChangeAvatarView()
        {
            AvatarViewModelProperty = DependencyProperty.Register(
                "AvatarViewModel",
                typeof(AvatarViewModel),
                typeof(ChangeAvatarView));

            PlainBackgroundProperty = DependencyProperty.Register(
                "PlainBackground",
                typeof(bool),
                typeof(ChangeAvatarView),
                new FrameworkPropertyMetadata(false));

            ButtonSizeProperty = DependencyProperty.Register(
                "ButtonSize",
                typeof(int),
                typeof(ChangeAvatarView),
                new FrameworkPropertyMetadata(32));
        }

        public ChangeAvatarView()
        {
            this.InitializeComponent();
        }

        public AvatarViewModel AvatarViewModel
        {
            get
            {
                return (AvatarViewModel)this.GetValue(AvatarViewModelProperty);
            }

            set
            {
                this.SetValue(AvatarViewModelProperty, value);
            }
        }

        public bool PlainBackground
        {
            get
            {
                return (bool)this.GetValue(PlainBackgroundProperty);
            }

            set
            {
                this.SetValue(PlainBackgroundProperty, value);
            }
        }

        public int ButtonSize
        {
            get
            {
                return (int)this.GetValue(ButtonSizeProperty);
            }

            set
            {
                this.SetValue(ButtonSizeProperty, value);
            }
        }
    }
}
