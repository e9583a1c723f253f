/*
 * Lays out an icon named by a string beside two arbitrary content objects, TopChild and
 * BottomChild. When either is set to a FrameworkElement, Child_Changed gives it a NameScopeHelper
 * scope tied to this view, binds its DataContext one-way to this view's, and drops that scope once
 * the child's Initialized event fires. A replaced child loses its scope and handler; values that
 * aren't elements get none of this.
 */
using CyviVex.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Breeze2.Views.Conference
{
    public partial class ConferenceIconnedInfoView : UserControl
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string), typeof(ConferenceIconnedInfoView), new FrameworkPropertyMetadata("emoji"));
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty TopChildProperty = DependencyProperty.Register("TopChild", typeof(object), typeof(ConferenceIconnedInfoView), new FrameworkPropertyMetadata(new PropertyChangedCallback(Child_Changed)));
        public object TopChild
        {
            get => GetValue(TopChildProperty);
            set => SetValue(TopChildProperty, value);
        }

        public static readonly DependencyProperty BottomChildProperty = DependencyProperty.Register("BottomChild", typeof(object), typeof(ConferenceIconnedInfoView), new FrameworkPropertyMetadata(new PropertyChangedCallback(Child_Changed)));
        public object BottomChild
        {
            get => GetValue(BottomChildProperty);
            set => SetValue(BottomChildProperty, value);
        }

        public ConferenceIconnedInfoView()
        {
            InitializeComponent();
        }
        private static void Child_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // We need to make sure that x:Name usage from the XAML of the child is allowed but doesn't conflict with things unintentionally.

            if (e.OldValue is FrameworkElement oldFX)
            {
                // Unhooking here means a removed child that finishes initializing later never
                // reaches Child_Initialized.
                NameScope.SetNameScope(oldFX, null);
                oldFX.Initialized -= Child_Initialized;
            }

            if (e.NewValue is FrameworkElement newFX)
            {
                NameScope.SetNameScope(newFX, new NameScopeHelper(d));
                newFX.Initialized += Child_Initialized;

                // Pass the datacontext along
                var binding = new Binding() { Source = d, Path = new PropertyPath(nameof(DataContext)), Mode = BindingMode.OneWay };
                // Follows this view's DataContext one-way, so changes made on the child never flow
                // back.
                newFX.SetBinding(DataContextProperty, binding);
            }
        }

        private static void Child_Initialized(object sender, System.EventArgs e)
        {
            // Detaches itself first so it runs at most once per child; a child already initialized
            // when assigned never raises Initialized, so its scope stays until it is replaced.
            if (sender is FrameworkElement fx)
            {
                // Just free that namespace.
                fx.Initialized -= Child_Initialized;
                NameScope.SetNameScope(fx, null);
            }
        }
    }
}
