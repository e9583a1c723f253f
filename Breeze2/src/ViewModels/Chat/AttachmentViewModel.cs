/*
 * Wraps a local file picked for sending in a chat. The constructor opens a read stream on the
 * file, takes its name and MIME type from the path, and for the four supported image types reads
 * the EXIF orientation and tries to build a downscaled preview. When the file is not an image or
 * the preview fails, it falls back to the file's associated shell icon. PreparePreview clears Icon
 * and PrepareIcon clears Preview, so at most one of them ends up set. Dispose closes the stream
 * and deletes the file when it was marked RemoveIfUnsent and AttachmentWasSent is still false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MimeTypes;
using Serilog;

using Breeze2.Support;
using Breeze2.Utils;

using CyviVex.Controls;

// ReSharper disable once CheckNamespace

namespace Breeze2.ViewModels.Chat
{
    public class AttachmentViewModel : ViewModel, IDisposable
    {
        public AttachmentViewModel(string path, bool removeIfUnsent = false)
        {
            Path = path;
            // A null or empty path returns here, leaving FileStream, FileName and MimeType null
            // and RemoveIfUnsent false, so Dispose will never delete anything.
            if(string.IsNullOrEmpty(path)) return;

            try
            {
                // FileShare.ReadWrite lets other handles keep reading and writing the file while
                // this stream is open. If the open fails, the error is logged and construction
                // goes on, so a preview or icon is still attempted from Path.
                FileStream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch(Exception e)
            {
                Log.Warning("Failed to open attachment: " + e.Message);
                FileStream = null;
            }

            RemoveIfUnsent = removeIfUnsent;

            FileName = System.IO.Path.GetFileName(Path);
            var extension = System.IO.Path.GetExtension(Path);
            // The lookup uses only the extension; IsImage requires the result to match one of the
            // listed strings exactly.
            MimeType = MimeTypeMap.GetMimeType(extension);
            if(IsImage)
            {
                // Orientation has to be known before PreparePreview, which uses it to decide
                // whether to swap the width and height.
                ExifOrientation = ImageHelpers.GetOrientation(Path);
            }

            // Short-circuit evaluation means PreparePreview only runs for images; non-images go
            // straight to PrepareIcon.
            bool previewSuccess = IsImage && PreparePreview();

            if(!previewSuccess)
            {
                PrepareIcon();
            }
        }

        private FileStream _fileStream;
        public FileStream FileStream
        {
            get => _fileStream;
            set { if(Equals(_fileStream, value)) return; _fileStream = value; Changed(); }
        }

        // If this is an image we supply both this and the image itself separately
        private ExifOrientation _exifOrientation;
        public ExifOrientation ExifOrientation
        {
            get => _exifOrientation;
            private set { if(_exifOrientation == value) return; _exifOrientation = value; Changed(); }
        }

        public bool RemoveIfUnsent { get; }

        private const int MaxPreviewSize = 120;

        /// <summary>
        /// Fits the longer side to MaxPreviewSize and scales the other side with integer division.
        /// For example, 1000x500 gives 120x60, and 500x1000 gives 60x120. The divisor is always the
        /// larger side, so a single zero side yields 0 rather than dividing by zero.
        /// </summary>
        private void SetPreviewSize(int width, int height)
        {
            // Downsample now to save memory on potentially huge numbers of attachments
            if(width == height)
            {
                PreviewWidth = PreviewHeight = MaxPreviewSize;
            }
            else if(width > height)
            {
                PreviewWidth = MaxPreviewSize;
                PreviewHeight = (MaxPreviewSize * height) / width;
            }
            else
            {
                PreviewHeight = MaxPreviewSize;
                PreviewWidth = (MaxPreviewSize * width) / height;
            }
        }

        private bool PreparePreview()
        {
            Icon = null;
            try
            {
                double _;
                Preview = ImageHelpers.LoadAndPossiblyDownscale(Path, 400, out _);

                var sizeBench = ImageHelpers.Size(Path);

                // When OrientationSwitchesWidthAndHeight is true, the stored sides are swapped. A
                // file stored as 3000x4000 then gets Width 4000 and Height 3000, matching the
                // image as it is displayed.
                Width = (int)(ImageHelpers.OrientationSwitchesWidthAndHeight(ExifOrientation) ? sizeBench.Height : sizeBench.Width);
                Height = (int)(ImageHelpers.OrientationSwitchesWidthAndHeight(ExifOrientation) ? sizeBench.Width : sizeBench.Height);

                SetPreviewSize(Width, Height);

                // MetadataSane and ShowPreview become true only on this success path. Any
                // exception above returns false, and the constructor then calls PrepareIcon, which
                // also discards a Preview that had already been loaded.
                MetadataSane = true;

                ShowPreview = true;
                return true;
            }
            catch(Exception e)
            {
                Exceptions.PrintException(e, "Failed to create preview");
            }
            return false;
        }

        private void PrepareIcon()
        {
            Preview = null;
            try
            {
                // The GDI icon is disposed once its handle has been copied into a WPF
                // BitmapSource. Only the three exception types below are caught.
                using(var associatedIcon = System.Drawing.Icon.ExtractAssociatedIcon(Path))
                {
                    Icon = Imaging.CreateBitmapSourceFromHIcon(associatedIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
            }
            catch(UriFormatException)
            {
                Log.Information("Unable to parse URI for attachment icon (WSL mount?)");
                Icon = null;
            }
            catch(ArgumentException)
            {
                Log.Information("Invalid path from which to prepare attachment icon (network mount?)");
                Icon = null;
            }
            catch(FileNotFoundException)
            {
                Log.Information("Attachment file not found; no icon available");
                Icon = null;
            }
        }

        public string Path { get; }
        public string FileName { get; }

        private BitmapSource _preview;
        public BitmapSource Preview
        {
            get => _preview;
            private set
            {
                if(Equals(_preview, value)) return;
                _preview = value;
                Changed();
            }
        }

        // Should only be set when Preview is null
        private ImageSource _icon;
        public ImageSource Icon
        {
            get => _icon;
            private set
            {
                if(Equals(_icon, value)) return;
                _icon = value;
                Changed();
            }
        }

        public string MimeType { get; }

        private int _width;
        // in pixels
        public int Width
        {
            get => _width;
            private set { if(_width == value) return; _width = value; Changed(); }
        }

        private int _height;
        // in pixels
        public int Height
        {
            get => _height;
            private set { if(_height == value) return; _height = value; Changed(); }
        }

        private int _previewWidth;
        public int PreviewWidth
        {
            get => _previewWidth;
            private set { if(_previewWidth == value) return; _previewWidth = value; Changed(); }
        }

        private int _previewHeight;
        public int PreviewHeight
        {
            get => _previewHeight;
            private set { if(_previewHeight == value) return; _previewHeight = value; Changed(); }
        }

        /// <summary>
        /// Uses an exact, case-sensitive match of MimeType against _supportedMimeTypes, so a null
        /// MimeType gives false.
        /// </summary>
        public bool IsImage => _supportedMimeTypes.Contains(MimeType);
        public string TitleL10nKey => IsImage ? "attachments_sendImage_title" : "attachments_sendFile_title";

        private bool _metadataSane;
        public bool MetadataSane
        {
            get => _metadataSane;
            private set { if(_metadataSane == value) return; _metadataSane = value; Changed(); }
        }

        private bool _showPreview;
        public bool ShowPreview
        {
            get => _showPreview;
            private set { if(_showPreview == value) return; _showPreview = value; Changed(); }
        }

        private bool _attachmentWasSent;

        /// <summary>
        /// Set from outside this class; it decides in Dispose whether a RemoveIfUnsent file is
        /// kept.
        /// </summary>
        public bool AttachmentWasSent
        {
            get => _attachmentWasSent;
            set { if(_attachmentWasSent == value) return; _attachmentWasSent = value; Changed(); }
        }

        private static readonly List<string> _supportedMimeTypes =
            new List<string>
            {
                "image/bmp",
                "image/gif",
                "image/jpeg",
                "image/png",
            }
        ;

        // implementation of IDisposable
        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // To detect redundant calls
        private bool _disposed;

        /// <summary>
        /// A second call throws instead of being ignored. When disposing is false, only the flag is
        /// set.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if(_disposed)
            {
                throw new InvalidOperationException("double dispose");
            }
            _disposed = true;

            if(disposing)
            {
                // The stream is closed first because a handle opened without FileShare.Delete
                // would make File.Delete fail.
                FileStream?.Close();
                // Deletion happens only for files marked for removal that were never sent. A
                // failed delete is logged and not rethrown.
                if(!AttachmentWasSent && RemoveIfUnsent)
                {
                    try { File.Delete(Path); }
                    catch(Exception e) { Log.Warning("Failed to remove temporary file: " + e.Message); }
                }
            }
        }

        #endregion
    }
}
