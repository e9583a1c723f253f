/*
 * Lists search results, keeps the selected result scrolled into view and jumps back to the top
 * whenever the search text changes. Once the view is loaded, the selection, search text, invite
 * command and no-results key are bound by name to the DataContext, so changes flow in from the
 * view model. A change of key or command, and the loading of the extra-text box, rebuild the
 * no-results text through Linkify.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Breeze2.ViewModels.ChatList;
using CyviVex.Controls;
using CyviVex.Controls.L10n;

namespace Breeze2.Views.Search
{
    public partial class OmnisearchResultsView
    {
        public static readonly DependencyProperty ShowRetryButtonProperty = DependencyProperty.Register(
            "ShowRetryButton", typeof(bool), typeof(OmnisearchResultsView), new FrameworkPropertyMetadata(true));


        public static readonly DependencyProperty ShowInviteTextProperty = DependencyProperty.Register(
            "ShowInviteText", typeof(bool), typeof(OmnisearchResultsView), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty ShowNoResultsTextProperty = DependencyProperty.Register(
            "ShowNoResultsText", typeof(bool), typeof(OmnisearchResultsView), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty NoResultsExtraTextKeyProperty = DependencyProperty.Register(
            "NoResultsExtraTextKey", typeof(string), typeof(OmnisearchResultsView), new FrameworkPropertyMetadata(ExtraTextChanged));

        /// <summary>
        /// Defaults to NullCommand, so Linkify gets a command object before the binding supplies
        /// one.
        /// </summary>
        public static readonly DependencyProperty InviteCommandProperty = DependencyProperty.Register(
            "InviteCommand", typeof(ICommand), typeof(OmnisearchResultsView),
            new FrameworkPropertyMetadata(CyviVex.Common.BasicCommand.NullCommand, ExtraTextChanged));

        /// <summary>
        /// When true and the DataContext is a SearchResultsViewModel, scrolling follows
        /// SelectedHeaderedItem instead of SelectedItem.
        /// </summary>
        public static readonly DependencyProperty HeaderedProperty = DependencyProperty.Register("Headered", typeof(bool), typeof(OmnisearchResultsView));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(OmnisearchResultsView), new FrameworkPropertyMetadata(null, SelectedItemChanged));

        public static readonly DependencyProperty SearchStringProperty = DependencyProperty.Register(
            "SearchString", typeof(string), typeof(OmnisearchResultsView), new FrameworkPropertyMetadata(string.Empty, SearchStringChanged));

        public ICommand InviteCommand
        {
            get => (ICommand) GetValue(InviteCommandProperty);
            set => SetValue(InviteCommandProperty, value);
        }
        public bool ShowInviteText
        {
            get => (bool) GetValue(ShowInviteTextProperty);
            set => SetValue(ShowInviteTextProperty, value);
        }

        public bool ShowNoResultsText
        {
            get => (bool)GetValue(ShowNoResultsTextProperty);
            set => SetValue(ShowNoResultsTextProperty, value);
        }

        public string NoResultsExtraTextKey
        {
            get => (string) GetValue(NoResultsExtraTextKeyProperty);
            set => SetValue(NoResultsExtraTextKeyProperty, value);
        }
        public bool ShowRetryButton
        {
            get => (bool)GetValue(ShowRetryButtonProperty);
            set => SetValue(ShowRetryButtonProperty, value);
        }

        public bool Headered
        {
            get => (bool)GetValue(HeaderedProperty);
            set => SetValue(HeaderedProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string SearchString
        {
            get => (string)GetValue(SearchStringProperty);
            set => SetValue(SearchStringProperty, value);
        }

        public OmnisearchResultsView()
        {
            InitializeComponent();
            // These bindings set no Source, so they resolve against whatever DataContext the view
            // has; a later Loaded replaces them.
            Loaded += (a, b) =>
            {
                SetBinding(SelectedItemProperty, new Binding
                {
                    Path = new PropertyPath("SelectedItem")
                });
                SetBinding(SearchStringProperty, new Binding
                {
                    Path = new PropertyPath("SearchString")
                });
                SetBinding(InviteCommandProperty, new Binding
                {
                    Path = new PropertyPath("InviteCommand")
                });
                SetBinding(NoResultsExtraTextKeyProperty, new Binding
                {
                    Path = new PropertyPath("NoResultsExtraTextKey")
                });

            };
        }

        /// <summary>
        /// Shared by the key and command properties, so a change to either relinks the same text
        /// box.
        /// </summary>
        private static void ExtraTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is OmnisearchResultsView osr)) return;
            osr.UpdateExtraText();
        }

        private void UpdateExtraText()
        {
            L10nFormatters.Linkify(NoResultsExtraTextBox, NoResultsExtraTextKey, InviteCommand, false);
        }

        /// <summary>
        /// Looks up the generated container of the current item and scrolls it into view. Example:
        /// with Headered true and a SearchResultsViewModel, a change of SelectedItem brings the
        /// container for SelectedHeaderedItem into view. Nothing scrolls when SelectedItem is null
        /// or the item has no ContentPresenter container, such as one not yet generated.
        /// </summary>
        private static void SelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is OmnisearchResultsView osr)) return;
            var current = osr.Headered && osr.DataContext is SearchResultsViewModel vm ? vm.SelectedHeaderedItem : osr.SelectedItem;
            if (osr.SelectedItem != null
                && osr.OmnisearchItems.ItemContainerGenerator.ContainerFromItem(current) is ContentPresenter sidebarListBoxItem)
            {
                sidebarListBoxItem.BringIntoView();
            }
        }

        private static void SearchStringChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is OmnisearchResultsView osr)) return;
            // FindName returns null before the template is applied, and then nothing scrolls.
            ScrollViewer sv = osr.OmnisearchItems.Template.FindName("OmnisearchScrollViewer", osr.OmnisearchItems) as ScrollViewer;
            if (sv != null)
            {
                // Every new search text, even a shorter one, starts the list from the top.
                sv.ScrollToTop();
            }
        }

        /// <summary>
        /// Builds the text when the box loads as well, so it is set even if neither property
        /// changes afterward.
        /// </summary>
        private void NoResultsExtraTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateExtraText();
        }
    }
}
