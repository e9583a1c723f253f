/*
 * Group search-and-join screen. Whenever the SearchString property changes or the search box
 * becomes visible, the results scroller returns to the top; on becoming visible the box also takes
 * focus. Clicks on result buttons are handled at container level and forwarded to the
 * JoinGroupViewModel. The clicked button's DataContext, which is the result item, is passed to
 * ShowCommand for groups the user already belongs to and to DetailsCommand for joinable ones. A
 * click is left unhandled when its original source is not a Button or the DataContext is not a
 * JoinGroupViewModel.
 */
namespace Breeze2.Views.Creation
{
    using System.Windows;
    using System.Windows.Controls;
    using ViewModels.Creation;

    /// <summary>
    /// Interaction logic for JoinGroupView.xaml
    /// </summary>
    public partial class JoinGroupView : UserControl
    {
        /// <summary>
        /// Defaults to an empty string, and its change callback runs only when the value actually
        /// changes.
        /// </summary>
        public static DependencyProperty SearchStringProperty;

        static JoinGroupView()
        {
            SearchStringProperty
                = DependencyProperty.Register(
                    "SearchString",
                    typeof(string),
                    typeof(JoinGroupView),
                    new FrameworkPropertyMetadata(
                        string.Empty,
                        SearchStringChanged));
        }

        public JoinGroupView()
        {
            this.InitializeComponent();
        }

        public string SearchString
        {
            get
            {
                return (string)this.GetValue(SearchStringProperty);
            }

            set
            {
                this.SetValue(SearchStringProperty, value);
            }
        }

        /// <summary>
        /// Scrolls to the top on every new search text so new results are not shown from a stale
        /// scroll position.
        /// </summary>
        private static void SearchStringChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            JoinGroupView view = sender as JoinGroupView;
            if (view == null)
            {
                return;
            }

            view.ResultsScroller.ScrollToTop();
        }

        private void GroupOmnibox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the box becomes visible, not when it hides.
            if ((bool)e.NewValue)
            {
                this.GroupOmnibox.Focus();
                this.ResultsScroller.ScrollToTop();
            }
        }

        // The button's are in an items control, so we listen for clicks at a higher level than the buttons
        private void AlreadyMember_Click(object sender, RoutedEventArgs e)
        {
            Button originalSource = e.OriginalSource as Button;
            JoinGroupViewModel joinGroupViewModel;
            if (originalSource != null &&
                (joinGroupViewModel = this.DataContext as JoinGroupViewModel) != null)
            {
                joinGroupViewModel.ShowCommand.Execute(originalSource.DataContext);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Mirrors AlreadyMember_Click, but sends the item to DetailsCommand.
        /// </summary>
        private void CanJoin_Click(object sender, RoutedEventArgs e)
        {
            Button originalSource = e.OriginalSource as Button;
            JoinGroupViewModel joinGroupViewModel;
            if (originalSource != null &&
                (joinGroupViewModel = this.DataContext as JoinGroupViewModel) != null)
            {
                joinGroupViewModel.DetailsCommand.Execute(originalSource.DataContext);
                e.Handled = true;
            }
        }
    }
}
