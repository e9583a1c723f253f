/*
 * Drives a speed test popup from application state: each state update reaches ConsumeStateImpl,
 * which copies the connection flag, media availability and test flag, then formats receive and
 * send speeds into number text plus a unit key. Every setter raises change notices only when the
 * value really changes, and it also raises them for the computed properties TestRunning,
 * ShowSpinner, ShowSpeeds and MediaSummaryKey that read it. The two commands post an action that
 * hides this popup or ask the account interface, built on the same client as the base, to run a
 * bandwidth test. Results then come back through later state updates.
 */
using JetBrains.Annotations;
using System;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System.Threading.Tasks;

// ReSharper disable UnusedVariable

namespace Breeze2.ViewModels.Account {
    public class SpeedTestViewModel : EcapiViewModel<State>, IModal {
        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiAccountInterface _ecapiAccountInterface;
        // ReSharper disable once InconsistentNaming
        public Breeze2Popup Popup => Breeze2Popup.SpeedTest;

        private int zIndex;

        public int ZIndex
        {
            get => zIndex;
            set
            {
                if (zIndex == value) return;
                zIndex = value;
                Changed("ZIndex");
            }
        }
        
        private bool visible;

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                visible = value;
                Changed("Visible");
            }
        }

        /// <summary>
        /// Each read builds a new command. Closing posts a ChangePopupAction with Visible false for
        /// this popup instead of setting Visible here.
        /// </summary>
        [NotNull]
        public ICommand CloseCommand => new AsyncCommand(async _ => await _actionReceiver.Post(new ChangePopupAction {Popup = Popup, Visible = false}));
        /// <summary>
        /// This only starts the test. Progress and results arrive later through ConsumeStateImpl.
        /// </summary>
        [NotNull]
        public ICommand RunTestCommand => new AsyncCommand(async _ => await _ecapiAccountInterface.RunBandwidthTest());


        private MediaAvailability mediaAvailability;
        public MediaAvailability MediaAvailability
        {
            get => mediaAvailability;
            // TestRunning, ShowSpinner, ShowSpeeds and MediaSummaryKey are all computed from this
            // value, so each is notified here. Dropping one would leave the bound view stale.
            private set {
                if (mediaAvailability == value) return;
                mediaAvailability = value;
                Changed("TestRunning");
                Changed("ShowSpinner");
                Changed("ShowSpeeds");
                Changed("MediaSummaryKey");
                Changed("MediaAvailability");
            }
        }

        [CanBeNull]
        private string _receiveBandwidth;

        [CanBeNull]
        public string ReceiveBandwidth {
            get => _receiveBandwidth;
            private set {
                // Ordinal equality also treats null as equal to null, so a repeated null raises no
                // change notice.
                if (string.Equals(_receiveBandwidth, value, StringComparison.Ordinal)) return;
                _receiveBandwidth = value;
                Changed("ReceiveBandwidth");
            }
        }

        [CanBeNull]
        private string _receiveUnitKey;

        [CanBeNull]
        public string ReceiveUnitKey {
            get => _receiveUnitKey;
            private set {
                if (string.Equals(_receiveUnitKey, value, StringComparison.Ordinal)) return;
                _receiveUnitKey = value;
                Changed("ReceiveUnitKey");
            }
        }

        [CanBeNull]
        private string _sendBandwidth;

        [CanBeNull]
        public string SendBandwidth {
            get => _sendBandwidth;
            private set {
                if (string.Equals(_sendBandwidth, value, StringComparison.Ordinal)) return;
                _sendBandwidth = value;
                Changed("SendBandwidth");
            }
        }

        [CanBeNull]
        private string _sendUnitKey;

        [CanBeNull]
        public string SendUnitKey {
            get => _sendUnitKey;
            private set {
                if (string.Equals(_sendUnitKey, value, StringComparison.Ordinal)) return;
                _sendUnitKey = value;
                Changed("SendUnitKey");
            }
        }

        private bool _testExplicitlyRunning;

        /// <summary>
        /// This is private and set only from the state's TestRunning flag. It raises notices for
        /// the public properties that read it.
        /// </summary>
        private bool TestExplicitlyRunning {
            get => _testExplicitlyRunning;
            set {
                if (_testExplicitlyRunning == value) return;
                _testExplicitlyRunning = value;
                Changed("TestRunning");
                Changed("ShowSpinner");
                Changed("ShowSpeeds");
                Changed("TestExplicitlyRunning");
            }
        }

        /// <summary>
        /// Unknown, MeasuringWaiting and Measuring count as running even when no test was started
        /// explicitly, so the spinner also shows before the first result arrives.
        /// </summary>
        public bool TestRunning => TestExplicitlyRunning
                                   || MediaAvailability == MediaAvailability.Unknown
                                   || MediaAvailability == MediaAvailability.MeasuringWaiting
                                   || MediaAvailability == MediaAvailability.Measuring;

        /// <summary>
        /// Starts false, so ShowSpinner is true until a state update reports a connection.
        /// </summary>
        private bool _connected = false;

        public bool Connected {
            get => _connected;
            private set {
                if (_connected == value) return;
                _connected = value;
                Changed("ShowSpinner");
                Changed("ShowSpeeds");
                Changed("Connected");
            }
        }

        /// <summary>
        /// Values without a case, such as Unknown or Measuring, give a single space so the
        /// bound text keeps its line height instead of collapsing.
        /// </summary>
        public string MediaSummaryKey {
            get
            {
                switch (MediaAvailability)
                {
                    case MediaAvailability.Failed: return "speedtest_testFailed";
                    case MediaAvailability.VideoOverrideLimit: return "speedtest_resultVideoOverride";
                    case MediaAvailability.AudioOnly: return "speedtest_resultAudioOnly";
                    case MediaAvailability.VideoPoorNoPcSharing: return "speedtest_resultBasic";
                    case MediaAvailability.VideoGood:
                    case MediaAvailability.VideoMedium: return "speedtest_resultAverage";
                    case MediaAvailability.VideoExcellent: return "speedtest_resultOk";
                    case MediaAvailability.VideoAndContentExcellent: return "speedtest_resultVideoContentExcellent";
                    case MediaAvailability.VideoCpuLimited: return "speedtest_resultCpuCapped";
                    case MediaAvailability.MobileNetworkDependant: return "speedtest_resultMobileNetwork";
                    default: return " ";
                }
            }
        }

        /// <summary>
        /// For example, when connected with VideoGood and no test flag, this gives false, which
        /// lets ShowSpeeds turn true.
        /// </summary>
        public bool ShowSpinner => TestRunning || !Connected;
        /// <summary>
        /// MeasuringWaiting is not listed because TestRunning already makes ShowSpinner true for
        /// it. Failed, VideoOverrideLimit and MobileNetworkDependant hide the numbers even when the
        /// spinner is off.
        /// </summary>
        public bool ShowSpeeds => !ShowSpinner
                                  && MediaAvailability != MediaAvailability.Failed
                                  && MediaAvailability != MediaAvailability.Measuring
                                  && MediaAvailability != MediaAvailability.Unknown
                                  && MediaAvailability != MediaAvailability.VideoOverrideLimit
                                  && MediaAvailability != MediaAvailability.MobileNetworkDependant;


        /// <summary>
        /// The popup registers with PopupController for the main window before the fields are
        /// assigned.
        /// </summary>
        public SpeedTestViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client) {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
            _ecapiAccountInterface = new EcapiAccountInterface(client);
        }

        /// <summary>
        /// Picks a unit by size and returns Div so callers can scale another number to that unit.
        /// For example, 2500000 gives "2.5" with the Mbits key and Div 1000000, while 750000 gives
        /// "750.00" with the kbits key and Div 1000. The text uses the current culture's decimal
        /// separator.
        /// </summary>
        private static SpeedTestFormat Format(float speed) {
            string val;
            string key;
            double div;
            if (speed >= 1000000) {
                double speedInMb = speed / 1000000d;
                div = 1000000;
                val = speedInMb.ToString("f1");
                key = "speedtest_Mbits";
            } else {
                double speedInKb = speed / 1000f;
                div = 1000;
                val = speedInKb.ToString("f2");
                key = "speedtest_kbits";
            }
            
            return new SpeedTestFormat { Value = val, Key = key, Div = div };
        }
        protected override async Task ConsumeStateImpl(State state) {
            var net = state.Options.Network;
            float rcv = net.ReceiveBandwidth;
            float rcvMax = net.ReceiveBandwidthMaxDisplay;
            float snd = net.SendBandwidth;
            float sndMax = net.SendBandwidthMaxDisplay;

            // The three status values are copied before the speeds, and each one notifies only if
            // it changed.
            Connected = state.Setup.EvsipConnected;
            MediaAvailability = net.MediaAvailability;
            TestExplicitlyRunning = net.TestRunning;
            
            // At or above the display cap, the cap is shown through the speedtest_value_greater
            // text. For example, rcv 12000000 and rcvMax 10000000 give Format(10000000), so Div is
            // 1000000 and 10 is passed with the Mbits key.
            if (rcv >= rcvMax) {
                SpeedTestFormat res = Format(rcvMax);
                ReceiveBandwidth = L10niseDirectly("speedtest_value_greater", rcvMax / res.Div);
                ReceiveUnitKey = res.Key;
            } else {
                SpeedTestFormat res = Format(rcv);
                ReceiveBandwidth = res.Value;
                ReceiveUnitKey = res.Key;
            }

            // The send side follows the same cap rule as the receive side.
            if (snd >= sndMax) {
                SpeedTestFormat res = Format(sndMax);
                SendBandwidth = L10niseDirectly("speedtest_value_greater", sndMax / res.Div);
                SendUnitKey = res.Key;
            } else {
                SpeedTestFormat res = Format(snd);
                SendBandwidth = res.Value;
                SendUnitKey = res.Key;
            }
        }
    }
}
