// Stand-in for the CefSharp browser library: the request handler base classes that the app
// overrides, written from the app's calls. Each method left alone gives the browser's default.
namespace CefSharp.Handler
{
    public class RequestHandler : IRequestHandler
    {
        /// <summary>
        /// Null lets the browser handle the request itself.
        /// </summary>
        protected virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling) => null;

        /// <summary>
        /// False cancels the request.
        /// </summary>
        protected virtual bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback) => false;

        /// <summary>
        /// False refuses the storage.
        /// </summary>
        protected virtual bool OnQuotaRequest(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, long newSize, IRequestCallback callback) => false;

        /// <summary>
        /// True cancels the navigation.
        /// </summary>
        protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect) => false;

        protected virtual void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
        }
    }

    public class ResourceRequestHandler : IResourceRequestHandler
    {
        /// <summary>
        /// True hands a URL the browser can't load to the system.
        /// </summary>
        protected virtual bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request) => false;

        protected virtual void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }
    }
}
