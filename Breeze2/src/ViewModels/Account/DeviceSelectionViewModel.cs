/*
 * Keeps one kind of device list (cameras, microphones or speakers) in step with incoming state
 * snapshots and tracks which entry is current. ConsumeStateImpl picks the section for this
 * instance's type and rewrites the indexed collection in place inside a batch. It then sets the
 * selection, clears the awaiting flag, stores the counter and raises a weak static event. Each
 * constructed instance is recorded as the latest for its type, and a new DevicesChanged subscriber
 * is called back at once with every recorded instance. Each entry gets a command that asks the
 * call interface to select that device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using CyviVex.Common;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Account
{
    public class DevicesChangedArgs
    {
        public DeviceSelectionType Type;
        public DeviceSelectionViewModel ViewModel;
    }

    public class DeviceSelectionViewModel : EcapiViewModel<DeviceSelectionStateSection>
    {
        /// <summary>
        /// Latest instance per type. The constructor overwrites the entry, so only the most
        /// recently constructed view model for a type is kept and replayed to subscribers.
        /// </summary>
        private static readonly Dictionary<DeviceSelectionType, DeviceSelectionViewModel> _lastVMs = new Dictionary<DeviceSelectionType, DeviceSelectionViewModel>();
        private static readonly WeakEvent.WeakEventSource<DevicesChangedArgs> _eventSource = new WeakEvent.WeakEventSource<DevicesChangedArgs>();

        public static event EventHandler<DevicesChangedArgs> DevicesChanged
        {
            add
            {
                _eventSource.Subscribe(value);
                // The handler is registered and then invoked once for each recorded instance, so a
                // late subscriber still learns of lists that already exist. ToList snapshots the
                // entries, because a handler that constructs a new instance writes to the
                // dictionary, and that would otherwise throw during enumeration.
                foreach (var kvp in _lastVMs.ToList())
                {
                    value?.Invoke(kvp.Value, new DevicesChangedArgs { Type = kvp.Key, ViewModel = kvp.Value });
                }
            }

            remove { _eventSource.Unsubscribe(value); }
        }

        private IndexedCollection<DeviceViewModel, string> IndexedDevices { get; } = new IndexedCollection<DeviceViewModel, string
        >(d => d.Id);

        private bool ForceNoDevices => false;

        public ObservableCollection<DeviceViewModel> Devices => ForceNoDevices ? new ObservableCollection<DeviceViewModel>() : IndexedDevices;

        private bool _awaitingData = true;

        /// <summary>
        /// Starts true, so NoDevices stays false until the first snapshot is applied. NoDevices and
        /// Selected both read this flag, so the setter also raises notifications for them.
        /// </summary>
        public bool AwaitingData
        {
            get => _awaitingData;
            private set
            {
                if (_awaitingData == value)
                    return;

                _awaitingData = value;
                Changed(nameof(NoDevices));
                Changed(nameof(Selected));
                Changed();
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, an empty list counts as no devices only after
        /// data has arrived.
        /// </summary>
        public bool NoDevices => ForceNoDevices || !AwaitingData && Devices.Count == 0;

        private DeviceViewModel _selected;
        private DeviceViewModel PrivateSelected
        {
            get => _selected;
            set
            {
                // After storing the value, the old and new entries are passed on so the Selected
                // flag moves from one to the other.
                if (Equals(_selected, value))
                    return;

                var before = PrivateSelected;
                _selected = value;
                Changed(nameof(Selected));
                var after = PrivateSelected;
                OnPrivateSelectedChanged(before, after);
                Changed();
            }
        }

        public void OnPrivateSelectedChanged(object beforeObj, object afterObj)
        {
            if (beforeObj is DeviceViewModel before)
            {
                before.Selected = false;
            }

            if (afterObj is DeviceViewModel after)
            {
                after.Selected = true;
            }
        }

        /// <summary>
        /// While there are no devices, a placeholder named with the localized no-device text is
        /// returned. It is a new instance on every read.
        /// </summary>
        public DeviceViewModel Selected => NoDevices ? EmptyDeviceViewModel : PrivateSelected;

        private readonly IEcapiCallInterface _ecapiCallInterface;
        private readonly DeviceSelectionType _type;

        public DeviceSelectionViewModel(IEcapiClient client, DeviceSelectionType type) : base(client)
        {
            _ecapiCallInterface = new EcapiCallInterface(client);
            _type = type;
            _lastVMs[type] = this;
            // Count changes of the device collection are relayed under the NoDevices name.
            ProxyPropertyChanged(IndexedDevices, nameof(IndexedCollection<DeviceViewModel, string>.Count), nameof(NoDevices));
        }

        /// <summary>
        /// Any other type yields null, which makes the per-device select command do nothing.
        /// </summary>
        private Func<string, Task> SelectFunction
        {
            get
            {
                switch (_type)
                {
                    case DeviceSelectionType.Cameras:
                        return _ecapiCallInterface.SelectCamera;
                    case DeviceSelectionType.Microphones:
                        return _ecapiCallInterface.SelectMicrophone;
                    case DeviceSelectionType.Speakers:
                        return _ecapiCallInterface.SelectSpeaker;
                    default:
                        return null;
                }
            }
        }

        private DeviceSection GetStateSection(DeviceSelectionStateSection state)
        {
            switch (_type)
            {
                case DeviceSelectionType.Cameras:
                    return state.Cameras;
                case DeviceSelectionType.Microphones:
                    return state.Microphones;
                case DeviceSelectionType.Speakers:
                    return state.Speakers;
                default:
                    return null;
            }
        }

        private string NoDevicesKey
        {
            get
            {
                switch (_type)
                {
                    case DeviceSelectionType.Cameras:
                        return "av_settings_noCamera";
                    case DeviceSelectionType.Microphones:
                        return "av_settings_noMicrophone";
                    case DeviceSelectionType.Speakers:
                        return "av_settings_noSpeakers";
                    default:
                        return " ";
                }
            }
        }

        private DeviceViewModel EmptyDeviceViewModel => new DeviceViewModel(new Device {Name = L10niseDirectly(NoDevicesKey)});

        protected override async Task ConsumeStateImpl(DeviceSelectionStateSection state
        )
        {
            // Snapshots whose counter is not above the last applied one are dropped. For example,
            // with Counter 5, states 4 and 5 are skipped and 6 is applied.
            if (state.Counter <= Counter)
                return;

            var section = GetStateSection(state);
            IndexedDevices.Batch(true);
            // The list is rewritten slot by slot, so existing positions are replaced, new ones are
            // appended and any surplus is trimmed below. For example, 3 held and 2 incoming
            // replaces slots 0 and 1, then calls RemoveAt(2) once.
            for (var i = 0; i < section.Devices.Count; ++i)
            {
                var device = section.Devices[i];
                var vm = new DeviceViewModel(device)
                {
                    SelectCommand = new AsyncCommand(async _ =>
                    {
                        // Selected is read when the command runs rather than when it is built, so
                        // choosing the device that is already current sends no request.
                        if (SelectFunction != null && device.Id != Selected?.Id)
                        {
                            await SelectFunction(device.Id);
                        }
                    })
                };

                if (i < IndexedDevices.Count)
                {
                    IndexedDevices[i] = vm;
                }
                else
                {
                    IndexedDevices.Add(vm);
                }
            }

            while (section.Devices.Count < IndexedDevices.Count)
            {
                IndexedDevices.RemoveAt(section.Devices.Count);
            }

            IndexedDevices.Batch(false);
            // Current is an index into the new list. A value outside it, such as -1, or 3 with
            // three devices, clears the selection.
            if (0 <= section.Current && section.Current < section.Devices.Count)
            {
                PrivateSelected = IndexedDevices[section.Current];
            }
            else
            {
                PrivateSelected = null;
            }

            // The selection and flag are settled before the counter is stored and the event is
            // raised, so handlers see the finished state.
            AwaitingData = false;
            Counter = state.Counter;
            _eventSource.Raise(this, new DevicesChangedArgs { Type = _type, ViewModel = this });
        }
    }

    public class DeviceViewModel : ViewModel
    {
        private readonly Device _device;

        private const string _sameAsSystemName = "SL-SAME-AS-SYSTEM";

        public DeviceViewModel(Device device)
        {
            _device = device;
        }

        public string Id => _device.Id;

        /// <summary>
        /// The marker Id denotes the entry that follows the system default. Its name is localized
        /// with the device name passed as an argument.
        /// </summary>
        public string Name => Id == _sameAsSystemName
            ? L10niseDirectly("av_settings_audio_sameAsSystem", _device.Name)
            : _device.Name;

        private bool _selected;

        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected == value)
                    return;

                _selected = value;
                Changed();
            }
        }

        private System.Windows.Input.ICommand _selectCommand;

        public System.Windows.Input.ICommand SelectCommand
        {
            get => _selectCommand;
            set
            {
                if (Equals(_selectCommand, value))
                    return;

                _selectCommand = value;
                Changed();
            }
        }
    }
}
