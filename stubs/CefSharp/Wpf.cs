// Stand-in for the CefSharp browser library's WPF control and settings, written from the app's
// calls. The control can't render: it never has a browser or frame, shows nothing, raises no page
// events, and every call on it is safe.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CefSharp.Internals;

namespace CefSharp.Wpf
{
    public class CefSettings
    {
        public string UserAgent { get; set; }

        public string LogFile { get; set; }

        public LogSeverity LogSeverity { get; set; }

        public string BrowserSubprocessPath { get; set; }

        public string CachePath { get; set; }

        public int RemoteDebuggingPort { get; set; }

        /// <summary>
        /// Switches for the browser process, with their values.
        /// </summary>
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();

        public IList<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme) => CefCustomSchemes.Add(scheme);
    }

    public class ChromiumWebBrowser : Control, IWebBrowser, IDisposable
    {
        public string Address { get; set; }

        public bool IsBrowserInitialized => false;

        public bool CanExecuteJavascriptInMainFrame => false;

        public bool IsDisposed { get; private set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public IRequestHandler RequestHandler { get; set; }

        public IWebBrowser WebBrowser => this;

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged
        {
            add { }
            remove { }
        }

        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage
        {
            add { }
            remove { }
        }

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart
        {
            add { }
            remove { }
        }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd
        {
            add { }
            remove { }
        }

        public event EventHandler<LoadErrorEventArgs> LoadError
        {
            add { }
            remove { }
        }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged
        {
            add { }
            remove { }
        }

        public IBrowser GetBrowser() => null;

        public IBrowserHost GetBrowserHost() => null;

        public void NotifyDpiChange(float newDpi)
        {
        }

        public void Reload()
        {
        }

        public void Dispose() => IsDisposed = true;

        /// <summary>
        /// Only the page's menu handler opens the menu, so a right click alone shows nothing.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e) => e.Handled = true;
    }
}
