/*
 * Holds the display values of a consultation call and derives the banner text from them. Each
 * setter compares the old and new value: plain equality for enums and bools, ordinal comparison
 * for strings, and Equals for object references. It raises change notifications only when the
 * value differs. ConsultationInfo has no field of its own and is recomputed on every read from
 * Classification, State and CallTimeFormatted. The constructor only links the parent and builds a
 * call interface from the client.
 */
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Breeze2.Controller.ECAPI;
using Enum = System.Enum;
using StringComparison = System.StringComparison;

namespace Breeze2.ViewModels.Call
{
    /// <summary>
    /// Display state for a consultation call; the values flow in from the parent through the
    /// proxied setters.
    /// </summary>
    public class ConsultViewModel : ChildViewModel<CallViewModel>
    {
        /// <summary>
        /// Built once in the constructor from the client that is passed in; readonly, so it cannot
        /// be replaced afterwards.
        /// </summary>
        private readonly IEcapiCallInterface _ecapiCallClient;

        private ECAPICallState _state;
        private string _callTimeFormatted;
        private ECAPICallClassification _classification;
        private bool _videoMute;
        private bool _audioMute;
        private int _numStreams;
        private ICommand _toggleAudioMuteCommand;
        private ICommand _toggleVideoMuteCommand;
        private ParticipantViewModel _primaryParticipant;
        private bool _callNotEnded;
        private bool _callHasVideo;
        private bool _callInCall;
        /// <summary>
        /// Backs EndedReason even though the field name differs.
        /// </summary>
        private ECAPICallEndedReason _endReason;
        /// <summary>
        /// Kept separate from _callHasVideo; neither flag is derived from the other in this class,
        /// so each must be set on its own.
        /// </summary>
        private bool _callReallyHasVideo;
        private bool _receivingContent;

        #region Properties

        [ProxiedFromParent]
        public ECAPICallState State
        {
            get => _state;
            private set
            {
                // State, CallTimeFormatted and Classification all feed ConsultationInfo, so each
                // of their setters raises it.
                if (_state == value) return;
                _state = value;
                // Raised before State so that bindings on ConsultationInfo already see the new
                // state.
                Changed(nameof(ConsultationInfo));
                Changed(nameof(State));
            }
        }

        [ProxiedFromParent]
        public string CallTimeFormatted
        {
            get => _callTimeFormatted;
            private set
            {
                // Ordinal comparison treats null as equal to null, so repeated null values raise
                // nothing, while any difference in characters counts as a change.
                if (string.Equals(_callTimeFormatted, value, StringComparison.Ordinal)) return;
                _callTimeFormatted = value;
                // Raised on every change of the time text because the InCall case returns
                // CallTimeFormatted directly, so each new time string refreshes the banner.
                Changed(nameof(ConsultationInfo));
                Changed(nameof(CallTimeFormatted));
            }
        }

        [ProxiedFromParent]
        public ECAPICallClassification Classification
        {
            get => _classification;
            private set
            {
                if (_classification == value) return;
                _classification = value;
                // ConsultationIsConference depends only on Classification, so it is raised only
                // here.
                Changed(nameof(ConsultationIsConference));
                Changed(nameof(ConsultationInfo));
                Changed(nameof(Classification));
            }
        }

        [ProxiedFromParent]
        public bool VideoMute
        {
            get => _videoMute;
            private set
            {
                // Returning early on an unchanged value means that setting the same value again
                // raises no PropertyChanged.
                if (_videoMute == value) return;
                _videoMute = value;
                Changed(nameof(VideoMute));
            }
        }

        [ProxiedFromParent]
        public bool AudioMute
        {
            get => _audioMute;
            private set
            {
                if (_audioMute == value) return;
                _audioMute = value;
                Changed(nameof(AudioMute));
            }
        }

        [ProxiedFromParent]
        public int NumStreams
        {
            get => _numStreams;
            private set
            {
                if (_numStreams == value) return;
                _numStreams = value;
                Changed(nameof(NumStreams));
            }
        }

