/*
 * One cell of an activation-code entry, identified by Index. Once loaded, it gets an automation ID
 * containing its index and binds Text to the DataContext's ActivationCode through
 * StringIndexConverter with Index as the parameter. Editing is bound to the cell's own CaretIndex
 * compared with Index through EqualityConverter. Every value read here comes from Index as it
 * stands when Loaded fires.
 */
using CyviVex.Controls;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;

namespace Breeze2.Views.Login
{
    public partial class PastaCodeBox
    {
        /// <summary>
        /// Shows "1" until the Loaded binding replaces the default.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(PastaCodeBox), new FrameworkPropertyMetadata("1"));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static DependencyProperty EditingProperty = DependencyProperty.Register("Editing", typeof(bool), typeof(PastaCodeBox), new FrameworkPropertyMetadata(false));

        public bool Editing
        {
            get { return (bool)GetValue(EditingProperty); }
            set { SetValue(EditingProperty, value); }
        }

        /// <summary>
        /// Must be set before Loaded; it is read only there, so later changes update neither the
        /// automation ID nor the converter parameters.
        /// </summary>
        public static DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(PastaCodeBox), new FrameworkPropertyMetadata());
        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public static DependencyProperty CaretIndexProperty = DependencyProperty.Register("CaretIndex", typeof(int), typeof(PastaCodeBox), new FrameworkPropertyMetadata());
        /// <summary>
        /// Feeds Editing only through the binding below, compared against Index.
        /// </summary>
        public int CaretIndex
        {
            get { return (int)GetValue(CaretIndexProperty); }
            set { SetValue(CaretIndexProperty, value); }
        }

        public static DependencyProperty CodeBoxFocusedProperty = DependencyProperty.Register("CodeBoxFocused", typeof(bool), typeof(PastaCodeBox), new FrameworkPropertyMetadata());

        public bool CodeBoxFocused
        {
            get { return (bool)GetValue(CodeBoxFocusedProperty); }
            set { SetValue(CodeBoxFocusedProperty, value); }
        }

        public PastaCodeBox()
        {
            InitializeComponent();
            // Loaded can fire again when the box re-enters the tree; each time the bindings are
            // replaced with new ones built from the current Index.
            Loaded += (a, b) =>
                {
                    // With Index 3 the automation ID becomes "PastaCodeEntry3".
                    AutomationProperties.SetAutomationId(this, $"PastaCodeEntry{Index}");
                    // No Source is set, so ActivationCode resolves against the cell's DataContext.
                    var binding = new Binding
                    {
                        Path = new PropertyPath("ActivationCode"),
                        Converter = new StringIndexConverter(),
                        ConverterParameter = Index
                    };
                    SetBinding(TextProperty, binding);

                    // Source = this makes the binding read this control's CaretIndex instead of a
                    // DataContext property.
                    var editBinding = new Binding
                    {
                        Source = this,
                        Path = new PropertyPath("CaretIndex"),
                        Converter = new EqualityConverter(),
                        ConverterParameter = Index
                    };
                    SetBinding(EditingProperty, editBinding);
                };
        }
    }
}
