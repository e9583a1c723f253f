/*
 * The shared model behind the testing window. It is created lazily by Base and holds one instance
 * of each feature testing model. CreateWindow either brings an open window to the front or builds
 * and registers a new one. Closing the window unhooks it and clears both references, so the next
 * CreateWindow builds again.
 */
using Breeze2.Views.UITesting;
using Breeze2.Utils;
using Breeze2.Controller;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting
{
    public class TestingWindowViewModel : ViewModel
    {
        /// <summary>
        /// Created on the first read of Base; every later read returns the same instance.
        /// </summary>
        private static TestingWindowViewModel? _base;
        public static TestingWindowViewModel Base
        {
            get
            {
                if (_base == null)
                {
                    _base = new TestingWindowViewModel();
                }
                return _base;
            }
        }

        /// <summary>
        /// NoOverride gives null, Enabled gives true, and any other value gives false.
        /// </summary>
        public static bool? OverrideStatusToBool(FeatureFlagOverrideStatus status)
        {
            if (status == FeatureFlagOverrideStatus.NoOverride)
            {
                return null;
            }
            else return status == FeatureFlagOverrideStatus.Enabled;
        }

        /// <summary>
        /// All sub-models are built once, in declaration order, when Base is first created. Their
        /// interfaces read Base.mc only later, on first use.
        /// </summary>
        public AVSettingsTestingViewModel AVSettingsTestingViewModel { get; } = new AVSettingsTestingViewModel();
        public VirtualBackgroundTestingViewModel VirtualBackgroundTestingViewModel { get; } = new VirtualBackgroundTestingViewModel();
        public LanguageTestingViewModel LanguageTestingViewModel { get; } = new LanguageTestingViewModel();
        public AttachmentErrorTestingViewModel AttachmentErrorTestingViewModel { get; } = new AttachmentErrorTestingViewModel();
        public FeatureFlagTestingViewModel FeatureFlagTestingViewModel { get; } = new FeatureFlagTestingViewModel();
        public ProxyTestingViewModel ProxyTestingViewModel { get; } = new ProxyTestingViewModel();
        public PastaTestingViewModel PastaTestingViewModel { get; } = new PastaTestingViewModel();
        public AvatarTestingViewModel AvatarTestingViewModel { get; } = new AvatarTestingViewModel();
        public AppBannerTestingViewModel AppBannerTestingViewModel { get; } = new AppBannerTestingViewModel();
        public IntegrationTestingViewModel IntegrationTestingViewModel { get; } = new IntegrationTestingViewModel();
        public UpgradeTestingViewModel UpgradeTestingViewModel { get; } = new UpgradeTestingViewModel();
        public AddToGroupErrorTestingViewModel AddToGroupErrorTestingViewModel { get; } = new AddToGroupErrorTestingViewModel();
        /// <summary>
        /// Held here rather than set on Base, so Base is still first made when the testing window
        /// opens, once the avatar controller that AvatarTestingViewModel reads exists.
        /// </summary>
        private static MainController _mainController;
        /// <summary>
        /// Copies the static value at construction, so a later SetMainController call does not
        /// change an instance that already exists.
        /// </summary>
        public MainController mc = _mainController;

        public static void SetMainController(MainController mc)
        { _mainController = mc; }

        /// <summary>
        /// With a window already open, this only brings it to the foreground. Otherwise it creates
        /// a window bound to this model, registers it as FeatureTesting, hooks Closed, then shows
        /// and activates it.
        /// </summary>
        public void CreateWindow()
        {
            if (_window != null)
            {
                _windowController.State = AppWindowState.Foreground;
            }
            else
            {
                _window = new TestingWindow() { DataContext = this };
                _windowController = BreezeWindowController.CreateWindow(AppWindowType.FeatureTesting, AppWindowState.Foreground, _window);
                _window.Closed += WindowClosed;
                _window.Show();
                _window.Activate();
            }
        }
        
        private SLWindow? _window = null;

        private WindowController? _windowController = null;

        /// <summary>
        /// Removes the registration by window type and clears both references, so the next
        /// CreateWindow takes the creation branch.
        /// </summary>
        private void CloseWindow()
        {
            BreezeWindowController.DestroyWindow(AppWindowType.FeatureTesting);
            _windowController = null;
            _window = null;
        }

        private void WindowClosed(object sender, System.EventArgs e)
        {
            // Unhooks the handler before CloseWindow clears _window, while the reference is still
            // set.
            _window.Closed -= WindowClosed;
            CloseWindow();
        }
    }

}
