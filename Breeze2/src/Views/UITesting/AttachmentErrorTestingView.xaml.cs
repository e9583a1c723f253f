/*
 * Test screen whose Loaded handler binds the IsChecked of the two override radio buttons to
 * OverrideStatus on the data context, passing each button's own Content to EqualityConverter.
 */
using CyviVex.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Breeze2.Views.UITesting
{
    public partial class AttachmentErrorTestingView : UserControl
    {
        public AttachmentErrorTestingView()
        {
            InitializeComponent();

            Loaded += (a, b) =>
            {
                // Make sure this gets updated when we change the state on the above test control
                var fx = new List<FrameworkElement>
                {
                    Override1,
                    Override2
                };

                // Every listed element must be a RadioButton, or the cast in this loop throws.
                foreach (RadioButton item in fx)
                {
                    // No Source is given, so the path resolves against each button's DataContext.
                    item.SetBinding(ToggleButton.IsCheckedProperty, new Binding() { Path = new PropertyPath("OverrideStatus"), Converter = new EqualityConverter(), ConverterParameter = item.Content });
                }
            };
        }
    }
}
