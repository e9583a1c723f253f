/*
 * Shows a prompt box with a popup dropdown that opens only while the prompt has keyboard focus,
 * DropdownEnabled is true and DropdownContent is set, all checked in TryOpenPopup. Focus handlers
 * and property-change callbacks run that check, mostly queued on the dispatcher. Losing focus
 * closes the popup unless focus moved into it. Closing runs the check again, so a prompt that
 * still has focus gets its dropdown back. While loaded, the control listens to its window's
 * LocationChanged so an open popup keeps its place beside the moved window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyviVex.Controls
{
    public partial class SearchBox
    {
        public static readonly DependencyProperty PromptProperty =
            DependencyProperty.Register("Prompt", typeof(string), typeof(SearchBox));
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SearchBox));
        public static readonly DependencyProperty DropdownContentProperty =
            DependencyProperty.Register("DropdownContent", typeof(FrameworkElement), typeof(SearchBox), new FrameworkPropertyMetadata
            {
                PropertyChangedCallback = DropdownContentPropertyChanged
            });
        public static readonly DependencyProperty DropdownEnabledProperty =
            DependencyProperty.Register("DropdownEnabled", typeof(bool), typeof(SearchBox), new FrameworkPropertyMetadata
            {
                PropertyChangedCallback = DropdownEnabledPropertyChangedCallback
            });
        public static readonly DependencyProperty PromptStyleProperty =
            DependencyProperty.Register("PromptStyle", typeof(Style), typeof(SearchBox), new FrameworkPropertyMetadata());

        /// <summary>
        /// Turning the flag on opens the popup only if the other TryOpenPopup conditions also hold;
        /// turning it off closes it whatever the focus.
        /// </summary>
        private static void DropdownEnabledPropertyChangedCallback(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                (d as SearchBox)?.TryOpenPopup();
            }
            else
            {
                (d as SearchBox)?.ClosePopup();
            }
        }

        /// <summary>
        /// New content opens the dropdown at once when the prompt is already focused and the
        /// dropdown is enabled.
        /// </summary>
        private static void DropdownContentPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SearchBox)?.TryOpenPopup();
        }

        /// <summary>
        /// The window whose LocationChanged is subscribed, kept so that the same instance can be
        /// unsubscribed later.
        /// </summary>
        private Window _hostWindow;

        public SearchBox()
        {
            InitializeComponent();
        }

        public string Prompt
        {
            get => (string)GetValue(PromptProperty);
            set => SetValue(PromptProperty, value);
        }
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public FrameworkElement DropdownContent
        {
            get => (FrameworkElement)GetValue(DropdownContentProperty);
            set => SetValue(DropdownContentProperty, value);
        }
        public bool DropdownEnabled
        {
            get => (bool)GetValue(DropdownEnabledProperty);
            set => SetValue(DropdownEnabledProperty, value);
        }
        public Style PromptStyle
        {
            get => (Style)GetValue(PromptStyleProperty);
            set => SetValue(PromptStyleProperty, value);
        }

        private void PromptBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Queued rather than called directly, so the focus check runs after the focus change
            // has finished.
            Dispatcher.InvokeAsync(TryOpenPopup);
        }

        private void PromptBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.InvokeAsync(TryOpenPopup);
        }

        private void PromptBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Deferred until focus has settled; if focus moved into the popup or back to the
            // prompt, the dropdown stays open.
            Dispatcher.InvokeAsync(() =>
            {
                if (!Popup.IsFocused && !Popup.IsKeyboardFocusWithin && !PromptBox.IsKeyboardFocused)
                {
                    ClosePopup();
                }
            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so any earlier subscription is dropped first and
            // each move is handled only once.
            if (_hostWindow != null)
            {
                _hostWindow.LocationChanged -= BumpLocation;
                _hostWindow = null;
            }
            var window = Window.GetWindow(this);
            if (window != null)
            {
                _hostWindow = window;
                _hostWindow.LocationChanged += BumpLocation;
            }
        }

        private void BumpLocation(object sender, EventArgs args)
        {
            // Changing HorizontalOffset and restoring it makes the popup compute its position
            // again, so it follows the moved window with no net offset.
            if (Popup.IsOpen)
            {
                Popup.HorizontalOffset -= 1;
                Popup.HorizontalOffset += 1;
            }
        }

        private void Popup_OnClosed(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(TryOpenPopup);
        }

        private void SearchBox_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Releases the window event so the window no longer holds a reference to this control
            // once it is unloaded.
            if (_hostWindow != null)
            {
                _hostWindow.LocationChanged -= BumpLocation;
                _hostWindow = null;
            }
        }

        private void TryOpenPopup()
        {
            if (DropdownEnabled && DropdownContent != null && PromptBox.IsKeyboardFocused)
            {
                Popup.IsOpen = true;
            }
        }

        private void ClosePopup()
        {
            Popup.IsOpen = false;
        }

        public void FocusPrompt()
        {
            Keyboard.Focus(PromptBox);
        }
    }
}
