/*
 * Code-behind for the sign-in pages: the guest welcome and invite pages focus their main control
 * each time it becomes visible, the help page fills its text with a localized support link when
 * loaded, and the options page opens a popup menu below its button and closes it when an option is
 * clicked.
 */
using Breeze2.ViewModels.Login;
using CyviVex.Controls;
using CyviVex.Controls.L10n;
using CyviVex.Controls.Buttons;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Breeze2.Views.Login
{
	public partial class PastaWelcomeGuestView : UserControl
	{
		public PastaWelcomeGuestView()
		{
			InitializeComponent();
		}

		private void WelcomeGuestButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// NewValue holds the new IsVisible state, so focus is taken only when the button
			// becomes visible, not when it hides.
			if ((bool)e.NewValue)
			{
				WelcomeGuestButton.Focus();
			}
		}
	}

	public partial class PastaHelpView : UserControl
	{
		public PastaHelpView()
		{
			InitializeComponent();
		}

		private void EmailHelpBox_Loaded(object sender, RoutedEventArgs e)
		{
			L10nFormatters.Linkify(EmailHelpBox, "login_missingEmail_mailboxFull_description", "support_url_windows", false);
		}
	}

	public partial class PastaInviteView : UserControl
	{
		public PastaInviteView()
		{
			InitializeComponent();
		}

		private void InviteBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				InviteBox.Focus();
			}
		}

		public ICommand RemoveUserFromList
		{
			// Yields null whenever the DataContext is not a PastaViewModel.
			get { return (DataContext as PastaViewModel)?.RemoveUserFromList; }
		}
	}

	public partial class PastaView : UserControl
	{
		public PastaView()
		{
			InitializeComponent();
		}

		private void OptionsButton_Click(object sender, RoutedEventArgs e)
		{
			OptionsPopup.IsOpen = true;
		}

		private void Options_Click(object sender, RoutedEventArgs e)
		{
			OptionsPopup.IsOpen = false;
		}

		private CustomPopupPlacement[] Popup_Placement(Size popupSize, Size targetSize, Point offset)
		{
			// Aligns the popup's right edge with the target's right edge, just below it: a 40x30
			// target and a 200x100 popup give (-160, 30).
			var placement1 = new Point(targetSize.Width - popupSize.Width, targetSize.Height);
			CustomPopupPlacement placement = new CustomPopupPlacement(placement1, PopupPrimaryAxis.Vertical);
			return new[] { placement };
		}
	}
}
