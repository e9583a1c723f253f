/*
 * Fills a fixed row of toolbar slots with the buttons chosen for the current kind of call, and
 * moves buttons that don't fit into the More popup's stack panel. A layout pass runs in
 * UpdateButtons, queued on the dispatcher, and is started by a data context change, by a change to
 * a view model property that sets the call kind, or by a change to a button's Show attached
 * property. GetButtonsList picks the ordered candidates, the pass keeps the ones whose Show is
 * true, and each one is moved into a slot or into a popup wrapper. Slots and wrappers that already
 * hold the right element are reused. Clicks come back through ButtonClickCommand, which raises a
 * CallUIEventArgs chosen from the button's x:Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Breeze2.ViewModels.Call;
using CyviVex.Controls.Buttons;
using CyviVex.Common;
using Application = System.Windows.Application;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for CallButtonsControl.xaml
    /// </summary>
    public partial class CallButtonsControl : UserControl
    {
        /// <summary>
        /// Set while a layout pass runs; a pass that finds it set only records _updateNeeded and
        /// returns, and the running pass starts one more pass when it finishes.
        /// </summary>
        private bool _lock;
        private bool _updateNeeded;

        public CallButtonsControl()
        {
            InitializeComponent();
            AddHandler(CallWindow.CallUIRoutedEvent, new CallUIEventHandler(CallButtonsControl_CallUIEvent));
        }

        public static readonly DependencyProperty PopupOpenProperty = DependencyProperty.Register(
            "PopupOpen",
            typeof(bool),
            typeof(CallButtonsControl),
            new FrameworkPropertyMetadata(false));

        public bool PopupOpen
        {
            get { return (bool)GetValue(PopupOpenProperty); }
            set { SetValue(PopupOpenProperty, value); }
        }

        /// <summary>
        /// Bound to the device error that AVSettingsViewModel shows over the AV settings button;
        /// each change opens or closes the warning popup there.
        /// </summary>
        public static readonly DependencyProperty DeviceSelectionWarningProperty = DependencyProperty.Register(
            "DeviceSelectionWarning",
            typeof(bool),
            typeof(CallButtonsControl),
            new FrameworkPropertyMetadata(false, (d, e) => ((CallButtonsControl)d).DeviceWarningPopup.IsOpen = (bool)e.NewValue));

        public bool DeviceSelectionWarning
        {
            get { return (bool)GetValue(DeviceSelectionWarningProperty); }
            set { SetValue(DeviceSelectionWarningProperty, value); }
        }

        /// <summary>
        /// Attached, nullable flag placed on the toolbar buttons; the layout pass shows a button
        /// only when this is exactly true, so both null and false hide it.
        /// </summary>
        public static readonly DependencyProperty ShowProperty =
            DependencyProperty.RegisterAttached(
                "Show",
                typeof(bool?),
                typeof(CallButtonsControl),
                new FrameworkPropertyMetadata(null, ShowProperty_Changed));

        public bool? Show
        {
            get { return (bool?)GetValue(ShowProperty); }
            set { SetValue(ShowProperty, value); }
        }

        /// <summary>
        /// Custom popup placement that lines up the popup's right edge with the target's right
        /// edge, just below it: for a 40×40 target and a 200-wide popup the offset is (-160, 40),
        /// so the popup hangs down and to the left.
        /// </summary>
        private CustomPopupPlacement[] Popup_Placement(Size popupSize, Size targetSize, Point offset)
        {
            var primaryPosition = new Point(targetSize.Width - popupSize.Width, targetSize.Height);
            var placement = new CustomPopupPlacement(primaryPosition, PopupPrimaryAxis.Vertical);

            return new[] { placement };
        }

        /// <summary>
        /// Only the MoreButton event is consumed here, and it opens or closes the popup as e.Open
        /// says; every other CallUIEvent keeps bubbling to the handlers above.
        /// </summary>
        private void CallButtonsControl_CallUIEvent(DependencyObject d, CallUIEventArgs e)
        {
            if (e.Event == CallUIEvents.MoreButton)
            {
                MorePopup.IsOpen = e.Open;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Maps a button's x:Name to its event, and some names differ from their events, such as
        /// ShowParticipantButton to ParticipantsButton; any unlisted name falls back to ClearUI.
        /// </summary>
        private CallUIEvents BtnNameToEvent(string name)
        {
            switch (name)
            {
                case "ChatButton":
                    return CallUIEvents.ChatButton;

                case "AddParticipantButton":
                    return CallUIEvents.AddParticipantButton;

                case "ShowParticipantButton":
                    return CallUIEvents.ParticipantsButton;

                case "ChangeScreenshareButton":
                    return CallUIEvents.ChangeScreenshareButton;

                case "KeypadButton":
                    return CallUIEvents.KeypadButton;

                case "RecordButton":
                    return CallUIEvents.RecordingButton;

                case "TransferButton":
                    return CallUIEvents.TransferButton;

                case "MoreButton":
                    return CallUIEvents.MoreButton;

                case "AVSettingsButton":
                    return CallUIEvents.DeviceSelectionButton;

                case "DialInButton":
                    return CallUIEvents.DialInNumbersButton;

                case "RaiseHandButton":
                    return CallUIEvents.ToggleHandRaised;

                case "InviteParticipantsButton":
                    return CallUIEvents.InviteParticipants;

                default:
                    return CallUIEvents.ClearUI;
            }
        }

        /// <summary>
        /// A new command object is built on every read. The parameter is the clicked element, and
        /// the event's open flag is the inverse of the button's current toggle state.
        /// </summary>
        public System.Windows.Input.ICommand ButtonClickCommand
        {
            get
            {
                return new BasicCommand(p =>
                {
                    var button = p as IconnedButton;
                    if (button != null)
                    {
                        this.RaiseEvent(new CallUIEventArgs(BtnNameToEvent(button.Name), !button.ButtonToggled));
                        return;
                    }

                    // Inside the More popup the click comes from the HorizontalLabelledButton that
                    // the popup template wraps around the real IconnedButton, so the event uses
                    // the templated parent's name and toggle state, and a second event then closes
                    // the popup.
                    var btn = p as HorizontalLabelledButton;
                    if (btn?.TemplatedParent is IconnedButton parentBtn)
                    {
                        this.RaiseEvent(new CallUIEventArgs(BtnNameToEvent(parentBtn.Name), !parentBtn.ButtonToggled));
                        this.RaiseEvent(new CallUIEventArgs(CallUIEvents.MoreButton, false));
                    }
                });
            }
        }

        /// <summary>
        /// A WPF element can have only one logical parent, so a button must leave its old Panel or
        /// ContentControl before it can become another control's Content.
        /// </summary>
        private void RemoveFromParent(FrameworkElement elem)
        {
            if (elem.Parent is Panel panel)
            {
                panel.Children.Remove(elem);
            }
            else if (elem.Parent is ContentControl contentControl)
            {
                contentControl.Content = null;
            }
        }

        /// <summary>
        /// The element that held the slot is not dropped but parked in ItemsContainer, so it keeps
        /// a parent panel and a later pass can move it again.
        /// </summary>
        private void ReplaceContent(ContentControl contentControl, FrameworkElement newContent)
        {
            if (contentControl.Content != null)
            {
                var prevContent = (FrameworkElement)contentControl.Content;
                contentControl.Content = null;
                ItemsContainer.Children.Add(prevContent);
            }

            RemoveFromParent(newContent);
            contentControl.Content = newContent;
        }

        /// <summary>
        /// Popup entries are ContentControl wrappers kept in order. An existing wrapper at index is
        /// reused, and nothing changes if it already holds elem. Past the end a new wrapper is
        /// appended, which the caller's indexes (0, 1, 2, …) always reach one at a time.
        /// </summary>
        private void AddElementToMorePopup(FrameworkElement elem, int index)
        {
            var elements = MorePopupStackPanel.Children;
            if (elements.Count > index)
            {
                var existingElem = elements[index] as ContentControl;
                if (existingElem != null)
                {
                    if (existingElem.Content == elem)
                        return;
                    ReplaceContent(existingElem, elem);
                    if (elem is IconnedButton existingButtonElem)
                    {
                        existingButtonElem.Tag = this;
                        // The button is restyled for the popup; TryFindResource yields null when
                        // no "More<Name>Style" exists, which clears any toolbar style left on the
                        // button.
                        existingButtonElem.Template = (ControlTemplate)FindResource("MorePopupButtonTemplate");
                        existingButtonElem.Style = (Style)TryFindResource("More" + existingButtonElem.Name + "Style");
                    }
                }
            }
            else
            {
                RemoveFromParent(elem);
                var contentControl = new ContentControl { Content = elem };
                if (elem is IconnedButton button)
                {
                    button.Template = (ControlTemplate)FindResource("MorePopupButtonTemplate");
                    button.Style = (Style)TryFindResource("More" + button.Name + "Style");
                }
                MorePopupStackPanel.Children.Add(contentControl);
            }
        }

        public void UpdateButtons()
        {
            // Queued at Background priority on the application dispatcher, so the pass runs on the
            // UI thread after the work of higher priority, however many times it is requested.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (_lock)
                {
                    _updateNeeded = true;
                    return;
                }

                _lock = true;
                _updateNeeded = false;

                var buttons = GetButtonsList();

                // Six slots are used when RaiseHandButton is a candidate, which happens only for
                // spotlight calls, and five otherwise. The check looks at the unfiltered list,
                // before Show is applied.
                var targetContentControls =
                    buttons.Contains(RaiseHandButton)
                        ? (new[]
                           {
                               ToolbarControl0,
                               ToolbarControl1,
                               ToolbarControl2,
                               ToolbarControl3,
                               ToolbarControl4,
                               ToolbarControl5
                           })
                        : (new[]
                           {
                               ToolbarControl0,
                               ToolbarControl1,
                               ToolbarControl2,
                               ToolbarControl3,
                               ToolbarControl4
                           });

                // get buttons to show
                List<FrameworkElement> visibleButtons = new List<FrameworkElement>();

                foreach (var button in buttons)
                {
                    // Lifted logic: for Show null, !null is null and ?? gives true, so the button
                    // is skipped; for false, the result is true and it is skipped; only for true
                    // is it kept.
                    if (!GetShow(button) ?? true)
                        continue;
                    visibleButtons.Add(button);
                }

                var usingMorePopup = false;

                // On overflow MoreButton takes the last slot. Example: with 5 slots and 7 visible
                // buttons, MoreButton goes in at index 4, slots 0–3 get the first four buttons,
                // and the remaining three fill popup wrappers 0–2.
                if (visibleButtons.Count > targetContentControls.Count())
                {
                    visibleButtons.Insert(targetContentControls.Length - 1, MoreButton);
                    usingMorePopup = true;
                }

                var targetControlIndex = 0;
                var targetMorePopupIndex = 0;
                foreach (var button in visibleButtons)
                {
                    if (targetControlIndex < targetContentControls.Length)
                    {
                        var slot = targetContentControls[targetControlIndex];

                        slot.Visibility = Visibility.Visible;

                        // A button already sitting in this slot keeps its template and style,
                        // which skips a needless reparent and restyle.
                        if (button.Parent == slot)
                        {
                            targetControlIndex++;
                            continue;
                        }

                        var buttonElem = button as IconnedButton;
                        if (buttonElem != null)
                        {
                            // The toolbar template is set again because this button may have
                            // carried the popup template from an earlier pass.
                            buttonElem.Template = (ControlTemplate)FindResource("IconnedButtonControlTemplate");
                        }

                        // set style, or default to IconnedButton style if not defined
                        var style = (Style)TryFindResource(button.Name + "Style");
                        if (style == null && button is IconnedButton)
                            style = (Style)FindResource(typeof(IconnedButton));
                        button.Style = style;

                        ReplaceContent(slot, button);
                        targetControlIndex++;
                    }
                    else
                    {
                        AddElementToMorePopup(button, targetMorePopupIndex);
                        targetMorePopupIndex++;
                    }
                }

                // Without overflow, any slots left after the last placed button are collapsed;
                // with overflow every slot is filled, so only surplus popup wrappers need
                // trimming.
                if (!usingMorePopup)
                {
                    for (var i = targetControlIndex; i < targetContentControls.Length; i++)
                    {
                        targetContentControls[i].Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // remove extra entries from popup
                    if (targetMorePopupIndex < MorePopupStackPanel.Children.Count)
                    {
                        // Removed wrappers still hold their buttons as Content; RemoveFromParent
                        // clears that link when a later pass places the button again.
                        MorePopupStackPanel.Children.RemoveRange(
                            targetMorePopupIndex,
                            MorePopupStackPanel.Children.Count - targetMorePopupIndex);
                    }
                }

                // The lock is released before the rerun check so that the queued rerun is not
                // turned away by this pass's own lock.
                _lock = false;

                if (_updateNeeded)
                {
                    UpdateButtons();
                }
            }));
        }

        /// <summary>
        /// Builds the ordered candidates, and the order decides slot order. The checks run in turn:
        /// spotlight first, then a conference whose ConferenceId is "0", which the code's comments
        /// call ad hoc, then any other conference, and otherwise P2P. Chat is left out in LiteMode.
        /// A DataContext that isn't a CallViewModel yields an empty list, so the pass collapses
        /// every slot.
        /// </summary>
        private List<FrameworkElement> GetButtonsList()
        {
            var buttons = new List<FrameworkElement>();

            if (!(DataContext is CallViewModel vm))
                return buttons;

            if (vm.CallIsSpotlight)
            {
                buttons.Add(ShowParticipantButton);
                buttons.Add(AddParticipantButton);
                buttons.Add(InviteParticipantsButton);
                if(!App.LiteMode)
                    buttons.Add(ChatButton);
                buttons.Add(ChangeScreenshareButton);
                buttons.Add(RaiseHandButton);
                buttons.Add(RecordButton);
                buttons.Add(AudioModeSection);
                buttons.Add(DialInButton);
                buttons.Add(KeypadButton);
            }
            else if(vm.CallIsAdHocConference)
            {
                buttons.Add(ShowParticipantButton);
                buttons.Add(AddParticipantButton);
                if (!App.LiteMode)
                    buttons.Add(ChatButton);
                buttons.Add(ChangeScreenshareButton);
                // no record button for ad hoc
                // no transfer button for conference
                buttons.Add(KeypadButton);
                // no dialin button for ad hoc
                // no raise hand for ad hoc
            }
            else if (vm.CallIsConference)
            {
                buttons.Add(ShowParticipantButton);
                buttons.Add(AddParticipantButton);
                buttons.Add(InviteParticipantsButton);
                if (!App.LiteMode)
                    buttons.Add(ChatButton);
                buttons.Add(ChangeScreenshareButton);
                // no raise hand button
                buttons.Add(RecordButton);
                // no transfer button for conference
                buttons.Add(AudioModeSection);
                buttons.Add(DialInButton);
                buttons.Add(KeypadButton);
            }
            else
            {
                // no raise hand button for P2P
                buttons.Add(AddParticipantButton);
                if (!App.LiteMode)
                    buttons.Add(ChatButton);
                buttons.Add(ChangeScreenshareButton);
                buttons.Add(TransferButton);
                // never show record button in a P2P
                buttons.Add(KeypadButton);
                buttons.Add(AudioModeSection);
                buttons.Add(DialInButton);
            }

            return buttons;
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old view model to the new one; the
        /// queued pass runs later on the dispatcher, so subscribing after queueing it loses
        /// nothing.
        /// </summary>
        private void CallButtonsControlRoot_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (e.OldValue is CallViewModel oldVm)
            {
                oldVm.PropertyChanged -= Vm_PropertyChanged;
            }

            if (e.NewValue is CallViewModel newVm)
            {
                UpdateButtons();
                newVm.PropertyChanged += Vm_PropertyChanged;
            }
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the properties that change the kind of call trigger a new layout; all others
            // are ignored.
            switch (e.PropertyName)
            {
                case nameof(CallViewModel.CallIsSpotlight):
                case nameof(CallViewModel.CallIsConference):
                case nameof(CallViewModel.ConferenceId):
                    UpdateButtons();
                    break;
            }
        }

        /// <summary>
        /// Closes the popup first and then asks for computer audio; marking the click handled stops
        /// it from bubbling further.
        /// </summary>
        private void ComputerModeButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.MoreButton, false));
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.ComputerAudioButton, true));
            e.Handled = true;
        }

        private void PhoneModeButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.MoreButton, false));
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.PhoneAudioButton, true));
            e.Handled = true;
        }

        public static bool? GetShow(DependencyObject d)
        {
            return (bool?)d.GetValue(ShowProperty);
        }

        public static void SetShow(DependencyObject d, bool? value)
        {
            d.SetValue(ShowProperty, value);
        }

        /// <summary>
        /// Static callback, so the owning toolbar is reached through the element's Tag, which must
        /// hold the CallButtonsControl. A change to null starts no pass, and neither does an
        /// element that isn't a FrameworkElement.
        /// </summary>
        private static void ShowProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var btn = d as FrameworkElement;
            if (btn == null)
                return;

            if (e.NewValue == null)
                return;

            var parent = btn.Tag as CallButtonsControl;
            parent?.UpdateButtons();
        }

        /// <summary>
        /// The popup's open state is left alone while the button is enabled; disabling it forces
        /// the popup shut.
        /// </summary>
        private void MoreButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // this keeps the popup open for as long as the button is enabled
            if (!MoreButton.IsEnabled)
                MorePopup.IsOpen = false;
        }
    }
}
