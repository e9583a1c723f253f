/*
 * Hosts a conversation's chat panel: outside lite mode it builds a browser-based message view
 * above the bottom-docked action view and binds it to the conversation's message view model, and
 * it turns dropped files or text into an attachment or prompt text. Every drag event recomputes
 * the allowed effect from the action view model's send permissions, reports it to DropTargetHelper
 * and keeps DragInProgress in step. The same file holds the code-behind for the chat detail and
 * header views, the member list and an error popup, which scroll details back to the top when the
 * data context changes, raise navigation events and keep popups and focus in order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.ViewModels.Chat;
using Breeze2.Utils.DragDrop;
using Breeze2.Support;
using CyviVex.Controls.L10n;

namespace Breeze2.Views.Chat
{
    public partial class ChatView
    {
        /// <summary>
        /// Stays null in lite mode, so code that touches it must check first or run only when the
        /// browser view was built.
        /// </summary>
        readonly CefHTMLMessageView _cefView;

        public static readonly DependencyProperty IsCallWindowChatProperty = DependencyProperty.Register("IsCallWindowChat", typeof(bool), typeof(ChatView), new FrameworkPropertyMetadata(false));
        public bool IsCallWindowChat
        {
            get { return (bool)GetValue(IsCallWindowChatProperty); }
            set { SetValue(IsCallWindowChatProperty, value); }
        }

        public static readonly DependencyProperty ChatViewModelProperty = DependencyProperty.Register("ChatViewModel", typeof(ChatViewModel), typeof(ChatView), new FrameworkPropertyMetadata((ChatViewModel)null));
        public ChatViewModel ChatViewModel
        {
            get { return (ChatViewModel)GetValue(ChatViewModelProperty); }
            set { SetValue(ChatViewModelProperty, value); }
        }

        /// <summary>
        /// True only while a drag the panel would accept is over it; set on enter and cleared on
        /// leave and on drop.
        /// </summary>
        public static readonly DependencyProperty DragInProgressProperty = DependencyProperty.Register("DragInProgress", typeof(bool), typeof(ChatView), new FrameworkPropertyMetadata(false));
        public bool DragInProgress
        {
            get { return (bool)GetValue(DragInProgressProperty); }
            set { SetValue(DragInProgressProperty, value); }
        }
        
        //
        // Initialization
        //
        public ChatView()
        {
            InitializeComponent();

            if (App.LiteMode == false)
            {
                _cefView = new CefHTMLMessageView()                    
                {
                    VerticalAlignment = VerticalAlignment.Stretch
                };

                // Has no Source, so it resolves the path against the inherited DataContext;
                // ChatViewRoot_DataContextChanged later replaces it with one whose source is set
                // explicitly.
                _cefView.SetBinding(DataContextProperty, new Binding()
                {
                    Path = new PropertyPath(nameof(ConversationController.CefHTMLMessageViewModel))
                });

                // Source is this control, so the browser view follows this control's property
                // rather than anything in its data context.
                _cefView.SetBinding(CefHTMLMessageView.IsCallWindowChatProperty, new Binding()
                {
                    Source = this,
                    Path = new PropertyPath(nameof(IsCallWindowChat))
                });

                // A binding with no path yields the source itself, so the browser view gets the
                // ActionView element.
                _cefView.SetBinding(CefHTMLMessageView.ActionViewProperty, new Binding { Source = ActionView });

                // ActionView is docked to the bottom, and as the last child the browser view fills
                // the space left above it under DockPanel's default LastChildFill.
                ChatDockPanel.Children.Add(_cefView);
            }
        }

        /// <summary>
        /// Expects the browser view to exist; the IsDisposed check makes a second call do nothing.
        /// </summary>
        public void DisposeBrowser()
        {
            if (_cefView.Browser.IsDisposed == false) 
            {
                _cefView.Browser.Dispose ();
            }
        }

        //
        // Drag and Drop
        //
        bool HasFiles(DragEventArgs e)
        {
            return e.Data.GetDataPresent(DataFormats.FileDrop);
        }

        /// <summary>
        /// False when the action view's DataContext is not an ActionViewModel.
        /// </summary>
        bool CanSendMessages
        {
            get { return (ActionView.DataContext as ActionViewModel)?.CanSendMessages ?? false; }
        }

        bool CanSendAttachments
        {
            get { return CanSendMessages && (ActionView.DataContext as ActionViewModel)?.CanSendAttachments == true; }
        }

        bool HasText(DragEventArgs e)
        {
            return e.Data.GetDataPresent(DataFormats.UnicodeText);
        }

        /// <summary>
        /// Files are checked before text, so a drag carrying both is treated as files when
        /// attachments are allowed; if attachments are not allowed, it falls through to text.
        /// Masking with AllowedEffects gives None when the source does not offer Copy.
        /// </summary>
        void SetEffects(DragEventArgs e)
        {
            if (HasFiles(e) && CanSendAttachments)
            {
                e.Effects = e.AllowedEffects & DragDropEffects.Copy;
            }
            else if (HasText(e) && CanSendMessages)
            {
                e.Effects = e.AllowedEffects & DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        void Chat_DragEnter(object sender, DragEventArgs e)
        {
            var window = Window.GetWindow(this);
            SetEffects(e);
            DropTargetHelper.DragEnter(window, e.Data, e.GetPosition(window), e.Effects);
            // Only an accepted drag turns on the in-progress state.
            DragInProgress = (e.Effects != DragDropEffects.None);
            e.Handled = true;
        }

        void Chat_DragOver(object sender, DragEventArgs e)
        {
            var window = Window.GetWindow(this);
            // Effects are recomputed on every move so the result follows any change in the send
            // permissions during the drag.
            SetEffects(e);
            DropTargetHelper.DragOver(e.GetPosition(window), e.Effects);
            e.Handled = true;
        }

        void Chat_DragLeave(object sender, DragEventArgs e)
        {
            DropTargetHelper.DragLeave();
            DragInProgress = false;
            e.Handled = true;
        }

        void Chat_Drop(object sender, DragEventArgs e)
        {
            var window = Window.GetWindow(this);
            SetEffects(e);
            // The drop is reported before the data is read, and DragInProgress is cleared even
            // when the drop is then ignored.
            DropTargetHelper.Drop(e.Data, e.GetPosition(window), e.Effects);
            DragInProgress = false;
            e.Handled = true;

            var actionView = ActionView;
            var messageBox = actionView.MessagePromptBox;

            var actionViewModel = actionView.DataContext as ActionViewModel;
            if (actionViewModel == null)
                return;

            // Only the first dropped file becomes the attachment, replacing any earlier one; the
            // rest are ignored, and an empty array leaves the attachment unchanged.
            if (HasFiles(e) && CanSendAttachments)
            {
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files.Count() > 0)
                {
                    actionViewModel.AttachmentViewModel = new AttachmentViewModel(files[0], false);
                }
                messageBox.Focus();
            }
            else if (HasText(e) && CanSendMessages)
            {
                var droppedText = (string) e.Data.GetData(DataFormats.UnicodeText);
                // The dropped text replaces the current selection.
                messageBox.SelectedText = droppedText;
                // Moves the caret past the inserted text and collapses the selection; for example,
                // a caret reading 4 after dropping "hello" moves to 9, and the box scrolls to the
                // line holding it.
                messageBox.CaretIndex += droppedText.Length;
                messageBox.SelectionLength = 0;
                var lineIndex = messageBox.GetLineIndexFromCharacterIndex (messageBox.CaretIndex);
                messageBox.ScrollToLine (lineIndex);
                messageBox.Focus();
            }
        }

        /// <summary>
        /// Rebinds with the new context as an explicit source, read only when it is a
        /// ConversationController; in lite mode there is no browser view to rebind.
        /// </summary>
        void ChatViewRoot_DataContextChanged (object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_cefView == null)
                return;

            _cefView.SetBinding(DataContextProperty, new Binding
            {
                Source = DataContext as ConversationController,
                Path = new PropertyPath(nameof(ConversationController.CefHTMLMessageViewModel))
            });
        }
    }

    public partial class SpecificAttachmentErrorPopup
    {
        public SpecificAttachmentErrorPopup()
        {
            InitializeComponent();
        }

        private void OkayButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the OK button becomes visible, it takes keyboard focus.
            if ((bool)e.NewValue)
            {
                OkayButton.Focus();
            }
        }
    }

    public partial class DuologueDetailView
    {
        public DuologueDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new conversation's details always start scrolled to the top.
        /// </summary>
        void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DetailsScroller.ScrollToTop();
        }
    }

    public partial class DuologueHeaderView
    {
        public DuologueHeaderView()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            // The routed navigation event is raised from this header for an ancestor to act on;
            // marking the click handled stops it from routing further.
            RaiseEvent(new SLNavigateEventArgs(SLNavigateEvents.ShowChatDetails));
            e.Handled = true;
        }
    }

    public partial class GroupDetailView
    {
        /// <summary>
        /// Keeps the window that LocationChanged was attached to, so the same instance can be
        /// detached later.
        /// </summary>
        private Window _window;

        public GroupDetailView()
        {
            InitializeComponent();
            Loaded += (a, b) =>
            {
                // Loaded can fire again after the view is re-hosted, so the old subscription is
                // removed before attaching to the current window.
                if (_window != null)
                {
                    _window.LocationChanged -= WindowLocationChanged;
                }
                _window = Window.GetWindow(this);
                _window.LocationChanged += WindowLocationChanged;
            };
            // Detaching on unload keeps the window from holding this view through the event.
            Unloaded += (a, b) => 
            {
                if (_window != null)
                {
                    _window.LocationChanged -= WindowLocationChanged;
                    _window = null;
                }
            };
        }

        void WindowLocationChanged(object sender, EventArgs e)
        {
            // Jiggle the popup position, otherwise the seach popup gets stuck behind the window.
            SearchPopup.VerticalOffset += 0.001;
            SearchPopup.VerticalOffset -= 0.001;
        }

        /// <summary>
        /// Wired to ButtonBase.Click on the drop-down's panel, so any button inside closes it.
        /// </summary>
        void PrivacyButtonClick(object sender, RoutedEventArgs e)
        {
            PrivacyDropDown.ClosePopup();
        }

        void BroadcastButtonClick(object sender, RoutedEventArgs e)
        {
            BroadcastDropDown.ClosePopup();
        }

        void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DetailsScroller.ScrollToTop();
        }

        /// <summary>
        /// ScrollChanged also fires when the extent or viewport size changes, so layout changes
        /// close the view model's popups as well as user scrolling.
        /// </summary>
        private void DetailsScroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var viewModel = DataContext as GroupDetailViewModel;
            if (viewModel != null)
            {
                viewModel.ClosePopups();
            }
        }

        /// <summary>
        /// Handles both gaining and losing focus, passing the omnibox's own IsKeyboardFocused, true
        /// or false, to the command.
        /// </summary>
        void Omnibox_FocusChanged(object sender, KeyboardFocusChangedEventArgs e)
        {
            var viewModel = DataContext as GroupDetailViewModel;
            if (viewModel != null)
            {
                viewModel.OpenSearchPopupCommand.Execute(SearchOmnibox.IsKeyboardFocused);
            }
        }

        /// <summary>
        /// Applies only to a TextBox becoming visible; it takes focus with the caret after its
        /// existing text.
        /// </summary>
        void Focus_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox;
            if ((bool)e.NewValue && (textBox = sender as TextBox) != null)
            {
                textBox.Focus();
                textBox.CaretIndex = textBox.Text.Length;
            }
        }
    }

    public partial class GroupHeaderView
    {
        public GroupHeaderView()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new SLNavigateEventArgs(SLNavigateEvents.ShowChatDetails));
            e.Handled = true;
        }
    }

    public partial class MemberListView
    {
        /// <summary>
        /// No metadata is given, so the default is false.
        /// </summary>
        public static readonly DependencyProperty SupportsAdminActionsProperty = DependencyProperty.Register("SupportsAdminActions", typeof(bool), typeof(MemberListView));
        public bool SupportsAdminActions
        {
            get { return (bool)GetValue(SupportsAdminActionsProperty); }
            set { SetValue(SupportsAdminActionsProperty, value); }
        }

        public MemberListView()
        {
            InitializeComponent();
        }
    }
}
