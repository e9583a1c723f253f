/*
 * Builds the quoted preview shown for a message being replied to, from an ImMessage and an
 * optional sender. The constructor copies the index, takes the sender's name (the localized "you"
 * label for the user's own messages) and avatar colour, then branches on the message type.
 * Attachments get a short localized line built from their caption or file name; image attachments
 * also load a downscaled thumbnail and EXIF orientation from their local path. Plaintext messages
 * use their text directly, and any other type leaves Message null.
 */
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using Breeze2.ViewModels.Chat.HTML;

using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

using System;
using System.IO;
using System.Windows.Media.Imaging;

using Breeze2.Support;

namespace Breeze2.ViewModels.Chat
{
    using CyviVex.Controls;

    public class MessageReplyViewModel : ViewModel
    {
        public MessageReplyViewModel(ImMessage msg, ImMember sender)
        {
            Index = msg.Index;

            if(sender != null)
            {
                // Messages sent by the current user are labelled with the localized "you" string
                // instead of the user's own name.
                OriginalSenderName = sender.Flags.HasFlag(ImMemberFlags.Self) ?
                                        L10niseDirectly("you_label") :
                                        sender.Name;
                // A sender without an avatar leaves the colour null.
                OriginalSenderColour = sender.Avatar?.Colour;
            }

            var attachmentMsg = msg as AttachmentMessage;

            // NB - only attachments have the details we need
            if(attachmentMsg != null)
            {
                // A null file name becomes an empty string, which makes HaveAttachment false. The
                // caption text, when non-empty, takes precedence over the file name in the preview
                // line.
                FileName = attachmentMsg.FileName ?? "";
                string fileOrImageReplyPreview = !string.IsNullOrEmpty(attachmentMsg.String) ? attachmentMsg.String : FileName;
                // A null MimeType counts as non-image; any type starting with "image" uses the
                // image wording.
                if(attachmentMsg.MimeType?.StartsWith("image") ?? false)
                {
                    Message = L10niseDirectly("messages_interst_attachment_image_short", fileOrImageReplyPreview);
                    if(!string.IsNullOrEmpty(attachmentMsg.Path))
                    {
                        // Path holds a URI string, which is converted to an absolute local file
                        // path before loading.
                        var path = CefHTMLShim.AbsolutePathFromUri(new Uri(attachmentMsg.Path));
                        // GetImagePreview returns null on failure, which leaves HaveImagePreview
                        // false; the orientation is still read.
                        AttachmentImagePreview = GetImagePreview(path);
                        ExifOrientation = ImageHelpers.GetOrientation(path);
                    }
                }
                else
                    Message = L10niseDirectly("messages_interst_attachment_file_short", fileOrImageReplyPreview);                
            }
            // Plaintext messages
            else if(msg is PlaintextMessage plaintextMsg)
            {
                Message = plaintextMsg.String;
            }
           
        }

        /// <summary>
        /// Loads a downscaled bitmap, or logs the exception and returns null so the reply still
        /// shows without a thumbnail.
        /// </summary>
        public BitmapSource GetImagePreview(string path)
        {
            try
            {
                double _;
                BitmapSource preview = ImageHelpers.LoadAndPossiblyDownscale(path, 400, out _);
                return preview;
            }
            catch(Exception e)
            {
                Exceptions.PrintException(e, "Failed to create reply preview");
            }
            return null;
        }

        private int _index;
        public int Index
        {
            get => _index;
            private set
            {
                if(_index == value) return;
                _index = value; Changed();
            }
        }

        private string _message;
        public string Message
        {
            get => _message;
            private set
            {
                if(string.Equals(_message, value, StringComparison.Ordinal)) return;
                _message = value;
                Changed();
            }
        }

        private string _originalSenderName;
        public string OriginalSenderName
        {
            get => _originalSenderName;
            private set
            {
                if(string.Equals(_originalSenderName, value, StringComparison.Ordinal)) return;
                _originalSenderName = value;
                Changed(); }
        }

        private uint? _originalSenderColour;
        public uint? OriginalSenderColour
        {
            get => _originalSenderColour;
            private set
            {
                if(OriginalSenderColour == value) return;
                _originalSenderColour = value;
                Changed();
            }
        }

        private string _fileName;
        public string FileName
        {
            get => _fileName;
            private set
            {
                if(string.Equals(_fileName, value, StringComparison.Ordinal)) return;
                _fileName = value;
                // HaveAttachment is derived from FileName, so it is notified as well.
                Changed(nameof(HaveAttachment));
                Changed();
            }
        }

        public bool HaveAttachment => !string.IsNullOrEmpty(FileName);

        private BitmapSource _attachmentImagePreview;
        public BitmapSource AttachmentImagePreview
        {
            get => _attachmentImagePreview;
            // HaveImagePreview is notified together with the preview it depends on.
            private set { if(Equals(_attachmentImagePreview, value)) return; _attachmentImagePreview = value; Changed(nameof(HaveImagePreview)); Changed(); }
        }

        public bool HaveImagePreview => AttachmentImagePreview != null;

        private ExifOrientation _exifOrientation;
        public ExifOrientation ExifOrientation {
            get => _exifOrientation;
            private set
            {
                if(_exifOrientation == value) return;
                _exifOrientation = value; Changed();
            }
        }
    }
}
