/*
 * Holds smart-layout state pushed in by a native library through a registered callback, and the
 * composite video layout taken from controller state updates. The constructor registers a delegate
 * kept in a field. Each native call updates On, LayoutCounter and LayoutInfo, and raises NewLayout
 * only when the enabled state did not change. ConsumeStateImpl accepts a composite layout only
 * from a state whose counter is newer than the one already held. The commands record a size
 * reported by the view and forward a layout name string to the call interface.
 */
namespace Breeze2.ViewModels.Call
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Breeze2.Controller;
    using Breeze2.Controller.Actions;
    using Breeze2.Controller.ECAPI;

    using CyviVex.Common;
    using CyviVex.ECAPI;
    using CyviVex.ECAPI.Enums;
    using CyviVex.Video;

    using Serilog;

    public class SmartLayouts : ControllerBase<VideoStateSection>
    {
        /// <summary>
        /// Cdecl matches the native import, and the enabled flag is marshalled as a single byte.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SignalRendererCallback([MarshalAs(UnmanagedType.I1)] bool enabled, SmartLayoutStruct rtp_layout, uint counter);

        /// <summary>
        /// Keeps the delegate alive as long as this object, so the garbage collector cannot reclaim
        /// it while native code still holds its function pointer.
        /// </summary>
        private readonly SignalRendererCallback _cb;
        private readonly IEcapiCallInterface _callClient;

        public SmartLayouts(IEcapiClient client, IActionReceiver actionReceiver)
            : base(client, actionReceiver)
        {
            _cb = Callback;
            _callClient = new EcapiCallInterface(client);
            // Registration runs after _cb is assigned, so the native side receives the delegate
            // that is being kept alive.
            sml_set_signal_renderer_callback(_cb);
        }

        private Size _Size;
        public Size Size
        {
            get
            {
                return _Size;
            }
            set
            {
                // Width and height are compared, so reporting the same size twice raises no change
                // notification.
                if (Size.Equals(_Size, value))
                {
                    return;
                }
                _Size = value;
                Changed(nameof(Size));
            }
        }

        private bool _On;
        public bool On
        {
            get
            {
                return _On;
            }
            set
            {
                if (_On == value)
                {
                    return;
                }
                _On = value;
                Changed(nameof(On));
            }
        }
        private SmartLayoutStruct _LayoutInfo;
        public SmartLayoutStruct LayoutInfo
        {
            get
            {
                return _LayoutInfo;
            }
            set
            {
                // Notification is skipped when the incoming struct equals the current one.
                if (_LayoutInfo.Equals(value))
                {
                    return;
                }
                _LayoutInfo = value;
                Changed(nameof(LayoutInfo));
            }
        }

        private uint _LayoutCounter;
        public uint LayoutCounter
        {
            get
            {
                return _LayoutCounter;
            }
            set
            {
                if (_LayoutCounter == value)
                {
                    return;
                }
                _LayoutCounter = value;
                Changed(nameof(LayoutCounter));
            }
        }

        [DllImport(@"CyviVex.Adjunct.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void sml_set_signal_renderer_callback(SignalRendererCallback cb);

        public delegate void NewLayoutHandler(SmartLayoutStruct layout, uint counter);

        /// <summary>
        /// New smart layout has arrived -> set new parameters
        /// </summary>
        public void Callback(bool enabled, SmartLayoutStruct layout, uint counter)
        {
            // The previous state is read before On is overwritten, so an on/off change can be
            // detected below.
            bool old_on = On;
            On = enabled;
            LayoutCounter = counter;
            LayoutInfo = layout;

            // A callback that changes the enabled state is only logged. For example, off followed
            // by two enabled callbacks logs "enabled" on the first and raises NewLayout only on
            // the second.
            if (old_on != enabled)
            {
                var enabledStr = enabled ? "enabled" : "disabled";
                Log.Debug($"Smart layouts {enabledStr}");
            }
            else
            {
                // The null-conditional call avoids an exception when nothing has subscribed.
                NewLayout?.Invoke(layout, counter);
            }
        }

        public event NewLayoutHandler NewLayout;

        public ICommand ReportSizeForcedCommand
        {
            get { return new AsyncCommand(async param =>
            {

                // The parameter must be a boxed Size. Null or any other type throws at this cast.
                var max = (Size)param;
                if (max.Equals(Size))
                {
                    return;
                }
                Size = max;
            });}
        }

        public ICommand ChangeLayout
        {
            get
            {
                return new AsyncCommand(async arg =>
                {
                    // A null or non-string argument is silently ignored.
                    var display = arg as string;

                    if (display == null)
                    {
                        return;
                    }

                    await _callClient.InternalLayout(display);
                });
            }
        }

        protected override async Task ConsumeStateImpl(VideoStateSection state)
        {
            // Only a strictly newer counter is applied. With Counter at 5, a state carrying 5 or 4
            // is ignored and one carrying 6 is accepted.
            if (state.Counter > Counter)
            {
                Counter = state.Counter;
                CompositeLayout = state.CompositeLayout;
            }
        }

        private ECAPIVideoCompositeLayout _CompositeLayout;

        public ECAPIVideoCompositeLayout CompositeLayout
        {
            get
            {
                return _CompositeLayout;
            }

            set
            {
                if (value == _CompositeLayout)
                {
                    return;
                }

                _CompositeLayout = value;
                Changed(nameof(CompositeLayout));
            }
        }
    }
}
