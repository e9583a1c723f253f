/*
 * Device categories, plus a callback reporting which category changed along with its view model.
 */
namespace Breeze2.ViewModels.Account {
    public enum DeviceSelectionType {
        Cameras,
        Microphones,
        Speakers
    }

    public delegate void DevicesChangedDelegate(DeviceSelectionType type, DeviceSelectionViewModel vm);
}
