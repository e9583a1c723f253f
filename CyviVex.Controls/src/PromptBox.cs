/*
 * A search-style text box built on WatermarkTextBox. Most of its dependency properties only carry
 * values, while the code handles clearing and drag routing. Escape clears the text when
 * EscapeClears is true, and so does the template's PART_ClearHost button, which OnApplyTemplate
 * hooks each time a template is applied. When OverrideDragHandlers is true, the TextBox's own drag
 * handling is bypassed: preview drag events get no base handling, and bubbling drag events are
 * re-raised on the visual parent.
 */
namespace CyviVex.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public class PromptBox : WatermarkTextBox
    {
        /// <summary>
        /// Registered without metadata, so it defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowClearButtonProperty =
            DependencyProperty.Register(
                "ShowClearButton",
                typeof(bool),
                typeof(PromptBox));

        public static readonly DependencyProperty ClearSearchContentProperty =
            DependencyProperty.Register(
                "ClearSearchContent",
                typeof(ImageSource),
                typeof(PromptBox),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty EmptySearchContentProperty =
            DependencyProperty.Register(
                "EmptySearchContent",
                typeof(ImageSource),
                typeof(PromptBox),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// This and the other properties registered without a change callback run no code in this
        /// class when set.
        /// </summary>
        public static readonly DependencyProperty IsExtraHeightProperty =
            DependencyProperty.Register(
                "IsExtraHeight",
                typeof(bool),
                typeof(PromptBox),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty OverrideDragHandlersProperty =
            DependencyProperty.Register(
                "OverrideDragHandlers",
                typeof(bool),
                typeof(PromptBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so Escape clears the text unless a caller turns this off.
        /// </summary>
        public static readonly DependencyProperty EscapeClearsProperty =
            DependencyProperty.Register(
                "EscapeClears",
                typeof(bool),
                typeof(PromptBox),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Defaults to the shared Brushes.Transparent instance.
        /// </summary>
        public static readonly DependencyProperty UnfocusedBackgroundProperty =
            DependencyProperty.Register(
                "UnfocusedBackground",
                typeof(Brush),
                typeof(PromptBox),
                new FrameworkPropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty ClearSearchAutomationIdProperty =
            DependencyProperty.Register(
                "ClearSearchAutomationId",
                typeof(string),
                typeof(PromptBox));

        /// <summary>
        /// The default brush is created once when the class loads and is the same instance for
        /// every PromptBox that does not set its own.
        /// </summary>
        public static readonly DependencyProperty FocusedBorderBrushProperty =
            DependencyProperty.Register(
                "FocusedBorderBrush",
                typeof(Brush),
                typeof(PromptBox),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 127, 199))));

        public static readonly DependencyProperty ErrorConditionProperty =
            DependencyProperty.Register(
                "ErrorCondition",
                typeof(bool),
                typeof(PromptBox),
                new FrameworkPropertyMetadata(false));

        public bool ShowClearButton
        {
            get { return (bool)GetValue(ShowClearButtonProperty); }
            set { SetValue(ShowClearButtonProperty, value); }
        }

        public ImageSource ClearSearchContent
        {
            get { return (ImageSource)GetValue(ClearSearchContentProperty); }
            set { SetValue(ClearSearchContentProperty, value); }
        }

        public ImageSource EmptySearchContent
        {
            get { return (ImageSource)GetValue(EmptySearchContentProperty); }
            set { SetValue(EmptySearchContentProperty, value); }
        }

        public bool OverrideDragHandlers
        {
            get { return (bool)GetValue(OverrideDragHandlersProperty); }
            set { SetValue(OverrideDragHandlersProperty, value); }
        }

        public bool IsExtraHeight
        {
            get { return (bool)GetValue(IsExtraHeightProperty); }
            set { SetValue(IsExtraHeightProperty, value); }
        }

        public bool EscapeClears
        {
            get { return (bool)GetValue(EscapeClearsProperty); }
            set { SetValue(EscapeClearsProperty, value); }
        }

        public Brush UnfocusedBackground
        {
            get { return (Brush)GetValue(UnfocusedBackgroundProperty); }
            set { SetValue(UnfocusedBackgroundProperty, value); }
        }

        public string ClearSearchAutomationId
        {
            get { return (string)GetValue(ClearSearchAutomationIdProperty); }
            set { SetValue(ClearSearchAutomationIdProperty, value); }
        }

        public Brush FocusedBorderBrush
        {
            get { return (Brush)GetValue(FocusedBorderBrushProperty); }
            set { SetValue(FocusedBorderBrushProperty, value); }
        }

        public bool ErrorCondition
        {
            get { return (bool)GetValue(ErrorConditionProperty); }
            set { SetValue(ErrorConditionProperty, value); }
        }

        static PromptBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PromptBox),
                new FrameworkPropertyMetadata(typeof(PromptBox)));
        }

        /// <summary>
        /// The template's clear button, kept so its Click handler can be removed when a new
        /// template replaces it.
        /// </summary>
        private Button _clearButton;

        /// <summary>
        /// Passes the same event arguments to the direct visual parent with RaiseEvent, so the drag
        /// is raised again starting at the parent. When the parent is not a UIElement, nothing is
        /// raised.
        /// </summary>
        private void DeferDragEvent(DragEventArgs e)
        {
            var parent = VisualTreeHelper.GetParent(this) as UIElement;

            if (parent != null)
            {
                parent.RaiseEvent(e);
            }
        }

        /// <summary>
        /// With OverrideDragHandlers false, each bubbling drag override just runs the base
        /// handling. When it is true, the base is skipped and the event goes to DeferDragEvent.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            if (!OverrideDragHandlers)
            {
                base.OnDragEnter(e);
            }
            else
            {
                DeferDragEvent(e);
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (!OverrideDragHandlers)
            {
                base.OnDragOver(e);
            }
            else
            {
                DeferDragEvent(e);
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            if (!OverrideDragHandlers)
            {
                base.OnDragLeave(e);
            }
            else
            {
                DeferDragEvent(e);
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            if (!OverrideDragHandlers)
            {
                base.OnDrop(e);
            }
            else
            {
                DeferDragEvent(e);
            }
        }

        /// <summary>
        /// The preview overrides only skip the base when OverrideDragHandlers is true. They
        /// re-raise nothing and leave that to the bubbling overrides.
        /// </summary>
        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            if (!OverrideDragHandlers)
            {
                base.OnPreviewDragEnter(e);
            }
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            if (!OverrideDragHandlers)
            {
                base.OnPreviewDragOver(e);
            }
        }

        protected override void OnPreviewDragLeave(DragEventArgs e)
        {
            if (!OverrideDragHandlers)
            {
                base.OnPreviewDragLeave(e);
            }
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            if (!OverrideDragHandlers)
            {
                base.OnPreviewDrop(e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Handling Escape here keeps the base class from processing it. Any other key, or
            // Escape with EscapeClears false, goes to the base.
            if (e.Key == Key.Escape && EscapeClears)
            {
                Text = string.Empty;
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        public override void OnApplyTemplate()
        {
            // The base template is applied first, so GetTemplateChild can see the new template's
            // parts.
            base.OnApplyTemplate();

            // If we already have a clear host then release the event
            if (_clearButton != null)
            {
                _clearButton.Click -= HandleClearClick;
            }

            // A template without a Button named PART_ClearHost leaves _clearButton null, so only
            // Escape can clear. Unhooking first means a reapplied template neither leaves a
            // handler on the old button nor hooks one twice.
            _clearButton = GetTemplateChild("PART_ClearHost") as Button;

            // Re-grab a reference and hook the event
            if (_clearButton != null)
            {
                _clearButton.Click += HandleClearClick;
            }
        }

        /// <summary>
        /// Its EventArgs parameter accepts the RoutedEventArgs of Click, so the method can be
        /// attached as a RoutedEventHandler.
        /// </summary>
        private void HandleClearClick(object sender, EventArgs args)
        {
            Text = string.Empty;
        }
    }
}
