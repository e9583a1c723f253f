/*
 * Describes one selectable wallpaper entry. Each instance takes the next number from a static
 * counter, and a non-empty source name is loaded from the application's embedded background
 * resources and cut to a small centred thumbnail. Selected raises a change notification for
 * binding.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Breeze2.ViewModels.Account {
    public class Wallpaper : ViewModel {
        private static int _enumerator;

        public Wallpaper(string source) {
            // The counter is shared by every instance, including those with an empty source.
            EnumValue = _enumerator++;
            Path = source;


            if (!string.IsNullOrEmpty(source)) {
                var uri = "pack://application:,,,/CyviVex;component/Resources/background/" + source;
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(uri);
                image.EndInit();

                Source = CropImage(image);
            }
        }

        /// <summary>
        /// Takes a centred 100 by 100 area, or the full extent on an axis shorter than 100; width
        /// 300 and height 200 give the area (100, 50, 100, 100), and width 80 gives x 0 and width
        /// 80.
        /// </summary>
        private BitmapSource CropImage(BitmapImage image) {
            var cropWidth = 100;
            var offsetWidth = (image.Width - 100) / 2;
            if (offsetWidth < 0) {
                offsetWidth = 0;
                cropWidth = (int)image.Width;
            }

            var cropHeight = 100;
            var offsetHeight = (image.Height - 100) / 2;
            if (offsetHeight < 0) {
                offsetHeight = 0;
                cropHeight = (int)image.Height;
            }

            var cropArea = new Int32Rect((int)offsetWidth, (int)offsetHeight, cropWidth, cropHeight);
            return new CroppedBitmap(image, cropArea);
        }

        public int EnumValue { get; }
        public ImageSource Source { get; }
        public string Path { get; }

        private bool _selected;

        public bool Selected {
            get {
                return _selected;
            }

            set {
                if (_selected == value) return;
                _selected = value;
                Changed("Selected");
            }
        }
    }
}
