/*
 * Hosts a CefSharp Chromium browser inside a WPF user control and keeps the chat page in it in
 * step with WPF state by sending JavaScript statements that call into a page-side CyviVex object.
 * Most dependency properties route their changes through UpdateBrowser to small methods that each
 * build one statement and hand it to RunJS. RunJS queues the statement on the UI thread, dropping
 * older queued statements of the same kind, and FlushQueuedJS sends the queue only once the
 * browser is ready and every startup requirement reported through StartupEvent is true; otherwise
 * a one-second timer retries. When the last requirement turns true, InitialJSSetup pushes the
 * whole current state. Loaded and Unloaded handlers attach and detach subscriptions, and a data
 * context change swaps view models or disposes the browser.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Chat.HTML;
using CefSharp;
using CefSharp.ModelBinding;
using CefSharp.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using Serilog;
using CyviVex.Controls.L10n;
using CyviVex.DPIAwareWindow;
using Breeze2.ViewModels.Chat;
using CyviVex.ECAPI.Enums;
using Breeze2.Utils;

namespace Breeze2.Views.Chat
{
    /// <summary>
    /// Carries a single ActionBase through the Action dependency property and has no other members
    /// or behaviour.
    /// </summary>
    public class ChatActionView : DependencyObject
    {
        public ActionBase Action
        {
            get { return (ActionBase)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so Action starts as null and changing it triggers no
        /// callback.
        /// </summary>
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.Register("Action", typeof(ActionBase), typeof(ChatActionView));
    }

    /// <summary>
    /// Interaction logic for CefHTMLMessageView.xaml
    /// </summary>
    public partial class CefHTMLMessageView : UserControl
    {
        /// <summary>
        /// Registered without a change callback, so setting ActionView never sends anything to the
        /// page.
        /// </summary>
        public static readonly DependencyProperty ActionViewProperty =
                DependencyProperty.Register("ActionView", typeof(ActionView), typeof(CefHTMLMessageView));
        /// <summary>
        /// Shared by every instance; each new view takes the next value, so the first is logged as
        /// CMV-0, the second as CMV-1 and so on.
        /// </summary>
        private static int _n = 0;
        private readonly int _thisN = _n++;
        /// <summary>
        /// Last focus state sent to the page; null means nothing has been sent yet, which makes
        /// UpdateFocus send on its next call.
        /// </summary>
        private bool? _lastFocusedState = null;
        /// <summary>
        /// Holds one entry per CefStartupRequirement value; queued JavaScript is only sent while
        /// every entry is true.
        /// </summary>
        private readonly Dictionary<CefStartupRequirement, bool> _reqs = new Dictionary<CefStartupRequirement, bool>();
        /// <summary>
        /// Statements waiting to be sent, oldest first; 32 is only the starting capacity.
        /// </summary>
        private readonly List<string> _outstanding = new List<string>(32);
        /// <summary>
        /// Set when the DPI changes before the browser is ready, so the next finished frame load
        /// applies the new scale.
        /// </summary>
        private bool _refreshDpi = false;
        /// <summary>
        /// Guards the Loaded handler because WPF can raise Loaded more than once; cleared again on
        /// Unloaded.
        /// </summary>
        private bool _loaded = false;
        private bool _browserLoaded = false;
        private SLWindow _window = null;
        /// <summary>
        /// Single-shot retry timer that exists only between Loaded and Unloaded; while it is null
        /// the Start and Stop calls in FlushQueuedJS do nothing.
        /// </summary>
        private Timer _flushTimer = null;
        /// <summary>
        /// Chat id selected in a call window when CallChatId is empty.
        /// </summary>
        private static readonly string _transientLock = "transient-lock";

        public ActionView ActionView
        {
            get { return (ActionView)GetValue(ActionViewProperty); }
            set { SetValue(ActionViewProperty, value); }
        }

        public CefHTMLMessageView()
        {
            InitializeComponent();

            LogPrefix = $"CMV-{_thisN}";

            // Every requirement starts unmet, so no JavaScript is sent until the page reports each
            // one through StartupEvent.
            foreach (CefStartupRequirement r in Enum.GetValues(typeof(CefStartupRequirement)))
            {
                _reqs[r] = false;
            }

            Loaded += (a, b) =>
            {
                if (_loaded)
                {
                    return;
                }

                _loaded = true;

                Capabilities.CapabilitiesChanged += CapabilitiesChanged;

                // Disposes any timer left from an earlier load before a new one replaces it.
                _flushTimer?.Dispose();
                // AutoReset is false, so the timer fires once per Start; FlushQueuedJS starts it
                // again while statements remain. Elapsed runs on a worker thread, hence the
                // Dispatcher.Invoke onto the UI thread that owns the queue.
                _flushTimer = new Timer(1000);
                _flushTimer.Elapsed += (c, d) =>
                {
                    Dispatcher.Invoke(new Action(() => FlushQueuedJS()));
                };
                _flushTimer.AutoReset = false;
                // If the hosting window is not an SLWindow this stays null, and DPI updates and
                // ConsiderRescroll are skipped.
                _window = Window.GetWindow(this) as SLWindow;
                if (_window != null)
                {
                    _window.DPIChanged += DPIChanged;
                }

                // Uses the weak PropertyChanged manager, filtered to FocusedType, so other
                // property changes on the controller do not reach FocusedTypeChanged.
                System.ComponentModel.PropertyChangedEventManager.AddHandler(
                    Controller.BreezeWindowController.Base,
                    FocusedTypeChanged,
                    nameof(Controller.BreezeWindowController.Base.FocusedType));
            };

            // Reverses each Loaded subscription and clears _loaded so a later Loaded sets
            // everything up again.
            Unloaded += (a, b) =>
            {
                System.ComponentModel.PropertyChangedEventManager.RemoveHandler(
                    Controller.BreezeWindowController.Base,
                    FocusedTypeChanged,
                    nameof(Controller.BreezeWindowController.Base.FocusedType));

                Capabilities.CapabilitiesChanged -= CapabilitiesChanged;

                _flushTimer?.Dispose();
                _flushTimer = null;

                if (_window != null)
                {
                    _window.DPIChanged -= DPIChanged;
                    _window = null;
                }

                _loaded = false;
            };

            // Clearing the name converter leaves names of bound .NET members unconverted when they
            // are exposed to JavaScript.
            Browser.JavascriptObjectRepository.NameConverter = null;
            // Attaches the CEF event handlers once per load of the browser element;
            // Browser.Unloaded removes the same set and clears the guard.
            Browser.Loaded += (a, b) =>
            {
                if (_browserLoaded)
                {
                    return;
                }

                _browserLoaded = true;

                Browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
                Browser.ConsoleMessage += Browser_ConsoleMessage;
                Browser.LoadError += Browser_LoadError;
                Browser.LoadingStateChanged += Browser_LoadingStateChanged;
                Browser.FrameLoadEnd += Browser_FrameLoadEnd;
                Browser.FrameLoadStart += Browser_FrameLoadStart;
            };

            Browser.Unloaded += (a, b) =>
            {
                Browser.IsBrowserInitializedChanged -= Browser_IsBrowserInitializedChanged;
                Browser.ConsoleMessage -= Browser_ConsoleMessage;
                Browser.LoadError -= Browser_LoadError;
                Browser.LoadingStateChanged -= Browser_LoadingStateChanged;
                Browser.FrameLoadEnd -= Browser_FrameLoadEnd;
                Browser.FrameLoadStart -= Browser_FrameLoadStart;

                _browserLoaded = false;
            };
        }

        /// <summary>
        /// Fires on any change of initialisation, but only acts once BrowserReady holds. It loads
        /// the chat URL, or about:blank while DisableOCRs is set, which is how a URL change
        /// deferred by the DisableOCRs setter finally takes effect; a missing main frame at this
        /// point throws.
        /// </summary>
        private void Browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Debug($"browser initialisation changed: {e.OldValue} -> {e.NewValue}");

            if (BrowserReady)
            {
                string url = _disableOCRs ? "about:blank" : CefHTMLMessageViewModel.ChatUrl;
                IFrame frame = GetFrame();

                if (frame != null)
                {
                    Debug($"browser initialised, loading URL (disabled: {DisableOCRs})");
                    frame.LoadUrl(url);
                }
                else
                {
                    Debug($"browser became initialised, but main frame not ready?");
                    throw new SystemException("CEF is bananas");
                }
            }
        }

        /// <summary>
        /// Logs loading progress only; readiness for JavaScript comes from StartupEvent, not from
        /// this event.
        /// </summary>
        private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            Debug("loading state changed: " + (e.IsLoading ? "started" : "finished"));
        }

        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // The main frame starting to load while every requirement is already met means the page is
            // reloading itself. Clearing the requirements holds commands back until the new page
            // signals again.
            if (e.Frame.IsMain && _reqs.Values.All(r => r))
            {
                ResetStartupEvents();
                Debug("frame load when the webview is already loaded, webview must be reloading itself. Reset startup events");
            }
        }

        /// <summary>
        /// CEF raises this off the UI thread, so the pending DPI refresh is marshalled to the
        /// dispatcher. The flag is cleared even when there is no window, so a missed refresh is not
        /// retried.
        /// </summary>
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (BreezeWindowController.ShuttingDown)
            {
                Debug("got FrameLoadEnd, but shutting down");
                return;
            }

            if (_refreshDpi)
            {
                _ = Dispatcher.InvokeAsync(() =>
                  {
                      if (_window != null)
                      {
                          RefreshDPI(_window);
                      }
                      _refreshDpi = false;
                  });
            }
        }

        /// <summary>
        /// Converts the window DPI to a scale factor relative to 96; for example 144 DPI gives 1.5
        /// and 96 gives 1.0.
        /// </summary>
        private void RefreshDPI(SLWindow w)
        {
            Browser.NotifyDpiChange((float)((double)w.CurrentDPI / 96.0));
        }

        /// <summary>
        /// A change arriving before the browser is ready is only remembered; Browser_FrameLoadEnd
        /// applies it after the next frame load.
        /// </summary>
        private void DPIChanged(object sender, EventArgs e)
        {
            var w = sender as SLWindow;
            if (w == null)
            {
                return;
            }

            if (!BrowserReady)
            {
                _refreshDpi = true;
                return;
            }

            RefreshDPI(w);
        }

        /// <summary>
        /// Aborted loads are only logged. Any other error schedules Browser.Reload five seconds
        /// later on the dispatcher, and each further failure schedules another, so a page that
        /// keeps failing is retried about every five seconds.
        /// </summary>
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.ErrorCode == CefErrorCode.Aborted)
            {
                // this is a nice error to get - it sometimes means the user middle-clicked
                // a link, which means we won't be navigating to it
                Log.Warning($"{LogPrefix}: browser load aborted - user middle-clicked a link?");
            }
            else
            {
                // The failed URL passes through L10n.Sanitise before it is written to the log.
                Log.Warning($"{LogPrefix}: failed to load {L10n.Sanitise(e.FailedUrl)} ({e.ErrorCode}): {e.ErrorText}");

                _ = Dispatcher.InvokeAsync(async () =>
                {
                    await Task.Delay(5000);
                    Browser.Reload();
                });
            }
        }

        /// <summary>
        /// Copies each page console message into the debug log with its line and level.
        /// </summary>
        private void Browser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            Debug($"Console {e.Line} ({e.Level}): {e.Message}");
        }

        private void Debug(string msg)
        {
            Log.Debug(LogPrefix + ": " + msg);
        }

        /// <summary>
        /// Each registration below that passes UpdateBrowser as its callback has its changes
        /// forwarded to the page.
        /// </summary>
        public static readonly DependencyProperty IsCallWindowChatProperty =
            DependencyProperty.Register("IsCallWindowChat", typeof(bool), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(false, UpdateBrowser));
        public bool IsCallWindowChat
        {
            get => (bool)GetValue(IsCallWindowChatProperty);
            set => SetValue(IsCallWindowChatProperty, value);
        }
        
        public static readonly DependencyProperty MainChatIdProperty =
            DependencyProperty.Register("MainChatId", typeof(string), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(String.Empty, UpdateBrowser));
        public string MainChatId
        {
            get => (string)GetValue(MainChatIdProperty);
            set => SetValue(MainChatIdProperty, value);
        }

        public static readonly DependencyProperty CallChatIdProperty =
            DependencyProperty.Register("CallChatId", typeof(string), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(String.Empty, UpdateBrowser));
        public string CallChatId
        {
            get => (string)GetValue(CallChatIdProperty);
            set => SetValue(CallChatIdProperty, value);
        }

        /// <summary>
        /// Has no change callback; UpdateState reads it when LastState changes, so it needs to be
        /// set before LastState for the matching value to go out with it.
        /// </summary>
        public static readonly DependencyProperty CounterProperty =
            DependencyProperty.Register("Counter", typeof(long), typeof(CefHTMLMessageView));
        public long Counter
        {
            get => (long)GetValue(CounterProperty);
            set => SetValue(CounterProperty, value);
        }

        /// <summary>
        /// The value is inserted unquoted into CyviVex.updateState, so it has to already be valid
        /// JavaScript, such as a JSON object.
        /// </summary>
        public static readonly DependencyProperty LastStateProperty =
            DependencyProperty.Register("LastState", typeof(string), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(String.Empty, UpdateBrowser));
        public string LastState
        {
            get => (string)GetValue(LastStateProperty);
            set => SetValue(LastStateProperty, value);
        }

        public static readonly DependencyProperty AvatarCounterProperty =
            DependencyProperty.Register("AvatarCounter", typeof(long), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(0L, UpdateBrowser));
        public long AvatarCounter
        {
            get => (long)GetValue(AvatarCounterProperty);
            set => SetValue(AvatarCounterProperty, value);
        }

        public static readonly DependencyProperty UserIsActiveProperty =
            DependencyProperty.Register("UserIsActive", typeof(bool), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(false, UpdateBrowser));
        public bool UserIsActive
        {
            get => (bool)GetValue(UserIsActiveProperty);
            set => SetValue(UserIsActiveProperty, value);
        }

        public static readonly DependencyProperty ChatObscuredProperty =
            DependencyProperty.Register("ChatObscured", typeof(bool), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(false, UpdateBrowser));
        public bool ChatObscured
        {
            get => (bool)GetValue(ChatObscuredProperty);
            set => SetValue(ChatObscuredProperty, value);
        }

        public static readonly DependencyProperty ChatBackgroundProperty =
            DependencyProperty.Register("ChatBackground", typeof(string), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(string.Empty, UpdateBrowser));

        public string ChatBackground
        {
            get => (string)GetValue(ChatBackgroundProperty);
            set => SetValue(ChatBackgroundProperty, value);
        }

        /// <summary>
        /// Metadata built from only a callback gives a default of false.
        /// </summary>
        public static readonly DependencyProperty VerboseLoggingProperty =
            DependencyProperty.Register("VerboseLogging", typeof(bool), typeof(CefHTMLMessageView),
                new FrameworkPropertyMetadata(VerboseLoggingChanged));
        public bool VerboseLogging
        {
            get => (bool)GetValue(VerboseLoggingProperty);
            set => SetValue(VerboseLoggingProperty, value);
        }
        /// <summary>
        /// The statement is queued like any other, so a change made before the page is ready still
        /// arrives later; InitialJSSetup does not send it again.
        /// </summary>
        private static void VerboseLoggingChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            if (!(d is CefHTMLMessageView cmv))
            {
                return;
            }

            cmv.RunJS($"CyviVex.logExcessively({JSBool(cmv.VerboseLogging)});");
        }

        private string LogPrefix { get; }

        /// <summary>
        /// When true the browser shows about:blank instead of the chat URL.
        /// </summary>
        private bool _disableOCRs = false;
        public bool DisableOCRs
        {
            get => _disableOCRs;
            // Equal values do nothing. A new value navigates at once only if the browser is ready
            // and has a valid main frame; otherwise it is just logged and the initialisation
            // handler later chooses the URL from the flag.
            set
            {
                if (_disableOCRs == value)
                {
                    return;
                }

                _disableOCRs = value;
                if (BrowserReady)
                {
                    var url = _disableOCRs ? "about:blank" : CefHTMLMessageViewModel.ChatUrl;
                    var frame = GetFrame();
                    if (frame != null)
                    {
                        Debug($"navigating to URL immediately (disabled: {_disableOCRs})");
                        frame.LoadUrl(url);
                    }
                    else
                    {
                        Debug($"delaying URL change as main frame not ready (disabled: {_disableOCRs})");
                    }
                }
                else
                {
                    Debug($"delaying URL change as browser not ready (disabled: {_disableOCRs})");
                }
            }
        }

        /// <summary>
        /// Shared change callback that picks the page update from the property name. SelectChat
        /// ignores calls whose flag does not match the window kind, so MainChatId changes only
        /// reach a main view and CallChatId or IsCallWindowChat changes only reach a call view.
        /// </summary>
        private static void UpdateBrowser(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CefHTMLMessageView cmv))
            {
                return;
            }

            switch (e.Property.Name)
            {
                case nameof(LastState):
                    cmv.UpdateState((string)e.NewValue);
                    break;

                case nameof(AvatarCounter):
                    cmv.UpdateAvatars((long)e.NewValue);
                    break;

                case nameof(UserIsActive):
                    cmv.UpdateUserIsActive((bool)e.NewValue);
                    break;

                case nameof(ChatObscured):
                    cmv.UpdateVisibility((bool)e.NewValue);
                    break;

                case nameof(ChatBackground):
                    cmv.UpdateBackground((string)e.NewValue);
                    break;

                case nameof(MainChatId):
                    cmv.SelectChat(true);
                    break;

                case nameof(CallChatId):
                case nameof(IsCallWindowChat):
                    cmv.SelectChat(false);
                    break;
            }
        }

        /// <summary>
        /// A given culture sets both values; without one, the UI locale and the format locale are
        /// read separately. JSQuote turns a name such as en-GB into a quoted JavaScript string.
        /// </summary>
        private void SetLocale(CultureInfo ci = null)
        {
            CultureInfo locale = ci ?? L10n.Locale;
            RunJS($"CyviVex.chatState.locale = {JSQuote(locale.Name)};");
            CultureInfo formatLocale = ci ?? L10n.FormatLocale;
            RunJS($"CyviVex.chatState.formatLocale = {JSQuote(formatLocale.Name)};");
        }

        /// <summary>
        /// An empty path sends an empty URL; otherwise the path is prefixed, so blue.png becomes
        /// background/blue.png.
        /// </summary>
        private void UpdateBackground(string path = null)
        {
            path = path ?? ChatBackground;
            string url = string.IsNullOrEmpty(path) ? "" : $"background/{path}";
            RunJS($"CyviVex.setBackground({JSQuote(url)});");
        }

        /// <summary>
        /// The page counts as visible only when the control is visible and either not obscured or
        /// in a call window; for example an obscured main view sends false, while an obscured call
        /// view sends IsVisible.
        /// </summary>
        private void UpdateVisibility(bool? obscured = null)
        {
            bool o = obscured ?? ChatObscured;
            bool v = IsVisible && (!o || IsCallWindowChat);
            RunJS($"CyviVex.chatState.isVisible = {JSBool(v)};");
        }

        /// <summary>
        /// Updates arriving while unloaded are dropped; InitialJSSetup sends the full set again
        /// when the page next becomes ready.
        /// </summary>
        private void CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            if (_loaded)
            {
                UpdateCapabilities(capabilities);
            }
        }

        /// <summary>
        /// Builds a JSON object keyed by each capability's numeric value, for example values 0 and
        /// 1 give {"0": true,"1": false}. Removing the last character drops the trailing comma and
        /// relies on the enum having at least one member.
        /// </summary>
        private void UpdateCapabilities(ExtendedCapabilities caps = null)
        {
            caps = caps ?? Capabilities.ExtendedCapabilities;
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            foreach (var k in Enum.GetValues(typeof(ECAPIEndpointCapability)).Cast<ECAPIEndpointCapability>())
            {
                sb.Append($"\"{(int)k}\": {JSBool(caps.Get(k))},");
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append("}");
            RunJS($"CyviVex.updateCapabilities({sb.ToString()});");
        }

        /// <summary>
        /// Reached only for FocusedType changes because of the weak-event filter set on Loaded.
        /// </summary>
        private void FocusedTypeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateFocus();
        }

        /// <summary>
        /// A call view compares against the Call window type and a main view against Main. The page
        /// is told only when the result differs from what was last sent.
        /// </summary>
        private void UpdateFocus()
        {
            var us = IsCallWindowChat ? AppWindowType.Call : AppWindowType.Main;
            bool f = BreezeWindowController.Base.FocusedType == us;
            if (f != _lastFocusedState)
            {
                RunJS($"CyviVex.chatState.isFocused = {JSBool(f)};");
                _lastFocusedState = f;
            }
        }

        /// <summary>
        /// Nothing is sent for a null or empty state. With Counter 7 and state {"a":1} the
        /// statement is CyviVex.updateState(7, {"a":1});.
        /// </summary>
        private void UpdateState(string state = null)
        {
            state = state ?? LastState;
            if (!string.IsNullOrEmpty(state))
            {
                RunJS($"CyviVex.updateState({Counter}, {state});");
            }
        }

        /// <summary>
        /// Sent for every value, including 0.
        /// </summary>
        private void UpdateAvatars(long? counter = null)
        {
            long c = counter ?? AvatarCounter;
            RunJS($"CyviVex.updateAvatars({c});");
        }

        private void UpdateUserIsActive(bool? active = null)
        {
            bool a = active ?? UserIsActive;
            RunJS($"CyviVex.chatState.userActive = {JSBool(a)};");
        }

        private bool _jsReady = false;
        /// <summary>
        /// Records one requirement and recomputes readiness. Every call that leaves all
        /// requirements true reruns the full InitialJSSetup, even if they were already true;
        /// turning one false only holds the queue back and keeps its contents.
        /// </summary>
        public void StartupEvent(CefStartupRequirement req, bool value)
        {
            _reqs[req] = value;

            _jsReady = _reqs.Values.All(r => r);

            if (_jsReady)
            {
                InitialJSSetup();
            }
        }

        /// <summary>
        /// Marks every requirement unmet; statements already queued stay in the queue and are sent
        /// after the page signals again.
        /// </summary>
        private void ResetStartupEvents()
        {
            foreach (var v in Enum.GetValues(typeof(CefStartupRequirement)))
            {
                _reqs[(CefStartupRequirement)v] = false;
            }

            _jsReady = false;
        }

        /// <summary>
        /// Resetting the last focus state makes UpdateFocus send even if focus has not changed.
        /// Each step goes through RunJS, so a fresh statement replaces any stale queued one of the
        /// same kind and, with readiness now true, is sent at once if the main frame is valid.
        /// </summary>
        private void InitialJSSetup()
        {
            _lastFocusedState = null;

            SetLocale();
            UpdateFocus();
            UpdateBackground();
            UpdateUserIsActive();
            UpdateVisibility();
            UpdateAvatars();
            SelectChat(!IsCallWindowChat);
            UpdateState();
            ConsiderRescroll();
            UpdateCapabilities();
        }

        /// <summary>
        /// Checks that both the WPF element and the underlying CEF browser are initialised and that
        /// the browser has not been disposed.
        /// </summary>
        private bool BrowserReady =>
            Browser != null &&
            Browser.IsInitialized &&
            Browser.IsLoaded &&
            Browser.IsBrowserInitialized &&
            !Browser.IsDisposed;

        /// <summary>
        /// Adds main-frame JavaScript execution and all startup requirements to BrowserReady;
        /// FlushQueuedJS sends nothing while this is false.
        /// </summary>
        private bool BrowserAbleToRunJS => BrowserReady && Browser.CanExecuteJavascriptInMainFrame && _jsReady;

        /// <summary>
        /// Queue length last written to the log, so repeated retries with the same backlog log only
        /// once; a successful send resets it.
        /// </summary>
        private int _countAtLastLog;

        /// <summary>
        /// Does nothing in lite mode or once the browser is disposed. Otherwise it queues and
        /// flushes synchronously on the UI thread, so it can be called from any thread; on the UI
        /// thread Dispatcher.Invoke runs the work directly.
        /// </summary>
        private void RunJS(string js)
        {
            if (App.LiteMode)
            {
                return;
            }

            if (Browser.IsDisposed)
            {
                return;
            }
            
            Dispatcher.Invoke(new Action(() =>
            {
                Enqueue(js);
                FlushQueuedJS();
            }));
        }

        private void Enqueue(string js)
        {
            // Commands are keyed by the text before the first space or '(' — for example
            // "CyviVex.chatState.isVisible" or "CyviVex.selectChat". Any queued command that
            // starts with that key is dropped, so only the newest value of each kind gets sent. A
            // key that is a prefix of another key (for example "CyviVex.update" against
            // "CyviVex.updateState") would also remove the longer ones.
            var h = js.Split(' ', '(')[0];
            int removed = _outstanding.RemoveAll(s => s.StartsWith(h));
            if (removed > 0)
            {
                var s = removed == 1 ? "" : "s";
                Debug($"coalesced {removed} JS command{s}");
            }
            _outstanding.Add(js);
        }

        /// <summary>
        /// Stops the retry timer, then sends statements from the front in order and stops at the
        /// first one that cannot go, so a later statement is never sent ahead of an earlier one.
        /// </summary>
        private void FlushQueuedJS()
        {
            _flushTimer?.Stop();

            while (_outstanding.Count > 0)
            {
                var op = _outstanding.First();

                try
                {
                    if (!BrowserAbleToRunJS)
                    {
                        break;
                    }

                    var frame = BrowserAbleToRunJS ? GetFrame() : null;
                    if (frame != null)
                    {
                        if (op.StartsWith("CyviVex.chatState.isFocus"))
                        {
                            Debug("sending focus state: " + op);
                        }
                        frame.ExecuteJavaScriptAsync(op, "about:blank");
                        // The sent statement is the first entry, so Remove takes that entry out of
                        // the queue.
                        _outstanding.Remove(op);
                        _countAtLastLog = 0;
                    }
                    else
                    {
                        // A ready browser without a valid main frame posts an OcrAction to the
                        // view model, marked to wait for calls to end and carrying the browser;
                        // without a view model nothing is posted. The loop stops and the queue is
                        // kept.
                        _ = Dispatcher.InvokeAsync(async () =>
                        {
                            var vm = DataContext as CefHTMLMessageViewModel;
                            if (vm != null)
                            {
                                // Don't to a brutal restart if there are ongoing calls
                                await vm.Post(new OcrAction
                                {
                                    WaitForCallsEnded = true,
                                    Ocr = new ApplicationException("invalid frame"),
                                    Arg = Browser
                                });
                            }
                        });
                        break;
                    }
                }
                catch (InvalidOperationException ioe)
                {
                    // An InvalidOperationException stops this pass; the statement stays queued and
                    // the timer below retries it.
                    Log.Warning($"{LogPrefix}: caught exception executing JS: {ioe.Message}");

                    break;
                }
            }

            // Whatever remains restarts the one-second timer, and the count is logged only when it
            // differs from the last logged count.
            int count = _outstanding.Count;
            if (count > 0)
            {
                if (_countAtLastLog != count)
                {
                    Debug($"have {count} queued JS commands");
                    _countAtLastLog = count;
                }

                _flushTimer?.Start();
            }
        }

        /// <summary>
        /// Returns when the flag does not match the view: a main view ignores SelectChat(false) and
        /// a call view ignores SelectChat(true). A call view with an empty CallChatId selects
        /// _transientLock, and a main view with an empty MainChatId sends nothing.
        /// </summary>
        private void SelectChat(bool isMain)
        {
            if (isMain == IsCallWindowChat)
            {
                return;
            }

            var id = isMain ? MainChatId : (string.IsNullOrEmpty(CallChatId) ? _transientLock : CallChatId);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // A call view first locks the page to the conversation; the lock and the selection
            // have different queue keys, so both stay queued.
            if (IsCallWindowChat)
            {
                RunJS($"CyviVex.lockToConvId({JSQuote(id)});");
            }
            RunJS($"CyviVex.selectChat({JSQuote(id)});");
        }

        /// <summary>
        /// Recomputes page visibility with the current ChatObscured value whenever the browser's
        /// visibility changes.
        /// </summary>
        private void Browser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisibility();
        }

        private static string JSBool(bool b)
        {
            return b ? "true" : "false";
        }

        /// <summary>
        /// JSON serialisation yields a quoted, escaped JavaScript string literal; null becomes an
        /// empty quoted string.
        /// </summary>
        private static string JSQuote(string s)
        {
            return JsonConvert.SerializeObject(s ?? string.Empty);
        }

        /// <summary>
        /// Returns null when the browser is not ready, has no CEF browser or main frame, or the
        /// frame is invalid or disposed; callers treat null as not now.
        /// </summary>
        private IFrame GetFrame()
        {
            if (!BrowserReady)
            {
                return null;
            }

            var f = Browser.GetBrowser()?.MainFrame;
            if (f == null)
            {
                return null;
            }

            if (!f.IsValid || f.IsDisposed)
            {
                return null;
            }

            return f;
        }

        /// <summary>
        /// Clears the queue first so nothing more is sent, makes one last direct call to the page
        /// if it can still run JavaScript, then disposes the browser. Afterwards RunJS returns
        /// early because the browser is disposed.
        /// </summary>
        private void CleanupCef()
        {
            _outstanding.Clear();

            IFrame frame;
            try
            {
                if (BrowserAbleToRunJS && (frame = GetFrame()) != null)
                {
                    frame.ExecuteJavaScriptAsync("CyviVex.stopStateDurationTracking();", "about:blank");
                }
            }
            catch (ObjectDisposedException ode)
            {
                Debug("got ObjectDisposedException during cleanup: " + ode.ObjectName);
                // we can't do anything else, just keep going
            }

            // dispose the view
            try
            {
                Browser?.Dispose();
            }
            catch (ObjectDisposedException)
            {
                Debug("got ObjectDisposedException during dispose");
                // we can't do anything else, just keep going
            }
        }

        /// <summary>
        /// Marking ShimBound false makes readiness false, so statements queue until the new view
        /// model's page reports again. A replaced view model has its page blanked, cleans up its
        /// view and forces a redraw before the new one registers its resources; a first view model
        /// only registers. Any other data context disposes the browser.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // knock the startup event, so the new vm has to wait for its own signals
            StartupEvent(CefStartupRequirement.ShimBound, false);

            if (this.DataContext is CefHTMLMessageViewModel vm)
            {
                // if we had one already, dispose the other one
                var old = e.OldValue as CefHTMLMessageViewModel;
                if (old != null)
                {
                    var frame = GetFrame();
                    if (frame != null)
                    {
                        Debug($"loading about:blank as data context changing");
                        frame.LoadUrl("about:blank");
                    }
                    else
                    {
                        Debug($"data context changed but browser not ready to load about:blank");
                    }

                    old.CleanupView(this);
                    TryForceRedraw();
                }

                vm.RegisterBootstrapResources(this);
            }
            else
            {
                // NULL is an okay value as long as this isn't the _MAIN_ chat view
                // The call view may have a null view model as it's asynchrously loading,
                // and decides to clean itself up if there aren't any ready calls
                // when loading to a standup,
                // so we only care about logging errors for the main chat view
                if (!IsCallWindowChat)
                {
                    Log.Error(LogPrefix + ": Disposing of the main window's HTML view - this could be bad?");
                }

                CleanupCef();
            }
        }

        /// <summary>
        /// Needs the hosting window and the browser inside its visual tree. It sends the browser's
        /// size and the offset of its top-left corner within the window; for example a 400.5 by 300
        /// browser at (10, 20) sends 400.5, 300, 10, 20.
        /// </summary>
        private void ConsiderRescroll()
        {
            if (_window == null)
            {
                Debug("Cannot ConsiderRescroll with no Window");
                return;
            }

            if (!_window.IsAncestorOf(Browser))
            {
                Log.Warning(LogPrefix + ": Can't consider rescroll as the browser is not in the visual tree");
                var vs = Browser.IsVisible ? "is" : "is not";
                var ls = _browserLoaded ? "loaded" : "not loaded";
                var icws = IsCallWindowChat ? "a call" : "main window";
                Debug($"browser {vs} visible and {ls}. It is for {icws}");
                return;
            }

            Point p = Browser.TransformToAncestor(_window).Transform(new Point(0, 0));
            // These values are interpolated with the invariant culture, so fractional sizes always
            // use a decimal point.
            string param = FormattableString.Invariant($"{Browser.ActualWidth}, {Browser.ActualHeight}, {p.X}, {p.Y}");
            RunJS($"CyviVex.considerRescroll({param});");
        }

        /// <summary>
        /// A resize re-sends the geometry to the page and asks CEF to repaint.
        /// </summary>
        private void Browser_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ConsiderRescroll();
            TryForceRedraw();
        }

        /// <summary>
        /// Queued on the dispatcher and not awaited; invalidates the view paint element through the
        /// CEF browser host, and the null-conditional calls make it do nothing when the browser or
        /// host is gone.
        /// </summary>
        public void TryForceRedraw()
        {
            Dispatcher.InvokeAsync(() => Browser?.WebBrowser?.GetBrowserHost()?.Invalidate(PaintElementType.View));
        }
    }
}
