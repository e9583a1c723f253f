/*
 * Extends Button with styling dependency properties, localised text and a way to link other
 * elements to the button. The attached ActionMatches property points an element at a button. The
 * button then records whether that element has keyboard focus in _focused and reflects it through
 * AnyFocused. It also turns a plain Return press in that element into a KeyDown event raised on
 * the button. A hidden L10nTextBox receives the button's L10nKey, and its Text flows back into the
 * button's Text once the button has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CyviVex.Controls.L10n;

namespace CyviVex.Controls.Buttons
{
    public class L10nSLButton : Button {
        /// <summary>
        /// Maps each element linked through ActionMatches to its current keyboard-focus state;
        /// AnyFocused is recomputed from it after every change, so it is true while at least one
        /// entry is true and false when the map is empty.
        /// </summary>
        private readonly Dictionary<FrameworkElement, bool> _focused = new Dictionary<FrameworkElement, bool>();

        /// <summary>
        /// Registers every dependency property and metadata override once per type, before any
        /// instance exists, which is why the static readonly fields are assigned here rather than
        /// at declaration.
        /// </summary>
        static L10nSLButton()
        {
            TextProperty = DependencyProperty.Register("Text",
                typeof(string),
                typeof(L10nSLButton),
                new FrameworkPropertyMetadata(string.Empty));

            // Alpha 0x00 makes this default fully transparent; the hover border below uses 0x66,
            // about 40% opaque black.
            ToggledBorderBrushProperty = DependencyProperty.Register("ToggledBorderBrush",
                typeof(Brush),
                typeof(L10nSLButton),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00))));

            HoverBorderBrushProperty = DependencyProperty.Register("HoverBorderBrush",
                typeof(Brush),
                typeof(L10nSLButton),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(0x66, 0x00, 0x00, 0x00))));

            ToggledBackgroundProperty = DependencyProperty.Register("ToggledBackground",
                typeof(Brush),
                typeof(L10nSLButton),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00))));

            ToggledProperty = DependencyProperty.Register("Toggled",
                typeof(bool),
                typeof(L10nSLButton),
                new FrameworkPropertyMetadata(false));

            TextSizeProperty = DependencyProperty.Register("TextSize",
                typeof(int), typeof(L10nSLButton),
                new FrameworkPropertyMetadata(15));

            DisabledForegroundProperty = DependencyProperty.Register("DisabledForeground",
                typeof(Brush),
                typeof(L10nSLButton),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(0x33, 0x00, 0x01, 0x00))));

            DisabledBackgroundProperty = DependencyProperty.Register("DisabledBackground",
                typeof(Brush),
                typeof(L10nSLButton),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xCC, 0xCC, 0xCD))));

            // Registered without metadata, so this and the next two properties default to their
            // type defaults: the first TextWrapping value, null and false.
            TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(L10nSLButton));

            L10nKeyProperty = DependencyProperty.Register("L10nKey", typeof(string), typeof(L10nSLButton));

            AnyFocusedProperty = DependencyProperty.Register("AnyFocused", typeof(bool), typeof(L10nSLButton));

            //set property defaults
            ForegroundFocusBrushProperty = DependencyProperty.Register("ForegroundFocusBrush", typeof(Brush), typeof(L10nSLButton), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.White)));

            FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(L10nSLButton), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x00, 0x7F, 0xC7))));

            // Makes WPF look up a theme style keyed on L10nSLButton instead of reusing the Button
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(L10nSLButton), new FrameworkPropertyMetadata(typeof(L10nSLButton)));

            BackgroundProperty.OverrideMetadata(typeof(L10nSLButton), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xCC, 0xCC, 0xCC))));

            ForegroundProperty.OverrideMetadata(typeof(L10nSLButton), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x02, 0x02, 0x02))));

            MinWidthProperty.OverrideMetadata(typeof(L10nSLButton), new FrameworkPropertyMetadata((double)120));

            TabIndexProperty.OverrideMetadata(typeof(L10nSLButton), new FrameworkPropertyMetadata(10));

            // Registered as attached so it can be set on any DependencyObject through
            // GetActionMatches and SetActionMatches; each change runs ActionMatches_Changed, which
            // moves the element between buttons' focus lists.
            ActionMatchesProperty = DependencyProperty.RegisterAttached("ActionMatches", typeof(L10nSLButton), typeof(L10nSLButton), new FrameworkPropertyMetadata(ActionMatches_Changed));
        }

        /// <summary>
        /// Created in OnInitialized and only used as a source of text for the Text binding set up
        /// on Loaded.
        /// </summary>
        private L10nTextBox _box;

        public static readonly DependencyProperty TextProperty;

        public string Text
        {
            set => SetValue(TextProperty, value);
            get => (string)GetValue(TextProperty);
        }

        public static readonly DependencyProperty ForegroundFocusBrushProperty;
        public Brush ForegroundFocusBrush
        {
            set => SetValue(ForegroundFocusBrushProperty, value);
            get => (Brush)GetValue(ForegroundFocusBrushProperty);
        }

        public static readonly DependencyProperty FocusBrushProperty;
        public Brush FocusBrush
        {
            set => SetValue(FocusBrushProperty, value);
            get => (Brush)GetValue(FocusBrushProperty);
        }

        public static readonly DependencyProperty ToggledBorderBrushProperty;
        public Brush ToggledBorderBrush
        {
            set => SetValue(ToggledBorderBrushProperty, value);
            get => (Brush)GetValue(ToggledBorderBrushProperty);
        }
        public static readonly DependencyProperty HoverBorderBrushProperty;
        public Brush HoverBorderBrush
        {
            set => SetValue(HoverBorderBrushProperty, value);
            get => (Brush)GetValue(HoverBorderBrushProperty);
        }

        public static readonly DependencyProperty ToggledBackgroundProperty;
        public Brush ToggledBackground
        {
            set => SetValue(ToggledBackgroundProperty, value);
            get => (Brush)GetValue(ToggledBackgroundProperty);
        }

        public static readonly DependencyProperty ToggledProperty;
        public bool Toggled
        {
            set => SetValue(ToggledProperty, value);
            get => (bool)GetValue(ToggledProperty);
        }

        public static readonly DependencyProperty TextSizeProperty;
        public int TextSize
        {
            set => SetValue(TextSizeProperty, value);
            get => (int)GetValue(TextSizeProperty);
        }

        public static readonly DependencyProperty DisabledForegroundProperty;
        public Brush DisabledForeground
        {
            set => SetValue(DisabledForegroundProperty, value);
            get => (Brush)GetValue(DisabledForegroundProperty);
        }

        public static readonly DependencyProperty DisabledBackgroundProperty;
        public Brush DisabledBackground
        {
            set => SetValue(DisabledBackgroundProperty, value);
            get => (Brush)GetValue(DisabledBackgroundProperty);
        }

        public static readonly DependencyProperty TextWrappingProperty;
        public TextWrapping TextWrapping
        {
            set => SetValue(TextWrappingProperty, value);
            get => (TextWrapping)GetValue(TextWrappingProperty);
        }

        public static readonly DependencyProperty L10nKeyProperty;
        public string L10nKey
        {
            set => SetValue(L10nKeyProperty, value);
            get => (string)GetValue(L10nKeyProperty);
        }

        public static readonly DependencyProperty AnyFocusedProperty;
        public bool AnyFocused
        {
            set => SetValue(AnyFocusedProperty, value);
            get => (bool)GetValue(AnyFocusedProperty);
        }

        public static readonly DependencyProperty ActionMatchesProperty;
        public L10nSLButton ActionMatches
        {
            set => SetValue(ActionMatchesProperty, value);
            get => (L10nSLButton)GetValue(ActionMatchesProperty);
        }

        public static L10nSLButton GetActionMatches(DependencyObject d)
        {
            return (L10nSLButton)d.GetValue(ActionMatchesProperty);
        }

        public static void SetActionMatches(DependencyObject d, L10nSLButton value)
        {
            d.SetValue(ActionMatchesProperty, value);
        }

        /// <summary>
        /// Subscribes to the element's focus and key events and stores its current focus state, so
        /// an element that already has focus makes AnyFocused true at once.
        /// </summary>
        private void AddToFocusList(FrameworkElement source)
        {
            source.IsKeyboardFocusedChanged += AttachedFocusChanged;
            source.PreviewKeyDown += CheckKeyDown;
            _focused[source] = source.IsKeyboardFocused;
            AnyFocused = _focused.Values.Any(v => v);

        }

        /// <summary>
        /// Detaches both handlers and drops the entry; removing an element that was never added
        /// only recomputes AnyFocused.
        /// </summary>
        private void RemoveFromFocusList(FrameworkElement source)
        {
            source.PreviewKeyDown -= CheckKeyDown;
            source.IsKeyboardFocusedChanged -= AttachedFocusChanged;
            _focused.Remove(source);
            AnyFocused = _focused.Values.Any(v => v);
        }

        /// <summary>
        /// e.NewValue carries the element's new IsKeyboardFocused value; senders that are not
        /// FrameworkElements are ignored.
        /// </summary>
        private void AttachedFocusChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement source = sender as FrameworkElement;
            if (source == null) return;
            _focused[source] = (bool)e.NewValue;
            AnyFocused = _focused.Values.Any(v => v);
        }

        /// <summary>
        /// Only an unmodified Return is redirected: Shift+Return or Ctrl+Return in a linked element
        /// passes through untouched.
        /// </summary>
        private void CheckKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // Marking the original press handled stops the linked element from processing it
                // further before the copy is raised on the button.
                e.Handled = true;

                // The copy keeps the original device, input source and timestamp; RoutedEvent must
                // be set before RaiseEvent, and Keyboard.KeyDownEvent makes the button's own
                // KeyDown handlers see the press.
                var args = ((KeyEventArgs)new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, Key.Return) { RoutedEvent = Keyboard.KeyDownEvent });
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Example: moving an element's ActionMatches from button A to button B calls
        /// A.RemoveFromFocusList and then B.AddToFocusList, so the element is tracked by one button
        /// at a time; setting it to null only detaches it from A.
        /// </summary>
        private static void ActionMatches_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as FrameworkElement;
            if (button == null) return;
            var oldBtn = e.OldValue as L10nSLButton;
            if (oldBtn != null) oldBtn.RemoveFromFocusList(button);
            var newBtn = e.NewValue as L10nSLButton;
            if (newBtn != null) newBtn.AddToFocusList(button);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            _box = new L10nTextBox {Visibility = Visibility.Hidden};
            // The box is added as a visual child but kept Hidden, so it is never drawn.
            AddVisualChild(_box);

            // Bindings are built when the button loads and rebuilt each time Loaded fires; each
            // SetBinding replaces the earlier binding on that property.
            Loaded += (object b, RoutedEventArgs c) =>
            {
                // OneWay: changes to the button's L10nKey reach the box, but nothing flows back.
                Binding modelBinding = new Binding
                {
                    Source = this,
                    Path = new PropertyPath(nameof(L10nKey)),
                    Mode = BindingMode.OneWay,

                };
                _box.SetBinding(L10nTextBox.L10nKeyProperty, modelBinding);

                // Once Text is bound to the box, a later direct assignment to Text replaces this
                // binding with a local value.
                Binding binding = new Binding
                {
                    Source = _box,
                    Path = new PropertyPath(nameof(_box.Text)),
                    Mode = BindingMode.OneWay
                };
                SetBinding(TextProperty, binding);
            };
        }
    }
}
