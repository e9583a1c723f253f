/*
 * New-chat screen with a search box, a list of suggested contacts and a directory results list. On
 * Loaded, two dependency properties are bound to the selected items of the DataContext's
 * SuggestedContactsListViewModel and DirectorySearchResultsViewModel. Their change callbacks
 * scroll the matching item container into view, so selection changes made elsewhere stay visible.
 * Keyboard focus landing anywhere in the control is redirected to the search box. Becoming visible
 * resets the non-search scroll position.
 */
namespace Breeze2.Views.Creation
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using ViewModels.ChatList;

    /// <summary>
    /// Interaction logic for NewChatView.xaml
    /// </summary>
    public partial class NewChatView : UserControl
    {
        /// <summary>
        /// Mirrors DirectorySearchResultsViewModel.SelectedItem once bound; typed as object because
        /// the view does not inspect the item.
        /// </summary>
        public static DependencyProperty SelectedDirectoryEntryProperty;
        public static DependencyProperty SelectedSuggestedContactProperty;

        /// <summary>
        /// Neither property is registered to bind two-way by default, so the bindings made on
        /// Loaded only flow from the view model to the view.
        /// </summary>
        static NewChatView()
        {
            SelectedDirectoryEntryProperty
                = DependencyProperty.Register(
                    "SelectedDirectoryEntry",
                    typeof(object),
                    typeof(NewChatView),
                    new FrameworkPropertyMetadata(
                        null,
                        SelectedDirectoryEntryChanged));

            SelectedSuggestedContactProperty
                = DependencyProperty.Register(
                    "SelectedSuggestedContact",
                    typeof(object),
                    typeof(NewChatView),
                    new FrameworkPropertyMetadata(
                        null,
                        SelectedSuggestedContactChanged));
        }

        public NewChatView()
        {
            this.InitializeComponent();

            this.Loaded += (a, b) =>
            {
                // The bindings are made on Loaded and resolve against the DataContext at that
                // point. If the DataContext lacks these paths, the properties stay null.
                this.SetBinding(
                    SelectedDirectoryEntryProperty,
                    new Binding("DirectorySearchResultsViewModel.SelectedItem"));
                this.SetBinding(
                    SelectedSuggestedContactProperty,
                    new Binding("SuggestedContactsListViewModel.SelectedItem"));
            };
        }

        /// <summary>
        /// GotKeyboardFocus bubbles, so focus reaching any descendant is moved to the search box.
        /// When the box itself receives focus, the repeated Focus call has no further effect.
        /// </summary>
        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.ContactOmnibox.Focus();
            e.Handled = true;
        }

        private void ContactOmnibox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.ContactOmnibox.Focus();
            }
        }

        private void NewChatViewRoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both showing and hiding, so the list is already at the top the next time it
            // appears.
            this.NotSearchingScrollViewer.ScrollToTop();
        }

        public object SelectedDirectoryEntry
        {
            get
            {
                return this.GetValue(SelectedDirectoryEntryProperty);
            }

            set
            {
                this.SetValue(SelectedDirectoryEntryProperty, value);
            }
        }

        public object SelectedSuggestedContact
        {
            get
            {
                return this.GetValue(SelectedSuggestedContactProperty);
            }

            set
            {
                this.SetValue(SelectedSuggestedContactProperty, value);
            }
        }

        /// <summary>
        /// Clearing the selection (null) does nothing. Otherwise the directory list is searched for
        /// the wrapper holding the selected entry.
        /// </summary>
        private static void SelectedDirectoryEntryChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            NewChatView view = sender as NewChatView;
            if (view == null ||
                view.SelectedDirectoryEntry == null)
            {
                return;
            }

            // Directory items are wrapped in HeaderedItem, so the selection is matched against
            // each wrapper's Item by reference, not against the wrapper itself.
            foreach (object child in view.DirectoryItemsControl.Items)
            {
                HeaderedItem item;
                ContentPresenter container;
                // ContainerFromItem returns null for items whose container has not been generated,
                // and those items are skipped. Every matching wrapper is brought into view, not
                // only the first.
                if ((item = child as HeaderedItem) != null &&
                    item.Item == view.SelectedDirectoryEntry &&
                    (container = view.DirectoryItemsControl.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter) != null)
                {
                    container.BringIntoView();
                }
            }
        }

        /// <summary>
        /// The suggested list holds the selected objects directly, so the container is looked up
        /// from the selection without unwrapping. A null selection or an item with no generated
        /// container is ignored.
        /// </summary>
        private static void SelectedSuggestedContactChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            NewChatView view = sender as NewChatView;
            if (view == null ||
                view.SelectedSuggestedContact == null)
            {
                return;
            }

            ContentPresenter container = view.SuggestedContactsItemsControl.ItemContainerGenerator.ContainerFromItem(view.SelectedSuggestedContact) as ContentPresenter;

            if (container != null)
            {
                container.BringIntoView();
            }
        }
    }
}
