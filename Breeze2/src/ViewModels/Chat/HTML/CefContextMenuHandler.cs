/*
 * Replaces Chromium's native right-click menu in a CefSharp chat view with the browser's WPF
 * ContextMenu, filled with localised items whose commands capture the conversation, message index,
 * file path or text they act on. NewMessageContextMenu fills and opens the menu at given
 * coordinates. NewAttachmentContextMenu only fills it, and RunContextMenu, called by CEF on a
 * right-click, adds link or selected-text items only while the menu is still empty and then opens
 * it. The single menu and the cached _lastX are shared state: Opened consumes _lastX to shift the
 * menu by its width, and Closed empties the items and placement so the next fill starts fresh.
 */
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.Views.Chat;
using Microsoft.Win32;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.Controls;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls.Primitives;
using CefSharp.Wpf;
using CefSharp;
using System.Diagnostics;

namespace Breeze2.ViewModels.Chat.HTML
{
    /*
     * Custom Context Menu handler for CEF - displays the right click menus within the
     * chat app.
     */
    public class CefContextMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// Used only to download attachments that have no local file.
        /// </summary>
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IActionReceiver _actionReceiver;
        private readonly CefHTMLMessageView _view;

        /// <summary>
        /// Holds the x passed to NewMessageContextMenu until the next Opened event, which reads it
        /// and resets it to null; while it is null, Opened rescales the menu instead of moving it.
        /// </summary>
        private double? _lastX;

        public CefContextMenuHandler(IEcapiClient client, IActionReceiver actionReceiver, CefHTMLMessageView view)
        {
            _ecapiChatInterface = new EcapiChatInterface(client);
            _actionReceiver = actionReceiver;
            _view = view;

            // These handlers attach to the menu the browser has at construction, so that menu must
            // already exist; a null ContextMenu would throw here.
            _view.Browser.ContextMenu.Opened += ContextMenuOpened;
            _view.Browser.ContextMenu.Closed += ContextMenuClosed;
        }

        #region View Building
        /// <summary>
        /// Items are appended, so they appear in the order the fill methods call Add; the icon is
        /// set only when an icon name is given.
        /// </summary>
        private static void Add(ContextMenu menu, string key, ICommand onClick, string iconName = null)
        {
            var item = new MenuItem { Header = CyviVex.Controls.L10n.L10n.L10niseDirectly(key), Command = onClick };

            if (!string.IsNullOrEmpty(iconName))
            {
                item.Icon = StringToImageResourceConverter.Convert(iconName);
            }

            menu.Items.Add(item);
        }

        private static bool IsLink(IContextMenuParams p)
        {
            // Both the CEF link flag and a non-empty unfiltered URL are required; a link without
            // that URL is treated like plain text, so only a text selection can produce a menu.
            return (p.TypeFlags & ContextMenuType.Link) != 0 && !string.IsNullOrEmpty(p.UnfilteredLinkUrl);
        }

        #endregion

        #region Actions

        private ICommand CopyTextToClipboard(string msg) => new BasicCommand(_ =>
        {
            Log.Debug("Copied some text to clipboard");
            ClipboardHelpers.SetText(msg);
        });

        private ICommand DownloadMessage(string convId, long index) => new AsyncCommand(async _ =>
        {
            await _ecapiChatInterface.DownloadAttachment(convId, index);
        });

