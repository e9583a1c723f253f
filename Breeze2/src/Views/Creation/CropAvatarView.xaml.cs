/*
 * Lets the user pan an avatar image by dragging it with the left mouse button. Mouse down records
 * the start point and captures the mouse, so moves and the release are still delivered when the
 * pointer leaves the image. Each move sends the offset since the previous event to the
 * CropAvatarViewModel's MoveCommand and then resets the reference point. Mouse up ends the drag
 * and releases capture.
 */
namespace Breeze2.Views.Creation
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ViewModels.Creation;

    /// <summary>
    /// Interaction logic for CropAvatarView.xaml
    /// </summary>
    public partial class CropAvatarView : UserControl
    {
        /// <summary>
        /// Last pointer position in the image's coordinates during a drag; null when no drag is in
        /// progress.
        /// </summary>
        private Point? _dragStart = null;

        public CropAvatarView()
        {
            this.InitializeComponent();
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            CropAvatarViewModel viewmodel;
            if (e.LeftButton == MouseButtonState.Pressed &&
                this._dragStart != null &&
                (viewmodel = this.DataContext as CropAvatarViewModel) != null)
            {
                UIElement element = (UIElement)sender;
                Point currentPoint = e.GetPosition(element);
                // Point minus nullable Point gives a nullable Vector holding only the step since
                // the last event. Example: start (10,10), then moves to (15,12) and (18,12) send
                // (5,2) and then (3,0).
                viewmodel.MoveCommand.Execute(currentPoint - this._dragStart);
                // Resetting the reference point makes each delta incremental rather than
                // cumulative from the press.
                this._dragStart = currentPoint;
                e.Handled = true;
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                UIElement element = (UIElement)sender;
                this._dragStart = e.GetPosition(element);
                element.CaptureMouse();
            }
        }

        /// <summary>
        /// Runs for any button release and ends the drag unconditionally.
        /// </summary>
        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this._dragStart = null;
            UIElement element = (UIElement)sender;
            element.ReleaseMouseCapture();
        }
    }
}
