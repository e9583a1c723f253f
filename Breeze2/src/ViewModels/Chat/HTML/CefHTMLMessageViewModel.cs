/*
 * Hosts the chat UI in CefSharp browsers. The view model registers each chat view and binds a
 * per-view shim object into JavaScript. It attaches request, menu and life-span handlers, then
 * points the browser at a page served through the custom scheme factory. State updates become
 * bindable properties, and browsers that have finished disposing are pruned while state is
 * consumed. A renderer crash becomes an OcrAction posted back to the view model, which restarts
 * that browser for the first two crashes and afterwards forwards the action to the default route.
 * The views and shims live in static lists shared by every instance of the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.Views;
using Breeze2.Views.Chat;
using Action = System.Action;
using CefSharp_Wpf = CefSharp.Wpf;
using CefSharp;
using CefSharp.Event;
using CefSharp.Handler;
using Newtonsoft.Json;
using Serilog;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Chat.HTML
{
    /// <summary>
    /// The base controller receives a JsonEcapiClient wrapping the transport. Because views and
    /// shims are static, any instance operates on every registered browser, not only those it
    /// registered itself.
    /// </summary>
    public class CefHTMLMessageViewModel : ControllerBase<ImStateSection>, IDisposable
    {
        /// <summary>
        /// The chat scheme plus Authority; Create rejects any other authority, so this URL and the
        /// factory's Authority must stay in step.
        /// </summary>
        public static readonly string ChatUrl = $"chat://{CefSchemeHandlerFactory.Authority}/chat.html";
        /// <summary>
        /// The JavaScript side sees the shim under this name.
        /// </summary>
        private static readonly string _shimName = "cefShim";
        private readonly IEcapiTransport _transport;
        /// <summary>
        /// _views and _shims are kept in pairs: RegisterBootstrapResources adds one of each, and
        /// CleanupView and ConsumeStateImpl remove them together. ConsumeStateImpl's First() relies
        /// on every view having a shim.
        /// </summary>
        private static readonly List<CefHTMLMessageView> _views = new List<CefHTMLMessageView>();
        private static readonly List<CefHTMLShim> _shims = new List<CefHTMLShim>();
        /// <summary>
        /// Copied into each view at registration, so views added later pick up the current setting.
        /// </summary>
        private static bool _verboseLogging = false;
        /// <summary>
        /// Static and only ever decremented, so across all instances only the first two OCR actions
        /// lead to a browser restart.
        /// </summary>
        private static int RestartsLeft = 2;
        /// <summary>
        /// Stores the flag for future registrations and pushes it to every view already registered.
        /// </summary>
        public static void UpdateLoggingVerbosity(bool verbose)
        {
            _verboseLogging = verbose;
            foreach (var view in _views)
            {
                view.VerboseLogging = verbose;
            }
        }

        /// <summary>
        /// Rebinds every existing shim to the new transport, so browsers created under an earlier
        /// instance talk over the latest one.
        /// </summary>
        public CefHTMLMessageViewModel(IEcapiTransport transport, IActionReceiver actionReceiver)
            : base(new JsonEcapiClient(transport), actionReceiver)
        {
            _transport = transport;

            foreach (var shim in _shims)
            {
                shim.SetTransport(transport);
            }
        }

        /// <summary>
        /// Forwards to every shim, including shims registered by other instances.
        /// </summary>
        public void DisableOCR(bool disable)
        {
            foreach (var shim in _shims)
            {
                shim.DisableOCR(disable);
            }
        }

        private long _counter;
        /// <summary>
        /// Mirrors state.Counter. Like the other setters here, it raises Changed only when the
        /// value actually differs.
        /// </summary>
        public long Counter
        {
            get { return _counter; }
            private set
            {
                if (_counter == value) return;
                _counter = value;
                Changed(nameof(Counter));
            }
        }

        private string _lastState;
        /// <summary>
        /// Holds the JSON serialization of state.Conversations. The ordinal comparison means only a
        /// textually different serialization raises a change.
        /// </summary>
        public string LastState
        {
            get { return _lastState; }
            private set
            {
                if (string.Equals(_lastState, value, StringComparison.Ordinal)) return;
                _lastState = value;
                Changed(nameof(LastState));
            }
        }

        private long _avatarCounter;
        /// <summary>
        /// Mirrors state.Avatars.ChangeSeq; Logout resets it to 0.
        /// </summary>
        public long AvatarCounter
        {
            get { return _avatarCounter; }
            private set
            {
                if (_avatarCounter == value) return;
                _avatarCounter = value;
                Changed(nameof(AvatarCounter));
            }
        }

        private string _backgroundImage;
        public string BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                if (string.Equals(_backgroundImage, value, StringComparison.Ordinal)) return;
                _backgroundImage = value;
                Changed(nameof(BackgroundImage));
            }
        }
        private bool _obscured;
        public bool Obscured
        {
            get { return _obscured; }
            set
            {
                if (_obscured == value) return;
                _obscured = value;
                Changed(nameof(Obscured));
            }
        }

        private bool _userIsActive;
        public bool UserIsActive
        {
            get { return _userIsActive; }
            set
            {
                if (_userIsActive == value) return;
                _userIsActive = value;
                Changed(nameof(UserIsActive));
            }
        }

        private string _conversationIdMain;

        public string ConversationIdMain
        {
            get { return _conversationIdMain; }
            set
            {
                if (string.Equals(_conversationIdMain, value, StringComparison.Ordinal)) return;
                _conversationIdMain = value;
                Changed(nameof(ConversationIdMain));
            }
        }

        private string _conversationIdCall;

        public string ConversationIdCall
        {
            get { return _conversationIdCall; }
            set
            {
                if (string.Equals(_conversationIdCall, value, StringComparison.Ordinal)) return;
                _conversationIdCall = value;
                Changed(nameof(ConversationIdCall));
            }
        }

        public void Logout()
        {
            // Destroy everything. We could be re-logging in with a different account.
            DisableOCR(true);

            // Empty rather than null: when nothing has arrived yet, null to "" still counts as a
            // change and notifies listeners.
            LastState = string.Empty;
            AvatarCounter = 0;
        }

        /// <summary>
        /// A call-window shim matches only Call and every other shim matches only Main, so any
        /// other AppWindowType matches no shim.
        /// </summary>
        private bool ShimMatchesType(CefHTMLShim shim, AppWindowType type)
        {
            if (shim.IsCallWindow)
            {
                return type == AppWindowType.Call;
            }
            return type == AppWindowType.Main;
        }
        /// <summary>
        /// Redraws only the first matching shim's view; with no match this does nothing.
        /// </summary>
        public void Redraw(AppWindowType type)
        {
            var shim = _shims.FirstOrDefault(s => ShimMatchesType(s, type));
            shim?.View.TryForceRedraw();
        }
        /// <summary>
        /// In LiteMode the view is never added, so no shim exists for it and Redraw, DisableOCR and
        /// cleanup all pass it by. Otherwise the view and shim are added, and the handlers and the
        /// repository binding are installed before Address is assigned last, so they are in place
        /// before the chat page starts loading.
        /// </summary>
        public void RegisterBootstrapResources(CefHTMLMessageView view)
        {
            if (App.LiteMode)
            {
                return;
            }
            view.VerboseLogging = _verboseLogging;
            _views.Add(view);

            // The same menu handler instance is given to both the shim and the browser.
            var menuHandler = new CefContextMenuHandler(Client, this, view);
            var shim = new CefHTMLShim(_transport, this, view, menuHandler);
            _shims.Add(shim);
            shim.IsCallWindow = view.IsCallWindowChat;

            var browser = view.Browser;
            browser.LifeSpanHandler = new CefLifeSpanHandler();
            browser.MenuHandler = menuHandler;
            browser.RequestHandler = new CefRequestHandler(this);

            var repo = browser.JavascriptObjectRepository;
            // Paired with the unsubscribe in CleanupView; a restart runs both, so the handler is
            // attached only once per registration.
            repo.ObjectBoundInJavascript += ObjectBound;
            // Async registration: on the JavaScript side the shim's methods return promises.
            repo.Register(_shimName, shim, isAsync: true);

            browser.Address = ChatUrl;
        }

        /// <summary>
        /// Unregisters the shim from the browser and drops the view and its shim by reference. The
        /// browser itself is left alive so it can be registered again.
        /// </summary>
        public void CleanupView(CefHTMLMessageView view)
        {
            view.Browser.JavascriptObjectRepository.UnRegisterAll();
            view.Browser.JavascriptObjectRepository.ObjectBoundInJavascript -= ObjectBound;
            _shims.RemoveAll(s => s.View == view);
            _views.RemoveAll(v => v == view);
        }

        /// <summary>
        /// Finds the view owning the crashed browser and does nothing if none is found or it is
        /// already disposed. Invoke runs cleanup and re-registration synchronously on the view's
        /// dispatcher thread, which owns the browser.
        /// </summary>
        private void RestartBrowser(IWebBrowser browser)
        {
            var view = _views.Where(v => v.Browser == browser).FirstOrDefault();
            if (view == null || view.Browser.IsDisposed)
            {
                return;
            }
            view.Dispatcher.Invoke(() =>
            {
                CleanupView(view);
                RegisterBootstrapResources(view);
            });
        }

        public override async Task Post(OcrAction action)
        {
            // Post-decrement: starting from 2, the first call passes (2>0) and logs 1, and the
            // second passes (1>0) and logs 0. Every later call fails the test and still
            // decrements, so the counter keeps going negative.
            if (RestartsLeft-- > 0)
            {
                Log.Information($"Eating OCR ({RestartsLeft} left): {action.Ocr.Message}");
                // After the delay the action is swallowed. The browser is restarted only if Arg is
                // a browser, as CefRequestHandler supplies.
                await Task.Delay(3000);
                var arg = action.Arg;
                if (arg is IWebBrowser browser)
                {
                    RestartBrowser(browser);
                }
                return;
            }

            // After the restart budget is spent, the action goes to the default route after the
            // same 3 second delay.
            await Task.Delay(3000);
            await DefaultRoute.Post(action);
        }

        /// <summary>
        /// The sender is the repository that completed binding. Disposed browsers are filtered out
        /// before their JavascriptObjectRepository is read, and the matching view records ShimBound
        /// on its own dispatcher.
        /// </summary>
        private void ObjectBound(object sender, JavascriptBindingCompleteEventArgs e)
        {
            if (!(sender is IJavascriptObjectRepository jor))
            {
                return;
            }

            var view = _views.Where(v => !v.Browser.IsDisposed && v.Browser.JavascriptObjectRepository == jor).FirstOrDefault();
            view?.Dispatcher.Invoke(new Action(() =>
            {
                view.StartupEvent(CefStartupRequirement.ShimBound, value: true);
            }));
        }

        /// <summary>
        /// Updates the bindable properties from the new state, then removes views whose browsers
        /// have finished disposing, together with their shims.
        /// </summary>
        protected override async Task ConsumeStateImpl(ImStateSection state)
        {
            Counter = state.Counter;
            LastState = JsonConvert.SerializeObject(state.Conversations);
            AvatarCounter = state.Avatars.ChangeSeq;

            // This is a hack to remove any browsers that finished disposing.
            // Unfortunately it's impossible to take any action immediately after the browser is destroyed
            // and creating the browser is asynchronous and involves no events, so we are forced to periodically
            // clean up.
            // This problem manifests as a "Browser disposed" exception when trying to obtain the JavaScript object
            // repository which is used now to bind the JavaScript shim.
            var disposed = _views.Where(view => view.Browser.IsDisposed);
            // ToList takes a snapshot first, because the query is lazy and removing from _views
            // while enumerating it would throw InvalidOperationException.
            foreach (var view in disposed.ToList())
            {
                // First throws if a disposed view has no shim, which the paired add and remove
                // elsewhere prevent.
                var shim = _shims.Where(s => s.View == view).First();
                // OCR is disabled on the shim before it is dropped.
                shim.DisableOCR(true);
                _shims.Remove(shim);
                _views.Remove(view);
            }
        }

        private bool _disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed guard makes repeated calls no-ops. Since the shims are shared, disposing
        /// any instance disables OCR on all of them.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            if (disposing)
            {
                DisableOCR(true);
            }
        }
    }

    /// <summary>
    /// Serves only requests for the registered custom schemes, as chosen by
    /// CefRequestHandler.GetResourceRequestHandler.
    /// </summary>
    class CefResourceRequestHandler : ResourceRequestHandler
    {
        protected override bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            // Returning true lets the operating system try to open mailto URLs; a null URL yields
            // false.
            return request.Url?.StartsWith("mailto") ?? false;
        }

        protected override void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
            var uri = new Uri(request.Url);
            // Logs completion only for chat-scheme resources; attachment and avatar loads go
            // straight to the base.
            if (uri.Scheme == CefSchemeHandlerFactory.SchemeToString(CefSchemeHandlerFactory.SchemeHandlers.Chat))
            {
                Log.Debug($"Resource {request.Url} load complete");
            }
            base.OnResourceLoadComplete(chromiumWebBrowser, browser, frame, request, response, status, receivedContentLength);
        }
    }

    /// <summary>
    /// The action receiver is the view model passed in by RegisterBootstrapResources, so a renderer
    /// crash reaches its Post(OcrAction).
    /// </summary>
    public class CefRequestHandler : RequestHandler
    {
        private readonly IActionReceiver _actionReceiver;
        private readonly CefResourceRequestHandler _cefResourceRequestHandler = new CefResourceRequestHandler();
        public CefRequestHandler(IActionReceiver actionReceiver)
        {
            _actionReceiver = actionReceiver;
        }

        /// <summary>
        /// Registered schemes get the shared resource handler. Everything else sets
        /// disableDefaultHandling and is deferred to the base implementation.
        /// </summary>
        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            var url = new Uri(request.Url);
            if (CefSchemeHandlerFactory.SchemeHasHandler(url.Scheme))
            {
                return _cefResourceRequestHandler;
            }
            disableDefaultHandling = true;
            return base.GetResourceRequestHandler(chromiumWebBrowser, browser, frame, request, isNavigation, isDownload, requestInitiator, ref disableDefaultHandling);
        }

        /// <summary>
        /// %24 is the URL encoding of '$', so this matches file URLs whose host is wsl$.
        /// </summary>
        private static readonly string _wslPrefix = @"file://wsl%24";

        protected override bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            throw new NotImplementedException("certificate error");
        }

        protected override bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            throw new NotImplementedException("quota error");
        }

        /// <summary>
        /// Returning true cancels the navigation. Registered schemes are the only case allowed
        /// through, and a mailto is handed to ProcessSpawner. Every other URL is cancelled as well,
        /// so the page can never navigate away from the chat page.
        /// </summary>
        protected override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            // Avoid breaking attachments.
            if (request.Url.StartsWith(_wslPrefix))
            {
                return true;
            }

            var url = new Uri(request.Url);
            if (CefSchemeHandlerFactory.SchemeHasHandler(url.Scheme))
            {
                // Registered schemes shouldn't hit this, but filter them out just in-case as attempts to handle the schemes below won't
                // work
                return false;
            }

            switch (url.Scheme)
            {
                case "mailto":
                    var to = request.Url;
                    // The whole URL, including its mailto: prefix, is passed along. Task.Run
                    // returns the callback without waiting for the external process.
                    Task.Run(async () => await ProcessSpawner.SendEmail(to));
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Arg carries the crashed browser control so that Post can find and restart the matching
        /// view.
        /// </summary>
        protected override async void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
            Log.Error($"CEF renderer ended unexpectedly: {status}");
            await _actionReceiver.Post(new OcrAction
            {
                WaitForCallsEnded = true,
                Ocr = new ApplicationException($"CEF renderer ended unexpectedly: {status}"),
                Arg = browserControl,
            });
        }
    }

    /// <summary>
    /// DoClose returning false lets the normal close go ahead. OnBeforePopup cancels every popup,
    /// so no new CEF window is ever created.
    /// </summary>
    public class CefLifeSpanHandler : ILifeSpanHandler
    {
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl,
            string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture,
            IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings,
            ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;

            var url = new Uri(targetUrl);
            if (CefSchemeHandlerFactory.SchemeHasHandler(url.Scheme))
            {
                // Registered schemes shouldn't hit this, but filter them out just in-case as attempts to handle the schemes below won't
                // work
                return true;
            }

            // http, https and mailto targets are opened externally through ProcessSpawner. Other
            // schemes are simply dropped.
            switch (url.Scheme)
            {
                case "http":
                case "https":
                case "mailto":
                    Task.Run(async () => await ProcessSpawner.OpenLink("CEF before popup", targetUrl, false, false));
                    return true;
            }
            return true;
        }
    }

    /// <summary>
    /// A single factory instance is registered for every enum value and dispatches on the scheme
    /// name.
    /// </summary>
    public class CefSchemeHandlerFactory : ISchemeHandlerFactory
    {
        public static readonly string Authority = "cyvivex.local";

        public enum SchemeHandlers
        {
            Chat,
            Attachment,
            Avatar
        };

        /// <summary>
        /// Falls back to "unknown" for values outside the enum; StringToScheme never maps that name
        /// back.
        /// </summary>
        public static string SchemeToString(SchemeHandlers scheme)
        {
            switch (scheme)
            {
                case SchemeHandlers.Chat:
                    return "chat";
                case SchemeHandlers.Attachment:
                    return "attachment";
                case SchemeHandlers.Avatar:
                    return "avatar";
            }
            return "unknown";
        }

        /// <summary>
        /// A linear, case-sensitive scan of the enum: "avatar" gives Avatar, while "Avatar" or
        /// "http" give null. Uri.Scheme is lowercase, so callers that pass it match.
        /// </summary>
        private static SchemeHandlers? StringToScheme(string scheme)
        {
            foreach (SchemeHandlers s in Enum.GetValues(typeof(SchemeHandlers)))
            {
                if (scheme == SchemeToString(s))
                {
                    return s;
                }
            }

            return null;
        }

        public static bool SchemeHasHandler(string schemeName)
        {
            return StringToScheme(schemeName) != null;
        }

        /// <summary>
        /// Adds one secure custom scheme per enum value. CefSharp requires this to happen on the
        /// settings before CEF is initialized.
        /// </summary>
        public static void Register(CefSharp_Wpf.CefSettings settings)
        {
            var factory = new CefSchemeHandlerFactory();

            foreach (SchemeHandlers s in Enum.GetValues(typeof(SchemeHandlers)))
            {
                settings.RegisterScheme(new CefCustomScheme
                {
                    SchemeName = SchemeToString(s),
                    SchemeHandlerFactory = factory,
                    IsSecure = true,
                });
            }
        }

        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            var url = new Uri(request.Url);
            if (url.Authority != Authority || StringToScheme(schemeName) is not SchemeHandlers scheme)
            {
                return null;
            }
            switch (scheme)
            {
                case SchemeHandlers.Attachment:
                    return GetAttachment(browser, frame, request);
                case SchemeHandlers.Avatar:
                    return GetAvatar(browser, frame, request);
                case SchemeHandlers.Chat:
                    return GetChat(browser, frame, request);
            }
            return null;
        }

        /// <summary>
        /// Missing files and denied access yield null. Other IO errors are logged and also yield
        /// null, and any other exception propagates.
        /// </summary>
        private IResourceHandler GetFile(string path)
        {
            try
            {
                return ResourceHandler.FromFilePath(path);
            }
            catch (Exception e) when (e is System.IO.FileNotFoundException or System.IO.DirectoryNotFoundException or UnauthorizedAccessException)
            {
                // 404/403 appropriate.
                return null;
            }
            catch (System.IO.IOException ioe)
            {
                // Internal error here, but what status code does that map to in the context of handling
                // requests from HTML?
                Exceptions.PrintException(ioe, "Error opening file");
                return null;
            }
        }

        /// <summary>
        /// Reads from the application's WPF pack resources and logs a hash of the stream before
        /// handing it to CefSharp. The MIME type comes from the extension, for example ".js", and
        /// autoDisposeStream lets CefSharp close the stream.
        /// </summary>
        private IResourceHandler GetResource(string name)
        {
            var uri = new Uri($"pack://application:,,,/CyviVex;component/Resources/{name}");
            var stream = System.Windows.Application.GetResourceStream(uri);

            if (stream != null)
            {
                using (var algorithm = Hashing.GetAlgorithm())
                {
                    string hash = Hashing.GetHash(algorithm, stream.Stream);
                    Log.Debug($"{Hashing.AlgorithmName} of {name} is {hash}");
                }

                return ResourceHandler.FromStream(stream.Stream, ResourceHandler.GetMimeType(System.IO.Path.GetExtension(name)), autoDisposeStream: true);
            }
            // Only a null stream ends here; the exception propagates out of Create.
            throw new ArgumentException($"Couldn't find resource '{name}'");
        }

        /// <summary>
        /// Converts the URI to a local path with the shim's helper and serves that file from disk.
        /// </summary>
        private IResourceHandler GetAttachment(IBrowser browser, IFrame frame, IRequest request)
        {
            var url = new Uri(request.Url);

            // Cast to path.
            var path = CefHTMLShim.AbsolutePathFromUri(url);
            return GetFile(path);
        }

        private IResourceHandler GetAvatar(IBrowser browser, IFrame frame, IRequest request)
        {
            // The URL will be {authority}/{avatarId}/{counter}. The counter is just there to prevent too much
            // aggressive caching from the browser.
            var url = new Uri(request.Url);
            var splitPath = url.AbsolutePath.Split('/');
            if (splitPath.Length < 3)
            {
                return null;
            }
            var avatarId = splitPath[1];

            // Unused
            var counter = splitPath[2];

            if (string.IsNullOrEmpty(avatarId))
            {
                return null;
            }
            // A null view model or an empty Path both return null.
            var avatarVm = AvatarController.Get(avatarId);
            if (string.IsNullOrEmpty(avatarVm?.Path))
            {
                // It should not be possible for the avatar to be unattached (due to no Metadata)
                // because they can only be created by providing a filename. Just check path.
                return null;
            }

            {
                var retVal = GetFile(avatarVm.Path);
                if (retVal == null)
                {
                    // The avatar is told its file is gone before null is returned to the browser.
                    avatarVm.AvatarNotFound();
                }
                return retVal;
            }
        }

        private IResourceHandler GetChat(IBrowser browser, IFrame frame, IRequest request)
        {
            var url = new Uri(request.Url);
            // Strips the leading slash, so "/background/x.png" becomes "background/x.png".
            // Anything under background/ is looked up in resources, and a missing one throws from
            // GetResource.
            var key = url.AbsolutePath.Substring(1);
            if (key.StartsWith("background/"))
            {
                return GetResource(key);
            }
            // Only these three top-level names are served; every other key returns null.
            switch (key)
            {
                case "chat.html":
                case "bundle.js":
                case "background.css":
                    return GetResource(key);
            }

            return null;
        }
    }

    /// <summary>
    /// A data carrier pairing a conversation id with a message; AttachmentContext adds a file path
    /// and name.
    /// </summary>
    public class MessageContext
    {
        public string ConvId { get; set; }
        public ImMessage Message { get; set; }
    }

    public class AttachmentContext : MessageContext
    {
        public string Path { get; set; }
        public string Filename { get; set; }
    }
}
