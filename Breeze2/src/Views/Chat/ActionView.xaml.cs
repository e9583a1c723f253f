/*
 * Drives the chat message entry box. Edits pushed to the ActionViewModel recount code points and,
 * if the message is not empty, send a typing notice; values flowing back only recount.
 * CanChangeListSelected switches the box's Alt+Up and Alt+Down bindings between the main window's
 * ChangeListSelected command and no command. Sending copies the box text into the view model and
 * recounts before asking the send command whether it can run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Breeze2.Support;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;
using CyviVex.Controls;

namespace Breeze2.Views.Chat
{

    public partial class ActionView : UserControl
    {
        public static readonly DependencyProperty CanChangeListSelectedProperty =
            DependencyProperty.Register("CanChangeListSelected",
                typeof(bool),
                typeof(ActionView),
                new FrameworkPropertyMetadata(CanChangeListSelectedChanged));

        /// <summary>
        /// One binding instance is shared by every matching key binding. It resolves to the
        /// ChangeListSelected property of the nearest MainWindow ancestor.
        /// </summary>
        private readonly Binding _changeListSelectedBinding = new Binding
        {
            Path = new PropertyPath("ChangeListSelected"),
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MainWindow), 1)
        };

        public ActionView()
        {
            InitializeComponent();
        }

        public bool CanChangeListSelected
        {
            get => (bool)GetValue(CanChangeListSelectedProperty);
            set => SetValue(CanChangeListSelectedProperty, value);
        }

        static void CanChangeListSelectedChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // This runs on every value change. NewValue is always a bool because the property is
            // registered as bool.
            if (sender is ActionView actionView)
                actionView.UpdateKeybindings((bool)args.NewValue);
        }

        // Bind or unbind ChangeListSelected depending on whether we are able to permit it, as needed
        private void UpdateKeybindings(bool canChangeListSelected)
        {
            InputBindingCollection inputBindings = this.MessagePromptBox.InputBindings;

            foreach (var binding in inputBindings)
            {
                if (binding is KeyBinding keyBinding)
                {
                    // Key bindings with any other modifier or key keep whatever command they
                    // already have.
                    if (keyBinding.Modifiers != ModifierKeys.Alt) continue;
                    if (keyBinding.Key != Key.Up && keyBinding.Key != Key.Down) continue;

                    if (canChangeListSelected)
                    {
                        // Bind Window.ChangeListSelected([Up|Down])
                        BindingOperations.SetBinding(keyBinding, KeyBinding.CommandProperty, _changeListSelectedBinding);
                    }
                    else
                    {
                        // Remove the binding
                        BindingOperations.ClearBinding(keyBinding, KeyBinding.CommandProperty);
                    }
                }
            }
        }

        // Let the user paste an image directly into the chat
        private async void ActionView_Paste(object sender, ExecutedRoutedEventArgs e)
        {
            // Without an ActionViewModel data context, nothing is pasted and the event is left
            // unhandled.
            if (!(this.DataContext is ActionViewModel vm)) return;

            bool pasted = await ClipboardHelpers.HandleAttachmentPaste(vm, MessagePromptBox);
            if (pasted)
            {
                e.Handled = true;

                // Focus on text box after embedding image
                MessagePromptBox.Focus();
            }
        }
        
        private async void MessagePromptBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (this.DataContext is ActionViewModel vm)
            {
                // SourceUpdated fires when the box pushes its text to the view model, so the
                // recount and the typing notice run at the same time and both are awaited.
                var tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>
                {
                    vm.CountCodePoints()
                };
                
                // A box that has just been emptied, such as after deleting its last character, is
                // recounted but sends no typing notice.
                if (!String.IsNullOrEmpty(vm.Message))
                {
                    tasks.Add(vm.TypingNow());
                }
                
                await System.Threading.Tasks.Task.WhenAll(tasks);
            }
        }
        
        private async void MessagePromptBox_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (this.DataContext is ActionViewModel vm)
            {
                // TargetUpdated fires when a value from the view model reaches the box, so only
                // the count is refreshed.
                await vm.CountCodePoints();
            }
        }

        public ICommand SendMessageCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    var vm = this.DataContext as ActionViewModel;
                    if (vm == null) return;
                    // send message command is form of hitting the enter key
                    // which should always works
                    vm.Message = this.MessagePromptBox.Text;
                    // The copied text is counted before CanExecute is checked, so the send check
                    // sees the box's current text and its count.
                    await vm.CountCodePoints();
                    var cmd = vm.SendMessageCommand;
                    if (cmd.CanExecute(null))
                    {
                        cmd.Execute(null);
                    }
                });
            }
        }

        private void MessagePromptBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the message prompt box becomes visible, we want to focus it
            if (!(bool)e.NewValue) return;

            var focusedElement = Keyboard.FocusedElement;
            // Focus is moved only away from the window itself, a hidden element or a Grid. Focus
            // held by any other element is left where it is.
            if (focusedElement is Window ||
                (focusedElement is FrameworkElement fe && !fe.IsVisible) ||
                focusedElement is Grid)
            {
                MessagePromptBox.Focus();
            }
        }
    }
}
