/*
 * A speed-test popup that never shrinks. It records the largest width and height it has seen and
 * pins itself to them. It focuses its close button whenever that button's visibility changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Account
{
    public partial class SpeedTestPopup : UserControl
    {
        private double _maxWidth = 0;
        private double _maxHeight = 0;
        public SpeedTestPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// For example, a width of 200 followed by 150 makes the second call set Width back to 200.
        /// A larger size raises the stored maximum instead. Height is handled the same way.
        /// </summary>
        private void SpeedTestRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_maxWidth > e.NewSize.Width)
            {
                this.Width = _maxWidth;
            }
            else
            {
                _maxWidth = e.NewSize.Width;
            }
            if (_maxHeight > e.NewSize.Height)
            {
                this.Height = _maxHeight;
            }
            else
            {
                _maxHeight = e.NewSize.Height;
            }
        }

        private void CloseButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This runs on both show and hide, because there is no IsVisible check here.
            this.CloseButton.Focus();
        }
    }
}