        private ICommand ForwardMessage(string convId, long index) => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new ForwardMessageAction { SrcConvId = convId, Index = index });
        });

        private ICommand SafeOpenFile(string path) => new AsyncCommand(async _ =>
        {
            await ProcessSpawner.OpenAttachment(path);
        });

        private ICommand CopyFileToClipboard(string path) => new BasicCommand(_ =>
        {
            // An undecodable attachment path reaches here as null, and nothing is copied.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            ClipboardHelpers.SetFile(path);
        });

        private ICommand OpenLink(string url) => new AsyncCommand(async _ =>
        {
            await ProcessSpawner.OpenLink("chatview context click", url, false, false);
        });

        /// <summary>
        /// The dialog proposes the attachment's own name in the user's Personal folder, with the
        /// default extension taken from it, e.g. "report.pdf" gives ".pdf". Because the dialog
        /// already confirms overwrites, the copy below passes true to overwrite.
        /// </summary>
        private ICommand SaveFileAs(string path, string filename) => new BasicCommand(_ =>
        {
            var dialog = new SaveFileDialog
            {
                FileName = filename,
                DefaultExt = Path.GetExtension(filename),
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                OverwritePrompt = true
            };

            if (dialog.ShowDialog() == true)
            {
                try
                {
                    File.Copy(path, dialog.FileName, true);
                }
                catch (Exception e) when (e is UnauthorizedAccessException || e is PathTooLongException || e is DirectoryNotFoundException || e is IOException || e is NotSupportedException || e is ArgumentException)
                {
                    Exceptions.PrintException(e, "File copy failed");
                    return;
                }

                // Try to unset read-only flag, which happens if the file is from cache returned by the files service.
                try
                {
                    // Kept in its own try so that a failure to change attributes is only logged
                    // and the completed copy stays in place.
                    var oldAttributes = File.GetAttributes(dialog.FileName);
                    if (oldAttributes.HasFlag(FileAttributes.ReadOnly))
                    {
                        File.SetAttributes(dialog.FileName, oldAttributes & ~FileAttributes.ReadOnly);
                    }
                }
                catch (Exception e)
                {
                    Exceptions.PrintException(e, "File unset ReadOnly failed");
                }
            }
            else
            {
                Log.Error("dialog.ShowDialog failed");
            }
        });
        #endregion

        /// <summary>
        /// Turns an attachment URL on the app's own scheme and authority into a full Windows path,
        /// and returns null for empty input or any other scheme or authority. A string that is not
        /// an absolute URI makes the Uri constructor throw rather than return null. Example:
        /// AbsolutePath "/C:/Users/a%20b.txt" becomes "C:/Users/a b.txt" after the substring and
        /// unescaping, and GetFullPath gives "C:\Users\a b.txt".
        /// </summary>
        public static string DecodeAttachmentPath(string attachmentPath)
        {
            if (string.IsNullOrEmpty(attachmentPath))
            {
                return null;
            }

            var uri = new Uri(attachmentPath);
            if (!CefSchemeHandlerFactory.SchemeHasHandler(uri.Scheme) || CefSchemeHandlerFactory.Authority != uri.Authority)
            {
                return null;
            }

            // Need to skip beyond the / in the URL - the absolute path isn't what we want
            string escaped = uri.AbsolutePath.Substring(1);
            // Unescape it - now we have the Windows path
            string unescaped = Uri.UnescapeDataString(escaped);
            // Call the windows path handler so that we get a nice path
            return Path.GetFullPath(unescaped);
        }

        #region Menu Filling
        /// <summary>
        /// Download and forward never appear together: an attachment with no decodable local path
        /// gets download, otherwise a plaintext message gets forward, but only when signed in. Copy
        /// is then added for any plaintext message with non-empty text.
        /// </summary>
        private void FillMenuForMessage(ContextMenu menu, string convId, ImMessage message)
        {
            var mess = message as PlaintextMessage;
            // Counts as not signed in when the current application is not an App.
            var signedIn = (Application.Current as App)?.Controller.SignedIn ?? false;
            var attachmentMess = message as AttachmentMessage;

            if (attachmentMess != null && DecodeAttachmentPath(attachmentMess.Path) == null)
            {
                Add(menu, "download_button", DownloadMessage(convId, attachmentMess.Index), "cloud_download");
            }
            else if (mess != null && signedIn)
            {
                Add(menu, "messages_forward_button", ForwardMessage(convId, mess.Index), "forward");
            }

            if (!string.IsNullOrEmpty(mess?.String))
            {
                Add(menu, "menu_copyMessage", CopyTextToClipboard(mess.String), "copy");
            }
        }

        /// <summary>
        /// A message that is not an attachment adds nothing. An attachment without a path can only
        /// be downloaded, and this download item has no icon.
        /// </summary>
        private void FillMenuForAttachment(ContextMenu menu, string convId, ImMessage message)
        {
            var attachmentMess = message as AttachmentMessage;
            if (attachmentMess == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(attachmentMess.Path))
            {
                Add(menu, "download_button", DownloadMessage(convId, attachmentMess.Index));
                return;
            }

            // This can still be null when the path isn't on the app's scheme. The open, copy and
            // save commands then receive null, and each of them copies or opens nothing.
            var path = DecodeAttachmentPath(attachmentMess.Path);
            Add(menu, "menu_open", SafeOpenFile(path));
            Add(menu, "menu_copy", CopyFileToClipboard(path));
            Add(menu, "menu_saveAs", SaveFileAs(path, attachmentMess.FileName));
        }

        private void FillMenuForLink(ContextMenu menu, string copyUrl, string linkUrl)
        {
            // The copied address is the unfiltered URL passed through RemoveMailTo, while opening
            // uses CEF's filtered LinkUrl; each item is added only when its own string is
            // non-empty.
            copyUrl = copyUrl.RemoveMailTo();
            if (!string.IsNullOrEmpty(linkUrl))
            {
                Add(menu, "menu_open", OpenLink(linkUrl));
            }

            if (!string.IsNullOrEmpty(copyUrl))
            {
                Add(menu, "menu_copyAddress", CopyTextToClipboard(copyUrl));
            }
        }

        private void FillMenuForDefault(ContextMenu menu, string text)
        {
            Add(menu, "menu_copy", CopyTextToClipboard(text));
        }
        #endregion

        /// <summary>
        /// A menu opened through NewMessageContextMenu is moved using the cached x, because its
        /// ActualWidth is known only once it is open. Any other opening rescales the DPI decorator
        /// in the menu template instead.
        /// </summary>
        private void ContextMenuOpened(object sender, EventArgs args)
        {
            var menu = sender as ContextMenu;
            if (menu == null)
            {
                return;
            }

            // Use the cached Mouse X position if we have it
            if (_lastX != null)
            {
                var x = _lastX ?? 0.0D;
                var zoom = DPIDecorator.GetDPIForVisual(_view)?.Value.M11 ?? 1.0D;
                // Example: x = 300, ActualWidth = 120 and a horizontal scale of 1.5 give an offset
                // of 300 - 80 = 220; a scale of 0 is treated as 1 to avoid dividing by zero.
                menu.HorizontalOffset = x - (menu.ActualWidth / (zoom != 0D ? zoom : 1));
                _lastX = null;
            }
            else
            {
                // Refresh the scaling of the menu
                // This is so that we do the main work which requires calculations once, not once for every new menu.
                if (!(menu.Template.FindName("DPIDecorator", menu) is DPIDecorator container))
                {
                    return;
                }
                container.Scale();
            }
        }

        private void ContextMenuClosed(object sender, EventArgs args)
        {
            var menu = sender as ContextMenu;
            if (menu == null)
            {
                return;
            }

            // Clearing the placement values restores their defaults, so a later menu opened by CEF
            // is not placed at a previous message's relative point.
            menu.Items.Clear();
            menu.ClearValue(ContextMenu.HorizontalOffsetProperty);
            menu.ClearValue(ContextMenu.VerticalOffsetProperty);
            menu.ClearValue(ContextMenu.PlacementProperty);
            menu.ClearValue(ContextMenu.PlacementTargetProperty);
        }

        /// <summary>
        /// x and y are relative to the view, because the placement target is the view and the mode
        /// is RelativePoint.
        /// </summary>
        public void NewMessageContextMenu(int x, int y, string convId, ImMessage message)
        {
            // Set up the context menu - the parameters were created in JavaScript
            var menu = _view?.Browser?.ContextMenu;
            if (menu == null)
            {
                return;
            }

            menu.Items.Clear();

            // Cache our x value - we need to move the width of the menu across.
            _lastX = x;

            menu.PlacementTarget = _view;
            menu.Placement = PlacementMode.RelativePoint;
            menu.VerticalOffset = y;
            // This offset is temporary; Opened replaces it once the menu width is known.
            menu.HorizontalOffset = x;

            FillMenuForMessage(menu, convId, message);

            menu.IsOpen = true;
        }

        /// <summary>
        /// Fills the menu but does not open it. Because the items are left in place, a
        /// RunContextMenu call that follows sees a non-empty menu and shows these attachment items
        /// instead of link or text items.
        /// </summary>
        public void NewAttachmentContextMenu(string convId, ImMessage message)
        {
            // Set up the context menu
            var menu = _view?.Browser?.ContextMenu;
            if (menu == null)
            {
                return;
            }

            menu.Items.Clear();
            FillMenuForAttachment(menu, convId, message);
        }

        #region CEF methods
        /// <summary>
        /// Left empty, so CEF's menu model is not changed, and returning false from
        /// OnContextMenuCommand means no command is handled here.
        /// </summary>
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
        }

        public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
        }

        /// <summary>
        /// Returning true tells CefSharp that the menu is shown here, so no native menu appears.
        /// Returning false for any browser that is not the WPF ChromiumWebBrowser leaves CEF's
        /// default handling in place.
        /// </summary>
        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            // We only work with the CefSharp ChromiumWebBrowser, so check it's the correct
            // type, and the casting works.
            if (!(chromiumWebBrowser is ChromiumWebBrowser wb))
            {
                return false;
            }

            // Cache a suitable context menu type.
            var isLink = IsLink(parameters);
            // These are required as the IContextMenuParams parameter isn't on the right thread.
            var selectedText = (string)parameters.SelectionText.Clone();
            var copyUrl = (string)parameters.UnfilteredLinkUrl.Clone();
            var linkUrl = (string)parameters.LinkUrl.Clone();
            // Invoke runs synchronously on the UI thread, so the menu is filled and the callback
            // is hooked before this method returns true.
            wb.Dispatcher.Invoke(() =>
            {
                var menu = wb.ContextMenu;
                if (menu == null)
                {
                    return;
                }

                // A non-empty menu was already filled, for example by NewAttachmentContextMenu,
                // and is shown unchanged.
                if (menu.Items.Count == 0)
                {
                    if (isLink)
                    {
                        FillMenuForLink(menu, copyUrl, linkUrl);
                    }
                    else if (!string.IsNullOrEmpty(selectedText))
                    {
                        FillMenuForDefault(menu, selectedText);
                    }
                }

                if (callback != null)
                {
                    // Cancel the callback once the menu closes.
                    RoutedEventHandler disposeCallback = null;
                    // The handler removes itself on its first run, so each callback is cancelled
                    // at most once and handlers do not pile up over repeated openings.
                    disposeCallback = (s, e) =>
                    {
                        menu.Closed -= disposeCallback;
                        if (!callback.IsDisposed)
                        {
                            callback.Cancel();
                        }
                    };

                    menu.Closed += disposeCallback;
                }

                // The menu opens only when at least one item was added, e.g. a right-click on
                // plain unselected text shows nothing.
                menu.IsOpen = menu.Items.Count > 0;
            });

            return true;
        }
        #endregion
    }
}
