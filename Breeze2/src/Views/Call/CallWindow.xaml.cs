/*
 * The call screen. It holds the views of the active call and handles the routed CallUIEvents and
 * CallControlEvents that the in-call controls raise, by showing or hiding its panels or by calling
 * the view-model member each event names. Its DataContext is the WindowDataContextEncapsulator
 * that CallWindowController gives it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Call;
using Breeze2.ViewModels.Search;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Views.Call
{
    public partial class CallWindow : BaseCallWindow
    {
        /// <summary>
        /// Bubbles from the in-call controls up to this window, where the constructor attaches
        /// CallWindow_CallControlEvent; the handler type fixes the delegate signature that
        /// AddHandler must be given.
        /// </summary>
        public static readonly RoutedEvent CallControlRoutedEvent = EventManager.RegisterRoutedEvent(
            "CallControlRouted", RoutingStrategy.Bubble, typeof(CallControlEventHandler), typeof(CallWindow));

        /// <summary>
        /// Routed the same way as CallControlRoutedEvent, but it carries CallUIEventArgs for panel
        /// and toolbar actions, handled by CallWindow_CallUIEvent.
        /// </summary>
        public static readonly RoutedEvent CallUIRoutedEvent = EventManager.RegisterRoutedEvent(
            "CallUIRouted", RoutingStrategy.Bubble, typeof(CallUIEventHandler), typeof(CallWindow));

        /// <summary>
        /// The panel flags are dependency properties, so setting one from the event handlers
        /// updates whatever binds to it; all seven go through Register below, so each starts false.
        /// </summary>
        public static readonly DependencyProperty ShowChatProperty = Register(nameof(ShowChat));
        public static readonly DependencyProperty ShowParticipantsProperty = Register(nameof(ShowParticipants));
        public static readonly DependencyProperty ShowAddParticipantProperty = Register(nameof(ShowAddParticipant));
        public static readonly DependencyProperty ShowKeypadProperty = Register(nameof(ShowKeypad));
        public static readonly DependencyProperty ShowDialInProperty = Register(nameof(ShowDialIn));
        public static readonly DependencyProperty AllowPhoneSwitchProperty = Register(nameof(AllowPhoneSwitch));
        public static readonly DependencyProperty ShowEndConferenceProperty = Register(nameof(ShowEndConference));

        /// <summary>
        /// Registers a bool property owned by CallWindow with default false; the name must match
        /// the CLR wrapper, and nameof keeps the two in step.
        /// </summary>
        private static DependencyProperty Register(string name) =>
            DependencyProperty.Register(name, typeof(bool), typeof(CallWindow), new FrameworkPropertyMetadata(false));

        public bool ShowChat
        {
            get => (bool)GetValue(ShowChatProperty);
            set => SetValue(ShowChatProperty, value);
        }

        public bool ShowParticipants
        {
            get => (bool)GetValue(ShowParticipantsProperty);
            set => SetValue(ShowParticipantsProperty, value);
        }

        public bool ShowAddParticipant
        {
            get => (bool)GetValue(ShowAddParticipantProperty);
            set => SetValue(ShowAddParticipantProperty, value);
        }

        /// <summary>
        /// Besides showing the keypad, this gates PreviewKeyDown: digit, * and # keys send tones
        /// only while it is true.
        /// </summary>
        public bool ShowKeypad
        {
            get => (bool)GetValue(ShowKeypadProperty);
            set => SetValue(ShowKeypadProperty, value);
        }

        public bool ShowDialIn
        {
            get => (bool)GetValue(ShowDialInProperty);
            set => SetValue(ShowDialInProperty, value);
        }

        /// <summary>
        /// Each press of either dial-in button, open or close, overwrites this: the phone audio
        /// button sets it true and the dial-in numbers button sets it false.
        /// </summary>
        public bool AllowPhoneSwitch
        {
            get => (bool)GetValue(AllowPhoneSwitchProperty);
            set => SetValue(AllowPhoneSwitchProperty, value);
        }

        /// <summary>
        /// Opened by the confirm button; the EndConference control event clears it before asking
        /// the view model to end the conference.
        /// </summary>
        public bool ShowEndConference
        {
            get => (bool)GetValue(ShowEndConferenceProperty);
            set => SetValue(ShowEndConferenceProperty, value);
        }

        /// <summary>
        /// Set by the transfer button, cleared by the add-participant button: the participant
        /// picked next starts a transfer instead of adding to the call.
        /// </summary>
        private bool _transfer;

        /// <summary>
        /// Null when DataContext is not a WindowDataContextEncapsulator or it yields no call view
        /// model; each handler below reads it once and returns early on null, leaving the event
        /// unhandled.
        /// </summary>
        private CallViewModel CVM => (DataContext as WindowDataContextEncapsulator)?.GetCallViewModel();

        public CallWindow()
        {
            InitializeComponent();
            // handledEventsToo is left false, so a CallUI or CallControl event that an inner
            // element already marked handled never reaches these handlers.
            AddHandler(CallUIRoutedEvent, new CallUIEventHandler(CallWindow_CallUIEvent));
            AddHandler(CallControlRoutedEvent, new CallControlEventHandler(CallWindow_CallControlEvent));
        }

        /// <summary>
        /// Raises a CallUIEventArgs, such as an in-call notification's, on this window.
        /// </summary>
        public ICommand RaiseEventCommand => new BasicCommand(ev => RaiseEvent((CallUIEventArgs)ev));

        /// <summary>
        /// async void lets it await view-model calls, but whoever raised the event does not wait
        /// for those calls to finish.
        /// </summary>
        private async void CallWindow_CallUIEvent(DependencyObject d, CallUIEventArgs e)
        {
            var cvm = CVM;
            if (cvm == null) return;
            // Set before the first await: an async void handler hands control back to event
            // routing at its first await, so setting Handled after it would come too late to stop
            // the event bubbling on.
            e.Handled = true;

            switch (e.Event)
            {
                case CallUIEvents.ChatButton:
                    ShowChat = e.Open;
                    break;
                case CallUIEvents.ParticipantsButton:
                    ShowParticipants = e.Open;
                    break;
                case CallUIEvents.RaisedHandNotificationClicked:
                    ShowParticipants = true;
                    break;
                case CallUIEvents.AddParticipantButton:
                case CallUIEvents.TransferButton:
                    // Both buttons toggle the same picker and the flag records which one; for
                    // example, Transfer with Open true makes the next StartConsultation call
                    // StartTransfer instead of AddNewParticipant.
                    _transfer = e.Event == CallUIEvents.TransferButton;
                    ShowAddParticipant = e.Open;
                    // Closing the picker drops any contact details fetched through
                    // ParticipantInfoButton.
                    if (!e.Open) cvm.CallController.ForgetContactInfo();
                    break;
                case CallUIEvents.ConsultationCall:
                    // Closes the picker and clears the fetched contact as closing it by its button
                    // does, but leaves _transfer as it was.
                    ShowAddParticipant = false;
                    cvm.CallController.ForgetContactInfo();
                    break;
                case CallUIEvents.ParticipantInfoButton:
                    // Only opening with a ContactSearchItem parameter fetches details; closing, or
                    // a parameter of any other type, clears them.
                    if (e.Open && e.Parameter is ContactSearchItem csi)
                        await cvm.CallController.GetContactInfo(csi);
                    else
                        cvm.CallController.ForgetContactInfo();
                    break;
                case CallUIEvents.KeypadButton:
                    ShowKeypad = e.Open;
                    break;
                case CallUIEvents.RecordingButton:
                    await cvm.ToggleRecording(e.Open);
                    break;
                case CallUIEvents.DeviceSelectionButton:
                    await cvm.CallController.Post(new AppWindowAction { Window = AppWindowType.AVSettings, RelativeTo = AppWindowType.Call, Parameter = AVSettingsTab.AVSettings, Show = true });
                    break;
                case CallUIEvents.FullscreenButton:
                case CallUIEvents.FullscreenToggle:
                    // Both events toggle: Maximized goes to Normal, and any other state, Minimized
                    // included, goes to Maximized.
                    WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                    break;
                case CallUIEvents.KickParticipantButton:
                    // A parameter that is not a ParticipantViewModel sets KickingViewModel to
                    // null.
                    cvm.ConferenceManagementViewModel.KickingViewModel = e.Parameter as ParticipantViewModel;
                    break;
                case CallUIEvents.ConfirmEndConferenceButton:
                    ShowEndConference = e.Open;
                    break;
                case CallUIEvents.ComputerAudioButton:
                    // false selects computer audio, the same call the ComputerAudioMode control
                    // event makes; PhoneAudioMode passes true.
                    cvm.PhoneAudioViewModel.ChangeAudioModeCommand.Execute(false);
                    break;
                case CallUIEvents.PhoneAudioButton:
                case CallUIEvents.DialInNumbersButton:
                    // Both buttons share the dial-in panel; only the phone audio button allows
                    // switching to phone audio.
                    AllowPhoneSwitch = e.Event == CallUIEvents.PhoneAudioButton;
                    ShowDialIn = e.Open;
                    break;
                case CallUIEvents.ToggleHandRaised:
                    await cvm.ConferenceManagementViewModel.ToggleHandRaised();
                    break;
                case CallUIEvents.ChangeScreenshareButton:
                    // Opens the share picker for this call's CallId; the share bar's change button
                    // arrives here too.
                    cvm.CallController.OpenShareDialog(new OpenShareDialogOptions { CallType = CallType.Default, CallId = cvm.CallId });
                    break;
                case CallUIEvents.StopScreenshareButton:
                    await cvm.ToggleScreenshare(false);
                    break;
                case CallUIEvents.InviteParticipants:
                    cvm.InviteViewModel.Visible = e.Open;
                    break;
                case CallUIEvents.DuologueChatNotification:
                    // The main window is brought forward before the chat is selected in it; a
                    // parameter that is not a string gives a null ConversationId.
                    BreezeWindowController.ForegroundMainWindow();
                    await cvm.CallController.Post(new SelectChatAction { ConversationId = e.Parameter as string, Type = ImConversationType.Duologue, View = ControllerView.Recents });
                    break;
            }
        }

        /// <summary>
        /// The parameters of LockConference and MuteAll must be boxed bools, since the casts throw
        /// for null or any other type.
        /// </summary>
        private async void CallWindow_CallControlEvent(DependencyObject d, CallControlEventArgs e)
        {
            var cvm = CVM;
            if (cvm == null) return;
            e.Handled = true;

            switch (e.Event)
            {
                case CallControlEvents.StartConsultation:
                    // The participant picked next is dialled into the consultation call these
                    // requests create.
                    cvm.CallController.DialController.CreatingChildCall = true;
                    // _transfer keeps the last Transfer or AddParticipant press and starts false,
                    // so with no press yet this adds a participant.
                    if (_transfer)
                        await cvm.ConsultManagementViewModel.StartTransfer();
                    else
                        await cvm.ConsultManagementViewModel.AddNewParticipant();
                    break;
                case CallControlEvents.CompleteConsultation:
                    await cvm.ConsultManagementViewModel.CompleteConsultation();
                    break;
                case CallControlEvents.HangupConsultation:
                    await cvm.ConsultManagementViewModel.HangupConsultation();
                    break;
                case CallControlEvents.LockConference:
                    await cvm.ConferenceManagementViewModel.ToggleConferenceLock((bool)e.Parameter);
                    break;
                case CallControlEvents.MuteAll:
                    await cvm.ConferenceManagementViewModel.MuteAll((bool)e.Parameter);
                    break;
                case CallControlEvents.EndConference:
                    // The confirmation panel closes before the await, so it is already gone while
                    // the conference is being ended.
                    ShowEndConference = false;
                    await cvm.ConferenceManagementViewModel.EndConference();
                    break;
                case CallControlEvents.ComputerAudioMode:
                    cvm.PhoneAudioViewModel.ChangeAudioModeCommand.Execute(false);
                    break;
                case CallControlEvents.PhoneAudioMode:
                    cvm.PhoneAudioViewModel.ChangeAudioModeCommand.Execute(true);
                    break;
            }
        }

        /// <summary>
        /// Keys pressed in the call screen (KeyBindingSource.CallRoot): holding space talks while
        /// muted (push to talk), Ctrl+Shift+M, O and B toggle the microphone, camera and background,
        /// and with the keypad open the digits, * and # are sent as tones. Keys typed into a text box
        /// are left alone.
        /// </summary>
        protected override void PreviewKeyDown(object sender, KeyEventArgs e, KeyBindingSource src)
        {
            var cvm = CVM;
            // Only keys from the call root count, and keys typed into a text box must not trigger
            // push to talk, shortcuts or tones.
            if (src != KeyBindingSource.CallRoot || cvm == null || e.OriginalSource is TextBox) return;

            if (e.Key == Key.Space)
            {
                // Holding space repeats KeyDown; only the first press starts push to talk, every
                // repeat is still marked handled, and PreviewKeyUp ends it.
                if (!e.IsRepeat) cvm.TogglePushToTalkCommand.Execute(true);
                e.Handled = true;
                return;
            }

            // The shortcuts that the mute, camera and background tooltips name (kb_*_windows).
            if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                // The modifier test is exact, so Ctrl+Alt+Shift+M does nothing here; other keys
                // with Ctrl+Shift fall through to the keypad check.
                var command = e.Key == Key.M ? cvm.ToggleAudioMuteCommand
                    : e.Key == Key.O ? cvm.ToggleVideoMuteCommand
                    : e.Key == Key.B ? cvm.PreMeetingViewModel.ApplyVirtualBackgroundEffectCommand
                    : null;
                if (command != null)
                {
                    command.Execute(null);
                    e.Handled = true;
                    return;
                }
            }

            var c = DTMFHelper.GetCharFromKey(e.Key);
            // Whatever character the helper returns, only the twelve characters 0 to 9, * and #
            // pass, and each is sent as a one-character string.
            if (ShowKeypad && "0123456789*#".IndexOf(c) >= 0)
            {
                cvm.DTMFCommand.Execute(c.ToString());
                e.Handled = true;
            }
        }

        protected override void PreviewKeyUp(object sender, KeyEventArgs e, KeyBindingSource src)
        {
            var cvm = CVM;
            // Only space matters here, and releasing it ends push to talk; repeats are not
            // checked, and the text-box exclusion matches PreviewKeyDown's.
            if (src != KeyBindingSource.CallRoot || cvm == null || e.Key != Key.Space || e.OriginalSource is TextBox) return;

            cvm.TogglePushToTalkCommand.Execute(false);
            e.Handled = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
