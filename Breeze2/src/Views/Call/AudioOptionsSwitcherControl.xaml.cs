/*
 * Fetches phone dial-in details whenever the switcher becomes visible, as long as its data context
 * is a PreMeetingViewModel.
 */
namespace Breeze2.Views.Call
{
    using System.Windows;
    using System.Windows.Controls;
    using Breeze2.ViewModels.Call;
    using CyviVex;

    public partial class AudioOptionsSwitcherControl : UserControl
    {
        public AudioOptionsSwitcherControl()
        {
            this.InitializeComponent();
        }

        private async void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext as PreMeetingViewModel;
            if (vm == null) return;
            // Hiding also raises IsVisibleChanged, so only the change to visible triggers the
            // fetch.
            if (!this.IsVisible) return;

            await vm.PhoneAudioViewModel.EnsureDialInfo();
        }
    }
}
