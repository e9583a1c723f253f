/*
 * Decides once per instance, at construction, whether the running OS version counts as supported,
 * and exposes the result as WindowsVersionSupported and its inverse, ShowUnsupportedUI. A static
 * instance, Base, supplies the current value to each new subscriber of the static
 * WindowsVersionUnsupported event. Later raises go through a weak event source shared by all
 * instances. Two commands open the Windows Update settings page or a support link read from
 * localization.
 */
using System;
using System.Windows.Input;
using Breeze2.Support;
using Serilog;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using WeakEvent;

namespace Breeze2.ViewModels.Account {
    public class WindowsUpgradeViewModel : ViewModel {

        public static readonly string MinimumSupportedW10Version = "1809";
        private static readonly WindowsUpgradeViewModel Base;
        private static readonly WeakEventSource<bool> _eventSource = new WeakEventSource<bool>();

        /// <summary>
        /// Static field initializers run before this body, so _eventSource already exists if Base's
        /// constructor raises the event.
        /// </summary>
        static WindowsUpgradeViewModel() {
            Base = new WindowsUpgradeViewModel();
        }
        
        private bool privateWindowsVersionSupported = true;

        public WindowsUpgradeViewModel() {
            PrivateWindowsVersionSupported = DetermineWindowsVersionSupported();
        }

        public static event EventHandler<Boolean> WindowsVersionUnsupported {
            add {
                // A new handler is called at once with Base's current state, so late subscribers
                // do not miss it. If Base is null, false is passed.
                value?.Invoke(Base, Base?.ShowUnsupportedUI ?? false);
                _eventSource.Subscribe(value);
            }

            remove => _eventSource.Unsubscribe(value);
        }

        private bool PrivateWindowsVersionSupported {
            get { return privateWindowsVersionSupported; }
            set {
                // The field starts true, so a supported result in the constructor raises nothing.
                // Only an unsupported result triggers the notices and the event.
                if (privateWindowsVersionSupported == value) {
                    return;
                }

                privateWindowsVersionSupported = value;

                Changed("WindowsVersionSupported");
                OnShowUnsupportedUIChanged();
                Changed("ShowUnsupportedUI");
                Changed("PrivateWindowsVersionSupported");
            }
        }

        public bool WindowsVersionSupported {
            get { return PrivateWindowsVersionSupported; }
        }

        public static bool IsWindows10 { get; private set; }

        /// <summary>
        /// Major 6 with minor 1 or higher passes, and major 10 passes from build 19043 or on a
        /// listed build. For example, 10.0.15063 logs a warning and returns false, and 6.0 returns
        /// false without logging.
        /// </summary>
        private static bool DetermineWindowsVersionSupported() {
            Version osVersion = Environment.OSVersion.Version;

            if (osVersion.Major == 6 && osVersion.Minor >= 1) { // Windows 7: Major Version: 6, Minor Version: 1
                return true;
            } else if (osVersion.Major == 10) {
                // This is a static side effect that is set only here and never reset.
                IsWindows10 = true;

                if (osVersion.Build >= 19043) {
                    return true; // all future windows 10 versions should work fine
                }

                switch (osVersion.Build) {
                    case 14393: // 1607
                    case 17763: // 1809
                    case 18362: // 1903
                    case 18363: // 1909
                    case 19041: // 2004
                    case 19042: // 20H2
                        return true;

                    default:
                        Log.Warning($"Unsupported Windows 10 version: {osVersion.Build}");
                        break;
                }
            }
            return false;
        }

        public bool ShowUnsupportedUI {
            get { return !WindowsVersionSupported; }
        }

        public void OnShowUnsupportedUIChanged() {
            // Raises the event with this instance as sender, to every handler subscribed through
            // any instance.
            _eventSource.Raise(this, ShowUnsupportedUI);
        }

        public static ICommand OpenWindowsUpdateCommand {
            get {
                return new AsyncCommand(async delegate {
                    await ProcessSpawner.OpenLink("Windows update", "ms-settings:windowsupdate");
                });
            }
        }

        public static ICommand LearnMoreCommand {
            get {
                return new AsyncCommand(async delegate {
                    // The link is read from localization each time the command runs.
                    string link = L10n.L10niseDirectly("windows_nonSupportedOSVersionWarning_support_url");
                    await ProcessSpawner.OpenLink("Windows version learn more", link);
                });
            }
        }
    }
}
