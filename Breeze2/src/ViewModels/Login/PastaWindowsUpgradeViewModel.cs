/*
 * Drives the Windows-upgrade warning popup on the main window. The constructor registers the
 * instance with PopupController and subscribes to WindowsUpgradeViewModel's static
 * WindowsVersionUnsupported event. That flag, DismissedSignupWarning and Page together decide
 * IntendingToShow, and each of their setters re-checks it. ShowCommand posts a ChangePopupAction
 * through the action receiver. Accept applies the visibility of any ChangePopupAction it receives,
 * and a hide marks the warning dismissed.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Account;
using JetBrains.Annotations;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Login
{
    public class PastaWindowsUpgradeViewModel : ViewModel, IModalObjectAccept, IModal
    {
        public Breeze2Popup Popup { get { return Breeze2Popup.WindowsUpgradeWarning; } }

        public int ZIndex
        {
            get { return _zIndex; }
            set { if (_zIndex == value) return; _zIndex = value; Changed("ZIndex"); }
        }
        int _zIndex;

        public bool Visible
        {
            get { return _visible; }
            set { if (_visible == value) return; _visible = value; Changed("Visible"); }
        }
        bool _visible;

        // Don't allow this to be shown once signed in
        public Task<bool> Accept(ChangePopupAction action)
        {
            // Only a show request is refused while signed in; a hide request always passes, so an
            // open popup can still be closed after sign-in.
            if (Application.Current is App app && app.Controller.SignedIn &&
                action.Visible)
                return Task.FromResult(false);

            Visible = action.Visible;
            return Task.FromResult(true);
        }

        readonly IActionReceiver _actionReceiver;

        public bool WindowsVersionUnsupported
        {
            get { return _windowsVersionUnsupported; }
            private set
            {
                if (_windowsVersionUnsupported == value) return;
                _windowsVersionUnsupported = value;
                OnIntendingToShowChanged();
                Changed("IntendingToShow");
                Changed("WindowsVersionUnsupported");
            }
        }
        bool _windowsVersionUnsupported;

        private void WindowsVersionUnsupportedChanged(object sender, bool e)
        {
            WindowsVersionUnsupported = e;
        }

        public bool DismissedSignupWarning
        {
            get { return _dismissedSignupWarning; }
            set
            {
                if (_dismissedSignupWarning == value) return;
                _dismissedSignupWarning = value;
                OnIntendingToShowChanged();
                Changed("IntendingToShow");
                Changed("DismissedSignupWarning");
            }
        }
        /// <summary>
        /// Starts true, so the warning cannot show until something sets this to false, even on an
        /// unsupported OS with the email page active.
        /// </summary>
        bool _dismissedSignupWarning = true;

        public ProvisioningPastaPage Page
        {
            get { return _page; }
            set
            {
                if (_page == value) return;
                _page = value;
                OnIntendingToShowChanged();
                Changed("IntendingToShow");
                Changed("Page");
            }
        }
        ProvisioningPastaPage _page;

        /// <summary>
        /// Example: unsupported OS, DismissedSignupWarning false and Page Email give true; any one
        /// of them failing gives false.
        /// </summary>
        public bool IntendingToShow =>
            WindowsVersionUnsupported && !DismissedSignupWarning && Page == ProvisioningPastaPage.Email;

        /// <summary>
        /// Only reaching the all-true state triggers ShowCommand; nothing here hides the popup when
        /// the condition turns false again.
        /// </summary>
        public void OnIntendingToShowChanged()
        {
            if (IntendingToShow)
            {
                ShowCommand.Execute(true);
            }
        }

        public PastaWindowsUpgradeViewModel([NotNull] IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);

            _actionReceiver = actionReceiver;

            SetL10nValues("windows_nonSupportedOSVersionWarning",
                WindowsUpgradeViewModel.MinimumSupportedW10Version);

            WindowsUpgradeViewModel.WindowsVersionUnsupported += WindowsVersionUnsupportedChanged;
        }

        public ICommand ShowCommand => new AsyncCommand(async param =>
        {
            // A null or false parameter means hide. If Visible already matches, nothing is posted,
            // so repeated show requests while open do nothing.
            var visible = param != null && (bool)param;
            if (Visible == visible) return;
            await _actionReceiver.Post(new ChangePopupAction
                { Popup = Breeze2Popup.WindowsUpgradeWarning, Visible = visible});

            // Once hidden, IntendingToShow stays false, so later Page or OS-flag changes cannot
            // bring the warning back.
            if (!visible)
                DismissedSignupWarning = true;
        });
    }
}
