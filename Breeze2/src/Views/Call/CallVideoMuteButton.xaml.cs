/*
 * Wraps a single CircularButton and exposes its enabled state through its own IsEnabled dependency
 * property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using CyviVex.ECAPI.Enums;
using CyviVex.Controls.Buttons;

namespace Breeze2.Views.Call
{
    public partial class CallVideoMuteButton : UserControl
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            "IsEnabled",
            typeof(bool),
            typeof(CallVideoMuteButton));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public CallVideoMuteButton()
        {
            InitializeComponent();

            // The binding is made on Loaded and uses the default one-way mode, so IsEnabled
            // follows the inner button's IsEnabled rather than setting it.
            this.Loaded += (a, b) =>
            {
                Binding binding = new Binding
                {
                    Source = VideoMuteButton,
                    Path = new PropertyPath("IsEnabled"),
                    NotifyOnSourceUpdated = true
                };
                this.SetBinding(IsEnabledProperty, binding);
            };
        }
    }
}
