/*
 * Tracks whether an application upgrade state or an unsupported Windows version should be
 * surfaced, and opens or closes the upgrade popup by posting UpgradePopupIsOpenAction.
 * ConsumeStateImpl accepts sign-in and upgrade values only when their counters advance, while the
 * Windows flag arrives through a static event on WindowsUpgradeViewModel. Setters start async void
 * popup handlers before raising their change notifications, so those posts are not awaited. The
 * shutdown command closes the popup and, only for an available upgrade, posts a shutdown with a
 * fixed exit code.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Account;

using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using ECAPI = CyviVex.ECAPI;

namespace Breeze2.ViewModels.Toolbar
{
    public class UpgradeViewModel : EcapiViewModel<ECAPI.State>
    {
        private readonly IActionReceiver _actionReceiver;

        /// <summary>
        /// Holds the last provisioning counter accepted. It starts at zero, so the first state with
        /// a positive counter sets SignedIn.
        /// </summary>
        private long _provisioningCounter;

        private ECAPIUpgrade PrivatePrivateUpgrade;
        private bool PrivateSignedIn;
        private bool PrivateWindowsVersionNotSupported;

        private ECAPIUpgrade PrivateUpgrade
        {
            get { return PrivatePrivateUpgrade; }
            set
            {
                // A change first lets OnUpgradeChanged force the popup open, then lets
                // OnVisibleChanged open or close it according to Visible. Neither handler is
                // awaited.
                if (PrivatePrivateUpgrade == value) return;
                PrivatePrivateUpgrade = value;
                OnUpgradeChanged();
                Changed("Upgrade");
                Changed("HaveUpgradeState");
                OnVisibleChanged();
                Changed("Visible");
                Changed("Error");
                Changed();
            }
        }

        public ECAPIUpgrade Upgrade { get { return PrivateUpgrade; } }

        /// <summary>
        /// Opens the popup for any upgrade state other than None, but only once signed in.
        /// </summary>
        public async void OnUpgradeChanged()
        {
            if (SignedIn && Upgrade != ECAPIUpgrade.None)
            {
                await OpenPopup(true);
            }
        }

        public bool HaveUpgradeState { get { return Upgrade != ECAPIUpgrade.None; } }

        /// <summary>
        /// Error is set for an upgrade error, or for an unsupported Windows version when no upgrade
        /// state is pending. Available with unsupported Windows therefore gives false.
        /// </summary>
        public bool Error { get { return Upgrade == ECAPIUpgrade.Error || (Upgrade == ECAPIUpgrade.None && WindowsVersionNotSupported); } }

        public bool Visible { get { return HaveUpgradeState || WindowsVersionNotSupported; } }

        public async void OnVisibleChanged()
        {
            await ConsiderOpeningPopup();
        }

        public bool SignedIn
        {
            get { return PrivateSignedIn; }
            private set
            {
                if (PrivateSignedIn == value) return;
                PrivateSignedIn = value;
                OnSignedInChanged();
                Changed();
            }
        }

        public async void OnSignedInChanged()
        {
            await ConsiderOpeningPopup();
        }

        /// <summary>
        /// When signed out, nothing is posted and the popup is left as it is. When signed in, the
        /// popup is set to Visible, which may close it.
        /// </summary>
        private async Task ConsiderOpeningPopup()
        {
            if (SignedIn)
            {
                await OpenPopup(Visible);
            }
        }

        private async Task OpenPopup(bool open)
        {
            await _actionReceiver.Post(new UpgradePopupIsOpenAction { IsOpen = open });
        }

        public ICommand ShutdownCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await OpenPopup(false);

                    // Any upgrade state other than Available only closes the popup.
                    if (PrivateUpgrade == ECAPIUpgrade.Available)
                    {
                        await _actionReceiver.Post(new ShutdownAction { ExitCode = 42 });
                    }

                });
            }
        }

        public ICommand OpenPopupCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await OpenPopup(true);
                });
            }
        }

        public ICommand OpenWindowsUpdateCommand
        {
            get { return WindowsUpgradeViewModel.OpenWindowsUpdateCommand; }
        }

        public ICommand LearnMoreCommand
        {
            get { return WindowsUpgradeViewModel.LearnMoreCommand; }
        }

        public UpgradeViewModel(ECAPI.IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            _actionReceiver = actionReceiver;
            // The minimum supported version is stored once, as the format value of the
            // unsupported-OS warning.
            SetL10nValues("windows_nonSupportedOSVersionWarning", WindowsUpgradeViewModel.MinimumSupportedW10Version);
            // The handler is attached to a static event of WindowsUpgradeViewModel.
            WindowsUpgradeViewModel.WindowsVersionUnsupported += WindowsUpgradeViewModel_WindowsVersionUnsupported;
        }

        public bool WindowsVersionNotSupported
        {
            get { return PrivateWindowsVersionNotSupported; }
            set
            {
                if (PrivateWindowsVersionNotSupported == value) return;
                PrivateWindowsVersionNotSupported = value;
                Changed("Error");
                OnVisibleChanged();
                Changed("Visible");
                Changed("WindowsVersionNotSupported");
            }
        }

        private void WindowsUpgradeViewModel_WindowsVersionUnsupported(object sender, bool e)
        {
            WindowsVersionNotSupported = e;
        }

        protected override async Task ConsumeStateImpl(ECAPI.State state)
        {
            if (state.Provisioning.Counter > _provisioningCounter)
            {
                // SignedIn becomes true only when provisioning has reached its Done page.
                SignedIn = state.Provisioning.Pasta.Page == ProvisioningPastaPage.Done;
                _provisioningCounter = state.Provisioning.Counter;
            }

            // Upgrade state is gated by the inherited Counter, so a repeated or older setup
            // snapshot leaves Upgrade unchanged.
            if (state.Setup.Counter > Counter)
            {
                PrivateUpgrade = state.Setup.Upgrade;
                Counter = state.Setup.Counter;
            }


        }
    }
}
