/*
 * Shows an enlarged avatar taken from the HighResPath dependency property and lets Escape close
 * it. The view takes keyboard focus as soon as it becomes visible, so its preview key handler
 * receives Escape. Escape then runs the cancel popup command of the HighResAvatarViewModel data
 * context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Breeze2.ViewModels.Account;
using CyviVex.Controls;

namespace Breeze2.Views.Chat
{
    /// <summary>
    /// Interaction logic for HighResAvatarView.xaml
    /// </summary>
    public partial class HighResAvatarView : UserControl
    {
        public static readonly DependencyProperty HighResPathProperty =
            DependencyProperty.Register("HighResPath", typeof(string), typeof(HighResAvatarView));
        
        public string HighResPath
        {
            get => (string)GetValue(HighResPathProperty);
            set => SetValue(HighResPathProperty, value);
        }

        public HighResAvatarView()
        {
            InitializeComponent();
        }

        private void HighResAvatar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new IsVisible value, so focus moves only when the view is shown.
            if ((bool)e.NewValue)
            {
                // Get focus when we become visible
                this.Focus();
            }
        }

        private void HighResAvatar_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                (this.DataContext as HighResAvatarViewModel)?.CancelPopupCommand.Execute(null);
                // This is set even when the data context is not a HighResAvatarViewModel, so
                // Escape never travels further. Other keys pass through untouched.
                e.Handled = true;
            }
        }
    }
}
