/*
 * Draws a spinning progress indicator whose Center is kept at half of Size, using integer
 * division. Center is set once when the control finishes initialising and again on every later
 * Size change. The storyboard named SpinnerStoryboard, found in the SpinnerImage element's
 * resources, runs only while the control is visible: it starts when IsVisible turns true and stops
 * when it turns false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyviVex.Controls
{
    public partial class Spinner
    {
        /// <summary>
        /// Size defaults to 20, and every change runs SizeChangedCallback, which keeps Center in
        /// step.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size", typeof(int), typeof(Spinner), new FrameworkPropertyMetadata { DefaultValue = 20, PropertyChangedCallback = SizeChangedCallback });

        /// <summary>
        /// Center is read-only from outside because it is registered through a key, so only this
        /// class and subclasses can write it, through the protected setter. Its default of 10
        /// equals half of Size's default of 20.
        /// </summary>
        private static readonly DependencyPropertyKey CenterPropertyKey = DependencyProperty.RegisterReadOnly(
            "Center", typeof(int), typeof(Spinner), new FrameworkPropertyMetadata(10));

        public static readonly DependencyProperty CenterProperty = CenterPropertyKey.DependencyProperty;

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(string), typeof(Spinner), new FrameworkPropertyMetadata { DefaultValue = "progress_ring" });

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource", typeof(ImageSource), typeof(Spinner));

        public Spinner()
        {
            InitializeComponent();
        }

        public int Size
        {
            get { return (int)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public int Center
        {
            get { return (int)GetValue(CenterProperty); }
            protected set { SetValue(CenterPropertyKey, value); }
        }

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Center is recomputed from Size once initialisation ends. When Size keeps its default, no
        /// change callback runs, and 20 / 2 gives the same 10 as Center's default.
        /// </summary>
        private void Spinner_Initialized(object sender, System.EventArgs e)
        {
            Center = Size / 2;
        }

        private void Spinner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Spinner control)) { return; }
            // FindResource throws if no resource with this key is found from SpinnerImage upward.
            var storyboard = (System.Windows.Media.Animation.Storyboard) control.SpinnerImage.FindResource("SpinnerStoryboard");
            if ((bool) e.NewValue)
            {
                storyboard.Begin();
            }
            else
            {
                storyboard.Stop();
            }
        }

        private static void SizeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Spinner control)) { return; }
            var size = (int) e.NewValue;
            // Integer division rounds an odd size down, so a Size of 25 gives a Center of 12.
            control.Center = size / 2;
        }
    }
}