        [ProxiedFromParent]
        public ICommand ToggleAudioMuteCommand
        {
            get => _toggleAudioMuteCommand;
            private set
            {
                // The static Equals handles null on either side; it compares references unless the
                // command type overrides Equals, so a new but equivalent command instance still
                // raises a change.
                if (Equals(_toggleAudioMuteCommand, value)) return;
                _toggleAudioMuteCommand = value;
                Changed(nameof(ToggleAudioMuteCommand));
            }
        }

        [ProxiedFromParent]
        public ICommand ToggleVideoMuteCommand
        {
            get => _toggleVideoMuteCommand;
            private set
            {
                if (Equals(_toggleVideoMuteCommand, value)) return;
                _toggleVideoMuteCommand = value;
                Changed(nameof(ToggleVideoMuteCommand));
            }
        }

        [ProxiedFromParent]
        public ParticipantViewModel PrimaryParticipant
        {
            get => _primaryParticipant;
            private set
            {
                // Same null-tolerant Equals check as the commands; replacing the participant with
                // a different instance raises a change even if it describes the same person.
                if (Equals(_primaryParticipant, value)) return;
                _primaryParticipant = value;
                Changed(nameof(PrimaryParticipant));
            }
        }

        [ProxiedFromParent]
        public bool CallNotEnded
        {
            get => _callNotEnded;
            private set
            {
                if (_callNotEnded == value) return;
                _callNotEnded = value;
                Changed(nameof(CallNotEnded));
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
        public bool CallInCall
        {
            get => _callInCall;
            private set
            {
                if (_callInCall == value) return;
                // ConsultationInfo reads State, not this flag, so a change here does not refresh
                // the banner.
                _callInCall = value;
                Changed(nameof(CallInCall));
            }
        }

        [ProxiedFromParent]
        public ECAPICallEndedReason EndedReason
        {
            get => _endReason;
            private set
            {
                if (_endReason == value) return;
                _endReason = value;
                Changed(nameof(EndedReason));
            }
        }

        [ProxiedFromParent]
        public bool CallReallyHasVideo
        {
            get => _callReallyHasVideo;
            private set
            {
                if (_callReallyHasVideo == value) return;
                _callReallyHasVideo = value;
                Changed(nameof(CallReallyHasVideo));
            }
        }

        [ProxiedFromParent]
        public bool ReceivingContent
        {
            get => _receivingContent;
            private set
            {
                if (_receivingContent == value) return;
                _receivingContent = value;
                Changed(nameof(ReceivingContent));
            }
        }

        /// <summary>
        /// True only for ConsultationConference; ConsultationTransfer and every other
        /// classification give false.
        /// </summary>
        public bool ConsultationIsConference => Classification == ECAPICallClassification.ConsultationConference;

        /// <summary>
        /// Text for the consult banner: "calling" while setting up, the running call time once Up,
        /// and empty otherwise.
        /// </summary>
        public string ConsultationInfo
        {
            get
            {
                // Classifications other than the two consultation kinds always give empty text,
                // whatever the state.
                if (Classification == ECAPICallClassification.ConsultationConference ||
                    Classification == ECAPICallClassification.ConsultationTransfer)
                {
                    // States outside this switch, including ended ones, fall through to
                    // string.Empty.
                    switch (State)
                    {
                    case ECAPICallState.Dialling:
                    case ECAPICallState.Waiting:
                    case ECAPICallState.WaitingToConnect:
                        // All three set-up states share one localised key, so Dialling, Waiting
                        // and WaitingToConnect show the same text.
                        return L10niseDirectly("call_calling");
                    case ECAPICallState.InCall:
                        // This may be null if the formatted time has not been set yet.
                        return CallTimeFormatted;
                    }
                }

                // For example, a ConsultationTransfer in an ended state, or any call with a
                // non-consultation classification, gives empty text.
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// NotNull is an analyser annotation only and adds no runtime null check.
        /// </summary>
        public ConsultViewModel([NotNull] IEcapiClient client, [NotNull] CallViewModel cvm)
            : base(cvm)
        {
            _ecapiCallClient = new EcapiCallInterface(client);
        }
    }
}
