/*
 * Bridges JavaScript running in a CefSharp browser to the desktop app. Script calls the public
 * methods, which either marshal work onto the view's WPF dispatcher, post actions to the action
 * receiver, or forward raw JSON requests to an ECAPI transport. Methods that take resolve/reject
 * callbacks wrap their work in Promisify, so script gets a promise-style outcome with either a
 * value or the exception text. The transport can arrive after construction: requests wait on a
 * TaskCompletionSource that SetTransport completes with the first non-null transport.
 * L10niseMessage turns a serialized interstitial message and the conversation member list into
 * localized text, returned as a JSON string array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.Views.Chat;
using CefSharp;
using Newtonsoft.Json;
using Serilog;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Converters;
using CyviVex.ECAPI.Enums;
using CyviVex.NamedPipes;
using CyviVex.Notifications;

namespace Breeze2.ViewModels.Chat.HTML
{
    public class CefHTMLShim 
    {
        private readonly IActionReceiver _actionReceiver;
        /// <summary>
        /// When true, Ocr returns immediately; DisableOCR sets it together with the view's own
        /// flag.
        /// </summary>
        private bool _disableOCR = false;
        private bool _isCallWindow;
        /// <summary>
        /// Built only by the IsCallWindow setter, so until that setter runs, log lines begin with
        /// just ": ".
        /// </summary>
        private string LogPrefix;
        /// <summary>
        /// Completed at most once; DoRequest awaits it, so requests from script made before a
        /// transport exists wait instead of failing.
        /// </summary>
        private readonly TaskCompletionSource<IEcapiTransport> _transportTCS = new TaskCompletionSource<IEcapiTransport>();
        /// <summary>
        /// Used by DoL10niseMessage to deserialize the payload into its concrete message subclass,
        /// which the as-casts there rely on.
        /// </summary>
        private readonly JsonConverter _messageConverter = new MessageConverter();

        /// <summary>
        /// Runs the action, then calls resolve with no arguments; any exception from either step
        /// goes to reject as its ToString text. If resolve is already disposed, the action is
        /// skipped and neither callback is called.
        /// </summary>
        private static async Task Promisify(IJavascriptCallback resolve, IJavascriptCallback reject
                                             , Func<Task> action)
        {
            try
            {
                if (!resolve.IsDisposed) await action();
                if (!resolve.IsDisposed && resolve.CanExecute) await resolve.ExecuteAsync();
            }
            catch (Exception e)
            {
                if (!reject.IsDisposed && reject.CanExecute) await reject.ExecuteAsync(e.ToString());
            }
        }

        /// <summary>
        /// Same flow as the untyped overload, but the action's result is handed to resolve. If
        /// resolve was disposed before the action ran, result stays default and resolve is not
        /// called.
        /// </summary>
        private static async Task Promisify<T>(IJavascriptCallback resolve, IJavascriptCallback reject
                                             , Func<Task<T>> action)
        {
            try
            {
                T result = default(T);
                if (!resolve.IsDisposed) result = await action();
                if (!resolve.IsDisposed && resolve.CanExecute) await resolve.ExecuteAsync(result);
            }
            catch (Exception e)
            {
                if (!reject.IsDisposed && reject.CanExecute) await reject.ExecuteAsync(e.ToString());
            }
        }
        
        // For entering when creating chat window
        public bool IsCallWindow {
            get { return _isCallWindow; }
            // The prefix follows the flag and the instance number: instance 3 as a call window
            // logs as "CEFcall-3", otherwise "CEF-3".
            set {
                _isCallWindow = value;
                LogPrefix = $"CEF{(value ? "call" : "")}-{_thisN}";
            }
        }

        public void Init() {
            Log("shim initialised");
            
            // Invoke runs synchronously on the UI thread, so the call from script returns only
            // after the view has recorded the startup requirement.
            View.Dispatcher.Invoke(() => { View.StartupEvent(CefStartupRequirement.JSCalledInit, true); });
        }

        public void Log(string s) {
            Serilog.Log.Information($"{LogPrefix}: {s}");
        }

        public CefHTMLMessageView View { get; }
        public CefContextMenuHandler ContextMenuHandler { get; }

        private static int _n = 0;
        /// <summary>
        /// Each instance takes the current counter value and then bumps it, giving the number used
        /// in LogPrefix.
        /// </summary>
        private readonly int _thisN = _n++;

        public CefHTMLShim(IEcapiTransport transport, IActionReceiver actionReceiver, CefHTMLMessageView view, CefContextMenuHandler handler)
        {
            View = view;
            ContextMenuHandler = handler;
            _actionReceiver = actionReceiver;
            // A null transport is ignored here, so requests wait until a later SetTransport call
            // supplies one.
            SetTransport(transport);
        }

        public void SetTransport(IEcapiTransport transport)
        {
            // A null transport is ignored, and once the task is complete later calls do nothing.
            // This keeps the first non-null transport and avoids SetResult throwing on a second
            // completion.
            if (transport!=null && !_transportTCS.Task.IsCompleted)
            {
                _transportTCS.SetResult(transport);
            }
        }

        public void DisableOCR(bool disable)
        {
            _disableOCR = View.DisableOCRs = disable;
        }

        public async void Ocr(string reason)
        {
            if (_disableOCR) return;
            
            // Only the first line of the reason is logged and wrapped; "x\ny" becomes "x".
            var r = reason.Split('\n')[0];
            Serilog.Log.Error("Cef aborting (JS): " + r);
            // Posts an OcrAction that carries the browser and waits for calls to end; the
            // exception text is prefixed with "JS: ".
            await _actionReceiver.Post(new OcrAction
            {
                WaitForCallsEnded = true,
                Ocr = new ApplicationException("JS: " + r),
                Arg = View.Browser
            });
        }

        public void ClearNotifications(string convId)
        {
            // The queued operation is not awaited, so control returns to script immediately.
            View.Dispatcher.InvokeAsync( async () => // Needs to not fire now, but whenever the new conv loads afterwards
            {
                await _actionReceiver.Post(new ToastAction() { Hide = Bread.GetHideDetails(Groups.Messages, convId) });
            });
        }

        public void SetupMessageContextMenu(double x, double y, string convId, string rawMsg)
        {
            // The message is parsed on the calling thread before marshaling, and the coordinates
            // are truncated to whole pixels.
            var msg = MessageConverter.FromString(rawMsg);
            View.Dispatcher.Invoke(() => ContextMenuHandler.NewMessageContextMenu((int)x, (int)y, convId, msg));
        }

        public void SetupAttachmentContextMenu(string convId, string rawMsg)
        {
            var msg = MessageConverter.FromString(rawMsg);
            View.Dispatcher.Invoke(() => ContextMenuHandler.NewAttachmentContextMenu(convId, msg));
        }

        public async void Request(string json, IJavascriptCallback resolve, IJavascriptCallback reject)
        {
            await Promisify(resolve, reject, () => DoRequest(json));
        }

        private async Task<string> DoRequest(string json)
        {
            // Blocks here until SetTransport has supplied a transport.
            var transport = await _transportTCS.Task;

            // The log prefix is passed along so the transport's log lines identify which browser
            // window sent the request.
            return await transport.CefRequest(LogPrefix, json);
        }

        public async void ReplyToMessage(string convId, string rawMsg, IJavascriptCallback resolve, IJavascriptCallback reject)
        {
            var msg = MessageConverter.FromString(rawMsg);
            await Promisify(resolve, reject, () =>  DoReplyToMessage(convId, msg));
        }

        private async Task DoReplyToMessage(string convId, ImMessage msg)
        {
            // InvokeAsync<Task> yields the inner task. The first await obtains that task and the
            // second waits for the post to finish, so focus moves to the prompt box only after the
            // reply action has been handled.
            await await View.Dispatcher.InvokeAsync<Task>(async () =>
            {
                await _actionReceiver.Post(new MessageReplyAction() { ConvId = convId, Message = msg });
                View.ActionView?.MessagePromptBox?.Focus();
            });
        }

        public async void L10niseMessage(string payload, string members, IJavascriptCallback resolve, IJavascriptCallback reject)
        {
            await Promisify(resolve, reject, () => DoL10niseMessage(payload, members));
        }

        /// <summary>
        /// Returns a JSON array holding one localized string, or two strings (text and link) for
        /// call messages that produce a link.
        /// </summary>
        private async Task<string> DoL10niseMessage(string payload, string mbrs) 
        {
            // Deserialize entire conversation member list, payload.
            var members = JsonConvert.DeserializeObject<List<ImMemberBase>>(mbrs);
            var m = JsonConvert.DeserializeObject<ImMessage>(payload, _messageConverter);

            var fbevent = "blah";

            switch (m.Type)
            {
                case ImMessageType.TitleChanged:
                case ImMessageType.MemberJoined:
                case ImMessageType.MemberLeft:
                case ImMessageType.MemberAdded:
                case ImMessageType.MemberRemoved:
                case ImMessageType.MakingPublic:
                case ImMessageType.NewUserJoinedOrg:
                case ImMessageType.MakingPrivate:
                case ImMessageType.GuestSignedIn:
                case ImMessageType.AvatarChanged:
                case ImMessageType.AlreadySignedUp:
                case ImMessageType.MeetNow:
                {
                    // Subject and object are matched to members by Index; a missing member is
                    // passed to the renderer as null.
                    var mi = m as MemberInterstitialMessage;
                    var subject = members.FirstOrDefault(mbr => mbr.Index == mi.SubjectId);
                    var obj = members.FirstOrDefault(mbr => mbr.Index == mi.ObjectId);
                    fbevent = InterstitialRenderer.Render(mi, subject, obj);
                    break;
                }
                case ImMessageType.ConversationCommittedOld:
                case ImMessageType.ConversationCommitted:
                    {
                        var mi = m as MemberInterstitialMessage;
                        var key = "messages_interst_groupCreated";
                        var title = mi.Title ?? String.Empty;
                        var creator = members.FirstOrDefault(mbr => mbr.Index == mi.SubjectId);
                        // An unknown creator counts as not self.
                        var selfCreator = (creator?.IsSelf) ?? false;
                        var selfThere = members.Any(mbr => mbr.IsSelf);
                        // Everyone except self and the creator, ordered by Index and reduced to
                        // names. The query is deferred and is enumerated again by each Count and
                        // AddRange call.
                        var others = members.Where(mbr => !mbr.IsSelf && (mbr != creator)).OrderBy(mbr => mbr.Index)
                                             .Select(mbr => mbr.Name);
                        var count = others.Count();
                        var renderKey = string.Empty;

                        // Argument order depends on the branch. When self created the group it is
                        // the title first. Otherwise it is the creator name, then the title,
                        // followed by either a count or the listed names.
                        var args = new List<object>();
                        
                        // Because "you created group 'xx'" doesn't make sense.
                        if (selfCreator)
                        {
                            // With self as creator: no others gives "_you"; 3 others gives
                            // "_you_added_3" plus the three names; 8 others gives "_you_added_n"
                            // with 8.
                            args.Add(title);

                            if (count == 0)
                            {
                                renderKey = $"{key}_you";
                            }
                            else if (count > 6)
                            {
                                renderKey = $"{key}_you_added_n";
                                args.Add(count);
                            }
                            else
                            {
                                renderKey = $"{key}_you_added_{count}";
                                args.AddRange(others);
                            }
                        }
                        else
                        {
                            args.Add(creator?.Name ?? string.Empty);
                            args.Add(title);

                            // Over six others switches to the counted form, which also covers the
                            // case where self is present, adding one for self since self is not part of count.
                            if (count > 6) // "you, x, y, z, and 3 more" is better than "you, x, y, z"
                            {
                                renderKey = $"{key}_added_n";
                                // Example: 7 others with self present gives "_added_n" with 8;
                                // without self it gives 7.
                                args.Add(selfThere ? count + 1 : count);
                            }
                            else if (selfThere)
                            {
                                // Example: creator Ann, self present, and others Bob and Cy give
                                // "_added_you_2" with args [Ann, title, Bob, Cy].
                                if (count == 0)
                                {
                                    renderKey = $"{key}_added_you";
                                }
                                else if (count > 5)
                                {
                                    renderKey = $"{key}_added_n";
                                    args.Add(count+1);
                                }
                                else
                                {
                                    renderKey = $"{key}_added_you_{count}";
                                    args.AddRange(others);
                                }
                            }
                            else // don't include self    from the list of other people.
                            {
                                // Without self, up to six others are named directly, e.g. 4 others
                                // give "_added_4"; with none, the bare key is used.
                                if (count == 0)
                                {
                                    renderKey = key;
                                }
                                else
                                {
                                    renderKey = $"{key}_added_{count}";
                                    args.AddRange(others);
                                }
                            }
                        }

                        fbevent = L10n.L10niseArrayDirectly(renderKey, args.ToArray());
                    }
                    break;
                case ImMessageType.DuologueStart:
                {
                    var id = (m as DuologueStartMessage)?.ObjectId;
                    // If no member matches the object id, or the message is not a
                    // DuologueStartMessage, the name passed for localization is null.
                    var other = members.Where(mbr => mbr.Index == id).Select(mbr=> mbr.Name).FirstOrDefault();
                    fbevent = L10n.L10niseDirectly("messages_interst_duologue_start", other);
                    break;
                }
                case ImMessageType.Call:
                {
                    var ci = m as CallInterstitialMessage;
                    var subject = members.FirstOrDefault(mbr => mbr.Index == ci.SubjectId);
                    // Render also reports a link through the out parameter; a non-empty link
                    // produces a two-element array instead of the usual one.
                    fbevent = InterstitialRenderer.Render(ci, subject, ci.Subject, ci.Object, ci.OriginalTarget, out var link);
                    if (!string.IsNullOrEmpty(link))
                        return JsonConvert.SerializeObject(new string[] { fbevent, link});
                    break;
                }
                case ImMessageType.MakingAdminOnlyBroadcast:
                    fbevent = L10n.L10niseDirectly("messages_interst_groupBroadcastOn");
                    break;
                case ImMessageType.RemovingAdminOnlyBroadcast:
                    fbevent = L10n.L10niseDirectly("messages_interst_groupBroadcastOff");
                    break;

                case ImMessageType.Dummy:
                case ImMessageType.String:
                    // These types render as an empty string.
                    fbevent = "";
                    break;
                case ImMessageType.MeetingChatCommitted:
                    fbevent = L10n.L10niseDirectly("call_inMeetingChatWarning");
                    break;
                default:
                    // Any type not listed above falls back to the unsupported-message text.
                    fbevent = L10n.L10niseDirectly("messages_interst_unsupportedMessage_desktop");
                    break;
            }

            // Every path except the call-with-link case returns a one-element array.
            return JsonConvert.SerializeObject(new string[] { fbevent });
        }

        public async void L10nLookup(string key, IJavascriptCallback resolve, IJavascriptCallback reject)
        {
            await Promisify(resolve, reject, () => DoL10nLookup(key));
        }

        private async Task<string> DoL10nLookup(string key)
        {
            // The lookup itself is synchronous; the async method only wraps its result in a task
            // for Promisify.
            return L10n.L10niseDirectly(key);
        }

        public static string AbsolutePathFromUri(Uri uri)
        {
            // chop the leading /, as it messes with path processing    
            return Path.GetFullPath(uri.LocalPath.Substring(1));
        }

        public async void AttachmentOpen(string path, IJavascriptCallback resolve, IJavascriptCallback reject)
        {
            await Promisify(resolve, reject, () => DoAttachmentOpen(path));
        }

        public async Task<bool> DoAttachmentOpen(string path)
        {
            string absPath;
            try
            {
                var uri = new Uri(path);
                absPath = AbsolutePathFromUri(uri);
            }
            catch (Exception e)
            {
                e.PrintException($"AbsolutePathFromUri failed");
                // A path that cannot be parsed or resolved is logged and resolves true.
                return true;
            }

            // returns 2 if there is no handler for the file, which matches the value to display an error dialogue.

            var result = await ProcessSpawner.OpenAttachment(absPath);
            // Resolves false only when the spawner returns 2 (no handler); any other code resolves
            // true.
            return result != 2;
        }

        public async void GenericAttachmentError(string convId, int index, IJavascriptCallback resolve, IJavascriptCallback reject)
        {
            await Promisify(resolve, reject, () => ShowGenericAttachmentError(convId, index));
        }

        private async Task<string> ShowGenericAttachmentError(string convId, int index)
        {
            var action = new ChangePopupAction()
            {
                Popup = Breeze2Popup.GenericAttachmentError,
                Visible = true,
                Parameter = new AttachmentError() { ConversationId = convId, Index = index }
            };

            // In a call window the popup goes to the active call's view model; if there is no
            // active call, nothing is posted, yet the promise still resolves with an empty string.
            if (IsCallWindow)
            {
                var callController = (Application.Current as App).Controller.CallController;
                if (callController.ActiveCallViewModel != null)
                {
                    await callController.ActiveCallViewModel.Post(action);
                }
            }
            else
            {
                await _actionReceiver.Post(action);
            }

            return string.Empty;
        }

        /// <summary>
        /// Anchored at the start: the digits after the host are captured, followed by "/app" and an
        /// optional query, e.g. ".../123/app?x=1" captures "123".
        /// </summary>
        private static readonly Regex _cyviVexMeetingRegex = new Regex(@"^https://meet\.cyvivex\.com/([0-9]+)/app([?].*)?");

        public async void UrlOpen(string url)
        {
            var m = _cyviVexMeetingRegex.Match(url);
            if (m != null && m.Success && View!=null)
            {
                Serilog.Log.Information("Clicked chat link was a CyviVex meeting, dialling it directly");
                await await View.Dispatcher.InvokeAsync<Task>(async () =>
                {
                    // The dial URI is built from the captured digits alone, and posting happens on
                    // the UI thread.
                    await _actionReceiver.Post(new DialAction() { Uri = $"cyvivex://join/{m.Groups[1].Value}" });
                });

                return;
            }
            // Every other link is opened externally through ProcessSpawner.
            await ProcessSpawner.OpenLink("chatview link", url, false, false);
        }

        private async Task<bool> CheckImageAnimated(string path, string mime)
        {
            // Uri or path errors are not caught here, so they reach script through Promisify's
            // reject.
            var uri = AbsolutePathFromUri(new Uri(path));

            // WebP is detected by MIME suffix. The file is read as text and searched for the ANIM
            // marker, and an IOException reports the image as not animated.
            if (mime.EndsWith("webp"))
            {
                try
                {
                    var contents = File.ReadAllText(uri);
                    return contents.Contains("ANIM"); // animated webps supposedly have ANIM flag in the header
                }
                catch(IOException)
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    // Other formats are loaded with System.Drawing. The using block releases the
                    // file handle, and any load failure reports the image as not animated.
                    using (var img = System.Drawing.Image.FromFile(uri))
                    {
                        return System.Drawing.ImageAnimator.CanAnimate(img);
                    }
                }
                catch(Exception)
                {
                    return false;
                }
            }
        }

        public async void IsImageAnimated(string path, string mime, IJavascriptCallback resolve, IJavascriptCallback reject)
        {
            await Promisify(resolve, reject, () => CheckImageAnimated(path, mime));
        }

        public async void FirstStateUpdate()
        {
            // There are bugs with overflows not detected, with messages not loading
            // Stepping around doesn't seem to fix it, sending a message fixes it,
            // But cef isn't redrawing the chat message view
            View.TryForceRedraw();
        }
    }
}
