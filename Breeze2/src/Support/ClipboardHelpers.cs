using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using Breeze2.ViewModels.Chat;
using CyviVex.Controls;
using Serilog;
using System.IO;
using System.Runtime.InteropServices;

namespace Breeze2.Support
{
    class ClipboardHelpers
    {
        public static void SetFile(string file)
        {
            var col = new StringCollection();
            col.Add(file);
            ClipboardWrapper(() => Clipboard.SetFileDropList(col));
        }

        public static void SetText(string text) => ClipboardWrapper(() => Clipboard.SetText(text));

        // Clipboard methods are notoriously flaky under windows when contended
        // You can have all sorts of explosions if the other process sets something which your prograsm doesn't understand
        // Solution is just to try again if it fails (once)
        private static void ClipboardWrapper(Action action, int retries = 1)
        {
            try
            {
                action.Invoke();
            } catch (Exception e)
            {
                Log.Warning(String.Format("Could not copy to clipboard (clipboard in use?): {0}", e));
                if (retries > 0)
                {
                    ClipboardWrapper(action, retries = retries - 1);
                }
            }
        }

        /// <summary>
        /// Paste into a prompt box that may accept attachments
        /// </summary>
        /// <param name="vm">The bound ActionViewModel for the promptbox</param>
        /// <param name="promptBox">The RichPromptBox that is being pasted into</param>
        /// <returns>true if we've handled the paste, false if the default handler should be used</returns>
		public static async Task<bool> HandleAttachmentPaste(ActionViewModel vm, PromptBox promptBox)
        {
            try
            {
                return await HandleAttachmentPasteImpl(vm, promptBox);
            } 
            catch (COMException e)
            {
                Log.Warning(String.Format("Could not paste from clipboard (clipboard in use?): {0}", e));
                return false;
            }
        }

        public static async Task<bool> HandleAttachmentPasteImpl(ActionViewModel vm, PromptBox promptBox)
        {
            System.Windows.IDataObject dataObject = Clipboard.GetDataObject();

            // A list of files may be in the clipboard. We can make an attachment of the
            // first file.
            if (Clipboard.ContainsFileDropList()) {
                var files = Clipboard.GetFileDropList();
                if (files != null && files.Count > 0 && File.Exists(files[0])) {
                    vm.AttachmentViewModel = new AttachmentViewModel(files[0], false);
                    return true;
                }
            }

            // Otherwise text may be in the clipboard, use the default paste
            if (Clipboard.ContainsText())
            {
                promptBox.Paste();
                return true;
            }

            // Finally the clipboard may hold image data
            if (Clipboard.ContainsImage())
            {
                // WPF's Clipboard.GetImage isn't that good. If the image was a screenshot it will produce an inverted
                // image, so we get the image through the non-WPF method from Windows.Forms.Clipboard.
                //
                // The exception is that clipboard images from browsers are in PNG format, which Windows.Forms doesn't
                // understand.

                if (dataObject.GetDataPresent("PNG"))
                {
                    using (var ms = dataObject.GetData("PNG") as MemoryStream)
                    {
                        if (ms != null)
                        {
                            using (var i = System.Drawing.Image.FromStream(ms))
                            {
                                await vm.CreateAttachment(i);
                                return true;
                            }
                        }
                    }
                }

                var formsDataObj = System.Windows.Forms.Clipboard.GetDataObject();
                if (formsDataObj.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
                {
                    using (var bitmap = (System.Drawing.Bitmap)formsDataObj.GetData(System.Windows.Forms.DataFormats.Bitmap))
                    {
                        if (bitmap != null)
                        {
                            await vm.CreateAttachment(bitmap);
                            return true;
                        }
                    }
                }

                BitmapSource img = Clipboard.GetImage();
                if (img != null)
                {
                    // Create an attachment from the image.
                    await vm.CreateAttachment(img);
                    return true;
                }
            }

            return false;
        }
    }
}
