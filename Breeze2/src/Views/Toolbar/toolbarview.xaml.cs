/*
 * Hosts the toolbar's search box and plus menu. ShowPlusMenuHint opens and closes the hint popup,
 * and when that popup closes after loading, the view model is told to hide the hint. Up, Down and
 * Return pressed anywhere in the toolbar are routed to the search box's matching key bindings.
 */
using Breeze2.ViewModels.Toolbar;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Breeze2.Views.Toolbar
{
    public partial class ToolbarView : UserControl
    {
        public static readonly DependencyProperty ShowPlusMenuHintProperty = DependencyProperty.Register(
            "ShowPlusMenuHint", typeof(bool), typeof(ToolbarView), new FrameworkPropertyMetadata(ShowHintChanged));

        public ToolbarView()
        {
            InitializeComponent();
        }

        public bool ShowPlusMenuHint
        {
            get => (bool) base.GetValue(ShowPlusMenuHintProperty);
            set => base.SetValue(ShowPlusMenuHintProperty, value);
        }

        private static void ShowHintChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is ToolbarView tool)) return;
            tool.PlusMenuHintPopup.IsOpen = (bool) args.NewValue;
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Return) return;

            var _view = sender as ToolbarView;
            // Only the first Omnibox key binding for the pressed key is used; keys without one
            // pass through untouched.
            var kb = _view?.Omnibox.InputBindings.OfType<KeyBinding>().FirstOrDefault((_kb) => _kb.Key == e.Key);
            if (kb == null) return;

            // The key is consumed even when the command cannot execute, so it never reaches the
            // focused control.
            e.Handled = true;
            if (kb.Command.CanExecute(kb.CommandParameter))
                kb.Command.Execute(kb.CommandParameter);
        }

        private void PlusMenuButton_Click(object sender, RoutedEventArgs e)
        {
            PlusMenuPopup.IsOpen = true;
            e.Handled = true;
        }

        private void StackPanel_Click(object sender, RoutedEventArgs e)
        {
            // Any click bubbling up from inside the stack panel closes the menu, and marking it
            // handled stops it from bubbling further.
            PlusMenuPopup.IsOpen = false;
            e.Handled = true;
        }

        private async void PlusMenuHintPopup_IsOpenChanged(object sender, RoutedEventArgs e) {
            // IsLoaded keeps closings that happen before the popup is loaded from reaching the
            // view model.
            if (PlusMenuHintPopup.IsLoaded && !PlusMenuHintPopup.IsOpen && (DataContext is ToolbarViewModel vm)) {
                await vm.HidePlusMenuHint();
            }
        }
    }
}
