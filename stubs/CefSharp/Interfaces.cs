// Stand-in for the CefSharp browser library: the interfaces, enums and event args that pass
// between the browser and the app's handlers, written from the app's calls.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    public enum LogSeverity
    {
        Verbose,
        Info,
        Warning,
        Error,
    }

    public enum CefErrorCode
    {
        None,
        Aborted,
    }

    /// <summary>
    /// Why a page's render process ended.
    /// </summary>
    public enum CefTerminationStatus
    {
        AbnormalTermination,
        ProcessWasKilled,
        ProcessCrashed,
    }

    public enum CefMenuCommand
    {
        NotFound = -1,
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
    }

    public enum WindowOpenDisposition
    {
        CurrentTab,
        NewPopup,
        NewWindow,
    }

    public enum UrlRequestStatus
    {
        Success,
        Canceled,
        Failed,
    }

    /// <summary>
    /// What was under the pointer when a context menu was asked for.
    /// </summary>
    [Flags]
    public enum ContextMenuType
    {
        None = 0,
        Page = 1,
        Link = 2,
        Selection = 4,
    }

    public enum PaintElementType
    {
        View,
    }

    /// <summary>
    /// The browser control as the handlers see it.
    /// </summary>
    public interface IWebBrowser
    {
        /// <summary>
        /// The browser process's side of the control, or null before it exists.
        /// </summary>
        IBrowser GetBrowser();

        IBrowserHost GetBrowserHost();
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public interface IBrowserHost
    {
        void Invalidate(PaintElementType type);
    }

    public interface IFrame
    {
        bool IsValid { get; }

        bool IsDisposed { get; }

        bool IsMain { get; }

        void ExecuteJavaScriptAsync(string code, string scriptUrl);

        void LoadUrl(string url);
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IResponse
    {
    }

    public interface IRequestCallback
    {
    }

    public interface ISslInfo
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
    }

    public interface IBrowserSettings
    {
    }

    public interface IMenuModel
    {
    }

    public interface IContextMenuParams
    {
        string LinkUrl { get; }

        string UnfilteredLinkUrl { get; }

        string SelectionText { get; }

        ContextMenuType TypeFlags { get; }
    }

    public interface IRunContextMenuCallback
    {
        bool IsDisposed { get; }

        void Cancel();
    }

    /// <summary>
    /// A page's script function handed to the app.
    /// </summary>
    public interface IJavascriptCallback
    {
        bool CanExecute { get; }

        bool IsDisposed { get; }

        Task ExecuteAsync(params object[] parms);
    }

    public interface IResourceHandler : IDisposable
    {
    }

    public interface IRequestHandler
    {
    }

    public interface IResourceRequestHandler
    {
    }

    public interface ISchemeHandlerFactory
    {
        /// <summary>
        /// Answers a request on a registered scheme, or returns null to leave it unanswered.
        /// </summary>
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);

        /// <summary>
        /// Returns true when the handler shows the menu itself.
        /// </summary>
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface ILifeSpanHandler
    {
        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);

        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);

        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);

        /// <summary>
        /// Returns true to stop the popup from opening.
        /// </summary>
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl,
            string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture,
            IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings,
            ref bool noJavascriptAccess, out IWebBrowser newBrowser);
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(LogSeverity level, string message, int line)
        {
            Level = level;
            Message = message;
            Line = line;
        }

        public LogSeverity Level { get; }

        public string Message { get; }

        public int Line { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(CefErrorCode errorCode, string errorText, string failedUrl)
        {
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public CefErrorCode ErrorCode { get; }

        public string ErrorText { get; }

        public string FailedUrl { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IFrame frame)
        {
            Frame = frame;
        }

        public IFrame Frame { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
    }
}
