/*
 * Backs the incoming-call prompt: it reads the pending ECAPI call and exposes redirect details, an
 * ignored flag, and ignore, reject and answer commands. Ignore and reject go through an
 * EcapiCallInterface built from the client with this call's CallId, while answer goes through the
 * parent's CallController. Replacing Call re-announces every property derived from it. A handler
 * attached in the constructor reacts to the label and key notifications by pushing both values
 * into SetL10nValues on the UI dispatcher.
 */
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using CyviVex.Common;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using ECAPI = CyviVex.ECAPI;
using RedirectReason = CyviVex.ECAPI.Enums.RedirectReason;
using StringComparison = System.StringComparison;

namespace Breeze2.ViewModels.Call
{
    public class IncomingCallViewModel : ChildViewModel<CallViewModel>
    {
        private readonly IEcapiCallInterface _ecapiCallInterface;

        private ECAPI.Call _call;
        private string _callId;
        private bool _callHasVideo;
        private ParticipantViewModel _primaryParticipant;
        private CallController _callController;

        #region Properties

        [ProxiedFromParent]
        public ECAPI.Call Call
        {
            get => _call;
            private set
            {
                if (Equals(_call, value)) return;
                _call = value;
                // Every listed name is computed from Call, so one assignment refreshes them all;
                // the RedirectL10nKey and RedirectDisplayLabel notifications also fire the
                // localisation handler registered in the constructor.
                Changed(nameof(RedirectReason));
                Changed(nameof(RedirectL10nKey));
                Changed(nameof(CallIsRedirected));
                Changed(nameof(CallRedirectIsHuntGroup));
                Changed(nameof(RedirectDisplayLabel));
                Changed(nameof(Ignored));
                Changed(nameof(Call));
            }
        }

        [ProxiedFromParent]
        public string CallId
        {
            get => _callId;
            private set
            {
                if (string.Equals(_callId, value, StringComparison.Ordinal)) return;
                _callId = value;
                Changed(nameof(CallId));
            }
        }

        [ProxiedFromParent]
        public bool CallHasVideo
        {
            get => _callHasVideo;
            private set
            {
                if (_callHasVideo == value) return;
                _callHasVideo = value;
                Changed(nameof(CallHasVideo));
            }
        }

        [ProxiedFromParent]
        public ParticipantViewModel PrimaryParticipant
        {
            get => _primaryParticipant;
            private set
            {
                if (Equals(_primaryParticipant, value)) return;
                _primaryParticipant = value;
                Changed(nameof(PrimaryParticipant));
            }
        }

        [ProxiedFromParent]
        public CallController CallController
        {
            get => _callController;
            private set
            {
                if (Equals(_callController, value)) return;
                _callController = value;
                Changed(nameof(CallController));
            }
        }

        /// <summary>
        /// With a null Call this falls back to None, so RedirectL10nKey gives the normal key when
        /// there is no call.
        /// </summary>
        public ECAPI.Enums.RedirectReason RedirectReason => this.Call?.RedirectReason ?? ECAPI.Enums.RedirectReason.None;
        /// <summary>
        /// A null Call compares null against None and counts as redirected, unlike
        /// RedirectReason, which falls back to None.
        /// </summary>
        public bool CallIsRedirected => this.Call?.RedirectReason != ECAPI.Enums.RedirectReason.None;
        /// <summary>
        /// False for a null Call, since null never equals HuntGroup.
        /// </summary>
        public bool CallRedirectIsHuntGroup => this.Call?.RedirectReason == ECAPI.Enums.RedirectReason.HuntGroup;
        /// <summary>
        /// Prefers TargetName and uses TargetLabel only when the name is null; the result is null
        /// when Call is null.
        /// </summary>
        public string RedirectDisplayLabel => this.Call?.TargetName ?? this.Call?.TargetLabel;
        /// <summary>
        /// A null Call counts as not ignored.
        /// </summary>
        public bool Ignored => this.Call?.Ignored ?? false;
        /// <summary>
        /// Forwarding and hunt groups have their own keys; every reason not listed, including None,
        /// gives the normal key.
        /// </summary>
        public string RedirectL10nKey => RedirectReason switch
        {
            ECAPI.Enums.RedirectReason.Forward => "call_incoming_forwardedFrom",
            ECAPI.Enums.RedirectReason.HuntGroup => "call_incoming_toHuntGroup",
            _ => "call_incoming_normal"
        };
        #endregion

        #region Commands

        public ICommand IgnoreCommand
        {
            // Each read builds a new AsyncCommand, and the command reads CallId when it runs, not
            // when it is created.
            get => new AsyncCommand(async _ =>
                {
                    await _ecapiCallInterface.Ignore(CallId);
                });
        }

        public ICommand RejectCommand
        {
            get => new AsyncCommand(async _ =>
                {
                    await _ecapiCallInterface.Reject(CallId);
                });
        }

        public ICommand AnswerCommand
        {
            get => new AsyncCommand(async _ => 
                { 
                    // This uses the parent's CallController rather than this class's
                    // CallController property; HangupAndAnswer receives the incoming call's id.
                    await _parent.CallController
                        .HangupAndAnswer(CallId);
                });
        }

        #endregion

        public IncomingCallViewModel([NotNull] ECAPI.IEcapiClient client, [NotNull] CallViewModel cvm)
            : base(cvm)
        {
            _ecapiCallInterface = new EcapiCallInterface(client);
            // Only the label and key notifications matter here; every other property change passes
            // through untouched.
            base.PropertyChanged += (s,e) =>
            {
                switch (e.PropertyName)
                {
                case nameof(RedirectDisplayLabel):
                case nameof(RedirectL10nKey):
                    // Dispatcher.Invoke runs SetL10nValues on the UI thread and blocks the
                    // notifying thread until it finishes. Because the Call setter raises both
                    // names, one Call change runs SetL10nValues twice with the same values.
                    Application.Current.Dispatcher.Invoke(() => 
                        SetL10nValues(RedirectL10nKey, RedirectDisplayLabel)
                    );
                    break;
                }
            };
        }
    }
}
