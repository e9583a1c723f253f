/*
 * Backs the invite panel of a call: the copy-link and email commands need conference invite
 * options from ECAPI, which are fetched once and cached, while CopyDN uses the parent's
 * ConferenceDN directly. A command run before the options arrive sets its spinner flag and calls
 * RequestInfo. When the options come back, RequestInfo re-runs each command whose spinner is set,
 * and that second run takes the branch that copies or sends. The spinners, cached options and
 * in-flight flag are shared between the commands and RequestInfo, and successful actions close the
 * panel by clearing Visible.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using CyviVex.Common;
using Breeze2.Support;
using CyviVex.ECAPI;
using Breeze2.Controller.ECAPI;
using Clipboard = Breeze2.Support.ClipboardHelpers;

namespace Breeze2.ViewModels.Call
{
    public class InviteViewModel : ViewModel
    {
        /// <summary>
        /// The parent call view model is held directly, since this class derives from ViewModel
        /// rather than ChildViewModel.
        /// </summary>
        private readonly CallViewModel _callViewModel;

        private bool _linkSpinner;
        private bool _emailSpinner;

        public bool LinkSpinner
        {
            get => _linkSpinner;
            set
            {
                if (_linkSpinner == value) return;
                _linkSpinner = value;
                Changed(nameof(LinkSpinner));
            }
        }

        public bool EmailSpinner
        {
            get => _emailSpinner;
            set
            {
                if (_emailSpinner == value) return;
                _emailSpinner = value;
                Changed(nameof(EmailSpinner));
            }
        }

        public InviteViewModel([NotNull] IEcapiClient client, [NotNull] CallViewModel cvm)
        {
            _callViewModel = cvm;
            _ecapiCallInterface = new EcapiCallInterface(client);
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed(nameof(Visible));
            }
        }

        public async Task RequestInfo()
        {
            // The guard makes overlapping calls return at once: a second command run while a
            // request is pending only sets its spinner, and the pending request serves it when it
            // finishes.
            if (!_hasInfo && !_requestingInfo)
            {
                _requestingInfo = true;

                var res = await _ecapiCallInterface.ConferenceInviteOptions(_callViewModel.CallId);

                // A null result clears both spinners and resets the in-flight flag so a later
                // click can retry; the error box appears only while the panel is visible.
                if (res == null)
                {
                    _hasInfo = false;
                    LinkSpinner = false;
                    EmailSpinner = false;

                    if (Visible)
                    {
                        MessageBox.Show(
                            L10niseDirectly("error_online_not_connected"),
                            L10niseDirectly("error_online_not_connected_title"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }

                    _requestingInfo = false;
                    return;
                }

                _options = res;
                _hasInfo = true;

                // Re-executing now that _hasInfo is true runs the command's copy branch. Email is
                // checked separately, so if both spinners were set, both pending actions run.
                if (LinkSpinner)
                {
                    CopyLinkCommand.Execute(null);
                    LinkSpinner = false;
                }

                if (EmailSpinner)
                {
                    OpenEmailCommand.Execute(null);
                    EmailSpinner = false;
                }

                _requestingInfo = false;
            }
        }

        public ICommand CopyLinkCommand
        {
            get => new AsyncCommand(async _ =>
            {
                if (!_hasInfo)
                {
                    LinkSpinner = true;

                    await RequestInfo();
                }
                else
                {
                    // Copying also tells the parent's notifications view model, then closes the
                    // panel.
                    Clipboard.SetText(_options.Url);
                    _callViewModel.CallNotificationsViewModel.CopyLink();
                    Visible = false;
                }
            });
        }

        public ICommand OpenEmailCommand
        {
            get => new AsyncCommand(async _ =>
            {
                if (!_hasInfo)
                {
                    EmailSpinner = true;
                    await RequestInfo();
                }
                else
                {
                    // On failure the panel stays open and a generic error is shown.
                    var success = await ProcessSpawner.SendEmail(_options.EmailLink);

                    if (success)
                    {
                        Visible = false;
                    }
                    else
                    {
                        ErrorDialog.ShowGenericError();
                    }
                }
            });
        }

        /// <summary>
        /// Synchronous, and needs no fetched options, so it works before RequestInfo has succeeded.
        /// </summary>
        public ICommand CopyDN => new BasicCommand(_ =>
        {
            Clipboard.SetText(_callViewModel.ConferenceDN);
            _callViewModel.CallNotificationsViewModel.CopyDN();
            Visible = false;
        });

        private readonly IEcapiCallInterface _ecapiCallInterface;

        /// <summary>
        /// _hasInfo becomes true only on a successful fetch and is never reset here, so once a
        /// fetch succeeds no further request is made for this instance.
        /// </summary>
        private bool _hasInfo;
        private bool _requestingInfo;

        private ConferenceInviteOptions _options;

        #region Fields

        private bool _visible;

        #endregion
    }
}
