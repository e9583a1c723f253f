/*
 * A list of chat or call items whose title and text keys and context-menu and mark-unread flags
 * are dependency properties. Once loaded, it binds its visibility and both flags to same-named
 * properties of its DataContext. ScrollIntoView walks the item list's template to reach its
 * virtualizing panel. An item button click runs the DataContext's selected command for that item
 * and then focuses the main window's message box.
 */
using Breeze2.ViewModels.ChatList;
using CyviVex.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Breeze2.Views.ChatList
{
    public partial class GenericItemListView
    {
        /// <summary>
        /// Defaults to an empty string, as TextKey does.
        /// </summary>
        public static readonly DependencyProperty TitleKeyProperty = DependencyProperty.Register("TitleKey", typeof(string), typeof(GenericItemListView), new FrameworkPropertyMetadata(string.Empty));
        public string TitleKey
        {
            get { return (string)GetValue(TitleKeyProperty); }
            set { SetValue(TitleKeyProperty, value); }
        }

        public static readonly DependencyProperty TextKeyProperty = DependencyProperty.Register("TextKey", typeof(string), typeof(GenericItemListView), new FrameworkPropertyMetadata(string.Empty));
        public string TextKey
        {
            get { return (string)GetValue(TextKeyProperty); }
            set { SetValue(TextKeyProperty, value); }
        }

        /// <summary>
        /// No metadata is given, so the value defaults to false.
        /// </summary>
        public static readonly DependencyProperty AllowContextMenuProperty = DependencyProperty.Register("AllowContextMenu", typeof(bool), typeof(GenericItemListView));
        public bool AllowContextMenu
        {
            get { return (bool)GetValue(AllowContextMenuProperty); }
            set { SetValue(AllowContextMenuProperty, value); }
        }

        /// <summary>
        /// AddOwner reuses ChatListItem's registered property instead of registering a second
        /// MarkUnreadEnabled.
        /// </summary>
        public static readonly DependencyProperty MarkUnreadEnabledProperty = ChatListItem.MarkUnreadEnabledProperty.AddOwner(typeof(GenericItemListView));
        public bool MarkUnreadEnabled
        {
            get { return (bool)GetValue(MarkUnreadEnabledProperty); }
            set { SetValue(MarkUnreadEnabledProperty, value); }
        }

        public GenericItemListView()
        {
            InitializeComponent();
            // These bindings have no Source, so they resolve against the DataContext present at
            // load time. SetBinding replaces any local value, so a Visibility or flag set in
            // markup is overridden once Loaded fires.
            Loaded += (a, b) =>
            {
                SetBinding(VisibilityProperty, new Binding
                {
                    Path = new PropertyPath("Visible"),
                    Converter = new BooleanToVisibilityConverter()
                });
                SetBinding(AllowContextMenuProperty, new Binding { Path = new PropertyPath("AllowContextMenu") });
                SetBinding(MarkUnreadEnabledProperty, new Binding { Path = new PropertyPath("MarkUnreadEnabled") });
            };
        }

        /// <summary>
        /// Relies on a fixed template shape: ItemsList's first child, then that child's first
        /// child, which must contain a ScrollContentPresenter whose first child's first child is a
        /// VirtualizingStackPanel. Call it only after the template is applied. If no presenter is
        /// found, the next GetChild call gets null and throws, and a different panel type makes the
        /// cast throw.
        /// </summary>
        public void ScrollIntoView(int indx)
        {
            DependencyObject border = VisualTreeHelper.GetChild(ItemsList, 0);
            DependencyObject se = VisualTreeHelper.GetChild(border, 0);
            DependencyObject scrollContentPresenter = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(se); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(se, i);
                if (child is ScrollContentPresenter contentPresenter)
                {
                    scrollContentPresenter = contentPresenter;
                    break;
                }
            }
            DependencyObject scrollViewer = VisualTreeHelper.GetChild(scrollContentPresenter, 0);
            VirtualizingStackPanel panelController = (VirtualizingStackPanel)VisualTreeHelper.GetChild(scrollViewer, 0);
            // BringIndexIntoViewPublic makes the panel generate the container for the index even
            // if it is virtualized, then scrolls it into view.
            panelController.BringIndexIntoViewPublic(indx);
        }

        /// <summary>
        /// async void, so an exception from the command is not returned to a caller. It does
        /// nothing unless the root's DataContext is an ISelectable whose SelectedCommand is an
        /// AsyncCommand.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn)) return;
            object context = GenericItemListViewRoot.DataContext;
            if (!(context is ISelectable selectable) || !(selectable.SelectedCommand is AsyncCommand cmd)) return;
            // The clicked button's DataContext is the item, so the command receives the item
            // rather than the list's view model.
            await cmd.ExecuteAsync(btn.DataContext);
            Window win = Window.GetWindow(this);
            // Focus moves to the message box only after the command finishes, and only when the
            // hosting window is a MainWindow.
            if (!(win is MainWindow mw)) return;
            mw.ApplicationView.TwoPaneLayouts.ChatView.ActionView.MessagePromptBox.Focus();
        }
    }
}
