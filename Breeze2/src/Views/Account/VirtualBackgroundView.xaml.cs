/*
 * Lets the user pick a camera background mode and marks the chosen mode's button with a 3-pixel
 * border. Each SelectedMode change goes through ModeChanged. It maps the old and new modes to
 * buttons with ButtonFromMode, clears the old border and sets the new one. The constructor calls
 * ModeChanged once by hand, because a property callback does not fire for the default value.
 */
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using MetadataExtractor.Formats.FileType;
using Microsoft.Win32;
using NodaTime;
using NodaTime.Text;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels;

namespace Breeze2.Views.Account
{
    public partial class VirtualBackgroundView : UserControl
    {
        /// <summary>
        /// No default is given, so SelectedMode starts at the enum's default value without calling
        /// ModeChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedModeProperty =
            DependencyProperty.Register("SelectedMode", typeof(VirtualBackgroundMode),
                typeof(VirtualBackgroundView),
                new FrameworkPropertyMetadata(ModeChanged));

        public VirtualBackgroundMode SelectedMode
        {
            get => (VirtualBackgroundMode)GetValue(SelectedModeProperty);
            set => SetValue(SelectedModeProperty, value);
        }

        public VirtualBackgroundView()
        {
            InitializeComponent();

            // The old value here is null, so only the starting mode's button gets a border.
            ModeChanged(this, new DependencyPropertyChangedEventArgs(
                SelectedModeProperty,
                null,
                SelectedMode));
        }

        /// <summary>
        /// Image mode maps to PreviousImageButton, not NewImageButton. Any other mode returns null,
        /// and ModeChanged then skips it.
        /// </summary>
        private Button ButtonFromMode(VirtualBackgroundMode mode)
        {
            switch (mode)
            {
                case VirtualBackgroundMode.Disabled:
                    return DisableButton;
                case VirtualBackgroundMode.Blur:
                    return BlurButton;
                case VirtualBackgroundMode.Image:
                    return PreviousImageButton;
                default:
                    return null;
            }
        }

        private static void ModeChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is VirtualBackgroundView window)) {return;}

            // The pattern checks drop a null old value and any mode without a button. For example,
            // going from Blur to None sets BlurButton to 0 and DisableButton to 3.
            if (args.OldValue is VirtualBackgroundMode oldMode && window.ButtonFromMode(oldMode) is Button oldButton)
            {
                oldButton.BorderThickness = new Thickness(0);
            }
            if (args.NewValue is VirtualBackgroundMode newMode && window.ButtonFromMode(newMode) is Button newButton)
            {
                newButton.BorderThickness = new Thickness(3);
            }
        }
    }
}
