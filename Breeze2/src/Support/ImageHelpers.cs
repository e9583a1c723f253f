/*
 * Helpers for loading and framing photos. GetOrientation reads the EXIF orientation tag.
 * RevertRectFromOrientation and OrientationSwitchesWidthAndHeight map a rectangle drawn on the
 * oriented picture back onto the stored pixels. LoadAndPossiblyDownscale decodes a file with its
 * longer side capped and reports the scale it applied, CropToRatio trims a bitmap about its centre
 * to a target aspect ratio, and Size reads the stored pixel dimensions.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using MetadataExtractor;
using Breeze2.Utils;
using CyviVex.Controls;
using Exceptions = Breeze2.Utils.Exceptions;
using CyviVex.Controls.L10n;

namespace Breeze2.Support
{
    public static class ImageHelpers
    {
        /// <summary>
        /// If the metadata can't be read, the error is logged and Default is returned, so the image is
        /// shown as stored.
        /// </summary>
        public static ExifOrientation GetOrientation(string path)
        {
            try
            {
                var ms = ImageMetadataReader.ReadMetadata(path);
                // A file without an IFD0 directory or an orientation tag yields a null
                // description, which is passed on to the converter.
                var meta = ms?.OfType<MetadataExtractor.Formats.Exif.ExifIfd0Directory>().FirstOrDefault();
                var value = meta?.GetDescription((int)MetadataExtractor.Formats.Exif.ExifDirectoryBase.TagOrientation);
                return StringToExifOrientationConverter.Convert(value);
            }
            catch (Exception e) when (e is ImageProcessingException || e is IOException || e is NotSupportedException)
            {
                Exceptions.PrintException(e, "Failed to read EXIF metadata for " + L10n.Sanitise(path));
                return ExifOrientation.Default;
            }
        }

        /// <summary>
        /// In the rotating cases, width and height pair with the rectangle's Y and X, so they are
        /// the image's dimensions before the axes switch. Rotate90 with width 400, height 300 and
        /// rect (10,20,30,40) gives (400-20-40, 10, 40, 30) = (340,10,40,30), with the size
        /// swapped.
        /// </summary>
        public static Int32Rect RevertRectFromOrientation(Int32Rect rect, int width, int height, ExifOrientation orientation)
        {
            switch (orientation)
            {
                // Flips mirror one axis only and keep the size.
                case ExifOrientation.FlipHorizontal:
                    return new Int32Rect(width - rect.X - rect.Width, rect.Y, rect.Width, rect.Height);
                case ExifOrientation.Rotate180:
                    return new Int32Rect(width - rect.X - rect.Width, height - rect.Y - rect.Height, rect.Width, rect.Height);
                case ExifOrientation.FlipVertical:
                    return new Int32Rect(rect.X, height - rect.Y - rect.Height, rect.Width, rect.Height);
                case ExifOrientation.Transpose:
                    return new Int32Rect(rect.Y, rect.X, rect.Height, rect.Width);
                case ExifOrientation.Rotate270:
                    return new Int32Rect(rect.Y, height - rect.X - rect.Width, rect.Height, rect.Width);
                case ExifOrientation.Transverse:
                    return new Int32Rect(width - rect.Y - rect.Height, height - rect.X - rect.Width, rect.Height, rect.Width);
                case ExifOrientation.Rotate90:
                    return new Int32Rect(width - rect.Y - rect.Height, rect.X, rect.Height, rect.Width);
            }
            // Default, and any value without a case, return the rectangle unchanged.
            return rect;
        }

        /// <summary>
        /// True for exactly the orientations whose cases above swap the rectangle's width and
        /// height.
        /// </summary>
        public static bool OrientationSwitchesWidthAndHeight(ExifOrientation orientation)
        {
            switch (orientation)
            {
                case ExifOrientation.Rotate90:
                case ExifOrientation.Rotate270:
                case ExifOrientation.Transpose:
                case ExifOrientation.Transverse:
                    return true;
            }
            return false;
        }

        public static BitmapImage LoadAndPossiblyDownscale(string path, int maxSize, out double sf)
        {
            BitmapFrame frame = null;
            // The first pass only reads the pixel size of frame 0; the file is opened again
            // because the BitmapImage needs its own stream.
            using (var stream = File.OpenRead(path))
            {
                var decoder = BitmapDecoder.Create(
                    stream,
                    BitmapCreateOptions.IgnoreColorProfile,
                    BitmapCacheOption.Default);
                frame = decoder.Frames[0];
            }

            using (var stream = File.OpenRead(path))
            {
                var myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.StreamSource = stream;
                // OnLoad decodes the whole image during EndInit, so the stream can be closed on
                // return.
                myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                // Only the longer side is limited, and square images take the height branch; WPF
                // keeps the aspect ratio when only one decode dimension is set. A 4000x3000 image
                // with maxSize 1000 decodes at 1000 wide, so sf is 0.25; an image already within
                // maxSize keeps its size, and sf is 1.
                if (frame.PixelWidth > frame.PixelHeight)
                {
                    myBitmapImage.DecodePixelWidth = Math.Min(maxSize, frame.PixelWidth);
                    sf = (double)myBitmapImage.DecodePixelWidth / frame.PixelWidth;
                }
                else
                {
                    myBitmapImage.DecodePixelHeight = Math.Min(maxSize, frame.PixelHeight);
                    sf = (double)myBitmapImage.DecodePixelHeight / frame.PixelHeight;
                }
                myBitmapImage.EndInit();
                return myBitmapImage;
            }
        }

        public static BitmapSource CropToRatio(BitmapSource src, int targetWidth, int targetHeight)
        {
            if (src == null)
            {
                return null;
            }
            // Cross-multiplying compares aspect ratios without division: the source is wider than
            // the target when targetHeight times width exceeds targetWidth times height.
            var targetRatioByX = targetHeight * src.PixelWidth;
            var targetRatioByY = targetWidth * src.PixelHeight;
            if (targetRatioByX == targetRatioByY)
            {
                return src;
            }

            // When the source is taller than the target, the full width is kept and the height is
            // trimmed equally from top and bottom, rounding down.
            if (targetRatioByY > targetRatioByX)
            {
                var imageHeight = (targetRatioByX / targetWidth);
                var cropOffset = (src.PixelHeight - imageHeight) / 2;
                return new CroppedBitmap(src,
                    new Int32Rect(0, cropOffset, src.PixelWidth, imageHeight));
            }

            // When the source is wider, a 400x300 image cut to a 1:1 target gets width 300/1 = 300
            // and offset (400-300)/2 = 50, so the crop is (50,0,300,300).
            var imageWidth = (targetRatioByY) / targetHeight;
            var cropOffsetX = (src.PixelWidth - imageWidth) / 2;
            return new CroppedBitmap(src,
                new Int32Rect(cropOffsetX, 0, imageWidth, src.PixelHeight));
        }
        
        /// <summary>
        /// The dimensions are the stored pixels of frame 0, before any EXIF orientation is applied.
        /// </summary>
        public static Size Size(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var decoder = BitmapDecoder.Create(
                    stream,
                    BitmapCreateOptions.IgnoreColorProfile,
                    BitmapCacheOption.Default);
                var frame = decoder.Frames[0];
                return new Size(frame.PixelWidth, frame.PixelHeight);
            }
        }
    }
}
